/*
 * Links a door id to a privilege id, one pair per row, with no primary key attribute.
 */
using SQLite;

namespace bAccessPhone.BaseDatos
{
	public class CPrivilegiosPuertas
	{		
		public int idPuerta { get; set; }		
		public int idPrivilegio { get; set; }
		public CPrivilegiosPuertas()	{ }
	}
}
