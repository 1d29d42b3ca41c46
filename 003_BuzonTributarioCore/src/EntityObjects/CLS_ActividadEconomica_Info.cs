/*
 * Holds one economic activity record with its start and end dates and an integer percentage.
 * FieldNames keeps one string constant per property, each equal to the property's name except Id,
 * which maps to NUM_DOC.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_ActividadEconomica_Info
    {
        #region FieldNames (Class)

        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string Actividad = "Actividad";
            public const string FechaAlta = "FechaAlta";
            public const string FechaBaja = "FechaBaja";
            public const string Porcentaje = "Porcentaje";
        }

        #endregion

        public int Id { get; set; }
        public string Actividad { get; set; }
        public System.DateTime FechaAlta { get; set; }
        public System.DateTime FechaBaja { get; set; }
        public int Porcentaje { get; set; }
    }
}
