/*
 * Holds one obligation line: an operation number, a concept, a file reference and the balances due
 * and in favor. CLS_Declaracion_Info collects these in its Obligaciones list.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_DeclaracionObligacion_Info
    {
        #region Attributes
        public int Id { get; set; }
        public long NoOperacion { get; set; }
        public string Concepto { get; set; }
        public string Archivo { get; set; }
        /// <summary>
        /// Balances are decimal, so amounts keep exact base-10 cents without floating-point
        /// rounding.
        /// </summary>
        public decimal SaldoCargo { get; set; }
        public decimal SaldoFavor { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string NoOperacion = "NoOperacion";
            public const string Concepto = "Concepto";
            public const string Archivo = "Archivo";
            public const string SaldoCargo = "SaldoCargo";
            public const string SaldoFavor = "SaldoFavor";
        }
        #endregion Attributes
    }
}
