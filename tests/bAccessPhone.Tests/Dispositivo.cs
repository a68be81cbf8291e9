using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using bAccessServer;
using Xunit;

namespace bAccessPhone.Tests
{
    /// <summary>
    /// The app on the Android stand-in, as a user drives it: stubs/AndroidHost in a process of its own,
    /// with HOME (database, downloads, log) in a folder of the test's.
    /// </summary>
    public sealed class Dispositivo : IDisposable
    {
        readonly Process proceso;
        public string Home { get; }
        public string Descargas => Path.Combine(Home, "Android", "files", "cache");
        public string Pantalla { get; private set; }

        public Dispositivo(string home = null, string androidId = "terminal-a")
        {
            Home = home ?? Directory.CreateTempSubdirectory("bAccessPhone").FullName;
            var inicio = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            inicio.Environment["HOME"] = Home;
            inicio.Environment["ANDROID_ID"] = androidId;
            proceso = Process.Start(inicio);
            Pantalla = LeePantalla();
        }

        string LeePantalla()
        {
            var pantalla = new StringBuilder();
            string linea;
            while ((linea = proceso.StandardOutput.ReadLine()) != null && linea != "== end ==")
                pantalla.AppendLine(linea);
            return pantalla.ToString();
        }

        public string Envia(string orden)
        {
            proceso.StandardInput.WriteLine(orden);
            proceso.StandardInput.Flush();
            return Pantalla = LeePantalla();
        }

        /// <summary>Sends the order (by default shows the screen again) until the screen holds the text (the server cycle runs every few seconds).</summary>
        public string Espera(string texto, int segundos = 30, string orden = "show")
        {
            for (DateTime limite = DateTime.Now.AddSeconds(segundos); !Pantalla.Contains(texto) && DateTime.Now < limite; Thread.Sleep(300))
                Envia(orden);
            Assert.Contains(texto, Pantalla);
            return Pantalla;
        }

        public void Dispose()
        {
            if (!proceso.HasExited)
            {
                proceso.StandardInput.WriteLine("quit");
                if (!proceso.WaitForExit(10000)) proceso.Kill();
            }
        }

        public static JObject DatosEjemplo => JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ejemplo.json")));

        /// <summary>A configuration code for reader 1 of the example installation, pointing at a port where no server listens.</summary>
        public static string CodigoSinServidor(long idLector = 1) => new Servidor(DatosEjemplo, 9).CodigoConfiguracion(idLector);

        /// <summary>The server stand-in with the example data, or the data given, on a free loopback port that a configuration code can carry (four digits).</summary>
        public static Servidor ServidorEjemplo(JObject datos = null)
        {
            datos ??= DatosEjemplo;
            for (var azar = new Random(); ; )
            {
                var servidor = new Servidor(datos, azar.Next(2000, 9999));
                try { servidor.Inicia(); return servidor; }
                catch (System.Net.HttpListenerException) { }
            }
        }
    }
}
