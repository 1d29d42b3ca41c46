/*
 * Holds one certificate's RFC, serial number, status, type and validity start and end dates.
 * FieldNames gives a string key per property, with Id mapped to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_Certificado_Info
    {
        #region Attributes

        public int Id { get; set; }
        public string RFC { get; set; }
        public string NumeroSerie { get; set; }
        public string Estado { get; set; }
        public string Tipo { get; set; }
        /// <summary>
        /// Both validity dates are non-nullable; an unset one reads as DateTime.MinValue.
        /// </summary>
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }

        #region enums
        /// <summary>
        /// CLS_CertificadoMultiempresa_Info.FieldNames derives from this class, so a key added here
        /// is also reachable through it.
        /// </summary>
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

        #endregion Attributes

    }
}
