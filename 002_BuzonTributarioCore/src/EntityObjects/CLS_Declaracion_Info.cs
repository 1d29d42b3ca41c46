/*
 * Holds one declaration: filer RFC and name, declaration and complement type, capture line, year
 * and period, filing date, operation number, the declaration, acknowledgment and payment as
 * strings, balances and its obligation lines. Antiguedad derives an age in days from the filing
 * date, and the nullable IVA, ISR and IEPS amounts tell an unknown amount apart from zero.
 * FieldNames maps the stored properties to string keys, with Id mapped to NUM_DOC.
 */
using System;
using System.Collections.Generic;


namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_Declaracion_Info
    {
        #region Attributes
        public int Id { get; set; }
        public string RFC { get; set; }
        public string RazonSocial { get; set; }
        public string TipoDeclaracion { get; set; }
        public string TipoComplementaria { get; set; }
        public string LineaCaptura { get; set; }
        public int Ejercicio { get; set; }
        public string Periodo { get; set; }
        public DateTime FechaPresentacion { get; set; }
        public long NoOperacion { get; set; }
        public string Declaracion { get; set; }
        public string DeclaracionJSON { get; set; }
        public string Acuse { get; set; }
        public string Pago { get; set; }
        public decimal SaldoFavor { get; set; }
        public decimal SaldoCargo { get; set; }
        public string Observaciones { get; set; }
        public string OrigenDeclaracion { get; set; }
        /// <summary>
        /// This list has no initializer, so it is null until assigned and must be checked before
        /// iterating.
        /// </summary>
        public List<CLS_DeclaracionObligacion_Info> Obligaciones { get; set; }
        public bool HasTramite { get; set; }
        /// <summary>
        /// Whole days from FechaPresentacion to the current local time, truncated by the int cast:
        /// a declaration filed 2.7 days ago gives 2. It is recomputed on each read, and a
        /// FechaPresentacion still at DateTime.MinValue gives a very large count.
        /// </summary>
        public int Antiguedad
        {
            get
            {
                return (int)(DateTime.Now - this.FechaPresentacion).TotalDays;
            }
        }
        /// <summary>
        /// Null means no amount is known, unlike 0, which is an actual zero amount.
        /// </summary>
        public decimal? IvaFavor { get; set; }
        public decimal? IvaCargo { get; set; }
        public decimal? ISRFavor { get; set; }
        public decimal? ISRCargo { get; set; }
        public decimal? IEPSFavor { get; set; }
        public decimal? IEPSCargo { get; set; }

        #region Inner classes

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string RFC = "RFC";
            public const string RazonSocial = "RazonSocial";
            public const string TipoDeclaracion = "TipoDeclaracion";
            public const string TipoComplementaria = "TipoComplementaria";
            public const string LineaCaptura = "LineaCaptura";
            public const string Ejercicio = "Ejercicio";
            public const string Periodo = "Periodo";
            public const string FechaPresentacion = "FechaPresentacion";
            public const string NoOperacion = "NoOperacion";
            public const string Declaracion = "Declaracion";
            public const string DeclaracionJSON = "DeclaracionJSON";
            public const string Acuse = "Acuse";
            public const string Pago = "Pago";
            public const string SaldoFavor = "SaldoFavor";
            public const string SaldoCargo = "SaldoCargo";
            public const string Observaciones = "Observaciones";
            public const string OrigenDeclaracion = "OrigenDeclaracion";
        }

        #region enums

        /// <summary>
        /// Numbering starts at 1, so default(FileType), which is 0, matches no named member.
        /// </summary>
        public enum FileType
        {
            Adjunto = 1,
            Acuse = 2,
            Pagado = 3
        }
        #endregion
        #endregion Inner classes

        #endregion Attributes
    }
}
