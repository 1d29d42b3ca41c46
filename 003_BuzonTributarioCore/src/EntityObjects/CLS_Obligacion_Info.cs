/*
 * One tax obligation with its reason, legal basis, start and end dates and compliance period.
 * FieldNames gives a name for each property, with Id mapping to NUM_DOC.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_Obligacion_Info
    {
        #region FieldNames (Class)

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
        #endregion
        
        public int Id { get; set; }
        public string Obligacion { get; set; }
        public string Motivo { get; set; }
        public string Fundamento { get; set; }
        public System.DateTime FechaAlta { get; set; }
        public System.DateTime FechaBaja { get; set; }
        /// <summary>
        /// The compliance period is free text, not an enum or a date, so any value given is kept as
        /// is.
        /// </summary>
        public string PeriodoCumplimiento { get; set; }
    }
}
