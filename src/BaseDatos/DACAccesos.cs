/*
 * Data access for access rows, all through the shared App.connection SQLite connection. Deletes
 * remove sent rows of other days, every row of one day, or everything across CAccesos,
 * CAccesosJornada and their _HIS tables. Totals either sum numAccesos over loaded rows or use
 * count(*). A code raised by UpdateNumAccesos therefore counts several times in the first and once
 * in the second. In the hand-written SQL, ids are concatenated into the text. Dispose does
 * nothing.
 */
using System;
using System.Collections.Generic;
using bAccessPhone.BaseDatos;
using System.Linq;
using bAccessPhone.Negocio;

namespace bAccessPhone.BaseDatos
{
    public class DACAccesos : IDisposable
    {
		public DACAccesos()
		{ 
		}


		/// <summary>
		/// Keeps unsent rows of every day and all rows of idJornada. For example, with idJornada 7,
		/// sent rows of days 3 and 5 go, while all rows of day 7 stay.
		/// </summary>
		public void DeleteAccesosAntiguos(int idJornada)
		{
			App.connection.Execute("Delete from CAccesos where Enviado = 1 and idJornada <> " + idJornada);
			App.connection.Execute("Delete from CIncidencias where Enviado = 1 and idJornada <> " + idJornada);
		}
        
        /// <summary>
        /// Empties four tables whatever their day or sent state, unsent rows included; CIncidencias
        /// is not touched.
        /// </summary>
        public void DeleteAccesos()
		{
			App.connection.DeleteAll<CAccesos>();
			App.connection.DeleteAll<CAccesosJornada>();

			App.connection.DeleteAll<CAccesosJornada_HIS>();
			App.connection.DeleteAll<CAccesos_HIS>();
		}

        /// <summary>
        /// Same four tables as DeleteAccesos(), limited to one day, sent or not.
        /// </summary>
        public void DeleteAccesos(int idJornada)
		{
			App.connection.Execute("Delete from CAccesos where " +
										 " idJornada = " + idJornada);


			App.connection.Execute("Delete from CAccesosJornada where " +
										 " idJornada = " + idJornada);

			App.connection.Execute("Delete from CAccesosJornada_HIS where " +
										 " idJornada = " + idJornada);

			App.connection.Execute("Delete from CAccesos_HIS where " +
										 " idJornada = " + idJornada);
		}

		/// <summary>
		/// Entrada maps to idTipoAcceso 1 and Salida to 2; any other value counts every type. Whole
		/// rows are loaded and their numAccesos summed, so rows holding 1, 3 and 1 give 5.
		/// </summary>
		public int GetTotalAccesos(int idJornada, NegAcceso.mnuTipoAcceso tipo)
		{
			string strSQL = string.Empty;
			int regs = 0;
			switch (tipo)
			{
				case NegAcceso.mnuTipoAcceso.Entrada:
					strSQL = "Select * from CAccesos where idTipoAcceso=1 and idJornada = " + idJornada;
					break;
				case NegAcceso.mnuTipoAcceso.Salida:
					strSQL = "Select * from CAccesos where idTipoAcceso=2 and idJornada = " + idJornada;
					break;
				default:
					strSQL = "Select * from CAccesos where idJornada = " + idJornada;
					break;

			}
			var accesos = App.connection.Query<CAccesos>(strSQL).ToList();
			foreach (CAccesos oAcceso in accesos)
			{
				regs += oAcceso.numAccesos;
			}

			return regs;


		}

