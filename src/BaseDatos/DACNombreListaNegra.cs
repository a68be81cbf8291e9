/*
 * Reads and writes CNombreListaNegra rows through the shared App.connection and holds no state of
 * its own, so the empty constructor and Dispose do nothing. InsertNombreListaNegra,
 * DeleteNombreListaNegra(int) and UpdateTotal take App.collisionLock around the database call, and
 * the other methods use the connection without it. The two counting methods join against
 * CListaNegra and take idJornada 0 together with the requested one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACNombreListaNegra : IDisposable
    {

        public DACNombreListaNegra()
	    {
        }
        public void InsertNombreListaNegra(CNombreListaNegra oNombreListaNegra)
        {
			// The lock makes this insert wait for, and exclude, any other code that holds
			// App.collisionLock.
			lock (App.collisionLock)
			{
				App.connection.Insert(oNombreListaNegra);
			}		
        }

        public void UpdateNombreListaNegra(CNombreListaNegra oNombreListaNegra)
        {
            App.connection.Update(oNombreListaNegra);
        }
        public void DeleteNombreListaNegra(CNombreListaNegra oNombreListaNegra)
        {
            App.connection.Delete(oNombreListaNegra);
        }

        public void DeleteNombreListaNegra(int idLista)
        {
			string sQuery = "delete from CNombreListaNegra where idLista= ?";
			lock (App.collisionLock)
			{
				App.connection.Execute(sQuery, idLista);
			}
		}

        public void DeleteNombreListaNegra()
        {
			App.connection.DeleteAll<CNombreListaNegra>();			
        }

        public int GetCountNombreListaNegra( int idJornada)
        {
			List<int> lstCount = new List<int>();
			try
			{
                // Grouping by idLista gives one row per list that has at least one CListaNegra
                // entry in journey 0 or the given journey; for example, lists 3 and 5 with many
                // entries each give 2.
                string sQuery = " select CNombreListaNegra.idLista FROM CListaNegra INNER JOIN CNombreListaNegra  ON CListaNegra.IdLista = CNombreListaNegra.IdLista  AND CListaNegra.idJornada in ( 0, ?) group by CNombreListaNegra.idLista";
                // Any query error is swallowed, so the caller gets 0 from the empty list instead
                // of an exception.
                lstCount = App.connection.Query<int>(sQuery, idJornada);
            }
			catch{}

            return lstCount.Count();
		}

        public int GetSumTotalNombreListaNegra(int idJornada)
        {
			int cNumTotal= 0 ;
			try
			{
                // SUM(1) adds one per joined row, so this counts the matching CListaNegra entries
                // rather than the distinct lists counted above.
                string sQuery = " Select SUM(1) FROM CListaNegra INNER JOIN  CNombreListaNegra ON CListaNegra.IdLista= CNombreListaNegra.IdLista  AND CListaNegra.idJornada in ( 0, ?)";
                cNumTotal = App.connection.ExecuteScalar<int>(sQuery, idJornada);
            }
			catch{}

            return cNumTotal;
		}

        public List<CNombreListaNegra> GetNombreListaNegra(int indice)
		{
			// Pages hold 8 rows: indice 0 skips none and indice 2 skips 16, returning rows 17 to
			// 24.
			return App.connection.Query<CNombreListaNegra>("Select * from CNombreListaNegra LIMIT 8 OFFSET ?", indice * 8).ToList();
		}

        public void UpdateTotal(long numTotal, int idLista)
        {
            string sQuery = "update CNombreListaNegra set numTotal = ? where idLista= ?";
			lock (App.collisionLock)
			{
				App.connection.Execute(sQuery, numTotal, idLista);
			}
		}

        public CNombreListaNegra GetNombreListaNegra(long idLista)
		{
			// Returns null when no row has this idLista.
			return App.connection.Table<CNombreListaNegra>().FirstOrDefault(c => c.idLista == idLista);			
		}

		public int GetTipo(int idLista)
		{
			string sQuery = " select idTipo  FROM  CNombreListaNegra where idLista= ?";
			return App.connection.ExecuteScalar<int>(sQuery, idLista);
		}
		public void Dispose()
		{
		}
	}
}
