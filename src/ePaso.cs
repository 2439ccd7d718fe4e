/*
 * Seven serializable steps numbered one to seven; zero, the default value, names none.
 */
using System.Runtime.Serialization;

namespace MiroTro
{
	[DataContract]
	public enum ePaso
	{
		[EnumMember]
		Contexto = 1,
		[EnumMember]
		Tabla,
		[EnumMember]
		Layout,
		[EnumMember]
		Properties,
		[EnumMember]
		ChildTables,
		[EnumMember]
		ChildFields,
		[EnumMember]
		ProgressBar
	}
}
