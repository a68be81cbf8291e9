using System;
using SQLite;

namespace bAccessPhone.BaseDatos
{
	/// <summary>
	/// Time band row; idFranja is the key and is set by the caller, not generated.
	/// </summary>
	public class CFranjas
	{
		[PrimaryKey]
		public int idFranja { get; set; }
		public int codigoFranja { get; set; }
		public DateTime hora { get; set; }
		public CFranjas()
		{ }

		public CFranjas(int pIdFranja, int pcodigoFranja, DateTime pHora)
		{			
			idFranja = pIdFranja;
			codigoFranja = pcodigoFranja;
			hora = pHora;
		}

	}
}
