/*
 * Turns enum values into display text, using a Description attribute when one is present and
 * otherwise a title-cased form of the member name. It also pairs each value of an enum type with
 * that text.
 */
using System.Globalization;
using System.Runtime.Serialization;

namespace MiroTro;

[DataContract]
public static class EnumHelper
{
    public static string Description(this Enum value)
    {
        if (value == null) return string.Empty;
        var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
        if (attributes.Any()) return (attributes.First() as System.ComponentModel.DescriptionAttribute).Description;

        TextInfo ti = CultureInfo.CurrentCulture.TextInfo;

        // With no Description attribute, ORDER_STATUS becomes "order status" and then "Order
        // Status" under the current culture.
        return ti.ToTitleCase(ti.ToLower(value.ToString().Replace("_", " ")));
    }

    public static IEnumerable<ValueDescription> GetAllValuesAndDescriptions(Type t)
    {
        if (!t.IsEnum)
            throw new ArgumentException("t must be an enum type");

        // Builds one pair for each value that Enum.GetValues returns.
        return Enum.GetValues(t).Cast<Enum>().Select((e) => new ValueDescription() { Value = e, Description = e.Description() }).ToList();
    }
}
[DataContract]
public class ValueDescription
{
    [DataMember]
    public object Value { get; set; }
    [DataMember]
    public object Description { get; set; }

}
