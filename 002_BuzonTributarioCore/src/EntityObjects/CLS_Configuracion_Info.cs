/*
 * Holds one settings record: days before a warning, a legal representative, a CIEC key string and
 * two validation periods expressed as TimePeriod. FieldNames maps each property to its string key,
 * with Id mapped to NUM_DOC.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_Configuracion_Info
    {
        #region Attributes
        public int Id { get; set; }
        public int DiasParaAviso { get; set; }
        public string RepresentanteLegal { get; set; }
        public string ClaveCIEC { get; set; }
        public TimePeriod PeriodoValidacionContactos { get; set; }
        public TimePeriod PeriodoValidacionSucursales { get; set; }

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string DiasParaAviso = "DiasParaAviso";
            public const string RepresentanteLegal = "RepresentanteLegal";
            public const string ClaveCIEC = "ClaveCIEC";
            /// <summary>
            /// The string is PeriodoValidacionContacto, without the final s, so lookups must use
            /// this constant rather than the property name.
            /// </summary>
            public const string PeriodoValidacionContactos = "PeriodoValidacionContacto";
            public const string PeriodoValidacionSucursales = "PeriodoValidacionSucursales";
        }

        /// <summary>
        /// Values 1 through 12 match the month counts in the member names; PrimeraVez is 0, which
        /// is the default for both period properties on a new instance.
        /// </summary>
        public enum TimePeriod
        {
            PrimeraVez = 0,
            UnMes = 1,
            DosMeses = 2,
            TresMeses = 3,
            CuatroMeses = 4,
            CincoMeses = 5,
            SeisMeses = 6,
            SieteMeses = 7,
            OchoMeses = 8,
            NueveMeses = 9,
            DiezMeses = 10,
            OnceMeses = 11,
            DoceMeses = 12
        }

        #endregion Attributes
    }
}
