/*
 * Holds one obligation with its reason, legal basis, start and end dates and a compliance period
 * kept as text. FieldNames maps each property to a string key, with Id mapped to NUM_DOC.
 */
using System;
namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_Obligacion_Info
    {
        #region Attributes
        public int Id { get; set; }
        public string Obligacion { get; set; }
        public string Motivo { get; set; }
        public string Fundamento { get; set; }
        public DateTime FechaAlta { get; set; }
        /// <summary>
        /// Not nullable; an unset end date reads as DateTime.MinValue.
        /// </summary>
        public DateTime FechaBaja { get; set; }
        public string PeriodoCumplimiento { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Obligacion = "Obligacion";
            public const string Motivo = "Motivo";
            public const string Fundamento = "Fundamento";
            public const string FechaAlta = "FechaAlta";
            public const string FechaBaja = "FechaBaja";
            public const string PeriodoCumplimiento = "PeriodoCumplimiento";
        }
        #endregion Attributes
    }
}
