/*
 * SQLite settings row keyed by idConfiguracion. It holds door, installation and reader ids with
 * their names, the server address and port, an API URL, the current day and many feature flags.
 */
using SQLite;

namespace bAccessPhone.BaseDatos
{
  public class CConfiguracion
    {
		/// <summary>
		/// Not auto-incremented, so the caller chooses the key, and saving a second object under
		/// the same value conflicts with the first.
		/// </summary>
		[PrimaryKey]
        public int idConfiguracion { get; set; }
        public int idPuerta { get; set; }
        public long idInstalacion { get; set; }
        public bool bSoloLN { get; set; }
        public bool bSoloOffline { get; set; }
        public bool bClicker { get; set; }
        public bool bControlUsuarios { get; set; }
        public int iTmppremin { get; set; }
        public int iTmpposmin { get; set; }
        public int iModoVerificacion { get; set; }
        public bool bControlRepetidos { get; set; }
        public bool bVerificacionZonas { get; set; }
        public bool bSalidas { get; set; }
        public bool bVibrar { get; set; }
        public bool bModoAR { get; set; }
        public bool bHabilitarScan { get; set; }
        public bool bHabilitarClicker { get; set; }
        public bool bLog { get; set; }
        public bool bOcultarTeclear { get; set; }
        public bool bVerificaDoc { get; set; }
        public int iLectorModo { get; set; }
        public int iCliente { get; set; }
        /// <summary>
        /// The server is stored as separate text and integer fields, independent of urlAPIbAccess;
        /// nothing here keeps them consistent.
        /// </summary>
        public string IPServidor { get; set; }
        public int iPuertoServidor { get; set; }
        public long idLector { get; set; }
        public long TiempoVerificacion { get; set; }
        public string strLector { get; set; }
        public string strPuerta { get; set; }
        public int idTipoControl { get; set; }
        public int idJornada { get; set; }
        /// <summary>
        /// Stored text, not looked up, so it changes only when written here together with
        /// idJornada.
        /// </summary>
        public string DescriJornada { get; set; }
        public string CodigoConfiguracion { get; set; }
        public string urlAPIbAccess { get; set; }
        public bool bCheckOfflines { get; set; }

    }
}
