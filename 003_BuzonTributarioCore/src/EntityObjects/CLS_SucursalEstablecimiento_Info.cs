/*
 * Holds one branch or establishment row. The nested FieldNames constants give the column name
 * behind each property, so data access code can read and write the row by constant rather than by
 * literal text.
 */
namespace BuzonTributarioCore.EntityObjects
{
    /// <summary>
    /// Branch or establishment registered with the SAT ("Abierta"/"Cerrada"), with its address and validation.
    /// </summary>
    public class CLS_SucursalEstablecimiento_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            /// <summary>
            /// Id maps to NUM_DOC, the same document-number column that the data access classes
            /// here use as the key and as the live-row filter.
            /// </summary>
            public const string Id = "NUM_DOC";
            public const string Estatus = "Estatus";
            public const string EntidadFederativa = "EntidadFederativa";
            public const string No = "No";
            public const string Municipio = "Municipio";
            public const string Localidad = "Localidad";
            public const string Colonia = "Colonia";
            public const string Vialidad = "Vialidad";
            public const string CodigoPostal = "CodigoPostal";
            public const string UsuarioValida = "UsuarioValida";
            public const string FechaValidacion = "FechaValidacion";
        }

        #endregion

        public int Id { get; set; }
        public string Estatus { get; set; }
        public string EntidadFederativa { get; set; }
        /// <summary>
        /// No is an int while the other address parts are strings, so filling it from a row needs a
        /// numeric conversion.
        /// </summary>
        public int No { get; set; }
        public string Municipio { get; set; }
        public string Localidad { get; set; }
        public string Colonia { get; set; }
        public string Vialidad { get; set; }
        /// <summary>
        /// Kept as a string, so leading zeros of a postal code survive.
        /// </summary>
        public string CodigoPostal { get; set; }
        public string UsuarioValida { get; set; }
        /// <summary>
        /// A non-nullable DateTime cannot hold null; the other data access classes here map a NULL
        /// date column to DateTime.MinValue.
        /// </summary>
        public System.DateTime FechaValidacion { get; set; }
    }
}
