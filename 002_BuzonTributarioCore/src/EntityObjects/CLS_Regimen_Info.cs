/*
 * Holds one regime entry with its start and end dates. Both dates are non-nullable, so an unset
 * one reads as DateTime.MinValue, and FieldNames maps Id to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_Regimen_Info
    {
        #region Attributes
        public int Id { get; set; }
        public string Regimen { get; set; }
        public DateTime FechaAlta { get; set; }
        public DateTime FechaBaja { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Regimen = "Regimen";
            public const string FechaAlta = "FechaAlta";
            public const string FechaBaja = "FechaBaja";
        }
        #endregion Attributes
    }
}
