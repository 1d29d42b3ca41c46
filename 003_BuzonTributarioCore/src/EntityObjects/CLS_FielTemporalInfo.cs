/*
 * Holds the certificate path, key path, private key string, RFC and expiry date of one record.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_FielTemporalInfo
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            /// <summary>
            /// Uses the casing Num_Doc, while the other classes here use NUM_DOC. Any
            /// case-sensitive lookup treats the two as different.
            /// </summary>
            public const string Id = "Num_Doc";
            public const string RutaCertificado = "RutaCertificado";
            public const string RutaKey = "RutaKey";
            public const string RFC = "RFC";
            public const string ClavePrivada = "ClavePrivada";
            public const string FechaVencimiento = "FechaVencimiento";
        }
        #endregion

        public int Id { get; set; }

        public string RutaCertificado { get; set; }

        public string RutaKey { get; set; }

        public string ClavePrivada { get; set; }

        public string RFC { get; set; }

        public System.DateTime FechaVencimiento { get; set; }
    }
}
