using System.Runtime.Serialization;

namespace MiroTro
{
	[DataContract]
	public enum eScope
	{
		[DataMember]
		Only_Grid,
		[DataMember]
		Grid_And_Edit,
		[DataMember]
		Only_Edit,
		[DataMember]
		None,
	}
}
