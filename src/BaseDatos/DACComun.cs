/*
 * Passes transaction control and raw SQL straight to the shared App.connection. BeginTransaction
 * must be followed by Commit or Rollback, and ExecuteSQL runs the text as given.
 */
using System;
using SQLite;

namespace bAccessPhone.BaseDatos
{
    public class DACComun : IDisposable
    {
        
        public DACComun()
        {
            
        }
        public void BeginTransaction()
        {
            App.connection.BeginTransaction();
        }
        public void Rollback()
        {
            App.connection.Rollback();
        }
        public void Commit()
        {
            App.connection.Commit();
        }
        public void ExecuteSQL(string stSQL)
        {
            App.connection.Execute(stSQL);
        }
        public void Dispose()
        {
            
        }
    }

}
