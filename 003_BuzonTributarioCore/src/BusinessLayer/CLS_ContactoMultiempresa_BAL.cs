/*
 * Keeps a table of contact details for many companies and rebuilds it by scanning every configured
 * project. GetBookStructure and GetTemplateFields describe the book's layout. Save, DeleteLogic
 * and the read methods pass single records to the data-access object created in the constructor.
 * The two GetOrCreate methods register a query report and a dashboard by name, and the dashboard
 * call creates the report first. VerifyMultiCompany runs the scan: for each project it checks the
 * database connection, reads the company data, loads the Fiel, then queries contacts and
 * communiqués, writing notes into Observaciones along the way. At the end it truncates the table
 * and saves the collected rows.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.Classes;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using System;
using System.Collections.Generic;
using System.IO;


namespace BuzonTributarioCore.BusinessLayer
{
    public class CLS_ContactoMultiempresa_BAL
    {
        /// <summary>
        /// Created once per instance in the constructor, and every persistence and truncate call in
        /// this class goes through it.
        /// </summary>
        private CLS_ContactoMultiempresa_DAL contactoDAL;
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = "BTContactosMultiempresa";

        private const string _contactsReportName = "Report_Contactos_Multiempresa";
        private const string _contactosDashboardName = "eDash_Contactos_Multiempresa";
        #region Constructors
        public CLS_ContactoMultiempresa_BAL()
        {
            contactoDAL = new CLS_ContactoMultiempresa_DAL();
        }
        #endregion

        #region Templates
        /// <summary>
        /// Combines the book metadata with a template built from GetTemplateFields. Any failure is
        /// rethrown as a new Exception whose message is prefixed with "GetBookStructure: ".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo bookInfo = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena la información de los contactos de las empresas.",
                    Status = CLS_BookInfo.eStatus.Active
                };

                CLS_Template bookTemplate = new CLS_Template
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };
                return new CLS_BookStructure(AssemblyName, bookInfo, "Book", bookTemplate);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "GetBookStructure", ex.Message));
            }
        }

        /// <summary>
        /// Builds ten fields, all in section 'E', with TabIndex rising by 4 from 8 to 44. Only the
        /// text fields and TypeContact set a Length, and the date fields and the remaining text
        /// fields leave it at its default.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            CLS_Template_Field_Collection fields = new CLS_Template_Field_Collection();
            CLS_Template_Fields field;

            // Each field gets a fresh object before it is added, because the collection keeps the
            // instance it is handed.
            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "TypeContact",
                Description = "Tipo de Contacto",
                Coord_X = 5,
                Coord_Y = 46,
                Width = 112,
                TabIndex = 8,
                Length = 10,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Contact",
                Description = "Contacto",
                Coord_X = 5,
                Coord_Y = 66,
                Width = 112,
                TabIndex = 12,
                Length = 200,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "UpdateDate",
                Description = "Fecha de actualización",
                Coord_X = 5,
                Coord_Y = 66,
                Width = 112,
                TabIndex = 16,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "UserValidate",
                Description = "Usuario valida",
                Coord_X = 5,
                Coord_Y = 86,
                Width = 112,
                TabIndex = 20,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "ValidationDate",
                Description = "Fecha de validación",
                Coord_X = 5,
                Coord_Y = 106,
                Width = 112,
                TabIndex = 24,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "IdProject",
                Description = "Id Proyecto",
                Coord_X = 5,
                Coord_Y = 126,
                Width = 112,
                TabIndex = 28,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Project",
                Description = "Proyecto",
                Coord_X = 5,
                Coord_Y = 146,
                Width = 112,
                Length = 1000,
                TabIndex = 32,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Rfc",
                Description = "RFC",
                Coord_X = 5,
                Coord_Y = 166,
                Width = 112,
                Length = 100,
                TabIndex = 36,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "RazonSocial",
                Description = "Razón Social",
                Coord_X = 5,
                Coord_Y = 186,
                Width = 112,
                Length = 1000,
                TabIndex = 40,
                ActualizaChecka = true
            };

            fields.Add(field);

            field = new CLS_Template_Fields
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Observaciones",
                Description = "Observaciones",
                Coord_X = 5,
                Coord_Y = 206,
                Width = 112,
                Length = 1000,
                TabIndex = 44,
                ActualizaChecka = true
            };

            fields.Add(field);

            return fields;
        }
        #endregion

        #region Book Functions
        #region Write Methos
        /// <summary>
        /// A null argument throws inside the try, so the caller sees "Save: No recibí el
        /// parámetro...". An Id of 0 selects Insert and any other Id selects Update, and the method
        /// returns whatever the data-access method returns.
        /// </summary>
        public int Save(CLS_ContactoMultiempresa_Info contactInfo)
        {
            try
            {
                if (contactInfo != null)
                {
                    if (contactInfo.Id == 0)
                        return contactoDAL.Insert(contactInfo);
                    else
                        return contactoDAL.Update(contactInfo);
                }
                else
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "Save", ex.Message));
            }
        }

        /// <summary>
        /// Passes the Id straight to the data-access layer with no check here. Errors come back
        /// with the prefix "DeleteLogic: ".
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                return contactoDAL.DeleteLogic(Id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "DeleteLogic", ex.Message));
            }
        }
        #endregion

        #region Read Methos
        /// <summary>
        /// Returns whatever the data-access layer yields for the Id, with no null check in this
        /// layer.
        /// </summary>
        public CLS_ContactoMultiempresa_Info GetEntityObject(int Id)
        {
            try
            {
                return contactoDAL.GetEntityObject(Id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "GetEntityObject", ex.Message));
            }
        }

        /// <summary>
        /// Reads all records through the data-access layer and wraps any failure with the method
        /// name.
        /// </summary>
        public List<CLS_ContactoMultiempresa_Info> GetEntityObjects()
        {
            try
            {
                return contactoDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "GetEntityObjects", ex.Message));
            }
        }
        #endregion
        #endregion

        #region Semaphore
        /// <summary>
        /// The report is ensured first, and its returned id is ignored. The dashboard is looked up
        /// by its fixed name, and a new object is used when nothing is found.
        /// </summary>
        public int GetOrCreateDashboardContactosMultiempresa()
        {
            try
            {
                GetOrCreateReportContactosMultiempresa();

                var dashboardBAL = new CLS_DashboardBAL();
                var dashboardInfo = dashboardBAL.GetEntityObject(dashboardBAL.GetId(_contactosDashboardName));
                if (dashboardInfo == null)
                    dashboardInfo = new CLS_DashboardInfo();

                // Name, description and XML from the embedded resource are overwritten on every
                // call, so a stored dashboard is refreshed only if it is then saved.
                dashboardInfo.Name = _contactosDashboardName;
                dashboardInfo.Description = "Semáforo de Contactos multiempresa";
                dashboardInfo.XMLName = "Dash_ContactosMultiempresa.xml";
                dashboardInfo.XMLContent = Properties.Resources.ContactosMultiempresa;
                dashboardInfo.DashboardType = CLS_DashboardInfo.eDashboardType.Query;

                int id = 0;
                // Saves only when UpdateByChk is set on the looked-up or new object, and otherwise
                // nothing is written.
                if (dashboardInfo.UpdateByChk)
                {
                    id = dashboardBAL.Save(dashboardInfo, null);
                }

                // A stored Id takes priority over the Save result. For example, an existing
                // dashboard with Id 7 and UpdateByChk false returns 7 without saving, while a new
                // unsaved one with UpdateByChk false returns 0.
                if (dashboardInfo.Id > 0)
                    id = dashboardInfo.Id;
                return id;
            }
            catch (Exception ex)
            {
                throw new Exception("GetOrCreateDashboardDeclaraciones: " + ex.Message);
            }
        }

        private int GetOrCreateReportContactosMultiempresa()
        {
            try
            {
                int id = 0;

                string tableName = new CLS_MAESTRA().GetHeaderTableName(BookName);
                // The SQL script from the data-access layer is applied only when the report is
                // created here, so an existing report keeps its own SQLStatement.
                string scriptSQL = contactoDAL.GetContactsReportScript();

                var reportBAL = new CLS_ReportBAL();
                var reportInfo = reportBAL.GetReport(_contactsReportName);
                if (reportInfo == null)
                    reportInfo = new CLS_ReportInfo()
                    {
                        Name = _contactsReportName,
                        Description = "Reporte de contactos multiempresa",
                        ReportType = CLS_ReportInfo.eReportType.Query,
                        SQLStatement = scriptSQL,
                    };

                // As with the dashboard, writing depends on ActualizarPorChk, and a stored Id
                // above 0 overrides the value Save returned.
                if (reportInfo.ActualizarPorChk)
                {
                    id = reportBAL.Save(reportInfo, null);
                }

                if (reportInfo.Id > 0)
                    id = reportInfo.Id;

                return id;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "GetOrCreateReportContactosMultiempresa", ex.Message));
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Throws before touching the table if no projects are configured, because GetProjects
        /// raises that case. Each project is handled in sequence, and any exception thrown by a
        /// step stops the whole scan with the prefix "VerifyMultiCompany: ".
        /// </summary>
        public void VerifyMultiCompany()
        {
            try
            {
                var projects = GetProjects();
                var emptyCompanyInfo = new List<CLS_ContactoMultiempresa_Info>();
                var clearCompanyInfo = new List<CLS_ContactoMultiempresa_Info>();

                for (int i = 0; i < projects.Count; i++)
                {
                    var project = projects[i];

                    // Seed row for the project. Later steps either copy it into one row per
                    // contact or store it as-is, with Observaciones gathering a comma-terminated
                    // note from each step that fails.
                    var _contact = new CLS_ContactoMultiempresa_Info
                    {
                        IdProject = project.Id,
                        Project = project.ConfigurationName,
                    };
                    // An empty result means the connection string was missing or the database
                    // could not be reached. ValidateConnection has already put the reason in
                    // Observaciones.
                    var connectionString = ValidateConnection(project, _contact);
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        emptyCompanyInfo.Add(_contact);
                        continue;
                    }

                    // Fills Rfc and RazonSocial when the company data exists and otherwise only
                    // appends a note, so processing continues either way.
                    ExtractCompanyInfo(_contact, connectionString);

                    // When there is no Fiel book or no Fiel data, the seed row with its notes is
                    // kept and the contact lookup is skipped.
                    var fielInfo = GetFiel(_contact, connectionString);
                    if (fielInfo == null)
                    {
                        clearCompanyInfo.Add(_contact);
                        continue;
                    }

                    var communiqueBAL = new CLS_Comunicado_BAL();

                    var errorMessage = "";
                    // Contact errors come back through errorMessage instead of an exception, and
                    // the communiqué error text is discarded.
                    var projectContacts = GetContactsByFiel(fielInfo, connectionString, out errorMessage);
                    var projectComunicados = communiqueBAL.GetCommuniquesByFiel(fielInfo, connectionString, out _);
                    if (projectContacts != null && projectContacts.Count > 0)
                    {
                        // One row per contact found. Each row copies the project, company fields
                        // and the notes gathered so far from the seed row.
                        foreach (var contact in projectContacts)
                        {
                            var _companyContact = new CLS_ContactoMultiempresa_Info
                            {
                                Contact = contact.Contact,
                                TypeContact = contact.TypeContact,
                                Observaciones = _contact.Observaciones,
                                IdProject = _contact.IdProject,
                                Project = _contact.Project,
                                Rfc = _contact.Rfc,
                                RazonSocial = _contact.RazonSocial,
                            };

                            // UpdateDate stays unset unless a matching communiqué acknowledgement
                            // is found for this exact contact.
                            if (projectComunicados != null && projectComunicados.Count > 0)
                                ExtractUpdateDate(projectComunicados, _companyContact);

                            clearCompanyInfo.Add(_companyContact);
                        }
                    }
                    else
                    {
                        // A null contact list means either an error or no contacts. A non-empty
                        // errorMessage tells the two apart, and either way the seed row is stored
                        // once with the reason appended.
                        if (!string.IsNullOrEmpty(errorMessage))
                            _contact.Observaciones += $"{errorMessage}, ";
                        else
                            _contact.Observaciones += "No se encontraron contactos configurados, ";

                        clearCompanyInfo.Add(_contact);
                    }
                }
                // The table is emptied only when at least one row was collected, so a scan that
                // collects nothing leaves the previous contents. Truncation happens before the
                // saves, and each row goes through Save, which inserts or updates by Id.
                if (clearCompanyInfo.Count > 0)
                {
                    TruncateTable();
                    clearCompanyInfo.ForEach(x => Save(x));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("VerifyMultiCompany: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks communiqués in list order and keeps only those whose header contains the
        /// contact-update phrase (an ordinal, case-sensitive match) and whose Acuse path exists on
        /// disk. The first acknowledgement whose extracted Contact equals this row's Contact sets
        /// UpdateDate, and the loop stops there.
        /// </summary>
        private void ExtractUpdateDate(List<CLS_Comunicado_Info> projectComunicados, CLS_ContactoMultiempresa_Info _contact)
        {
            foreach (var projectComunicado in projectComunicados)
            {
                if (projectComunicado.Encabezado.Contains("actualización de medios de contacto") &&
                    !string.IsNullOrEmpty(projectComunicado.Acuse) &&
                    File.Exists(projectComunicado.Acuse))
                {
                    var contactUpdateDate = new CLS_Contacto_BAL().ExtractContactUpdateDateByAcuse(projectComunicado.Acuse);
                    if (contactUpdateDate != null && _contact.Contact == contactUpdateDate.Contact)
                    {
                        _contact.UpdateDate = contactUpdateDate.UpdateDate;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A missing connection object or SystemConnectionString collapses to "", which gives the
        /// same empty result as a failed connection test. In both cases Observaciones is assigned
        /// rather than appended, since this is the first check on the seed row.
        /// </summary>
        private string ValidateConnection(CLS_ProjectInfo project, CLS_ContactoMultiempresa_Info contact)
        {
            try
            {
                string connectionString = new CLS_Project().GetConnectionStringsObject(project)?.SystemConnectionString ?? "";
                if (string.IsNullOrEmpty(connectionString))
                {
                    contact.Observaciones = "No se pudo establecer conexión con la Base de datos.";
                    return string.Empty;
                }
                if (!SqlHelper.VerifyDatabaseConnection(connectionString))
                {
                    contact.Observaciones = "No se pudo establecer conexión con la Base de datos.";
                    return string.Empty;
                }

                return connectionString;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "ValidateConnection", ex.Message));
            }
        }

        /// <summary>
        /// CLS_SATContactos runs with OnlySearch set. After Start, a non-blank ErrorMessage is
        /// thrown and then caught here, so the caller gets null with errorMessage filled in. A null
        /// or empty contact list also returns null, but with errorMessage left empty.
        /// </summary>
        private List<CLS_Contacto_Info> GetContactsByFiel(CLS_FielTemporalInfo fiel, string connectionString, out string errorMessage)
        {
            try
            {
                errorMessage = String.Empty;
                var satContactos = new CLS_SATContactos
                {
                    ConnectionString = connectionString,
                    OnlySearch = true,
                };

                satContactos.Start(fiel);

                if (string.IsNullOrWhiteSpace(satContactos.ErrorMessage))
                {
                    if (satContactos.Contactos != null && satContactos.Contactos.Count > 0)
                        return satContactos.Contactos;
                    else
                        return null;
                }
                else
                    throw new Exception(satContactos.ErrorMessage);
            }
            catch (Exception ex)
            {
                // Every exception from Start, including the rethrown ErrorMessage, ends here as
                // text, so this method never throws to its caller.
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch of its own, so exceptions from the book check or the Fiel read go
        /// straight to VerifyMultiCompany and stop the scan. The book check runs against the
        /// project's own database, not this class's.
        /// </summary>
        private CLS_FielTemporalInfo GetFiel(CLS_ContactoMultiempresa_Info contact, string connectionString)
        {
            // When the Aud_FielTemporal book is absent, the Fiel data is never queried and a note
            // is appended instead.
            if (new CLS_Book { ConnectionString = connectionString }.ChkifBookExists("Aud_FielTemporal"))
            {
                var fielTemporalBAL = new CLS_FielTemporal_BAL(connectionString);
                var fielInfo = fielTemporalBAL.GetFielInfo();
                if (fielInfo == null)
                {
                    contact.Observaciones += "No se ha capturado la información de la Fiel, ";
                    return null;
                }
                else
                    return fielInfo;
            }
            else
            {
                contact.Observaciones += "No existe el book de la Fiel, ";
                return null;
            }
        }

        /// <summary>
        /// Returns nothing. The row is filled with Rfc and RazonSocial, or a note is appended when
        /// the eFact_CompanyInfo book or its data is missing.
        /// </summary>
        private void ExtractCompanyInfo(CLS_ContactoMultiempresa_Info contact, string connectionString)
        {
            try
            {
                bool companiaBookExists = new CLS_Book { ConnectionString = connectionString }.ChkifBookExists("eFact_CompanyInfo");
                if (companiaBookExists)
                {
                    var companiaBAL = new CLS_CompaniaBAL { ConnectionString = connectionString };
                    CLS_CompaniaInfo companiaInfo = companiaBAL.GetCompaniaInfo();

                    if (companiaInfo == null)
                        contact.Observaciones += "No se ha capturado la información de la Empresa, ";
                    else
                    {
                        contact.Rfc = companiaInfo.Rfc;
                        contact.RazonSocial = companiaInfo.RazonSocial;
                    }
                }
                else
                    contact.Observaciones += "No existe el book de la información de la Empresa, ";
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "CheckCompanyInfo", ex.Message));
            }
        }

        /// <summary>
        /// A null or empty project list throws, which aborts VerifyMultiCompany before any
        /// connection is tried or the table is truncated.
        /// </summary>
        private List<CLS_ProjectInfo> GetProjects()
        {
            var projects = new CLS_Project().DeserializeProjects();
            if (projects == null || projects.Count == 0)
                throw new Exception("No se encuentra el project.sys o este esta vació.");

            return projects;
        }
        #endregion

        /// <summary>
        /// Empties the whole table through the data-access layer. VerifyMultiCompany calls it just
        /// before re-saving the rebuilt rows.
        /// </summary>
        public void TruncateTable()
        {
            try
            {
                contactoDAL.TruncateTable();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}: {1}", "TruncateTable", ex.Message));
            }
        }
    }
}
