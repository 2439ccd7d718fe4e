/*
 * Describes one member of a Table for page generation, including its header, format, scope and key
 * and navigation details. Each field is bound to its parent at construction. Checking or
 * unchecking it reports to that parent through UpdateChildListSelection, and its Scope may be
 * overwritten in bulk by DataBinding.ScopeHeader.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MiroTro;

[DataContract]
public class Field : INotifyPropertyChanged
{
    /// <summary>
    /// The parent is required, because the IsChecked setter calls into it, and a null parent throws
    /// on the first set.
    /// </summary>
    public Field(Table parent)
    {
        Parent = parent;
    }

    [DataMember]
    public string Name { get; set; } = string.Empty;

    [DataMember]
    public string Type { get; set; } = string.Empty;

    [DataMember]
    public string Header { get; set; } = string.Empty;

    [DataMember]
    public bool Template { get; set; } = false;

    /// <summary>
    /// Nullable, but starts as an empty string rather than null.
    /// </summary>
    [DataMember]
    public string? ParentProperty { get; internal set; } = string.Empty;

    [DataMember]
    public eTipoVariable? ParentTipoVariable { get; set; }

    [DataMember]
    public eTipoVariable TipoVariable { get; internal set; } = eTipoVariable.Propiedad;

    [DataMember]
    public string Format { get; set; } = string.Empty;

    [DataMember]
    public bool IsPrimaryKey { get; set; }

    [DataMember]
    public bool IsForeignKey { get; internal set; }

    /// <summary>
    /// Defaults to the literal None rather than null.
    /// </summary>
    [DataMember]
    public string? FieldsNavigationSelected { get; internal set; } = "None";

    [DataMember]
    public List<string>? FieldsNavigation { get; internal set; }

    [DataMember]
    public string? InverseNavigation { get; internal set; }

    private bool _isChecked;

    [DataMember]
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            // Stored before the parent call, so the parent reads the new value through this field.
            // There is no equality check, so setting the same value notifies the parent again.
            _isChecked = value;
            // Siempre debe mandar el aviso al padre
            Parent.UpdateChildListSelection(_isChecked, this);
            OnPropertyChanged(nameof(IsChecked));
        }
    }

    private eScope _Scope = eScope.Grid_And_Edit;

    [DataMember]
    public eScope Scope
    {
        get
        {
            return _Scope;
        }
        set
        {
            // No equality check, so every assignment raises Scope, including bulk ones from the
            // header.
            _Scope = value;
            OnPropertyChanged(nameof(Scope));
        }
    }

    /// <summary>
    /// Offers all eScope values, unlike the two-entry header list.
    /// </summary>
    [DataMember]
    public Array ScopeArray => EnumHelper.GetAllValuesAndDescriptions(typeof(eScope)).ToArray();

    [DataMember]
    public int? MaxLength { get; internal set; }

    [DataMember]
    public Table Parent { get; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
