/*
 * Manages CTipoDocumentoJornada rows through App.connection, with single, bulk and paged reads.
 * Rows whose idTipoDocumento is 0 or below are left out of the list, the count and the paged zone
 * view. The paged view builds CProductosProgramacion projections that join each document type with
 * its zones from CZonasTipoDocumento and CZonas. GetTotalTiposDocumentoJornada supplies the total
 * that goes with those pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACTipoDocumentoJornada : IDisposable
    {

        public DACTipoDocumentoJornada()
	    {
        }

        public void InsertTipoDocumentoJornada(CTipoDocumentoJornada oTipoDocumentoJornada)
        {
            App.connection.Insert(oTipoDocumentoJornada);
        }

        public void UpdateTipoDocumentoJornada(CTipoDocumentoJornada oTipoDocumentoJornada)
        {
            App.connection.Update(oTipoDocumentoJornada);
        }
        public void DeleteTipoDocumentoJornada(CTipoDocumentoJornada oTipoDocumentoJornada)
        {
            App.connection.Delete(oTipoDocumentoJornada);
        }

        public void DeleteTipoDocumentoJornada()
        {
			App.connection.DeleteAll<CTipoDocumentoJornada>();
        }

        public CTipoDocumentoJornada GetTipoDocumentoJornada(int IdTipoDocumento, int idJornada)
        {
			// Both the document type and the journey must match; null when none does.
			return App.connection.Table<CTipoDocumentoJornada>().FirstOrDefault(c => c.idTipoDocumento == IdTipoDocumento && c.idJornada == idJornada ) ;			
        }

		public List<CTipoDocumentoJornada> GetTiposDocumentoJornada()
        {
			return App.connection.Query<CTipoDocumentoJornada>("Select * from CTipoDocumentoJornada where idTipoDocumento>0").ToList();
        }

         public List<CProductosProgramacion> GetTiposDocumentoJornada(int indice)
        {
         // The first SELECT covers types linked to zone 0 and labels them 'Sin determinar'; the
         // second takes the zone description from CZonas. UNION drops identical rows, and LIMIT 8
         // OFFSET indice*8 pages the combined result, so indice 1 returns rows 9 to 16.
         return  App.connection.Query<CProductosProgramacion>(" Select codigoEvento, codigoSesion, codigoDia, codigoPase, codigoZona, bLista, bControlRepetidos,  CTipoDocumentoJornada.Descripcion as Descripcion,codigoOperador, 'Sin determinar' as DescriZona  from CTipoDocumentoJornada, CZonasTipoDocumento  where CTipoDocumentoJornada.idTipoDocumento > 0 AND CTipoDocumentoJornada.idTipoDocumento = CZonasTipoDocumento.idTipoDocumento  AND CZonasTipoDocumento.idZona = 0  UNION Select codigoEvento,codigoSesion,codigoDia,codigoPase,codigoZona,bLista,bControlRepetidos,  CTipoDocumentoJornada.Descripcion as Descripcion,codigoOperador, CZonas.Descripcion as DescriZona  from CTipoDocumentoJornada, CZonas, CZonasTipoDocumento  where CTipoDocumentoJornada.idTipoDocumento>0 AND CTipoDocumentoJornada.idTipoDocumento=CZonasTipoDocumento.idTipoDocumento   AND CZonas.idZona= CZonasTipoDocumento.idZona LIMIT 8 OFFSET ?", indice * 8).ToList();
        }

        public int GetTotalTiposDocumentoJornada()
        {
			// Counts document types, not type-zone rows, so a type linked to several zones gives
			// one here but several rows in the paged view.
			return App.connection.ExecuteScalar<int>("Select count(*) from CTipoDocumentoJornada where idTipoDocumento>0");
        }

        public void Dispose()
        {

        }
    }
}
