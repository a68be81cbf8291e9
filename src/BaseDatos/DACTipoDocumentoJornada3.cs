/*
 * Keeps CTipoDocumentoJornada3 rows in App.connection: inserts, updates, deletes by object, by
 * journey or all at once, and lookups by type and journey. It uses no lock and keeps no state
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACTipoDocumentoJornada3 : IDisposable
    {

        public DACTipoDocumentoJornada3()
	    {
        }

        public void InsertTipoDocumentoJornada(CTipoDocumentoJornada3 oTipoDocumentoJornada3)
        {
            App.connection.Insert(oTipoDocumentoJornada3);
        }

        public void UpdateTipoDocumentoJornada(CTipoDocumentoJornada3 oTipoDocumentoJornada3)
        {
            App.connection.Update(oTipoDocumentoJornada3);
        }
        public void DeleteTipoDocumentoJornada(CTipoDocumentoJornada3 oTipoDocumentoJornada3)
        {
            App.connection.Delete(oTipoDocumentoJornada3);
        }

        public void DeleteTipoDocumentoJornada()
        {
			App.connection.DeleteAll<CTipoDocumentoJornada3>();
        }

        public void DeleteTipoDocumentoJornada(long idJornada)
        {
            // Removes every row of one journey in a single statement, leaving other journeys
            // untouched.
            string sQuery = "delete from CTipoDocumentoJornada3 where idJornada=?";			
			App.connection.Execute(sQuery, idJornada);			
        }

        public CTipoDocumentoJornada3 GetTipoDocumentoJornada(int IdTipoDocumento, int idJornada)
        {
			// Needs both keys to match and returns null when no row does.
			return App.connection.Table<CTipoDocumentoJornada3>().FirstOrDefault(c => c.idTipoDocumento == IdTipoDocumento && c.idJornada == idJornada) ;
		}

		public List<CTipoDocumentoJornada3> GetTiposDocumentoJornada()
        {         
           // Sorted by idTipoDocumento ascending.
           return App.connection.Table<CTipoDocumentoJornada3>().OrderBy(c => c.idTipoDocumento).ToList(); 
        }        

        public void Dispose()
        {

        }
    }
}
