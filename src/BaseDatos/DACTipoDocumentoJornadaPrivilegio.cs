/*
 * Inserts, lists and clears CTipoDocumentoJornadaPrivilegio rows in App.connection; the list
 * returns every row unfiltered and in the order the table gives them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACTipoDocumentoJornadaPrivilegio : IDisposable
    {

        public DACTipoDocumentoJornadaPrivilegio()
	    {
        }

        public void InsertTipoDocumentoJornadaPrivilegio(CTipoDocumentoJornadaPrivilegio oTipoDocumentoJornadaPrivilegio)
        {
            App.connection.Insert(oTipoDocumentoJornadaPrivilegio);
        }
       
       public List<CTipoDocumentoJornadaPrivilegio> GetTipoDocumentoJornadaPrivilegio()
        {
			return App.connection.Table<CTipoDocumentoJornadaPrivilegio>().ToList();
        }  

        public void DeleteTipoDocumentoJornadaPrivilegio()
        {
			App.connection.DeleteAll<CTipoDocumentoJornadaPrivilegio>();
        }
        public void Dispose()
        {

        }
    }
}
