using System.Runtime.Serialization;

namespace MiroTro
{
	[DataContract]
	public enum eTipoVariable
	{
		[DataMember]
		Propiedad,
		[DataMember]
		Clase,
		/// <summary>
		/// DataMember keeps names as written, so the accented name is also the serialized one.
		/// </summary>
		[DataMember]
		Navegación,
		[DataMember]
		Lista
	}

}
