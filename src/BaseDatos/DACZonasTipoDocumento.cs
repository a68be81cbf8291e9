/*
 * Maps document types to zones through CZonasTipoDocumento rows in App.connection. One document
 * type can have several rows, so there is a first-match lookup and a full list by type, plus a
 * first-match lookup by zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACZonasTipoDocumento : IDisposable
    {

        public DACZonasTipoDocumento()
	    {
        }

        public void InsertZonaTipoDocumento(CZonasTipoDocumento oZonasTipoDocumento)
        {
            App.connection.Insert(oZonasTipoDocumento);
        }

        public void UpdateZonaTipoDocumento(CZonasTipoDocumento oZonasTipoDocumento)
        {
            App.connection.Update(oZonasTipoDocumento);
        }

        public void DeleteZonaTipoDocumento(CZonasTipoDocumento oZonasTipoDocumento)
        {
            App.connection.Delete(oZonasTipoDocumento);
        }

        public void DeleteZonaTipoDocumento()
        {
			App.connection.DeleteAll<CZonasTipoDocumento>();
        }

        public CZonasTipoDocumento GetZonaTipoDocumento(int IdTipoDocumento)
        {
			// Returns only the first mapping of the type, even when it is linked to several zones,
			// or null when there is none.
			return App.connection.Table<CZonasTipoDocumento>().FirstOrDefault(c => c.idTipoDocumento == IdTipoDocumento) ;			
        }

		public List<CZonasTipoDocumento> GetZonasTipoDocumento(int IdTipoDocumento)
		{
			// Returns every zone mapping of the type, an empty list when there is none.
			return App.connection.Query<CZonasTipoDocumento>("select * from CZonasTipoDocumento where idTipoDocumento=?", IdTipoDocumento);
		
		}

		public CZonasTipoDocumento GetTipoZonaTipoDocumento(int IdZona)
        {
			// First mapping found for the zone, or null; other types sharing the zone are not
			// returned.
			return App.connection.Table<CZonasTipoDocumento>().FirstOrDefault(c => c.idZona == IdZona) ;			
        }

        public void Dispose()
        {

        }
    }
}
