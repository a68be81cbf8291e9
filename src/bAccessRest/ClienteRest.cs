using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace bAccessPhone.bAccessRest
{
    /// <summary>
    /// HTTP and JSON client of the bAccess server at http://{IPServidor}:{iPuertoServidor}/.
    /// Every call throws when the server cannot be reached or does not answer 200.
    /// </summary>
    public class ClienteRest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        readonly string strBase;

        public ClienteRest(string IPServidor, int iPuertoServidor)
        {
            strBase = "http://" + IPServidor + ":" + iPuertoServidor.ToString() + "/";
        }

        public string UrlLista(string stNombre)
        {
            return strBase + "listas/" + Uri.EscapeDataString(stNombre);
        }

        /// <summary>
        /// The reader's configuration and programming, as JSON.
        /// </summary>
        public string GetLector(string uid, long idInstalacion, long idLector, int bateria, DateTime ultimaLectura)
        {
            string stUrl = strBase + "lector?uid=" + Uri.EscapeDataString(uid) + "&idInstalacion=" + idInstalacion.ToString() +
                "&idLector=" + idLector.ToString() + "&bateria=" + bateria.ToString() +
                "&ultimaLectura=" + Uri.EscapeDataString(ultimaLectura.ToString("yyyy-MM-ddTHH:mm:ss"));
            using (HttpResponseMessage oRespuesta = client.GetAsync(stUrl).GetAwaiter().GetResult())
            {
                oRespuesta.EnsureSuccessStatusCode();
                return oRespuesta.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Sends the records to accesos, incidencias or codigossololn; returns once the server stored them.
        /// </summary>
        public void Envia(string stRecurso, object oDatos)
        {
            var oContenido = new StringContent(JsonConvert.SerializeObject(oDatos), Encoding.UTF8, "application/json");
            using (HttpResponseMessage oRespuesta = client.PostAsync(strBase + stRecurso, oContenido).GetAwaiter().GetResult())
            {
                oRespuesta.EnsureSuccessStatusCode();
            }
        }
    }
}
