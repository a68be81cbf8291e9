/*
 * Links a code to an installation, built from an access row plus an installation id.
 */
using System;

namespace bAccessPhone.BaseDatos
{
    public class CCodigoSoloLN
    {
		public long idInstalacion { get; set; }
		public int idJornada { get; set; }
		public string Codigo { get; set; }
		public DateTime Fecha { get; set; }
		public long idLector { get; set; }
		public bool Enviado { get; set; }

		public CCodigoSoloLN()
		{ }

		/// <summary>
		/// Keeps only the day, code, date, reader and sent flag of the access; every other access
		/// column is dropped.
		/// </summary>
		public CCodigoSoloLN(CAccesos oAcceso, long pIdInstalacion)
		{
			idInstalacion = pIdInstalacion;
			idJornada = oAcceso.idJornada;
			Codigo = oAcceso.Codigo;
			Fecha = oAcceso.Fecha;
			idLector = oAcceso.idLector;
			Enviado = oAcceso.Enviado;		
		}
	}
}
