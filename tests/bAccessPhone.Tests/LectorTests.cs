using System.IO;
using bAccessServer;
using Xunit;

namespace bAccessPhone.Tests
{
    /// <summary>The reader's own jobs, with no server but for the lists: start, configuration, entries, exits, clicker, Datos, back.</summary>
    public class LectorTests
    {
        /// <summary>
        /// A new HOME has no stored configuration, so the home page asks for the configuration
        /// code.
        /// </summary>
        [Fact]
        public void Start_ShowsHomePageUnconfigured()
        {
            using var d = new Dispositivo();
            Assert.Contains("== bAccessPhone 2.22 ==", d.Pantalla);
            Assert.Contains("lbJornada: Sin configurar", d.Pantalla);
            Assert.Contains("lbLector: Necesaria lectura del código de configuración", d.Pantalla);
        }

        [Fact]
        public void ConfigurationCode_IsStoredAndAMalformedOneRefused()
        {
            // The block form keeps d in scope while a second device opens the same HOME. d is sent
            // quit first, so the second process reads only what the first one stored.
            using (var d = new Dispositivo())
            {
                // A malformed code is refused, and the page stays unconfigured, as the show after
                // it confirms.
                Assert.Contains("No es un código de configuración válido", d.Envia("scan binaryNOESUNCODIGOis"));
                Assert.Contains("lbJornada: Sin configurar", d.Envia("show"));
                // The code names reader 1 on port 9, so the app is configured but gets no data
                // from a server.
                string pantalla = d.Envia("scan " + Dispositivo.CodigoSinServidor());
                Assert.Contains("lbJornada: Sin datos del servidor", pantalla);
                Assert.Contains("lbModo: Entrada", pantalla);
                // the same installation again keeps the local data, and a malformed code leaves the configuration in force
                d.Envia("scan ENTRADA001");
                d.Envia("scan " + Dispositivo.CodigoSinServidor());
                Assert.Contains("imgResultado: repetido.png", d.Envia("scan ENTRADA001"));
                d.Envia("scan binaryNOESUNCODIGOis");
                Assert.Contains("lbModo: Salida", d.Envia("scan binarysal"));
                d.Envia("quit");
                // Passing d.Home to a new process checks that the configuration and the Salida
                // mode survive a restart.
                using var otra = new Dispositivo(d.Home);
                Assert.Contains("lbJornada: Sin datos del servidor", otra.Pantalla);
                Assert.Contains("lbModo: Salida", otra.Pantalla);
                // Port 9 and reader 1 on the Configuración page are the values CodigoSinServidor
                // put into the code.
                Assert.Contains("lbServidor: Servidor: 127.0.0.1:9", otra.Envia("menu Configuración"));
                Assert.Contains("lbLector: Lector: 1", otra.Pantalla);
            }
        }

        [Fact]
        public void EntryCode_AcceptedThenRepeatedAndBlackListedRefused()
        {
            using var d = new Dispositivo();
            d.Envia("scan " + Dispositivo.CodigoSinServidor());
            string pantalla = d.Envia("scan ENTRADA001");
            Assert.Contains("imgResultado: valido.png", pantalla);
            // A valid scan plays the default sound. The repeated scan below plays ERR1 instead,
            // and the access is counted once in lbAccesosOffline.
            Assert.Contains("sound sound", pantalla);
            Assert.Contains("lbAccesosOffline: 1", pantalla);
            pantalla = d.Envia("scan ENTRADA001");
            Assert.Contains("imgResultado: repetido.png", pantalla);
            Assert.Contains("sound ERR1", pantalla);
            d.Envia("away");
            Assert.Contains("imgResultado: valido.png", d.Envia("scan ENTRADA003"));

            // Keyboard entry: btnTeclado opens the field, type fills IDCodigoEntry, and btnValidar
            // validates the code the same way a scan does.
            d.Envia("tap btnTeclado");
            d.Envia("type IDCodigoEntry ENTRADA002");
            Assert.Contains("imgResultado: valido.png", d.Envia("tap btnValidar"));

            // a code twice in a list is kept once, and the codes after it are still imported
            File.WriteAllText(Path.Combine(d.Descargas, "L5.BIN"), "N;5;1;0;0;Robadas;Entrada robada\nROBADA01\nROBADA01\nROBADA02\n");
            // The Datos counters below show that the file whose header starts with N becomes a
            // black list and the one starting with B becomes a white list.
            File.WriteAllText(Path.Combine(d.Descargas, "L7.BIN"), "B;7;1;10;0;Prensa;Prensa\nPRENSA01\nPRENSA01\nPRENSA02\n");
            d.Envia("menu Datos");
            // Both files are found, and each imported file is removed from the downloads folder.
            Assert.Contains("Numero de ficheros encontrados: 2", d.Envia("tap btnImportarListas"));
            Assert.False(File.Exists(Path.Combine(d.Descargas, "L5.BIN")));
            // Total códigos is 2 for each list even though each file has three code lines, so the
            // repeated code is stored once.
            Assert.Contains("lbTitListasNegras: Listas negras: 1  Total códigos: 2", d.Envia("menu Datos"));
            Assert.Contains("lbTitListasBlancas: Listas blancas: 1  Total códigos: 2", d.Pantalla);
            d.Envia("menu Inicio");
            // ROBADA02 comes after the repeated line. It is refused with the list's label, which
            // shows the import went on past the repeat.
            pantalla = d.Envia("scan ROBADA02");
            Assert.Contains("imgResultado: NoValido.png", pantalla);
            Assert.Contains("lbEtiqueta: Entrada robada", pantalla);
        }

