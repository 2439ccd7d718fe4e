/*
 * View model for a step-by-step page generator wizard. The constructor loads contexts and class
 * metadata from SolutionAnalyzer and preselects the first context and table. Commands then move
 * CurrentStep, and the layout commands also change the last reachable step. CanGoBack,
 * CanGoForward and NotCanGoForward are recomputed on read, so every setter that changes
 * CurrentStep or SelectedTabla raises them. GenerateCommand runs GeneratePage for the selected
 * pair and always returns to the first step.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using MiroTro.GeneratePages;
using Humanizer;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.VisualStudio.Extensibility;
using Microsoft.VisualStudio.Extensibility.Shell;
using Microsoft.VisualStudio.Extensibility.UI;

namespace MiroTro;

[DataContract]
public class DataBinding : INotifyPropertyChanged
{
    /// <summary>
    /// Used only to show the prompt after generation.
    /// </summary>
    private readonly VisualStudioExtensibility extensibility;
    private Contexto _selectedContexto;
    private Table _selectedTabla;
    /// <summary>
    /// The step is stored as an ePaso value cast to int, so StepForward and StepBack can move it
    /// with ++ and --.
    /// </summary>
    private int _currentStep = (int)ePaso.Contexto;
    /// <summary>
    /// Upper bound for CanGoForward. The layout commands lower it to Properties for Simple and to
    /// ChildFields for the other layouts.
    /// </summary>
    private int NumPasos = (int)ePaso.ChildTables;

    [DataMember]
    public ObservableCollection<Contexto> Items { get; } = new();

    [DataMember]
    public Contexto SelectedContexto
    {
        get => _selectedContexto;
        set
        {
            _selectedContexto = value;
            OnPropertyChanged(nameof(SelectedContexto));
        }
    }

    [DataMember]
    public Table SelectedTabla
    {
        get => _selectedTabla;
        set
        {
            // Unsubscribing the old table stops an unselected table from still raising
            // SelectedTabla changes.
            if (_selectedTabla is not null) _selectedTabla.TableSelected -= OnTableSelected;
            _selectedTabla = value;
            OnPropertyChanged(nameof(SelectedTabla));
            OnPropertyChanged(nameof(CanGoBack));
            OnPropertyChanged(nameof(CanGoForward));
            OnPropertyChanged(nameof(NotCanGoForward));

            if (_selectedTabla is not null)
            {
                // Raises SelectedTabla again when the table reports a selection, so bindings on
                // the table's members refresh. Only the selected table holds the handler.
                _selectedTabla.TableSelected += OnTableSelected;
            }
        }
    }

    [DataMember]
    public int CurrentStep
    {
        get => _currentStep;
        set
        {
            _currentStep = value;
            OnPropertyChanged(nameof(CurrentStep));
            OnPropertyChanged(nameof(CanGoBack));
            OnPropertyChanged(nameof(CanGoForward));
            OnPropertyChanged(nameof(NotCanGoForward));
        }
    }

    [DataMember]
    public bool CanGoBack => CurrentStep > (int)ePaso.Contexto;

    /// <summary>
    /// Forward needs a table, a step below NumPasos, and for a Simple layout a step below
    /// Properties. With layout Simple at step Properties this is false, whatever NumPasos is.
    /// </summary>
    [DataMember]
    public bool CanGoForward => CurrentStep < NumPasos
        && (SelectedTabla is not null && (SelectedTabla.Layout != eLayout.Simple || CurrentStep < (int)ePaso.Properties));

    [DataMember]
    public bool NotCanGoForward => !CanGoForward;

    /// <summary>
    /// Not raised by the CurrentStep setter, so GenerateCommand raises it itself.
    /// </summary>
    [DataMember]
    public bool IsNotGenerating => (CurrentStep != (int)ePaso.ProgressBar);

    /// <summary>
    /// Copied from SolutionAnalyzer.Clases after analysis, keyed by two strings down to a (Type,
    /// Kind, Atributos) tuple.
    /// </summary>
    [DataMember]
    public Dictionary<string, Dictionary<string, (string Type, SyntaxKind Kind, Atributos Atributos)>> Clases { get; set; } = new();

    private eScope _ScopeHeader = eScope.Grid_And_Edit;

    [DataMember]
    public eScope ScopeHeader
    {
        get
        {
            return _ScopeHeader;
        }
        set
        {
            _ScopeHeader = value;
            if (SelectedTabla is not null)
            {
                // Pushes the header scope to every field of the selected table whose TipoVariable
                // is Propiedad. Other fields keep their own scope, and switching tables later does
                // not reapply it.
                SelectedTabla.Fields.Where(o => o.TipoVariable == eTipoVariable.Propiedad).ToList().ForEach(o => o.Scope = value);
            }
            OnPropertyChanged(nameof(ScopeHeader));
        }
    }

    /// <summary>
    /// Only the first two eScope entries are offered here, while each Field offers all of them.
    /// </summary>
    [DataMember]
    public Array ScopeArrayHeader => EnumHelper.GetAllValuesAndDescriptions(typeof(eScope)).Take(2).ToArray();

    public DataBinding(VisualStudioExtensibility extensibility, string projectPath)
    {
        this.extensibility = extensibility;

        NextCommand = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                // The guard turns a command fired while navigation is not allowed into a no-op.
                if (CanGoForward) StepForward();
            });
        BackCommand = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                if (CanGoBack) StepBack();
            });
        // Double-clicking either list advances just like Next.
        DoubleClickList1 = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                if (CanGoForward) StepForward();
            });
        DoubleClickList2 = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                if (CanGoForward) StepForward();
            });
        SimpleCommand = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                if (SelectedTabla is not null)
                {
                    // Each layout command sets the layout and the step bound, then jumps straight
                    // to Properties from whatever step is current. NumPasos is a plain field, so
                    // the two flags are raised by hand.
                    SelectedTabla.Layout = eLayout.Simple;
                    NumPasos = (int)ePaso.Properties;
                    OnPropertyChanged(nameof(CanGoForward));
                    OnPropertyChanged(nameof(NotCanGoForward));
                }
                // CanGoForward is evaluated at the current step with the new bound, before the
                // jump.
                if (CanGoForward) CurrentStep = (int)ePaso.Properties;
            });
        HierarchicalCommand = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                if (SelectedTabla is not null)
                {
                    SelectedTabla.Layout = eLayout.Hierarchical;
                    NumPasos = (int)ePaso.ChildFields;
                    OnPropertyChanged(nameof(CanGoForward));
                    OnPropertyChanged(nameof(NotCanGoForward));
                }
                if (CanGoForward) CurrentStep = (int)ePaso.Properties;
            });
        DetailsCommand = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                if (SelectedTabla is not null)
                {
                    SelectedTabla.Layout = eLayout.Details;
                    NumPasos = (int)ePaso.ChildFields;
                    OnPropertyChanged(nameof(CanGoForward));
                    OnPropertyChanged(nameof(NotCanGoForward));
                }
                if (CanGoForward) CurrentStep = (int)ePaso.Properties;
            });
        GenerateCommand = new AsyncCommand(
            async (parameter, cancellationToken) =>
            {
                // Entering the ProgressBar step turns IsNotGenerating false while generation runs.
                CurrentStep = (int)ePaso.ProgressBar;
                OnPropertyChanged(nameof(CurrentStep));
                OnPropertyChanged(nameof(IsNotGenerating));
                try
                {
                    // Returning here still runs the finally block, so a missing selection falls
                    // back to the first step without a prompt.
                    if (SelectedTabla is null || SelectedContexto is null) return;
                    var generador = new GeneratePage(SelectedContexto, SelectedTabla);
                    generador.CrearArchivos();
                    // The prompt is awaited before the finally block runs, so the progress step
                    // stays until the prompt call completes.
                    await this.extensibility.Shell().ShowPromptAsync("Blazor Pages Generated for " + SelectedTabla.Display, PromptOptions.OK, cancellationToken);
                }
                finally
                {
                    // After generation, or a failure, the wizard returns to the first step.
                    CurrentStep = (int)ePaso.Contexto;
                    OnPropertyChanged(nameof(CurrentStep));
                    OnPropertyChanged(nameof(IsNotGenerating));
                }
            });

        Items = SolutionAnalyzer.AnalyzeSolution(projectPath);
        Clases = SolutionAnalyzer.Clases;

        CurrentStep = (int)ePaso.Contexto;

        // With an empty list, both selections stay null, and CanGoForward stays false.
        if (Items.Count > 0) SelectedContexto = Items[0];
        if (SelectedContexto is not null && SelectedContexto.Tables.Count > 0) SelectedTabla = SelectedContexto.Tables[0];

        // With exactly one context, there is nothing to choose, so the wizard starts on the next
        // screen.
        if (Items.Count == 1)
        {
            // muestra la siguiente pantalla
            StepForward();
        }
    }

    private void StepForward()
    {
        if (CurrentStep == (int)ePaso.Contexto)
        {
            // se vuelve a seleccionar la primera tabla del contexto para que notifique el cambio
            if (SelectedContexto is not null && SelectedContexto.Tables.Count > 0) SelectedTabla = SelectedContexto.Tables[0];
        }
        else if (CurrentStep == (int)ePaso.Tabla)
        {
            // From Tabla with a table, the wizard jumps to Layout. Without one, it only advances
            // by one.
            if (SelectedTabla is not null)
            {
                CurrentStep = (int)ePaso.Layout;
                return;
            }
        }
        // The setter already raises CurrentStep and the navigation flags.
        CurrentStep++;
        OnPropertyChanged(nameof(CurrentStep));
    }

    private void StepBack()
    {
        if (CurrentStep == (int)ePaso.Properties)
        {
            // From Properties with a table, the wizard goes straight back to Tabla instead of one
            // step, mirroring the jump forward.
            if (SelectedTabla is not null)
            {
                CurrentStep = (int)ePaso.Tabla;
                return;
            }
        }
        // There is no lower bound here. BackCommand checks CanGoBack before calling.
        CurrentStep--;
    }

    private void OnTableSelected(object? sender, EventArgs e) => OnPropertyChanged(nameof(SelectedTabla));

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    [DataMember]
    public IAsyncCommand NextCommand { get; }

    [DataMember]
    public IAsyncCommand BackCommand { get; }

    [DataMember]
    public IAsyncCommand DoubleClickList1 { get; }

    [DataMember]
    public IAsyncCommand DoubleClickList2 { get; }

    [DataMember]
    public IAsyncCommand SimpleCommand { get; }

    [DataMember]
    public IAsyncCommand HierarchicalCommand { get; }

    [DataMember]
    public IAsyncCommand DetailsCommand { get; }

    [DataMember]
    public IAsyncCommand GenerateCommand { get; }
}
