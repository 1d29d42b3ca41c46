/*
 * One obligation line within a tax declaration, with its operation number, concept, a file value,
 * and the balance charged or in favor.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_DeclaracionObligacion_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string NoOperacion = "NoOperacion";
            public const string Concepto = "Concepto";
            public const string Archivo = "Archivo";
            public const string SaldoCargo = "SaldoCargo";
            public const string SaldoFavor = "SaldoFavor";
        }

        #endregion

        public int Id { get; set; }
        public long NoOperacion { get; set; }
        public string Concepto { get; set; }
        public string Archivo { get; set; }
        /// <summary>
        /// Balances use decimal, which stores base-10 amounts exactly, unlike double.
        /// </summary>
        public decimal SaldoCargo { get; set; }
        public decimal SaldoFavor { get; set; }
    }
}
