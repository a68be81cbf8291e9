/*
 * Adds, changes, removes and reads CZonas zone rows through App.connection, returning a single
 * zone by id or all zones sorted by description; no state is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACZonas : IDisposable
    {

        public DACZonas()
	    {
        }

        public void InsertZona(CZonas oZona)
        {
            App.connection.Insert(oZona);
        }

        public void UpdateZona(CZonas oZona)
        {
            App.connection.Update(oZona);
        }

        public void DeleteZona(CZonas oZona)
        {
            App.connection.Delete(oZona);
        }

        public void DeleteZona()
        {
			App.connection.DeleteAll<CZonas>();
        }

        public CZonas GetZona(int IdZona)
        {
			// Null when no zone has this id.
			return App.connection.Table<CZonas>().FirstOrDefault(c => c.idZona == IdZona) ;			
        }

        public List<CZonas> GetZonas()
        {
			return App.connection.Table<CZonas>().OrderBy(c => c.Descripcion).ToList();
		}

        public void Dispose()
        {

        }
    }
}
