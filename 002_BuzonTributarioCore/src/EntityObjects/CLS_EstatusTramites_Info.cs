/*
 * Pairs a Clave code with a Nombre for a procedure status; FieldNames maps Id to NUM_DOC and the
 * other two properties to their own names.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_EstatusTramites_Info
    {
        #region Attributes

        public int Id { get; set; }
        public string Clave { get; set; }
        public string Nombre { get; set; }

        #region Enum

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Clave = "Clave";
            public const string Nombre = "Nombre";
        }
        #endregion Enum

        #endregion
    }
}
