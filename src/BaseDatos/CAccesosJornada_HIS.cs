/*
 * Same three columns as CAccesosJornada, in its own table, which DACAccesos clears alongside it.
 */
namespace bAccessPhone.BaseDatos
{
    public class CAccesosJornada_HIS
    {
		public int idJornada { get; set; }
		public string Codigo { get; set; }
		public int idPrivilegio { get; set; }
	}
}
