/*
 * Adds project, RFC, company name and observation fields to a contact. It also exposes three base
 * column names under new constant names.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_ContactoMultiempresa_Info : CLS_Contacto_Info
    {
        #region FieldNames (Class)

        /// <summary>
        /// Hides the base FieldNames with new but inherits from it, so base constants such as
        /// Contact stay reachable through this class.
        /// </summary>
        public new class FieldNames : CLS_Contacto_Info.FieldNames
        {
            public const string IdProject = "IdProject";
            public const string Project = "Project";
            public const string Rfc = "Rfc";
            public const string RazonSocial = "RazonSocial";
            public const string Observaciones = "Observaciones";
        }

        #endregion

        // Nombres de columna que usan los scripts del DAL.
        public const string CampoDeContacto = FieldNames.Contact;
        /// <summary>
        /// Like the line above, these resolve through the inherited constants, to TypeContact and
        /// UpdateDate.
        /// </summary>
        public const string CampoDeTipoContacto = FieldNames.TypeContact;
        public const string CampoUltimaActualizacion = FieldNames.UpdateDate;

        public int IdProject { get; set; }
        public string Project { get; set; }
        public string Rfc { get; set; }
        public string RazonSocial { get; set; }
        public string Observaciones { get; set; }
    }
}
