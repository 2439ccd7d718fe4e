using System.Runtime.Serialization;

namespace MiroTro
{
	[DataContract]
	public enum ePaso
	{
		[DataMember]
		Contexto = 1,
		[DataMember]
		Tabla,
		[DataMember]
		Layout,
		[DataMember]
		Properties,
		[DataMember]
		ChildTables,
		[DataMember]
		ChildFields,
		[DataMember]
		ProgressBar
	}
}
