/*
 * Hosts the Xamarin.Forms app on Android and sends barcode text broadcast by device scanners into
 * it. OnCreate builds the server object, starts logging and App Center, creates the scan
 * receivers, then loads App and gives the server references back to the activity and App. OnResume
 * registers four receivers with their intent filters and OnPause unregisters the same four, so
 * scans arrive only while the activity is in the foreground. Each scan handler checks two flags on
 * oServer to choose between a code lookup, a RUT lookup and a normal scan in App.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using Xamarin.Forms.Internals;
using Plugin.DownloadManager;
using System.IO;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using bAccessPhone.bAccessRest;
using System.Diagnostics;
using bAccessPhone.Droid.BroadcastReceiver;
using Newtonsoft.Json;

namespace bAccessPhone.Droid
{
    [Activity(Label = "bAccessPhone", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Assigned in OnCreate. The scan handlers and OnBackPressed dereference it, so they depend
        /// on OnCreate having run first.
        /// </summary>
        private App AppPortable;
        /// <summary>
        /// Built from the device identifier. Its bConsultaCodigo and bConsultaRUT flags decide how
        /// every incoming scan is handled.
        /// </summary>
        private CServerbAccess oServer;

        public MainActivity()
        {
        }

        /// <summary>
        /// Installs a callback that chooses the save path for each download. The path keeps only
        /// the last segment of the URL path, so a URL whose path is ".../docs/report.pdf?v=2" is
        /// saved as "report.pdf" in the app's external files folder, because Uri.Path leaves out
        /// the query.
        /// </summary>
        public void Downloaded()
        {
            
            CrossDownloadManager.Current.PathNameForDownloadedFile = file =>
            {

                string nameFile = Android.Net.Uri.Parse(file.Url).Path.Split('/').Last();
                return System.IO.Path.Combine(ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DownloadCacheDirectory.AbsolutePath).AbsolutePath, nameFile);
                
            };
        }

        /// <summary>
        /// One receiver per scanner broadcast source. Each receiver raises scanDataReceived with
        /// the scanned text.
        /// </summary>
        private ScanReceiver _broadcastReceiver;
        private ScanReceiverRCV _broadcastReceiverRCV;
        private ScanReceiverSunmi _broadcastReceiverSunmi;
        private ScanReceiverZebra _broadcastReceiverZebra;
        private ScanReceiverTest _broadcastReceiverTest;

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate, which uses these layouts to inflate the tab bar and the
            // toolbar.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            // Keeps the screen on while this activity's window is visible.
            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            base.OnCreate(bundle);
            AppCenter.Start("<appcenter-app-secret>", typeof(Analytics), typeof(Crashes));
            UniqueId oId = new UniqueId();
            // Created before Forms and App because the App constructor takes it.
            oServer = new CServerbAccess(oId.GetIdentifier());

            // The log uses the same external folder that is later passed to App and used for
            // downloads.
            App.InicializaLog(System.IO.Path.Combine(ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DownloadCacheDirectory.AbsolutePath).AbsolutePath));

            // The receivers are created and subscribed here but are only registered in OnResume.
            _broadcastReceiver = new ScanReceiver();
            _broadcastReceiver.scanDataReceived += _broadcastReceiver_scanDataReceived;

            _broadcastReceiverRCV = new ScanReceiverRCV();
            _broadcastReceiverRCV.scanDataReceived += _broadcastReceiverRCV_scanDataReceived;

            _broadcastReceiverSunmi = new ScanReceiverSunmi();
            _broadcastReceiverSunmi.scanDataReceived += _broadcastReceiverSunmi_scanDataReceived;

            _broadcastReceiverZebra = new ScanReceiverZebra();
            _broadcastReceiverZebra.scanDataReceived += _broadcastReceiverZebra_scanDataReceived;

            _broadcastReceiverTest = new ScanReceiverTest();
            _broadcastReceiverTest.scanDataReceived += _broadcastReceiverTest_scanDataReceived;
            

            // Forms.Init must run before App is constructed and loaded.
            Xamarin.Forms.Forms.Init(this, bundle);
            // These back-references are set before the connection step at the end of OnCreate, so
            // the server can reach both the activity and App.
            oServer.oActivity = this;
            AppPortable = new App(oServer, System.IO.Path.Combine(ApplicationContext.GetExternalFilesDir(Android.OS.Environment.DownloadCacheDirectory.AbsolutePath).AbsolutePath));
            LoadApplication(AppPortable);
            Downloaded();

            oServer.AppPortable = AppPortable;


            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
            App.EliminarFicherosBin();
            oServer.EstableceConexionServerbAccess();


        }

        /// <summary>
        /// Checks the flags in a fixed order: a code lookup takes priority over a RUT lookup, and a
        /// plain scan is processed only when neither flag is set.
        /// </summary>
        private void _broadcastReceiverTest_scanDataReceived(object sender, string e)
        {
            if (oServer.bConsultaCodigo)
            {
                AppPortable.ProcesaConsultaCodigo(e);
            }
            else
            {
                if (oServer.bConsultaRUT)
                {
                    AppPortable.ProcesaConsultaRUT(e);
                }
                else
                {
                    AppPortable.ProcesaCodigoEscaneado(e);
                }
            }
        }

        private void _broadcastReceiver_scanDataReceived(object sender, string e)
        {
            if (oServer.bConsultaCodigo)
            {
                AppPortable.ProcesaConsultaCodigo(e);
            }
            else
            {
                if (oServer.bConsultaRUT)
                {
                    AppPortable.ProcesaConsultaRUT(e);
                }
                else
                {
                    AppPortable.ProcesaCodigoEscaneado(e);
                }
            }
        }

        private void _broadcastReceiverRCV_scanDataReceived(object sender, string e)
        {
            if (oServer.bConsultaCodigo)
            {
                AppPortable.ProcesaConsultaCodigo(e);
            }
            else
            {
                if (oServer.bConsultaRUT)
                {
                    AppPortable.ProcesaConsultaRUT(e);
                }
                else
                {
                    // Of the scan handlers, only this one filters plain scans: the code is
                    // processed only when UltimaLecturaDiferente, called with 10, returns true.
                    // Lookups skip the check.
                    if (AppPortable.UltimaLecturaDiferente(e, 10))
                    {
                        AppPortable.ProcesaCodigoEscaneado(e);
                    }
                }
            }
            
        }

        private void _broadcastReceiverZebra_scanDataReceived(object sender, string e)
        {
            if (oServer.bConsultaCodigo)
            {
                AppPortable.ProcesaConsultaCodigo(e);
            }
            else
            {
                if (oServer.bConsultaRUT)
                {
                    AppPortable.ProcesaConsultaRUT(e);
                }
                else
                {
                    AppPortable.ProcesaCodigoEscaneado(e);
                }
            }

        }

        private void _broadcastReceiverSunmi_scanDataReceived(object sender, string e)
        {
            if (oServer.bConsultaCodigo)
            {
                AppPortable.ProcesaConsultaCodigo(e);
            }
            else
            {
                if (oServer.bConsultaRUT)
                {
                    AppPortable.ProcesaConsultaRUT(e);
                }
                else
                {
                    AppPortable.ProcesaCodigoEscaneado(e);
                }
            }

        }

        protected override void OnResume()
        {
            base.OnResume();
            // Add action to intent filter
            IntentFilter scanFilter = new IntentFilter(ScanReceiver.IntentAction);
            // Each filter matches only its receiver's IntentAction, so every receiver gets only
            // its own scanner's broadcasts.
            IntentFilter rcvFilter = new IntentFilter(ScanReceiverRCV.IntentAction);
            IntentFilter sunmiFilter = new IntentFilter(ScanReceiverSunmi.IntentAction);
            IntentFilter zebraFilter = new IntentFilter(ScanReceiverZebra.IntentAction);
                        
            // Register receiver
            Application.Context.RegisterReceiver(_broadcastReceiver, scanFilter);
            Application.Context.RegisterReceiver(_broadcastReceiverRCV, rcvFilter);
            Application.Context.RegisterReceiver(_broadcastReceiverSunmi, sunmiFilter);
            Application.Context.RegisterReceiver(_broadcastReceiverZebra, zebraFilter);
        }

        protected override void OnPause()
        {
            // Unregisters exactly the four receivers that OnResume registered, so each register
            // call is paired with an unregister call.
            base.OnPause();
            // Unregister receiver, as OnResume registers it again
            Application.Context.UnregisterReceiver(_broadcastReceiver);
            Application.Context.UnregisterReceiver(_broadcastReceiverRCV);
            Application.Context.UnregisterReceiver(_broadcastReceiverSunmi);
            Application.Context.UnregisterReceiver(_broadcastReceiverZebra);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // The manifest lists Orientation under ConfigurationChanges, so a rotation calls this
            // method instead of recreating the activity, and portrait is requested again here.
            this.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
        }

        public override void OnBackPressed()
        {
            // A back press does nothing unless App reports DoBack as true.
            if (AppPortable.DoBack)
            {
                base.OnBackPressed();
            }
        }
        
    }
}
