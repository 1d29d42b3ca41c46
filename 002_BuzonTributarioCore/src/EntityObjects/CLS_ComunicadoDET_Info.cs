/*
 * Pairs an Id with an Archivo string; FieldNames maps Id to NUM_DOC and Archivo to its own name.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_ComunicadoDET_Info
    {
        #region Attributes
        public int Id { get; set; }
        public string Archivo { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Archivo = "Archivo";
        }
        #endregion Attributes
    }
}
