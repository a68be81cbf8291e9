using System;
using SQLite;

namespace bAccessPhone.BaseDatos
{
    /// <summary>
    /// Incident log row with an auto-incremented id, separate from the access table.
    /// </summary>
    public class CIncidencias
    {
		[PrimaryKey, AutoIncrement]
		public long id { get; set; }
		public string Codigo { get; set; }
		public long idTipoDocumento { get; set; }
		public DateTime Fecha { get; set; }
		public long idLector { get; set; }
		public long idTipo { get; set; }
		public bool Enviado { get; set; }
		public bool Online { get; set; }
		public long idJornada { get; set; }
		public long idPuerta { get; set; }
		public long idUsuario { get; set; }
		public long idSesion { get; set; }


		public CIncidencias()
		{

		}

		/// <summary>
		/// The id is left unset so the insert assigns a new one; idTipo comes from the argument,
		/// not from the access.
		/// </summary>
		public CIncidencias(CAccesos oAcceso, int idTipoIncidencia)
		{
			Codigo = oAcceso.Codigo;
			idTipoDocumento = oAcceso.idTipoDocumento;
			Fecha = oAcceso.Fecha;
			idLector = oAcceso.idLector;
			idTipo = idTipoIncidencia;
			Enviado = oAcceso.Enviado;
			Online = oAcceso.Online;
			idJornada = oAcceso.idJornada;
			idPuerta = oAcceso.idPuerta;
			idUsuario = oAcceso.idUsuario;
			idSesion = oAcceso.idSesion;
		}
	}
}
