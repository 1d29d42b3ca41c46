/*
 * Extends the contact record with a project id and name, an RFC, a company name and observations.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_ContactoMultiempresa_Info : CLS_Contacto_Info
    {
        #region Attributes

        public int IdProject { get; set; }
        public string Project { get; set; }
        public string Rfc { get; set; }
        public string RazonSocial { get; set; }
        public string Observaciones { get; set; }

        #region enum
        /// <summary>
        /// Declared with new to hide the base FieldNames while inheriting from it, so base keys
        /// such as Id, mapped to NUM_DOC, stay reachable through this class name.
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

        #endregion Attributes

    }
}