		/// <summary>
		/// Same as the per-day overload but over every day in the table.
		/// </summary>
		public int GetTotalAccesos( NegAcceso.mnuTipoAcceso tipo)
		{
			string strSQL = string.Empty;
			int regs = 0;
			switch (tipo)
			{
				case NegAcceso.mnuTipoAcceso.Entrada:
					strSQL = "Select * from CAccesos where idTipoAcceso=1 ";
					break;
				case NegAcceso.mnuTipoAcceso.Salida:
					strSQL = "Select * from CAccesos where idTipoAcceso=2 ";
					break;
				default:
					strSQL = "Select * from CAccesos ";
					break;

			}
			var accesos = App.connection.Query<CAccesos>(strSQL).ToList();
			foreach (CAccesos oAcceso in accesos)
			{
				regs += oAcceso.numAccesos;
			}

			return regs;


		}
		/// <summary>
		/// Counts rows, not numAccesos: the rows holding 1, 3 and 1 give 3 here.
		/// </summary>
		public int GetTotalRegistrosAccesos(int idJornada, NegAcceso.mnuTipoAcceso tipo)
		{
			string strSQL = string.Empty;
			switch (tipo)
			{
				case NegAcceso.mnuTipoAcceso.Entrada:
					strSQL = "Select count(*) from CAccesos where idTipoAcceso=1 and idJornada = " + idJornada;
					break;
				case NegAcceso.mnuTipoAcceso.Salida:
					strSQL = "Select count(*) from CAccesos where idTipoAcceso=2 and idJornada = " + idJornada;
					break;
				default:
					strSQL = "Select count(*) from CAccesos where idJornada = " + idJornada;
					break;

			}
			return App.connection.ExecuteScalar<int>(strSQL);


		}


		public int GetTotalAccesosJornada(int idJornada)
		{
			string strSQL = "Select count(*) from CAccesosJornada where idJornada = " + idJornada;
			return App.connection.ExecuteScalar<int>(strSQL);
		}


		/// <summary>
		/// A day with no unsent rows makes SUM return NULL. reg then ends at 0, whether that null
		/// reads as 0 or throws into the empty catch, which also hides any other failure.
		/// </summary>
		public int GetTotalAccesosSinEnviar(int idJornada)
		{
			int reg = 0;
			try
			{
				reg = App.connection.ExecuteScalar<int>("Select sum(numAccesos) from CAccesos where Enviado = 0 and idJornada = " + idJornada);
			}
			catch { }
			return reg;
		}

		public List<CAccesos> GetAccesos()
		{
			string strSQL = "Select * from CAccesos";
			var cAccesos = App.connection.Query<CAccesos>(strSQL);
			return cAccesos.ToList<CAccesos>();
		}

		/// <summary>
		/// Returns null when nothing matches. The access type is not part of this filter, unlike
		/// UpdateNumAccesos.
		/// </summary>
		public CAccesos GetAcceso(string Codigo, int idJornada, int idPrivilegio)
		{
			return App.connection.Table<CAccesos>().FirstOrDefault(y => y.Codigo == Codigo && y.idJornada == idJornada && y.idPrivilegio == idPrivilegio);
				   
		}
				

		/// <summary>
		/// Runs the caller's SQL as given; result columns map to properties by name, and columns
		/// the query does not return keep their defaults.
		/// </summary>
		public List<CAccesosConControlRepetido> GetAccesosConControlRepetido(string strSQL)
		{
			var cAccesos = App.connection.Query<CAccesosConControlRepetido>(strSQL);
			return cAccesos.ToList<CAccesosConControlRepetido>();
		}

		
		
		public void UpdateNumAccesos(CAccesos oAcceso)
		{
			string strSql = string.Empty;

			try
			{

				// Every row matching code, type and day is incremented, not just one. Only the
				// code is passed as a bound parameter.
				strSql = "Update CAccesos set numAccesos= numAccesos+1 where codigo = ?" +
					" and idTipoAcceso=" + oAcceso.idTipoAcceso + " and idJornada=" + oAcceso.idJornada;
				App.connection.Execute(strSql, oAcceso.Codigo);
			}
			catch (Exception e)
			{
				// Failures are logged with the statement and not rethrown, so the caller cannot
				// tell the count did not change.
				App.Log("DACAccesos UpdateNumAccesos " + strSql + " ERR:" + e.Message);

			}
		}


		public void Insert(CAccesos oAcceso)
		{
			

			// The connection writes the generated key back into oAcceso.id.
			App.connection.Insert(oAcceso);

		}

		public void Update(CAccesos oAcceso)
		{
		

			// Matches by primary key id, so an object that was never inserted (id 0) changes no
			// row.
			App.connection.Update(oAcceso);

		}

		public void UpdateHIS(CAccesos_HIS oAcceso)
		{
			
			// CAccesos_HIS is keyed by the id copied from the source access, so that id must
			// already exist here for a row to change.
			App.connection.Update(oAcceso);

		}

		public void Dispose()
		{
		}
	}
}
