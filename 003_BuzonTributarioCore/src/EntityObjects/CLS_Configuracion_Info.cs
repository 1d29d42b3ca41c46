/*
 * Stores per-company settings: days for warnings, legal representative, ClaveCIEC, and how often
 * contacts and branches must be revalidated, as TimePeriod values. FieldNames holds a string name
 * for each setting.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_Configuracion_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string DiasParaAviso = "DiasParaAviso";
            public const string RepresentanteLegal = "RepresentanteLegal";
            public const string ClaveCIEC = "ClaveCIEC";
            /// <summary>
            /// The value drops the final s of the property name, so code that looks this setting up
            /// by the constant uses PeriodoValidacionContacto.
            /// </summary>
            public const string PeriodoValidacionContactos = "PeriodoValidacionContacto";
            public const string PeriodoValidacionSucursales = "PeriodoValidacionSucursales";
        }

        #endregion

        /// <summary>
        /// After the NoUpdate alias of 0, numbering resumes at 1, so each member's value equals its
        /// month count: UnMes is 1, SeisMeses is 6 and DoceMeses is 12.
        /// </summary>
        public enum TimePeriod
        {
            PrimeraVez,
            // Sin renovación: basta con haberse validado una vez.
            NoUpdate = PrimeraVez,
            UnMes,
            DosMeses,
            TresMeses,
            CuatroMeses,
            CincoMeses,
            SeisMeses,
            SieteMeses,
            OchoMeses,
            NueveMeses,
            DiezMeses,
            OnceMeses,
            DoceMeses
        }


        public int Id { get; set; }
        public int DiasParaAviso { get; set; }
        public string RepresentanteLegal { get; set; }
        public string ClaveCIEC { get; set; }
        public CLS_Configuracion_Info.TimePeriod PeriodoValidacionContactos { get; set; }
        public CLS_Configuracion_Info.TimePeriod PeriodoValidacionSucursales { get; set; }
    }
}
