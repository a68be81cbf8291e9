/*
 * Holds one day's settings in memory: its id, description, day and season codes with Aux variants,
 * and code groups under EC, SELLA and ECI prefixes. Some groups are single strings and some are
 * lists. Every property is a plain get/set over a private field, with no validation, defaults or
 * copying, and nothing here is mapped to SQLite. List properties start null, so a caller must
 * assign a list before adding to it. The assigned list object is the one kept, so later changes to
 * it show through the property.
 */
using System.Collections.Generic;

namespace bAccessPhone.BaseDatos
{
   public class CJornada
    {
      
            /// <summary>
            /// Long here, while CAccesos.idJornada is int, so assigning this id to an access row
            /// needs an explicit narrowing cast.
            /// </summary>
            private long mlngidJornada;
            private string mstrDescripcion;
            private string mstrCodigoJornada;
            /// <summary>
            /// The Aux codes are independent fields; setting CodigoJornada never touches
            /// CodigoJornadaAux, and the same holds for the season pair.
            /// </summary>
            private string mstrCodigoJornadaAux;
            private string mstrCodigoTemporada;
            private string mstrCodigoTemporadaAux;

            private string mstrCodigoRecintoEC;
            private string mstrCodigoSesionEC;
            /// <summary>
            /// The list and the single mSELLA_CodigoEvento below are unrelated fields, so updating
            /// one leaves the other unchanged.
            /// </summary>
            private List<string> miSELLA_CodigosEvento;

        private string mSELLA_CodigoEvento;
            private string mSELLA_CodigoAbono;
            private string mSELLA_CodigoAcred;


        private string mECI_CodigoRecinto;
            /// <summary>
            /// Like the SELLA list, these start null until a list is assigned.
            /// </summary>
            private List<string> mECI_CodigosEvento;
            private string mECI_CodigoFijo;
            private string mECI_CodigoSobre;
            private List<string> mECI_CodigosTarifa;

        /// <summary>
        /// Plain storage with no range check; any long, including 0 or negative values, is
        /// accepted.
        /// </summary>
        public long idJornada
            {
                set
                {
                    mlngidJornada = value;
                }
                get
                {
                    return mlngidJornada;
                }
            }

            public string Descripcion
            {
                set
                {
                    mstrDescripcion = value;
                }
                get
                {
                    return mstrDescripcion;
                }
            }

            public string CodigoJornada
            {
                set
                {
                    mstrCodigoJornada = value;
                }
                get
                {
                    return mstrCodigoJornada;
                }
            }
            public string CodigoJornadaAux
            {
                set
                {
                    mstrCodigoJornadaAux = value;
                }
                get
                {
                    return mstrCodigoJornadaAux;
                }
            }
            public string CodigoTemporada
            {
                set
                {
                    mstrCodigoTemporada = value;
                }
                get
                {
                    return mstrCodigoTemporada;
                }
            }

            public string CodigoTemporadaAux
            {
                set
                {
                    mstrCodigoTemporadaAux = value;
                }
                get
                {
                    return mstrCodigoTemporadaAux;
                }
            }

            public string CodigoRecintoEC
            {
                set
                {
                    mstrCodigoRecintoEC = value;
                }
                get
                {
                    return mstrCodigoRecintoEC;
                }
            }

            public string CodigoSesionEC
            {
                set
                {
                    mstrCodigoSesionEC = value;
                }
                get
                {
                    return mstrCodigoSesionEC;
                }
            }

        /// <summary>
        /// Returns the stored reference itself, so callers that add or remove items change this
        /// day's list directly.
        /// </summary>
        public List<string> iSELLA_CodigosEvento
            {
                set
                {
                    miSELLA_CodigosEvento = value;
                }
                get
                {
                    return miSELLA_CodigosEvento;
                }
            }

            /// <summary>
            /// Kept apart from iSELLA_CodigosEvento; code that reads one does not see values put in
            /// the other.
            /// </summary>
            public string SELLA_CodigoEvento
            {
                set
                {
                    mSELLA_CodigoEvento = value;
                }
                get
                {
                    return mSELLA_CodigoEvento;
                }
            }


            public string SELLA_CodigoAbono
            {
                set
                {
                    mSELLA_CodigoAbono = value;
                }
                get
                {
                    return mSELLA_CodigoAbono;
                }
            }

            public string SELLA_CodigoAcred
            {
                set
                {
                    mSELLA_CodigoAcred = value;
                }
                get
                {
                    return mSELLA_CodigoAcred;
                }
            }

        
        public string ECI_CodigoRecinto
            {
                set
                {
                    mECI_CodigoRecinto = value;
                }
                get
                {
                    return mECI_CodigoRecinto;
                }
            }

            /// <summary>
            /// Starts null; a caller that reads it before assignment must handle null rather than
            /// an empty list.
            /// </summary>
            public List<string> ECI_CodigosEvento
            {
                set
                {
                    mECI_CodigosEvento = value;
                }
                get
                {
                    return mECI_CodigosEvento;
                }
            }

            public string ECI_CodigoFijo
            {
                set
                {
                    mECI_CodigoFijo = value;
                }
                get
                {
                    return mECI_CodigoFijo;
                }
            }

            public string ECI_CodigoSobre
            {
                set
                {
                    mECI_CodigoSobre = value;
                }
                get
                {
                    return mECI_CodigoSobre;
                }
            }

            /// <summary>
            /// Same reference semantics as the other list properties: no copy is made on get or
            /// set.
            /// </summary>
            public List<string> ECI_CodigosTarifa
            {
                set
                {
                    mECI_CodigosTarifa = value;
                }
                get
                {
                    return mECI_CodigosTarifa;
                }
            }

    }
}
