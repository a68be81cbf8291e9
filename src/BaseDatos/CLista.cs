/*
 * Row types for code lists. CListaBlanca and CListaNegra are SQLite tables keyed by the code
 * itself, stored in a column named codigo. A code can therefore appear once per table whatever its
 * list or day. CListaBlancaNoActiva copies every field of a CListaBlanca into an unkeyed shape,
 * and CListaFichero records per list and day whether it was downloaded.
 */
using SQLite;

namespace bAccessPhone.BaseDatos
{
	public class CListaBlanca
	{
		/// <summary>
		/// The column is named codigo while the property is Codigo; raw SQL must use the column
		/// name.
		/// </summary>
		[PrimaryKey, Column("codigo")]
		public string Codigo { get; set; }
		public int idLista { get; set; }
		public int idJornada { get; set; }
		public int idTipo { get; set; }
		public int idTipoDocumento { get; set; }
		public string mensaje { get; set; }

	}

	public class CListaFichero
	{
		public int idLista { get; set; }
		public int idJornada { get; set; }
		public bool bDescargada { get; set; }

	}


	public class CListaBlancaNoActiva
	{
		public int idJornada { get; set; }
		public string Codigo { get; set; }
		public int idTipo { get; set; }
		public int idLista { get; set; }
		public int idTipoDocumento { get; set; }
		public string mensaje { get; set; }

		/// <summary>
		/// Copies all six fields, so the inactive copy can later be turned back into an equivalent
		/// CListaBlanca.
		/// </summary>
		public CListaBlancaNoActiva(CListaBlanca oListaBlanca)
		{
			idJornada = oListaBlanca.idJornada;
			Codigo = oListaBlanca.Codigo;
			idTipo = oListaBlanca.idTipo;
			idLista = oListaBlanca.idLista;
			idTipoDocumento = oListaBlanca.idTipoDocumento;
			mensaje = oListaBlanca.mensaje;
		}

		public CListaBlancaNoActiva()
		{
		}
	}	

	public class CListaNegra
	{
		[PrimaryKey, Column("codigo")]
		public string Codigo { get; set; }
		public int idLista { get; set; }
		public int idJornada { get; set; }
		public int idTipo { get; set; }
	}

	
}
