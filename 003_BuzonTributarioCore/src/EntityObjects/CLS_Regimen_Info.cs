/*
 * One tax regime entry with start and end dates. FieldNames maps Id to NUM_DOC and the other
 * properties to their own names.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_Regimen_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Regimen = "Regimen";
            public const string FechaAlta = "FechaAlta";
            public const string FechaBaja = "FechaBaja";
        }
        #endregion
        
        public int Id { get; set; }
        public string Regimen { get; set; }
        public System.DateTime FechaAlta { get; set; }
        /// <summary>
        /// An entry with no end date set reads DateTime.MinValue here, not null.
        /// </summary>
        public System.DateTime FechaBaja { get; set; }
    }
}
