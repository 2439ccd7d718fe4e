/*
 * Serializable data contracts for navigation metadata: primary key names, relations linking a
 * navigation to its inverse and foreign key, and per-property maximum lengths and descriptions.
 */
using System.Runtime.Serialization;

namespace MiroTro.Shared;

[DataContract]
public class NavigationConfiguration
{
    [DataMember]
    public List<string> PrimaryKeys { get; } = new();

    [DataMember]
    public List<RelationsConfiguration> Relations { get; } = new();

    [DataMember]
    public Dictionary<string, int> MaxLengthProperties { get; } = new();

    [DataMember]
    public Dictionary<string, string> DescriptionProperties { get; } = new();

}

[DataContract]
public class RelationsConfiguration
{
    /// <summary>
    /// Setters are internal, so code outside this assembly can only read these values; each starts
    /// as an empty string.
    /// </summary>
    [DataMember]
    public string Navigation { get; internal set; } = string.Empty;

    [DataMember]
    public string NavigationInverse { get; internal set; } = string.Empty;

    [DataMember]
    public string ForeignKey { get; internal set; } = string.Empty;
}
