/*
 * Defines the stored access record and a twin shape for query results that has two extra columns.
 * CAccesos is the SQLite table row, and its id is assigned by the connection on insert. Its
 * constructors either build a new read from a code, time, reader and access type, or copy every
 * shared column from a CAccesosConControlRepetido row. CAccesosConControlRepetido carries no table
 * attributes. DACAccesos fills it from caller-written SQL that can also return idControlHorario
 * and bControlRepetidos.
 */
using System;
using SQLite;

namespace bAccessPhone.BaseDatos
{
  public class CAccesos
    {
        /// <summary>
        /// Filled in by SQLite when the row is inserted; an object that was never inserted keeps 0.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long id { get; set; }
        public string Codigo { get; set; }
        public DateTime Fecha { get; set; }
        public long idLector { get; set; }
        public bool Enviado { get; set; }
        public bool Online { get; set; }
        public int idTipoDocumento { get; set; }
        public int idTipoAcceso { get; set; }
        public int idJornada { get; set; }
        public int idPuerta { get; set; }
        public bool bReplica { get; set; }
        public int idZona { get; set; }
        public int idUsuario { get; set; }
        public int idPrivilegio { get; set; }
        public int numAccesos { get; set; }
        public int idSesion { get; set; }

		public CAccesos()
		{
		}

		public override string ToString()
		{
			// Joins all sixteen columns with commas in declaration order, for example
			// 5,ABC,<date>,3,False,True,… . Fecha and the bools use their default ToString text.
			return id + "," + Codigo + "," + Fecha + "," + idLector + "," + Enviado + "," + Online + "," + idTipoDocumento + "," + idTipoAcceso + "," +
			idJornada + "," + idPuerta + "," + bReplica + "," + idZona + "," + idUsuario + "," + idPrivilegio + "," + numAccesos + "," + idSesion;
		}

		/// <summary>
		/// Sets only the reader and the code, so Fecha stays DateTime.MinValue and numAccesos stays
		/// 0.
		/// </summary>
		public CAccesos(long mlngIdLector, string strCodigo)
		{
			idLector = mlngIdLector;
			Codigo = strCodigo;
		}

		public CAccesos(string pstrCodigo, DateTime pdateFecha, long plngIdLector, int plngIdTipoAcceso,bool bIncidencias)
		{
			Codigo = pstrCodigo;
			Fecha = pdateFecha;
			idLector = plngIdLector;
			idTipoAcceso = plngIdTipoAcceso;
			// With bIncidencias the document type becomes -2; otherwise it keeps its default of 0.
			if (bIncidencias)
			{
				idTipoDocumento = -2;
			}
			// Each new read counts once; later UpdateNumAccesos calls raise this number, and
			// GetTotalAccesos sums it.
			numAccesos = 1;
		}

		/// <summary>
		/// Copies the sixteen shared columns, id included, so updating the result targets the same
		/// row. idControlHorario and bControlRepetidos are dropped.
		/// </summary>
		public CAccesos(CAccesosConControlRepetido oAcceso)
		{
			id = oAcceso.id;
			Codigo = oAcceso.Codigo;
			Fecha = oAcceso.Fecha;
			idLector = oAcceso.idLector;
			Enviado = oAcceso.Enviado;
			Online = oAcceso.Online;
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
	public class CAccesosConControlRepetido
	{
		public long id { get; set; }
		public string Codigo { get; set; }
		public DateTime Fecha { get; set; }
		public long idLector { get; set; }
		public bool Enviado { get; set; }
		public bool Online { get; set; }
		public int idTipoDocumento { get; set; }
		public int idTipoAcceso { get; set; }
		public int idJornada { get; set; }
		public int idPuerta { get; set; }
		public bool bReplica { get; set; }
		public int idZona { get; set; }
		public int idUsuario { get; set; }
		public int idPrivilegio { get; set; }
		public int numAccesos { get; set; }
		public int idSesion { get; set; }

		/// <summary>
		/// These two columns exist only on this class, so queries must supply them by name or they
		/// stay at their defaults.
		/// </summary>
		public int idControlHorario { get; set; }
		public bool bControlRepetidos { get; set; }
	}
}
