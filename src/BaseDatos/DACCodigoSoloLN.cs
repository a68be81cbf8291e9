/*
 * Keeps per-installation, per-jornada codes in the CCodigoSoloLN table on the shared
 * App.connection. Rows are inserted, read back while Enviado is 0, and flagged with Enviado=1 once
 * sent, so the pending count and list shrink as ActualizaAEnviado is called.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace bAccessPhone.BaseDatos
{
    public class DACCodigoSoloLN : IDisposable
    {

        public DACCodigoSoloLN()
        {

        }

        public void Insert(CCodigoSoloLN cCodigoSoloLN)
        {
            App.connection.Insert(cCodigoSoloLN);
        }

        public void ActualizaAEnviado(CCodigoSoloLN oCodigoSoloLN)
        {
            string stSQL = string.Empty;
            try
            {
                // The row is found by the table's full key (idInstalacion, idJornada, Codigo). The
                // code is bound as a parameter; the numeric ids are concatenated into the text.
                stSQL = " Update CCodigoSoloLN set Enviado=1 where  idInstalacion=" + oCodigoSoloLN.idInstalacion.ToString() +
                " and idJornada=" + oCodigoSoloLN.idJornada.ToString() + " and codigo = ?";
                App.connection.Execute(stSQL, oCodigoSoloLN.Codigo);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a row that was not flagged stays pending and is
                // listed again.
                App.Log("DACCodigoSoloLN ActualizaAEnviado " + stSQL + " ERR:" + ex.Message);
            }

        }

        public int GetTotalSinEnviar(long pIdInstalacion, int pIdJornada)
        {
            string stSQL = "Select  count(*) from CCodigoSoloLN where idInstalacion= " + pIdInstalacion.ToString() +
                           " and  idJornada = " + pIdJornada.ToString() + " and Enviado = 0"; ;
            return App.connection.ExecuteScalar<int>(stSQL);

        }

        public List<CCodigoSoloLN> GetCodigosSoloLN(long idInstalacion)
        {
            // Unlike GetTotalSinEnviar, this does not filter by jornada, so pending rows of every
            // jornada of the installation are returned.
            string stSQL = "Select * from CCodigoSoloLN where idInstalacion= " + idInstalacion.ToString() + " and Enviado = 0";
            return App.connection.Query<CCodigoSoloLN>(stSQL).ToList();
        }

        public void Dispose()
        {

        }
    }
}
