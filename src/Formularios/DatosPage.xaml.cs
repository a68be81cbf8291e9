/*
 * Shows a data-maintenance page with entry, exit and incident counts for the current jornada and
 * overall, plus paged lists of white and black lists loaded for that jornada. The constructor
 * wires the buttons, fills the counters and loads page 0 of each list type, and the counter fields
 * then drive the "page/pages" labels. The More buttons cycle through pages. The delete buttons
 * remove the selected lists whose ids are held in App.lsIdListaLB and App.lsIdListaLN, then reload
 * from page 0. Other buttons export all accesses to a CSV, import .BIN list files, or clear
 * accesses and incidents globally or for the current jornada.
 */
using System;
using System.Collections.Generic;
using System.IO;

using bAccessPhone.BaseDatos;
using bAccessPhone.Interfaces;
using bAccessPhone.DetallesGraficos;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using bAccessPhone.Negocio;

namespace bAccessPhone.Formularios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatosPage : ContentPage
    {
        /// <summary>
        /// Index of the next white-list page to fetch. After each load it is incremented, so it
        /// also equals the 1-based number of the page on screen.
        /// </summary>
        private int indiceLB = 0;
        /// <summary>
        /// Number of white lists for the current jornada. It sets the page count (numTotalLB + 7) /
        /// 8 and controls whether the white-list controls are shown.
        /// </summary>
        private int numTotalLB = 0;
        /// <summary>
        /// Same as indiceLB, for the black lists.
        /// </summary>
        private int indiceLN = 0;
        private int numTotalLN = 0;
        /// <summary>
        /// Sum of codes across the white lists for the jornada. It is only used in the title label.
        /// </summary>
        private int numTotalCodigosLB = 0;
        private int numTotalCodigosLN = 0;

        /// <summary>
        /// Loading happens in the constructor, so the counters and lists reflect the database only
        /// when the page is built or a handler on this page refreshes them.
        /// </summary>
        public DatosPage()
        {
           
            
            InitializeComponent();

            btMasLB.Clicked += BtMasLB_Clicked;
            btMasLN.Clicked += BtMasLN_Clicked;
            btEliminarLB.Clicked += BtEliminarLB_Clicked;
            btEliminarLN.Clicked += BtEliminarLN_Clicked;
            btDeleteJornada.Clicked += BtDeleteJornada_Clicked;            
            btDeleteTotal.Clicked += BtDeleteTotal_Clicked;
            btnExportarAccesos.Clicked += BtnExportarAccesos_Clicked;
            btnImportarListas.Clicked += BtnImportarListas_Clicked;
            
            // Visibility of this label is decided later by VisualizarControlesLB and
            // VisualizarControlesLN.
            lbTitSinListas.Text = "No existen listas cargadas";

            //Mostramos datos
            using (DACAccesos dbAcceso = new DACAccesos())
            {
                // Each counter is queried separately: two calls filter by the current jornada and
                // two count across all jornadas, split by entry and exit type.
                lbEntradasJornada.Text = dbAcceso.GetTotalAccesos(App.oConfiguracion.objXMLConfig.idJornada, NegAcceso.mnuTipoAcceso.Entrada).ToString();
                lbEntradasTotal.Text = dbAcceso.GetTotalAccesos(NegAcceso.mnuTipoAcceso.Entrada).ToString();
                lbSalidasJornada.Text = dbAcceso.GetTotalAccesos(App.oConfiguracion.objXMLConfig.idJornada, NegAcceso.mnuTipoAcceso.Salida).ToString();
                lbSalidasTotal.Text = dbAcceso.GetTotalAccesos(NegAcceso.mnuTipoAcceso.Salida).ToString();
            }
            using (DACIncidencias dbIncidencia = new DACIncidencias())
            {
                // Incidents are counted for the current jornada and in total, without a type
                // split.
                lbIncidenciasJornada.Text = dbIncidencia.GetTotalIncidencias(App.oConfiguracion.objXMLConfig.idJornada).ToString();
                lbIncidenciasTotal.Text = dbIncidencia.GetTotalIncidencias().ToString();                
            }
            
            // These App-level id collections are the selection that the delete handlers iterate.
            // Clearing them starts this page with nothing selected.
            App.lsIdListaLB.Clear();
            App.lsIdListaLN.Clear();

            listasBlancas.ItemTemplate = new DataTemplate(typeof(ListasCellLB));
            using (DACNombreListaBlanca DBNLB = new DACNombreListaBlanca())
            {
                // Count and code sum are read before the first page so that VisualizarControlesLB
                // can build the "1/N" label and title right after.
                numTotalLB = DBNLB.GetCountNombreListaBlanca(App.oConfiguracion.objXMLConfig.idJornada);
                numTotalCodigosLB = DBNLB.GetSumTotalNombreListaBlanca(App.oConfiguracion.objXMLConfig.idJornada);
                // Fetches page 0, then increments the index so the label shows 1. With 9 lists the
                // label reads "1/2".
                listasBlancas.ItemsSource = DBNLB.GetNombreListaBlanca(indiceLB);
                indiceLB++;
            }
            // Runs before the black-list block, so when it checks listasNegras.IsVisible it sees
            // whatever state that control has at this point.
            VisualizarControlesLB(indiceLB, numTotalLB);

            listasNegras.ItemTemplate = new DataTemplate(typeof(ListasCellLN));
            using (DACNombreListaNegra DBNLN = new DACNombreListaNegra())
            {
                numTotalLN = DBNLN.GetCountNombreListaNegra(App.oConfiguracion.objXMLConfig.idJornada);
                numTotalCodigosLN = DBNLN.GetSumTotalNombreListaNegra(App.oConfiguracion.objXMLConfig.idJornada);
                listasNegras.ItemsSource = DBNLN.GetNombreListaNegra(indiceLN);
                indiceLN++;
            }
            // Because this runs after the white-list call, it can hide lbTitSinListas again if
            // black lists exist, or show it when both list types are empty.
            VisualizarControlesLN(indiceLN, numTotalLN);


        }

        private async void BtnImportarListas_Clicked(object sender, EventArgs e)
        {
            // Only files matching *.BIN directly in App.strPathDownload are picked up, not
            // subfolders. The count is shown even when it is zero.
            string[] arrFiles = Directory.GetFiles(App.strPathDownload, "*.BIN");            
            await DisplayAlert("bAccessPhone", "Numero de ficheros encontrados: " + arrFiles.Length.ToString(), "Aceptar");

            if(arrFiles.Length > 0)
            {
                // The full paths are handed to the server import in one call. The page then shows
                // a fresh HomePage instead of refreshing its own counters.
                App.oServer.ImportarFicherosLista(arrFiles);                
                MasterDetailPage pagina = (Application.Current.MainPage as MasterDetailPage);
                // The Detail is replaced only when it is currently a NavigationPage. Otherwise the
                // user stays on this page.
                if (pagina.Detail is NavigationPage)
                {
                    pagina.Detail = new NavigationPage(new HomePage());
                }
            }
        }

        //Exportar los accesos a un CSV en la carpeta de descargas
        private async void BtnExportarAccesos_Clicked(object sender, EventArgs e)
        {
            // The file name includes the reader id from the configuration, so each reader writes
            // its own file. Exporting again overwrites the previous file.
            FileInfo fichero = new FileInfo(App.strPathDownload+"/accesosPDA"+ App.oConfiguracion.objXMLConfig.idLector + ".csv");
            StreamWriter writer = new StreamWriter(fichero.FullName);
            NegAcceso objNegAcceso = new NegAcceso();
            List<CAccesos> accesos = objNegAcceso.GetAccesos();
            // The header lists sixteen columns. Each data line comes from CAccesos.ToString, so
            // the column order depends on that method.
            writer.WriteLine("id,Codigo,Fecha,idLector,Enviado,Online,idTipoDocumento,idTipoAcceso,idJornada,idPuerta,bReplica,idZona,idUsuario,idPrivilegio,numAccesos,idSesion");
            foreach (CAccesos oAccesos in accesos)
            {
                writer.WriteLine(oAccesos.ToString());
            }
            // Closing flushes the buffered lines to disk before the path is shown to the user.
            writer.Close();
            await DisplayAlert("bAccessPhone", "Fichero generado en:"+fichero.FullName, "Aceptar");
        }

        /// <summary>
        /// Sets the visibility of every black-list control from numTotal and refreshes the page
        /// label and title. indice is the 1-based page already loaded.
        /// </summary>
        private void VisualizarControlesLN(int indice, int numTotal)
        {
            if (numTotal == 0)
            {
                listasNegras.IsVisible = false;
                btMasLN.IsVisible = false;
                lbMasLN.IsVisible = false;
                btEliminarLN.IsVisible = false;
                lbTitListasNegras.IsVisible = false;

                // "No lists" is shown only when the white lists are hidden as well. This makes the
                // result depend on which Visualizar method ran last.
                if (!listasBlancas.IsVisible)
                {
                    lbTitSinListas.IsVisible = true;
                }
            }
            else
            {
                lbTitListasNegras.IsVisible = true;
                lbTitSinListas.IsVisible = false;
                // Page count is numTotal / 8 rounded up with eight lists per page. For example, 17
                // lists give 3 pages, and 16 give 2. With numTotal 0 this branch is not reached.
                lbMasLN.Text = indice + "/" + ((numTotal + 7) / 8);
                listasNegras.IsVisible = true;
                btMasLN.IsVisible = true;
                lbMasLN.IsVisible = true;
                btEliminarLN.IsVisible = true;
            }
            // The title uses the fields, not the parameters, so callers must update numTotalLN and
            // numTotalCodigosLN first.
            lbTitListasNegras.Text = "Listas negras: " + numTotalLN + "  Total códigos: "+numTotalCodigosLN;
        }

        /// <summary>
        /// White-list counterpart of VisualizarControlesLN, with the same rules for the shared "no
        /// lists" label.
        /// </summary>
        private void VisualizarControlesLB(int indice, int numTotal)
        {
            if (numTotal == 0)
            {
                listasBlancas.IsVisible = false;
                lbTitListasBlancas.IsVisible = false;

                btMasLB.IsVisible = false;
                lbMasLB.IsVisible = false;
                btEliminarLB.IsVisible = false;

                if (!listasNegras.IsVisible)
                {
                    lbTitSinListas.IsVisible = true;
                }
            }
            else
            {
                lbTitSinListas.IsVisible = false;
                lbTitListasBlancas.IsVisible = true;
                // Same page-count formula as the black lists: 8 lists give "1/1", 9 give "1/2".
                lbMasLB.Text = indice + "/" + ((numTotal + 7) / 8);
                listasBlancas.IsVisible = true;
                btMasLB.IsVisible = true;
                lbMasLB.IsVisible = true;
                btEliminarLB.IsVisible = true;
            }
            // Like the black-list title, this reads the fields, which must be refreshed before the
            // call.
            lbTitListasBlancas.Text = "Listas blancas: " + numTotalLB + "  Total códigos: " + numTotalCodigosLB;

        }
        
        /// <summary>
        /// After the user confirms, this deletes every access and incident, then re-queries all six
        /// counters using the same data-access objects.
        /// </summary>
        private async void BtDeleteTotal_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("bAccessPhone", "¿Está seguro de eliminar los accesos e incidencias de la base de datos local ?", "Si", "No"))
            {
                using (DACAccesos dbAcceso = new DACAccesos())
                {
                    // The delete runs before the counts in the same using block, so the labels
                    // show the state after deletion (normally zeros).
                    dbAcceso.DeleteAccesos();
                    lbEntradasJornada.Text = dbAcceso.GetTotalAccesos(App.oConfiguracion.objXMLConfig.idJornada, NegAcceso.mnuTipoAcceso.Entrada).ToString();
                    lbEntradasTotal.Text = dbAcceso.GetTotalAccesos(NegAcceso.mnuTipoAcceso.Entrada).ToString();
                    lbSalidasJornada.Text = dbAcceso.GetTotalAccesos(App.oConfiguracion.objXMLConfig.idJornada, NegAcceso.mnuTipoAcceso.Salida).ToString();
                    lbSalidasTotal.Text = dbAcceso.GetTotalAccesos(NegAcceso.mnuTipoAcceso.Salida).ToString();
                }
                using (DACIncidencias dbIncidencia = new DACIncidencias())
                {
                    dbIncidencia.DeleteIncidencias();                    
                    lbIncidenciasJornada.Text= dbIncidencia.GetTotalIncidencias(App.oConfiguracion.objXMLConfig.idJornada).ToString();
                    lbIncidenciasTotal.Text = dbIncidencia.GetTotalIncidencias().ToString();                    
                }
            }
        }

        /// <summary>
        /// Same flow as BtDeleteTotal_Clicked, but the deletes are limited to the current jornada.
        /// The total counters are re-read because they include that jornada.
        /// </summary>
        private async void BtDeleteJornada_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("bAccessPhone", "¿Está seguro de eliminar los accesos e incidencias de la base de datos local y de la jornada actual?", "Si", "No"))
            {
                using (DACAccesos dbAcceso = new DACAccesos())
                {
                    dbAcceso.DeleteAccesos(App.oConfiguracion.objXMLConfig.idJornada);
                    lbEntradasJornada.Text = dbAcceso.GetTotalAccesos(App.oConfiguracion.objXMLConfig.idJornada, NegAcceso.mnuTipoAcceso.Entrada).ToString();
                    lbEntradasTotal.Text = dbAcceso.GetTotalAccesos(NegAcceso.mnuTipoAcceso.Entrada).ToString();
                    lbSalidasJornada.Text = dbAcceso.GetTotalAccesos(App.oConfiguracion.objXMLConfig.idJornada, NegAcceso.mnuTipoAcceso.Salida).ToString();
                    lbSalidasTotal.Text = dbAcceso.GetTotalAccesos(NegAcceso.mnuTipoAcceso.Salida).ToString();
                }
                using (DACIncidencias dbIncidencia = new DACIncidencias())
                {
                    dbIncidencia.DeleteIncidencias(App.oConfiguracion.objXMLConfig.idJornada);                    
                    lbIncidenciasJornada.Text = dbIncidencia.GetTotalIncidencias(App.oConfiguracion.objXMLConfig.idJornada).ToString();
                    lbIncidenciasTotal.Text = dbIncidencia.GetTotalIncidencias().ToString();                    
                }
            }
        }

        private async void BtEliminarLN_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("bAccessPhone", "¿Está seguro de eliminar las listas seleccionadas?", "Si", "No"))
            {
                // App.EliminarFicherosBin runs once, before any list row is deleted.
                App.EliminarFicherosBin();                
                // For each selected id, the list entries and then its name record are deleted.
                // Each step opens its own data-access object.
                foreach(int id in App.lsIdListaLN)
                {
                    using (DACListaNegra dbListaNegra = new DACListaNegra())
                    {
                        dbListaNegra.DeleteListaNegra(id);
                    }

                    using (DACNombreListaNegra DBNLN = new DACNombreListaNegra())
                    {
                        DBNLN.DeleteNombreListaNegra(id);
                    }
                }
                // The index is reset to page 0 because the old page may no longer exist after the
                // deletion.
                indiceLN = 0;
                // The selection is cleared so that a later delete does not repeat ids already
                // removed.
                App.lsIdListaLN.Clear();
                using (DACNombreListaNegra DBNLN = new DACNombreListaNegra())
                {
                    // Count and code sum are re-read before VisualizarControlesLN. If no black
                    // lists remain, it hides the controls.
                    numTotalLN = DBNLN.GetCountNombreListaNegra(App.oConfiguracion.objXMLConfig.idJornada);
                    numTotalCodigosLN = DBNLN.GetSumTotalNombreListaNegra(App.oConfiguracion.objXMLConfig.idJornada);
                    listasNegras.ItemsSource = DBNLN.GetNombreListaNegra(indiceLN);
                    indiceLN++;
                }
                VisualizarControlesLN(indiceLN, numTotalLN);                
            }
        }

        private async void BtEliminarLB_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("bAccessPhone", "¿Está seguro de eliminar las listas seleccionadas?", "Si", "No"))
            {
                App.EliminarFicherosBin();
                foreach (int id in App.lsIdListaLB)
                {
                    using (DACListaBlanca dbListaBlanca = new DACListaBlanca())
                    {
                        // Unlike the black-list delete, this call also passes the current jornada.
                        dbListaBlanca.DeleteListaBlanca(id, App.oConfiguracion.objXMLConfig.idJornada);                        

                    }

                    using (DACNombreListaBlanca DBNLB = new DACNombreListaBlanca())
                    {
                        DBNLB.DeleteNombreListaBlanca(id);
                    }
                }
                // The reload after deletion works the same way as the black-list handler: reset to
                // page 0, clear the selection, re-read the counts and refresh the controls.
                indiceLB = 0;
                App.lsIdListaLB.Clear();
                using (DACNombreListaBlanca DBNLB = new DACNombreListaBlanca())
                {
                    numTotalLB = DBNLB.GetCountNombreListaBlanca(App.oConfiguracion.objXMLConfig.idJornada);
                    numTotalCodigosLB = DBNLB.GetSumTotalNombreListaBlanca(App.oConfiguracion.objXMLConfig.idJornada);
                    listasBlancas.ItemsSource = DBNLB.GetNombreListaBlanca(indiceLB);
                    indiceLB++;
                }
                VisualizarControlesLB(indiceLB, numTotalLB);                
            }
        }

        /// <summary>
        /// Advances to the next black-list page and wraps around after the last one.
        /// </summary>
        private void BtMasLN_Clicked(object sender, EventArgs e)
        {
            using (DACNombreListaNegra DBNLN = new DACNombreListaNegra())
            {
                // Reaching the page count means the last page is showing. For example, with 17
                // lists (3 pages) and indiceLN at 3, the index is reset to 0, page 0 is fetched,
                // and the label becomes "1/3".
                if (indiceLN == (numTotalLN + 7) / 8)
                {
                    indiceLN = 0;
                }
                listasNegras.ItemsSource = DBNLN.GetNombreListaNegra(indiceLN);
                indiceLN++;
            }
            // The label is rebuilt here directly, because visibility does not change while paging.
            lbMasLN.Text = indiceLN + "/" + ((numTotalLN + 7) / 8);
        }
        
        /// <summary>
        /// White-list paging, with the same wrap rule. With 8 lists there is one page, so every
        /// click reloads page 0 and the label stays "1/1".
        /// </summary>
        private void BtMasLB_Clicked(object sender, EventArgs e)
        {
            using (DACNombreListaBlanca DBNLB = new DACNombreListaBlanca())
            {
                if (indiceLB == (numTotalLB + 7) / 8)
                {
                    indiceLB = 0;
                }
                listasBlancas.ItemsSource = DBNLB.GetNombreListaBlanca(indiceLB);
                indiceLB++;
            }
            lbMasLB.Text = indiceLB + "/" + ((numTotalLB + 7) / 8);
        }
        

        //Volver hacia atrás lanzando la homePage y limpiando la actual
        protected override bool OnBackButtonPressed()
        {
            // The back button replaces the Detail with a new HomePage in a NavigationPage, but
            // only when the Detail is a NavigationPage.
            MasterDetailPage pagina = (Application.Current.MainPage as MasterDetailPage);
            if (pagina.Detail is NavigationPage)
            {
                pagina.Detail = new NavigationPage(new HomePage());
            }

            // Returning true marks the back press as handled, so the platform's default back
            // navigation does not run even when the Detail was not replaced.
            return true;
        }


    }
}