        [Fact]
        public void ExitCode_InExitModeIsStoredAsExit()
        {
            using var d = new Dispositivo();
            d.Envia("scan " + Dispositivo.CodigoSinServidor());
            // Scanning binarysal switches the mode to Salida. Codes scanned after it are stored as
            // exits.
            Assert.Contains("lbModo: Salida", d.Envia("scan binarysal"));
            Assert.Contains("imgResultado: salida.png", d.Envia("scan SALIDA001"));
            string datos = d.Envia("menu Datos");
            // The access counts as an exit of the day and not as an entry.
            Assert.Contains("lbSalidasJornada: 1", datos);
            Assert.Contains("lbEntradasJornada: 0", datos);
        }

        [Fact]
        public void Datos_ExportsAccessesToCsvAndDeletesThem()
        {
            using var d = new Dispositivo();
            d.Envia("scan " + Dispositivo.CodigoSinServidor());
            d.Envia("scan ENTRADA001");
            Assert.Contains("lbEntradasTotal: 1", d.Envia("menu Datos"));
            // The export writes accesosPDA1.csv to the downloads folder, and the scanned code
            // appears there as a field between commas.
            Assert.Contains("Fichero generado en:", d.Envia("tap btnExportarAccesos"));
            Assert.Contains(",ENTRADA001,", File.ReadAllText(Path.Combine(d.Descargas, "accesosPDA1.csv")));
            // The queued no answers the first delete prompt, so the total stays at 1. The second
            // tap has no answer queued, so the prompt shows Si and the total drops to 0.
            d.Envia("answer no");
            Assert.Contains("lbEntradasTotal: 1", d.Envia("tap btDeleteTotal"));
            string pantalla = d.Envia("tap btDeleteTotal");
            Assert.Contains("¿Está seguro de eliminar los accesos e incidencias de la base de datos local ? [Si/No] -> Si", pantalla);
            Assert.Contains("lbEntradasTotal: 0", pantalla);
        }

        [Fact]
        public void Datos_DeletesTheTickedListAndItsCodes()
        {
            // A live server is needed because the Anuladas black list only comes from it.
            Servidor servidor = Dispositivo.ServidorEjemplo();
            try
            {
                using var d = ServidorTests.Configurado(servidor);
                // Espera keeps reopening Datos until a server cycle has delivered the list.
                d.Espera("row listasNegras: Anuladas 1", orden: "menu Datos");
                // Tapping row 1 marks it [on]. btEliminarLN then deletes only the marked lists.
                Assert.Contains("row listasNegras: Anuladas 1    [on]", d.Envia("tap listasNegras 1"));
                Assert.DoesNotContain("row listasNegras", d.Envia("tap btEliminarLN"));
                d.Envia("menu Inicio");
                // While the list exists, Rules_CheckDigitDecodingZonesFranjasAndLists shows this
                // code refused as Entrada anulada. Once the list is deleted, the same code is
                // valid.
                string pantalla = d.Envia("scan 3000120040000300100000008");
                Assert.DoesNotContain("lbEtiqueta: Entrada anulada", pantalla);
                Assert.Contains("imgResultado: valido.png", pantalla);
            }
            finally { servidor.Detiene(); }
        }

        [Fact]
        public void Battery_IsShownWithItsIcon()
        {
            using var d = new Dispositivo();
            // Espera shows the screen again until the level label updates. At 20% the icon is
            // bateria4.png.
            d.Envia("battery 20");
            d.Espera("lbBateria: 20%");
            Assert.Contains("imgBateria: bateria4.png", d.Pantalla);
        }

        [Fact]
        public void ShortCode_IsRefused()
        {
            using var d = new Dispositivo();
            d.Envia("scan " + Dispositivo.CodigoSinServidor());
            // The scan is refused for its length, with the reader already configured.
            Assert.Contains("Longitud de código no permitida", d.Envia("scan 1234"));
        }

        [Fact]
        public void Back_FromDatosReturnsHomeAndOnHomeAsksToLeave()
        {
            using var d = new Dispositivo();
            d.Envia("menu Datos");
            // From Datos, back goes straight to the home page with no prompt.
            Assert.Contains("== bAccessPhone 2.22 ==", d.Envia("back"));
            d.Envia("answer no");
            // On the home page, back asks whether to leave. The queued no keeps the app running,
            // and the show after it proves that.
            string pantalla = d.Envia("back");
            Assert.Contains("¿Está seguro de que quiere salir? [Si/No] -> No", pantalla);
            Assert.Contains("== bAccessPhone 2.22 ==", d.Envia("show"));
        }
    }
}
