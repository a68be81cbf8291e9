using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    /// <summary>
    /// Headers of the allowed lists, each with a description, a type and a stored row count. Writes
    /// that change counts or delete rows take App.collisionLock.
    /// </summary>
    public class DACNombreListaBlanca : IDisposable
    {
        public DACNombreListaBlanca()
        {
            
        }
        /// <summary>
        /// Método que inserta un registro en la lista blanca
        /// </summary>
        /// <param name="oNombreListaBlanca">Objeto con los datos a insrertar</param>
        public void InsertNombreListaBlanca(CNombreListaBlanca oNombreListaBlanca)
        {
            lock (App.collisionLock)
            {
                App.connection.Insert(oNombreListaBlanca);
            }
        }
        /// <summary>
        /// Método que actualiza un registro de la lista blanca
        /// </summary>
        /// <param name="oNombreListaBlanca">Objeto con los datos a actualizar</param>
        public void UpdateNombreListaBlanca(CNombreListaBlanca oNombreListaBlanca)
        {
            App.connection.Update(oNombreListaBlanca);
        }
        /// <summary>
        /// Método que actualiza los valores totales de registros de una lista
        /// </summary>
        /// <param name="numTotal">Total de registros que contiene la lista</param>
        /// <param name="idLista">Identificador de la lista</param>
        public void UpdateTotal(long numTotal, int idLista)
        {
            string stSQL = "update CNombreListaBlanca set numTotal = " + numTotal.ToString() +" where idLista= " + idLista.ToString() ;
            lock (App.collisionLock)
            {
                App.connection.Execute(stSQL);
            }
        }
        /// <summary>
        /// Método que elimina un registro de la lista blanca
        /// </summary>
        public void DeleteNombreListaBlanca(CNombreListaBlanca oNombreListaBlanca)
        {
            App.connection.Delete(oNombreListaBlanca);
        }
        /// <summary>
        /// Método que elimina un registro de la lista blanca
        /// </summary>
        /// <param name="idLista">Identificador de lal lista a eliminar</param>
        public void DeleteNombreListaBlanca(int idLista)
        {
            string stSQL = "delete from CNombreListaBlanca where idLista= " + idLista.ToString() ;
            lock (App.collisionLock)
            {
                App.connection.Execute(stSQL);
            }
        }
        /// <summary>
        /// Método que elimina todos los registros de la tabla listas blancas
        /// </summary>
        public void DeleteNombreListaBlanca()
        {
            lock (App.collisionLock)
            {
                App.connection.DeleteAll<CNombreListaBlanca>();
            }
        }
        /// <summary>
        /// Obtiene el valor de tipo de una lista blanca
        /// </summary>
        /// <param name="idLista">Identificador de la lista a obtener</param>
        /// <returns>Tipo de la lista obtenida</returns>
        public int GetTipo(int idLista)
        {
            string stSQL = "Select idTipo  FROM  CNombreListaBlanca where idLista= " + idLista.ToString() ;
            // An unknown idLista gives 0, the default for int, rather than an error.
            return App.connection.ExecuteScalar<int>(stSQL);
        }
        /// <summary>
        /// Método que obtiene el número total de listas blancas de acuerdo a la jornada
        /// </summary>
        /// <param name="idJornada">Identificador de la jornada</param>
        /// <returns>Número total de listas blancas de una jornada</returns>
        public int GetCountNombreListaBlanca(int idJornada)
        {
            // Counts the distinct lists that have at least one row in this jornada or in jornada
            // 0. Any query error is swallowed and the count is 0.
            List<int> lsLista = new List<int>();
            string stSQL = string.Empty;
            try
            {
                stSQL = " select CNombreListaBlanca.idLista FROM CListaBlanca INNER JOIN CNombreListaBlanca ";
                stSQL = stSQL + " ON CListaBlanca.IdLista = CNombreListaBlanca.IdLista ";
                stSQL = stSQL + " AND CListaBlanca.idJornada in ( 0, " + idJornada.ToString() + ")";
                stSQL = stSQL + " group by CNombreListaBlanca.idLista ";
                lsLista = App.connection.Query<int>(stSQL);
            }catch
            {

            }
            return lsLista.Count();
        }
        /// <summary>
        /// Método que obtiene el número total de registros del total de las listas blancas en una jornada.
        /// </summary>
        /// <param name="idJornada">Identificador de la jornada</param>
        /// <returns>Número total de registros de las listas blancas obtenidas de una jornada.</returns>
        public int GetSumTotalNombreListaBlanca(int idJornada)
        {
            int iTotal = 0;
            string stSQL = string.Empty;

            try
            {             
                // SUM(1) over the join counts the joined list rows. With no matching rows SUM
                // gives NULL, which comes back as 0, and errors also return 0.
                stSQL = " Select SUM(1) FROM CListaBlanca INNER JOIN  CNombreListaBlanca ";
                stSQL = stSQL + " ON CListaBlanca.IdLista= CNombreListaBlanca.IdLista ";
                stSQL = stSQL + " AND CListaBlanca.idJornada in ( 0, " + idJornada.ToString() + ")";
                iTotal = App.connection.ExecuteScalar<int>(stSQL);
            }
            catch
            {

            }
            return iTotal;
        }
        public List<CNombreListaBlanca> GetNombreListaBlanca(int indice)
        {
            // Pages of 8 list headers with no ORDER BY, so page contents rely on table order. For
            // example, indice 2 skips 16 rows.
            return App.connection.Query<CNombreListaBlanca>("Select * from CNombreListaBlanca LIMIT 8 OFFSET " + (indice * 8).ToString()).ToList();
        }
        public CNombreListaBlanca GetNombreListaBlanca(long idLista)
        {
            return App.connection.Table<CNombreListaBlanca>().FirstOrDefault(c => c.idLista == idLista);
        }
        
        public void Dispose()
        {

        }
    }
}
