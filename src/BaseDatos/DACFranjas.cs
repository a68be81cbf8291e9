using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    /// <summary>
    /// Time slots for the jornada, each holding an hour of day in hora. Only the hour and minute
    /// are used when matching against the current time.
    /// </summary>
    public class DACFranjas : IDisposable
    {
        
        public DACFranjas()
        {
            
        }
        /// <summary>
        /// Método para insertar un registro de franja en la jornada.
        /// </summary>
        /// <param name="oFranja">Objeto con los datos de una franja</param>
        public void InsertFranja(CFranjas oFranja)
        {
            App.connection.Insert(oFranja);
        }
        /// <summary>
        /// Método para actualizar un registro de franja 
        /// </summary>
        /// <param name="oFranja">Objeto con los datos de la franja</param>
        public void UpdateFranja(CFranjas oFranja)
        {
             App.connection.Update(oFranja);
        }
        /// <summary>
        /// Método para eliminar una franja
        /// </summary>
        /// <param name="oFranja">Objeto de la franja a eliminar</param>
        public void DeleteFranja(CFranjas oFranja)
        {
            App.connection.Delete(oFranja);
        }
        /// <summary>
        /// Método para eliminar todas las franjas
        /// </summary>
        public void DeleteFranjas()
        {
             App.connection.DeleteAll<CFranjas>();
        }
        /// <summary>
        /// Método para obtener la franja correspondiente a la hora actual
        /// </summary>
        /// <returns>Franja correspondiente</returns>
        public CFranjas GetFranjaActual()
        {
            CFranjas oFranja;
            try
            {
                // The slots are ordered by hora, so the last match is the last started; for example,
                // with slots at 08:00, 12:00 and 18:00, at 13:10 it returns 12:00.
                oFranja =  App.connection.Table<CFranjas>().OrderBy(c => c.hora).LastOrDefault(c => c.hora.Hour < DateTime.Now.Hour || (c.hora.Hour == DateTime.Now.Hour && c.hora.Minute <= DateTime.Now.Minute));
                if(oFranja == null)
                {
                    oFranja = App.connection.Table<CFranjas>().OrderBy(c => c.hora).Last();
                    // If no slot matched, the current time is earlier than every slot, so the
                    // earliest slot is returned. This comparison only checks the hour.
                    if(DateTime.Now.Hour < oFranja.hora.Hour)
                    {
                        return App.connection.Table<CFranjas>().OrderBy(c => c.hora).First();
                    }
                }
              
            }catch
            {
                return null;
            }
            return oFranja;
        }
        /// <summary>
        /// Método para obtener los registros de la franja
        /// </summary>
        /// <returns>Lista con los registros obtenidos de la franja</returns>
        public List<CFranjas> GetFranjas()
        {
            return App.connection.Table<CFranjas>().OrderBy(c => c.hora).ToList();
          
        }

        public void Dispose()
        {

        }
    }
}
