/*
 * Display-only access row: the date is already text, and the access type comes as a label plus a
 * Xamarin.Forms Color, with no SQLite table attributes.
 */
using Xamarin.Forms;

namespace bAccessPhone.BaseDatos
{
    public class CAccesosConsulta
    {
        public string Codigo { get; set; }
        public string stFecha { get; set; }
        public long idLector { get; set; }
        public string TipoAcceso { get; set; }
        public int idJornada { get; set; }
        public int iAcceso { get; set; }
        public int idTipoAcceso { get; set; }
        public Color colTipoAcceso { get; set; }
    }
}
