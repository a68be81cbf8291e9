/*
 * History copy of an access row. Its id is a plain primary key without AutoIncrement, so the
 * copied id keeps the row's identity. Several id columns are long here where CAccesos uses int.
 */
using System;
using SQLite;

namespace bAccessPhone.BaseDatos
{
	public class CAccesos_HIS
	{
		/// <summary>
		/// Not generated; it must come from the source row, and it must be unique in this table.
		/// </summary>
		[PrimaryKey]
		public long id { get; set; }
		public string Codigo { get; set; }
		public DateTime Fecha { get; set; }
		public long idLector { get; set; }
		public bool Enviado { get; set; }
		public bool Online { get; set; }
		public long idTipoDocumento { get; set; }
		public long idTipoAcceso { get; set; }
		public long idJornada { get; set; }
		public long idPuerta { get; set; }
		public bool bReplica { get; set; }
		public long idZona { get; set; }
		public long idUsuario { get; set; }
		public long idPrivilegio { get; set; }
		public int numAccesos { get; set; }
		public int idSesion { get; set; }

		public CAccesos_HIS(CAccesosConControlRepetido oAcceso)
		{
			id = oAcceso.id;
			Codigo = oAcceso.Codigo;
			Fecha = oAcceso.Fecha;
			idLector = oAcceso.idLector;
			Enviado = oAcceso.Enviado;
			Online = oAcceso.Online;
			// The int source values widen to long without loss.
			idTipoDocumento = oAcceso.idTipoDocumento;
			idTipoAcceso = oAcceso.idTipoAcceso;
			idJornada = oAcceso.idJornada;
			idPuerta = oAcceso.idPuerta;
			bReplica = oAcceso.bReplica;
			idZona = oAcceso.idZona;
			idUsuario = oAcceso.idUsuario;
			idPrivilegio = oAcceso.idPrivilegio;
			numAccesos = oAcceso.numAccesos;
			idSesion = oAcceso.idSesion;
		}
	}
}
