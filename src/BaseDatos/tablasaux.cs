/*
 * Shapes for query results rather than tables; none carries SQLite attributes.
 * CProductosProgramacion pairs product codes with a zone description, and CTipoDocumentoJornada3
 * adds activity, tariff, code length, combined and server-check fields to a document type.
 * CTipoDocumentoJornadaPrivilegio ties a document type and day to a privilege with its own
 * repeat-control flag.
 */
namespace bAccessPhone.BaseDatos
{
    public class CProductosProgramacion
    {

		public string codigoEvento { get; set; }
		public string codigoSesion { get; set; }
		public string codigoDia { get; set; }
		public string codigoPase { get; set; }
		public string codigoZona { get; set; }
		public bool bLista { get; set; }
		public bool bControlRepetidos { get; set; }
		public string Descripcion { get; set; }
		public string CodigoOperador { get; set; }
		public string DescriZona { get; set; }

	}

	public class CTipoDocumentoJornada3
	{
		public int idTipoDocumento { get; set; }
		public long idJornada { get; set; }

		public string Descripcion { get; set; }
		public long idTipoProducto { get; set; }
		public string Etiqueta { get; set; }
		public string codigoActividad { get; set; }
		public string codigoTarifa { get; set; }

		public bool bCombinada { get; set; }
		/// <summary>
		/// Plain int; nothing here checks it against an actual code's length.
		/// </summary>
		public int longitudCodigo { get; set; }
		public string numCaja { get; set; }

		public bool bControlRepetidos { get; set; }
		public bool bLista { get; set; }
		public bool bConsultaValidezServer { get; set; }
	}

	public class CTipoDocumentoJornadaPrivilegio
	{
		public int idTipoDocumento { get; set; }
		public long idJornada { get; set; }
		/// <summary>
		/// Long here while CAccesos.idPrivilegio is int, so copying between them needs a cast.
		/// </summary>
		public long idPrivilegio { get; set; }
		public bool bControlRepetidos { get; set; }
	}

}
