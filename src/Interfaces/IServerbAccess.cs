/*
 * What shared code asks of the platform's server link: consultation flags, the terminal id, the
 * last-read time, handling of entry and exit codes, reconnecting and importing list files.
 */
using bAccessPhone.Negocio;

namespace bAccessPhone.Interfaces
{
    public interface IServerbAccess
    {
        bool bConsultaCodigo { get; set; }
        bool bConsultaRUT { get; set; }
        string GetoUIdTerminal();
        void ActualizaFechaUltimaLectura();
        void ProcesaCodigoLeido(string stCodigo, ref NegAcceso oNegAcceso);
        void ProcesaCodigoSalida(string stCodigo, ref NegAcceso oNegAcceso);
        void ReInicializaConexion();
        void ImportarFicherosLista(string[] arrFicheros);
    }
}
