/*
 * Extends the certificate record with project, company name and observation fields. The derived
 * FieldNames hides the base nested class with new but also inherits from it, so it exposes all
 * base constants plus four more.
 */
namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_CertificadoMultiempresa_Info : CLS_Certificado_Info
    {
        #region FieldNames (Class)

        public new class FieldNames : CLS_Certificado_Info.FieldNames
        {
            public const string IdProject = "IdProject";
            public const string Project = "Project";
            public const string RazonSocial = "RazonSocial";
            public const string Observaciones = "Observaciones";
        }

        #endregion

        public int IdProject { get; set; }
        public string Project { get; set; }
        public string RazonSocial { get; set; }
        public string Observaciones { get; set; }
    }
}
