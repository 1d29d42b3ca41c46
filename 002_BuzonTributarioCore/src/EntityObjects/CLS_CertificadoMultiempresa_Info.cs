/*
 * Extends the certificate record with a project id and name, a company name and observations,
 * keeping every base property.
 */
using System;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_CertificadoMultiempresa_Info : CLS_Certificado_Info
    {
        #region Attributes

        public int IdProject { get; set; }
        public string Project { get; set; }

        public string RazonSocial { get; set; }
        public string Observaciones { get; set; }

        #region enum
        /// <summary>
        /// Declared with new to hide the base FieldNames while inheriting from it, so
        /// CLS_CertificadoMultiempresa_Info.FieldNames.Id still resolves to NUM_DOC next to the
        /// four added keys.
        /// </summary>
        public new class FieldNames : CLS_Certificado_Info.FieldNames
        {
            public const string IdProject = "IdProject";
            public const string Project = "Project";
            public const string RazonSocial = "RazonSocial";
            public const string Observaciones = "Observaciones";
        }
        #endregion

        #endregion Attributes

    }
}
