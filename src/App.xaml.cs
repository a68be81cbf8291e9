/*
 * App is the application root. Its constructor opens one shared SQLite connection, checks the
 * database and loads configuration record 1. Depending on the configuration code, it then either
 * reloads cached lookup data or wipes stored data before it sets MainPage. Many instance methods
 * relay calls from platform code to the page currently shown in the MasterDetailPage's navigation
 * detail. They forward only when that page is HomePage (or ConsultaPage) and drop the call
 * otherwise. Static fields hold state shared across the app: configuration, server handle, last
 * scanned code, download folder and log file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using bAccessPhone.Interfaces;
using SQLite;
using bAccessPhone.Formularios;
using bAccessPhone.Negocio;
using bAccessPhone.BaseDatos;

namespace bAccessPhone
{
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Shared configuration. The constructor fills its objXMLConfig, and CargaDatosIniciales
        /// fills its zone, document-type, privilege and time-band lists.
        /// </summary>
        public static NegConfiguracion oConfiguracion = new NegConfiguracion();
        /// <summary>
        /// Total of unsent incidents, accesses and codes for the current session, recomputed by
        /// ActualizaConexion.
        /// </summary>
        public static int lngDatosOffLine;
        public static string STVERSION = "2.22";
        public static List<int> lsIdListaLB = new List<int>();
        public static List<int> lsIdListaLN = new List<int>();


        public static string ultCodigoLeido = string.Empty;
        public static string ultCodigoLeidoSegundaImagen = string.Empty;
        public static DateTime ultFechaCodigoLeido = DateTime.Now;
        public static string ultEtiqueta= string.Empty;
        public static IServerbAccess oServer;

        public static object collisionLock = new object();

        /// <summary>
        /// Assigned by InicializaLog; Log dereferences it, so InicializaLog must run before any
        /// logging with bLog enabled.
        /// </summary>
        public static FileInfo ficheroLog;

        /// <summary>
        /// Set by the constructor and scanned by EliminarFicherosBin for .bin files.
        /// </summary>
        public static string strPathDownload;
        public static bool bUltOffline=false;
        public static bool bInterpretaCodigosbTicket25 = false;
        public App(IServerbAccess opServer, string pstrPathDownload)
        {
            InitializeComponent();
            strPathDownload = pstrPathDownload;

            // The connection is static, so it is created only on the first App construction in a
            // process. A later App instance reuses it and keeps the configuration already loaded
            // into the static oConfiguracion.
            if (App.connection == null)
            {
                // Opens or creates BDAccess.db3 in the platform-supplied database folder.
                // FullMutex serialises use of the one connection across threads, and DateTime
                // values are stored as ticks.
                connection = new SQLiteConnection(Path.Combine(DependencyService.Get<IConfig>().DirectorioDB, "BDAccess.db3"),
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.Create, storeDateTimeAsTicks: true);

                using (DACConfiguracion DAConfiguracion = new DACConfiguracion())
                {
                    // Verification runs before the configuration row with key 1 is read into the
                    // shared configuration object.
                    DAConfiguracion.VerificacionBBDD();
                    oConfiguracion.objXMLConfig = DAConfiguracion.GetConfiguracion(1);
                }
            }
            oServer = opServer;

            // The comparison is lower-cased and ordinal, so "BinaryIS" becomes "binaryis" and
            // passes, while "Binary" fails because it does not end in "is". A passing code reloads
            // cached data. Any other non-null code deletes all stored data and resets the ids. A
            // null code only resets the ids.
            if (oConfiguracion.objXMLConfig.CodigoConfiguracion!=null) { 
                 if (oConfiguracion.objXMLConfig.CodigoConfiguracion.ToLower().StartsWith("binary", StringComparison.Ordinal) &&
                 oConfiguracion.objXMLConfig.CodigoConfiguracion.ToLower().EndsWith("is", StringComparison.Ordinal))
                {
                    CargaDatosIniciales();
                }
                else
                {
                    EliminaTodosDatos();
                    InicializarDatosConfiguracion();

                }
            }
            else
            {
                InicializarDatosConfiguracion();
            }


            // Set last. The relay methods below cast or pattern-match MainPage as a
            // MasterDetailPage, so they find nothing to forward to before this point.
            MainPage = new MainPage();
        }

        /// <summary>
        /// Zeroes the installation, session, reader and door ids and blanks their names and the
        /// server IP on the in-memory configuration object; nothing here writes it back to the
        /// database.
        /// </summary>
        private void InicializarDatosConfiguracion()
        {
            oConfiguracion.objXMLConfig.idInstalacion = 0;
            oConfiguracion.objXMLConfig.idJornada = 0;
            oConfiguracion.objXMLConfig.idLector = 0;
            oConfiguracion.objXMLConfig.idPuerta = 0;
            oConfiguracion.objXMLConfig.strLector = string.Empty;
            oConfiguracion.objXMLConfig.strPuerta = string.Empty;
            oConfiguracion.objXMLConfig.DescriJornada = string.Empty;
            oConfiguracion.objXMLConfig.IPServidor = string.Empty;

        }


        /// <summary>
        /// Data arriving on a background thread is marshalled to the main thread because
        /// ActualizaMensajeBackgroud touches page UI.
        /// </summary>
        private void oNegMQTT_DataReceived(object sender, string e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActualizaMensajeBackgroud(e);
            });
        }
        public static SQLiteConnection connection = null;
        /// <summary>
        /// Looks up a table named exactly like type T in sqlite_master; a null scalar (no row)
        /// yields false. Requires the static connection to be open.
        /// </summary>
        public static bool TableExists<T>()
        {
            const string cmdText = "SELECT name FROM sqlite_master WHERE type='table' AND name=?";
            return connection.CreateCommand(cmdText, typeof(T).Name).ExecuteScalar<string>() != null;
        }
        /// <summary>
        /// Each session-scoped delete is followed by its parameterless overload for accesses and
        /// incidents. The lists, document types and zones are then cleared, followed by the
        /// in-memory zone list, and downloaded .bin files are removed.
        /// </summary>
        private void EliminaTodosDatos()
        {
            using (DACAccesos DAC = new DACAccesos()) {
                DAC.DeleteAccesos(oConfiguracion.objXMLConfig.idJornada);
                DAC.DeleteAccesos();
            }
            using (DACIncidencias DAC = new DACIncidencias()) {
                DAC.DeleteIncidencias(oConfiguracion.objXMLConfig.idJornada);
                DAC.DeleteIncidencias();
            }
            using (DACListaNegra DAC = new DACListaNegra()) {
                DAC.DeleteListaNegra();
            }
            using (DACNombreListaNegra DAC = new DACNombreListaNegra()) {
                DAC.DeleteNombreListaNegra();
            }
            using (DACListaBlanca DAC = new DACListaBlanca()) {
                DAC.DeleteListaBlanca();
            }
            using (DACNombreListaBlanca DAC = new DACNombreListaBlanca()) {
                DAC.DeleteNombreListaBlanca();
            }
            using (DACTipoDocumentoJornada DAC = new DACTipoDocumentoJornada()) {
                DAC.DeleteTipoDocumentoJornada();
            }
            using (DACZonasTipoDocumento DAC = new DACZonasTipoDocumento()) {
                DAC.DeleteZonaTipoDocumento();
            }
            using (DACZonas DAC = new DACZonas()) {
                DAC.DeleteZona();
            }
            oConfiguracion.lsZonasPermitidas.Clear();
            EliminarFicherosBin();
        }
        /// <summary>
        /// Loads lookup data into oConfiguracion and prunes old accesses and incidents for the
        /// current session. The door privilege depends on idPuerta, which the loaded configuration
        /// supplies. Any exception is swallowed, so later steps are skipped while lists loaded
        /// earlier stay in place.
        /// </summary>
        public void CargaDatosIniciales()
        {
            try
            {
                using (DACZonas DAC = new DACZonas()) {
                    oConfiguracion.lsZonasPermitidas = DAC.GetZonas();
                }
                using (DACTipoDocumentoJornada DAC = new DACTipoDocumentoJornada()) {
                    oConfiguracion.lsTipoDocumentoJornada = DAC.GetTiposDocumentoJornada();
                }
                using (DACPrivilegiosPuertas DAC = new DACPrivilegiosPuertas()) {
                    oConfiguracion.idPrivilegioPermitido = DAC.GetPrivilegioPuerta(oConfiguracion.objXMLConfig.idPuerta);
                }
                using (DACTipoDocumentoJornadaPrivilegio DAC = new DACTipoDocumentoJornadaPrivilegio()) {
                    oConfiguracion.lsTipoDocumentoJornadaPrivilegio = DAC.GetTipoDocumentoJornadaPrivilegio();
                }
                using (DACFranjas DAC = new DACFranjas()) {
                    oConfiguracion.lsFranjas = DAC.GetFranjas();
                }
                using (DACAccesos DAC = new DACAccesos()) {
                    DAC.DeleteAccesosAntiguos(oConfiguracion.objXMLConfig.idJornada);
                }
                using (DACIncidencias DAC = new DACIncidencias()) {
                    DAC.DeleteIncidenciasAntiguas(oConfiguracion.objXMLConfig.idJornada);
                }
                // Because ActualizaDatosLector uses type patterns, this does nothing when no
                // MasterDetailPage with a HomePage is shown yet, as during construction.
                ActualizaDatosLector();
            }
            catch
            {

            }
        }

        public void MuestraConsultaAccesos(string stCodigo, string stRespuesta)
        {
            // The call is forwarded only when the detail page is HomePage; otherwise it is
            // dropped.
            if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
            {
                if (NavPage.CurrentPage is HomePage Page)
                {
                    // The code and the reply are shown on two lines, separated by a newline.
                    Page.MuestraMensaje(stCodigo + "\n" + stRespuesta);
                }
            }
        }

        public void ActualizaMensajeBackgroud(string stMensaje)
        {
            if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
            {
                if (NavPage.CurrentPage is HomePage Page)
                {
                    Page.ActualizaMensajeBackground(true, stMensaje);
                }
            }
        }

        /// <summary>
        /// Returns false after asking HomePage to show its exit message. Returns true when any
        /// other page is current or the detail is not a NavigationPage.
        /// </summary>
        public bool DoBack
        {
            get
            {
                if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
                {
                    if (NavPage.CurrentPage is HomePage Page)
                    {
                        Page.MensajeSalir();
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// The battery percentage is cached in oConfiguracion.iBatt before HomePage is notified, so
        /// the page can read the new value. The value is returned whichever page is shown.
        /// </summary>
        public int ActualizaInfoBateria()
        {
            int iBatt = DependencyService.Get<IBattery>().RemainingChargePercent;
            oConfiguracion.iBatt = iBatt;

            if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
            {
                if (NavPage.CurrentPage is HomePage Page)
                {
                    
                    Page.ActualizaInfoBateria();
                }
            }
            return iBatt;

        }

        public void ActualizaMensajeBackground(bool bVisible, string mensaje)
        {
            if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
            {
                if (NavPage.CurrentPage is HomePage Page)
                {
                    Page.ActualizaMensajeBackground(bVisible, mensaje);
                }
            }
        }

        /// <summary>
        /// A MainPage that is not of type MainPage makes the cast throw; that failure, like any
        /// download error, is only logged.
        /// </summary>
        public void DownloadFile(string urlFile)
        {
            try
            {
                MainPage Page = (MainPage)Xamarin.Forms.Application.Current.MainPage;
                Page.DownloadFile(urlFile);
            }
            catch(Exception x)
            {
                Log("Error en DownloadFile con el fichero:" + urlFile+"  ERR:"+x.Message);
            }
        }

        


        /// <summary>
        /// Two passes are made, for "*.BIN" and "*.bin", because the pattern may match
        /// case-sensitively on the device. Where it does not, the second pass finds nothing since
        /// those files are already gone. One failed delete ends the loop, and the remaining files
        /// stay.
        /// </summary>
        public static void EliminarFicherosBin()
        {
            try
            {
                string[] lsficheroBin = Directory.GetFiles(App.strPathDownload, "*.BIN");

                if (lsficheroBin.Length != 0)
                {
                    foreach (var fstr in lsficheroBin)
                    {
                        Log("Se va a eliminar el fichero:" + fstr);
                        FileInfo fFileInfo = new FileInfo(fstr);
                        File.Delete(fFileInfo.FullName);
                        Log("Eliminado correctamente el fichero:" + fstr);
                    }
                }
                lsficheroBin = Directory.GetFiles(App.strPathDownload, "*.bin");

                if (lsficheroBin.Length != 0)
                {
                    foreach (var fstr in lsficheroBin)
                    {
                        Log("Se va a eliminar el fichero:" + fstr);
                        FileInfo fFileInfo = new FileInfo(fstr);
                        File.Delete(fFileInfo.FullName);
                        Log("Eliminado correctamente el fichero:" + fstr);
                    }
                }
            }
            catch (Exception x)
            {
                Log("Error al eliminar el fichero ERR:"+x.Message);
            }
        }

        /// <summary>
        /// A null access is ignored before any page lookup.
        /// </summary>
        public void MuestraInfoValidacion(NegAcceso oNegAcceso)
        {
            if ( oNegAcceso != null) { 
                if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
                {
                    if (NavPage.CurrentPage is HomePage Page)
                    {
                        Page.MuestraInfoValidacion(oNegAcceso);
                    }
                }
            }
        }

        /// <summary>
        /// Example: 2 unsent incidents, 5 accesses and 1 code give lngDatosOffLine = 8. The total
        /// is stored even when HomePage is not shown. Any exception is swallowed and leaves the
        /// previous total in place.
        /// </summary>
        public void ActualizaConexion(bool bConexServer)
        {
            try { 
                int iTotalIncidenciasSinEnviar = 0;
                int iTotalAccesosSinEnviar = 0;
                int iTotalSinEnviar = 0;
                using (DACIncidencias DAC = new DACIncidencias()) {
                    iTotalIncidenciasSinEnviar = DAC.GetTotalIncidenciasSinEnviar(App.oConfiguracion.objXMLConfig.idJornada);
                }
                using (DACAccesos DAC = new DACAccesos()) {
                    iTotalAccesosSinEnviar = DAC.GetTotalAccesosSinEnviar(App.oConfiguracion.objXMLConfig.idJornada);
                }
                using (DACCodigoSoloLN DAC = new DACCodigoSoloLN()) {
                    iTotalSinEnviar = DAC.GetTotalSinEnviar(App.oConfiguracion.objXMLConfig.idInstalacion, App.oConfiguracion.objXMLConfig.idJornada);
                }
                
                // The static total is assigned before the page check so other code reads the
                // current count even when no HomePage receives it.
                lngDatosOffLine = iTotalIncidenciasSinEnviar + iTotalAccesosSinEnviar + iTotalSinEnviar;

                if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
                {
                    if (NavPage.CurrentPage is HomePage Page)
                    {
                        Page.ActualizaConexion(bConexServer, lngDatosOffLine);
                    }
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Relays only to ConsultaPage, the query page, rather than HomePage; on any other page the
        /// code is dropped.
        /// </summary>
        public void ProcesaConsultaCodigo(string stCodigo)
        {
            if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
            {
                if (NavPage.CurrentPage is ConsultaPage Page)
                {
                    Page.ProcesarConsultaCodigo(stCodigo);
                }
            }
        }

        public void ProcesaConsultaRUT(string stCodigo)
        {
            if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
            {
                if (NavPage.CurrentPage is ConsultaPage Page)
                {
                    Page.ProcesarConsultaRUT(stCodigo);
                }
            }
        }


        /// <summary>
        /// Example with iSegundos = 3: the same code read 2 s after the last accepted read returns
        /// false and keeps the old timestamp, so the window runs from the last accepted read. Read
        /// again at 4 s, it returns true and restarts the timer. A different code is always
        /// accepted and becomes the new reference.
        /// </summary>
        public bool UltimaLecturaDiferente(string stCodigo, int iSegundos)
        {
            if (stCodigo == ultCodigoLeido)
            {
                if (ultFechaCodigoLeido.AddSeconds(iSegundos) < DateTime.Now)
                {
                    ultCodigoLeido = stCodigo;
                    ultFechaCodigoLeido = DateTime.Now;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                ultCodigoLeido = stCodigo;
                ultFechaCodigoLeido = DateTime.Now;
                return true;
            }
        }

        public void ProcesaCodigoEscaneado(string stCodigo)
        {
            if (((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail is NavigationPage NavPage)
            {
                if (NavPage.CurrentPage is HomePage Page)
                {
                    Page.ProcesarCodigoEscaneado(stCodigo);
                }
            }
        }

        /// <summary>
        /// Unlike the other relays, MainPage is pattern-matched rather than cast, so a missing or
        /// different root page causes no exception.
        /// </summary>
        public void ActualizaDatosLector()
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage MCPage)
            {
                if (MCPage.Detail is NavigationPage NavPage)
                {
                    if (NavPage.CurrentPage is HomePage Page)
                    {
                        Page.ActualizaDatosLector();
                    }
                }
            }
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }

        /// <summary>
        /// The log name is built from a zero-padded date; March becomes "03" in Log_YYYYMMDD.txt.
        /// The file itself is created by Log's first append.
        /// </summary>
        public static void InicializaLog(string pstPathDownload)
        {

            string stFecha = DateTime.Now.Year.ToString().PadLeft(4, '0') + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0');
            ficheroLog = new FileInfo(pstPathDownload + "/Log_" + stFecha + ".txt");

            // Every .txt file in the folder whose creation time is more than 10 days old is
            // deleted, whether or not Log wrote it.
            string[] lsficherologs = Directory.GetFiles(pstPathDownload, "*.txt");
            if (lsficherologs.Length != 0)
            {
                foreach (var fstr in lsficherologs)
                {
                    FileInfo fFileInfo = new FileInfo(fstr);
                    if (fFileInfo.CreationTime.AddDays(10) < DateTime.Now)
                    {
                        fFileInfo.Delete();
                    }
                }
            }
        }

        public static void Log(string stCadena)
        {
            // Nothing is written unless the loaded configuration enables logging.
            if (App.oConfiguracion.objXMLConfig.bLog)
            {
                // The writer opens in append mode, creating the file if absent, and is closed
                // after each line so the file is not held open between calls.
                StreamWriter l_sw = new StreamWriter(ficheroLog.FullName, true);
                l_sw.WriteLine(DateTime.Now.ToString() + " " + stCadena);
                l_sw.Close();
            }
        }
    }
}
