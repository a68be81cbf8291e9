/*
 * Code, day and privilege row; DACAccesos counts and deletes these rows per idJornada.
 */
namespace bAccessPhone.BaseDatos
{
    public class CAccesosJornada {
		public int idJornada { get; set; }
		public string Codigo { get; set; }
		public int idPrivilegio { get; set; }
	}

}
