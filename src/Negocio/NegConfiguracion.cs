/*
 * Holds configuration data in memory: a configuration object, lists of zones, permitted zones,
 * doors, time bands and document-type records, a current time band, a privilege id and several
 * fixed-size integer key arrays. The properties hand out and replace the backing lists by
 * reference, so a caller that adds to a returned list changes the state every other holder of this
 * object sees. Nothing here loads or checks the data; callers fill it through the setters or the
 * returned lists.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;


using bAccessPhone.BaseDatos;


namespace bAccessPhone.Negocio
{
    public class NegConfiguracion
    {

   #region "Propiedades"

        /// <summary>
        /// Has no initializer, so objXMLConfig returns null until something assigns it.
        /// </summary>
        private BaseDatos.CConfiguracion mobjXMLConfig;
        /// <summary>
        /// Defaults to 0 until idPrivilegioPermitido is set.
        /// </summary>
        private int midPrivilegioPermitido;
        
        /// <summary>
        /// Public field with no property wrapper; defaults to 0.
        /// </summary>
        public int iBatt;
       

        public CConfiguracion objXMLConfig
        {
            get { return mobjXMLConfig; }
            set { mobjXMLConfig = value; }
        }

        public CFranjas oFranja
        {
            get { return moFranja; }
            set { moFranja = value; }
        }

        public List<CPuertas> lsPuertas
        {
            get { return mlsPuertas; }
            set { mlsPuertas = value; }
        }

        public List<CFranjas> lsFranjas
        {
            get { return mlsFranjas; }
            set { mlsFranjas = value; }
        }

        public List<CTipoDocumentoJornada3> lsTipoDocumentoJornada3
        {
            get { return mlsTipoDocumentoJornada3; }
            set { mlsTipoDocumentoJornada3 = value; }
        }

        public List<CTipoDocumentoJornada> lsTipoDocumentoJornada
        {
            get { return mlsTipoDocumentoJornada; }
            set { mlsTipoDocumentoJornada = value; }
        }

        public List<CZonasTipoDocumento> lsZonasTipoDocumento
        {
            get { return mlsZonasTipoDocumento; }
            set { mlsZonasTipoDocumento = value; }
        }


        public List<CZonas> lsZonasPermitidas
        {
            get { return mlsZonasPermitidas; }
            set { mlsZonasPermitidas = value; }
        }

        public List<CZonas> lsZonas
        {
            get { return mlsZonas; }
            set { mlsZonas = value; }
        }

        public int idPrivilegioPermitido
        {
            get { return midPrivilegioPermitido; }
            set { midPrivilegioPermitido = value; }
        }

        public List<CTipoDocumentoJornadaPrivilegio> lsTipoDocumentoJornadaPrivilegio
        {
            get { return mlsTipoDocumentoJornadaPrivilegio; }
            set { mlsTipoDocumentoJornadaPrivilegio = value; }
        }

   
    #endregion

        /// <summary>
        /// Each list starts empty rather than null, because field initializers run before the
        /// constructor body. A setter given null would make the matching getter return null.
        /// </summary>
        private List<CZonas> mlsZonas = new List<CZonas>();
        private List<CZonas> mlsZonasPermitidas = new List<CZonas>();
        private List<CTipoDocumentoJornada> mlsTipoDocumentoJornada = new List<CTipoDocumentoJornada>();
        private List<CTipoDocumentoJornada3> mlsTipoDocumentoJornada3 = new List<CTipoDocumentoJornada3>();
        private List<CZonasTipoDocumento> mlsZonasTipoDocumento = new List<CZonasTipoDocumento>();
        private List<CPuertas> mlsPuertas = new List<CPuertas>();
        private List<CFranjas> mlsFranjas = new List<CFranjas>();
        /// <summary>
        /// A new CFranjas instance of its own, separate from any entry in lsFranjas.
        /// </summary>
        private CFranjas moFranja = new CFranjas();
        private List<CTipoDocumentoJornadaPrivilegio> mlsTipoDocumentoJornadaPrivilegio = new List<CTipoDocumentoJornadaPrivilegio>();
        /// <summary>
        /// Sized for indices 0 through 200, while the arrays below hold indices 0 through 20. All
        /// start zero-filled and, as public fields, can be read and written directly by any holder
        /// of this object.
        /// </summary>
        public int[] clave_Secutix_FIB = new int[201];
        public int[] clave_Secutix_TOF = new int[21];
        public int[] clave_SONAR = new int[21];
        public int[] clave_ZEN = new int[21];
        public int[] clave_Acrenet = new int[21];

        /// <summary>
        /// Empty body: all setup comes from the field initializers above.
        /// </summary>
        public NegConfiguracion()
        {
        }
    }
}
