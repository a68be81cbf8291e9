using System.Collections.Generic;
using bAccessPhone.BaseDatos;

namespace bAccessPhone.bAccessRest
{
    /// <summary>
    /// The programming that the server sends with a reader's configuration (GET lector). The same
    /// answer carries the CConfiguracion fields, which are read into the stored configuration row.
    /// </summary>
    public class CProgramacionLector
    {
        public long idLector { get; set; }
        public List<CZonas> Zonas { get; set; } = new List<CZonas>();
        public List<CZonasTipoDocumento> ZonasTipoDocumento { get; set; } = new List<CZonasTipoDocumento>();
        public List<CTipoDocumentoJornada> TiposDocumentoJornada { get; set; } = new List<CTipoDocumentoJornada>();
        public List<CFranjas> Franjas { get; set; } = new List<CFranjas>();
        public List<CPrivilegiosPuertas> PrivilegiosPuertas { get; set; } = new List<CPrivilegiosPuertas>();
        public List<CTipoDocumentoJornadaPrivilegio> TiposDocumentoJornadaPrivilegio { get; set; } = new List<CTipoDocumentoJornadaPrivilegio>();
        public List<string> Listas { get; set; } = new List<string>();
    }
}
