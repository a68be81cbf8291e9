/*
 * SQLite door row keyed by a caller-given idPuerta.
 */
using SQLite;

namespace bAccessPhone.BaseDatos
{
  public class CPuertas
    {
           
		[PrimaryKey]
		public long idPuerta { get; set; }
		
		public string Descripcion { get; set; }

		/// <summary>
		/// Makes the object print as its description, which is null when Descripcion was never set.
		/// </summary>
		public override string ToString()
		{
			return Descripcion;
		}

		public CPuertas() { }

  public CPuertas(long mlngIdPuerta, string strDescripcion)
        {
            idPuerta = mlngIdPuerta;
            Descripcion = strDescripcion;
        }
    }
}
