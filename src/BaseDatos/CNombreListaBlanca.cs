/*
 * List header rows with id, description, total count, type and message. Only CNombreListaBlanca
 * has a primary key (idLista); CNombreListaNegra has the same columns without table attributes.
 */
using SQLite;

namespace bAccessPhone.BaseDatos
{
	public class CNombreListaBlanca
	{
		[PrimaryKey]
		public int idLista { get; set; }
		public string descripcion { get; set; }
		public int numTotal { get; set; }
		public int idTipo { get; set; }
		public string Mensaje { get; set; }
	}

	public class CNombreListaNegra
	{
		public int idLista { get; set; }
		public string descripcion { get; set; }
		public int numTotal { get; set; }
		public int idTipo { get; set; }
		public string Mensaje { get; set; }

	}
}
