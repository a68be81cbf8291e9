/*
 * Manages the configuration table and checks the local SQLite schema. The constructor creates
 * CConfiguracion when App.TableExists reports it missing, so an instance can read and write
 * configuration rows through App.connection right away. VerificacionBBDD is a separate schema
 * pass: it creates, from fixed CREATE TABLE text, the tables that the other data classes here read
 * and write, and it rebuilds CTipoDocumentoJornada each time it runs. Insert, update and the
 * schema pass log their errors with App.Log rather than throwing, while the delete and read
 * methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACConfiguracion: IDisposable
    {
       
        /// <summary>
        /// The table check runs on every construction, so creating an instance can touch the
        /// database. CreateTable builds the table from the CConfiguracion mapping rather than from
        /// fixed SQL.
        /// </summary>
        public DACConfiguracion()
        {
            
            if (!App.TableExists<CConfiguracion>())
            {
                App.connection.CreateTable<CConfiguracion>();

            }
        }
        /// <summary>
        /// Método que inserta la configuración en la BBDD.
        /// </summary>
        /// <param name="oConfiguracion">Objeto con los datos de configuración a insertar.</param>
        public void InsertConfiguracion(CConfiguracion oConfiguracion)
        {

            try
            {
                App.connection.Insert(oConfiguracion);
            }
            catch (Exception ex)
            {
                // A failed insert, for example a duplicate key, is logged; the caller is not told.
                App.Log("DACConfiguracion InsertConfiguracion ERR:" + ex.Message);
            }
        }
        /// <summary>
        /// Método para actualizar los datos de configuración en la BBDD.
        /// </summary>
        /// <param name="oConfiguracion">Objeto con los datos a actualizar en la BBDD.</param>
        public void UpdateConfiguracion(CConfiguracion oConfiguracion)
        {
            try
            {
                  // sqlite-net's Update matches the row by the mapped primary key. If no row
                  // matches, nothing changes and no error is raised.
                  App.connection.Update(oConfiguracion);

                
            }
            catch (Exception ex)
            {
                App.Log("DACConfiguracion UpdateConfiguracion ERR:" + ex.Message);
            }
        }
        /// <summary>
        /// Método que elimina un registro de configuración en la BBDD.
        /// </summary>
        /// <param name="oConfiguracion">Objeto con un registro a eliminar.</param>
        public void DeleteConfiguracion(CConfiguracion oConfiguracion)
        {
            // Deletes by the object's primary key and, unlike the insert and update paths, lets
            // exceptions reach the caller.
            App.connection.Delete(oConfiguracion);
        }

        /// <summary>
        /// Método que elimina un registro de configuración en la BBDD.
        /// </summary>
        /// <param name="idConfiguracion">Identificador del registro a eliminar</param>
        public void DeleteConfiguracion(int idConfiguracion)
        {
            // Removes the row by id with plain SQL, so no object needs loading first; an id with
            // no row deletes nothing.
            App.connection.Execute("Delete from CConfiguracion where idConfiguracion = " + idConfiguracion.ToString());
        }
        /// <summary>
        /// Método que obtiene un registro de la configuración de la aplicación.
        /// </summary>
        /// <param name="IDConfiguracion">Identificador de la configuración a obtener.</param>
        /// <returns>Objeto con los campos de la configuración.</returns>
        public CConfiguracion GetConfiguracion(int IDConfiguracion)
        {
            // sqlite-net turns the predicate into a WHERE query, so only the matching row is read.
            CConfiguracion oConfiguracion = App.connection.Table<CConfiguracion>().FirstOrDefault(c => c.idConfiguracion == IDConfiguracion);
            // A missing id yields a new CConfiguracion, never null, so callers must check its
            // fields rather than test for null to detect absence.
            if (oConfiguracion != null)
                return oConfiguracion;
            else
                return new CConfiguracion();
        }
        /// <summary>
        /// Método que obtiene todos los registros de configuración.
        /// </summary>
        /// <returns>Lista con los registros de configuración</returns>
        public List<CConfiguracion> GetConfiguraciones()
        {
            // Rows come back sorted by idConfiguracion; an empty table gives an empty list.
            return App.connection.Table<CConfiguracion>().OrderBy(c => c.idConfiguracion).ToList();
        }

        public void Dispose()
        {

        }
        #region verificacion

        /// <summary>
        /// Each table is created only when missing, in the order written. The first exception stops
        /// the pass, is logged and returns false, leaving in place any tables created before it. An
        /// existing table is never altered, except CTipoDocumentoJornada, which is rebuilt on each
        /// call.
        /// </summary>
        public bool VerificacionBBDD()
        {
            try
            {

                if (!App.TableExists<CAccesos>())
                {

                    // id is declared INTEGER with a single-column primary key, so SQLite assigns
                    // it when an insert leaves it null; numAccesos defaults to 1.
                    App.connection.Execute("CREATE TABLE \"CAccesos\" (\"id\" INTEGER ,\"Codigo\" VARCHAR(50) NOT NULL , \"Fecha\" DATETIME NOT NULL , \"idLector\" INTEGER NOT NULL , \"Enviado\" BOOL, \"Online\" BOOL, \"idTipoDocumento\" INTEGER, \"idTipoAcceso\" INTEGER NOT NULL  , \"idJornada\" INTEGER NOT NULL , \"idPuerta\" INTEGER, \"bReplica\" BOOL, \"idZona\" INTEGER, \"idUsuario\" INTEGER, \"idPrivilegio\" INTEGER, \"numAccesos\" INTEGER DEFAULT 1, \"idSesion\" INTEGER , PRIMARY KEY (\"id\"))");

                }

                if (!App.TableExists<CAccesos_HIS>())
                {

                    // CAccesos_HIS has the same columns and key as CAccesos, so rows match column
                    // for column between the two.
                    App.connection.Execute("CREATE TABLE \"CAccesos_HIS\" (\"id\" INTEGER ,\"Codigo\" VARCHAR(50) NOT NULL , \"Fecha\" DATETIME NOT NULL , \"idLector\" INTEGER NOT NULL , \"Enviado\" BOOL, \"Online\" BOOL, \"idTipoDocumento\" INTEGER, \"idTipoAcceso\" INTEGER NOT NULL  , \"idJornada\" INTEGER NOT NULL , \"idPuerta\" INTEGER, \"bReplica\" BOOL, \"idZona\" INTEGER, \"idUsuario\" INTEGER, \"idPrivilegio\" INTEGER, \"numAccesos\" INTEGER DEFAULT 1, \"idSesion\" INTEGER , PRIMARY KEY (\"id\"))");

                }
  
                if (!App.TableExists<CAccesosJornada>())
                {

                    // The three-column key allows one row per jornada, code and privilege; a
                    // repeated combination breaks the constraint.
                    App.connection.Execute("CREATE TABLE \"CAccesosJornada\" (\"idJornada\" INTEGER NOT NULL , \"Codigo\" VARCHAR(50) NOT NULL , \"idPrivilegio\" INTEGER NOT NULL , PRIMARY KEY (\"idJornada\", \"Codigo\", \"idPrivilegio\"))");
                }

                if (!App.TableExists<CAccesosJornada_HIS>())
                {

                    // Unlike CAccesosJornada, this history table has no primary key, so repeated
                    // rows are accepted.
                    App.connection.Execute("CREATE TABLE \"CAccesosJornada_HIS\" (\"idJornada\" INTEGER NOT NULL , \"Codigo\" VARCHAR(50) NOT NULL , \"idPrivilegio\" INTEGER NOT NULL)");
                }

                if (!App.TableExists<CIncidencias>())
                {

                    // Only id is constrained here; every other column may be stored empty.
                    App.connection.Execute("CREATE TABLE \"CIncidencias\"(\"id\" INTEGER,\"Codigo\" VARCHAR(50), \"idTipoDocumento\" INTEGER, \"Fecha\" DATETIME, \"idLector\" INTEGER, \"idTipo\" INTEGER, \"Enviado\" BOOL, \"Online\" BOOL, \"idJornada\" INTEGER, \"idPuerta\" INTEGER,\"idUsuario\" INTEGER,\"idSesion\" INTEGER, PRIMARY KEY (\"id\"))");
                }

                if (!App.TableExists<CListaBlanca>())
                {

                    // The key (idJornada, Codigo, idTipo) is what makes a repeated insert in
                    // DACListaBlanca fail with a constraint error, the one case that ends its
                    // retry loop.
                    App.connection.Execute("CREATE TABLE \"CListaBlanca\" (\"idJornada\" INTEGER NOT NULL ,\"Codigo\" VARCHAR(50) NOT NULL ,\"idTipo\" INTEGER NOT NULL  DEFAULT (null) , \"idLista\" INTEGER NOT NULL , \"idTipoDocumento\" INTEGER NOT NULL ,  \"Mensaje\" VARCHAR(25), PRIMARY KEY (\"idJornada\", \"Codigo\", \"idTipo\"))");
                }

                if (!App.TableExists<CListaBlancaNoActiva>())
                {

                    // Same key as CListaBlanca, without the Mensaje column.
                    App.connection.Execute("CREATE TABLE \"CListaBlancaNoActiva\" (\"idJornada\" INTEGER NOT NULL , \"Codigo\" VARCHAR(50) NOT NULL , \"idTipo\" INTEGER NOT NULL DEFAULT(null), \"idLista\" INTEGER NOT NULL, \"idTipoDocumento\" INTEGER NOT NULL, PRIMARY KEY (\"idJornada\", \"Codigo\", \"idTipo\"))");
                }

                if (!App.TableExists<CListaNegra>())
                {

                    // CListaNegra is keyed the same way, so a duplicate insert also ends
                    // DACListaNegra's retries with a constraint error.
                    App.connection.Execute("CREATE TABLE \"CListaNegra\" (\"idJornada\" INTEGER NOT NULL , \"Codigo\" VARCHAR(50) NOT NULL , \"idTipo\" INTEGER NOT NULL , \"idLista\" INTEGER NOT NULL, PRIMARY KEY (\"idJornada\", \"Codigo\", \"idTipo\"))");
                }

                if (!App.TableExists<CNombreListaBlanca>())
                {

                    // idLista is the key for list names; DACNombreListaBlanca looks rows up and
                    // updates numTotal by it.
                    App.connection.Execute("CREATE TABLE \"CNombreListaBlanca\" (\"idLista\" INTEGER PRIMARY KEY  NOT NULL  UNIQUE ,\"descripcion\" VARCHAR(100) NOT NULL , \"numTotal\" INTEGER, \"idTipo\" INTEGER, \"Mensaje\" VARCHAR(25))");
                }

                if (!App.TableExists<CNombreListaNegra>())
                {

                    App.connection.Execute("CREATE TABLE \"CNombreListaNegra\" (\"idLista\" INTEGER PRIMARY KEY  NOT NULL  UNIQUE , \"descripcion\" VARCHAR(100) NOT NULL , \"numTotal\" INTEGER, \"idTipo\" INTEGER, \"Mensaje\" VARCHAR(25))");
                }

                if (!App.TableExists<CTipoDocumentoJornada>())
                {

                    // Created fresh only when missing; the else branch below rebuilds an existing
                    // table instead.
                    App.connection.Execute("CREATE TABLE \"CTipoDocumentoJornada\" (\"idTipoDocumento\" INTEGER NOT NULL , \"idJornada\" INTEGER NOT NULL , \"codigoEvento\" VARCHAR(5), \"codigoSesion\" VARCHAR(5), \"codigoDia\" VARCHAR(5), \"codigoPase\" VARCHAR(5), \"codigoZona\" VARCHAR(5), \"bLista\" BOOL, \"bReplica\" BOOL, \"bListaServer\" BOOL, \"bControlRepetidos\" BOOL, \"ConexionOperador\" INTEGER, \"Descripcion\" VARCHAR(100), \"bVerificar\" BOOL, \"idTipoProducto\" INTEGER, \"Etiqueta\" VARCHAR(30),  \"bVerificarFecha\" BOOL,  \"CodigoOperador\" VARCHAR(3), \"numAccesos\" INTEGER DEFAULT 1, PRIMARY KEY (\"idTipoDocumento\", \"idJornada\", \"codigoSesion\"))");

                }
                else
                {
                    // The copy, drop and rename run as one transaction, so a failure partway
                    // leaves the table as it was.
                    App.connection.RunInTransaction(() =>
                    {
                        // CREATE TABLE fails if CTipoDocumentoJornada_ already exists, and that
                        // exception ends the pass with false.
                        App.connection.Execute("CREATE TABLE \"CTipoDocumentoJornada_\" (\"idTipoDocumento\" INTEGER NOT NULL , \"idJornada\" INTEGER NOT NULL , \"codigoEvento\" VARCHAR(5), \"codigoSesion\" VARCHAR(5), \"codigoDia\" VARCHAR(5), \"codigoPase\" VARCHAR(5), \"codigoZona\" VARCHAR(5), \"bLista\" BOOL, \"bReplica\" BOOL, \"bListaServer\" BOOL, \"bControlRepetidos\" BOOL, \"ConexionOperador\" INTEGER, \"Descripcion\" VARCHAR(100), \"bVerificar\" BOOL, \"idTipoProducto\" INTEGER, \"Etiqueta\" VARCHAR(30),  \"bVerificarFecha\" BOOL,  \"CodigoOperador\" VARCHAR(3), \"numAccesos\" INTEGER DEFAULT 1, PRIMARY KEY (\"idTipoDocumento\", \"idJornada\", \"codigoSesion\"))");
                        // Every column is listed by name, so the existing table must already have
                        // all of them, numAccesos included. Rows that repeat the key
                        // (idTipoDocumento, idJornada, codigoSesion) would fail the insert.
                        App.connection.Execute("INSERT INTO \"CTipoDocumentoJornada_\" (\"idTipoDocumento\", \"idJornada\", \"codigoEvento\", \"codigoSesion\", \"codigoDia\", \"codigoPase\", \"codigoZona\", \"bLista\", \"bReplica\", \"bListaServer\", \"bControlRepetidos\", \"ConexionOperador\", \"Descripcion\", \"bVerificar\", \"idTipoProducto\", \"Etiqueta\", \"bVerificarFecha\", \"CodigoOperador\",\"numAccesos\") select \"idTipoDocumento\", \"idJornada\", \"codigoEvento\", \"codigoSesion\", \"codigoDia\", \"codigoPase\", \"codigoZona\", \"bLista\", \"bReplica\", \"bListaServer\", \"bControlRepetidos\", \"ConexionOperador\", \"Descripcion\", \"bVerificar\", \"idTipoProducto\", \"Etiqueta\", \"bVerificarFecha\", \"CodigoOperador\",\"numAccesos\" from \"CTipoDocumentoJornada\"");
                        // The original is dropped only after its rows are copied, and the copy
                        // then takes its name, so later code still reads CTipoDocumentoJornada.
                        App.connection.Execute("DROP TABLE \"CTipoDocumentoJornada\"");
                        App.connection.Execute("ALTER TABLE \"CTipoDocumentoJornada_\" RENAME TO \"CTipoDocumentoJornada\";");
                    });
                }

                if(!App.TableExists<CTipoDocumentoJornada3>())
                {
                    // SQLite accepts bConsultaValidezServer with no declared type, so the column
                    // stores whatever value is written to it.
                    App.connection.Execute("CREATE TABLE \"CTipoDocumentoJornada3\" (\"idTipoDocumento\" INTEGER NOT NULL , \"idJornada\" INTEGER NOT NULL , \"Descripcion\"  VARCHAR(100), \"idTipoProducto\" INTEGER, \"Etiqueta\" VARCHAR(30),\"codigoActividad\"  VARCHAR(5), \"codigoTarifa\"  VARCHAR(5), \"bCombinada\" BOOL,  \"longitudCodigo\" INTEGER, \"numCaja\" VARCHAR(2), \"bControlRepetidos\" BOOL, \"bLista\" BOOL, \"bConsultaValidezServer\" , PRIMARY KEY (\"idTipoDocumento\", \"idJornada\"))");
                }

                if (!App.TableExists<CZonas>())
                {

                    App.connection.Execute("CREATE TABLE \"CZonas\" (\"idZona\" INTEGER PRIMARY KEY  NOT NULL , \"Descripcion\" VARCHAR(100), \"Asignada\" BOOL)");
                }

                if (!App.TableExists<CZonasTipoDocumento>())
                {

                    App.connection.Execute("CREATE TABLE \"CZonasTipoDocumento\" (\"idTipoDocumento\" INTEGER NOT NULL , \"idZona\" INTEGER NOT NULL , PRIMARY KEY (\"idTipoDocumento\", \"idZona\"))");
                }

                if (!App.TableExists<CPuertas>())
                {

                    App.connection.Execute("CREATE TABLE \"CPuertas\" (\"idPuerta\" INTEGER NOT NULL , \"Descripcion\" VARCHAR(50) NULL, PRIMARY KEY (\"idPuerta\" )) " );
                }

                if (!App.TableExists<CCodigoSoloLN>())
                {

                    // The key (idInstalacion, idJornada, Codigo) is the one
                    // DACCodigoSoloLN.ActualizaAEnviado matches on when it flags a row as sent.
                    App.connection.Execute("CREATE TABLE \"CCodigoSoloLN\" (\"idInstalacion\" INTEGER NOT NULL, \"idJornada\" INTEGER NOT NULL , \"Codigo\" VARCHAR(50) NOT NULL , \"Fecha\" DATETIME NOT NULL , \"idLector\" INTEGER NOT NULL , \"Enviado\" BOOL,  PRIMARY KEY(\"idInstalacion\",\"idJornada\", \"Codigo\"))");
                }
                if (!App.TableExists<CTipoDocumentoJornadaPrivilegio>())
                {

                    // This table has no primary key, so the same jornada, document type and
                    // privilege may appear more than once.
                    App.connection.Execute("CREATE TABLE \"CTipoDocumentoJornadaPrivilegio\" (\"idJornada\" INTEGER NOT NULL , \"idTipoDocumento\" INTEGER NOT NULL , \"idPrivilegio\" INTEGER NOT NULL, \"bControlRepetidos\" BOOL NOT NULL )");

                }
                if (!App.TableExists<CPrivilegiosPuertas>())
                {

                    App.connection.Execute("CREATE TABLE \"CPrivilegiosPuertas\" (\"idPuerta\" INTEGER NOT NULL , \"idPrivilegio\" INTEGER NOT NULL,  PRIMARY KEY( \"idPuerta\", \"idPrivilegio\"))");

                }
                if (!App.TableExists<CFranjas>())
                {

                    // DACFranjas orders slots by hora and compares only its hour and minute.
                    App.connection.Execute("CREATE TABLE \"CFranjas\" (\"idFranja\" INTEGER NOT NULL , \"codigoFranja\" INTEGER NOT NULL , \"hora\" DATETIME NOT NULL, PRIMARY KEY (\"idFranja\"))");
                }

                // Reached only when every check and creation above succeeded.
                return true;
            }
            catch (Exception ex)
            {
                App.Log("DACConfiguracion VerificacionBBDD ERR:" + ex.Message);
                // false tells the caller the schema may be incomplete; the cause is in the log.
                return false;
            }
           
        }
        #endregion

    }
}
