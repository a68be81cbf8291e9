/*
 * Validates each code read against the local database through NegAcceso, and keeps the reader in
 * step with the server on a five-second Device timer that only EstableceConexionServerbAccess
 * starts. Each cycle reads the battery on the main thread, then works on a worker thread: it
 * rereads configuration row 1, fetches the reader's programming, stores it on the main thread,
 * downloads lists not yet imported and posts offline records. bEnCiclo and bRepetirCiclo let one
 * cycle run at a time and fold requests made meanwhile into a single rerun. bConectado carries the
 * outcome to the indicator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using bAccessPhone.BaseDatos;
using bAccessPhone.Interfaces;
using bAccessPhone.Negocio;
using bAccessPhone.bAccessRest;

namespace bAccessPhone.Droid
{
    /// <summary>
    /// The reader's side of the bAccess server: validates the codes read against the local database
    /// and, every few seconds, keeps configuration, programming, lists and offline records in step
    /// with the server.
    /// </summary>
    public class CServerbAccess : IServerbAccess
    {
        const int SEGUNDOS_CICLO = 5;

        private readonly string strUIdTerminal;
        /// <summary>
        /// Sent to the server as ultimaLectura on each cycle; it holds the construction time until
        /// ActualizaFechaUltimaLectura first runs.
        /// </summary>
        private DateTime dtUltimaLectura = DateTime.Now;
        /// <summary>
        /// True only when the last cycle that reached the server fetched, stored, downloaded and
        /// sent without error. It starts false, and a cycle stopped for lack of a server or
        /// installation leaves it unchanged.
        /// </summary>
        private bool bConectado;
        private bool bTimerIniciado;
        private bool bEnCiclo;
        private bool bRepetirCiclo;
        /// <summary>
        /// Holds the names of lists imported since start or since the last ReInicializaConexion; a
        /// name already here is not downloaded again.
        /// </summary>
        private readonly HashSet<string> lsListasImportadas = new HashSet<string>();

        public MainActivity oActivity;
        public App AppPortable;

        public bool bConsultaCodigo { get; set; }
        public bool bConsultaRUT { get; set; }

        public CServerbAccess(string uid)
        {
            strUIdTerminal = uid;
        }

        public string GetoUIdTerminal()
        {
            return strUIdTerminal;
        }

        public void ActualizaFechaUltimaLectura()
        {
            dtUltimaLectura = DateTime.Now;
        }

        /// <summary>
        /// Reader, jornada and door come from the in-memory configuration, so values stored by the
        /// last GuardaDatosLector apply to the next read at once.
        /// </summary>
        private CAccesos NuevoAcceso(string stCodigo, NegAcceso.mnuTipoAcceso tipoAcceso)
        {
            CConfiguracion oConf = App.oConfiguracion.objXMLConfig;
            CAccesos oAcceso = new CAccesos(stCodigo, DateTime.Now, oConf.idLector, (int)tipoAcceso, false);
            oAcceso.idJornada = oConf.idJornada;
            oAcceso.idPuerta = oConf.idPuerta;
            return oAcceso;
        }

        /// <summary>
        /// The document type is worked out first, and the local check runs only if the incidence is
        /// still Valida afterwards. When bSoloLN is set, a code that is still valid also goes to
        /// InsertaCodigoModoSoloListaNegra. Any other incidence is stored as such. The indicator
        /// shows the last cycle's result; no server call is made here.
        /// </summary>
        public void ProcesaCodigoLeido(string stCodigo, ref NegAcceso oNegAcceso)
        {
            oNegAcceso.oAcceso = NuevoAcceso(stCodigo, NegAcceso.mnuTipoAcceso.Entrada);
            oNegAcceso.bVerificacionZonas = App.oConfiguracion.objXMLConfig.bVerificacionZonas;
            oNegAcceso.oAcceso.idTipoDocumento = oNegAcceso.ObtenerTipoDocumento(App.oConfiguracion);
            if (oNegAcceso.idTipoIncidencia == NegAcceso.mnuIncidencia.Valida)
            {
                oNegAcceso.ValidaAccesoLocal(false);
                if (App.oConfiguracion.objXMLConfig.bSoloLN && oNegAcceso.idTipoIncidencia == NegAcceso.mnuIncidencia.Valida)
                {
                    oNegAcceso.InsertaCodigoModoSoloListaNegra();
                }
            }
            else
            {
                oNegAcceso.AgregaIncidenciaLocal();
            }
            AppPortable.ActualizaConexion(bConectado);
        }

        public void ProcesaCodigoSalida(string stCodigo, ref NegAcceso oNegAcceso)
        {
            oNegAcceso.oAcceso = NuevoAcceso(stCodigo, NegAcceso.mnuTipoAcceso.Salida);
            oNegAcceso.AgregaAccesoSalida();
            AppPortable.ActualizaConexion(bConectado);
        }

        /// <summary>
        /// A second call starts no second timer but still runs a cycle at once. The timer lambda
        /// returns true, so the timer keeps firing.
        /// </summary>
        public void EstableceConexionServerbAccess()
        {
            if (!bTimerIniciado)
            {
                bTimerIniciado = true;
                Device.StartTimer(TimeSpan.FromSeconds(SEGUNDOS_CICLO), () => { IniciaCiclo(); return true; });
            }
            IniciaCiclo();
        }

        /// <summary>
        /// After a configuration code: the reader works from configuration row 1 as stored, and talks
        /// to the server it names at once.
        /// </summary>
        public void ReInicializaConexion()
        {
            using (DACConfiguracion oDAC = new DACConfiguracion())
            {
                App.oConfiguracion.objXMLConfig = oDAC.GetConfiguracion(1);
            }
            // Cleared so that every list the next programming names is downloaded and imported
            // again, for example from a newly configured server.
            lsListasImportadas.Clear();
            IniciaCiclo();
        }

        /// <summary>
        /// Runs on the main thread: the battery is read there, the server is asked in the background.
        /// A cycle asked for while another runs starts as soon as that one ends.
        /// </summary>
        private void IniciaCiclo()
        {
            if (bEnCiclo)
            {
                bRepetirCiclo = true;
                return;
            }
            bEnCiclo = true;
            int iBatt = AppPortable.ActualizaInfoBateria();
            Task.Run(() =>
            {
                try
                {
                    Sincroniza(iBatt);
                }
                finally
                {
                    // Runs even when Sincroniza throws, for instance from the database read before
                    // its try, so bEnCiclo is always cleared. Ticks that arrive while a cycle runs
                    // only set bRepetirCiclo, so two or three of them still give one rerun, and it
                    // starts as soon as the running cycle ends.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        bEnCiclo = false;
                        if (bRepetirCiclo)
                        {
                            bRepetirCiclo = false;
                            IniciaCiclo();
                        }
                    });
                }
            });
        }

        private void Sincroniza(int iBatt)
        {
            CConfiguracion oConf;
            using (DACConfiguracion oDAC = new DACConfiguracion())
            {
                // Read from the database rather than App.oConfiguracion, so a server address and
                // installation stored by a configuration code take effect on the next cycle.
                oConf = oDAC.GetConfiguracion(1);
            }
            // Without a server address, or with installation 0, the cycle does nothing: no
            // request, and no change to bConectado or the indicator.
            if (string.IsNullOrEmpty(oConf.IPServidor) || oConf.idInstalacion == 0)
            {
                return;
            }
            ClienteRest oCliente = new ClienteRest(oConf.IPServidor, oConf.iPuertoServidor);
            try
            {
                string stLector = oCliente.GetLector(strUIdTerminal, oConf.idInstalacion, oConf.idLector, iBatt, dtUltimaLectura);
                CProgramacionLector oProgramacion = JsonConvert.DeserializeObject<CProgramacionLector>(stLector);
                // Blocks this worker until the main thread has stored everything, so lists and
                // offline sends follow the new programming. An exception in GuardaDatosLector
                // faults the task, Wait rethrows it, and the catch marks the cycle not connected.
                Device.InvokeOnMainThreadAsync(() => GuardaDatosLector(stLector, oProgramacion)).Wait();
                // An idLector of -1, -2 or 0 skips the list download, but offline records are
                // still sent.
                if (oProgramacion.idLector > 0)
                {
                    DescargaListas(oCliente, oProgramacion.Listas);
                }
                EnviaDatosOffline(oCliente, oConf.idInstalacion);
                bConectado = true;
            }
            catch (Exception ex)
            {
                App.Log("CServerbAccess Sincroniza ERR:" + ex.Message);
                bConectado = false;
            }
            Device.BeginInvokeOnMainThread(() => AppPortable.ActualizaConexion(bConectado));
        }

        /// <summary>
        /// Stores what the server holds for this reader: its identity, door, jornada and verification
        /// on configuration row 1 (the device's own options, which the server does not send, stay), and
        /// the programming. idLector -1 (held by another terminal) or -2 (unknown) only shows on screen.
        /// </summary>
        private void GuardaDatosLector(string stLector, CProgramacionLector oProgramacion)
        {
            // Only the in-memory id changes here; the stored row and every programming table keep
            // what the last positive answer left. An idLector of 0 takes the full path below.
            if (oProgramacion.idLector < 0)
            {
                App.oConfiguracion.objXMLConfig.idLector = oProgramacion.idLector;
                AppPortable.ActualizaDatosLector();
                return;
            }
            // Overwrites just the properties present in the JSON. For example, a bVibrar that the
            // server does not send keeps the value ConfiguracionPage saved.
            JsonConvert.PopulateObject(stLector, App.oConfiguracion.objXMLConfig);
            using (DACConfiguracion oDAC = new DACConfiguracion())
            {
                oDAC.UpdateConfiguracion(App.oConfiguracion.objXMLConfig);
            }
            using (DACZonas oDAC = new DACZonas())
            {
                oDAC.DeleteZona();
                oProgramacion.Zonas.Where(z => z.Asignada).ToList().ForEach(oDAC.InsertZona);
            }
            using (DACZonasTipoDocumento oDAC = new DACZonasTipoDocumento())
            {
                oDAC.DeleteZonaTipoDocumento();
                oProgramacion.ZonasTipoDocumento.ForEach(oDAC.InsertZonaTipoDocumento);
            }
            using (DACTipoDocumentoJornada oDAC = new DACTipoDocumentoJornada())
            {
                oDAC.DeleteTipoDocumentoJornada();
                oProgramacion.TiposDocumentoJornada.ForEach(oDAC.InsertTipoDocumentoJornada);
            }
            using (DACFranjas oDAC = new DACFranjas())
            {
                oDAC.DeleteFranjas();
                oProgramacion.Franjas.ForEach(oDAC.InsertFranja);
            }
            using (DACPrivilegiosPuertas oDAC = new DACPrivilegiosPuertas())
            {
                oDAC.DeletePrivilegioPuerta();
                oProgramacion.PrivilegiosPuertas.ForEach(oDAC.InsertPrivilegiosPuerta);
            }
            using (DACTipoDocumentoJornadaPrivilegio oDAC = new DACTipoDocumentoJornadaPrivilegio())
            {
                oDAC.DeleteTipoDocumentoJornadaPrivilegio();
                oProgramacion.TiposDocumentoJornadaPrivilegio.ForEach(oDAC.InsertTipoDocumentoJornadaPrivilegio);
            }
            App.oConfiguracion.lsZonas = oProgramacion.Zonas;
            AppPortable.CargaDatosIniciales();
            AppPortable.ActualizaDatosLector();
        }

        private void DescargaListas(ClienteRest oCliente, List<string> lsListas)
        {
            // A name repeated in one answer is fetched only once, because the Where is evaluated
            // lazily and sees the Add below.
            foreach (string stLista in lsListas.Where(l => !lsListasImportadas.Contains(l)))
            {
                AppPortable.DownloadFile(oCliente.UrlLista(stLista));
                string stFichero = Path.Combine(App.strPathDownload, stLista);
                // If the file is not there after DownloadFile, the name is not recorded and the
                // next cycle tries again. The name is recorded even when the import logged an
                // error, because ImportarFicherosLista catches its own exceptions.
                if (File.Exists(stFichero))
                {
                    ImportarFicherosLista(new string[] { stFichero });
                    lsListasImportadas.Add(stLista);
                }
            }
        }

        /// <summary>
        /// Sends what was read offline; each record is marked sent only after the server stored it.
        /// </summary>
        private void EnviaDatosOffline(ClienteRest oCliente, long idInstalacion)
        {
            NegAcceso oNegAcceso = new NegAcceso();
            List<CAccesosConControlRepetido> lsAccesos = oNegAcceso.DameAccesosOffline();
            if (lsAccesos != null && lsAccesos.Count > 0)
            {
                // Envia throws on any non-200 answer, so records are marked only after success. A
                // failure here also skips incidencias and codigossololn until the next cycle.
                oCliente.Envia("accesos", lsAccesos);
                lsAccesos.ForEach(oNegAcceso.ActualizaAEnviado);
            }
            List<CIncidencias> lsIncidencias = oNegAcceso.DameIncidenciasOffline();
            if (lsIncidencias != null && lsIncidencias.Count > 0)
            {
                oCliente.Envia("incidencias", lsIncidencias);
                lsIncidencias.ForEach(oNegAcceso.ActualizaAEnviado);
            }
            List<CCodigoSoloLN> lsCodigos = oNegAcceso.ObtenerCodigosSoloLN_SinEnviar(idInstalacion);
            if (lsCodigos.Count > 0)
            {
                oCliente.Envia("codigossololn", lsCodigos);
                lsCodigos.ForEach(oNegAcceso.ActualizaCodigoSoloLN_AEnviado);
            }
        }

        /// <summary>
        /// Each list file (first line B or N;idLista;idTipo;idTipoDocumento;idJornada;descripcion;mensaje,
        /// then one code a line) becomes a white or black list; the file is removed once imported.
        /// </summary>
        public void ImportarFicherosLista(string[] arrFicheros)
        {
            // Each file has its own try: a bad file is logged and left on disk, and the rest are
            // still imported.
            foreach (string stFichero in arrFicheros)
            {
                try
                {
                    string[] lsLineas = File.ReadAllLines(stFichero, Encoding.UTF8);
                    // Fields are read by position, so a header with fewer than seven fields, or a
                    // non-number where a number is expected, throws and is logged. Example:
                    // N;12;1;0;3;Visitas;Denegado gives black list 12, type 1, document type 0 and
                    // jornada 3.
                    string[] lsCabecera = lsLineas[0].Split(';');
                    int idLista = int.Parse(lsCabecera[1]);
                    int idTipo = int.Parse(lsCabecera[2]);
                    int idTipoDocumento = int.Parse(lsCabecera[3]);
                    int idJornada = int.Parse(lsCabecera[4]);
                    // Blank lines are dropped and spaces around each code are trimmed.
                    List<string> lsCodigos = lsLineas.Skip(1).Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
                    NegAcceso oNegAcceso = new NegAcceso();
                    // Only an exact B makes a white list; any other first field, including a
                    // lowercase b, is imported as black.
                    if (lsCabecera[0] == "B")
                    {
                        oNegAcceso.GuardarNombreListaBlanca(new CNombreListaBlanca { idLista = idLista, idTipo = idTipo, descripcion = lsCabecera[5], Mensaje = lsCabecera[6] }, idJornada);
                        oNegAcceso.InsertaListaBlanca(lsCodigos.Select(c => new CListaBlanca { Codigo = c, idLista = idLista, idJornada = idJornada, idTipo = idTipo, idTipoDocumento = idTipoDocumento }).ToList(), true);
                    }
                    else
                    {
                        oNegAcceso.GuardarNombreListaNegra(new CNombreListaNegra { idLista = idLista, idTipo = idTipo, descripcion = lsCabecera[5], Mensaje = lsCabecera[6] }, idJornada);
                        lsCodigos.ForEach(c => oNegAcceso.InsertaListaNegra(new CListaNegra { Codigo = c, idLista = idLista, idJornada = idJornada, idTipo = idTipo }));
                    }
                    long lngTotal = 0;
                    // The total is only logged; idTipo is passed by ref, so this call may
                    // overwrite it.
                    oNegAcceso.DameTotalLista(idLista, ref idTipo, ref lngTotal);
                    File.Delete(stFichero);
                    App.Log("Importada la lista " + stFichero + " con " + lngTotal.ToString() + " códigos");
                }
                catch (Exception ex)
                {
                    App.Log("Error al importar el fichero " + stFichero + " ERR:" + ex.Message);
                }
            }
        }
    }
}
