/*
 * Plain holder for one ticket's text fields (event, session, day, pass, serial number, zone, code,
 * Codigo_claro and operator) plus a date. Every property is a straight get/set over its private
 * field with no checks or conversion. Two constructors take the same eight values, one as
 * StringBuilders and one as strings. Neither sets Codigo or Fecha, so those stay null and
 * DateTime.MinValue until assigned.
 */
using System;
using System.Text;

namespace bAccessPhone.BaseDatos
{
    /// <summary>
    /// No access modifier, so the class is internal and visible only inside this assembly.
    /// </summary>
    class CEntrada
    {
        private string mEvento;
        private string mSesion;
        private string mDia;
        private string mPase;
        private string mNumserie;
        private string mZona;
        private string mCodigo;
        private string mCodigo_claro;
        /// <summary>
        /// Defaults to DateTime.MinValue; no constructor sets it.
        /// </summary>
        private DateTime mFecha;
        private string mOperador;

        public DateTime Fecha
        {
            set
            {
                mFecha = value;
            }
            get
            {
                return mFecha;
            }
        }
        public string Evento
        {
            get
            {
                return mEvento;
            }
            set
            {
                mEvento = value;
            }

        }

        public string Sesion
        {
            get
            {
                return mSesion;
            }
            set
            {
                mSesion = value;
            }

        }

        public string Dia
        {
            get
            {
                return mDia;
            }
            set
            {
                mDia = value;
            }

        }
        public string Pase
        {
            get
            {
                return mPase;
            }
            set
            {
                mPase = value;
            }

        }
        public string Numserie
        {
            get
            {
                return mNumserie;
            }
            set
            {
                mNumserie = value;
            }

        }
        public string Zona
        {
            get
            {
                return mZona;
            }
            set
            {
                mZona = value;
            }

        }
        /// <summary>
        /// Separate from Codigo_claro; neither constructor fills this one.
        /// </summary>
        public string Codigo
        {
            get
            {
                return mCodigo;
            }
            set
            {
                mCodigo = value;
            }

        }

        public string Codigo_claro
        {
            get
            {
                return mCodigo_claro;
            }
            set
            {
                mCodigo_claro = value;
            }

        }

        public string Operador
        {
            get
            {
                return mOperador;
            }
            set
            {
                mOperador = value;
            }

        }

        /// <summary>
        /// Leaves every field null and Fecha at DateTime.MinValue, for callers that fill properties
        /// one by one.
        /// </summary>
        public CEntrada()
        {

        }

        /// <summary>
        /// Each builder is read once through ToString, so later edits to the builders do not reach
        /// this object. A null builder throws NullReferenceException here.
        /// </summary>
        public CEntrada(StringBuilder evento, StringBuilder sesion, StringBuilder dia, StringBuilder pase, StringBuilder numserie, StringBuilder zona,
        StringBuilder codigo_claro, StringBuilder operador)
        {
            mEvento = evento.ToString();
            mSesion = sesion.ToString();
            mDia = dia.ToString();
            mPase = pase.ToString();
            mNumserie = numserie.ToString();
            mZona = zona.ToString();
            mCodigo_claro = codigo_claro.ToString();
            mOperador = operador.ToString();
        }

        /// <summary>
        /// Stores the strings as given, nulls included, with no trimming or validation.
        /// </summary>
        public CEntrada(string evento, string sesion, string dia, string pase, string numserie, string zona,
         string codigo_claro, string operador)
        {
            mEvento = evento;
            mSesion = sesion;
            mDia = dia;
            mPase = pase;
            mNumserie = numserie;
            mZona = zona;
            mCodigo_claro = codigo_claro;
            mOperador = operador;
        }
    }
}
