/*
 * Holds the paths to a certificate file and a key file, a ClavePrivada string, an RFC and an
 * expiry date, with a string key per property in FieldNames.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_FielTemporalInfo
    {

        #region Attributes
        public int Id { get; set; }
        public string RutaCertificado { get; set; }
        public string RutaKey { get; set; }
        public string ClavePrivada { get; set; }
        public string RFC { get; set; }
        public DateTime FechaVencimiento { get; set; }
        #region Inner classes

        public class FieldNames
        {
            /// <summary>
            /// Unlike the other records, this key is Num_Doc in mixed case, and a case-sensitive
            /// comparison treats it as different from NUM_DOC.
            /// </summary>
            public const string Id = "Num_Doc";
            public const string RutaCertificado = "RutaCertificado";
            public const string RutaKey = "RutaKey";
            public const string RFC = "RFC";
            public const string ClavePrivada = "ClavePrivada";
            public const string FechaVencimiento = "FechaVencimiento";
        }
        #endregion
        #endregion Attributes
    }
}
