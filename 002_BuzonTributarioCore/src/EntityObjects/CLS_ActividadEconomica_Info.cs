/*
 * Holds one economic activity record with its start and end dates and a percentage. FieldNames
 * gives the string key for each property, with Id mapped to NUM_DOC rather than to its own name.
 */
using System;
namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_ActividadEconomica_Info
    {
        #region Attributes
        public int Id { get; set; }
        public string Actividad { get; set; }
        public DateTime FechaAlta { get; set; }
        /// <summary>
        /// FechaBaja is not nullable, so an unset end date reads as DateTime.MinValue.
        /// </summary>
        public DateTime FechaBaja { get; set; }
        /// <summary>
        /// The percentage is an int, so it holds whole numbers only.
        /// </summary>
        public int Porcentaje { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Actividad = "Actividad";
            public const string FechaAlta = "FechaAlta";
            public const string FechaBaja = "FechaBaja";
            public const string Porcentaje = "Porcentaje";
        }
        #endregion Attributes
    }
}
