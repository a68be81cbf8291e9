/*
 * Inserts, updates and deletes CPuertas door rows through App.connection and lists them for
 * display; no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACPuertas : IDisposable
    {

        public DACPuertas()
	    {
        }
        public void InsertPuerta(CPuertas oPuerta)
        {
            App.connection.Insert(oPuerta);
        }

        public void UpdatePuerta(CPuertas oPuerta)
        {
            App.connection.Update(oPuerta);
        }
        public void DeletePuerta(CPuertas oPuerta)
        {
            App.connection.Delete(oPuerta);
        }

        public void DeletePuerta()
        {
			App.connection.DeleteAll<CPuertas>();
        }

       public List<CPuertas> GetPuertas()
        {
			// The list is sorted alphabetically by Descripcion.
			return App.connection.Table<CPuertas>().OrderBy(c => c.Descripcion).ToList();
        }

        public void Dispose()
        {
        }
    }
}
