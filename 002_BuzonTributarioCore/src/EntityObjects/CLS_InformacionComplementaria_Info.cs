/*
 * Holds one additional attribute with its start and end dates; FieldNames maps each property to a
 * string key, with Id mapped to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_InformacionComplementaria_Info
    {
        #region Attributes
        public int Id { get; set; }
        public string AtributoAdicional { get; set; }
        public DateTime FechaAlta { get; set; }
        /// <summary>
        /// Not nullable; an unset end date reads as DateTime.MinValue.
        /// </summary>
        public DateTime FechaBaja { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string AtributoAdicional = "AtributoAdicional";
            public const string FechaAlta = "FechaAlta";
            public const string FechaBaja = "FechaBaja";
        }
        #endregion Attributes
    }
}
