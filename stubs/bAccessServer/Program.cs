// Plain stand-in for the bAccess server: dotnet run --project stubs/bAccessServer -- PORT DATAFILE
// It listens on 127.0.0.1 only and answers the readers' protocol from a JSON data file that the user
// writes (installation, readers, zones, document types, franjas, privileges, lists):
//   GET lector?uid=&idInstalacion=&idLector=&bateria=&ultimaLectura=  the reader's configuration and
//       programming; idLector -1 when another terminal holds the reader, -2 when the data has no such reader
//   GET listas/NAME.BIN  a list file: "B|N;idLista;idTipo;idTipoDocumento;idJornada;descripcion;mensaje",
//       then one code a line
//   POST accesos | incidencias | codigossololn  a JSON array, kept in memory and printed, answered 200
// At start it prints, for each reader, the configuration code that points a reader at this server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace bAccessServer
{
    public class Servidor
    {
        const int SEGUNDOS_RESERVA = 30;
        readonly JObject oDatos;
        readonly HttpListener oListener = new HttpListener();
        readonly Dictionary<long, (string uid, DateTime visto)> lsReservas = new Dictionary<long, (string, DateTime)>();

        public Servidor(JObject datos, int puerto)
        {
            oDatos = datos;
            Puerto = puerto;
        }

        public int Puerto { get; }
        public string IP => "127.0.0.1";
        public List<JObject> Recibidos { get; } = new List<JObject>();
        public event Action<string> Linea = l => Console.WriteLine(l);

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: bAccessServer PORT DATAFILE");
                return 2;
            }
            var servidor = new Servidor(JObject.Parse(File.ReadAllText(args[1])), int.Parse(args[0]));
            servidor.Inicia();
            foreach (JObject lector in servidor.Lectores)
                Console.WriteLine("lector " + lector["idLector"] + " (" + lector["strLector"] + "): " + servidor.CodigoConfiguracion((long)lector["idLector"]));
            Console.WriteLine("escuchando en http://" + servidor.IP + ":" + servidor.Puerto + "/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        IEnumerable<JObject> Lectores => Lista("Lectores");
        long Instalacion => (long)oDatos["idInstalacion"];
        IEnumerable<JObject> Lista(string nombre) => (oDatos[nombre] as JArray ?? new JArray()).Cast<JObject>();

        /// <summary>
        /// "binary" + Base64(AES of installation(4) reader(3) address port(4)) + length of address(3) + "is",
        /// with the same placeholder key and IV as the reader.
        /// </summary>
        public string CodigoConfiguracion(long idLector)
        {
            string stClaro = Instalacion.ToString("0000") + idLector.ToString("000") + IP + Puerto.ToString("0000");
            using (Aes aes = Aes.Create())
            {
                aes.Key = new byte[32];
                aes.IV = new byte[16];
                byte[] bClaro = Encoding.UTF8.GetBytes(stClaro);
                byte[] bCifrado = aes.CreateEncryptor().TransformFinalBlock(bClaro, 0, bClaro.Length);
                return "binary" + Convert.ToBase64String(bCifrado) + IP.Length.ToString("000") + "is";
            }
        }

        public void Inicia()
        {
            oListener.Prefixes.Add("http://" + IP + ":" + Puerto + "/");
            oListener.Start();
            new Thread(() =>
            {
                while (oListener.IsListening)
                {
                    HttpListenerContext contexto;
                    try { contexto = oListener.GetContext(); }
                    catch { return; }
                    try { Atiende(contexto); }
                    catch (Exception ex) { Responde(contexto.Response, 500, "text/plain", ex.Message); }
                }
            }) { IsBackground = true }.Start();
        }

        public void Detiene() => oListener.Close();

        void Atiende(HttpListenerContext contexto)
        {
            HttpListenerRequest peticion = contexto.Request;
            string ruta = peticion.Url.AbsolutePath.Trim('/');
            if (peticion.HttpMethod == "GET" && ruta == "lector")
            {
                Responde(contexto.Response, 200, "application/json", Lector(peticion.QueryString["uid"], long.Parse(peticion.QueryString["idInstalacion"]), long.Parse(peticion.QueryString["idLector"]), peticion.QueryString["bateria"]).ToString());
            }
            else if (peticion.HttpMethod == "GET" && ruta.StartsWith("listas/"))
            {
                JObject lista = Lista("Listas").FirstOrDefault(l => NombreLista(l) == ruta.Substring(7));
                if (lista == null) Responde(contexto.Response, 404, "text/plain", "");
                else Responde(contexto.Response, 200, "text/plain", FicheroLista(lista));
            }
            else if (peticion.HttpMethod == "POST" && (ruta == "accesos" || ruta == "incidencias" || ruta == "codigossololn"))
            {
                JArray registros;
                using (var lector = new StreamReader(peticion.InputStream, Encoding.UTF8))
                    registros = JArray.Parse(lector.ReadToEnd());
                lock (Recibidos)
                {
                    foreach (JObject registro in registros.Cast<JObject>())
                    {
                        registro["recurso"] = ruta;
                        Recibidos.Add(registro);
                        Linea(ruta + ": lector " + registro["idLector"] + " código " + registro["Codigo"] + " fecha " + registro["Fecha"] +
                            (ruta == "accesos" ? " tipo acceso " + registro["idTipoAcceso"] : ruta == "incidencias" ? " tipo incidencia " + registro["idTipo"] : ""));
                    }
                }
                Responde(contexto.Response, 200, "application/json", "{}");
            }
            else
            {
                Responde(contexto.Response, 404, "text/plain", "");
            }
        }

        /// <summary>
        /// The reader's data with its programming: the zones (Asignada for the zones of its door), the
        /// document types, zone links and privileges of its jornada (or of every jornada, 0), the franjas,
        /// its door's privileges and the names of its lists.
        /// </summary>
        JObject Lector(string uid, long idInstalacion, long idLector, string bateria)
        {
            JObject lector = Lectores.FirstOrDefault(l => (long)l["idLector"] == idLector);
            if (lector == null || idInstalacion != Instalacion)
            {
                Linea("lector " + idLector + " no permitido (terminal " + uid + ")");
                return new JObject { ["idLector"] = -2 };
            }
            lock (lsReservas)
            {
                if (lsReservas.TryGetValue(idLector, out var reserva) && reserva.uid != uid && reserva.visto.AddSeconds(SEGUNDOS_RESERVA) > DateTime.Now)
                {
                    Linea("lector " + idLector + " ya conectado desde el terminal " + reserva.uid + " (terminal " + uid + ")");
                    return new JObject { ["idLector"] = -1 };
                }
                lsReservas[idLector] = (uid, DateTime.Now);
            }
            long idJornada = (long)lector["idJornada"];
            long idPuerta = (long)lector["idPuerta"];
            bool DeLaJornada(JObject o) => o["idJornada"] == null || (long)o["idJornada"] == idJornada || (long)o["idJornada"] == 0;
            JObject respuesta = (JObject)lector.DeepClone();
            respuesta["Zonas"] = new JArray(Lista("Zonas").Select(z => new JObject
            {
                ["idZona"] = z["idZona"],
                ["Descripcion"] = z["Descripcion"],
                ["Asignada"] = (z["Puertas"] as JArray ?? new JArray()).Any(p => (long)p == idPuerta)
            }));
            JObject[] tipos = Lista("TiposDocumentoJornada").Where(DeLaJornada).ToArray();
            respuesta["TiposDocumentoJornada"] = new JArray(tipos);
            respuesta["ZonasTipoDocumento"] = new JArray(Lista("ZonasTipoDocumento").Where(z => tipos.Any(t => (long)t["idTipoDocumento"] == (long)z["idTipoDocumento"])));
            respuesta["Franjas"] = new JArray(Lista("Franjas"));
            respuesta["PrivilegiosPuertas"] = new JArray(Lista("PrivilegiosPuertas").Where(p => (long)p["idPuerta"] == idPuerta));
            respuesta["TiposDocumentoJornadaPrivilegio"] = new JArray(Lista("TiposDocumentoJornadaPrivilegio").Where(DeLaJornada));
            respuesta["Listas"] = new JArray(Lista("Listas").Where(DeLaJornada).Select(NombreLista));
            Linea("lector " + idLector + " conectado desde el terminal " + uid + ", batería " + bateria + "%");
            return respuesta;
        }

        static string NombreLista(JObject lista) => "L" + lista["idLista"] + ".BIN";

        static string FicheroLista(JObject lista)
        {
            var fichero = new StringBuilder();
            fichero.Append((bool?)lista["Negra"] == true ? "N" : "B");
            foreach (string campo in new[] { "idLista", "idTipo", "idTipoDocumento", "idJornada", "descripcion", "mensaje" })
                fichero.Append(';').Append((string)lista[campo] ?? "0");
            fichero.Append('\n');
            foreach (JToken codigo in lista["Codigos"] as JArray ?? new JArray())
                fichero.Append((string)codigo).Append('\n');
            return fichero.ToString();
        }

        static void Responde(HttpListenerResponse respuesta, int estado, string tipo, string cuerpo)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(cuerpo);
            respuesta.StatusCode = estado;
            respuesta.ContentType = tipo + "; charset=utf-8";
            respuesta.ContentLength64 = bytes.Length;
            respuesta.OutputStream.Write(bytes, 0, bytes.Length);
            respuesta.Close();
        }
    }
}
