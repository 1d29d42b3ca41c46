/*
 * A catalog entry with a key and a name. FieldNames maps Id to NUM_DOC and the other two
 * properties to their own names.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_EstatusTramites_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Clave = "Clave";
            public const string Nombre = "Nombre";
        }

        #endregion

        public int Id { get; set; }
        public string Clave { get; set; }
        public string Nombre { get; set; }
    }
}
