/*
 * Zone row with an assignment flag, plus a link between document types and zones.
 */
namespace bAccessPhone.BaseDatos
{
	public class CZonas
	{
		public int idZona { get; set; }
		public string Descripcion { get; set; }
		public bool Asignada { get; set; }

		public override string ToString()
		{
			// Prints id, description and flag separated by spaces, for example "4 Main True".
			return string.Format("{0} {1} {2}", idZona, Descripcion, Asignada);
		}
	}

	public class CZonasTipoDocumento
	{
		public long idTipoDocumento { get; set; }
		public int idZona { get; set; }
	}
}
