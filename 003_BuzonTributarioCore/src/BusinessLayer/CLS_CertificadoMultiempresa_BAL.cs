/*
 * Builds the book definition and template for storing certificate data gathered across several
 * companies. It registers a pair of reports and dashboards for seals and for fiels. It also
 * refreshes the stored rows from every configured project. SyncCertificates drives the refresh: it
 * reads the project list, opens each project's database to read the company RFC, asks CLS_SATFiel
 * for certificates of those RFCs and left-joins them by RFC. It then empties the table and saves
 * every joined row. The CRUD wrappers share one DAL instance, and every method rethrows failures
 * as a new exception prefixed with its own name, keeping only the message text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using System.Reflection;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using BuzonTributarioCore;
using BuzonTributarioCore.Classes;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Business facade over CLS_CertificadoMultiempresa_DAL; the sync and dashboard methods create
    /// their own helper objects per call instead of keeping state.
    /// </summary>
    public class CLS_CertificadoMultiempresa_BAL
    {
        #region Miembros
        /// <summary>
        /// Created once in the constructor and used by Save, SaveIfNotExist, DeleteLogic,
        /// TruncateTable and both Get methods; the report methods build a separate DAL only to read
        /// their SQL scripts.
        /// </summary>
        private CLS_CertificadoMultiempresa_DAL _certificadoMultiempresaDAL;
        public const string TemplateVersion = "1.0.0.1";
        /// <summary>
        /// Used both as the book name in GetBookStructure and as the key for looking up the header
        /// table name in the report methods.
        /// </summary>
        public const string BookName = "BTCertificadosMultiempresa";
        /// <summary>
        /// These four names are the lookup keys for existing reports and dashboards, so the
        /// GetOrCreate methods find previously stored entries by them.
        /// </summary>
        private const string _sellosReportName = "Report_SellosMultiEmpresa";
        private const string _selloDashboardName = "eDash_SellosMultiEmpresa";
        private const string _fielsReportName = "Report_FielsMultiEmpresa";
        private const string _fielsDashboardName = "eDash_FielsMultiEmpresa";
        #endregion
        #region Propiedades
        public string ConnectionString { get; set; }
        #endregion
        #region Constructors
        public CLS_CertificadoMultiempresa_BAL()
        {
            _certificadoMultiempresaDAL = new CLS_CertificadoMultiempresa_DAL();
        }
        #endregion
        #region Methods
        #region Book
        #region BookStructure
        /// <summary>
        /// Combines an active CLS_BookInfo with a template whose version is TemplateVersion and
        /// whose fields come from GetTemplateFields; any failure is rethrown with only its message,
        /// so the original stack trace is not carried along.
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo book = new CLS_BookInfo()
                {
                    Name = BookName,
                    Description = "Almacena información de los certificados multiempresa.",
                    Status = CLS_BookInfo.eStatus.Active
                };

                CLS_Template bookTemplate = new CLS_Template()
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };

                return new CLS_BookStructure(AssemblyName, book, "Book", bookTemplate);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }
        #endregion
        #region Template
        /// <summary>
        /// Returns ten fields, all in section 'E' at X=5 with width 112, stacked vertically: Y
        /// starts at 26 and grows by 20 (26, 46, … 206) while TabIndex starts at 4 and grows by 4
        /// (4, 8, … 40); an eleventh field would continue at Y=226, TabIndex=44 to keep the layout
        /// and tab order.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            CLS_Template_Field_Collection templateFields = new CLS_Template_Field_Collection();

            //-- RFC de empresa
            CLS_Template_Fields templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "RFC",
                Description = "RFC de empresa",
                Coord_X = 5,
                Coord_Y = 26,
                Width = 112,
                TabIndex = 4,
                ActualizaChecka = true
            };
            // A fresh CLS_Template_Fields is created before each Add, so reusing the templateField
            // variable does not alter fields already in the collection.
            templateFields.Add(templateField);

            //-- Número de serie de la Fiel
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "NumeroSerie",
                Description = "Número de serie de la Fiel",
                Coord_X = 5,
                Coord_Y = 46,
                Width = 112,
                TabIndex = 8,
                ActualizaChecka = true
            };
            templateFields.Add(templateField);

            //-- Estado del certificado
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Estado",
                Description = "Estado del certificado",
                Coord_X = 5,
                Coord_Y = 66,
                Width = 112,
                TabIndex = 12,
                ActualizaChecka = true
            };
            templateFields.Add(templateField);

            //-- Tipo de certificado
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Tipo",
                Description = "Tipo de certificado",
                Coord_X = 5,
                Coord_Y = 86,
                Width = 112,
                TabIndex = 16,
                ActualizaChecka = true
            };
            templateFields.Add(templateField);

            //-- Fecha de inicio de la Fiel
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "FechaInicial",
                Description = "Fecha de inicio de la Fiel",
                Coord_X = 5,
                Coord_Y = 106,
                Width = 112,
                TabIndex = 20,
                ActualizaChecka = true
            };
            // Both date fields are FECHA; rows with no matching certificate reach them with
            // DateTime.MinValue from SyncCertificates.
            templateFields.Add(templateField);

            //-- Fecha final de la Fiel
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "FechaFinal",
                Description = "Fecha final de la Fiel",
                Coord_X = 5,
                Coord_Y = 126,
                Width = 112,
                TabIndex = 24,
                ActualizaChecka = true
            };
            templateFields.Add(templateField);

            //-- Razon Social
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "RazonSocial",
                Description = "Razon Social",
                Coord_X = 5,
                Coord_Y = 146,
                Width = 112,
                TabIndex = 28,
                ActualizaChecka = true
            };
            templateFields.Add(templateField);

            //-- Id proyecto
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "IdProject",
                Description = "Id Proyecto",
                Coord_X = 5,
                Coord_Y = 166,
                Width = 112,
                TabIndex = 32,
                ActualizaChecka = true
            };
            // The only NUMERO field; SyncCertificates fills it with the project's Id.
            templateFields.Add(templateField);

            //-- Project
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Project",
                Description = "Proyecto",
                Coord_X = 5,
                Coord_Y = 186,
                Width = 112,
                TabIndex = 36,
                ActualizaChecka = true
            };
            templateFields.Add(templateField);

            //-- Observaciones multiempresa
            templateField = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Observaciones",
                Description = "Observaciones",
                Coord_X = 5,
                Coord_Y = 206,
                Width = 112,
                TabIndex = 40,
                ActualizaChecka = true
            };
            templateFields.Add(templateField);

            return templateFields;
        }
        #endregion
        #endregion
        #region Dashboards
        #region Reportes Sellos
        /// <summary>
        /// Ensures the seals report exists, then loads the dashboard by the id found for its name
        /// or starts a new one, and overwrites its name, description, XML and type on every call.
        /// It saves only when UpdateByChk is true. An existing Id always wins over the save result:
        /// a stored dashboard with Id 7 and UpdateByChk false returns 7 without saving. A new
        /// entity that is not saved returns 0.
        /// </summary>
        public int GetOrCreateDashboardSellosMultiempresa()
        {
            try
            {
                // The report id returned here is discarded; only a failure matters, since it
                // throws and stops the dashboard step.
                GetOrCreateReportSellosMultiempresa();

                CLS_DashboardBAL _dashboardBAL = new CLS_DashboardBAL();

                var entity = _dashboardBAL.GetEntityObject(_dashboardBAL.GetId(_selloDashboardName));

                if (entity is null)
                {
                    entity = new CLS_DashboardInfo();
                }

                entity.Name = _selloDashboardName;
                entity.Description = "Dashboard Sellos Multiempresa";
                entity.XMLName = "Dash_SellosMultiEmpresa.xml";
                // The dashboard XML comes from an embedded resource, so changing the layout means
                // changing that resource.
                entity.XMLContent = Properties.Resources.SellosMultiEmpresa;
                entity.DashboardType = CLS_DashboardInfo.eDashboardType.SingleConsolidated;

                int result = 0;

                if (entity.UpdateByChk)
                {
                    result = _dashboardBAL.Save(entity, null);
                }

                // Checked after the save, so when the entity already carries an Id, that Id
                // replaces whatever Save returned.
                if (entity.Id > 0)
                {
                    result = entity.Id;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(" GetOrCreateDashboardSellosMultiempresa: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the seals report by name or creates it. The DAL script is assigned only when the
        /// report is new, so an existing stored report keeps its current SQLStatement even if the
        /// script changes. It saves only when ActualizarPorChk is true and returns the entity Id
        /// when positive, otherwise the save result or 0.
        /// </summary>
        private int GetOrCreateReportSellosMultiempresa()
        {
            try
            {
                int result = 0;

                CLS_MAESTRA _maestraDAL = new CLS_MAESTRA();
                string HeaderTableName = _maestraDAL.GetHeaderTableName(BookName);

                string sqlReport = new CLS_CertificadoMultiempresa_DAL().GetSellosMultiempresaReportScript();

                CLS_ReportBAL _reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo entity = _reportBAL.GetReport(_sellosReportName);

                if (entity is null)
                {
                    entity = new CLS_ReportInfo()
                    {
                        Name = _sellosReportName,
                        Description = "Reporte de Sellos Multiempresa",
                        ReportType = CLS_ReportInfo.eReportType.Regular,
                        SQLStatement = sqlReport
                    };
                }

                // The save depends entirely on this flag on the entity; an entity without the flag
                // is neither created nor updated.
                if (entity.ActualizarPorChk)
                {
                    result = _reportBAL.Save(entity, null);
                }

                if (entity.Id > 0)
                {
                    result = entity.Id;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetOrCreateReportSellosMultiempresa: {0}", ex.Message));
            }
        }
        #endregion
        #region Reporte Fiels
        /// <summary>
        /// Same sequence as the seals dashboard, using the fiels report, name, description and
        /// FielsMultiEmpresa XML resource.
        /// </summary>
        public int GetOrCreateDashboardFielsMultiempresa()
        {
            try
            {
                GetOrCreateReportFielsMultiempresa();

                CLS_DashboardBAL _dashboardBAL = new CLS_DashboardBAL();

                var entity = _dashboardBAL.GetEntityObject(_dashboardBAL.GetId(_fielsDashboardName));

                if (entity is null)
                {
                    entity = new CLS_DashboardInfo();
                }

                entity.Name = _fielsDashboardName;
                entity.Description = "Dashboard Fiels Multiempresa";
                entity.XMLName = "Dash_FielsMultiEmpresa.xml";
                // Fiels dashboard XML comes from its own embedded resource.
                entity.XMLContent = Properties.Resources.FielsMultiEmpresa;
                entity.DashboardType = CLS_DashboardInfo.eDashboardType.SingleConsolidated;

                int result = 0;

                if (entity.UpdateByChk)
                {
                    result = _dashboardBAL.Save(entity, null);
                }

                if (entity.Id > 0)
                {
                    result = entity.Id;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(" GetOrCreateDashboardFielsMultiempresa: " + ex.Message);
            }
        }

        /// <summary>
        /// Same create-or-load logic as the seals report, with the fiels name and DAL script; an
        /// existing report keeps its stored SQL.
        /// </summary>
        private int GetOrCreateReportFielsMultiempresa()
        {
            try
            {
                int result = 0;

                CLS_MAESTRA _maestraDAL = new CLS_MAESTRA();
                string HeaderTableName = _maestraDAL.GetHeaderTableName(BookName);

                string sqlReport = new CLS_CertificadoMultiempresa_DAL().GetFielsMultiempresaReportScript();

                CLS_ReportBAL _reportBAL = new CLS_ReportBAL();
                CLS_ReportInfo entity = _reportBAL.GetReport(_fielsReportName);

                if (entity is null)
                {
                    entity = new CLS_ReportInfo()
                    {
                        Name = _fielsReportName,
                        Description = "Reporte de Fiels Multiempresa",
                        ReportType = CLS_ReportInfo.eReportType.Regular,
                        SQLStatement = sqlReport
                    };
                }

                if (entity.ActualizarPorChk)
                {
                    result = _reportBAL.Save(entity, null);
                }

                if (entity.Id > 0)
                {
                    result = entity.Id;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetOrCreateReportFielsMultiempresa: {0}", ex.Message));
            }
        }
        #endregion
        #endregion
        #region Operaciones CRUD

        #region Save
        /// <summary>
        /// Null input throws before reaching the DAL; Id 0 inserts and any other Id updates,
        /// returning the DAL result. Rows built in SyncCertificates never set Id, so they take the
        /// insert path.
        /// </summary>
        public int Save(CLS_CertificadoMultiempresa_Info certificadoInfo)
        {
            try
            {
                if (certificadoInfo is null)
                {
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");
                }

                if (certificadoInfo.Id == 0)
                {
                    return _certificadoMultiempresaDAL.Insert(certificadoInfo);
                }
                else
                {
                    return _certificadoMultiempresaDAL.Update(certificadoInfo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Save: " + ex.Message);
            }
        }

        /// <summary>
        /// Upsert keyed by NumeroSerie: any Id passed in is replaced by the one the DAL finds for
        /// that serial number. If serial 'A1' is stored with Id 12, the row is updated as Id 12; if
        /// not found, Id becomes 0 and it is inserted. A null argument fails on the first access
        /// and is rethrown with this method's prefix.
        /// </summary>
        public int SaveIfNotExist(CLS_CertificadoMultiempresa_Info certificadoInfo)
        {
            try
            {
                certificadoInfo.Id = _certificadoMultiempresaDAL.GetId(certificadoInfo.NumeroSerie);

                if (certificadoInfo.Id == 0)
                {
                    return _certificadoMultiempresaDAL.Insert(certificadoInfo);
                }
                else
                {
                    return _certificadoMultiempresaDAL.Update(certificadoInfo);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SaveIfNotExist: " + ex.Message);
            }
        }

        /// <summary>
        /// Pass-through to the DAL's DeleteLogic; the returned int is whatever the DAL reports.
        /// </summary>
        public int DeleteLogic(int id)
        {
            try
            {
                return _certificadoMultiempresaDAL.DeleteLogic(id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteLogic: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Empties the whole certificate table; SyncCertificates calls it right before re-inserting
        /// all rows.
        /// </summary>
        public void TruncateTable()
        {
            try
            {
                _certificadoMultiempresaDAL.TruncateTable();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("TruncateTable: {0}", ex.Message));
            }
        }
        #endregion

        #region Get
        /// <summary>
        /// Pass-through lookup by id; the result for an unknown id is decided by the DAL.
        /// </summary>
        public CLS_CertificadoMultiempresa_Info GetEntityObject(int id)
        {
            try
            {
                return _certificadoMultiempresaDAL.GetEntityObject(id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Pass-through that returns the DAL's full list of stored rows.
        /// </summary>
        public List<CLS_CertificadoMultiempresa_Info> GetEntityObjects()
        {
            try
            {
                return _certificadoMultiempresaDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjects: {0}", ex.Message));
            }
        }
        #endregion
        #endregion
        #region Metodos generales

        /// <summary>
        /// Full refresh. It builds one row per project with company data and observations, then
        /// looks up certificates for the non-empty RFCs. After joining, it replaces the table
        /// contents. Any exception in a step aborts the whole sync with nested prefixes, for
        /// example "SyncCertificates: GetCompanies: ValidateConnection: …".
        /// </summary>
        public void SyncCertificates()
        {
            try
            {
                // GetProjects throws when there are no projects, so the rest of the sync only runs
                // with at least one project.
                List<LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo> projects = GetProjects();

                List<CLS_CertificadoMultiempresa_Info> companies = GetCompanies(projects);


                // Projects whose RFC could not be read are left out of the certificate search but
                // stay in companies.
                List<string> rfcs = companies.Where(table => !string.IsNullOrEmpty(table.RFC)).Select(table => table.RFC).ToList();

                List<CLS_Certificado_Info> certificados = GetCerticates(rfcs);

                // When no certificates come back (null or empty), companies are saved as built,
                // with no certificate fields filled.
                if (certificados != null && certificados.Count > 0)
                {
                    // Left outer join on RFC: a company with two certificates for its RFC yields
                    // two rows, one with none yields a single row with empty Estado, NumeroSerie
                    // and Tipo and DateTime.MinValue dates. A null company RFC is compared as "".
                    // Each output row is a new object carrying the company's project, RFC, name
                    // and observations.
                    companies = companies.AsEnumerable().GroupJoin(certificados, company => company.RFC ?? "", certificado => certificado.RFC, (company, gj) => new { company, gj })
                                                    .SelectMany(a => a.gj.DefaultIfEmpty(), (a, sub) => new CLS_CertificadoMultiempresa_Info
                                                    {
                                                        IdProject = a.company.IdProject,
                                                        Project = a.company.Project,
                                                        RFC = a.company.RFC,
                                                        RazonSocial = a.company.RazonSocial,
                                                        Estado = sub?.Estado ?? "",
                                                        FechaInicial = sub?.FechaInicial ?? DateTime.MinValue,
                                                        FechaFinal = sub?.FechaFinal ?? DateTime.MinValue,
                                                        NumeroSerie = sub?.NumeroSerie ?? "",
                                                        Tipo = sub?.Tipo ?? "",
                                                        Observaciones = a.company.Observaciones
                                                    }).ToList();
                }

                // GetCompanies adds one row per project, so after GetProjects this list holds at
                // least one row and the table is emptied.
                if (companies != null && companies.Count > 0)
                {
                    // The table is emptied before any save; if a later Save throws, the table
                    // keeps only the rows saved so far.
                    TruncateTable();
                    companies.ForEach(x => Save(x));
                }

            }
            catch (Exception ex)
            {
                throw new Exception("SyncCertificates: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs CLS_SATFiel in search-only mode over the given RFC list. A non-empty ErrorMessage
        /// after Start is turned into an exception. Otherwise its Certificados list is returned as
        /// is, possibly null, which SyncCertificates tolerates.
        /// </summary>
        private List<CLS_Certificado_Info> GetCerticates(List<string> rfcs)
        {
            try
            {
                CLS_SATFiel satFiel = new CLS_SATFiel();
                satFiel.RFCList = rfcs;
                satFiel.OnlySearch = true;

                satFiel.Start();

                if (!string.IsNullOrEmpty(satFiel.ErrorMessage))
                {
                    throw new Exception(satFiel.ErrorMessage);
                }

                return satFiel.Certificados;
            }
            catch (Exception ex)
            {
                throw new Exception("GetCerticadosFromRFCs: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the project list through CLS_Project.DeserializeProjects and treats a null or
        /// empty list as an error.
        /// </summary>
        private List<LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo> GetProjects()
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project bal = new LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project();
                List<LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo> projects = bal.DeserializeProjects();

                if (projects is null || projects.Count == 0)
                {
                    throw new Exception("No se encuentra el project.sys o este esta vació.");
                }

                return projects;
            }
            catch (Exception ex)
            {
                throw new Exception("GetProjects: " + ex.Message);
            }
        }

        /// <summary>
        /// For each project, it records Id and ConfigurationName and then validates the connection;
        /// a project without a usable connection is added with only that observation. Otherwise it
        /// reads company info and, when an RFC was found, the fiel data. Observations accumulate
        /// with a trailing ", ". An exception from any project is not caught per project, so it
        /// ends the whole loop.
        /// </summary>
        private List<CLS_CertificadoMultiempresa_Info> GetCompanies(List<LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo> projects)
        {
            try
            {
                List<CLS_CertificadoMultiempresa_Info> result = new List<CLS_CertificadoMultiempresa_Info>();

                CLS_CertificadoMultiempresa_Info company = null;

                for (int i = 0; i < projects.Count; i++)
                {
                    company = new CLS_CertificadoMultiempresa_Info();

                    LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo project = projects[i];

                    company.IdProject = project.Id;
                    company.Project = project.ConfigurationName;


                    string connectionString = ValidateConnection(project, company);

                    if (string.IsNullOrEmpty(connectionString))
                    {
                        result.Add(company);
                        continue;
                    }

                    // Sets RFC and RazonSocial when the company book and data exist, otherwise
                    // only appends an observation.
                    ExtractCompanyInfo(company, connectionString);

                    // The fiel lookup is skipped when no company RFC was read, so such rows keep
                    // an empty RFC.
                    if (!string.IsNullOrEmpty(company.RFC))
                    {
                        CLS_FielTemporalInfo fielTemporalInfo = GetFiel(company, connectionString);

                        if (fielTemporalInfo is null)
                        {
                            // GetFiel has already appended its own reason, so a failed lookup
                            // leaves two observations, such as the missing book followed by this
                            // one.
                            company.Observaciones += "No se logro ubicar el RFC de la empresa, ";
                        }
                        else
                        {
                            // When fiel data exists, its RFC replaces the RFC read from the
                            // company book, and the certificate join then uses the fiel RFC.
                            company.RFC = fielTemporalInfo.RFC;
                        }
                    }

                    result.Add(company);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("GetCompanies: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks that the Aud_FielTemporal book exists in the project database before reading fiel
        /// info. It returns null in both failure cases, a missing book or missing data, and leaves
        /// the reason in Observaciones.
        /// </summary>
        private CLS_FielTemporalInfo GetFiel(CLS_CertificadoMultiempresa_Info certificado, string connectionString)
        {
            try
            {
                CLS_Book _bookBAL = new CLS_Book() { ConnectionString = connectionString };

                if (_bookBAL.ChkifBookExists("Aud_FielTemporal"))
                {
                    CLS_FielTemporal_BAL _fielTemporalBAL = new CLS_FielTemporal_BAL(connectionString);
                    CLS_FielTemporalInfo _fielTemporalInfo = _fielTemporalBAL.GetFielInfo();

                    if (_fielTemporalInfo is null)
                    {
                        certificado.Observaciones += "No se ha capturado la información de la Fiel, ";
                    }
                    else
                    {
                        return _fielTemporalInfo;
                    }
                }
                else
                {
                    certificado.Observaciones += "No existe el book de la Fiel, ";
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new Exception("GetFiel: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the project's SystemConnectionString only when it is non-empty and a test
        /// connection succeeds; otherwise it returns an empty string. Both failures write the same
        /// message.
        /// </summary>
        private string ValidateConnection(LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo project, CLS_CertificadoMultiempresa_Info certificado)
        {
            try
            {
                LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project _projectBAL = new LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project();

                string connectionString = _projectBAL.GetConnectionStringsObject(project)?.SystemConnectionString ?? "";

                if (string.IsNullOrEmpty(connectionString))
                {
                    // Assigns rather than appends; this is the first observation written for the
                    // freshly created row, so nothing is lost.
                    certificado.Observaciones = "No se pudo establecer conexión con la Base de datos.";
                    return string.Empty;
                }

                // The connection is tested here so later book lookups are not attempted against an
                // unreachable database.
                if (!LORVAVEX.EVRERA.DataAccess.SqlHelper.VerifyDatabaseConnection(connectionString))
                {
                    certificado.Observaciones = "No se pudo establecer conexión con la Base de datos.";
                    return string.Empty;
                }

                return connectionString;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ValidateConnection: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reads RFC and RazonSocial from the company book in the project database when the
        /// eFact_CompanyInfo book exists. A missing book or missing data only appends an
        /// observation and leaves RFC unset. Failures are rethrown with the prefix
        /// "CheckCompanyInfo" rather than this method's name.
        /// </summary>
        private void ExtractCompanyInfo(CLS_CertificadoMultiempresa_Info certificado, string connectionString)
        {
            try
            {
                CLS_Book _bookBAL = new CLS_Book() { ConnectionString = connectionString };

                if (_bookBAL.ChkifBookExists("eFact_CompanyInfo"))
                {
                    CLS_CompaniaBAL _companiaBAL = new CLS_CompaniaBAL() { ConnectionString = connectionString };

                    CLS_CompaniaInfo companiaInfo = _companiaBAL.GetCompaniaInfo();

                    if (companiaInfo is null)
                    {
                        certificado.Observaciones += "No se ha capturado la información de la Empresa, ";
                    }
                    else
                    {
                        certificado.RFC = companiaInfo.Rfc;
                        certificado.RazonSocial = companiaInfo.RazonSocial;

                    }
                }
                else
                {
                    certificado.Observaciones += "No existe el book de la información de la Empresa, ";
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CheckCompanyInfo: {0}", ex.Message));
            }
        }

        #endregion
        #endregion
    }
}
