/*
 * Describes a certificate record by RFC, serial number, type, state and validity range. FieldNames
 * gives a string name for each property, with Id mapped to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_Certificado_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string RFC = "RFC";
            public const string NumeroSerie = "NumeroSerie";
            public const string Tipo = "Tipo";
            public const string Estado = "Estado";
            public const string FechaInicial = "FechaInicial";
            public const string FechaFinal = "FechaFinal";
        }
        #endregion
        
        public int Id { get; set; }
        public string RFC { get; set; }
        public string NumeroSerie { get; set; }
        public string Estado { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// Both validity dates are non-nullable, so an unset value reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public System.DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
    }
}
