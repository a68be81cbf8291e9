/*
 * Checks the Consulta lookup page and the options saved on the Configuración page, each test on
 * its own device configured without a server. Consulta reports a code's earlier access, or an
 * error for a code it has none for, and can also check RUTs. The options switch on the clicker and
 * camera buttons and the log file, and the test shows each one taking effect on the home page and
 * on disk.
 */
using System;
using System.IO;
using Xunit;

namespace bAccessPhone.Tests
{
    /// <summary>The Consulta and Configuración pages.</summary>
    public class PaginasTests
    {
        [Fact]
        public void Consulta_ListsAStoredCodeAndChecksRUTs()
        {
            using var d = new Dispositivo();
            d.Envia("scan " + Dispositivo.CodigoSinServidor());
            // This scan stores an entry on the home page, and Consulta then finds it.
            d.Envia("scan 12345678K0");
            Assert.Contains("== Consulta ==", d.Envia("menu Consulta"));
            string pantalla = d.Envia("scan 12345678K0");
            Assert.Contains("Lector: 1 Entrada", pantalla);
            // Only today's date is compared, because the exact time of the scan is not known in
            // advance.
            Assert.Contains("lbResultado: Entró por el lector con ID 1 a las: " + DateTime.Now.ToString("dd/MM/yyyy"), pantalla);
            pantalla = d.Envia("scan DESCONOCIDO");
            Assert.Contains("lbResultado: Error al obtener el acceso anterior de este código", pantalla);
            // A code with no earlier access adds no rows to listaAccesos.
            Assert.DoesNotContain("row listaAccesos", pantalla);

            d.Envia("tap swRUT");
            // With swRUT on, 123456785 passes the RUT check and only fails the lookup, while
            // 123456780 fails the RUT check itself.
            Assert.Contains("lbResultado: Error al obtener el acceso anterior de este código", d.Envia("scan 123456785"));
            Assert.Contains("lbResultado: RUT no válido", d.Envia("scan 123456780"));

            d.Envia("back");
            Assert.Contains("imgResultado: valido.png", d.Envia("scan 12345678K0X"));
        }

        [Fact]
        public void Configuracion_OptionsAreStoredAndUsed()
        {
            using var d = new Dispositivo();
            d.Envia("scan " + Dispositivo.CodigoSinServidor());
            Assert.DoesNotContain("btnClicker", d.Pantalla);
            d.Envia("menu Configuración");
            // Each tap toggles one option. Nothing takes effect until btnGuardar saves them.
            d.Envia("tap bHabilitarClicker");
            d.Envia("tap bHabilitarScan");
            d.Envia("tap bLog");
            Assert.Contains("Configuración guardada", d.Envia("tap btnGuardar"));

            string pantalla = d.Envia("menu Inicio");
            Assert.Contains("btnClicker: clicker.png", pantalla);
            // The clicker records a valid access without any scan, and the screen shows CLK01 as
            // the code read.
            pantalla = d.Envia("tap btnClicker");
            Assert.Contains("imgResultado: valido.png", pantalla);
            Assert.Contains("lbCodigoLeido: ", pantalla);
            Assert.Contains("- CLK01", pantalla);
            d.Envia("camera CAMARA0001");
            Assert.Contains("CAMARA0001", d.Envia("tap btnScan"));
            // Switching on bLog makes the app write a log file in the downloads folder, named with
            // today's date.
            string log = Path.Combine(d.Descargas, "Log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Assert.Contains("Código:CAMARA0001 resultado:Valida", File.ReadAllText(log));
            // The day's entries count both the clicker access and the camera access.
            Assert.Contains("lbEntradasJornada: 2", d.Envia("menu Datos"));

            d.Envia("menu Configuración");
            // Toggling the clicker again and saving hides its button on the home page.
            d.Envia("tap bHabilitarClicker");
            d.Envia("tap btnGuardar");
            Assert.DoesNotContain("btnClicker", d.Envia("menu Inicio"));
        }
    }
}
