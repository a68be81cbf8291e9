/*
 * Decides whether a scanned access code is admitted, and records the outcome in the local database
 * through the DAC data classes. ObtenerTipoDocumento resolves oAcceso.Codigo into a document type
 * by trying the blacklist, then the whitelist, then the barcode decoders. Along the way it fills
 * shared fields such as Etiqueta, bControlRepetidos, numAccesos, idTipoIncidencia and strCabecera,
 * which ValidaAccesoLocal then reads to store an access or an incident. Other methods maintain the
 * lists, delete the day's programming, accesses and incidents, and gather unsent accesses and
 * incidents and mark them sent. The steps pass results through instance state, so values from one
 * code stay on the instance until a later step overwrites them; many methods swallow exceptions
 * and fall back to 0, false, null or an empty string.
 */
using bAccessPhone.BaseDatos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace bAccessPhone.Negocio
{
    /// <summary>
    /// Every instance starts with a fresh CAccesos from the constructor. Fields such as
    /// bControlRepetidos, bListaServer, Etiqueta and idTipoIncidencia are never reset as a group,
    /// so reusing an instance for a second code carries the first code's values into any path that
    /// does not assign them again.
    /// </summary>
    public class NegAcceso
    {
        /// <summary>
        /// The access being evaluated. Its Codigo and idJornada drive the list lookups, and the
        /// lookups write idTipoDocumento, idZona, numAccesos, bReplica and idPrivilegio back into
        /// it before AgregaAcceso stores it as it stands.
        /// </summary>
        private CAccesos moAcceso;
        private List<CZonas> mlsZonas;
        private long mlngIdSesion;
        /// <summary>
        /// One-letter result header set by ObtenerTipoDocumento and by its zone and privilege
        /// checks. B marks a blacklisted code, D a code accepted with result -1, N an invalid code
        /// and P a wrong zone. It starts empty and keeps its previous value on any path that
        /// assigns nothing.
        /// </summary>
        private string mstrCabecera = string.Empty;
        public const int TI_EVENTOL = 5;
        public const int TI_SESIONL = 3;
        public const int TI_DIAL = 3;
        public const int TI_PASEL = 2;
        public const int TI_NUMSERIEL = 7;
        public const int TI_ZONAVENTAL = 3;
        public const int TI_TIPOL = 1;
        public const int TI_CB = 32;
        public const int TI_CB_CLARO = 30;
        public const int TI_OPERADOR = 3;
        public const int TI_TIPO = 10;
        public const int MIN_CODEBAR = 3;
        public const int MAX_CODEBAR = 150;
        /// <summary>
        /// Outcome for the current code. ObtenerTipoDocumento and ValidaAccesoLocal assign it, and
        /// AgregaIncidenciaLocal stores whatever value it holds at that moment.
        /// </summary>
        private mnuIncidencia midTipoIncidencia;
        private int mlngIdMotivo;
        private string mstrCodigoClear;
        private bool mbListaServer;
        private bool mbConsultaValidezServer;
        /// <summary>
        /// Read only by the NegConfiguracion overload of ObtenerTipoDocumentoLeido. When
        /// iLectorModo is 1 and a type has no server validity check, any value other than 1 rejects
        /// the type. Nothing in this class assigns it.
        /// </summary>
        private int miEnRango;
        private bool mbConsultaDisponibilidad;
        /// <summary>
        /// When true, ValidaAccesoLocal writes the code to CAccesosJornada and treats a thrown
        /// insert as a repeat. It is copied from the matched document type or privilege row, and it
        /// is forced to true when verification is off or the installation runs against the
        /// blacklist only.
        /// </summary>
        private bool mbControlRepetidos;
        /// <summary>
        /// Gates VerificacionZonas in ObtenerTipoDocumento. It is only read here and must be set by
        /// the caller.
        /// </summary>
        private bool mbVerificacionZonas;
        private int miConexionOperador;
        private string mstrPuertaLector = string.Empty;
        private long mlngidTipoSonidoValido;
        /// <summary>
        /// Holds idTipo from the blacklist or whitelist row whenever a list lookup finds the code.
        /// </summary>
        private int mlngidTipoLista;
        private string mstrPath;
        /// <summary>
        /// Label shown for the current code. It is built from list messages, type labels or the
        /// decoder's date text. The QR parser and the length-based matcher add to the existing text
        /// rather than replacing it.
        /// </summary>
        private string mstrEtiqueta = string.Empty;
        /// <summary>
        /// Set by ObtenerEtiquetaQRGallezo. While true, the type matchers keep the label parsed
        /// from the code instead of putting the document type's label into Etiqueta.
        /// </summary>
        private bool bDescripcionEspecial = false;
        private bool mbCompruebaSELLA;
        private bool mbProductoSELLA;
        private string mstCodOperadorSella = string.Empty;
        /// <summary>
        /// Accesses granted per read, copied either from the matched type's numAccesos or from the
        /// decoded oAcceso.numAccesos, depending on the path.
        /// </summary>
        private int miNumAccesosPorLectura;
        private string mstRangoEntrada;
        /// <summary>
        /// Initialised here so the getter returns an empty list rather than null until a caller
        /// replaces it.
        /// </summary>
        private List<string> mlscodigosAsociados = new List<string>();

        /// <summary>
        /// Backed by short because AgregaIncidenciaLocal casts the value to short for CIncidencias,
        /// so any new member must fit that range. The values do not follow declaration order, so
        /// store and compare them by value, not by position.
        /// </summary>
        public enum mnuIncidencia : short
        {
#pragma warning disable IDE1006
            ErrorLectura = -1,
#pragma warning restore IDE1006
            Valida = 0,
            No_Valida = 1,
            Repetido = 2,
            PuertaErronea = 3,
            ListaNegra = 4,
            SalidaNoPermitida = 14,
            NoAcceso = 15,
            Entrada_Anulada = 7,
            EntradaRechazadaOperador = 8,
            ReseteoContadorEntradasValidas = 9,
            PasoOffline = 10,
            Deshacer_Anulacion = 11,
            Deshacer_anulacion_cancelada = -11,
            Activacion_desactivacion_producto = 12,
            PuestaACeroLocal = 13
        }

        /// <summary>
        /// Only bTicket is declared. ObtenerTipoDocumento compares objXMLConfig.iCliente with it to
        /// decide whether unlisted codes go through DecodificaCodigo.
        /// </summary>
        public enum enumTipoCliente
        {
            bTicket = 4
        }

        /// <summary>
        /// idTipoSonidoValido is filled from the matched type's idTipoProducto, not from this enum,
        /// so its value is whatever the programming holds.
        /// </summary>
        public enum enumTipoSonidoValido
        {
            NORMAL = 0,
            ESPECIAL = 1,
            ESPECIAL2 = 2
        }

        /// <summary>
        /// ObtenerTipoDocumento checks zones only when objXMLConfig.idTipoControl equals
        /// ControlZonas. Any other value leads to the privilege check, not just ControlPrivilegios.
        /// </summary>
        public enum mnuTipoControl
        {
            // control por zonas
            ControlZonas = 1,
            // control por privilegios
            ControlPrivilegios = 2
        }

        /// <summary>
        /// Cast to int and written into oAcceso.idTipoAcceso: ValidaAccesoLocal writes Entrada and
        /// AgregaAccesoSalida writes Salida.
        /// </summary>
        public enum mnuTipoAcceso
        {
            Cualquiera = 0,
            Entrada = 1,
            Salida = 2
        }

        public enum mnuMotivo : long
        {
            Entrada = 0L,
            Denegada = 1L
        }

        /// <summary>
        /// SinVerificacion has the value -1. ValidaAccesoLocal checks that same literal in
        /// oAcceso.idTipoDocumento to record an invalid code, and DameAccesosOffline selects rows
        /// with that value separately.
        /// </summary>
        public enum mnuTipoDocumento
        {
            SinVerificacion = -1,
            Desconocido = 0
        }

        public string stCodOperadorSella
        {
            get { return mstCodOperadorSella; }
            set { mstCodOperadorSella = value; }
        }

        public List<string> lscodigosAsociados
        {
            get { return mlscodigosAsociados; }
            set { mlscodigosAsociados = value; }
        }

        public bool bCompruebaSELLA
        {
            get { return mbCompruebaSELLA; }
            set { mbCompruebaSELLA = value; }
        }

        public bool bConsultaDisponibilidad
        {
            get { return mbConsultaDisponibilidad; }
            set { mbConsultaDisponibilidad = value; }
        }

        public int iEnRango
        {
            get { return miEnRango; }
            set { miEnRango = value; }
        }

        public bool bProductoSELLA
        {
            get { return mbProductoSELLA; }
            set { mbProductoSELLA = value; }
        }

        public bool DescripcionEspecial
        {
            get { return bDescripcionEspecial; }
            set { bDescripcionEspecial = value; }
        }

        public string stRangoEntrada
        {
            get { return mstRangoEntrada; }
            set { mstRangoEntrada = value; }
        }

        public string Etiqueta
        {
            get
            {
                return this.mstrEtiqueta;
            }
            set
            {
                this.mstrEtiqueta = value;
            }
        }

        public long idTipoSonidoValido
        {
            get
            {
                return this.mlngidTipoSonidoValido;
            }
            set
            {
                this.mlngidTipoSonidoValido = value;
            }
        }

        public int NumAccesosPorLectura
        {
            get { return miNumAccesosPorLectura; }
            set { miNumAccesosPorLectura = value; }
        }

        public int idTipoLista
        {
            get { return mlngidTipoLista; }
            set { mlngidTipoLista = value; }
        }

        public int iConexionOperador
        {
            get { return miConexionOperador; }
            set { miConexionOperador = value; }
        }

        public bool bControlRepetidos
        {
            get { return mbControlRepetidos; }
            set { mbControlRepetidos = value; }
        }

        public bool bVerificacionZonas
        {
            get { return mbVerificacionZonas; }
            set { mbVerificacionZonas = value; }
        }

        public bool bListaServer
        {
            get { return mbListaServer; }
            set { mbListaServer = value; }
        }

        public bool bConsultaValidezServer
        {
            get { return mbConsultaValidezServer; }
            set { mbConsultaValidezServer = value; }
        }

        public int idMotivo
        {
            get { return mlngIdMotivo; }
            set { mlngIdMotivo = value; }
        }

        public string CodigoClear
        {
            get { return mstrCodigoClear; }
            set { mstrCodigoClear = value; }
        }

        public mnuIncidencia idTipoIncidencia
        {
            get { return midTipoIncidencia; }
            set { midTipoIncidencia = value; }
        }

        public string PuertaLector
        {
            get { return mstrPuertaLector; }
            set { mstrPuertaLector = value; }
        }

        public string strPath
        {
            get
            {
                return this.mstrPath;
            }
            set
            {
                this.mstrPath = value;
            }
        }

        /// <summary>
        /// Replacing this object changes what every later lookup and insert reads; until a caller
        /// replaces it, the constructor's instance is used.
        /// </summary>
        public CAccesos oAcceso
        {
            get
            {
                return moAcceso;
            }
            set
            {
                moAcceso = value;
            }
        }

        public List<CZonas> lsZonas
        {
            get
            {
                return mlsZonas;
            }
            set
            {
                mlsZonas = value;
            }
        }

        public long idSesion
        {
            get
            {
                return mlngIdSesion;
            }
            set
            {
                mlngIdSesion = value;
            }
        }

        public string strCabecera
        {
            get
            {
                return mstrCabecera;
            }
            set
            {
                mstrCabecera = value;
            }
        }

        /// <summary>
        /// Creating oAcceso here lets the lookups dereference it without a null check. Codigo must
        /// still be set before any lookup runs, because the lookups call string methods on it.
        /// </summary>
        public NegAcceso()
        {
            oAcceso = new CAccesos();
        }

        /// <summary>
        /// Deletes the stored programming in a fixed order: day-specific document types, then
        /// zone-to-document-type links, then zones. It then empties
        /// App.oConfiguracion.lsZonasPermitidas so the in-memory allowed zones match the emptied
        /// table. There is no catch, so a failing delete stops the sequence and the later tables
        /// keep their rows.
        /// </summary>
        public void EliminarProgramacion()
        {
            //Eliminar TipoDocumenteJornada
            using (DACTipoDocumentoJornada _DACTipoDocumentoJornada = new DACTipoDocumentoJornada())
            {
                _DACTipoDocumentoJornada.DeleteTipoDocumentoJornada();
            }

            //Eliminar ZonaTipoDocumento
            using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
            {
                _DACZonasTipoDocumento.DeleteZonaTipoDocumento();
            }

            //Eliminar CZonas
            using (DACZonas _DACZonas = new DACZonas())
            {
                _DACZonas.DeleteZona();
            }

            App.oConfiguracion.lsZonasPermitidas.Clear();
        }

        /// <summary>
        /// The scope of the delete is the idJornada of the loaded configuration; exceptions reach
        /// the caller.
        /// </summary>
        public void EliminarAccesosActuales()
        {
            using (DACAccesos _DACAccesos = new DACAccesos())
            {
                _DACAccesos.DeleteAccesos(App.oConfiguracion.objXMLConfig.idJornada);
            }
        }

        /// <summary>
        /// Same scoping as EliminarAccesosActuales, applied to incidents; exceptions reach the
        /// caller.
        /// </summary>
        public void EliminarIncidenciasActuales()
        {
            using (DACIncidencias _DACIncidencias = new DACIncidencias())
            {
                _DACIncidencias.DeleteIncidencias(App.oConfiguracion.objXMLConfig.idJornada);
            }
        }

        /// <summary>
        /// bListaBlanca selects the whitelist pair of tables, otherwise the blacklist pair. In both
        /// cases the entries are deleted before the list names, and a failure in the first delete
        /// skips the second because nothing is caught.
        /// </summary>
        public void EliminaTodasLista(bool bListaBlanca)
        {
            if (bListaBlanca)
            {
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    _DACListaBlanca.DeleteListaBlanca();
                }
                using (DACNombreListaBlanca _DACNombreListaBlanca = new DACNombreListaBlanca())
                {
                    _DACNombreListaBlanca.DeleteNombreListaBlanca();
                }
            }
            else
            {
                using (DACListaNegra _DACListaNegra = new DACListaNegra())
                {
                    _DACListaNegra.DeleteListaNegra();
                }
                using (DACNombreListaNegra _DACNombreListaNegra = new DACNombreListaNegra())
                {
                    _DACNombreListaNegra.DeleteNombreListaNegra();
                }
            }
        }

        /// <summary>
        /// Returns -1 when oAcceso.Codigo is on a blacklist for oAcceso.idJornada and 0 otherwise.
        /// On a hit it also sets idTipoLista and fills Etiqueta with that list's message. Any
        /// exception, including a database failure, also yields 0, the same as an unlisted code, so
        /// ObtenerTipoDocumento goes on to the whitelist.
        /// </summary>
        public int VerificaListaNegra()
        {
            int iRet = 0;
            CListaNegra oListaNegra;
            try
            {
                iRet = 0;
                using (DACListaNegra _DACListaNegra = new DACListaNegra())
                {
                    oListaNegra = _DACListaNegra.VerificaCodigoListaNegra(oAcceso.Codigo, oAcceso.idJornada);
                }

                if (oListaNegra != null)
                {
                    idTipoLista = oListaNegra.idTipo;
                    Etiqueta = ObtenerEtiqueta(oListaNegra.idLista, true);
                    iRet = -1;
                }
            }
            catch
            {
                iRet = 0;
            }
            return iRet;
        }

        /// <summary>
        /// Si la entrada se encuentra dentro la lista blanca, en el iTipoDocumento que se enviaría,
        /// se retorna un 0, si no se encuentra no se retorna iTipoDocumento.
        /// </summary>
        /// <param name="lsTipoDocumentoJornada"></param>
        /// <param name="pslZonasTipoDocumento"></param>
        /// <returns>iTipoDocumento, si se encuentra, sino retorna 0</returns>
        public int VerListaBlanca(List<CTipoDocumentoJornada3> lsTipoDocumentoJornada3, ref List<CZonasTipoDocumento> pslZonasTipoDocumento)
        {
            int iRet = 0;
            CListaBlanca oListaBlanca;
            CTipoDocumentoJornada3 oTipoDocumentoJornada;
            System.Collections.Generic.IEnumerable<CTipoDocumentoJornada3> oLsTipoDocumentoJornada;
            long idLista = 0;
            string EtiquetaLista = string.Empty;
            try
            {
                iRet = 0;
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    oListaBlanca = _DACListaBlanca.VerificaCodigoListaBlanca(oAcceso.Codigo, oAcceso.idJornada);
                }
                // A whitelist hit fixes the document type on oAcceso and in iRet. On a miss iRet
                // stays 0, so the query below looks for a type whose id is 0. If the list has
                // none, the method returns 0 without touching Etiqueta or the zones.
                if (oListaBlanca != null)
                {
                    idTipoLista = oListaBlanca.idTipo;
                    idLista = oListaBlanca.idLista;
                    oAcceso.idTipoDocumento = oListaBlanca.idTipoDocumento;
                    iRet = oListaBlanca.idTipoDocumento;
                }

                // The query is deferred and runs once for Count() and again for First(). A null
                // lsTipoDocumentoJornada3 throws at this point, and the catch returns 0.
                oLsTipoDocumentoJornada = from moTipoDocumentoJornada in lsTipoDocumentoJornada3
                                          where moTipoDocumentoJornada.idTipoDocumento == iRet
                                          select moTipoDocumentoJornada;

                if (oLsTipoDocumentoJornada != null)
                {
                    if (oLsTipoDocumentoJornada.Count() > 0)
                    {
                        oTipoDocumentoJornada = oLsTipoDocumentoJornada.First();
                        // Verifico las zonas del TipoDocumento
                        using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
                        {
                            pslZonasTipoDocumento = _DACZonasTipoDocumento.GetZonasTipoDocumento(oTipoDocumentoJornada.idTipoDocumento);
                        }
                        bControlRepetidos = oTipoDocumentoJornada.bControlRepetidos;
                        // idZona is cleared and set again only when the type has exactly one zone.
                        // With several zones it stays 0, which makes VerificacionZonas skip the
                        // zone check entirely.
                        oAcceso.idZona = 0;
                        Etiqueta = oTipoDocumentoJornada.Etiqueta;

                        if (pslZonasTipoDocumento != null && pslZonasTipoDocumento.Count == 1)
                        {
                            oAcceso.idZona = pslZonasTipoDocumento[0].idZona;
                        }

                        // The list's own message is appended to the type label with a separator.
                        // For example, type label A and list message B give "A - B", and an empty
                        // type label gives just B.
                        EtiquetaLista = ObtenerEtiqueta(idLista, false);
                        if (EtiquetaLista.Length > 0)
                        {
                            if (Etiqueta.Length > 0)
                            {
                                Etiqueta = Etiqueta + " - " + EtiquetaLista;
                            }
                            else
                            {
                                Etiqueta = EtiquetaLista;
                            }
                        }
                    }
                    else
                    {
                        iRet = 0;
                    }
                }
            }
            catch
            {
                iRet = 0;
            }

            return iRet;
        }

        /// <summary>
        /// Overload used by ObtenerTipoDocumento. Unlike the one above, it does nothing unless the
        /// code is whitelisted. It then copies settings from the CTipoDocumentoJornada whose id
        /// equals the list row's type: replication, server-list flag, accesses, sound type,
        /// operator connection and repeat control. It does not write oAcceso.idTipoDocumento. It
        /// returns the type id, or 0 when the code is not listed, the type is not programmed, or
        /// anything throws.
        /// </summary>
        public int VerListaBlanca(List<CTipoDocumentoJornada> lsTipoDocumentoJornada, ref List<CZonasTipoDocumento> pslZonasTipoDocumento, int iOpcion)
        {
            CListaBlanca oListaBlanca;
            int iRet = 0;

            CTipoDocumentoJornada oTipoDocumentoJornada;
            string EtiquetaLista = string.Empty;

            try
            {
                iRet = 0;
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    oListaBlanca = _DACListaBlanca.VerificaCodigoListaBlanca(oAcceso.Codigo, oAcceso.idJornada);
                }
                if (oListaBlanca != null)
                {
                    // Verifico que TipoDocumento es
                    var oLsTipoDocumentoJornada = from moTipoDocumentoJornada in lsTipoDocumentoJornada
                                                  where moTipoDocumentoJornada.idTipoDocumento == oListaBlanca.idTipoDocumento
                                                  select moTipoDocumentoJornada;
                    if (oLsTipoDocumentoJornada != null)
                    {
                        if (oLsTipoDocumentoJornada.Count() > 0)
                        {
                            oTipoDocumentoJornada = oLsTipoDocumentoJornada.First();
                            oAcceso.bReplica = oTipoDocumentoJornada.bReplica;
                            bListaServer = oTipoDocumentoJornada.bListaServer;
                            oAcceso.numAccesos = oTipoDocumentoJornada.numAccesos;

                            // Verifico las zonas del TipoDocumento
                            using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
                            {
                                pslZonasTipoDocumento = _DACZonasTipoDocumento.GetZonasTipoDocumento(oTipoDocumentoJornada.idTipoDocumento);
                            }
                            bControlRepetidos = oTipoDocumentoJornada.bControlRepetidos;
                            oAcceso.idZona = 0;
                            idTipoSonidoValido = oTipoDocumentoJornada.idTipoProducto;
                            NumAccesosPorLectura = oTipoDocumentoJornada.numAccesos;
                            iConexionOperador = oTipoDocumentoJornada.ConexionOperador;

                            if (pslZonasTipoDocumento != null && pslZonasTipoDocumento.Count == 1)
                            {
                                oAcceso.idZona = pslZonasTipoDocumento[0].idZona;
                            }
                            // Verifico mensaje de la Glista Blanca
                            App.ultEtiqueta = string.Empty;
                            // A null message becomes an empty string so the Length test below
                            // cannot throw.
                            if (oListaBlanca.mensaje == null)
                            {
                                oListaBlanca.mensaje = string.Empty;
                            }
                            // Without a per-entry message, the label is built as in the overload
                            // above. With one, the message travels through App.ultEtiqueta and
                            // Etiqueta is set to the fixed marker string instead.
                            if (oListaBlanca.mensaje.Length == 0)
                            {
                                Etiqueta = oTipoDocumentoJornada.Etiqueta;

                                EtiquetaLista = ObtenerEtiqueta(oListaBlanca.idLista, false);
                                if (EtiquetaLista.Length > 0)
                                {
                                    if (Etiqueta.Length > 0)
                                    {
                                        Etiqueta = Etiqueta + " - " + EtiquetaLista;
                                    }
                                    else
                                    {
                                        Etiqueta = EtiquetaLista;
                                    }
                                }
                            }
                            else
                            {
                                App.ultEtiqueta = oListaBlanca.mensaje;
                                Etiqueta = "####";
                            }

                            // The type id is returned even when the zone list or the labels came
                            // back empty.
                            iRet = oListaBlanca.idTipoDocumento;
                        }
                        else
                        {
                            iRet = 0;
                        }
                    }
                    else
                    {
                        iRet = 0;
                    }
                }
            }
            catch
            {
                iRet = 0;
            }

            return iRet;
        }

        /// <summary>
        /// Reads the Mensaje of a list by id from the blacklist or whitelist name table. A missing
        /// row or any exception gives an empty string; a row whose Mensaje is null passes null
        /// through to the caller.
        /// </summary>
        private string ObtenerEtiqueta(long idlista, bool blistaNegra)
        {
            CNombreListaNegra oListaNegra;
            CNombreListaBlanca oListaBlanca;
            string Etiqueta = string.Empty;
            try
            {
                if (blistaNegra)
                {
                    using (DACNombreListaNegra _DACNombreListaNegra = new DACNombreListaNegra())
                    {
                        oListaNegra = _DACNombreListaNegra.GetNombreListaNegra(idlista);
                    }

                    if (oListaNegra != null)
                    {
                        Etiqueta = oListaNegra.Mensaje;
                    }
                    else
                    {
                        Etiqueta = string.Empty;
                    }
                }
                else
                {
                    using (DACNombreListaBlanca _DACNombreListaBlanca = new DACNombreListaBlanca())
                    {
                        oListaBlanca = _DACNombreListaBlanca.GetNombreListaBlanca(idlista);
                    }
                    if (oListaBlanca != null)
                    {
                        Etiqueta = oListaBlanca.Mensaje;
                    }
                    else
                    {
                        Etiqueta = string.Empty;
                    }
                }
            }
            catch
            {
                Etiqueta = string.Empty;
            }

            return Etiqueta;
        }

        // Agrega el Codigo a la Base de datos pero lo agrega a accesosjornada, para hacer la verificaciones
        public void AgregaAccesoJornada(bool bTransaccion, bool bValidaOperador)
        {
            // The row carries the day, the code and the privilege. The code is trimmed, commas
            // become "-" and single quotes are doubled so the value stays one SQL string literal.
            // The stored text can therefore differ from oAcceso.Codigo.
            string lSql = string.Empty;

            lSql = "Insert Into CAccesosJornada (idJornada, Codigo,idPrivilegio) Values (";
            lSql = lSql + oAcceso.idJornada.ToString() + ",";
            lSql = lSql + "'" + oAcceso.Codigo.Trim().Replace(",", "-").Replace("'", "''") + "',";
            lSql = lSql + oAcceso.idPrivilegio.ToString() + ")";

            if (bTransaccion)
            {
                using (DACComun _DACComun = new DACComun())
                {
                    _DACComun.BeginTransaction();
                    _DACComun.ExecuteSQL(lSql);
                    _DACComun.Rollback();
                    throw new Exception();
                }
            }

            // Trial insert: the row is written inside a transaction that is then rolled back, so
            // nothing is kept. If the insert throws, the catch rolls back and throws a plain
            // Exception, which ValidaAccesoLocal turns into a Repetido incident. A successful
            // trial returns without reaching the permanent insert below.
            if (bValidaOperador == true)
            {
                using (DACComun _DACComun = new DACComun())
                {
                    try
                    {
                        _DACComun.BeginTransaction();
                        _DACComun.ExecuteSQL(lSql);
                        _DACComun.Rollback();
                        return;
                    }
                    catch
                    {
                        _DACComun.Rollback();
                        throw new Exception();
                    }
                }
            }

            // Normal path: the insert runs outside any transaction, and any database error
            // propagates. ValidaAccesoLocal treats that exception as a repeated code, and
            // ActualizaContadorClicker treats it as a signal to update the stored count instead.
            using (DACComun _DACComun = new DACComun())
            {
                _DACComun.ExecuteSQL(lSql);
            }
        }

        /// <summary>
        /// Actualiza el Numero de Accesos disponibles del Evento 
        /// </summary>
        public void UpdateNumAccesos()
        {
            // Errors are swallowed, so the caller cannot tell whether the count was updated.
            try
            {
                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    _DACAccesos.UpdateNumAccesos(oAcceso);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes oAcceso as it stands, so idTipoAcceso, idTipoDocumento and the other fields must
        /// be set beforehand. Failures are logged with the exception message and not rethrown, so
        /// callers see success even when no row was written.
        /// </summary>
        public void AgregaAcceso()
        {
            try
            {
                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    _DACAccesos.Insert(oAcceso);
                }
            }
            catch (Exception e)
            {
                App.Log("NegAcceso AgregaAcceso ERR:" + e.Message);
            }
        }


        /// <summary>
        /// None of the CodigoSoloLN pass-throughs catch anything, so database errors reach the
        /// caller.
        /// </summary>
        public int GetTotalCodigosSinEnviar(long pIdInstalacion, int pIdJornada)
        {
            using (DACCodigoSoloLN _DACCodigoSoloLN = new DACCodigoSoloLN())
            {
                return _DACCodigoSoloLN.GetTotalSinEnviar(pIdInstalacion, pIdJornada);
            }
        }

        public void ActualizaCodigoSoloLN_AEnviado(CCodigoSoloLN oCodigoSoloLN)
        {
            using (DACCodigoSoloLN _DACCodigoSoloLN = new DACCodigoSoloLN())
            {
                _DACCodigoSoloLN.ActualizaAEnviado(oCodigoSoloLN);
            }
        }

        public List<CCodigoSoloLN> ObtenerCodigosSoloLN_SinEnviar(long pIdInstalacion)
        {
            using (DACCodigoSoloLN _DACCodigoSoloLN = new DACCodigoSoloLN())
            {
                return _DACCodigoSoloLN.GetCodigosSoloLN(pIdInstalacion);
            }
        }

        /// <summary>
        /// Stores a copy built from the current oAcceso, tagged with the installation id from the
        /// configuration. It joins the rows counted by GetTotalCodigosSinEnviar until
        /// ActualizaCodigoSoloLN_AEnviado marks it; exceptions propagate.
        /// </summary>
        public void InsertaCodigoModoSoloListaNegra()
        {
            CCodigoSoloLN oCodigoSoloLN = new CCodigoSoloLN(oAcceso, App.oConfiguracion.objXMLConfig.idInstalacion);
            using (DACCodigoSoloLN _DACCodigoSoloLN = new DACCodigoSoloLN())
            {
                _DACCodigoSoloLN.Insert(oCodigoSoloLN);
            }
        }

        /// <summary>
        /// Builds the incident from oAcceso and the current idTipoIncidencia, so the incident type
        /// must be set first. The cast matches the enum's short backing, so no value is lost.
        /// Errors are swallowed.
        /// </summary>
        public void AgregaIncidenciaLocal()
        {
            try
            {
                CIncidencias oIncidencia = new CIncidencias(oAcceso, (short)idTipoIncidencia);
                using (DACIncidencias _DACIncidencias = new DACIncidencias())
                {
                    _DACIncidencias.Insert(oIncidencia);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Guarda el acceso de un Salida, por ahora no se Utiliza en lugar de esta se Guarda AgregarAcceso y se le cambia
        /// El idTipoAcceso a Salida
        /// </summary>
        public void AgregaAccesoSalida()
        {
            // Deletes the code's row from CAccesosJornada, matching on the trimmed stored code,
            // then records the access as Salida through AgregaAcceso. If the delete throws, no
            // access is recorded and the error is swallowed.
            string lSql = null;
            try
            {
                lSql = "delete from CAccesosJornada where ";
                lSql = lSql + " trim(codigo)='" + oAcceso.Codigo.Replace("'", "''") + "'";
                using (DACComun _DACComunL = new DACComun())
                {
                    _DACComunL.ExecuteSQL(lSql);
                }
                // Must come before AgregaAcceso, which stores oAcceso exactly as it is.
                oAcceso.idTipoAcceso = (int)mnuTipoAcceso.Salida;
                AgregaAcceso();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Carga el Codigo en el CAccesosjornada, Lo guarda en acceso y aumenta en un lectura los accesos que lleve con ese codigo
        /// </summary>
        public void ActualizaContadorClicker()
        {
            // AgregaAccesoJornada runs here without the trial mode. If its insert throws,
            // AgregaAcceso is skipped and control moves to UpdateNumAccesos, which adjusts the
            // stored count instead of adding a new access. AgregaAcceso logs its own errors, so
            // only the jornada insert can reach this catch.
            try
            {
                //AgregaAcceso de Forma Local
                AgregaAccesoJornada(false, false);
                AgregaAcceso();
            }
            catch
            {
                try
                {
                    UpdateNumAccesos();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Valida el Acceso de Manera local, si no existe Repetido lo Guarda en el CAccesoJornada, guarda directamente
        /// en la BD el acceso, y guarda la fecha de este
        /// </summary>
        public void ValidaAccesoLocal(bool bValidaOperador)
        {
            // An idTipoDocumento of -1 means the lookup found no valid type, so only a No_Valida
            // incident is stored. Otherwise the access is marked Valida and Entrada first, so the
            // stored row and any later incident carry those values.
            try
            {
                if (oAcceso.idTipoDocumento != -1)
                {
                    idTipoIncidencia = mnuIncidencia.Valida;
                    oAcceso.idTipoAcceso = (int)mnuTipoAcceso.Entrada;
                    try
                    {
                        // With repeat control the code goes to CAccesosJornada first. A thrown
                        // insert, or a failed trial when bValidaOperador is true, jumps to the
                        // catch, skips AgregaAcceso and records a Repetido incident.
                        if (bControlRepetidos == true)
                        {
                            AgregaAccesoJornada(false, bValidaOperador);
                        }
                        // When bValidaOperador is true this method stores no access, only the
                        // rolled-back trial. If repeat control is also off, it writes nothing at
                        // all.
                        if (bValidaOperador == false)
                        {
                            AgregaAcceso();
                        }
                    }
                    catch
                    {
                        // grabo indicencia
                        idTipoIncidencia = mnuIncidencia.Repetido;
                        try
                        {
                            AgregaIncidenciaLocal();
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    idTipoIncidencia = mnuIncidencia.No_Valida;
                    try
                    {
                        AgregaIncidenciaLocal();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a message from the earlier access's reader id and its timestamp, formatted
        /// dd/MM/yyyy HH:mm:ss. If the lookup throws or returns null, the dereference fails inside
        /// the try and the default error text is returned instead.
        /// </summary>
        public string GetAccesoByCodigoLocal(string Codigo, int idJornada, int idPrivilegio)
        {
            CAccesos o = null;
            string sRet = "Error al obtener el acceso anterior de este código";
            try
            {
                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    o = _DACAccesos.GetAcceso(Codigo, idJornada, idPrivilegio);
                }
                sRet = "Entró por el lector con ID " + o.idLector.ToString() + " a las: " + o.Fecha.ToString("dd/MM/yyyy HH:mm:ss");
            }
            catch
            {
            }
            return sRet;
        }

        /// <summary>
        /// Replaces a whitelist name: the old row is deleted by idLista before the new one is
        /// inserted. The list's entries for idJornada are then deleted from both CListaBlanca and
        /// TListaBlancaNoActiva, which leaves the list empty for that day.
        /// </summary>
        public void GuardarNombreListaBlanca(CNombreListaBlanca oNombreListaBlanca, int idJornada)
        {
            try
            {
                string sqlInsert = "Delete From CNombreListaBlanca where idLista=" + oNombreListaBlanca.idLista.ToString();
                using (DACComun _DACComun = new DACComun())
                {
                    _DACComun.ExecuteSQL(sqlInsert);
                }
                // Commas become "-" and quotes are removed in the caller's own object, so the
                // caller sees the cleaned text afterwards. A null descripcion or Mensaje throws
                // here, after the old name row has already been deleted, and the catch hides the
                // failure.
                oNombreListaBlanca.descripcion = oNombreListaBlanca.descripcion.Replace(",", "-").Replace("'", "");
                oNombreListaBlanca.Mensaje = oNombreListaBlanca.Mensaje.Replace(",", "-").Replace("'", "");
                using (DACNombreListaBlanca _DACNombreListaBlanca = new DACNombreListaBlanca())
                {
                    _DACNombreListaBlanca.InsertNombreListaBlanca(oNombreListaBlanca);
                }
                //Eliminar toda la Lista de Acceso Precargado
                using (DACComun _DACComun = new DACComun())
                {
                    sqlInsert = "Delete From CListaBlanca where idjornada=" + idJornada.ToString() + " and idLista=" + oNombreListaBlanca.idLista.ToString();
                    _DACComun.ExecuteSQL(sqlInsert);

                    sqlInsert = "Delete From TListaBlancaNoActiva where idjornada=" + idJornada.ToString() + " and idLista=" + oNombreListaBlanca.idLista.ToString();
                    _DACComun.ExecuteSQL(sqlInsert);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same sequence as GuardarNombreListaBlanca, but only CListaNegra entries are deleted for
        /// the day because there is no inactive-entries table on this side.
        /// </summary>
        public void GuardarNombreListaNegra(CNombreListaNegra oNombreListaNegra, int idJornada)
        {
            try
            {
                string sqlInsert = "Delete From CNombreListaNegra where idLista=" + oNombreListaNegra.idLista.ToString();
                using (DACComun _DACComun = new DACComun())
                {
                    _DACComun.ExecuteSQL(sqlInsert);
                }
                oNombreListaNegra.descripcion = oNombreListaNegra.descripcion.Replace(",", "-").Replace("'", "");
                oNombreListaNegra.Mensaje = oNombreListaNegra.Mensaje.Replace(",", "-").Replace("'", "");
                using (DACNombreListaNegra _DACNombreListaNegra = new DACNombreListaNegra())
                {
                    _DACNombreListaNegra.InsertNombreListaNegra(oNombreListaNegra);
                }
                //Eliminar toda la Lista de Acceso Precargado
                using (DACComun _DACComun = new DACComun())
                {
                    sqlInsert = "Delete From CListaNegra where idjornada=" + idJornada.ToString() + " and idLista=" + oNombreListaNegra.idLista.ToString();
                    _DACComun.ExecuteSQL(sqlInsert);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Errors are swallowed here and in the other list maintenance methods below, so a failed
        /// delete or insert goes unnoticed by the caller.
        /// </summary>
        public void EliminaListaNegra(int idLista, int idJornada)
        {
            try
            {
                using (DACListaNegra _DACListaNegra = new DACListaNegra())
                {
                    _DACListaNegra.DeleteListaNegra(idLista, idJornada);
                }
            }
            catch
            {
            }
        }

        public void EliminaListaBlanca(int idLista, int idJornada)
        {
            try
            {
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    _DACListaBlanca.DeleteListaBlanca(idLista, idJornada);
                }
            }
            catch
            {
            }
        }

        public void EliminaListaBlanca(int idLista)
        {
            try
            {
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    _DACListaBlanca.DeleteListaBlanca(idLista);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When bActivo is false, the entry is wrapped in CListaBlancaNoActiva and handed to the
        /// same DAC, so it is stored with the inactive entries that GuardarNombreListaBlanca also
        /// clears.
        /// </summary>
        public void InsertaListaBlanca(CListaBlanca oListaBlanca, bool bActivo)
        {
            try
            {
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    if (bActivo)
                    {
                        _DACListaBlanca.InsertListaBlanca(oListaBlanca);
                    }
                    else
                    {
                        CListaBlancaNoActiva oListaBlancaNoActiva = new CListaBlancaNoActiva(oListaBlanca);
                        _DACListaBlanca.InsertListaBlanca(oListaBlancaNoActiva);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The batch is inserted only when bActivo is true; with false, the tables are left
        /// untouched.
        /// </summary>
        public void InsertaListaBlanca(List<CListaBlanca> lsListaBlanca, bool bActivo)
        {
            try
            {
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    if (bActivo)
                    {
                        _DACListaBlanca.InsertListaBlanca(lsListaBlanca);
                    }
                }
            }
            catch
            {
            }
        }

        public void InsertaListaNegra(CListaNegra oListaNegra)
        {
            try
            {
                using (DACListaNegra _DACListaNegra = new DACListaNegra())
                {
                    _DACListaNegra.InsertListaNegra(oListaNegra);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts the entries of one blacklist, writes that count into its name row and returns the
        /// list type through idTipo. It returns true only when all three calls succeed. On an
        /// exception it returns false, but ElementosTotal or idTipo may already hold values
        /// assigned before the failure.
        /// </summary>
        public bool DameTotalListaNegra(int idLista, ref int idTipo, ref long ElementosTotal)
        {
            bool bRet = false;
            try
            {
                using (DACListaNegra _DACListaNegra = new DACListaNegra())
                {
                    ElementosTotal = _DACListaNegra.GetCountListaNegra(idLista);
                }
                using (DACNombreListaNegra _DACNombreListaNegra = new DACNombreListaNegra())
                {
                    idTipo = _DACNombreListaNegra.GetTipo(idLista);
                    _DACNombreListaNegra.UpdateTotal(ElementosTotal, idLista);
                }
                bRet = true;
            }
            catch
            {
            }
            return bRet;
        }

        /// <summary>
        /// Whitelist twin of DameTotalListaBlanca's blacklist counterpart, with the same
        /// partial-update behaviour on failure.
        /// </summary>
        public bool DameTotalListaBlanca(int idLista, ref int idTipo, ref long ElementosTotal)
        {
            bool bRet = false;
            try
            {
                using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                {
                    ElementosTotal = _DACListaBlanca.GetCountListaBlanca(idLista);
                }
                using (DACNombreListaBlanca _DACNombreListaBlanca = new DACNombreListaBlanca())
                {
                    idTipo = _DACNombreListaBlanca.GetTipo(idLista);
                    _DACNombreListaBlanca.UpdateTotal(ElementosTotal, idLista);
                }
                bRet = true;
            }
            catch
            {
            }
            return bRet;
        }

        /// <summary>
        /// Decides from the whitelist name table whether idLista is a whitelist: a type above 0
        /// there selects the whitelist path. A type of 0 or less counts the blacklist entries and
        /// reads idTipo again from the blacklist names, so the caller receives the blacklist's
        /// type.
        /// </summary>
        public bool DameTotalLista(int idLista, ref int idTipo, ref long ElementosTotal)
        {
            bool bRet = false;
            try
            {
                using (DACNombreListaBlanca _DACNombreListaBlanca = new DACNombreListaBlanca())
                {
                    idTipo = _DACNombreListaBlanca.GetTipo(idLista);
                }
                if (idTipo > 0)
                {
                    using (DACListaBlanca _DACListaBlanca = new DACListaBlanca())
                    {
                        ElementosTotal = _DACListaBlanca.GetCountListaBlanca(idLista);
                    }
                    using (DACNombreListaBlanca _DACNombreListaBlanca = new DACNombreListaBlanca())
                    {
                        _DACNombreListaBlanca.UpdateTotal(ElementosTotal, idLista);
                    }
                    bRet = true;
                }
                else
                {
                    using (DACListaNegra _DACListaNegra = new DACListaNegra())
                    {
                        ElementosTotal = _DACListaNegra.GetCountListaNegra(idLista);
                    }
                    using (DACNombreListaNegra _DACNombreListaNegra = new DACNombreListaNegra())
                    {
                        idTipo = _DACNombreListaNegra.GetTipo(idLista);
                        _DACNombreListaNegra.UpdateTotal(ElementosTotal, idLista);
                    }
                    bRet = true;
                }
            }
            catch
            {
            }
            return bRet;
        }

        /// <summary>
        /// La entrada viene en la instrumentacion de validacion
        /// </summary>
        public int ObtenerTipoDocumento(NegConfiguracion oConfiguracion)
        {
            // res ends as the resolved document type id, -1 for an accepted code with no matching
            // type, or 0 for a blacklisted, unresolved or unverified code. res alone cannot tell
            // these 0 cases apart, so callers must also read idTipoIncidencia and strCabecera.
            int res = 0;
            List<CZonasTipoDocumento> lslZonasTipoDocumento = new List<CZonasTipoDocumento>();
            try
            {
                // These resets run before any lookup, so the previous code's replication flag,
                // server-list flag and privilege do not carry over. idTipoIncidencia and
                // strCabecera are assigned only on the paths below.
                oAcceso.bReplica = false;
                oAcceso.idPrivilegio = oConfiguracion.idPrivilegioPermitido;
                bListaServer = false;

                //Compruebo si esta en la Lista Negra
                res = VerificaListaNegra();
                // A blacklisted code stops here with res 0; no whitelist or decoder lookup runs.
                if (res != 0)
                {
                    idTipoIncidencia = mnuIncidencia.ListaNegra;
                    strCabecera = "B";
                    res = 0;
                }
                else if (!App.oConfiguracion.objXMLConfig.bVerificaDoc || App.oConfiguracion.objXMLConfig.bSoloLN)
                {
                    // When document verification is off or the installation works against the
                    // blacklist only, every unlisted code gets one access with repeat control and
                    // res 0. idTipoIncidencia keeps whatever value it had.
                    bControlRepetidos = true;
                    NumAccesosPorLectura = 1;
                    oAcceso.numAccesos = 1;
                    res = 0;
                }
                //Compruebo si el Codigo esta en la Lista Blanca y si es valido solo prodra Existir una entrada
                //de lo Contrario se rechaza el codigo y se considera que es una Entrada Validad pero Repetida
                else if ((res = VerListaBlanca(oConfiguracion.lsTipoDocumentoJornada, ref lslZonasTipoDocumento, 0)) == 0)
                {
                    // Verifico la decodificacion
                    if (oConfiguracion.objXMLConfig.iCliente == (int)enumTipoCliente.bTicket)
                    {
                        // Decodificación
                        res = DecodificaCodigo(ref lslZonasTipoDocumento, oConfiguracion.lsTipoDocumentoJornada);
                        // DecodificaCodigo returns -1 for a code outside the bTicket formats, 0
                        // for a failed check digit or no matching type, and a type id otherwise.
                        // For example, a 25-character code whose check digit fails gives 0, so
                        // idTipoIncidencia becomes No_Valida and strCabecera becomes N.
                        if (res == -1)
                        {
                            idTipoIncidencia = mnuIncidencia.Valida;
                            strCabecera = "D";
                        }
                        else if (res == 0)
                        {
                            idTipoIncidencia = mnuIncidencia.No_Valida;
                            strCabecera = "N";
                        }
                        else
                        {
                            // A decoded type still has to pass the zone or privilege check, which
                            // can overwrite idTipoIncidencia and strCabecera with a rejection
                            // while res keeps the type id.
                            if (oConfiguracion.objXMLConfig.idTipoControl == (int)mnuTipoControl.ControlZonas)
                            {
                                if (bVerificacionZonas == true)
                                {
                                    // Verifico si esta en la zona permitida
                                    VerificacionZonas(oConfiguracion.lsZonasPermitidas, lslZonasTipoDocumento);
                                }
                            }
                            else
                            {
                                // Verifico si el privilegio se encuentra dentro del tipodocumento
                                VerificacionPrivilegios(oConfiguracion.lsTipoDocumentoJornadaPrivilegio, res, oConfiguracion.idPrivilegioPermitido);
                            }
                        }
                    }
                    else
                    {
                        // Entrada Incorrecta
                        idTipoIncidencia = mnuIncidencia.Valida;
                        // Clients other than bTicket skip decoding. An unlisted code is marked
                        // Valida with header D and res -1, the same outcome as a decoder result of
                        // -1.
                        strCabecera = "D";
                        res = -1;
                    }
                }
                else
                {          // Es una entrada Valida
                    // Whitelisted code: res already holds its type id, and the zone or privilege
                    // check can still reject it without changing res.
                    if (oConfiguracion.objXMLConfig.idTipoControl == (int)mnuTipoControl.ControlZonas)
                    {
                        if (bVerificacionZonas == true)
                        {
                            // Verifico la Zonas
                            VerificacionZonas(oConfiguracion.lsZonasPermitidas, lslZonasTipoDocumento);
                        }
                    }
                    else
                    {
                        // Verifico si el privilegio se encuentra dentro del tipodocumento
                        VerificacionPrivilegios(oConfiguracion.lsTipoDocumentoJornadaPrivilegio, res, oConfiguracion.idPrivilegioPermitido);
                    }
                }
                return res;
            }
            catch
            {
                // Any exception returns 0 and leaves in place whatever fields were set before it.
                return 0;
            }
        }

        /// <summary>
        /// Dependiendo si el privilegio esta permitido esta definra o no la validez del acceso
        /// </summary>
        private void VerificacionPrivilegios(List<CTipoDocumentoJornadaPrivilegio> lsTipoDocumentoJornadaPrivilegios, int idTipoDocumento, int idPrivilegioPermitido)
        {
            // The document type passes only if one of its privilege rows names
            // idPrivilegioPermitido. On a match, that privilege goes into oAcceso and the row's
            // repeat-control flag replaces bControlRepetidos. No match, or no rows at all for the
            // type, marks the access No_Valida with header N. For example, type 5 linked to
            // privileges 1 and 3 passes when the permitted privilege is 3 and is rejected when it
            // is 2.
            List<CTipoDocumentoJornadaPrivilegio> lsTipoDocJorPriv = ObtenerPrivilegiosByIdTipoDocumento(idTipoDocumento, lsTipoDocumentoJornadaPrivilegios);
            if (lsTipoDocJorPriv != null && lsTipoDocJorPriv.Count() > 0)
            {
                foreach (CTipoDocumentoJornadaPrivilegio moTipoDocumentoJP in lsTipoDocJorPriv)
                {
                    if (moTipoDocumentoJP.idPrivilegio == idPrivilegioPermitido)
                    {
                        oAcceso.idPrivilegio = idPrivilegioPermitido;
                        bControlRepetidos = moTipoDocumentoJP.bControlRepetidos;
                        return;
                    }
                }
            }
            idTipoIncidencia = mnuIncidencia.No_Valida;
            strCabecera = "N";
        }

        private List<CTipoDocumentoJornadaPrivilegio> ObtenerPrivilegiosByIdTipoDocumento(int idTipoDocumento, List<CTipoDocumentoJornadaPrivilegio> lsTipoDocumentoJornadaPrivilegio)
        {
            // Linear filter over the in-memory list. ToList makes a new list, so the caller gets
            // an empty list rather than null when nothing matches; a null source list throws.
            var oLsRes = from oTipoDocJorPriv in lsTipoDocumentoJornadaPrivilegio where oTipoDocJorPriv.idTipoDocumento == idTipoDocumento select oTipoDocJorPriv;
            if (oLsRes != null) return oLsRes.ToList();
            return null;
        }

        /// <summary>
        /// Verifica la puerta del idTipoDcumento y si esta no esta disponible mranda un mensaje
        /// </summary>
        /// <param name="lsZonasPermitidas"></param>
        /// <param name="lslZonasTipoDocumento"></param>
        private void VerificacionZonas(List<CZonas> lsZonasPermitidas, List<CZonasTipoDocumento> lslZonasTipoDocumento)
        {
            // The check runs only when oAcceso.idZona is above 0, which the lookups set only for a
            // document type with exactly one zone. It also passes without a check when either list
            // is null or empty.
            if (oAcceso.idZona > 0)
            {
                // The single & evaluates both null tests, and the && keeps the Count calls from
                // running on a null list.
                if ((lslZonasTipoDocumento != null & lsZonasPermitidas != null) && (
                        lslZonasTipoDocumento.Count > 0 & lsZonasPermitidas.Count > 0))
                {
                    if (!EvaluacionZonasPermitidas(lsZonasPermitidas, lslZonasTipoDocumento))
                    {
                        idTipoIncidencia = mnuIncidencia.PuertaErronea;
                        strCabecera = "P";
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Evalua si una zona existe en una Lista Obtenida
        /// </summary>
        private bool EvaluacionZonasPermitidas(List<CZonas> lsZonasPermitidas, List<CZonasTipoDocumento> plsZonasTipoDocumento)
        {
            // Returns true as soon as any allowed zone appears among the document type's zones.
            // For example, allowed zones {2, 7} against document zones {7, 9} give true at zone 7,
            // and allowed {2} alone gives false. It scans the document zones once per allowed
            // zone.
            bool bRet = false;

            foreach (CZonas moZona in lsZonasPermitidas)
            {
                var oLZonasTD = from oZonaTipoDoc in plsZonasTipoDocumento
                                where oZonaTipoDoc.idZona == moZona.idZona
                                select oZonaTipoDoc;

                if (oLZonasTD != null && oLZonasTD.Count() > 0)
                {
                    bRet = true;
                    break;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Se decodifica el codigo de Barras en el retorno se envia un -1 si es un codge válido pero no se encuentra en la
        /// base de datos, esto debido a que se presentara una entrada valida con listado, Pero no se obtiene ninguna información
        /// para poderlo hacer valido, cuando un codigo tiene un código completamente incorrecto, este no se decodifica y
        /// se compruba primero con una expresión regula, en este caso se retorna un cero. Es importante recordar que la
        /// decodificacion no compreueba la validez de los datos, solo son utilizados para buscar en el tipo de documentoJornada
        /// </summary>
        /// <param name="lslZonasTipoDocumento"></param>
        /// <returns></returns>

        private int DecodificaCodigo(ref List<CZonasTipoDocumento> lslZonasTipoDocumento, List<CTipoDocumentoJornada> lsTipoDocumentoJornada)
        {
            // Chooses the path by length. A 25-character code is taken as a bTicket code directly.
            // A 28-character code starting with BTK has the prefix removed, leaving 25. Any other
            // code returns -1. Both bTicket paths must pass VerificacionCRC_bTicket before the
            // fields are matched against the programming; a failed check, or any exception, gives
            // 0.
            CEntrada oEntrada = new CEntrada();
            int iRet = 0;
            try
            {
                iRet = 0;
                if (oAcceso.Codigo.Length == 25)
                {
                    if (VerificacionCRC_bTicket(oAcceso.Codigo))
                    {
                        oEntrada = ObtenerEntradabTicket();
                        iRet = ObtenerTipoDocumentoLeido(oEntrada, ref lslZonasTipoDocumento, lsTipoDocumentoJornada);
                    }
                    else
                    {
                        // El codigo esta mal
                        iRet = 0;
                    }
                }
                else
                {
                    // The length test runs first via &&, so Substring(0, 3) is only reached on a
                    // 28-character code.
                    if (oAcceso.Codigo.Length == 28 && (oAcceso.Codigo.Substring(0, 3)) == "BTK")
                    {
                        string stCodigo = oAcceso.Codigo.Substring(3);
                        if (VerificacionCRC_bTicket(stCodigo))
                        {
                            oEntrada = ObtenerEntradabTicket(stCodigo);
                            iRet = ObtenerTipoDocumentoLeido(oEntrada, ref lslZonasTipoDocumento, lsTipoDocumentoJornada);
                        }
                        else
                        {
                            // El codigo esta mal
                            iRet = 0;
                        }
                    }
                    else
                    {
                        // No es el formato Navisión, pero es valido se reotrna -1 para
                        // un Listado de documento valido, pero solo con busqueda de datos guardados localmente
                        iRet = -1;
                    }
                }
            }
            catch
            {
            }

            return iRet;
        }

        /// <summary>
        /// Reads fixed positions of oAcceso.Codigo: Zona from 0-2, Sesion from 3-5, and a date
        /// built from year digits 7-10, month 11-12 and day 13-14; position 6 is not read.
        /// Non-digit or out-of-range date parts throw, since there is no catch here.
        /// </summary>
        private CEntrada ObtenerEntradaNavision22(string codigo)
        {
            CEntrada oEntrada = new CEntrada();
            oEntrada.Codigo = oAcceso.Codigo;
            oEntrada.Codigo_claro = oEntrada.Codigo;
            oEntrada.Operador = "NAV";
            oEntrada.Zona = oEntrada.Codigo_claro.Substring(0, 3);
            oEntrada.Sesion = oEntrada.Codigo_claro.Substring(3, 3);
            oEntrada.Fecha = new DateTime(int.Parse(oEntrada.Codigo_claro.Substring(7, 4)), int.Parse(oEntrada.Codigo_claro.Substring(11, 2)), int.Parse(oEntrada.Codigo_claro.Substring(13, 2)));
            return oEntrada;
        }

        /// <summary>
        /// After OrdenarCodigoBarrasCCALGIR24, the reordered text supplies Sesion at 0-1, Dia at
        /// 10-19, Pase at 20, Evento at 21-22 and Zona at 23. Dia is shown in Etiqueta as three
        /// pairs split by slashes and two pairs split by a colon. A Pase of 1 allows one access;
        /// otherwise Evento is parsed as the access count. Failures inside the try leave the label
        /// or the count unchanged.
        /// </summary>
        private CEntrada ObtenerEntradaCCALGIR24(string codigo)
        {
            CEntrada oEntrada = new CEntrada();
            oEntrada.Codigo = codigo;
            oEntrada.Codigo_claro = OrdenarCodigoBarrasCCALGIR24(codigo);
            oEntrada.Operador = "CCG";
            oEntrada.Dia = oEntrada.Codigo_claro.Substring(10, 10);
            oEntrada.Pase = oEntrada.Codigo_claro.Substring(20, 1);
            oEntrada.Evento = oEntrada.Codigo_claro.Substring(21, 2);
            oEntrada.Zona = oEntrada.Codigo_claro.Substring(23, 1);
            oEntrada.Sesion = oEntrada.Codigo_claro.Substring(0, 2);
            try
            {
                Etiqueta = "Ticket para: "
                    + oEntrada.Dia.Substring(0, 2) + "/"
                    + oEntrada.Dia.Substring(2, 2) + "/"
                    + oEntrada.Dia.Substring(4, 2) + "  "
                    + oEntrada.Dia.Substring(6, 2) + ":"
                    + oEntrada.Dia.Substring(8, 2);
                if (oEntrada.Pase == "1")
                {
                    oAcceso.numAccesos = 1;
                }
                else
                {
                    oAcceso.numAccesos = int.Parse(oEntrada.Evento);
                }
            }
            catch
            {
            }
            return oEntrada;
        }

        /// <summary>
        /// Fields are read from the code as given: Sesion 0-1, Dia 7-11, Pase 12, Evento 13-14,
        /// Zona 15. The first Dia digit is compared with today's DayOfWeek, where Sunday is 0. The
        /// resulting day offset becomes a day, month and two-digit year prefix that replaces that
        /// digit.
        /// </summary>
        private CEntrada ObtenerEntradaCCALGIR16(string codigo)
        {
            int dif = 0;
            string sFecha = string.Empty;
            CEntrada oEntrada = new CEntrada();
            oEntrada.Codigo = codigo;
            oEntrada.Codigo_claro = codigo;
            oEntrada.Operador = "CCG";
            oEntrada.Dia = oEntrada.Codigo_claro.Substring(7, 5);
            oEntrada.Pase = oEntrada.Codigo_claro.Substring(12, 1);
            oEntrada.Evento = oEntrada.Codigo_claro.Substring(13, 2);
            oEntrada.Zona = oEntrada.Codigo_claro.Substring(15, 1);
            oEntrada.Sesion = oEntrada.Codigo_claro.Substring(0, 2);
            // For example, a first Dia digit of 3 on a Monday (1) gives dif 2, two days ahead; a
            // digit of 1 on a Wednesday (3) gives -2, a date earlier in the week. A difference of
            // 7 is folded to 0. A non-digit first character throws here, outside the try.
            dif = (int.Parse(oEntrada.Dia.Substring(0, 1))) - Convert.ToInt32(DateTime.Now.DayOfWeek);
            if (dif == 7) { dif = 0; }
            // The six characters dd, MM and yy, followed by the remaining four Dia characters,
            // give the ten characters that the label code below slices.
            sFecha = DateTime.Now.AddDays(dif).Day.ToString("00") + DateTime.Now.AddDays(dif).Month.ToString("00") + DateTime.Now.AddDays(dif).Year.ToString("0000").Substring(2, 2);
            oEntrada.Dia = sFecha + oEntrada.Dia.Substring(1);
            try
            {
                Etiqueta = "Ticket para: "
                    + oEntrada.Dia.Substring(0, 2) + "/"
                    + oEntrada.Dia.Substring(2, 2) + "/"
                    + oEntrada.Dia.Substring(4, 2) + "  "
                    + oEntrada.Dia.Substring(6, 2) + ":"
                    + oEntrada.Dia.Substring(8, 2);

                // One access by default; when Pase is not 1, Evento becomes the count instead.
                oAcceso.numAccesos = 1;
                if (oEntrada.Pase != "1")
                {
                    oAcceso.numAccesos = int.Parse(oEntrada.Evento);
                }
            }
            catch
            {
            }
            return oEntrada;
        }

        /// <summary>
        /// Keeps the code unchanged with operator CCG and fills no other fields.
        /// </summary>
        private CEntrada ObtenerEntradaCCALGIR12(string codigo)
        {
            CEntrada oEntrada = new CEntrada();
            oEntrada.Codigo = codigo;
            oEntrada.Codigo_claro = codigo;
            oEntrada.Operador = "CCG";
            return oEntrada;
        }

        /// <summary>
        /// Reorders oAcceso.Codigo with OrdenarCodigoBarrasbTicket21 and reads Pase from 0-1,
        /// Evento as "0" plus 2-5 and Zona as "0" plus 6-7. Evento and Zona therefore come out with
        /// a leading zero added, not removed.
        /// </summary>
        private CEntrada ObtenerEntradabTicket21(string Codigo)
        {
            CEntrada oEntrada = new CEntrada();
            oEntrada.Codigo = oAcceso.Codigo;
            oEntrada.Codigo_claro = OrdenarCodigoBarrasbTicket21(oAcceso.Codigo);
            oEntrada.Operador = "BTK";
            oEntrada.Pase = oEntrada.Codigo_claro.Substring(0, 2);
            oEntrada.Evento = "0" + oEntrada.Codigo_claro.Substring(2, 4);
            oEntrada.Zona = "0" + oEntrada.Codigo_claro.Substring(6, 2);
            return oEntrada;
        }

        /// <summary>
        /// Slices the reordered 24 characters into Evento 0-1, Pase 2-5, Zona 6-8 and Dia 9-11,
        /// stripping leading zeros from each so they compare with the programming's codes as plain
        /// numbers in text. For example, a Pase slice of 0012 becomes 12, and 0000 becomes an empty
        /// string. Sesion is always 0 on this path.
        /// </summary>
        private CEntrada ObtenerEntradabTicket()
        {
            CEntrada oEntrada = new CEntrada()
            {
                Codigo = oAcceso.Codigo,
                Codigo_claro = OrdenarCodigoBarrasbTicket25(oAcceso.Codigo),
                Operador = "BTK"
            };
            oEntrada.Evento = oEntrada.Codigo_claro.Substring(0, 2).TrimStart('0');
            oEntrada.Pase = oEntrada.Codigo_claro.Substring(2, 4).TrimStart('0');
            oEntrada.Zona = oEntrada.Codigo_claro.Substring(6, 3).TrimStart('0');
            oEntrada.Dia = oEntrada.Codigo_claro.Substring(9, 3).TrimStart('0');
            oEntrada.Sesion = "0";
            return oEntrada;
        }

        /// <summary>
        /// Same slices for the code passed in on the BTK path, but Sesion comes from positions
        /// 22-23. When both are zeros the stripped result is empty and is replaced with 0, so the
        /// time-band check's int.Parse can read it.
        /// </summary>
        private CEntrada ObtenerEntradabTicket(string stCodigo)
        {
            CEntrada oEntrada = new CEntrada() { Codigo = stCodigo, Codigo_claro = OrdenarCodigoBarrasbTicket25(stCodigo), Operador = "BTK" };
            oEntrada.Evento = oEntrada.Codigo_claro.Substring(0, 2).TrimStart('0');
            oEntrada.Pase = oEntrada.Codigo_claro.Substring(2, 4).TrimStart('0');
            oEntrada.Zona = oEntrada.Codigo_claro.Substring(6, 3).TrimStart('0');
            oEntrada.Dia = oEntrada.Codigo_claro.Substring(9, 3).TrimStart('0');
            oEntrada.Sesion = oEntrada.Codigo_claro.Substring(22, 2).TrimStart('0');
            if (oEntrada.Sesion == string.Empty) { oEntrada.Sesion = "0"; }

            return oEntrada;
        }

        /// <summary>
        /// Copies 24 characters one by one and concatenates them in a fixed order. A string shorter
        /// than 24 characters throws ArgumentOutOfRangeException, and characters after index 23 are
        /// dropped.
        /// </summary>
        public static string OrdenarCodigoBarrasCCALGIR24(string pstrCodigoBarras)
        {
            int i = 0;
            string strRet = string.Empty;
            string strPos0 = string.Empty;
            string strPos1 = string.Empty;
            string strPos2 = string.Empty;
            string strPos3 = string.Empty;
            string strPos4 = string.Empty;
            string strPos5 = string.Empty;
            string strPos6 = string.Empty;
            string strPos7 = string.Empty;
            string strPos8 = string.Empty;
            string strPos9 = string.Empty;
            string strPos10 = string.Empty;
            string strPos11 = string.Empty;
            string strPos12 = string.Empty;
            string strPos13 = string.Empty;
            string strPos14 = string.Empty;
            string strPos15 = string.Empty;
            string strPos16 = string.Empty;
            string strPos17 = string.Empty;
            string strPos18 = string.Empty;
            string strPos19 = string.Empty;
            string strPos20 = string.Empty;
            string strPos21 = string.Empty;
            string strPos22 = string.Empty;
            string strPos23 = string.Empty;
            i = 0;
            strPos0 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos1 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos2 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos3 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos4 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos5 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos6 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos7 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos8 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos9 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos10 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos11 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos12 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos13 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos14 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos15 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos16 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos17 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos18 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos19 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos20 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos21 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos22 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos23 = pstrCodigoBarras.Substring(i, 1);
            // Output positions map to input positions as follows: out 0-3 from in 0-3, out 4-5
            // from 6-7, out 6-7 from 10-11, out 8-9 from 14-15, out 10-15 from 4, 5, 8, 9, 12, 13,
            // and out 16-23 from 16, 19, 17, 20, 22, 18, 21, 23. ObtenerEntradaCCALGIR24's slices
            // rely on this layout.
            strRet = strPos0 + strPos1 + strPos2 + strPos3 + strPos6 +
                     strPos7 + strPos10 + strPos11 + strPos14 + strPos15 +
                     strPos4 + strPos5 + strPos8 + strPos9 + strPos12 +
                     strPos13 + strPos16 + strPos19 + strPos17 + strPos20 +
                     strPos22 + strPos18 + strPos21 + strPos23;

            return strRet;
        }

        /// <summary>
        /// Reorders the first 24 of the 25 scanned characters into the layout the field slices
        /// expect; strPosN holds the character at index N. Every index up to 23 must exist, so a
        /// shorter string throws ArgumentOutOfRangeException.
        /// </summary>
        public static string OrdenarCodigoBarrasbTicket25(string pstrCodigoBarras)
        {
            int i = 0;
            string strRet = string.Empty;
            string strPos0 = string.Empty;
            string strPos1 = string.Empty;
            string strPos2 = string.Empty;
            string strPos3 = string.Empty;
            string strPos4 = string.Empty;
            string strPos5 = string.Empty;
            string strPos6 = string.Empty;
            string strPos7 = string.Empty;
            string strPos8 = string.Empty;
            string strPos9 = string.Empty;
            string strPos10 = string.Empty;
            string strPos11 = string.Empty;
            string strPos12 = string.Empty;
            string strPos13 = string.Empty;
            string strPos14 = string.Empty;
            string strPos15 = string.Empty;
            string strPos16 = string.Empty;
            string strPos17 = string.Empty;
            string strPos18 = string.Empty;
            string strPos19 = string.Empty;
            string strPos20 = string.Empty;
            string strPos21 = string.Empty;
            string strPos22 = string.Empty;
            string strPos23 = string.Empty;
            i = 0;
            strPos0 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos1 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos2 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos3 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos4 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos5 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos6 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos7 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos8 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos9 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos10 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos11 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos12 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos13 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos14 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos15 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos16 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos17 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos18 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos19 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos20 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos21 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos22 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos23 = pstrCodigoBarras.Substring(i, 1);
            // Output index k takes the input indices 4, 5, 9, 11, 13, 8, 3, 18, 16, 2, 12, 10, 15,
            // 1, 17, 6, 21, 20, 19, 22, 7, 14, 23, 0 in turn. So Evento (out 0-1) comes from
            // inputs 4 and 5, Pase (out 2-5) from 9, 11, 13, 8, Zona (out 6-8) from 3, 18, 16, Dia
            // (out 9-11) from 2, 12, 10, and Sesion (out 22-23) from 23 and 0.
            strRet = strPos4 + strPos5 + strPos9 + strPos11 + strPos13 + strPos8 + strPos3 + strPos18 + strPos16 + strPos2;
            strRet = strRet + strPos12 + strPos10 + strPos15 + strPos1 + strPos17 + strPos6 + strPos21 + strPos20;
            strRet = strRet + strPos19 + strPos22 + strPos7 + strPos14 + strPos23 + strPos0;
            return strRet;
        }

        /// <summary>
        /// Reads indices 0-19, so it needs at least 20 characters. It emits them in the order 3, 4,
        /// 7, 9, 11, 6, 2, 15, 13, 1, 10, 8, 12, 0, 14, 5, 18, 17, 16, 19, which is the layout
        /// ObtenerEntradabTicket21 slices.
        /// </summary>
        private string OrdenarCodigoBarrasbTicket21(string pstrCodigoBarras)
        {
            int i = 0;
            string strRet = string.Empty;
            string strPos0 = string.Empty;
            string strPos1 = string.Empty;
            string strPos2 = string.Empty;
            string strPos3 = string.Empty;
            string strPos4 = string.Empty;
            string strPos5 = string.Empty;
            string strPos6 = string.Empty;
            string strPos7 = string.Empty;
            string strPos8 = string.Empty;
            string strPos9 = string.Empty;
            string strPos10 = string.Empty;
            string strPos11 = string.Empty;
            string strPos12 = string.Empty;
            string strPos13 = string.Empty;
            string strPos14 = string.Empty;
            string strPos15 = string.Empty;
            string strPos16 = string.Empty;
            string strPos17 = string.Empty;
            string strPos18 = string.Empty;
            string strPos19 = string.Empty;
            i = 0;
            strPos0 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos1 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos2 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos3 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos4 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos5 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos6 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos7 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos8 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos9 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos10 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos11 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos12 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos13 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos14 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos15 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos16 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos17 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos18 = pstrCodigoBarras.Substring(i, 1);
            i++;
            strPos19 = pstrCodigoBarras.Substring(i, 1);
            strRet = strPos3 + strPos4 + strPos7 + strPos9 + strPos11 + strPos6;
            strRet = strRet + strPos2 + strPos15 + strPos13 + strPos1 + strPos10 + strPos8;
            strRet = strRet + strPos12 + strPos0 + strPos14 + strPos5 + strPos18 + strPos17 + strPos16 + strPos19;
            return strRet;
        }

        /// <summary>
        /// Returns the id of the first non-list document type whose five field patterns and
        /// operator match the decoded entry, or 0 if none does. A pattern matches its exact value,
        /// or anything when it begins with "**"; operator codes are compared after trimming. For
        /// example, a type with codigoEvento 7, codigoZona 3, codigoSesion 0, "**" for Pase and
        /// Dia, and operator BTK matches an entry with Evento 7, Zona 3, Sesion 0 and any Pase and
        /// Dia.
        /// </summary>
        private int ObtenerTipoDocumentoLeido(CEntrada oEntrada, ref List<CZonasTipoDocumento> pslZonasTipoDocumento, List<CTipoDocumentoJornada> lsTipoDocumentoJornada)
        {
            try
            {
                oAcceso.bReplica = false;
                bListaServer = false;
                foreach (CTipoDocumentoJornada moTipoDocumentoJornada in lsTipoDocumentoJornada)
                {
                    if (moTipoDocumentoJornada.bLista == false)
                    {
                        // The non-short-circuit & and | evaluate every comparison, so a null
                        // pattern field throws even when an earlier test already failed. The catch
                        // then returns 0 for the whole search.
                        if ((moTipoDocumentoJornada.codigoEvento == oEntrada.Evento | moTipoDocumentoJornada.codigoEvento.IndexOf("**") == 0) &
                            (moTipoDocumentoJornada.codigoSesion == oEntrada.Sesion | moTipoDocumentoJornada.codigoSesion.IndexOf("**") == 0) &
                            (moTipoDocumentoJornada.codigoPase == oEntrada.Pase | moTipoDocumentoJornada.codigoPase.IndexOf("**") == 0) &
                            (moTipoDocumentoJornada.codigoZona == oEntrada.Zona | moTipoDocumentoJornada.codigoZona.IndexOf("**") == 0) &
                            (moTipoDocumentoJornada.codigoDia == oEntrada.Dia | moTipoDocumentoJornada.codigoDia.IndexOf("**") == 0) &
                              moTipoDocumentoJornada.CodigoOperador.Trim() == oEntrada.Operador.Trim())
                        {
                            // When a time band is configured, a nonzero Sesion must equal its
                            // codigoFranja; otherwise the search ends with 0 at once, without
                            // trying later types.
                            if (App.oConfiguracion.oFranja != null)
                                if (App.oConfiguracion.oFranja.codigoFranja != int.Parse(oEntrada.Sesion) && int.Parse(oEntrada.Sesion) != 0)
                                    return 0;

                            // From here the matched type's settings are copied into the shared
                            // state before the date check. A code rejected below for its date
                            // therefore still leaves these values set.
                            oAcceso.bReplica = moTipoDocumentoJornada.bReplica;
                            bListaServer = moTipoDocumentoJornada.bListaServer;
                            // Verifico las potenciales zonas del TipoDocumento
                            using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
                            {
                                pslZonasTipoDocumento = _DACZonasTipoDocumento.GetZonasTipoDocumento(moTipoDocumentoJornada.idTipoDocumento);
                            }
                            bControlRepetidos = moTipoDocumentoJornada.bControlRepetidos;
                            oAcceso.idZona = 0;
                            idTipoSonidoValido = moTipoDocumentoJornada.idTipoProducto;
                            // A label already parsed from the code by ObtenerEtiquetaQRGallezo
                            // takes precedence over the type's label.
                            if (!DescripcionEspecial)
                            {
                                Etiqueta = moTipoDocumentoJornada.Etiqueta;
                            }
                            NumAccesosPorLectura = moTipoDocumentoJornada.numAccesos;
                            oAcceso.numAccesos = moTipoDocumentoJornada.numAccesos;
                            if (pslZonasTipoDocumento != null && pslZonasTipoDocumento.Count == 1)
                            {
                                oAcceso.idZona = pslZonasTipoDocumento[0].idZona;
                            }
                            iConexionOperador = moTipoDocumentoJornada.ConexionOperador;
                            // With bVerificarFecha, the entry's Fecha must fall on today's date;
                            // otherwise 0 is returned even though the type matched.
                            if (moTipoDocumentoJornada.bVerificarFecha)
                            {
                                if (oEntrada.Fecha.Date == DateTime.Now.Date)
                                {
                                    return moTipoDocumentoJornada.idTipoDocumento;
                                }
                                else
                                {
                                    return 0;
                                }
                            }
                            else
                            {
                                return moTipoDocumentoJornada.idTipoDocumento;
                            }
                        }
                    }
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Alternative matcher keyed on CTipoDocumentoJornada3.longitudCodigo against the code
        /// length. For 24 characters, idTipoProducto plus one must equal Pase, and numCaja must
        /// equal Sesion or be exactly "**". For 12 or 13 characters, the first type of that length
        /// matches with no further test. For 16 characters, idTipoProducto plus one must equal
        /// Pase. No match gives 0, and so does any exception, such as int.Parse on a non-numeric
        /// Pase.
        /// </summary>
        private int ObtenerTipoDocumentoLeido(CEntrada oEntrada, ref List<CZonasTipoDocumento> pslZonasTipoDocumento, NegConfiguracion oConfiguracion)
        {
            try
            {
                foreach (CTipoDocumentoJornada3 moTipoDocumentoJornada in oConfiguracion.lsTipoDocumentoJornada3)
                {
                    if (moTipoDocumentoJornada.longitudCodigo == oEntrada.Codigo.Length)
                    {
                        if (moTipoDocumentoJornada.longitudCodigo == 24)
                        {
                            if (moTipoDocumentoJornada.idTipoProducto + 1 == int.Parse(oEntrada.Pase) & (moTipoDocumentoJornada.numCaja == oEntrada.Sesion | moTipoDocumentoJornada.numCaja == "**"))
                            {
                                using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
                                {
                                    pslZonasTipoDocumento = _DACZonasTipoDocumento.GetZonasTipoDocumento(moTipoDocumentoJornada.idTipoDocumento);
                                }
                                bControlRepetidos = moTipoDocumentoJornada.bControlRepetidos;
                                oAcceso.idZona = 0;
                                if (!DescripcionEspecial)
                                {
                                    // The type label goes in front of the label the decoder built:
                                    // type label T and decoder label L give "(T) L".
                                    if (Etiqueta.Length > 0)
                                    {
                                        Etiqueta = "(" + moTipoDocumentoJornada.Etiqueta + ") " + Etiqueta;
                                    }
                                    else
                                    {
                                        Etiqueta = moTipoDocumentoJornada.Etiqueta;
                                    }
                                }
                                // numAccesos here comes from the decoder, which sets it from Pase
                                // and Evento, not from the type.
                                NumAccesosPorLectura = oAcceso.numAccesos;
                                bConsultaValidezServer = moTipoDocumentoJornada.bConsultaValidezServer;
                                // In reader mode 1, a type without a server validity check is
                                // accepted only when iEnRango is 1. Otherwise 0 is returned, after
                                // the settings above have already been applied.
                                if (!bConsultaValidezServer)
                                {
                                    if (iEnRango != 1 && oConfiguracion.objXMLConfig.iLectorModo == 1)
                                    {
                                        return 0;
                                    }
                                }
                                if (pslZonasTipoDocumento != null && pslZonasTipoDocumento.Count == 1)
                                {
                                    oAcceso.idZona = pslZonasTipoDocumento[0].idZona;
                                }
                                return moTipoDocumentoJornada.idTipoDocumento;
                            }
                        }
                        else
                        {
                            if (moTipoDocumentoJornada.longitudCodigo == 12 || moTipoDocumentoJornada.longitudCodigo == 13)
                            {
                                using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
                                {
                                    pslZonasTipoDocumento = _DACZonasTipoDocumento.GetZonasTipoDocumento(moTipoDocumentoJornada.idTipoDocumento);
                                }
                                bControlRepetidos = moTipoDocumentoJornada.bControlRepetidos;
                                oAcceso.idZona = 0;
                                if (!DescripcionEspecial)
                                {
                                    Etiqueta = moTipoDocumentoJornada.Etiqueta;
                                }
                                // 12-character codes get 0 accesses per read and 13-character
                                // codes get 1.
                                NumAccesosPorLectura = 0;
                                if (moTipoDocumentoJornada.longitudCodigo == 13)
                                {
                                    NumAccesosPorLectura = 1;
                                }
                                bConsultaValidezServer = moTipoDocumentoJornada.bConsultaValidezServer;
                                if (pslZonasTipoDocumento != null && pslZonasTipoDocumento.Count == 1)
                                {
                                    oAcceso.idZona = pslZonasTipoDocumento[0].idZona;
                                }
                                return moTipoDocumentoJornada.idTipoDocumento;
                            }
                            else
                            {
                                if (moTipoDocumentoJornada.longitudCodigo == 16)
                                {
                                    if (moTipoDocumentoJornada.idTipoProducto + 1 == int.Parse(oEntrada.Pase))
                                    {
                                        using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
                                        {
                                            pslZonasTipoDocumento = _DACZonasTipoDocumento.GetZonasTipoDocumento(moTipoDocumentoJornada.idTipoDocumento);
                                        }
                                        bControlRepetidos = moTipoDocumentoJornada.bControlRepetidos;
                                        oAcceso.idZona = 0;
                                        if (!DescripcionEspecial)
                                        {
                                            if (Etiqueta.Length > 0)
                                            {
                                                Etiqueta = "(" + moTipoDocumentoJornada.Etiqueta + ") " + Etiqueta;
                                            }
                                            else
                                            {
                                                Etiqueta = moTipoDocumentoJornada.Etiqueta;
                                            }
                                        }
                                        // When the type's idTipoProducto plus one is 2, Evento is
                                        // parsed as the number of accesses; any other value allows
                                        // one. For example, idTipoProducto 1 with Evento 05 gives
                                        // numAccesos 5.
                                        if (moTipoDocumentoJornada.idTipoProducto + 1 == 2)
                                        {
                                            oAcceso.numAccesos = int.Parse(oEntrada.Evento);
                                        }
                                        else
                                        {
                                            oAcceso.numAccesos = 1;
                                        }
                                        NumAccesosPorLectura = oAcceso.numAccesos;
                                        bConsultaValidezServer = moTipoDocumentoJornada.bConsultaValidezServer;
                                        if (!bConsultaValidezServer)
                                        {
                                            if (iEnRango != 1 && oConfiguracion.objXMLConfig.iLectorModo == 1)
                                            {
                                                return 0;
                                            }
                                        }
                                        if (pslZonasTipoDocumento != null && pslZonasTipoDocumento.Count == 1)
                                        {
                                            oAcceso.idZona = pslZonasTipoDocumento[0].idZona;
                                        }
                                        return moTipoDocumentoJornada.idTipoDocumento;
                                    }
                                }
                            }
                        }
                    }
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Compreuba si el codigo entregado por el operador es valido y si está dentro de la programación
        /// si pertenece a algún tipo de documento
        /// </summary>
        /// <param name="lsTipoDocumentoJornada"></param>
        private bool BuscarOperadorSELLAProgramacion(List<CTipoDocumentoJornada> lsTipoDocumentoJornada)
        {
            // Returns true when any non-list document type has exactly stCodOperadorSella as its
            // operator code. Unlike the field matcher, no trimming is applied, so padded codes do
            // not match.
            foreach (CTipoDocumentoJornada moTipoDocumentoJornada in lsTipoDocumentoJornada)
            {
                if (moTipoDocumentoJornada.bLista == false)
                {
                    if (moTipoDocumentoJornada.CodigoOperador == stCodOperadorSella)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a single character 0-9 or A-F to 0-15. Anything else gives -1, including lowercase
        /// a-f and strings longer than one character.
        /// </summary>
        private int ObtenerValorHEXaDEC(string caracter)
        {
            int iValor = 0;
            switch (caracter)
            {
                case "0":
                    iValor = 0;
                    break;

                case "1":
                    iValor = 1;
                    break;

                case "2":
                    iValor = 2;
                    break;

                case "3":
                    iValor = 3;
                    break;

                case "4":
                    iValor = 4;
                    break;

                case "5":
                    iValor = 5;
                    break;

                case "6":
                    iValor = 6;
                    break;

                case "7":
                    iValor = 7;
                    break;

                case "8":
                    iValor = 8;
                    break;

                case "9":
                    iValor = 9;
                    break;

                case "A":
                    iValor = 10;
                    break;

                case "B":
                    iValor = 11;
                    break;

                case "C":
                    iValor = 12;
                    break;

                case "D":
                    iValor = 13;
                    break;

                case "E":
                    iValor = 14;
                    break;

                case "F":
                    iValor = 15;
                    break;

                default:
                    return -1;
            }
            return iValor;
        }

        /// <summary>
        /// Same table, with pos added to a recognised digit; an unknown character still returns -1,
        /// without pos. For example, pos 3 and B give 14.
        /// </summary>
        private int ObtenerValorHEXaDECmasPOS(int pos, string caracter)
        {
            int iValor = 0;
            switch (caracter)
            {
                case "0":
                    iValor = 0;
                    break;

                case "1":
                    iValor = 1;
                    break;

                case "2":
                    iValor = 2;
                    break;

                case "3":
                    iValor = 3;
                    break;

                case "4":
                    iValor = 4;
                    break;

                case "5":
                    iValor = 5;
                    break;

                case "6":
                    iValor = 6;
                    break;

                case "7":
                    iValor = 7;
                    break;

                case "8":
                    iValor = 8;
                    break;

                case "9":
                    iValor = 9;
                    break;

                case "A":
                    iValor = 10;
                    break;

                case "B":
                    iValor = 11;
                    break;

                case "C":
                    iValor = 12;
                    break;

                case "D":
                    iValor = 13;
                    break;

                case "E":
                    iValor = 14;
                    break;

                case "F":
                    iValor = 15;
                    break;

                default:
                    return -1;
            }
            return iValor + pos;
        }

        /// <summary>
        /// Adds each character's hex value plus its 1-based position, for every character except
        /// the last, and compares the sum modulo 16 with the last character's hex value. For
        /// example, "12" followed by a check character gives 1+1 = 2 and 2+2 = 4, a sum of 6, so
        /// the check character must be 6. An unknown character makes the result false, and an empty
        /// string throws inside the try and gives false.
        /// </summary>
        private bool VerificacionCRC(string codigo)
        {
            int iValor = 0;
            int iSuma = 0;
            bool bRet = false;
            try
            {
                bRet = false;
                for (int i = 0; i <= codigo.Length - 2; i++)
                {
                    iValor = ObtenerValorHEXaDECmasPOS(i + 1, codigo.Substring(i, 1));
                    if (iValor == -1)
                    {
                        return false;
                    }
                    else
                    {
                        iSuma = iSuma + iValor;
                    }
                }
                if (iSuma % 16 == ObtenerValorHEXaDECmasPOS(0, codigo.Substring(codigo.Length - 1, 1)))
                {
                    bRet = true;
                }
            }
            catch
            {
            }
            return bRet;
        }

        private bool VerificacionCRC_CCALGIR(string codigo)
        {
            //Comentario sobre cuales son los pos par e impar
            //    0123456789abcdefgh
            //    00182812320000412A
            //   n[0]+n[2]+n[4]+n[6]+n[8]+n[10]+n[12]+n[14]+n[16]*3+n[1]+n[3]+n[5]+n[7]+n[9]+n[11]+n[13]+n[15]+n[16], y a eso le aplican un módulo 10.
            int iValor = 0;
            int iSuma = 0;
            int iTotal = 0;
            bool bRet = false;
            try
            {
                bRet = false;
                // Characters at even indices are summed and tripled, odd ones are added once, and
                // the last character is the check digit, which is not summed. For example, "1234"
                // plus a check digit gives (1+3)×3 + (2+4) = 18, then 10 − 8 = 2, so the check
                // digit must be 2. A total ending in 0 gives 10, which is folded to 0.
                for (int i = 0; i <= codigo.Length - 2; i++)
                {
                    if (i % 2 == 0)
                    {
                        // int.Parse throws on a non-digit, and the catch turns that into false.
                        iValor = iValor + int.Parse(codigo.Substring(i, 1));
                    }
                    else
                    {
                        iSuma = iSuma + int.Parse(codigo.Substring(i, 1));
                    }
                }
                iValor = iValor * 3;

                iTotal = iValor + iSuma;

                int res = 10 - iTotal % 10;
                if (res == 10) { res = 0; }
                if (res == int.Parse(codigo.Substring(codigo.Length - 1, 1)))
                {
                    bRet = true;
                }
            }
            catch
            {
            }

            return bRet;
        }

        /// <summary>
        /// Same weighting as VerificacionCRC_CCALGIR, but the summed characters are read as hex
        /// values, while the check digit must still be a decimal digit. For example, "1A3" plus a
        /// check digit gives (1+3)×3 + 10 = 22, then 10 − 2 = 8, so the last character must be 8.
        /// An unrecognised character adds -1 to its sum rather than failing the check.
        /// </summary>
        private bool VerificacionCRC_bTicket(string codigo)
        {
            int iValor = 0;
            int iSuma = 0;
            int iTotal;
            bool bRet = false;
            try
            {
                bRet = false;
                for (int i = 0; i <= codigo.Length - 2; i++)
                {
                    if (i % 2 == 0)
                    {
                        iValor = iValor + ObtenerValorHEXaDEC(codigo.Substring(i, 1));
                    }
                    else
                    {
                        iSuma = iSuma + ObtenerValorHEXaDEC(codigo.Substring(i, 1));
                    }
                }
                iValor = iValor * 3;
                iTotal = iValor + iSuma;
                int res = 10 - iTotal % 10;
                if (res == 10) { res = 0; }
                // A non-digit last character makes int.Parse throw, and the catch returns false.
                if (res == int.Parse(codigo.Substring(codigo.Length - 1, 1)))
                {
                    bRet = true;
                }
            }
            catch
            {
            }

            return bRet;
        }

        /// <summary>
        /// Si el idTipoDocumento se encuentra retorna la Zona a la que pertenece este, de lo contrario retorna 0
        /// </summary>
        /// <param name="idTipoDocumento"></param>
        public static int ObtenerZonaTipoDocumento(int idTipoDocumento)
        {
            // Returns the idZona of the first zone linked to the document type, or 0 when it has
            // none. There is no catch, so a database error, or a null list that makes the query
            // throw, reaches the caller.
            List<CZonasTipoDocumento> oZonasTipoDocumento;
            System.Collections.Generic.IEnumerable<CZonasTipoDocumento> oLZonas;

            using (DACZonasTipoDocumento _DACZonasTipoDocumento = new DACZonasTipoDocumento())
            {
                oZonasTipoDocumento = _DACZonasTipoDocumento.GetZonasTipoDocumento(idTipoDocumento);
            }

            oLZonas = from oZonaTipoDoc in oZonasTipoDocumento
                      where oZonaTipoDoc.idTipoDocumento == idTipoDocumento
                      select oZonaTipoDoc;

            if (oLZonas != null && oLZonas.Count() > 0)
            {
                return oLZonas.First().idZona;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the description of the configured zone with that id, or an empty string when
        /// none matches.
        /// </summary>
        public static string ObtenerPuertasDocumentoLeido(long idZona, NegConfiguracion oConfiguracion)
        {
            var oLsRes = from moZona in oConfiguracion.lsZonas where moZona.idZona == idZona select moZona;
            if (oLsRes != null)
            {
                if (oLsRes.Count() == 0) { return string.Empty; }
                else { return oLsRes.First().Descripcion; }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first programmed document type with that id, or null when none matches.
        /// </summary>
        public static CTipoDocumentoJornada ObtenerTipoDocumento(long idTipoDocumento, NegConfiguracion oConfiguracion)
        {
            var oLRes = from moTipoDocumento in oConfiguracion.lsTipoDocumentoJornada
                        where moTipoDocumento.idTipoDocumento == idTipoDocumento
                        select moTipoDocumento;
            if (oLRes != null)
            {
                if (oLRes.Count() == 0) { return null; }
                else { return oLRes.First(); }
            }
            return null;
        }

        /// <summary>
        /// Splits the trimmed code into a numeric body and a final check character, and compares
        /// that character with RutDigito of the body. The body must parse as a whole number, so a
        /// hyphen or dots make Convert throw and the result false. The comparison is exact, so a
        /// lowercase k fails. For example, 123456785 passes because RutDigito(12345678) is 5.
        /// </summary>
        public static bool VerificaRUTChile(string codigo)
        {
            bool bCorrecto = false;
            try
            {
                bCorrecto = false;
                codigo = codigo.Trim();
                if (RutDigito(Convert.ToInt64(codigo.Substring(0, codigo.Length - 1))) == codigo.Substring(codigo.Length - 1, 1))
                    {
                        bCorrecto = true;
                    }
                
            }
            catch
            {
            }
            return bCorrecto;
        }

        //Calculo de Digito Verificador Rut Chile
        public static string RutDigito(Int64 Rut)
        {
            // Multiplies the digits from the right by 2, 3, 4, 5, 6, 7 and then starts again at 2,
            // sums the products, and subtracts the sum modulo 11 from 11; 10 becomes K and 11
            // becomes 0. For example, 12345678 gives 16+21+24+25+24+21+4+3 = 138; 138 mod 11 is 6,
            // and 11 − 6 = 5.
            string sDigito = null;
            Int64 Contador = 0;
            Int64 Multiplo = 0;
            Int64 Acumulador = 0;

            Contador = 2;
            Acumulador = 0;
            // A Rut of 0 skips the loop, so the sum is 0, Digito is 11 and the result is 0.
            while (Rut != 0)
            {
                Multiplo = ((Rut % 10) * Contador);
                Acumulador = Acumulador + Multiplo;
                Rut = (Rut / 10);
                Contador = Contador + 1;
                if (Contador == 8)
                {
                    Contador = 2;
                }
            }
            Int64 Digito = 11 - (Acumulador % 11);
            sDigito = Convert.ToString(Digito);
            if (Digito == 10)
            {
                sDigito = "K";
            }
            if (Digito == 11)
            {
                sDigito = "0";
            }
            return sDigito;
        }

        /// <summary>
        /// Splits oAcceso.Codigo on the characters of "#L#". String.Split treats them as separate
        /// separators, so every "#" and every "L" splits on its own. The first piece becomes the
        /// code, and pieces at indices 2, 4, 6 and so on are appended to Etiqueta, each followed by
        /// a line break. bDescripcionEspecial is set first, so later type matching keeps this
        /// label.
        /// </summary>
        private void ObtenerEtiquetaQRGallezo()
        {
            string[] aTextos = null;
            string sEtiqueta = "#L#";
            int x;

            bDescripcionEspecial = true;
            aTextos = oAcceso.Codigo.Split(sEtiqueta.ToCharArray());
            oAcceso.Codigo = aTextos[0];
            if (aTextos.Count() >= 3)
            {
                x = 2;
                while (x <= (aTextos.Count()) - 1)
                {
                    // Appends to any label already present instead of replacing it.
                    Etiqueta = Etiqueta + aTextos[x] + "\r\n";
                    x = x + 2;
                }
            }
        }

        /*Para mostrar accesos locales*/
        public List<CAccesos> GetAccesos()
        {
            // Returns every row the DAC gives, and exceptions propagate to the caller.
            List<CAccesos> oListAccesos;
            using (DACAccesos _DACAccesosL = new DACAccesos())
            {
                oListAccesos = _DACAccesosL.GetAccesos();
            }
            return oListAccesos;
        }

        /// <summary>
        /// obtiene la primera lista de 20 accesos sin enviar que se encuentren en CAccesos(con Repetido Verificado)
        /// </summary>
        /// <returns></returns>
        public List<CAccesosConControlRepetido> DameAccesosOffline()
        {
            // Collects unsent accesses with six queries of up to 20 rows each. From CAccesos and
            // then from CAccesos_his, it takes rows whose type belongs to the same day, rows whose
            // type has idJornada 0, and rows with idTipoDocumento -1 or -999. The result can hold
            // up to 120 rows, in that order. Any exception returns null, which callers must
            // handle.
            string Sql;
            List<CAccesosConControlRepetido> oListAccesos = new List<CAccesosConControlRepetido>();
            List<CAccesosConControlRepetido> oListAccesosLote = new List<CAccesosConControlRepetido>();
            try
            {
                // Because the WHERE clause tests tdj columns, rows without a matching
                // CTipoDocumentoJornada are left out despite the LEFT OUTER JOIN.
                // bControlRepetidos comes from the matched type.
                Sql = " Select acc.*, bControlRepetidos from CAccesos as acc " +
                      " LEFT OUTER JOIN CTipoDocumentoJornada as tdj on " +
                      " acc.idTipoDocumento= tdj.idTipoDocumento where acc.idJornada = tdj.idJornada and enviado=0 and acc.idTipoDocumento not in (-1,-999)" +
                      " LIMIT 20";

                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    oListAccesos = _DACAccesos.GetAccesosConControlRepetido(Sql);
                }
                // An empty list replaces null so the Concat calls below have a source.
                if (oListAccesos == null)
                {
                    oListAccesos = new List<CAccesosConControlRepetido>();
                }
                Sql = " Select acc.*, bControlRepetidos from CAccesos as acc " +
                      " LEFT OUTER JOIN CTipoDocumentoJornada as tdj on " +
                      " acc.idTipoDocumento= tdj.idTipoDocumento where tdj.idJornada=0 and enviado=0 and acc.idTipoDocumento not  in (-1,-999)" +
                      " LIMIT 20 ";
                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    oListAccesosLote = _DACAccesos.GetAccesosConControlRepetido(Sql);
                }
                if (oListAccesosLote != null)
                {
                    oListAccesos = Enumerable.Concat(oListAccesos, oListAccesosLote).ToList();
                    oListAccesosLote.Clear();
                }

                // Rows without a type get a constant 1 in place of bControlRepetidos. They are
                // kept only when older than one minute, a filter applied after LIMIT 20, so fewer
                // than 20 may be added.
                Sql = " Select acc.*, 1 from CAccesos as acc" + " WHERE acc.idTipoDocumento in (-1,-999) AND " + " enviado = 0" + " LIMIT 20";

                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    oListAccesosLote = _DACAccesos.GetAccesosConControlRepetido(Sql);
                }
                if (oListAccesosLote != null)
                {
                    foreach (CAccesosConControlRepetido moAcceso in oListAccesosLote)
                    {
                        if (moAcceso.Fecha < DateTime.Now.AddMinutes(-1))
                        {
                            oListAccesos.Add(moAcceso);
                        }
                    }
                    oListAccesosLote.Clear();
                }

                // The same three selections repeated on CAccesos_his, appended in the same order.
                Sql = " Select acc.*, bControlRepetidos from CAccesos_his as acc " +
                     " LEFT OUTER JOIN CTipoDocumentoJornada as tdj on " +
                     " acc.idTipoDocumento= tdj.idTipoDocumento where acc.idJornada = tdj.idJornada and enviado=0 and acc.idTipoDocumento not in (-1,-999)" +
                     " LIMIT 20 ";

                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    oListAccesosLote = _DACAccesos.GetAccesosConControlRepetido(Sql);
                }
                if (oListAccesosLote != null)
                {
                    oListAccesos = Enumerable.Concat(oListAccesos, oListAccesosLote).ToList();
                    oListAccesosLote.Clear();
                }

                Sql = " Select acc.*, bControlRepetidos from CAccesos_his as acc " +
                      " LEFT OUTER JOIN CTipoDocumentoJornada as tdj on " +
                      " acc.idTipoDocumento= tdj.idTipoDocumento where tdj.idJornada = 0 and enviado=0 and acc.idTipoDocumento not  in (-1,-999)" +
                      " LIMIT 20";

                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    oListAccesosLote = _DACAccesos.GetAccesosConControlRepetido(Sql);
                }
                if (oListAccesosLote != null)
                {
                    oListAccesos = Enumerable.Concat(oListAccesos, oListAccesosLote).ToList();
                    oListAccesosLote.Clear();
                }

                Sql = " Select acc.*, 1 from CAccesos_his as acc" +
                      " WHERE acc.idTipoDocumento in ( -1,-999 ) AND " +
                      " enviado = 0 " +
                      " LIMIT 20";

                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    oListAccesosLote = _DACAccesos.GetAccesosConControlRepetido(Sql);
                }

                if (oListAccesosLote != null)
                {
                    foreach (CAccesosConControlRepetido moAcceso in oListAccesosLote)
                    {
                        if (moAcceso.Fecha < DateTime.Now.AddMinutes(-1))
                        {
                            oListAccesos.Add(moAcceso);
                        }
                    }
                    oListAccesosLote.Clear();
                }

                return oListAccesos;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Actauliza el Acceso a Enviado, y lo pasa a Histórico
        /// </summary>
        public void ActualizaAEnviado(CAccesosConControlRepetido pobjAcceso)
        {
            // Sets Enviado on the caller's object, then writes it through both the CAccesos update
            // and the CAccesos_HIS update, whichever table the row came from. Errors are
            // swallowed, and if the first update throws, the history update is skipped.
            try
            {
                pobjAcceso.Enviado = true;
                CAccesos oAcceso = new CAccesos(pobjAcceso);
                CAccesos_HIS oAccesoHIS;
                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    _DACAccesos.Update(oAcceso);
                }

                oAccesoHIS = new CAccesos_HIS(pobjAcceso);
                using (DACAccesos _DACAccesos = new DACAccesos())
                {
                    _DACAccesos.UpdateHIS(oAccesoHIS);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Actauliza la incidencia a enviado.
        /// </summary>
        public void ActualizaAEnviado(CIncidencias pobjIncidencia)
        {
            // The caller's incident object is marked as sent before the update, so the flag stays
            // set in memory even if the update fails silently.
            try
            {
                pobjIncidencia.Enviado = true;
                using (DACIncidencias _DACIncidencias = new DACIncidencias())
                {
                    _DACIncidencias.Update(pobjIncidencia);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Obtiene los Datos de entrada de la Base datos local para guardarlos en el Servidor.
        /// </summary>
        public List<CIncidencias> DameIncidenciasOffline()
        {
            // Returns the unsent incidents, or null on any exception, so a null result means a
            // failure rather than an empty queue.
            List<CIncidencias> oListIncidencias = new List<CIncidencias>();
            try
            {
                using (DACIncidencias _DACIncidencias = new DACIncidencias())
                {
                    oListIncidencias = _DACIncidencias.GetIncidenciasSinEnviar();
                }
                return oListIncidencias;
            }
            catch
            {
                return null;
            }
        }
    }
}
