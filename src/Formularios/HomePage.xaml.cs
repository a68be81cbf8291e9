/*
 * Runs the main scanning screen of an access-control reader. It takes codes from the camera
 * scanner, the manual entry box, a clicker button or an outside caller, turns them into access
 * checks and shows each outcome with images, labels and sounds. Every code first passes
 * VerificaComando, which catches reader commands starting with "binary" and rewrites the stored
 * settings. Only when that returns false does ValidaCodigoLeido normalize the code, App.oServer
 * decide entry or exit, and MuestraInfoValidacion render the result. The page reads and writes the
 * shared App.oConfiguracion.objXMLConfig, stores changes through DACConfiguracion and then
 * refreshes its labels through ActualizaModoLector and ActualizaDatosLector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using System.Threading;
using Xamarin.Essentials;
using System.Diagnostics;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using System.Net.NetworkInformation;

namespace bAccessPhone.Formularios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Last connection state drawn in imgConex, so ActualizaConexion swaps the image only when
        /// the state changes. It starts false, so a first report of no connection leaves whatever
        /// image the XAML sets.
        /// </summary>
        bool bUltEstadoConex;
        public bool bSalir = false;
        

        public HomePage()
		{
			// Controls exist only after InitializeComponent, so the event wiring and the three
			// refresh calls must follow it. Those refresh calls dereference
			// App.oConfiguracion.objXMLConfig, so the configuration must already be loaded when
			// the page is built.
			InitializeComponent();
            lbCodigoLeido.Text = String.Empty;
            btnScan.Clicked += BtnScan_Clicked;
            btnClicker.Clicked += BtnClicker_Clicked;
            imgModo.Clicked += ImgModo_Clicked;
            Title = "bAccessPhone " + App.STVERSION;
            ActualizaModoLector();
            ActualizaInfoBateria();
            ActualizaDatosLector();
        }


        /// <summary>
        /// Takes the current server link state and the number of reads held offline. Example:
        /// (true, 3) after a disconnected spell switches to ConexionOK.png and shows "3", while
        /// (true, 0) blanks the counter.
        /// </summary>
        public void ActualizaConexion(bool bConexServer, int numAccesosOfflines)
        {
            if (bConexServer != bUltEstadoConex)
            {
                if (bConexServer)
                {
                    imgConex.Source = "ConexionOK.png";
                }
                else
                {
                    imgConex.Source = "ConexionNO.png";
                }
                bUltEstadoConex = bConexServer;
            }

            // Cleared first so that a count which drops to zero disappears instead of keeping the
            // last number shown.
            lbAccesosOffline.Text = String.Empty;
            if (numAccesosOfflines>0)
            {
                lbAccesosOffline.Text = numAccesosOfflines.ToString();
            }

            // Time slots are recalculated only when a slot list exists. The current slot is
            // fetched fresh on each call, so the label follows the clock. Example: a slot at 9:05
            // appends " [Franja 09:05]".
            if (App.oConfiguracion.lsFranjas != null)
            {
                using (BaseDatos.DACFranjas p = new BaseDatos.DACFranjas())
                {
                    App.oConfiguracion.oFranja = p.GetFranjaActual();
                }

                if (App.oConfiguracion.objXMLConfig.DescriJornada != null && App.oConfiguracion.objXMLConfig.DescriJornada != String.Empty)
                {
                    lbJornada.Text = App.oConfiguracion.objXMLConfig.DescriJornada;
                    // Asterisks mark a shift where document verification is off, and
                    // ActualizaDatosLector uses the same marking.
                    if(App.oConfiguracion.objXMLConfig.bVerificaDoc == false) { lbJornada.Text = "** " + lbJornada.Text + " **"; }
                    if (App.oConfiguracion.oFranja != null)
                    {
                        lbJornada.Text = lbJornada.Text + " [Franja " + App.oConfiguracion.oFranja.hora.Hour.ToString("00") + ":" + App.oConfiguracion.oFranja.hora.Minute.ToString("00") + "]" ;
                    }
                }                
            } 
        }
        /// <summary>
        /// Renders one processed read. It clears the result labels, fills in the count, tag and
        /// document-type text, picks image and sound by idTipoIncidencia, and schedules a swap to a
        /// secondary image. idTipoDocumento -999 marks a synthetic read built by
        /// BtnClicker_Clicked.
        /// </summary>
        public void MuestraInfoValidacion(Negocio.NegAcceso oNegAcceso)
        {
            string imgSegunda = String.Empty;
            
            lbCodigoLeido.Text = DateTime.Now.ToString("HH:mm:ss") + " - " + oNegAcceso.oAcceso.Codigo;
            // Kept app-wide so the delayed image swap below can tell whether a newer code has been
            // read in the meantime.
            App.ultCodigoLeidoSegundaImagen = oNegAcceso.oAcceso.Codigo;
            lbMensaje.Text = String.Empty;
            lbEtiqueta.Text = String.Empty;
            lbPuertaErronea.Text = String.Empty;
            // Example: numAccesos 1 gives "Código para 1 acceso" and 4 gives "Código para 4
            // accesos". Clicker reads never show this line.
            if (oNegAcceso.oAcceso.numAccesos > 0 && oNegAcceso.oAcceso.idTipoDocumento != -999)
            {
                if(oNegAcceso.oAcceso.numAccesos == 1)
                {
                    lbPuertaErronea.Text = "Código para " + oNegAcceso.oAcceso.numAccesos.ToString() + " acceso";
                }
                else
                {
                    lbPuertaErronea.Text = "Código para " + oNegAcceso.oAcceso.numAccesos.ToString() + " accesos";
                }                
            }
            if (oNegAcceso.Etiqueta != null && oNegAcceso.Etiqueta.Length > 0)
            {
                lbEtiqueta.Text = oNegAcceso.Etiqueta;
            }
            

            // Document type 0 means there is no type, so no lookup is made. A type the
            // configuration does not know leaves lbMensaje blank.
            if (oNegAcceso.oAcceso.idTipoDocumento!= 0)
            {
                BaseDatos.CTipoDocumentoJornada oTipoDoc = Negocio.NegAcceso.ObtenerTipoDocumento(oNegAcceso.oAcceso.idTipoDocumento, App.oConfiguracion);
                if (oTipoDoc != null)
                {
                    lbMensaje.Text = oTipoDoc.Descripcion;
                }
            }
            App.Log("Código:" + oNegAcceso.oAcceso.Codigo + " resultado:" + oNegAcceso.idTipoIncidencia.ToString());
            if (oNegAcceso.idTipoIncidencia == Negocio.NegAcceso.mnuIncidencia.Valida)
            {                
                // Mode 1 is entry. Any other mode shows the exit images for a valid read.
                if(App.oConfiguracion.objXMLConfig.iLectorModo == 1)
                {
                    imgResultado.Source = "valido.png";
                    imgSegunda = "valido2.png";
                }
                else
                {
                    imgResultado.Source = "salida.png";
                    imgSegunda = "salida2.png";
                }   
                
                // A type-specific valid sound overrides the online/offline choice and leaves
                // App.bUltOffline untouched.
                if(oNegAcceso.idTipoSonidoValido > 0)
                {
                    DependencyService.Get<Interfaces.IAudio>().PlayES();
                }
                else
                {
                    // App.bUltOffline records whether the previous valid read was offline. So the
                    // first offline valid read plays PlaySI. PlayOF plays only for an offline read
                    // that follows another offline one, and only while bCheckOfflines is set. An
                    // online read then clears the flag again.
                    if (oNegAcceso.oAcceso.Online || oNegAcceso.oAcceso.idTipoDocumento == -999)
                    {
                        DependencyService.Get<Interfaces.IAudio>().PlaySI();
                    }
                    else if(App.bUltOffline == true && App.oConfiguracion.objXMLConfig.bCheckOfflines)
                    {
                        DependencyService.Get<Interfaces.IAudio>().PlayOF();
                    }
                    else
                    {
                        DependencyService.Get<Interfaces.IAudio>().PlaySI();
                    }

                    // Clicker reads are left out, so they neither start nor break a run of offline
                    // reads.
                    if(oNegAcceso.oAcceso.idTipoDocumento != -999)
                    {
                        App.bUltOffline = !oNegAcceso.oAcceso.Online; 
                    }
                }
            }
            else if (oNegAcceso.idTipoIncidencia == Negocio.NegAcceso.mnuIncidencia.NoAcceso)
            {
                imgResultado.Source = "Noacceso.png";
                imgSegunda = "Noacceso2.png";
                DependencyService.Get<Interfaces.IAudio>().PlayNO(App.oConfiguracion.objXMLConfig.bVibrar);
            }
            else if (oNegAcceso.idTipoIncidencia == Negocio.NegAcceso.mnuIncidencia.No_Valida)
            {
                imgResultado.Source = "NoValido.png";
                imgSegunda = "NoValido2.png";
                DependencyService.Get<Interfaces.IAudio>().PlayNO(App.oConfiguracion.objXMLConfig.bVibrar);
            }
            else if (oNegAcceso.idTipoIncidencia == Negocio.NegAcceso.mnuIncidencia.EntradaRechazadaOperador)
            {
                imgResultado.Source = "NoValido.png";
                imgSegunda = "NoValido2.png";
                DependencyService.Get<Interfaces.IAudio>().PlayNO(App.oConfiguracion.objXMLConfig.bVibrar);
            }
            else if (oNegAcceso.idTipoIncidencia == Negocio.NegAcceso.mnuIncidencia.ListaNegra)
            {
                imgResultado.Source = "NoValido.png";
                imgSegunda = "NoValido2.png";
                DependencyService.Get<Interfaces.IAudio>().PlayNO(App.oConfiguracion.objXMLConfig.bVibrar);
            }
            else if (oNegAcceso.idTipoIncidencia == Negocio.NegAcceso.mnuIncidencia.PuertaErronea)
            {
                imgResultado.Source = "puertaErronea.png";
                imgSegunda = "puertaErronea2.png";
                // A wrong-door result needs a zone in order to list the right doors. When the read
                // carried no zone, it is derived from the document type.
                if(oNegAcceso.oAcceso.idZona == 0)
                {
                    oNegAcceso.oAcceso.idZona = Negocio.NegAcceso.ObtenerZonaTipoDocumento(oNegAcceso.oAcceso.idTipoDocumento);
                }
                // This overwrites any access-count text set above. An empty door list leaves the
                // label blank, without the "Acceso por: " prefix.
                lbPuertaErronea.Text = Negocio.NegAcceso.ObtenerPuertasDocumentoLeido(oNegAcceso.oAcceso.idZona, App.oConfiguracion);
                if(lbPuertaErronea.Text != null && lbPuertaErronea.Text.Length > 0)
                {
                    lbPuertaErronea.Text = "Acceso por: " + lbPuertaErronea.Text;
                }
                DependencyService.Get<Interfaces.IAudio>().PlayPE(App.oConfiguracion.objXMLConfig.bVibrar);
            }
            else if (oNegAcceso.idTipoIncidencia == Negocio.NegAcceso.mnuIncidencia.Repetido)
            {
                imgResultado.Source = "repetido.png";
                imgSegunda = "repetido2.png";
                DependencyService.Get<Interfaces.IAudio>().PlayNO(App.oConfiguracion.objXMLConfig.bVibrar);
            }

            // After 1.5 s on a pool thread, the result image switches to its secondary version,
            // but only if no other code was read in between. The change is sent back to the main
            // thread because controls are updated there. Reading the same code twice in a row lets
            // both timers fire.
            Task.Run(() =>
            {
                Thread.Sleep(1500);
                if (App.ultCodigoLeidoSegundaImagen == oNegAcceso.oAcceso.Codigo)
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CambiaLabelResultado(imgSegunda);
                    });
                }

            });

        }
        /// <summary>
        /// Reached only through Device.BeginInvokeOnMainThread in MuestraInfoValidacion, so it
        /// always runs on the main thread.
        /// </summary>
        private void CambiaLabelResultado(string stimagen)
        {
            imgResultado.Source = stimagen;
        }

        /// <summary>
        /// Replaces the last-code label with the progress label while a file downloads. Nothing
        /// here hides it again; ActualizaMensajeBackground with bVisible false restores the
        /// last-code label.
        /// </summary>
        public void MuestraInfoDescargaArchivo(bool bDownloading, string stFichero)
        {
            lbCodigoLeido.IsVisible = false;
            lbProgressBar.IsVisible = true;

            if(bDownloading)
            {
                lbProgressBar.Text = "Descargando fichero " + stFichero + "...";
            }
            else
            {
                lbProgressBar.Text = "Fin descarga fichero " + stFichero;
            }            
        }

        /// <summary>
        /// Switches between the progress label and the last-code label, so exactly one of the two
        /// is visible after the call.
        /// </summary>
        public void ActualizaMensajeBackground(bool bVisible, string mensaje)
        {
            lbCodigoLeido.IsVisible = !bVisible;
            lbProgressBar.IsVisible = bVisible;
            lbProgressBar.Text = mensaje;
        }

        /// <summary>
        /// Fills lbLector and lbJornada from the stored reader settings. An idLector of 0 or below
        /// means there is no usable reader: -1 and -2 each get their own text. Otherwise the text
        /// depends on whether a configuration code has ever been stored.
        /// </summary>
        public void ActualizaDatosLector()
        {
            if (App.oConfiguracion.objXMLConfig.idLector <= 0)
            {
                if(App.oConfiguracion.objXMLConfig.idLector == -1)
                {
                    lbJornada.Text = "Lector con este identifcador ya conectado";
                }
                else if(App.oConfiguracion.objXMLConfig.idLector == -2)
                {
                    lbJornada.Text = "Lector con este identifcador no permitido";
                }
                else if (App.oConfiguracion.objXMLConfig.CodigoConfiguracion == null || App.oConfiguracion.objXMLConfig.CodigoConfiguracion == String.Empty)
                {
                    lbJornada.Text = "Sin configurar";
                }
                else
                {
                    lbJornada.Text = "Sin datos del servidor";
                }
                // Every non-positive id ends up asking for the configuration code to be scanned
                // again.
                lbLector.Text = "Necesaria lectura del código de configuración";

            }
            else
            {
                // Reader and door names are shown only when both are present. Otherwise the label
                // either asks for configuration or stays blank while server data is pending.
                if (App.oConfiguracion.objXMLConfig.strLector != null && App.oConfiguracion.objXMLConfig.strLector != String.Empty &&
                    App.oConfiguracion.objXMLConfig.strPuerta != null && App.oConfiguracion.objXMLConfig.strPuerta != String.Empty)
                {
                    lbLector.Text = App.oConfiguracion.objXMLConfig.strLector.Trim() + " " + App.oConfiguracion.objXMLConfig.strPuerta.Trim();
                }
                else
                {
                    if (App.oConfiguracion.objXMLConfig.CodigoConfiguracion == null || App.oConfiguracion.objXMLConfig.CodigoConfiguracion == String.Empty)
                    {
                        lbLector.Text = "Necesaria lectura del código de configuración";
                    }
                    else
                    {
                        lbLector.Text = String.Empty;
                    }
                }

                // No time-slot suffix is added here; ActualizaConexion appends it when a slot list
                // exists.
                if (App.oConfiguracion.objXMLConfig.DescriJornada != null && App.oConfiguracion.objXMLConfig.DescriJornada != String.Empty)
                {
                    lbJornada.Text = App.oConfiguracion.objXMLConfig.DescriJornada;
                    if (App.oConfiguracion.objXMLConfig.bVerificaDoc == false) 
                    { 
                        lbJornada.Text = "** " + lbJornada.Text + " **"; 
                    }
                }
                else
                {
                    if (App.oConfiguracion.objXMLConfig.CodigoConfiguracion == null || App.oConfiguracion.objXMLConfig.CodigoConfiguracion == String.Empty)
                    {
                        lbJornada.Text = "Sin configurar";
                    }
                    else
                    {
                        lbJornada.Text = "Sin datos del servidor";
                    }
                }
            }
        }

             
        /// <summary>
        /// Picks the icon by percentage: 0–25 gives bateria4, 26–49 bateria3, 50–74 bateria2, and
        /// 75 or more bateria. Example: 50 gives bateria2 and 25 gives bateria4.
        /// </summary>
        public void ActualizaInfoBateria()
        {
            lbBateria.Text = App.oConfiguracion.iBatt.ToString() + "%";
            if (App.oConfiguracion.iBatt <= 25)
            {
                imgBateria.Source = "bateria4.png";
            }
            else if (App.oConfiguracion.iBatt > 25 && App.oConfiguracion.iBatt < 50)
            {
                imgBateria.Source = "bateria3.png";
            }
            else if (App.oConfiguracion.iBatt >= 50 && App.oConfiguracion.iBatt < 75)
            {
                imgBateria.Source = "bateria2.png";
            }
            else
            {
                imgBateria.Source = "bateria.png";
            }
        }

        /// <summary>
        /// Shows iLectorModo and the button flags on screen. Mode 1 is entry, shown as "Sólo Lista
        /// Negra" when bSoloLN is set; any other value shows as exit. It is called after each mode
        /// change so the label, color and icon match the stored value.
        /// </summary>
        public void ActualizaModoLector()
        {
            if (App.oConfiguracion.objXMLConfig.iLectorModo == 1)
            {
                if(App.oConfiguracion.objXMLConfig.bSoloLN == true)
                {
                    lbModo.Text = "Sólo Lista Negra";
                    lbModo.TextColor = Color.Black;
                    imgModo.Source = "soloLN.png";
                }
                else
                {
                    lbModo.Text = "Entrada";
                    lbModo.TextColor = Color.FromHex("378644");
                    imgModo.Source = "modoEntrada.png";
                }
                
            }
            else
            {
                lbModo.Text = "Salida";
                lbModo.TextColor = Color.Red;
                imgModo.Source = "modoSalida.png";
            }
            if(App.oConfiguracion.objXMLConfig.bHabilitarClicker == true)
            {
                btnClicker.IsVisible = true;
            }
            else
            {
                btnClicker.IsVisible = false;
            }
            if(App.oConfiguracion.objXMLConfig.bHabilitarScan == true)
            {
                btnScan.IsVisible = true;
            }
            else
            {
                btnScan.IsVisible = false;
            }
            if(App.oConfiguracion.objXMLConfig.bOcultarTeclear == true)
            {
                btnTeclado.IsVisible = false;
            }
            else
            {
                btnTeclado.IsVisible = true;
            }

            // When bModoAR is false the mode icon cannot be tapped, so ImgModo_Clicked cannot
            // change the mode. The scanned "binaryent" and "binarysal" commands in VerificaComando
            // still can.
            if(App.oConfiguracion.objXMLConfig.bModoAR == false)
            {
                imgModo.IsEnabled = false;
            }
            
        }

        /// <summary>
        /// Flips between entry (1) and exit (2); any value other than 1 becomes 1. The new mode is
        /// written with UpdateConfiguracion before ActualizaModoLector redraws the screen.
        /// </summary>
        private void ImgModo_Clicked(object sender, EventArgs e)
        {
            if(App.oConfiguracion.objXMLConfig.iLectorModo == 1)
            {
                App.oConfiguracion.objXMLConfig.iLectorModo = 2;
                using (BaseDatos.DACConfiguracion r = new BaseDatos.DACConfiguracion())
                {
                    r.UpdateConfiguracion(App.oConfiguracion.objXMLConfig);
                }
                ActualizaModoLector();
            }
            else
            {
                App.oConfiguracion.objXMLConfig.iLectorModo = 1;
                using (BaseDatos.DACConfiguracion oconf = new BaseDatos.DACConfiguracion())
                {
                    oconf.UpdateConfiguracion(App.oConfiguracion.objXMLConfig);
                }
                ActualizaModoLector();
            }

        }

        /// <summary>
        /// Camera scan path. A null result ends the handler with no change. Otherwise the code goes
        /// through the same command check, validation and entry/exit processing as
        /// btnValidar_Clicked and ProcesarCodigoEscaneado, and then the manual-entry panels are
        /// reset.
        /// </summary>
        private async void BtnScan_Clicked(object sender, EventArgs e)
        {
            Analytics.TrackEvent("pulsar boton scan");
            try
            {
                // ScanAsync comes from whatever platform implementation is registered for
                // IQrScanningService.
                string result = await DependencyService.Get<Services.IQrScanningService>().ScanAsync();
                

                if (result != null)
                {
                    // Called for every non-null read, commands included, before any validation.
                    App.oServer.ActualizaFechaUltimaLectura();
                    if (VerificaComando(result) == false)
                    {
                        // Validation fails only for codes under 5 characters, but a reader with
                        // idLector of 0 or below also falls to the else branch. That branch
                        // chooses the message by idLector: 0 gives the configuration message, and
                        // any other value gives the length message.
                        if (ValidaCodigoLeido(ref result) && App.oConfiguracion.objXMLConfig.idLector > 0)
                        {
                            Negocio.NegAcceso oNegAcceso = new Negocio.NegAcceso();
                            if (App.oConfiguracion.objXMLConfig.iLectorModo == 1)
                            {
                                App.oServer.ProcesaCodigoLeido(result, ref oNegAcceso);
                            }
                            else
                            {
                                App.oServer.ProcesaCodigoSalida(result, ref oNegAcceso);
                            }                           

                            if (oNegAcceso.idTipoIncidencia >= 0) // Si < 0 => No procesar
                            {
                                MuestraInfoValidacion(oNegAcceso);
                            }                       
                        }
                        else
                        {
                            if(App.oConfiguracion.objXMLConfig.idLector == 0)
                            {
                                MuestraMensaje("Código de configuración NO válido");
                            }
                            else
                            {
                                MuestraMensaje("Longitud de código no permitida");
                            }                            
                        }
                    }
                    else
                    {
                        // Any handled command, mode switches included, resets these labels to the
                        // waiting state and shows the disconnected image.
                        lbJornada.Text = "Sin datos del servidor";
                        lbLector.Text = string.Empty;
                        imgConex.Source = "ConexionNO.png";
                    }

                    IDCodigoEntry.Text = string.Empty;
                    panel1131.IsVisible = false;
                    panel1130.IsVisible = true;                    
                }
                
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Records a pass without a code. It builds a synthetic valid access for the current shift
        /// and door, updates the clicker counter and shows it like a scanned read. It needs a
        /// configured reader, meaning idLector above 0.
        /// </summary>
        private void BtnClicker_Clicked(object sender, EventArgs e)
        {
            if (App.oConfiguracion.objXMLConfig.idLector > 0)
            {
                DateTime dtFecha = DateTime.Now;
                // The code is "CLK", then the reader id padded to two digits, then the leading 11
                // digits of the UTC file time of the moment with its seconds subtracted. Example:
                // idLector 5 gives a code starting "CLK05", while 123 gives "CLK123", since the
                // "00" format only pads.
                string codigoClicker = "CLK" + App.oConfiguracion.objXMLConfig.idLector.ToString("00") + dtFecha.AddSeconds(dtFecha.Second * -1).ToFileTimeUtc().ToString().Substring(0, 11);
                Negocio.NegAcceso oNegAcceso = new Negocio.NegAcceso();
                oNegAcceso.oAcceso = new BaseDatos.CAccesos(App.oConfiguracion.objXMLConfig.idLector, codigoClicker);
                oNegAcceso.oAcceso.Fecha = dtFecha.AddSeconds(dtFecha.Second * -1);
                oNegAcceso.oAcceso.idJornada = App.oConfiguracion.objXMLConfig.idJornada;
                oNegAcceso.oAcceso.idPuerta = App.oConfiguracion.objXMLConfig.idPuerta;
                oNegAcceso.idMotivo = 0;
                oNegAcceso.bVerificacionZonas = false;
                oNegAcceso.oAcceso.idUsuario = 0;
                oNegAcceso.idTipoIncidencia = Negocio.NegAcceso.mnuIncidencia.Valida;
                // -999 is the clicker marker that MuestraInfoValidacion checks to skip the count
                // label and the offline sound logic.
                oNegAcceso.oAcceso.idTipoDocumento = -999;
                oNegAcceso.bControlRepetidos = false;
                oNegAcceso.idTipoSonidoValido = 0;
                oNegAcceso.oAcceso.Online = false;
                oNegAcceso.oAcceso.numAccesos = 1;

                // Defaults to exit and switches to entry only in mode 1, matching how the other
                // paths choose ProcesaCodigoSalida for every mode other than 1.
                oNegAcceso.oAcceso.idTipoAcceso = (int)Negocio.NegAcceso.mnuTipoAcceso.Salida;

                if (App.oConfiguracion.objXMLConfig.iLectorModo == 1)
                {
                    oNegAcceso.oAcceso.idTipoAcceso = (int)Negocio.NegAcceso.mnuTipoAcceso.Entrada;
                }
                oNegAcceso.ActualizaContadorClicker();

                MuestraInfoValidacion(oNegAcceso);
            }
            else
            {
                MuestraMensaje("Lector no configurado");
            }


        }

        /// <summary>
        /// Opens manual entry: shows panel1131, hides panel1130 and clears IDCodigoEntry so no
        /// earlier text is resubmitted.
        /// </summary>
        private void btnTeclado_Clicked(object sender, EventArgs e)
        {
            panel1131.IsVisible = true;
            IDCodigoEntry.Text = string.Empty;
            panel1130.IsVisible = false;
        }

        /// <summary>
        /// Cancels manual entry and restores the panels without processing anything.
        /// </summary>
        private void btnNoValidar_Clicked(object sender, EventArgs e)
        {
            IDCodigoEntry.Text = string.Empty;
            panel1131.IsVisible = false;
            panel1130.IsVisible = true;
        }

        /// <summary>
        /// Submits IDCodigoEntry through the same pipeline as a camera scan. An empty entry does
        /// nothing and leaves the panels as they are.
        /// </summary>
        private void btnValidar_Clicked(object sender, EventArgs e)
        {
            
            string result = IDCodigoEntry.Text;
            if (result.Length > 0)
            {
                
                App.oServer.ActualizaFechaUltimaLectura();
                
                if (VerificaComando(result) == false)
                {
                    if (ValidaCodigoLeido(ref result) && App.oConfiguracion.objXMLConfig.idLector > 0)
                    {
                        Negocio.NegAcceso oNegAcceso = new Negocio.NegAcceso();
                        if (App.oConfiguracion.objXMLConfig.iLectorModo == 1)
                        {
                            App.oServer.ProcesaCodigoLeido(result, ref oNegAcceso);
                        }
                        else
                        {
                            App.oServer.ProcesaCodigoSalida(result, ref oNegAcceso);
                        }
                        if (oNegAcceso.idTipoIncidencia >= 0) // Si < 0 => No procesar
                        {
                            MuestraInfoValidacion(oNegAcceso);
                        }
                    }
                    else
                    {
                        if (App.oConfiguracion.objXMLConfig.idLector == 0)
                        {
                            MuestraMensaje("No es un código de configuración válido");
                            App.Log("No es un código de configuración válido");
                        }
                        else
                        {
                            MuestraMensaje("Longitud de código no permitida");
                            App.Log("Longitud de código no permitida");
                        }                        
                    }
                }
                else
                {
                    lbJornada.Text = "Sin datos del servidor";
                    lbLector.Text = string.Empty;
                    imgConex.Source = "ConexionNO.png";
                }
                IDCodigoEntry.Text = string.Empty;
                panel1131.IsVisible = false;
                panel1130.IsVisible = true;
            }
        }

        /// <summary>
        /// Entry point for codes delivered from outside the page, using the same steps as
        /// btnValidar_Clicked. An empty code is ignored. A non-empty one also resets the
        /// manual-entry panels, so it clears anything being typed in IDCodigoEntry.
        /// </summary>
        public void ProcesarCodigoEscaneado(string stCodigo)
        {
            if (stCodigo.Length > 0)
            {
                
                App.oServer.ActualizaFechaUltimaLectura();
               

                if (VerificaComando(stCodigo) == false)
                {
                 
                    if (ValidaCodigoLeido(ref stCodigo) && App.oConfiguracion.objXMLConfig.idLector > 0)
                    {
                        Negocio.NegAcceso oNegAcceso = new Negocio.NegAcceso();
                        if (App.oConfiguracion.objXMLConfig.iLectorModo == 1)
                        {
                            App.oServer.ProcesaCodigoLeido(stCodigo, ref oNegAcceso);
                        }
                        else
                        {
                            App.oServer.ProcesaCodigoSalida(stCodigo, ref oNegAcceso);
                        }
                        if (oNegAcceso.idTipoIncidencia >= 0) // Si < 0 => No procesar
                        {
                            MuestraInfoValidacion(oNegAcceso);
                        }
                    }
                    else
                    {
                        if (App.oConfiguracion.objXMLConfig.idLector == 0)
                        {
                            MuestraMensaje("No es un código de configuración válido");
                        }
                        else
                        {
                            MuestraMensaje("Longitud de código no permitida");
                        }
                    }
                }
                else
                {
                    lbJornada.Text = "Sin datos del servidor";
                    lbLector.Text = string.Empty;
                    imgConex.Source = "ConexionNO.png";
                }
                IDCodigoEntry.Text = string.Empty;
                panel1131.IsVisible = false;
                panel1130.IsVisible = true;
            }
        }

        /// <summary>
        /// Returns true when codigo is a reader command that has been applied, and false for
        /// ordinary codes. Three forms are recognized, ignoring case: "binary…is" carries encrypted
        /// installation settings, exactly "binaryent" or "binarysal" sets the mode, and "binarysvr"
        /// plus text replaces the server address. Any exception, such as a code shorter than 6
        /// characters or a malformed payload, returns false, so the code is then processed as a
        /// normal read.
        /// </summary>
        private bool VerificaComando(string codigo)
        {
            string codOriginal = codigo;
            try
            {
                // Layout of a settings command: "binary", then Base64 ciphertext, then a 3-digit
                // address length, then "is". Example: "binary<payload>012is" is stripped to
                // "<payload>012".
                if (codigo.Substring(0,6).ToLower() == "binary" 
                    && codigo.Substring(codigo.Length-2, 2).ToLower() == "is")
                {
                    codigo = codigo.Substring(6);                    
                    codigo = codigo.Substring(0, codigo.Length - 2);
                    
                    // The last 3 characters give iLenIP, and the rest is decrypted. The decrypted
                    // text is read as 4 digits of installation id, 3 of reader id, iLenIP
                    // characters of address and 4 digits of port. Example: iLenIP 12 puts the
                    // address at characters 7–18 and the port at 19–22.
                    int iLenIP = int.Parse(codigo.Substring(codigo.Length - 3, 3));
                    codigo = codigo.Substring(0, codigo.Length - 3);
                    codigo = DesencriptarCodigo(codigo);

                    // Moving to another installation wipes all local data. This must come before
                    // the field resets below, because EliminaTodosDatos still reads the current
                    // idJornada.
                    if (App.oConfiguracion.objXMLConfig.idInstalacion != long.Parse(codigo.Substring(0, 4)))
                    {
                        EliminaTodosDatos();
                    }

                    // Shift, door and reader names are blanked so no stale text is shown until the
                    // server sends the new setup. CodigoConfiguracion ends up holding the full
                    // original command.
                    App.oConfiguracion.objXMLConfig.CodigoConfiguracion = string.Empty;
                    App.oConfiguracion.objXMLConfig.idInstalacion = 0;
                    App.oConfiguracion.objXMLConfig.IPServidor = String.Empty;
                    App.oConfiguracion.objXMLConfig.idJornada = 0;
                    App.oConfiguracion.objXMLConfig.DescriJornada = string.Empty;
                    App.oConfiguracion.objXMLConfig.strPuerta = String.Empty;
                    App.oConfiguracion.objXMLConfig.strLector = String.Empty;
                    App.oConfiguracion.objXMLConfig.CodigoConfiguracion = codOriginal;                    
                    App.oConfiguracion.objXMLConfig.idInstalacion = long.Parse(codigo.Substring(0, 4));
                    // A reader id of 999 leaves the current idLector unchanged.
                    if (long.Parse(codigo.Substring(4, 3)) != 999)
                    {
                        App.oConfiguracion.objXMLConfig.idLector = long.Parse(codigo.Substring(4, 3));
                    }
                    App.oConfiguracion.objXMLConfig.IPServidor = codigo.Substring(7, iLenIP);                    
                    App.oConfiguracion.objXMLConfig.iPuertoServidor = int.Parse(codigo.Substring(iLenIP+7, 4));

                    // Only these five fields are copied onto stored row 1, so the row's other
                    // stored settings are kept. A row whose idConfiguracion is 0 is treated as
                    // missing and inserted as row 1 in entry mode.
                    BaseDatos.CConfiguracion oConfTemp;
                    using (BaseDatos.DACConfiguracion oConf = new BaseDatos.DACConfiguracion())
                    {
                        oConfTemp = oConf.GetConfiguracion(1);                        
                    }
                    oConfTemp.idLector = App.oConfiguracion.objXMLConfig.idLector;
                    oConfTemp.idInstalacion = App.oConfiguracion.objXMLConfig.idInstalacion;
                    oConfTemp.IPServidor = App.oConfiguracion.objXMLConfig.IPServidor;
                    oConfTemp.iPuertoServidor = App.oConfiguracion.objXMLConfig.iPuertoServidor;
                    oConfTemp.CodigoConfiguracion = App.oConfiguracion.objXMLConfig.CodigoConfiguracion;                    

                    using (BaseDatos.DACConfiguracion oConf = new BaseDatos.DACConfiguracion())
                    {
                        if(oConfTemp.idConfiguracion == 0)
                        {
                            oConfTemp.idConfiguracion = 1;
                            oConfTemp.iLectorModo = 1;
                            oConf.InsertConfiguracion(oConfTemp);
                        }
                        else
                        {
                            oConf.UpdateConfiguracion(oConfTemp);
                        }
                    }
                    // The server link is reinitialized only after the new address and port are set
                    // in memory and stored.
                    App.oServer.ReInicializaConexion();
                    ActualizaModoLector();

                    return true;
                }
                else if (codigo.Length == 9
                    && codigo.Substring(0, 6).ToLower() == "binary")
                {
                    switch (codigo.ToLower())
                    {
                        // 0.71 28/01/2022 (MODO LECTOR ENTRADAS SALIDAS) AÑADIR MODO BINARYENT Y BINARYSAL
                        case "binaryent": 
                            App.oConfiguracion.objXMLConfig.iLectorModo = 1;
                            using (BaseDatos.DACConfiguracion oconf = new BaseDatos.DACConfiguracion())
                            {
                                oconf.UpdateConfiguracion(App.oConfiguracion.objXMLConfig);
                            }
                            ActualizaModoLector();
                            return true;
                        case "binarysal":
                            App.oConfiguracion.objXMLConfig.iLectorModo = 2;
                            using (BaseDatos.DACConfiguracion oconf = new BaseDatos.DACConfiguracion())
                            {
                                oconf.UpdateConfiguracion(App.oConfiguracion.objXMLConfig);
                            }
                            ActualizaModoLector();
                            return true;
                    }
                }
                else if (codigo.Substring(0,9).ToLower() == "binarysvr")
                {
                    App.oConfiguracion.objXMLConfig.IPServidor = codigo.Substring(9);
                    using (BaseDatos.DACConfiguracion o = new BaseDatos.DACConfiguracion())
                    {
                        o.UpdateConfiguracion(App.oConfiguracion.objXMLConfig);
                    }
                    App.oServer.ReInicializaConexion();
                    return true;
                }
                return false;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Base64-decodes the text, decrypts it with Rijndael using the 32-byte IKey and the
        /// 16-byte bIV, and reads the bytes as UTF-8. Empty input, bad Base64 or a failed
        /// decryption all give an empty string. An empty result makes the caller's Substring throw,
        /// so VerificaComando returns false.
        /// </summary>
        private string DesencriptarCodigo(string pstrTexto)
        {
            string sReturn = string.Empty;
            // Array for bIV
            byte[] bIV = new byte[16]; // placeholder: configuration IV
            // Array for IKey
            byte[] IKey = new byte[32]; // placeholder: configuration key
            try
            {
                if (pstrTexto != string.Empty)
                {
                    byte[] bEncriptado;
                    byte[] bDesencriptado;
                    System.Security.Cryptography.RijndaelManaged Proveedor = new System.Security.Cryptography.RijndaelManaged();

                    bEncriptado = Convert.FromBase64String(pstrTexto);
                    
                    bDesencriptado = Transformar(bEncriptado,
                       Proveedor.CreateDecryptor(IKey, bIV));

                    sReturn = System.Text.Encoding.UTF8.GetString(bDesencriptado);
                }

            }
            catch { }
            return sReturn;
        }
        private byte[] Transformar(byte[] pbytEntrada,
           System.Security.Cryptography.ICryptoTransform pobjCriptoTransform)
        {
            // Pushes the input through the transform into a MemoryStream. FlushFinalBlock
            // processes the last block and its padding; without it the final bytes would be
            // missing. Any failure, such as wrong padding, returns an empty array.
            byte[] bReturn = new byte[0];
            try
            {
                System.IO.MemoryStream memStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream CriptoStream = new System.Security.Cryptography.CryptoStream(memStream, pobjCriptoTransform, System.Security.Cryptography.CryptoStreamMode.Write);

                CriptoStream.Write(pbytEntrada, 0, pbytEntrada.Length);

                CriptoStream.FlushFinalBlock();

                // The stream sits at its end after writing, and StreamToArrayBytes rewinds it
                // before copying.
                bReturn = this.StreamToArrayBytes(memStream);
            }
            catch { }
            return bReturn;
        }

        private byte[] StreamToArrayBytes(System.IO.Stream oStream)
        {
            // Copies the whole stream from position 0 into a new array, and a null stream gives an
            // empty array. The single Read call works here because MemoryStream returns all
            // remaining bytes up to the requested count.
            byte[] bReturn = new byte[0];
            try
            {
                if (oStream != null)
                {
                    oStream.Position = 0;
                    Array.Resize(ref bReturn, ((int)(oStream.Length)));
                    oStream.Read(bReturn, 0, bReturn.Length);
                }

            }
            catch { }
            return bReturn;
        }

        /// <summary>
        /// Clears the local store for an installation change. It deletes accesses and incidents for
        /// the current shift and then without a shift filter, both lists and their name tables,
        /// document types and zones. It then empties the in-memory allowed zones and calls
        /// App.EliminarFicherosBin.
        /// </summary>
        private void EliminaTodosDatos()
        {
            using (BaseDatos.DACAccesos oAccesos = new BaseDatos.DACAccesos())
            {
                oAccesos.DeleteAccesos(App.oConfiguracion.objXMLConfig.idJornada);
                oAccesos.DeleteAccesos();
            }

            using (BaseDatos.DACIncidencias oInci = new BaseDatos.DACIncidencias())
            {
                oInci.DeleteIncidencias(App.oConfiguracion.objXMLConfig.idJornada);
                oInci.DeleteIncidencias();
            }

            using (BaseDatos.DACListaNegra olistaNegra = new BaseDatos.DACListaNegra())
            {
                olistaNegra.DeleteListaNegra();
            }

            using (BaseDatos.DACNombreListaNegra oNombrelistaNegra = new BaseDatos.DACNombreListaNegra())
            {
                oNombrelistaNegra.DeleteNombreListaNegra();
            }

            using (BaseDatos.DACListaBlanca olistaBlanca = new BaseDatos.DACListaBlanca())
            {
                olistaBlanca.DeleteListaBlanca();
            }

            using (BaseDatos.DACNombreListaBlanca oNombrelistaBlanca = new BaseDatos.DACNombreListaBlanca())
            {
                oNombrelistaBlanca.DeleteNombreListaBlanca();
            }

            using (BaseDatos.DACTipoDocumentoJornada oTipoJornada = new BaseDatos.DACTipoDocumentoJornada())
            {
                oTipoJornada.DeleteTipoDocumentoJornada();
            }

            using (BaseDatos.DACZonasTipoDocumento ozonasTT = new BaseDatos.DACZonasTipoDocumento())
            {
                ozonasTT.DeleteZonaTipoDocumento();
            }

            using (BaseDatos.DACZonas oZonas = new BaseDatos.DACZonas())
            {
                oZonas.DeleteZona();
            }
            
            App.oConfiguracion.lsZonasPermitidas.Clear();
            App.EliminarFicherosBin();
        }

        /// <summary>
        /// Reorders a code of at least 23 characters: output position k takes the input character
        /// at a fixed index. For example, position 0 takes index 12 and position 22 takes index 1.
        /// Shorter input throws IndexOutOfRangeException, and characters past index 22 are dropped.
        /// </summary>
        private string OrdenarCodigoConfiguracion(string stcodigo)
        {

            char[] edonde = new char[23];
            char[] cd = stcodigo.ToCharArray();
            edonde[0] = cd[12];
            edonde[1] = cd[17];
            edonde[2] = cd[15];
            edonde[3] = cd[0];
            edonde[4] = cd[18];
            edonde[5] = cd[7];
            edonde[6] = cd[13];
            edonde[7] = cd[22];
            edonde[8] = cd[9];
            edonde[9] = cd[5];
            edonde[10] = cd[6];
            edonde[11] = cd[19];
            edonde[12] = cd[14];
            edonde[13] = cd[20];
            edonde[14] = cd[2];
            edonde[15] = cd[16];
            edonde[16] = cd[4];
            edonde[17] = cd[10];
            edonde[18] = cd[21];
            edonde[19] = cd[8];
            edonde[20] = cd[3];
            edonde[21] = cd[11];
            edonde[22] = cd[1];
            return new string(edonde);
        }

        private bool ValidaCodigoLeido(ref string codigo)
        {
            int i = 0;
            int j = 0;
            if(codigo.Length >= 5)
            {
                i = codigo.IndexOf("?RUN=");
                // A match at index 0 does not count, so a code starting with "?RUN=" or "*@@" is
                // left whole. The RUN value, unlike the other branch, is not cut to 50 characters.
                if(i > 0)
                {
                    j = codigo.IndexOf("&", i);
                    if (j < 0)
                    {
                        j = codigo.Length;
                    }
                    codigo = codigo.Substring(i + 5, j - i - 5);
                    codigo = codigo.Replace("-", "");
                }
                else
                {
                    i = codigo.IndexOf("*@@");
                    if(i > 0)
                    {
                        List<string> lista = codigo.Split(new string[] { "*@@" }, StringSplitOptions.None).ToList<string>();
                        if (lista.Count > 1)
                        {
                            codigo = lista[lista.Count - 2];
                        }
                    }
                    if (codigo.Length > 50)
                    {
                        codigo = codigo.Substring(0, 50);
                    }
                }
                return true; 
            }
            return false;
        }

        /// <summary>
        /// Being async void, callers carry on at once without waiting for the alert to be closed.
        /// </summary>
        public async void MuestraMensaje(string stMensaje)
        {
            await DisplayAlert("bAccessPhone", stMensaje, "Aceptar");
        }

        /// <summary>
        /// Asks for confirmation and, on "Si", ends the app by killing its own Android process,
        /// which ties this page to the Android platform API.
        /// </summary>
        public async void MensajeSalir()
        {
            var toSalir = await DisplayAlert("bAccessPhone", "¿Está seguro de que quiere salir?", "Si", "No");
            if (toSalir)
            {
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }
        }
        
    }

}
