/*
 * Models a filed tax declaration: taxpayer, type and period, filing date, operation number,
 * capture line, content, acknowledgment and payment values. It also holds overall balances and
 * per-tax balances for IVA, ISR and IEPS. It keeps the list of its obligation lines and a
 * HasTramite flag. Antiguedad is computed from FechaPresentacion on every read.
 */
using System;
using System.Collections.Generic;

namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_Declaracion_Info
    {
        /// <summary>
        /// Numbering starts at 1, so default(FileType), which is 0, names no member.
        /// </summary>
        public enum FileType
        {
            Adjunto = 1,
            Acuse = 2,
            Pagado = 3
        }

        #region FieldNames (Class)

        /// <summary>
        /// No constants exist for Obligaciones, HasTramite, Antiguedad or the per-tax amounts.
        /// </summary>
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

        #endregion

        public int Id { get; set; }
        public string RFC { get; set; }
        public string RazonSocial { get; set; }
        public string TipoDeclaracion { get; set; }
        public string TipoComplementaria { get; set; }
        public string LineaCaptura { get; set; }
        public int Ejercicio { get; set; }
        public string Periodo { get; set; }
        /// <summary>
        /// Antiguedad measures from this date to DateTime.Now, and the int cast truncates. A filing
        /// ten and a half days ago gives 10, while an unset DateTime.MinValue gives a very large
        /// count.
        /// </summary>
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
        /// Not initialized by the class, so it stays null until assigned.
        /// </summary>
        public List<CLS_DeclaracionObligacion_Info> Obligaciones { get; set; }
        public bool HasTramite { get; set; }
        // Días transcurridos desde la fecha de presentación hasta la fecha actual.
        public int Antiguedad => (int)(System.DateTime.Now - this.FechaPresentacion).TotalDays;

        /// <summary>
        /// These are nullable, so null marks an amount that was not given, distinct from 0.
        /// </summary>
        public decimal? IvaFavor { get; set; }
        public decimal? IvaCargo { get; set; }

        public decimal? ISRFavor { get; set; }
        public decimal? ISRCargo { get; set; }

        public decimal? IEPSFavor { get; set; }
        public decimal? IEPSCargo { get; set; }
    }
}
