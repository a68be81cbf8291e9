/*
 * Per-day settings for a document type. They hold the event, session, day, pass and zone codes it
 * matches; flags for list use, replica, server list, repeat control, verification and date checks;
 * and a label, operator code and numAccesos. No table attributes; idJornada is long here but int
 * in CAccesos.
 */
namespace bAccessPhone.BaseDatos
{
    public class CTipoDocumentoJornada
    {
		public int idTipoDocumento { get; set; }
		public long idJornada { get; set; }
		public string codigoEvento { get; set; }
		public string codigoSesion { get; set; }
		public string codigoDia { get; set; }
		public string codigoPase { get; set; }
		public string codigoZona { get; set; }
		public bool bLista { get; set; }
		public bool bReplica { get; set; }
		public bool bListaServer { get; set; }
		public bool bControlRepetidos { get; set; }
		public int ConexionOperador { get; set; }
		public string Descripcion { get; set; }
		public bool bVerificar { get; set; }
		public long idTipoProducto { get; set; }
		public string Etiqueta { get; set; }
		public bool bVerificarFecha { get; set; }
		public string CodigoOperador { get; set; }
		public int numAccesos { get; set; }

	}

	


}
