/*
 * Holds one additional attribute with its start and end dates. FieldNames maps Id to NUM_DOC and
 * each other property to its own name.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_InformacionComplementaria_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string AtributoAdicional = "AtributoAdicional";
            public const string FechaAlta = "FechaAlta";
            public const string FechaBaja = "FechaBaja";
        }
        #endregion

        public int Id { get; set; }
        public string AtributoAdicional { get; set; }
        public System.DateTime FechaAlta { get; set; }
        /// <summary>
        /// Both dates are non-nullable and read DateTime.MinValue when unset.
        /// </summary>
        public System.DateTime FechaBaja { get; set; }
    }
}
