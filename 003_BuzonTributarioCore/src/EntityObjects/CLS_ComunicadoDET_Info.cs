/*
 * Pairs a record Id with a file value held as a string. FieldNames maps Id to NUM_DOC and Archivo
 * to its own name.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_ComunicadoDET_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Archivo = "Archivo";
        }

        #endregion
        
        public int Id { get; set; }
        public string Archivo { get; set; }
    }
}
