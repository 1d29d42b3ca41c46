/*
 * Holds one checked indicator: code, section, name, last check time, pass flag and observation.
 * The debugger shows each instance as its name and Ok value, and FieldNames maps Id to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [System.Diagnostics.DebuggerDisplay("{Nombre} - {Ok}")]
    public class CLS_Indicador_Info
    {
        #region Attributes
        public int Id { get; set; }
        public string Clave { get; set; }
        public string Seccion { get; set; }
        public string Nombre { get; set; }
        public DateTime UltimaVerificacion { get; set; }
        /// <summary>
        /// Defaults to false, so a new indicator reads as not Ok until it is set.
        /// </summary>
        public bool Ok { get; set; }
        public string Observacion { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Clave = "Clave";
            public const string Seccion = "Seccion";
            public const string Nombre = "Nombre";
            public const string UltimaVerificacion = "UltimaVerificacion";
            public const string Ok = "Ok";
            public const string Observacion = "Observacion";
        }
        #endregion Attributes
    }
}
