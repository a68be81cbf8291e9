/*
 * Shows the reader's allowed zones and a paged list of schedule rows from the local database, and
 * lets the user cycle through the pages or delete all schedule data. The constructor reads the row
 * total and loads the first page, then VisualizarControles decides which list, paging controls and
 * empty-state labels are visible. BtMas_Clicked loads the next page and wraps back to the first
 * after the last. BtEliminar_Clicked empties the schedule, zone and time-slot tables and clears
 * the matching lists in App.oConfiguracion. The page count assumes eight rows per page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using bAccessPhone.BaseDatos;
using bAccessPhone.DetallesGraficos;


namespace bAccessPhone.Formularios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramacionPage : ContentPage
    {
        /// <summary>
        /// Index of the next page to request; it is incremented after each load, so it also equals
        /// the one-based number of the page on screen.
        /// </summary>
        int indice;
        /// <summary>
        /// Total row count, read only in the constructor and used to compute the page count.
        /// </summary>
        int numTotal;
        public ProgramacionPage()
        {
            InitializeComponent();
            btMas.Clicked += BtMas_Clicked;
            btEliminar.Clicked += BtEliminar_Clicked;
            lbTitSinZonas.Text = "No existen zonas permitidas para este lector";
            lbTitSinprogramacion.Text = "No existe programación configurada para este lector";



            listaZonas.ItemTemplate = new DataTemplate(typeof(ZonasCell));
            listaZonas.ItemsSource = App.oConfiguracion.lsZonasPermitidas;

            listaProductos.ItemTemplate = new DataTemplate(typeof(ProgramacionCell));
            if (App.oConfiguracion.lsZonasPermitidas.Count > 0)
            {
                lbTitSinZonas.IsVisible = false;
            }
            using (DACTipoDocumentoJornada _Product = new DACTipoDocumentoJornada())
            {
                numTotal = _Product.GetTotalTiposDocumentoJornada();

                listaProductos.ItemsSource = _Product.GetTiposDocumentoJornada(indice);
                indice++;

            }
            // After the first load indice is 1, so the label reads "1/N".
            VisualizarControles(indice, numTotal);
        }

        private void VisualizarControles(int indice, int numTotal)
        {
            // With no rows, the list and paging controls are hidden and the no-schedule message is
            // shown instead.
            if (numTotal == 0)
            {
                listaProductos.IsVisible = false;
                btMas.IsVisible = false;
                lbMas.IsVisible = false;
                lbTitSinprogramacion.IsVisible = true;
            }
            else
            {
                // Page count is numTotal / 8 rounded up, so pages hold eight rows; with 16 rows
                // this shows "1/2".
                lbMas.Text = indice.ToString() + "/" + ((numTotal + 7) / 8).ToString();
                btMas.IsVisible = true;
                lbMas.IsVisible = true;
                lbTitSinprogramacion.IsVisible = false;
            }
        }

        private void BtMas_Clicked(object sender, System.EventArgs e)
        {
            using (DACTipoDocumentoJornada _Product = new DACTipoDocumentoJornada())
            {
                // Wraps around. With numTotal 20 there are (20+7)/8 = 3 pages; after page index 2
                // loads, indice is 3, so it resets to 0 and the first page loads again.
                if (indice == (numTotal + 7) / 8)
                {
                    indice = 0;
                }
                listaProductos.ItemsSource = _Product.GetTiposDocumentoJornada(indice);
                indice++;
            }
            lbMas.Text = indice.ToString() + "/" + ((numTotal + 7) / 8).ToString();
        }

        async void BtEliminar_Clicked(object sender, System.EventArgs e)
        {
            // Deletion runs only when the user answers "Si".
            if (await DisplayAlert("bAccessPhone", "¿Está seguro de eliminar toda la programación configurada?", "Si", "No"))
            {
                using (DACTipoDocumentoJornada _Product = new DACTipoDocumentoJornada())
                {
                    _Product.DeleteTipoDocumentoJornada();
                }
                using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
                {
                    _DACZonasTipoDocumento.DeleteZonaTipoDocumento();
                }
                using (DACZonas _DACZonas = new DACZonas())
                {
                    _DACZonas.DeleteZona();
                }
                // Clears the in-memory list along with the table so the list that listaZonas is
                // bound to matches the emptied database.
                App.oConfiguracion.lsZonasPermitidas.Clear();

                using (DACFranjas _DACFranjas = new DACFranjas())
                {
                    _DACFranjas.DeleteFranjas();
                }
                App.oConfiguracion.lsFranjas.Clear();
                lbTitSinZonas.Text = "No existen zonas permitidas para este lector";
                lbTitSinprogramacion.Text = "No existe programación configurada para este lector";
                listaZonas.IsVisible = false;
                listaProductos.IsVisible = false;
                btMas.IsVisible = false;
                lbMas.IsVisible = false;
                lbTitSinprogramacion.IsVisible = true;
                lbTitSinZonas.IsVisible = true;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            MasterDetailPage fPadre = (Application.Current.MainPage as MasterDetailPage);
            // Replaces the detail with a fresh HomePage only when it is a NavigationPage;
            // returning true stops the default back handling either way.
            if (fPadre.Detail is NavigationPage)
            {
                fPadre.Detail = new NavigationPage(new HomePage());
            }
            return true;
        }
    }
}
