/*
 * Stores the privilege assigned to each door as CPrivilegiosPuertas rows in App.connection, with
 * lookup by door and bulk deletion; no state is kept between calls.
 */
using System;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACPrivilegiosPuertas : IDisposable
    {

        public DACPrivilegiosPuertas()
	    {
        }
        public void InsertPrivilegiosPuerta(CPrivilegiosPuertas oPrivilegiosPuertas)
        {
            App.connection.Insert(oPrivilegiosPuertas);
        }

        public int GetPrivilegioPuerta(int idPuerta)
        {
           // Takes the first matching row, so only one privilege per door is read even if several
           // rows exist.
           CPrivilegiosPuertas oCPrivilegiosPuertas = App.connection.Table<CPrivilegiosPuertas>().FirstOrDefault(c => c.idPuerta == idPuerta);

		   if(oCPrivilegiosPuertas != null)
		   {
				return oCPrivilegiosPuertas.idPrivilegio;
		   }
		   // An unknown door yields 0, which callers cannot tell apart from a stored privilege of
		   // 0.
		   return 0;
		}

        public void DeletePrivilegioPuerta()
        {
			App.connection.DeleteAll<CPrivilegiosPuertas>();
        }
        public void Dispose()
        {
        }
    }
}
