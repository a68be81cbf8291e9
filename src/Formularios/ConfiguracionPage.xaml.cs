/*
 * Shows the reader's identity, installation, door, server and jornada as labels, and lets the user
 * toggle seven device options. Guardar writes the toggles into the shared configuration object and
 * stores it. Back replaces the detail with a new HomePage rather than popping.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using bAccessPhone.BaseDatos;

namespace bAccessPhone.Formularios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracionPage : ContentPage
    {
        public ConfiguracionPage()
        {
            InitializeComponent();
            // Values are copied once, on construction; a later server cycle that changes them does
            // not refresh this page.
            CConfiguracion oConf = App.oConfiguracion.objXMLConfig;
            lbTerminal.Text = "ID Terminal: " + App.oServer.GetoUIdTerminal();
            lbInstalacion.Text = "Instalación: " + oConf.idInstalacion.ToString();
            lbLector.Text = "Lector: " + oConf.idLector.ToString() + " " + oConf.strLector;
            lbPuerta.Text = "Puerta: " + oConf.idPuerta.ToString() + " " + oConf.strPuerta;
            lbServidor.Text = "Servidor: " + oConf.IPServidor + ":" + oConf.iPuertoServidor.ToString();
            lbJornada.Text = "Jornada: " + oConf.idJornada.ToString() + " " + oConf.DescriJornada;
            bVibrar.IsToggled = oConf.bVibrar;
            bLog.IsToggled = oConf.bLog;
            bHabilitarScan.IsToggled = oConf.bHabilitarScan;
            bHabilitarClicker.IsToggled = oConf.bHabilitarClicker;
            bOcultarTeclear.IsToggled = oConf.bOcultarTeclear;
            bModoAR.IsToggled = oConf.bModoAR;
            bCheckOfflines.IsToggled = oConf.bCheckOfflines;
            btnGuardar.Clicked += BtnGuardar_Clicked;
        }

        /// <summary>
        /// Writes to the shared App.oConfiguracion.objXMLConfig, so the options apply in memory at
        /// once. UpdateConfiguracion stores the whole object, including the server-set fields as
        /// they are held in memory.
        /// </summary>
        private async void BtnGuardar_Clicked(object sender, EventArgs e)
        {
            CConfiguracion oConf = App.oConfiguracion.objXMLConfig;
            oConf.bVibrar = bVibrar.IsToggled;
            oConf.bLog = bLog.IsToggled;
            oConf.bHabilitarScan = bHabilitarScan.IsToggled;
            oConf.bHabilitarClicker = bHabilitarClicker.IsToggled;
            oConf.bOcultarTeclear = bOcultarTeclear.IsToggled;
            oConf.bModoAR = bModoAR.IsToggled;
            oConf.bCheckOfflines = bCheckOfflines.IsToggled;
            using (DACConfiguracion oDAC = new DACConfiguracion())
            {
                oDAC.UpdateConfiguracion(oConf);
            }
            await DisplayAlert("bAccessPhone", "Configuración guardada", "Aceptar");
        }

        /// <summary>
        /// Returning true stops the default back action; when the detail is not a NavigationPage,
        /// nothing happens. The page must sit inside a MasterDetailPage main page, otherwise fPadre
        /// is null and reading Detail throws.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            MasterDetailPage fPadre = (Application.Current.MainPage as MasterDetailPage);
            if (fPadre.Detail is NavigationPage)
            {
                fPadre.Detail = new NavigationPage(new HomePage());
            }
            return true;
        }
    }
}
