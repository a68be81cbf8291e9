using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    /// <summary>
    /// Incident records per jornada. Enviado marks rows already delivered, and rows are removed by
    /// jornada or once sent.
    /// </summary>
    public class DACIncidencias : IDisposable
    {
       

        public DACIncidencias()
        {

        }

        /// <summary>
        /// Método que elimina todos los registros de incidencias en la BBDD.
        /// </summary>
        public void DeleteIncidencias()
        {
            App.connection.DeleteAll<CIncidencias>();
        }
        public void DeleteIncidenciasAntiguas( int idJornada)
        {
            // Sent incidents from other jornadas are removed. Unsent ones are kept whatever their
            // jornada, so they can still be delivered.
            App.connection.Execute("Delete from CIncidencias where Enviado = " + 1.ToString() + " and idJornada <> " + idJornada.ToString());
        }
        /// <summary>
        /// Método que elimina los registros de la tabla de incidencias de una jornada en la BBDD.
        /// </summary>
        public void DeleteIncidencias(int idJornada)
        {
            App.connection.Execute("Delete from CIncidencias where idJornada = " + idJornada.ToString());
        }
        /// <summary>
        /// Método que obtiene un registro de la tabla de incidencias en la BBDD.
        /// </summary>
        /// <param name="Codigo">Código del registro a obtener.</param>
        /// <param name="idJornada">Identificador de la jornada del registro a obtener.</param>
        /// <returns>Objeto CIncidencia con los registros del registro a obtener.</returns>
        public CIncidencias GetIncidencias(string Codigo, int idJornada)
        {
          return App.connection.Table<CIncidencias>().FirstOrDefault(c => c.Codigo == Codigo  && c.idJornada == idJornada);
          
        }
        /// <summary>
        /// Método que obtiene el total de incidencias en la BBDD para una jornada en concreto.
        /// </summary>
        /// <param name="idJornada">Identificador de la jornada a obtener los registros de incidencias.</param>
        /// <returns>Total de incidencias contenidas en la BBDD para la jornada.</returns>
        public int GetTotalIncidencias(int idJornada)
        {
            return App.connection.ExecuteScalar<int>("Select count(*) from CIncidencias where idJornada = " + idJornada.ToString());
            
        }
        public int GetTotalIncidencias()
        {
            return App.connection.ExecuteScalar<int>("Select count(*) from CIncidencias ");

        }
        /// <summary>
        /// Método que obtiene el total de incidencias sin enviar al servidor
        /// </summary>
        /// <param name="idJornada">Identificador de la jornada en la que se desea contar el número de incidencias.</param>
        /// <returns>Total de incidencias sin enviar.</returns>
        public int GetTotalIncidenciasSinEnviar(int idJornada)
        {
            
            return App.connection.ExecuteScalar<int>("Select count(*) from CIncidencias where Enviado = 0 and idJornada=" + idJornada.ToString());
        }
        /// <summary>
        /// Método que obtiene los registros de incidencias aun no enviadas
        /// </summary>
        /// <returns>Lista de incidencias a enviar</returns>
        public List<CIncidencias> GetIncidenciasSinEnviar()
        {
            // At most 20 unsent rows are returned per call, with no ordering. Callers send in
            // batches and must mark rows sent for the next batch to differ.
            return App.connection.Query<CIncidencias>("Select * from CIncidencias where Enviado = 0 LIMIT 20 ").ToList();
        }
        /// <summary>
        /// Método que actualiza un registro de incidencias en la BBDD.
        /// </summary>
        /// <param name="oIncidencia">Objeto de la incidencia a actualizar en la BBDD.</param>
        public void Update(CIncidencias oIncidencia)
        {
            App.connection.Update(oIncidencia);
        }
        /// <summary>
        /// Método para insertar una incidencia en la BBDD
        /// </summary>
        /// <param name="oIncidencia">Objeto con todos los datos de la incidencia a insertar.</param>
        public void Insert(CIncidencias oIncidencia)
        {
           
            App.connection.Insert(oIncidencia);
        }

        public void Dispose()
        {

        }
    }
}
