using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    /// <summary>
    /// Blocked-code list. It mirrors DACListaBlanca's retry scheme, retrying every 200 ms under
    /// App.collisionLock until the statement succeeds or breaks a constraint.
    /// </summary>
    public class DACListaNegra : IDisposable
    {
      
        public DACListaNegra()
        {
            
        }
        private bool ReintentaSentenciaSQL(string stSQL, params object[] parametros)
        {
            bool bReintenta = true;
            try
            {
                App.Log("Se realiza reintento en listas negras SQL:" + stSQL);
                System.Threading.Thread.Sleep(200);
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL, parametros);
                }
                bReintenta = false;
            }
            catch (Exception ex)
            {
                App.Log("Error en reintento SQL: " + stSQL + " ERR:" + ex.Message);
                bReintenta = !(ex is SQLiteException oEx && oEx.Result == SQLite3.Result.Constraint);
            }
            return bReintenta;
        }
        /// <summary>
        /// Método para insertar un registro de la lista negra
        /// </summary>
        /// <param name="oListaNegra">Objeto con los datos a insertar</param>
        public void InsertListaNegra(CListaNegra oListaNegra)
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            object[] parametros = new object[0];
            try
            { 
                stSQL ="Insert into CListaNegra  (Codigo, idLista,idJornada,idTipo) values(?,?,?,?)";
                parametros = new object[] { oListaNegra.Codigo, oListaNegra.idLista, oListaNegra.idJornada, oListaNegra.idTipo };
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL, parametros);
                }
            }
                catch (Exception ex)
            {
                App.Log("DACListaNegra InsertListaNegra " + stSQL + " ERR:" + ex.Message);
                bReintenta = true;
            }
            while (bReintenta)
            {
                bReintenta = ReintentaSentenciaSQL(stSQL, parametros);
            }

        }
        /// <summary>
        /// Método que actualiza un registro en la lista negra
        /// </summary>
        public void UpdateListaNegra(CListaNegra oListaNegra)
        {
            App.connection.Update(oListaNegra);
        }
        /// <summary>
        /// Método que elimina un registro en la lista negra
        /// </summary>
        public void DeleteListaNegra(int idLista, int idJornada)
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            try
            {
                stSQL = "delete from CListaNegra where idLista= " + idLista.ToString() + " and idJornada=" + idJornada.ToString();
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL);
                }
            }
            catch (Exception ex)
            {
                App.Log("DACListaNegra DeleteListaNegra " + stSQL + " ERR:" + ex.Message);
                bReintenta = true;
            }
            while (bReintenta)
            {
                bReintenta = ReintentaSentenciaSQL(stSQL);
            }

        }
        /// <summary>
        /// Método que elimina un registro en la lista negra
        /// </summary>
        public void DeleteListaNegra(CListaNegra oListaNegra)
        {
            App.connection.Delete(oListaNegra);
        }
        /// <summary>
        /// Método que elimina un registro en la lista negra
        /// </summary>
        public void DeleteListaNegra(int idLista)
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            try
            {
                stSQL = "delete from CListaNegra where idLista= " + idLista.ToString();
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL);
                }
            }
            catch (Exception ex)
            {
                App.Log("DACListaNegra DeleteListaNegra " + stSQL + " ERR:" + ex.Message);
                bReintenta = true;
            }
            while (bReintenta)
            {
                bReintenta = ReintentaSentenciaSQL(stSQL);
            }

        }
        /// <summary>
        /// Método que elimina todos los registros de la lista negra.
        /// </summary>
        public void DeleteListaNegra()
        {
            // Unlike the other deletes here, this is not retried on failure.
            lock (App.collisionLock)
            {
                App.connection.DeleteAll<CListaNegra>();
            }
        }
        /// <summary>
        /// Método que obtiene el número de registros de la lista negra
        /// </summary>
        /// <returns>Número de registros de la lista negra</returns>
        public int GetCountListaNegra()
        {
            return App.connection.Table<CListaNegra>().Count();
            
        }
        /// <summary>
        /// Método que obtiene los registros de la lista negra
        /// </summary>
        /// <returns>Registros de la lista negra</returns>
        public List<CListaNegra> GetListaNegra()
        {
            return App.connection.Table<CListaNegra>().ToList();
        }
        /// <summary>
        /// Método que obtiene el total de registros de la lista negra
        /// </summary>
        /// <param name="idLista">Identificar de la lista</param>
        /// <returns>Total de registros de la lista negra</returns>
        public long GetCountListaNegra(int idLista)
        {
            string stSQL = "select count(*) from CListaNegra where idLista= " + idLista.ToString();
            return App.connection.ExecuteScalar<long>(stSQL);
         
        }
        /// <summary>
        /// Método que obtiene un registro de la lista negra
        /// </summary>
        /// <param name="Codigo">Código del registro a buscar</param>
        /// <param name="idJornada">Identificador de la jornada del registro a buscar</param>
        /// <returns>Objeto con los registros de la lista negra</returns>
        public CListaNegra VerificaCodigoListaNegra(string Codigo, int idJornada)
        {
            // Returns null when the code is not blocked. Rows with idJornada 0 apply to every
            // jornada, so they match whatever jornada is passed.
            return App.connection.Table<CListaNegra>().FirstOrDefault(c => c.Codigo == Codigo && (c.idJornada == idJornada || c.idJornada == 0));         
        }

        public void Dispose()
        {

        }
    }
}
