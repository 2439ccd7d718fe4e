/*
 * Holds one project and class found in a solution together with its tables, serialized as a data
 * contract. Setters are internal, so only code in this assembly fills the values, while Tables
 * stays publicly settable.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MiroTro;

[DataContract]
public class Contexto : INotifyPropertyChanged
{
    [DataMember]
    public string ProjectName { get; internal set; } = string.Empty;

    [DataMember]
    public string ProjectPath { get; internal set; } = string.Empty;

    [DataMember]
    public string? Namespace { get; internal set; }

    [DataMember]
    public string ClassName { get; internal set; } = string.Empty;

    [DataMember]
    public string ClassPath { get; internal set; } = string.Empty;

    [DataMember]
    public string ModelFolder { get; internal set; } = string.Empty;

    [DataMember]
    public List<Table> Tables { get; set; } = new();

    /// <summary>
    /// Computed on each read, so project Shop and class Db show as Shop - Db.
    /// </summary>
    [DataMember]
    public string Display => ProjectName + " - " + ClassName;

    public event PropertyChangedEventHandler PropertyChanged;
}
