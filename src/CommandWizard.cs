using Microsoft;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.Extensibility;
using Microsoft.VisualStudio.Extensibility.Commands;
using Microsoft.VisualStudio.Extensibility.Shell;
using Microsoft.VisualStudio.Extensibility.UI;
using Microsoft.VisualStudio.ProjectSystem.Query;
using Microsoft.VisualStudio.RpcContracts.Notifications;
using System.Diagnostics;

namespace MiroTro;

/// <summary>
/// CommandWizard handler.
/// </summary>
/// <remarks>
/// <para>Extensibility command is are the main entry point of the extension.</para>
/// <para>
/// Documentation available at
/// https://learn.microsoft.com/visualstudio/extensibility/ux-guidelines/menus-and-toolbars-for-visual-studio-extensions.
/// </para>
/// </remarks>
[VisualStudioContribution]
internal class CommandWizard : Command
{
    private readonly TraceSource logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandWizard"/> class.
    /// </summary>
    /// <param name="traceSource">Trace source instance to utilize.</param>
    /// <remarks>
    /// The <see cref="TraceSource"/> is provided.
    /// via Dependency Injection and shared amongst all extensibility components.
    /// </remarks>
    public CommandWizard(TraceSource traceSource)
    {
        // It is not mandatory to received a logger, but is good practice.
        this.logger = Requires.NotNull(traceSource, nameof(traceSource));
    }

    /// <inheritdoc />
    public override CommandConfiguration CommandConfiguration => new("%MiroTro.CommandWizard.DisplayName%")
    {
        // Use this object initializer to set optional parameters for the command. The required parameter,
        // displayName, is set above. DisplayName is localized and references an entry in .vsextension\string-resources.json.
        Icon = new(ImageMoniker.KnownValues.Scaffold, IconSettings.IconAndText),
        Placements = new[] { CommandPlacement.KnownPlacements.ToolsMenu }
    };

    /// <inheritdoc />
    public override Task InitializeAsync(CancellationToken cancellationToken)
    {
        return base.InitializeAsync(cancellationToken);
    }

    /// <inheritdoc />
    public override async Task ExecuteCommandAsync(IClientContext context, CancellationToken cancellationToken)
    {
        try
        {
            // An empty path means no project was returned, so the wizard stops with a prompt
            // instead of scanning nothing.
            string projectPath = await GetProjectPathAsync(context, cancellationToken);
            if (String.IsNullOrEmpty(projectPath))
            {
                string mensaje = string.Empty;
                // Only Spanish UI cultures get the Spanish text; every other culture falls back to
                // English.
                if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "es")
                {
                    mensaje = "No se ha seleccionado ningún proyecto en el explorador de soluciones";
                }
                else
                {
                    mensaje = "No project selected in solution explorer";
                }
              
                await this.Extensibility.Shell().ShowPromptAsync(mensaje, PromptOptions.OK, cancellationToken);
                return;
            }

         

            DataBinding dataBinding = new DataBinding(this.Extensibility, projectPath);

            // With no entities found there is nothing to scaffold, so the dialog is never opened.
            if (dataBinding.Items.Count == 0)
            {
                string mensaje = string.Empty;
                if (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "es")
                {
                    mensaje = "No se ha definido ningun DBCotext en la solución";
                }
                else
                {
                    mensaje = "No DBContext defined in the solution";
                }

                await this.Extensibility.Shell().ShowPromptAsync(mensaje, PromptOptions.OK, cancellationToken);
                return;
            }

            WizardWindowContent control = new WizardWindowContent(dataBinding);
         
            // The dialog result is not used; the wizard content does its own work while the window
            // is open.
            await this.Extensibility.Shell().ShowDialogAsync(control, "Zenlaro Wizard Scaffold", DialogOption.Close, cancellationToken);
        }
        catch (Exception ex)
        {
            // Any failure, including the wrapped query error, is shown to the user as a prompt
            // rather than escaping the command.
            await this.Extensibility.Shell().ShowPromptAsync(ex.Message, PromptOptions.OK, cancellationToken);

        }
    }

    private async static Task<string> GetProjectPathAsync(IClientContext clientContext, CancellationToken cancellationToken)
    {

        try
        {
            // Only the first project returned by the workspace query is used, and only its path is
            // requested.
            var queryResultsMainPath = await clientContext.Extensibility.Workspaces().QueryProjectsAsync(q => q.With(p => p.Path), cancellationToken);

            var project = queryResultsMainPath.FirstOrDefault();
            if (project == null)
            {
                return string.Empty;
            }

            return project.Path ?? "";
        }
        catch (Exception ex)
        {
            // Rewraps with the full exception text so the message shown by the caller includes the
            // inner type and stack.
            throw new InvalidOperationException(ex.ToString());
        }
    }
}
