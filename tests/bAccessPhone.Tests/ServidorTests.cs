using System.Linq;
using bAccessServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace bAccessPhone.Tests
{
    /// <summary>The reader kept in step with the server stand-in (stubs/bAccessServer, example data), and the rules NegAcceso applies to what it sent.</summary>
    public class ServidorTests
    {
        /// <summary>
        /// Returns a device that is not yet disposed, so the caller owns it and puts it in a using.
        /// androidId lets a second terminal claim the same reader.
        /// </summary>
        internal static Dispositivo Configurado(Servidor servidor, long idLector = 1, string androidId = "terminal-a")
        {
            var d = new Dispositivo(androidId: androidId);
            d.Envia("scan " + servidor.CodigoConfiguracion(idLector));
            d.Espera("imgConex: ConexionOK.png");
            return d;
        }

        [Fact]
        public void ConfiguredReader_GetsJornadaDoorProgrammingAndListsThenValidates()
        {
            Servidor servidor = Dispositivo.ServidorEjemplo();
            try
            {
                using var d = Configurado(servidor);
                d.Espera("lbJornada: Concierto de verano [Franja 00:00]");
                Assert.Contains("lbLector: Lector 1 Puerta Norte", d.Pantalla);
                // Programación lists only the zones of this reader's door: Pista is shown and
                // Grada is not.
                string programacion = d.Envia("menu Programación");
                Assert.Contains("row listaZonas: Pista", programacion);
                Assert.DoesNotContain("Grada", programacion);
                Assert.Contains("BTK Entrada Pista", programacion);
                // The lists can arrive on a later cycle than the jornada, so Datos is reopened
                // until the white list shows up.
                d.Espera("row listasBlancas: Invitados 2", orden: "menu Datos");
                Assert.Contains("row listasNegras: Anuladas 1", d.Pantalla);
                d.Envia("menu Inicio");
                string pantalla = d.Envia("scan INV0001");
                Assert.Contains("imgResultado: valido.png", pantalla);
                Assert.Contains("lbMensaje: Invitación", pantalla);
                Assert.Contains("lbEtiqueta: VIP", pantalla);
            }
            finally { servidor.Detiene(); }
        }

        [Fact]
        public void Programming_ShowsTheFranjaInForceZonelessTypesAndWholePages()
        {
            // franjas not in time order, a type with no zone, and eight types: one page of eight
            JObject datos = Dispositivo.DatosEjemplo;
            // Franja 2 is earlier but listed second. Franja 00:01 is expected, so the app orders
            // franjas by hour rather than by position and shows the latest one already reached.
            datos["Franjas"] = JArray.Parse("[{idFranja: 1, codigoFranja: 1, hora: '2026-01-01T00:01:00'}, {idFranja: 2, codigoFranja: 2, hora: '2026-01-01T00:00:00'}]");
            ((JArray)datos["ZonasTipoDocumento"]).Add(JObject.Parse("{idTipoDocumento: 20, idZona: 0}"));
            // Five copies of type entry 1, with ids 12 to 16, make up the eight types. lbMas: 1/1
            // shows that eight fill exactly one page.
            for (int idTipoDocumento = 12; idTipoDocumento < 17; idTipoDocumento++)
                ((JArray)datos["TiposDocumentoJornada"]).Add(new JObject((JObject)datos["TiposDocumentoJornada"][1]) { ["idTipoDocumento"] = idTipoDocumento });
            Servidor servidor = Dispositivo.ServidorEjemplo(datos);
            try
            {
                using var d = Configurado(servidor);
                d.Espera("lbJornada: Concierto de verano [Franja 00:01]");
                string programacion = d.Envia("menu Programación");
                Assert.Contains("row listaProductos: LST Invitación - Sin determinar", programacion);
                Assert.Contains("lbMas: 1/1", programacion);
            }
            finally { servidor.Detiene(); }

            // before every franja, the earliest is shown
            datos["Franjas"] = JArray.Parse("[{idFranja: 1, codigoFranja: 1, hora: '2026-01-01T23:59:00'}, {idFranja: 2, codigoFranja: 2, hora: '2026-01-01T23:58:00'}]");
            // The server is started again on a new random port with the changed franjas, and a
            // fresh device is configured for it.
            servidor = Dispositivo.ServidorEjemplo(datos);
            try
            {
                using var d = Configurado(servidor);
                d.Espera("lbJornada: Concierto de verano [Franja 23:58]");
            }
            finally { servidor.Detiene(); }
        }

        [Fact]
        public void AccessTakenWhileServerIsDown_IsSentOnceItIsUp()
        {
            Servidor servidor = Dispositivo.ServidorEjemplo();
            using var d = Configurado(servidor);
            d.Espera("lbJornada: Concierto de verano");
            // With the server stopped, the app reports no connection and stores the scan as an
            // offline access.
            servidor.Detiene();
            d.Espera("imgConex: ConexionNO.png");
            Assert.Contains("imgResultado: valido.png", d.Envia("scan 1000120040000300100000004"));
            Assert.Contains("lbAccesosOffline: 1", d.Pantalla);

            // The new server takes the same port because the stored configuration code points at
            // that port.
            var denuevo = new Servidor(Dispositivo.DatosEjemplo, servidor.Puerto);
            denuevo.Inicia();
            try
            {
                d.Espera("imgConex: ConexionOK.png");
                // The offline counter disappears once the stored access has been sent.
                Assert.DoesNotContain("lbAccesosOffline", d.Pantalla);
                // Single checks that the access was sent exactly once, with its code and the
                // document type the app decoded.
                JObject acceso = denuevo.Recibidos.Single();
                Assert.Equal("accesos", (string)acceso["recurso"]);
                Assert.Equal("1000120040000300100000004", (string)acceso["Codigo"]);
                Assert.Equal(10, (int)acceso["idTipoDocumento"]);
            }
            finally { denuevo.Detiene(); }
        }

        [Fact]
        public void Server_RefusesUnknownReaderAndOneHeldByAnotherTerminal()
        {
            Servidor servidor = Dispositivo.ServidorEjemplo();
            try
            {
                using var a = Configurado(servidor);
                // A second terminal, with its own androidId, asks for reader 1 while terminal-a
                // holds it, and the server refuses it.
                using var b = new Dispositivo(androidId: "terminal-b");
                b.Envia("scan " + servidor.CodigoConfiguracion(1));
                b.Espera("lbJornada: Lector con este identifcador ya conectado");
                // Reader 9 is not in the example data, so the server refuses it too.
                b.Envia("scan " + servidor.CodigoConfiguracion(9));
                b.Espera("lbJornada: Lector con este identifcador no permitido");
            }
            finally { servidor.Detiene(); }
        }

        [Fact]
        public void Rules_CheckDigitDecodingZonesFranjasAndLists()
        {
            Servidor servidor = Dispositivo.ServidorEjemplo();
            try
            {
                using var d = Configurado(servidor);
                d.Espera("lbJornada: Concierto de verano");
                d.Espera("row listasNegras: Anuladas 1", orden: "menu Datos");
                d.Envia("menu Inicio");

                // This code is the valid baseline. The next one differs only in its last
                // character, and the check-digit rule refuses it.
                string pantalla = d.Envia("scan 1000120040000300100000004");
                Assert.Contains("imgResultado: valido.png", pantalla);
                Assert.Contains("lbMensaje: Entrada Pista", pantalla);
                Assert.Contains("lbEtiqueta: PISTA", pantalla);
                // a wrong check digit, and a pase that no document type has
                Assert.Contains("imgResultado: NoValido.png", d.Envia("scan 1000120040000300100000005"));
                Assert.Contains("imgResultado: NoValido.png", d.Envia("scan 6000120090000900100000008"));
                // a Grada ticket at a Pista door
                pantalla = d.Envia("scan 4000120050000300200000009");
                Assert.Contains("imgResultado: puertaErronea.png", pantalla);
                Assert.Contains("lbPuertaErronea: Acceso por: Grada", pantalla);
                // A ticket for the wrong door gets its own image, names the right zone and plays
                // ERR3.
                Assert.Contains("sound ERR3", pantalla);
                // the franja in force is 1: session 1 passes, session 2 does not
                Assert.Contains("imgResultado: valido.png", d.Envia("scan BTK1000120040000370100000003"));
                Assert.Contains("imgResultado: NoValido.png", d.Envia("scan BTK2000120040000380100000007"));
                // a black-listed ticket that would otherwise be valid
                pantalla = d.Envia("scan 3000120040000300100000008");
                Assert.Contains("imgResultado: NoValido.png", pantalla);
                Assert.Contains("lbEtiqueta: Entrada anulada", pantalla);
            }
            finally { servidor.Detiene(); }
        }

        [Fact]
        public void Rules_PrivilegeOfTheDoorDecides()
        {
            Servidor servidor = Dispositivo.ServidorEjemplo();
            try
            {
                // Reader 2 is the Puerta Sur door, so its privileges decide the result here.
                using var d = Configurado(servidor, idLector: 2);
                d.Espera("lbLector: Lector 2 Puerta Sur");
                // Here the Grada ticket refused at reader 1 passes, and the Pista ticket valid at
                // reader 1 is refused.
                Assert.Contains("imgResultado: valido.png", d.Envia("scan 4000120050000300200000009"));
                Assert.Contains("imgResultado: NoValido.png", d.Envia("scan 1000120040000300100000004"));
            }
            finally { servidor.Detiene(); }
        }
    }
}
