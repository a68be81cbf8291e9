/*
 * Builds the app's navigation shell and several list-row templates. MainPage is a master-detail
 * page whose master is the XAML-named MasterPage menu. Choosing a menu row creates a new page of
 * that row's TargetType and shows it, wrapped in a NavigationPage, as the Detail. MasterPage fills
 * its labels from App state and turns the menu on or off from the App configuration each time it
 * appears. The cell classes lay out bound list rows; two of them add or remove list ids in shared
 * App collections when their switch is toggled.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace bAccessPhone.Formularios {
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Formularios\\MainPage.xaml")]
	public class MainPage : global::Xamarin.Forms.MasterDetailPage {
		public global::Plugin.DownloadManager.Abstractions.IDownloadFile File;

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private bAccessPhone.Formularios.MasterPage masterPage;

		/// <summary>
		/// Loop flag for DownloadFile; it is set before the loop and updated by each poll.
		/// </summary>
		private bool isDownloading = true;
		/// <summary>
		/// InitializeComponent must run first because it assigns masterPage through FindByName;
		/// subscribing before that would dereference a null field.
		/// </summary>
		public MainPage()
		{
			InitializeComponent ();
			masterPage.mListView.ItemSelected += OnItemSelected;
		}

		/// <summary>
		/// Blocks the calling thread until the download leaves the active states, checking its
		/// status every 100 ms.
		/// </summary>
		public void DownloadFile(string FileName)
		{
			var DownloadManager = Plugin.DownloadManager.CrossDownloadManager.Current;

			var file = DownloadManager.CreateDownloadFile(FileName);
			DownloadManager.Start(file, true); 
			// Reset so the polling loop is entered even if an earlier call left the flag false.
			isDownloading = true;
			while(isDownloading)
			{
				// Status is reread on every pass, so a download that lasts 2 seconds is checked
				// about 20 times before the loop exits.
				isDownloading = IsDownloading(file);
				System.Threading.Thread.Sleep(100);
			}
		}

		/// <summary>
		/// PENDING, INITIALIZED, PAUSED and RUNNING count as still in progress, so a paused
		/// download keeps DownloadFile waiting. COMPLETED, CANCELED, FAILED and any other status
		/// end the wait, as does a null file.
		/// </summary>
		private bool IsDownloading(Plugin.DownloadManager.Abstractions.IDownloadFile File)
		{
			if(File == null)
				return false;
			switch(File.Status)
			{
				case Plugin.DownloadManager.Abstractions.DownloadFileStatus.PENDING:
				case Plugin.DownloadManager.Abstractions.DownloadFileStatus.INITIALIZED:
				case Plugin.DownloadManager.Abstractions.DownloadFileStatus.PAUSED:
				case Plugin.DownloadManager.Abstractions.DownloadFileStatus.RUNNING:
					return true;
				case Plugin.DownloadManager.Abstractions.DownloadFileStatus.COMPLETED:
				case Plugin.DownloadManager.Abstractions.DownloadFileStatus.CANCELED:
				case Plugin.DownloadManager.Abstractions.DownloadFileStatus.FAILED:
				default:
					return false;
			}
		}
		/// <summary>
		/// Shows a fresh HomePage as Detail and closes the menu, the same steps OnItemSelected
		/// takes for a menu choice.
		/// </summary>
		public void SelecionaPrincipal()
		{
			Detail = new NavigationPage (new HomePage ());
			// Clearing the selection lets the same entry be chosen again later. The resulting
			// ItemSelected event carries a null item, which OnItemSelected's null check ignores.
			masterPage.mListView.SelectedItem = null;
			IsPresented = false;
		}

		void OnItemSelected (object sender, SelectedItemChangedEventArgs e)
		{
			// The as cast yields null both for deselection events and for any item that is not a
			// MasterPageItem.
			var item = e.SelectedItem as MasterPageItem;
			if (item != null) {
				// TargetType must be a Page type with a public parameterless constructor, or the
				// cast or CreateInstance throws. A new instance is built on every selection, so a
				// page's earlier state is not kept.
				Detail = new NavigationPage ((Page)Activator.CreateInstance(item.TargetType));
				masterPage.mListView.SelectedItem = null;
				IsPresented = false;
			}
		}

		/// <summary>
		/// LoadFromXaml builds the visual tree first; only then can FindByName locate the element
		/// named masterPage.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::bAccessPhone.Formularios.MainPage));
			masterPage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::bAccessPhone.Formularios.MasterPage>(this, "masterPage");
		}
	}

	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Formularios\\MasterPage.xaml")]
	public class MasterPage : global::Xamarin.Forms.ContentPage {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label lbTitulo;

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ListView listMenu;

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label lbIdentificador;

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.Label lbVersion;

		/// <summary>
		/// Exposes the private list so MainPage can subscribe to selection and reset it.
		/// </summary>
		public ListView mListView => listMenu;
		public Label mlbTitulo => lbTitulo;
		public MasterPage ()
		{
			InitializeComponent ();
			// App.STVERSION and App.oServer are read during construction, so App.oServer must
			// already exist when the menu is built.
			lbVersion.Text = "bAccessPhone " + App.STVERSION;
			lbIdentificador.Text = "ID Terminal " + App.oServer.GetoUIdTerminal ();
			// Five entries in fixed display order: Title is the row text, IconSource the image,
			// and TargetType the page OnItemSelected instantiates.
			var menuItems = new List<MasterPageItem> ();
			menuItems.Add (new MasterPageItem { Title = "Inicio", IconSource = "bAccess.png", TargetType = typeof(HomePage) });
			menuItems.Add (new MasterPageItem { Title = "Programación", IconSource = "programacion.png", TargetType = typeof(ProgramacionPage)});
			menuItems.Add (new MasterPageItem { Title = "Datos", IconSource = "datos.png", TargetType = typeof(DatosPage)});
			menuItems.Add (new MasterPageItem { Title = "Consulta", IconSource = "consulta.png", TargetType = typeof(ConsultaPage) });
			menuItems.Add (new MasterPageItem { Title = "Configuración", IconSource = "configuracion.png", TargetType = typeof(ConfiguracionPage) });

			listMenu.ItemsSource = menuItems;
		}
		/// <summary>
		/// Reevaluated on each appearance. The menu is disabled only when idInstalacion is 0 and
		/// CodigoConfiguracion has text. For example, idInstalacion 0 with code "ABC" disables it.
		/// idInstalacion 0 with a null or empty code enables it, and any nonzero idInstalacion
		/// enables it.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing ();
			if (App.oConfiguracion.objXMLConfig.idInstalacion == 0) 
			{
				if (App.oConfiguracion.objXMLConfig.CodigoConfiguracion == null)
					mListView.IsEnabled = true;
				else if (App.oConfiguracion.objXMLConfig.CodigoConfiguracion == string.Empty)
					mListView.IsEnabled = true;
				else
					mListView.IsEnabled = false;
			}
			else
				mListView.IsEnabled = true;
		}
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::bAccessPhone.Formularios.MasterPage));
			lbTitulo = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbTitulo");
			listMenu = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "listMenu");
			lbIdentificador = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbIdentificador");
			lbVersion = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbVersion");
		}
	}
	/// <summary>
	/// Plain data for one menu row; bound by the list and read by OnItemSelected.
	/// </summary>
	public class MasterPageItem
	{
		public string Title { get; set; }

		public string IconSource { get; set; }

		public Type TargetType { get; set; }
	}
}
namespace bAccessPhone.DetallesGraficos {
	/// <summary>
	/// One horizontal row: date, a fixed "Lector:" caption, reader id, and access type, whose text
	/// colour is also bound from colTipoAcceso.
	/// </summary>
	class AccesoCell : ViewCell {
		public AccesoCell(){
			
			var lbFecha = new Label{ FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)), TextColor = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand };
			lbFecha.SetBinding (Label.TextProperty, "stFecha");
			var lbLector = new Label{ FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)), TextColor = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand };
			lbLector.SetBinding (Label.TextProperty, "idLector");
			var lbTipoAccesoLabel = new Label { FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)), Text="Lector:" };
			var lbTipoAcceso = new Label { FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)), TextColor = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand };
			lbTipoAcceso.SetBinding (Label.TextProperty, "TipoAcceso");
			lbTipoAcceso.SetBinding (Label.TextColorProperty, "colTipoAcceso");
			var slPrimer = new StackLayout {
				Children =
				{
					lbFecha,
					lbTipoAccesoLabel,
					lbLector,
					lbTipoAcceso
				},
				Orientation= StackOrientation.Horizontal
			};
			// Outer layout wrapping the single inner row.
			var slayout = new StackLayout
			{
				Children =
				{
					slPrimer,
				},
				Orientation= StackOrientation.Horizontal
			};
			View = slayout;
		}
	}
	/// <summary>
	/// Row with description, bold counter pushed right by EndAndExpand, a two-space spacer and a
	/// switch. The switch's ClassId is bound to idLista so the handler knows which list the switch
	/// stands for.
	/// </summary>
	class ListasCellLB : ViewCell {
		public ListasCellLB(){
			var lbDescripcion = new Label {  FontSize = 14, FontAttributes = FontAttributes.None, TextColor = Color.Black,HorizontalOptions = LayoutOptions.Start };
			lbDescripcion.SetBinding (Label.TextProperty, "descripcion");
            var lbContador = new Label { FontSize = 14, MaxLines =1 ,FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.EndAndExpand  };
			lbContador.SetBinding (Label.TextProperty, "numTotal");
            var lbnull = new Label { FontSize = 14, FontAttributes = FontAttributes.None, TextColor = Color.Black,Text="  ", HorizontalOptions = LayoutOptions.End };
            var eliminar = new Switch { HorizontalOptions = LayoutOptions.End };
            eliminar.SetBinding(VisualElement.ClassIdProperty, "idLista");
			// PropertyChanged fires for every property, including the ClassId binding, so the
			// handler filters by name.
			eliminar.PropertyChanged += Eliminar_PropertyChanged;
			var slPrimer = new StackLayout {
				Children =
				{
					lbDescripcion,
					lbContador,
					lbnull,
					eliminar
				},
				Orientation= StackOrientation.Horizontal
			};
            var slayout = new StackLayout
			{
				Children =
				{
					slPrimer,
				},
				Orientation= StackOrientation.Vertical
			};
			View = slayout;
		}
        /// <summary>
        /// Toggling on appends the parsed id to App.lsIdListaLB; toggling off removes the first
        /// matching entry. A ClassId that fails int.Parse is swallowed by the empty catch and
        /// changes nothing.
        /// </summary>
        void Eliminar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			if (e.PropertyName != Switch.IsToggledProperty.PropertyName)
				return;
			try 
			{
                var eliminar = (Switch)sender;
				if (eliminar.IsToggled)
					App.lsIdListaLB.Add(int.Parse (eliminar.ClassId));
				else
				{
					foreach (var idLista in App.lsIdListaLB) 
					{
						if (idLista == int.Parse(eliminar.ClassId)) 
						{
							// The break after Remove is needed because changing the list during
							// foreach would make the next iteration throw. It also means only one
							// occurrence of the id is removed.
							App.lsIdListaLB.Remove (idLista);
							break;
						}
					}

				}
			} 
			catch 
			{
			}
        }
	}
    /// <summary>
    /// Same row and switch behaviour as ListasCellLB, but it updates App.lsIdListaLN and its
    /// counter has no MaxLines limit.
    /// </summary>
    class ListasCellLN : ViewCell
    {
        public ListasCellLN()
        {
            var lbDescripcion = new Label { FontSize = 14, FontAttributes = FontAttributes.None, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Start };
            lbDescripcion.SetBinding(Label.TextProperty, "descripcion");
			var lbContador = new Label { FontSize = 14, FontAttributes = FontAttributes.Bold, TextColor = Color.Black, HorizontalOptions = LayoutOptions.EndAndExpand };
            lbContador.SetBinding(Label.TextProperty, "numTotal");
            var lbnull = new Label { FontSize = 14, FontAttributes = FontAttributes.None, TextColor = Color.Black, Text = "  ", HorizontalOptions = LayoutOptions.End };
            var eliminar = new Switch { HorizontalOptions = LayoutOptions.End };
            eliminar.SetBinding(VisualElement.ClassIdProperty, "idLista");
            eliminar.PropertyChanged += Eliminar_PropertyChanged;
            var slPrimer = new StackLayout
            {
                Children =
                {
					lbDescripcion,
					lbContador,
					lbnull,
					eliminar
				},
                Orientation = StackOrientation.Horizontal
            };
            var slayout = new StackLayout
            {
                Children =
                {
					slPrimer,
				},
                Orientation = StackOrientation.Vertical
            };
            View = slayout;
        }
        /// <summary>
        /// On toggle-on, adds the id to App.lsIdListaLN; on toggle-off, removes one matching entry.
        /// The break keeps foreach from continuing over a modified list, and parse errors are
        /// swallowed.
        /// </summary>
        void Eliminar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != Switch.IsToggledProperty.PropertyName)
                return;
            try
            {
                var eliminar = (Switch)sender;
                if (eliminar.IsToggled)
                    App.lsIdListaLN.Add(int.Parse(eliminar.ClassId));
                else
                {
                    foreach (var idLista in App.lsIdListaLN)
                    {
                        if (idLista == int.Parse(eliminar.ClassId))
                        {
                            App.lsIdListaLN.Remove(idLista);
                            break;
                        }
                    }

                }
            }
            catch
            {
            }
        }
    }
	/// <summary>
	/// Two stacked rows: operator code, description and zone on top; list, duplicate-control and
	/// time-slot flags below.
	/// </summary>
	class ProgramacionCell : ViewCell {
		public ProgramacionCell(){
			var lbCodigoOp = new Label { FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)), FontAttributes = FontAttributes.Bold, TextColor = Color.Gray, HorizontalOptions = LayoutOptions.Start };
			lbCodigoOp.SetBinding (Label.TextProperty, "CodigoOperador");
			var lbLista = new Label { FontSize = 10, FontAttributes = FontAttributes.Bold, TextColor = Color.Navy, HorizontalOptions = LayoutOptions.Start };
			// The string format prefixes the bound value, so a true bLista shows as "Es una
			// lista:True".
			lbLista.SetBinding (Label.TextProperty, "bLista", BindingMode.Default, null, "Es una lista:{0}");
            var lbCodigoSesion = new Label { FontSize = 10, FontAttributes = FontAttributes.Bold, TextColor = Color.Navy, HorizontalOptions = LayoutOptions.Start };
			lbCodigoSesion.SetBinding (Label.TextProperty, "codigoSesion", BindingMode.Default, null, "Código franja horaria:{0}");
            var lbControlRepetidos = new Label { FontSize = 10, FontAttributes = FontAttributes.Bold, TextColor = Color.Navy, HorizontalOptions = LayoutOptions.Start };
			lbControlRepetidos.SetBinding (Label.TextProperty, "bControlRepetidos", BindingMode.Default, null, "Control Repetidos:{0}");

			var lbDescripcion = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)), TextColor = Color.Black };
			lbDescripcion.SetBinding (Label.TextProperty, "Descripcion");
            var lbDescripcionZona = new Label { HorizontalOptions = LayoutOptions.End, FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)), TextColor = Color.Black };
			// The format gives, for example, DescriZona "Norte" the text "- Norte", which
			// separates it from the description.
			lbDescripcionZona.SetBinding (Label.TextProperty, "DescriZona", BindingMode.Default, null, "- {0}");
			var slPrimer = new StackLayout {
				Children =
				{
					lbCodigoOp,
					lbDescripcion,
					lbDescripcionZona
				},
				Orientation= StackOrientation.Horizontal
			};
			var slOpciones = new StackLayout {
				Children =
				{
					lbLista,
					lbControlRepetidos,
					lbCodigoSesion
				},
				Orientation= StackOrientation.Horizontal
			};
			var slayout = new StackLayout
			{
				Children =
				{
					slPrimer,
					slOpciones
				},
				Orientation= StackOrientation.Vertical
			};
			View = slayout;
		}
	}
}
#pragma warning restore 1591
