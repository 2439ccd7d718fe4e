using System.Runtime.Serialization;

namespace MiroTro
{
	[DataContract]
	public enum eTipoVariable
	{
		[EnumMember]
		Propiedad,
		[EnumMember]
		Clase,
		/// <summary>
		/// EnumMember keeps names as written, so the accented name is also the serialized one.
		/// </summary>
		[EnumMember]
		Navegación,
		[EnumMember]
		Lista
	}

}
