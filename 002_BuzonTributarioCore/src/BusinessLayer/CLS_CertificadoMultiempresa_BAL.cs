/*
 * Keeps a table of certificate rows for the configured projects and registers the book template,
 * reports and dashboards that show them. SyncCertificates drives the main flow: it reads the
 * project list and opens each project's database to read the company RFC, company name and Fiel
 * data. It then runs a certificate search for those RFCs, left-joins the results back onto the
 * companies, empties the table and saves the joined rows. Problems found in a project are not
 * thrown but collected as text in Observaciones, so an unreachable or incomplete project still
 * gets a row. Each method wraps any exception in a new one whose message starts with a method
 * label, so a deep failure surfaces as nested prefixes such as "SyncCertificates: GetCompanies:
 * ValidateConnection: ...".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BuzonTributarioCore.Classes;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.EVRERA.DataAccess;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Business layer over the multi-company certificate table. Row access goes through the single
    /// DAL instance created in the constructor, while the book, project, report and dashboard
    /// helpers are created fresh inside each method that needs them.
    /// </summary>
    public class CLS_CertificadoMultiempresa_BAL
    {
        #region constantes

        /// <summary>
        /// The template version and book name are written into the book structure. BookName is also
        /// the key the report methods pass to GetHeaderTableName.
        /// </summary>
        public const string TemplateVersion = "1.0.0.1";
        public const string BookName = "BTCertificadosMultiempresa";
        /// <summary>
        /// These names are used to look up existing reports and dashboards, so an existing one is
        /// found and reused rather than created again.
        /// </summary>
        const string _sellosReportName = "Report_SellosMultiEmpresa";
        const string _selloDashboardName = "eDash_SellosMultiEmpresa";
        const string _fielsReportName = "Report_FielsMultiEmpresa";
        const string _fielsDashboardName = "eDash_FielsMultiEmpresa";

        #endregion

        #region propiedades

        public string ConnectionString { get; set; }

        #endregion

        #region propiedades de clase

        /// <summary>
        /// Shared by Save, SaveIfNotExist, DeleteLogic, TruncateTable and the read methods. The
        /// report methods build their own DAL instance instead.
        /// </summary>
        CLS_CertificadoMultiempresa_DAL _certificadoMultiempresaDAL;

        #endregion

        #region consutructores

        public CLS_CertificadoMultiempresa_BAL()
        {
            _certificadoMultiempresaDAL = new CLS_CertificadoMultiempresa_DAL();
        }

        #endregion

        #region metodos

        #region debooks

        /// <summary>
        /// Builds the book definition from three parts: the book info with Active status, a
        /// template carrying TemplateVersion and the field list from GetTemplateFields, and the
        /// given assembly name with the fixed type "Book".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo json = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena información de los certificados multiempresa.",
                    Status = CLS_BookInfo.eStatus.Active
                };
                CLS_Template template = new CLS_Template()
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };
                return new CLS_BookStructure(AssemblyName, json, "Book", template);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds the ten template fields in display order. Each field sits at X 5 with width 112.
        /// Y grows by 20 per field, starting at 26 (3+23, 23+23, ... 183+23 = 206). TabIndex grows
        /// by 4, from 4 to 40, so tab order follows the vertical order. Fields are TEXTO, except
        /// FECHA for the two dates and NUMERO for IdProject. A new field keeps both steps, e.g. the
        /// next one at Y 226 with TabIndex 44.
        /// </summary>
        public LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Template_Field_Collection GetTemplateFields()
        {
            var data = new LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer.CLS_Template_Field_Collection();
            var field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "RFC",
                Description = "RFC de empresa",
                Coord_X = 5,
                Coord_Y = 3 + 23,
                Width = 112,
                TabIndex = 4,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "NumeroSerie",
                Description = "Número de serie de la Fiel",
                Coord_X = 5,
                Coord_Y = 23 + 23,
                Width = 112,
                TabIndex = 8,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "Estado",
                Description = "Estado del certificado",
                Coord_X = 5,
                Coord_Y = 43 + 23,
                Width = 112,
                TabIndex = 12,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "Tipo",
                Description = "Tipo de certificado",
                Coord_X = 5,
                Coord_Y = 63 + 23,
                Width = 112,
                TabIndex = 16,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "FECHA",
                FieldName = "FechaInicial",
                Description = "Fecha de inicio de la Fiel",
                Coord_X = 5,
                Coord_Y = 83 + 23,
                Width = 112,
                TabIndex = 20,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "FECHA",
                FieldName = "FechaFinal",
                Description = "Fecha final de la Fiel",
                Coord_X = 5,
                Coord_Y = 103 + 23,
                Width = 112,
                TabIndex = 24,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "RazonSocial",
                Description = "Razon Social",
                Coord_X = 5,
                Coord_Y = 123 + 23,
                Width = 112,
                TabIndex = 28,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "NUMERO",
                FieldName = "IdProject",
                Description = "Id Proyecto",
                Coord_X = 5,
                Coord_Y = 143 + 23,
                Width = 112,
                TabIndex = 32,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "Project",
                Description = "Proyecto",
                Coord_X = 5,
                Coord_Y = 163 + 23,
                Width = 112,
                TabIndex = 36,
                ActualizaChecka = true
            };
            data.Add(field);
            field = new CLS_Template_Fields
            {
                SectionType = char.Parse("E"),
                FieldType = "TEXTO",
                FieldName = "Observaciones",
                Description = "Observaciones",
                Coord_X = 5,
                Coord_Y = 183 + 23,
                Width = 112,
                TabIndex = 40,
                ActualizaChecka = true
            };
            data.Add(field);

            return data;
        }

        /// <summary>
        /// Makes sure the seals report exists first, then finds the seals dashboard by name or
        /// starts a new one. Name, description, XML file name and the XML content from resources
        /// are overwritten on every call, whether the dashboard is new or existing.
        /// </summary>
        public int GetOrCreateDashboardSellosMultiempresa()
        {
            try
            {
                int reportId = GetOrCreateReportSellosMultiempresa();

                CLS_DashboardBAL dashboardBAL = new CLS_DashboardBAL();
                CLS_DashboardInfo dashboardInfo = dashboardBAL.GetEntityObject(dashboardBAL.GetId(_selloDashboardName));

                // A null result means no dashboard with this name was found, so a blank one is
                // started.
                if (dashboardInfo == null)
                {
                    dashboardInfo = new CLS_DashboardInfo();
                }

                dashboardInfo.Name = _selloDashboardName;
                dashboardInfo.Description = "Dashboard Sellos Multiempresa";
                dashboardInfo.XMLName = "Dash_SellosMultiEmpresa.xml";
                dashboardInfo.XMLContent = Properties.Resources.SellosMultiEmpresa;
                dashboardInfo.DashboardType = CLS_DashboardInfo.eDashboardType.Report;

                int dashboardId = 0;

                // Whether anything is persisted depends on the object's UpdateByChk flag. When it
                // is false, nothing is saved and the edits above stay in memory only.
                if (dashboardInfo.UpdateByChk)
                {
                    dashboardId = dashboardBAL.Save(dashboardInfo, null);
                }

                // A positive Id on the object takes precedence over the value Save returned. With
                // no save and an Id of 0, the method returns 0.
                if (dashboardInfo.Id > 0)
                {
                    dashboardId = dashboardInfo.Id;
                }

                return dashboardId;
            }
            catch (Exception ex)
            {

                throw new Exception(string.Concat(" GetOrCreateDashboardSellosMultiempresa: ", ex.Message));
            }
        }

        /// <summary>
        /// Gets the seals report by name, and only when none exists creates one in memory with the
        /// DAL's SQL script. An existing report keeps its own SQL and description; the script
        /// fetched here is applied only to a new report.
        /// </summary>
        private int GetOrCreateReportSellosMultiempresa()
        {
            try
            {
                int result = 0;
                CLS_MAESTRA maestraDAL = new CLS_MAESTRA();
                string tableName = maestraDAL.GetHeaderTableName(BookName);
                BuzonTributarioCore.DataLayer.CLS_CertificadoMultiempresa_DAL dal = new BuzonTributarioCore.DataLayer.CLS_CertificadoMultiempresa_DAL();

                string sqlStatement = dal.GetSellosMultiempresaReportScript();

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();
                
                CLS_ReportInfo reportInfo = reportBAL.GetReport(_sellosReportName);

                if (reportInfo == null) reportInfo = new CLS_ReportInfo
                {
                   Name= _sellosReportName,
                   Description = "Reporte de Sellos Multiempresa",
                   ReportType = CLS_ReportInfo.eReportType.Chart,
                   SQLStatement = sqlStatement
                };
                
                // Saving is gated by the report's ActualizarPorChk flag. The returned value
                // follows the dashboard rule: a positive Id on the object wins, otherwise it is
                // the Save result, or 0 when nothing was saved.
                if (reportInfo.ActualizarPorChk)
                {
                    result = reportBAL.Save(reportInfo, null);
                }
                if (reportInfo.Id > 0)
                {
                    result = reportInfo.Id;
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetOrCreateReportSellosMultiempresa: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Same flow as the seals dashboard, but for the Fiel dashboard and its report, with its
        /// own names and resource XML.
        /// </summary>
        public int GetOrCreateDashboardFielsMultiempresa()
        {
            try
            {
                int reportId = GetOrCreateReportFielsMultiempresa();

                CLS_DashboardBAL dashboardBAL = new CLS_DashboardBAL();
                CLS_DashboardInfo dashboardInfo = dashboardBAL.GetEntityObject(dashboardBAL.GetId(_fielsDashboardName));

                if (dashboardInfo == null)
                {
                    dashboardInfo = new CLS_DashboardInfo();
                }

                dashboardInfo.Name = _fielsDashboardName;
                dashboardInfo.Description = "Dashboard Fiels Multiempresa";
                dashboardInfo.XMLName = "Dash_FielsMultiEmpresa.xml";
                dashboardInfo.XMLContent = Properties.Resources.FielsMultiEmpresa;
                dashboardInfo.DashboardType = CLS_DashboardInfo.eDashboardType.Report;

                int dashboardId = 0;

                if (dashboardInfo.UpdateByChk)
                {
                    dashboardId = dashboardBAL.Save(dashboardInfo, null);
                }

                if (dashboardInfo.Id > 0)
                {
                    dashboardId = dashboardInfo.Id;
                }

                return dashboardId;
            }
            catch (Exception ex)
            {

                throw new Exception(string.Concat(" GetOrCreateDashboardFielsMultiempresa: ", ex.Message));
            }
        }

        /// <summary>
        /// Same lookup-or-create logic as the seals report, using the Fiel report name and the Fiel
        /// SQL script from the DAL.
        /// </summary>
        private int GetOrCreateReportFielsMultiempresa()
        {
            try
            {
                int result = 0;
                CLS_MAESTRA maestraDAL = new CLS_MAESTRA();
                string tableName = maestraDAL.GetHeaderTableName(BookName);
                BuzonTributarioCore.DataLayer.CLS_CertificadoMultiempresa_DAL dal = new BuzonTributarioCore.DataLayer.CLS_CertificadoMultiempresa_DAL();

                string sqlStatement = dal.GetFielsMultiempresaReportScript();

                CLS_ReportBAL reportBAL = new CLS_ReportBAL();

                CLS_ReportInfo reportInfo = reportBAL.GetReport(_fielsReportName);

                if (reportInfo == null) reportInfo = new CLS_ReportInfo
                {
                    Name = _fielsReportName,
                    Description = "Reporte de Fiels Multiempresa",
                    ReportType = CLS_ReportInfo.eReportType.Chart,
                    SQLStatement = sqlStatement
                };

                if (reportInfo.ActualizarPorChk)
                {
                    result = reportBAL.Save(reportInfo, null);
                }
                if (reportInfo.Id > 0)
                {
                    result = reportInfo.Id;
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetOrCreateReportFielsMultiempresa: {0}", ex.Message));
            }
        }



        #endregion

        /// <summary>
        /// Chooses insert or update from the Id: 0 means a new row, and any other value updates the
        /// row with that Id. It returns whatever the DAL call returns. A null argument throws
        /// before the DAL is touched, and its message then reads "Save: No recibí ...".
        /// </summary>
        public int Save(CLS_CertificadoMultiempresa_Info certificadoInfo)
        {
            try
            {
                if (certificadoInfo == null)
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
        /// Looks up the row by NumeroSerie and overwrites the caller's Id with the result. It
        /// inserts when the lookup gives 0 and updates otherwise, so a matching serial number leads
        /// to an update of that row rather than a skip. A null argument fails on the first member
        /// access and is reported with the "SaveIfNotExist: " prefix.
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
        /// Passes the id straight to the DAL's DeleteLogic and returns its result.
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
        /// Empties the whole table through the DAL. SyncCertificates calls it just before saving
        /// all the rows again.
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

        /// <summary>
        /// Rebuilds the table from scratch, in a fixed order: projects, then one company row per
        /// project, then the RFC list, then the certificate search. Only after all these lookups
        /// succeed is the table truncated and refilled. GetProjects throws on an empty list and
        /// GetCompanies adds one row per project, so whenever the check below is reached the list
        /// is non-empty and the truncate runs.
        /// </summary>
        public void SyncCertificates()
        {
            try
            {
                List<CLS_ProjectInfo> projects = GetProjects();
                List<CLS_CertificadoMultiempresa_Info> companies = GetCompanies(projects);
                // Companies whose database could not be reached, or whose company data was
                // missing, have no RFC and are left out of the search. They still stay in the
                // company list.
                List<string> rfcList = companies.Where(table => !string.IsNullOrEmpty(table.RFC)).Select(table => table.RFC).ToList();
                List<CLS_Certificado_Info> certificados = GetCerticates(rfcList);

                // When the search returns null or nothing, the join is skipped and the company
                // rows are saved as they are, without certificate data.
                if (certificados != null && certificados.Count > 0)
                {
                    // Left outer join on RFC. Every company is kept, a null company RFC is matched
                    // as "", and each matching certificate gives its own row. Example: three
                    // projects, one whose RFC has two certificates, one with none and one
                    // unreachable, give 2 + 1 + 1 = 4 rows. Rows without a certificate get empty
                    // strings for Estado, NumeroSerie and Tipo and DateTime.MinValue for both
                    // dates.
                    companies = companies.AsEnumerable()
                        .GroupJoin(
                            certificados,
                            company => company.RFC ?? "",
                            certificado => certificado.RFC,
                            ( company, gj) => new { company, gj })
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

                if (companies != null && companies.Count > 0)
                {
                    TruncateTable();
                    // Rows are saved one at a time after the truncate. An exception from any Save
                    // stops the loop and is reported with the SyncCertificates prefix.
                    companies.ForEach(x => Save(x));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("SyncCertificates: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the certificate search for the given RFCs in search-only mode. A non-empty
        /// ErrorMessage after Start becomes an exception. Otherwise the Certificados list is
        /// returned as is, and SyncCertificates handles a null result. Errors carry the prefix
        /// "GetCerticadosFromRFCs: ".
        /// </summary>
        List<CLS_Certificado_Info> GetCerticates(List<string> rfcs)
        {
            try
            {
                CLS_SATFiel satfiel = new CLS_SATFiel
                {
                    RFCList = rfcs,
                    OnlySearch = true
                };
                satfiel.Start();

                if (!string.IsNullOrEmpty(satfiel.ErrorMessage))
                {
                    throw new Exception(satfiel.ErrorMessage);
                }

                return satfiel.Certificados;
            }
            catch (Exception ex)
            {
                throw new Exception("GetCerticadosFromRFCs: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the project list through DeserializeProjects. A null or empty list throws, which
        /// stops the sync before the table is truncated.
        /// </summary>
        List<CLS_ProjectInfo> GetProjects()
        {
            try
            {
                CLS_Project projectBAL = new CLS_Project();
                List<CLS_ProjectInfo> projects = projectBAL.DeserializeProjects();

                if (projects == null || projects.Count == 0)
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
        /// Builds one row per project, in project order, and never drops a project. Each row starts
        /// with the project Id and configuration name. If the connection check fails, the row is
        /// added with only its message in Observaciones and the rest is skipped. Otherwise the
        /// company data is read, and the Fiel is looked up only when an RFC was found.
        /// </summary>
        List<CLS_CertificadoMultiempresa_Info> GetCompanies(List<CLS_ProjectInfo> projects)
        {
            try
            {
                List<CLS_CertificadoMultiempresa_Info> certificados = new List<CLS_CertificadoMultiempresa_Info>();
                CLS_CertificadoMultiempresa_Info certificado = null;

                for (int i = 0; i < projects.Count; i++)
                {
                    certificado = new CLS_CertificadoMultiempresa_Info();
                    CLS_ProjectInfo project = projects[i];
                    certificado.IdProject = project.Id;
                    certificado.Project = project.ConfigurationName;
                    string connectionString = ValidateConnection(project, certificado);

                    if (string.IsNullOrEmpty(connectionString))
                    {
                        certificados.Add(certificado);
                        continue;
                    }

                    ExtractCompanyInfo(certificado, connectionString);

                    if (!string.IsNullOrEmpty(certificado.RFC))
                    {
                        CLS_FielTemporalInfo fiel = GetFiel(certificado, connectionString);

                        // GetFiel has already appended its own reason, so a row can end with two
                        // notes, e.g. "No existe el book de la Fiel, No se logro ubicar el RFC de
                        // la empresa, ".
                        if (fiel == null)
                        {
                            certificado.Observaciones += "No se logro ubicar el RFC de la empresa, ";
                        }
                        else
                        {
                            // The RFC read from the Fiel replaces the one from the company data,
                            // so the join in SyncCertificates matches certificates on the Fiel's
                            // RFC. When no Fiel is found, the company RFC stays in place.
                            certificado.RFC = fiel.RFC;
                        }
                    }

                    certificados.Add(certificado);
                }

                return certificados;
            }
            catch (Exception ex)
            {
                throw new Exception("GetCompanies: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the Fiel data from the project database only when the Aud_FielTemporal book
        /// exists and holds captured data. If either is missing, it appends a note to Observaciones
        /// and returns null.
        /// </summary>
        CLS_FielTemporalInfo GetFiel(CLS_CertificadoMultiempresa_Info certificado, string connectionString)
        {
            try
            {
                CLS_Book bookBAL = new CLS_Book
                {
                    ConnectionString = connectionString
                };

                bool bookExists = bookBAL.ChkifBookExists("Aud_FielTemporal");

                if (bookExists)
                {
                    CLS_FielTemporal_BAL fielBAL = new CLS_FielTemporal_BAL(connectionString);
                    CLS_FielTemporalInfo fielInfo = fielBAL.GetFielInfo();

                    if (fielInfo == null)
                    {
                        certificado.Observaciones += "No se ha capturado la información de la Fiel, ";
                    }
                    else
                    {
                        return fielInfo;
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
        /// Returns the project's system connection string only if it is non-empty and a connection
        /// test succeeds. Otherwise it sets Observaciones and returns an empty string, which
        /// GetCompanies treats as an unreachable project. The note is assigned rather than appended
        /// because it is the first note on a fresh row.
        /// </summary>
        string ValidateConnection(CLS_ProjectInfo project, CLS_CertificadoMultiempresa_Info certificado)
        {
            try
            {
                CLS_Project projectBAL = new CLS_Project();
                // A null connection-strings object and a null SystemConnectionString both fall
                // back to "", so both lead to the same message.
                string connectionString = projectBAL.GetConnectionStringsObject(project)?.SystemConnectionString ?? "";
                if (string.IsNullOrEmpty(connectionString))
                {
                    certificado.Observaciones = "No se pudo establecer conexión con la Base de datos.";
                    return string.Empty;
                }

                bool connectionOK = SqlHelper.VerifyDatabaseConnection(connectionString);

                if (!connectionOK)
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
        /// Fills RFC and company name from the eFact_CompanyInfo book of the project database. A
        /// missing book or missing company data leaves RFC empty and appends a note, which makes
        /// GetCompanies skip the Fiel lookup. Errors carry the prefix "CheckCompanyInfo: ".
        /// </summary>
        void ExtractCompanyInfo(CLS_CertificadoMultiempresa_Info certificado, string connectionString)
        {
            try
            {
                CLS_Book bookBAL = new CLS_Book
                {
                    ConnectionString = connectionString
                };

                bool bookExists = bookBAL.ChkifBookExists("eFact_CompanyInfo");

                if (bookExists)
                {
                    CLS_CompaniaBAL companyBAL = new CLS_CompaniaBAL
                    {
                        ConnectionString = connectionString
                    };
                    CLS_CompaniaInfo company = companyBAL.GetCompaniaInfo();

                    if (company == null)
                    {
                        certificado.Observaciones += "No se ha capturado la información de la Empresa, ";
                    }
                    else
                    {
                        certificado.RFC = company.Rfc;
                        certificado.RazonSocial = company.RazonSocial;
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
    }
}
