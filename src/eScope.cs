/*
 * Four serializable scope values; Only_Grid, being zero, is the default.
 */
using System.Runtime.Serialization;

namespace MiroTro
{
	[DataContract]
	public enum eScope
	{
		[EnumMember]
		Only_Grid,
		[EnumMember]
		Grid_And_Edit,
		[EnumMember]
		Only_Edit,
		[EnumMember]
		None,
	}
}
