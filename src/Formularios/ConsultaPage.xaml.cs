/*
 * While this page shows, it sets one of the server's two consultation flags according to the RUT
 * switch, and it clears both when it leaves. ProcesarConsultaCodigo lists the stored accesses for
 * the exact code, together with the local verdict. ProcesarConsultaRUT first checks the Chilean
 * RUT and runs that lookup only when the RUT is valid.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using bAccessPhone.BaseDatos;
using bAccessPhone.DetallesGraficos;
using bAccessPhone.Negocio;

namespace bAccessPhone.Formularios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaPage : ContentPage
    {
        public ConsultaPage()
        {
            InitializeComponent();
            listaAccesos.ItemTemplate = new DataTemplate(typeof(AccesoCell));
            swRUT.Toggled += SwRUT_Toggled;
        }

        // While this page shows, MainActivity hands the scans to it instead of validating them.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ActualizaModoConsulta();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.oServer.bConsultaCodigo = false;
            App.oServer.bConsultaRUT = false;
        }

        private void SwRUT_Toggled(object sender, ToggledEventArgs e)
        {
            ActualizaModoConsulta();
        }

        /// <summary>
        /// Exactly one flag is true while the page shows. With the RUT switch on, bConsultaRUT is
        /// true and bConsultaCodigo false; with it off, the reverse.
        /// </summary>
        private void ActualizaModoConsulta()
        {
            App.oServer.bConsultaRUT = swRUT.IsToggled;
            App.oServer.bConsultaCodigo = !swRUT.IsToggled;
        }

        public void ProcesarConsultaCodigo(string stCodigo)
        {
            NegAcceso oNegAcceso = new NegAcceso();
            lbCodigo.Text = stCodigo;
            // Loads every access and filters in memory on an exact, case-sensitive match. An
            // idTipoAcceso equal to Salida shows as Salida in red; any other value shows as
            // Entrada in green 378644.
            listaAccesos.ItemsSource = oNegAcceso.GetAccesos().Where(a => a.Codigo == stCodigo).Select(a => new CAccesosConsulta
            {
                Codigo = a.Codigo,
                stFecha = a.Fecha.ToString("dd/MM/yyyy HH:mm:ss"),
                idLector = a.idLector,
                TipoAcceso = a.idTipoAcceso == (int)NegAcceso.mnuTipoAcceso.Salida ? "Salida" : "Entrada",
                idJornada = a.idJornada,
                iAcceso = a.numAccesos,
                idTipoAcceso = a.idTipoAcceso,
                colTipoAcceso = a.idTipoAcceso == (int)NegAcceso.mnuTipoAcceso.Salida ? Color.Red : Color.FromHex("378644")
            }).ToList();
            // The verdict comes from the local check, using the in-memory jornada and permitted
            // privilege.
            lbResultado.Text = oNegAcceso.GetAccesoByCodigoLocal(stCodigo, App.oConfiguracion.objXMLConfig.idJornada, App.oConfiguracion.idPrivilegioPermitido);
        }

        public void ProcesarConsultaRUT(string stRUT)
        {
            // An invalid RUT clears the list and shows the message, and no lookup is made.
            if (NegAcceso.VerificaRUTChile(stRUT))
            {
                ProcesarConsultaCodigo(stRUT);
            }
            else
            {
                lbCodigo.Text = stRUT;
                listaAccesos.ItemsSource = new List<CAccesosConsulta>();
                lbResultado.Text = "RUT no válido";
            }
        }

        /// <summary>
        /// Returning true stops the default back action; when the detail is not a NavigationPage,
        /// nothing happens.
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
