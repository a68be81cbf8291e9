using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    /// <summary>
    /// Allowed-code list. Writes are serialised on App.collisionLock, and the insert and delete
    /// paths retry until they succeed or break a constraint.
    /// </summary>
    public class DACListaBlanca : IDisposable
    {
        
        public DACListaBlanca()
        {
            
        }
        /// <summary>
        /// Método para insertar un registro de lista blanca en la BBDD.
        /// </summary>
        /// <param name="oListaBlanca">Objeto con los datos a insertar en la BBDD.</param>
        public void InsertListaBlanca(CListaBlanca oListaBlanca)
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            object[] parametros = new object[0];
            try
            {
                stSQL=  "Insert into CListaBlanca (Codigo, idLista,idJornada,idTipo, idTipoDocumento,mensaje) values(?,?,?,?,?,?);";
                parametros = new object[] { oListaBlanca.Codigo, oListaBlanca.idLista, oListaBlanca.idJornada, oListaBlanca.idTipo, oListaBlanca.idTipoDocumento, oListaBlanca.mensaje };
                
                    lock (App.collisionLock)
                    {
                        App.connection.Execute(stSQL, parametros);
                    }
            }
                catch (Exception ex)
            {
                App.Log("DACListaBlanca InsertListaBlanca idLista:" + oListaBlanca.idLista.ToString() + " Codigo:" + oListaBlanca.Codigo + " ERR:" + ex.Message);
                bReintenta = true;
            }
            while(bReintenta)
            {
                bReintenta=  ReintentaSentenciaSQL(stSQL, parametros);
            }

        }
        /// <summary>
        /// Runs the statement once more, after a 200 ms pause and under the lock. It returns true
        /// while it still fails for any reason but a constraint, so callers loop on the result.
        /// </summary>
        private bool ReintentaSentenciaSQL(string stSQL, params object[] parametros)
        {
            bool bReintenta=true;
            try
            {
                App.Log("Se realiza reintento en listas blancas SQL:" + stSQL);
                System.Threading.Thread.Sleep(200);
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL, parametros);
                }
                bReintenta = false;
            }
            catch(Exception ex)
            {
                App.Log("Error en reintento SQL: " + stSQL + " ERR:" + ex.Message);
                bReintenta = !(ex is SQLiteException oEx && oEx.Result == SQLite3.Result.Constraint);
            }
            return bReintenta;
        }

        /// <summary>
        /// Rows are inserted one by one with no transaction. A failing row is retried before the
        /// next one is inserted.
        /// </summary>
        public void InsertListaBlanca(List<CListaBlanca> lsListaBlanca)
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            object[] parametros = new object[0];
            foreach (CListaBlanca oListaBlanca in lsListaBlanca)
            {
                try
                {
                    stSQL = "Insert into CListaBlanca  (Codigo, idLista,idJornada,idTipo, idTipoDocumento,mensaje) values(?,?,?,?,?,?);";
                    parametros = new object[] { oListaBlanca.Codigo, oListaBlanca.idLista, oListaBlanca.idJornada, oListaBlanca.idTipo, oListaBlanca.idTipoDocumento, oListaBlanca.mensaje };

                    lock (App.collisionLock)
                    {
                        App.connection.Execute(stSQL, parametros);
                    }
                }
                catch (Exception ex)
                {
                    App.Log("DACListaBlanca InsertListaBlanca (lsListaBlanaca)  ERR:" + ex.Message);
                    bReintenta = true;
                }
                while (bReintenta)
                {
                    bReintenta = ReintentaSentenciaSQL(stSQL, parametros);
                }
            }

        }
        /// <summary>
        /// This overload writes to CListaBlancaNoActiva through the typed object. A failure is only
        /// logged and not retried.
        /// </summary>
        public void InsertListaBlanca(CListaBlancaNoActiva oListaBlanca)
        {
            try
            {
                lock (App.collisionLock)
                {
                    App.connection.Insert(oListaBlanca);
                }
            }
            catch (Exception ex)
            {
                App.Log("DACListaBlanca InsertListaBlanca (oListaBlanca) ERR:" + ex.Message);
            }

        }

        /// <summary>
        /// Método para actualizar un registro de la lista blanca
        /// </summary>
        /// <param name="oListaBlanca">Objeto con los datos a actualizar en la BBDD.</param>
        public void UpdateListaBlanca(CListaBlanca oListaBlanca)
        {
            App.connection.Update(oListaBlanca);
        }
        public void DeleteListaBlanca(CListaBlanca oListaBlanca)
        {
            App.connection.Delete(oListaBlanca);
        }
        /// <summary>
        /// Método que elimina un registro de la lista blanca en la BBDD.
        /// </summary>
        /// <param name="idLista">Identificador de a lista</param>
        /// <param name="idJornada">Identificador de la jornada</param>
        public void DeleteListaBlanca(int idLista, int idJornada)
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            try
            {
                stSQL = "delete from CListaBlanca where idLista= " + idLista.ToString() + " and idJornada=" + idJornada.ToString();
                
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL);
                }
            }
            catch (Exception ex)
            {
                App.Log("DACListaBlanca DeleteListaBlanca idLista:" + idLista.ToString() + " idJornada:" + idJornada.ToString() + " ERR:" + ex.Message);
                bReintenta = true;
            }
            while(bReintenta)
            {
                bReintenta = ReintentaSentenciaSQL(stSQL);
            }

        }
        /// <summary>
        /// Método que elimina un registro de la lista blanca
        /// </summary>
        /// <param name="idLista">Identificador de la lista</param>
        public void DeleteListaBlanca(int idLista)
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            try
            {
                stSQL = "delete from CListaBlanca where idLista= " + idLista.ToString();
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL);
                }
            }
            catch (Exception ex)
            {
                App.Log("DACListaBlanca DeleteListaBlanca idLista:" + idLista.ToString() + " ERR:" + ex.Message);
                bReintenta = true;
            }
            while (bReintenta)
            {
                bReintenta = ReintentaSentenciaSQL(stSQL);
            }

        }
        /// <summary>
        /// Método que elimina todos los registros de la lista blanca
        /// </summary>
        public void DeleteListaBlanca()
        {
            bool bReintenta = false;
            string stSQL = string.Empty;
            try
            {
                stSQL = "delete from CListaBlanca ";
                lock (App.collisionLock)
                {
                    App.connection.Execute(stSQL);
                }
            }
            catch (Exception ex)
            {
                App.Log("DACListaBlanca DeleteListaBlanca ERR:" + ex.Message);
                bReintenta = true;
            }
            while (bReintenta)
            {
                bReintenta = ReintentaSentenciaSQL(stSQL);
            }

        }
        /// <summary>
        /// Método que obtiene el total de registros en la lista blanca para una lista en concreto
        /// </summary>
        /// <param name="idLista">Identificador de la lista a obtener los registros totales</param>
        /// <returns>Numéro de registros totales de la lista</returns>
        public long GetCountListaBlanca(int idLista)
        {
            string stSQL = "select count(*) from CListaBlanca where idLista= " + idLista.ToString() ;
            return  App.connection.ExecuteScalar<long>(stSQL);
        }
        /// <summary>
        /// Método que obtiene registros de la lista blanca en la BBDD
        /// </summary>
        /// <returns>Lista con los registros de la lista blanca</returns>
        public List<CListaBlanca> GetListaBlanca()
        {
           return App.connection.Table<CListaBlanca>().ToList();
        }
        /// <summary>
        /// Método que obtiene un registro de la lista blanca en la BBDD a partir de su código y jornada
        /// </summary>
        /// <param name="Codigo">Código del registro a obtener</param>
        /// <param name="idJornada">Identificador de la jornada del registro a obtener</param>
        public CListaBlanca VerificaCodigoListaBlanca(string Codigo, int idJornada)
        {
            string stSQL = " select * from CListaBlanca ";
            stSQL = stSQL + " where codigo=?";
            // idJornada 0 marks codes valid in any jornada, so they match alongside the requested
            // one.
            stSQL = stSQL + " and idJornada in (0," + idJornada.ToString() + ")";
            return   App.connection.Query<CListaBlanca>(stSQL, Codigo).FirstOrDefault();
        }

        public void Dispose()
        {

        }
    }
}
