/*
 * Reads and updates VAT refund declarations, records workflow variables, and completes workflow
 * tasks through a web service. The constructor loads the IVA configuration and builds the fiscal
 * and BPM connection strings from it. Every other method reads those strings, the servidor and
 * bdFiscalDB names, and the web service fields. The step methods (enviarDevolucionSAT,
 * requerimiento1, Desistida, respuestaRequerimiento1, enviarRegistroDepositoSAT,
 * enviarResuestaAutorizadaSAT) combine the single-purpose procedure wrappers in a fixed order, and
 * most of them end in enviarSolicitudWebService. GetDeclarations walks the configured projects and
 * reads each company's own book tables. CreateOrUpdateDeclaration finds or inserts a declaration
 * and gives it an incident number before updating it.
 */
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.BusinessLayer.Funciones;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.DataAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Data access for the VAT refund tracking. The fiscal database (ConnectionStringDalnolio), the
    /// workflow database (ConnectionStringBPM) and the per-company books are reached through
    /// separate connection strings. The web service settings come from CLS_ConfigurationIVA_Info.
    /// </summary>
    public class CLS_SemaforoDevolucionIVA_DAL
    {
        /// <summary>
        /// Assigned only by the constructor, and only when SystemConnectionString is non-empty.
        /// GetDeclarations and GetTramites read its Proyectos list without a null check, so if it
        /// was never loaded they fail with a wrapped exception.
        /// </summary>
        public CLS_ConfigurationIVA_Info ConfigurationIVAInfo;

        /// <summary>
        /// Copied from the global system connection string. Used by every method that reaches the
        /// fiscal tables through four-part names built from servidor and bdFiscalDB.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Built from the configured Server, DataBase, User and Password. It stays null when the
        /// configuration has no Connection section or its Server is blank. Most declaration reads
        /// and writes, and the procedures called by plain name, use it.
        /// </summary>
        public string ConnectionStringDalnolio { get; set; }
        /// <summary>
        /// Uses the same server and credentials as ConnectionStringDalnolio but the DataBaseBPM
        /// catalog. GetTask is the only method here that uses it.
        /// </summary>
        public string ConnectionStringBPM { get; set; }

        /// <summary>
        /// servidor and bdFiscalDB form the four-part names [servidor].[bdFiscalDB].[dbo].[...].
        /// Queries built this way run on ConnectionString, not ConnectionStringDalnolio.
        /// </summary>
        public string servidor = "";
        /// <summary>
        /// The constructor assigns neither this field nor servidor, so callers must set both before
        /// calling any method that builds four-part names.
        /// </summary>
        public string bdFiscalDB = "A";
        public string bdBPM = "";
        /// <summary>
        /// The endpoint handed to CLS_ConfiguracionWebService_BAL. It is replaced from
        /// ConfigurationPBM.Url whenever the configuration loads.
        /// </summary>
        public string urlWS = string.Empty;
        /// <summary>
        /// Used as the Recipient filter when GetTask looks for the pending task of an incident.
        /// </summary>
        public string recipient = string.Empty;
        /// <summary>
        /// Sent as GuidUser in every CompleteStep request.
        /// </summary>
        public string guidUsuario = string.Empty;
        /// <summary>
        /// Becomes the DomainName of the web service client. The constructor overwrites it from
        /// ConfigurationPBM.Dominio when the configuration loads.
        /// </summary>
        public string dominio = "http://www.corporativo.example/";
        /// <summary>
        /// Passed to GenerarXML when the step XML is built. It is overwritten from
        /// ConfigurationPBM.Email when the configuration loads.
        /// </summary>
        public string email = "nosend@corporativo.example";


        /// <summary>
        /// When the global system connection string is empty, the constructor sets nothing. Every
        /// connection string and ConfigurationIVAInfo then stay null, and the string fields keep
        /// their initial values.
        /// </summary>
        public CLS_SemaforoDevolucionIVA_DAL()
        {
            if(!string.IsNullOrEmpty(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString))
            {
                this.ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;
                // LoadConfig's result is null-checked right below, so a missing configuration
                // leaves ConnectionString set and everything else unset.
                this.ConfigurationIVAInfo = CLS_ConfigurationIVA_Info.LoadConfig();

                if (ConfigurationIVAInfo != null)
                {
                    // Both derived connection strings need a Connection section with a non-blank
                    // Server. Without one, both stay null, but the web service settings below are
                    // still copied.
                    if (this.ConfigurationIVAInfo.Connection != null && !string.IsNullOrWhiteSpace(this.ConfigurationIVAInfo.Connection.Server))
                    {
                        //Conexión principal
                        var _connectionStringDalnolio = new SqlConnectionStringBuilder
                        {
                            DataSource = this.ConfigurationIVAInfo.Connection.Server,
                            InitialCatalog = this.ConfigurationIVAInfo.Connection.DataBase,
                            UserID = this.ConfigurationIVAInfo.Connection.User,
                            Password = this.ConfigurationIVAInfo.Connection.Password
                        };
                        // Produces a standard SQL Server connection string; for example, Server
                        // "srv" and DataBase "Fiscal" give "Data Source=srv;Initial
                        // Catalog=Fiscal;User ID=...;Password=...".
                        ConnectionStringDalnolio = _connectionStringDalnolio.ConnectionString;

                        //Conexión BPM
                        var _connectionStringxBPM = new SqlConnectionStringBuilder
                        {
                            DataSource = this.ConfigurationIVAInfo.Connection.Server,
                            InitialCatalog = this.ConfigurationIVAInfo.Connection.DataBaseBPM,
                            UserID = this.ConfigurationIVAInfo.Connection.User,
                            Password = this.ConfigurationIVAInfo.Connection.Password
                        };
                        // Same server and credentials as above; only Initial Catalog differs,
                        // taken from DataBaseBPM.
                        ConnectionStringBPM = _connectionStringxBPM.ConnectionString;
                    }

                    // ConfigurationPBM is read without a null check, so a loaded configuration
                    // that lacks it makes the constructor throw.
                    this.urlWS = this.ConfigurationIVAInfo.ConfigurationPBM.Url;
                    this.recipient = this.ConfigurationIVAInfo.ConfigurationPBM.Recipient;
                    this.guidUsuario = this.ConfigurationIVAInfo.ConfigurationPBM.GuidUsuario;
                    this.dominio = ConfigurationIVAInfo.ConfigurationPBM.Dominio;
                    this.email = ConfigurationIVAInfo.ConfigurationPBM.Email;
                }
            }
        }

        /// <summary>
        /// Completes the current workflow step of an incident. param must hold the keys Incidente,
        /// Step, Timer, Proceso, Summary and Comentario; a missing key throws and is rewrapped
        /// below. The result is the service's Message text, a fixed Spanish text when the response
        /// cannot be read or no task exists, or an empty string when the call fails or the response
        /// has no CompleteStepResponse element.
        /// </summary>
        public string enviarSolicitudWebService(Dictionary<string, object> param)
        {
            try
            {
                var clientBAL = new CLS_ConfiguracionWebService_BAL(this.urlWS) { DomainName = dominio };
                // Finds the task by incident number, the configured recipient and the step name.
                // Only the first returned row is used further down.
                DataTable table = GetTask(Convert.ToInt32(param["Incidente"]), this.recipient, param["Step"].ToString());
                if (table != null && table.Rows.Count > 0)
                {
                    // Converts the task's Schema, together with the timer, the process number and
                    // the email, into XML through GenerarXML. It is wrapped in a CDATA section so
                    // that its markup is sent to the service as character data inside the Xml
                    // parameter.
                    var _xml = string.Format("<![CDATA[{0}]]>", CLS_ConfiguracionWebService_BAL.GenerarXML(table.Rows[0]["Schema"], Convert.ToDouble(param["Timer"]), Convert.ToInt32(param["Proceso"]),email));
                    // DisableAbort is always "false" and Priority always "9". GuidTask comes from
                    // the same task row as the schema.
                    var paramWS = new Dictionary<string, string>()
                    {
                         { "GuidUser", this.guidUsuario },
                         { "GuidTask", table.Rows[0]["GuidTask"].ToString()},
                         { "Summary", param["Summary"].ToString() },
                         { "DisableAbort", "false" },
                         { "Priority", "9" },
                         { "Comment", param["Comentario"].ToString() },
                         { "Xml", _xml }
                    };
                    // SuccessfulProcess and ResultXML are read afterwards from this same client
                    // instance, so they reflect only this call.
                    clientBAL.Invoke("CompleteStep", paramWS);
                    if (clientBAL.SuccessfulProcess)
                    {
                        // Searches the whole result document for the CompleteStepResponse element.
                        // Only the inner XML of the first match is deserialized.
                        XmlNodeList responseWS = clientBAL.ResultXML.GetElementsByTagName("CompleteStepResponse");

                        if (responseWS != null && responseWS.Count > 0)
                        {
                            CLS_Response_Info.CLS_CompleteStepResult response = CLS_Response_Info.GetObject<CLS_Response_Info.CLS_CompleteStepResult>(responseWS[0].InnerXml);

                            if (response == null)
                            {
                                return "La respuesta no pudo ser recuperada";
                            }
                            else
                            {
                                var _success = response.Success;
                                var _message = response.Message;
                                // The caller receives the service's Message alone, with no
                                // separate success indicator in the return value.
                                return _message;
                            }
                        }
                    }

                    // Reached when Invoke did not succeed or when the result had no
                    // CompleteStepResponse element.
                    return string.Empty;
                }

                // Reached when GetTask returns null or no rows for this incident, recipient and
                // step.
                return "No se encontro un task para este proceso";
            }
            catch (Exception ex)
            {
                // Only the message text, prefixed with the operation name, is carried into the new
                // exception; the original exception is not attached.
                throw new Exception(string.Format("EjecutarWebService: {0}", ex.Message));
            }
            finally
            {
            }
        }

        /// <summary>
        /// Builds a two-table DataSet for every configured project, or only for projects whose
        /// IdEmpresa equals ProjectIdSelected when it is positive. Tables[0] holds declarations and
        /// Tables[1] holds tramites. They are linked by a relation named Tramites on (IdProyecto,
        /// NoOperacion) to (IdProyecto, NoDeclaracion).
        /// </summary>
        public DataSet GetDeclarations(int year, string MonthName, bool isComplementary, int ProjectIdSelected = 0)
        {
            try
            {
                var _function = new CLS_Function();
                string _connection = string.Empty;
                DataTable _declarations = new DataTable();
                int ProjectId = 0;
                List<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info> _proyectos = this.ConfigurationIVAInfo.Proyectos;

                if (ProjectIdSelected > 0)
                {
                    // FindAll returns a new list that may be empty. An empty list produces no
                    // tables, and the relation step below then fails.
                    _proyectos = _proyectos.FindAll(x => x.IdEmpresa == ProjectIdSelected);
                }

                DataSet _return = new DataSet();

                if (_proyectos != null && _proyectos.Count > 0)
                {
                    foreach (var proyect in _proyectos)
                    {
                        // ProjectId remembers the last IdEmpresa, so consecutive entries with the
                        // same IdEmpresa reuse the connection string. Only consecutive repeats are
                        // detected.
                        if (ProjectId != proyect.IdEmpresa)
                        {
                            ProjectId = proyect.IdEmpresa;
                            _connection = _function.NewConnectionString(proyect.IdEmpresa);
                        }

                        // The company name is RazonSocial from the company record. Without a
                        // company record, the RFC from CLS_FielTemporal_BAL is used instead. When
                        // neither exists, the project is skipped entirely.
                        var _bookCompany = new CLS_CompaniaBAL() { ConnectionString = _connection };
                        var _companyInfo = _bookCompany.GetCompaniaInfo();
                        string CompanyName;

                        if (_companyInfo == null)
                        {
                            var _temporalFiel = new CLS_FielTemporal_BAL(_connection);
                            var _temporalFielInfo = _temporalFiel.GetFielInfo();

                            if (_temporalFielInfo == null)
                            {
                                continue;
                            }
                            CompanyName = _temporalFielInfo.RFC;
                        }
                        else
                        {
                            CompanyName = _companyInfo.RazonSocial;
                        }

                        // Calls the seven-argument overload. It returns null when this project's
                        // books lack the declarations or tramites table, and then nothing is added
                        // for the project.
                        var _table = GetDeclarations(year, MonthName, isComplementary, proyect.IdEmpresa, proyect.Clave, CompanyName, _connection);

                        if (_table != null)
                        {
                            // The first non-null table becomes Tables[0]. Later tables are merged
                            // into it, matching columns by name.
                            if (_return != null && _return.Tables.Count == 0)
                            {
                                _return.Tables.Add(_table);
                            }
                            else
                            {
                                _return.Tables[0].Merge(_table);
                            }

                            // Tramites are fetched only for projects whose declaration table was
                            // found. The call filters the configuration again by this IdEmpresa,
                            // so every project entry sharing that id is queried again.
                            var _tramites = GetTramites(year, MonthName, isComplementary, proyect.IdEmpresa);

                            // The first two conditions are implied by the third, so this is true
                            // only when Tables[1] does not exist yet. The first tramites table is
                            // added and later ones are merged.
                            if (_return != null && _return.Tables.Count > 0 && _return.Tables.Count == 1)
                            {
                                _return.Tables.Add(_tramites);
                            }
                            else
                            {
                                _return.Tables[1].Merge(_tramites);
                            }
                        }
                    }
                }

                // Passing false for createConstraints allows tramite rows with no parent
                // declaration. If no project produced a table, Tables[0] does not exist, and the
                // exception surfaces with the GetDeclaraciones prefix.
                _return.Relations.Add("Tramites",
                    new DataColumn[]
                    {
                    _return.Tables[0].Columns["IdProyecto"],
                    _return.Tables[0].Columns["NoOperacion"],

                    }, new DataColumn[]
                    {
                    _return.Tables[1].Columns["IdProyecto"],
                    _return.Tables[1].Columns["NoDeclaracion"],
                    }, false);

                return _return;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetDeclaraciones: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Queries one company's declaration book, left-joined to its tramites book, for a year.
        /// Returns null when either book table name cannot be resolved. Adds project, company and
        /// name columns to the result, then fills an Estatus column per row from the fiscal
        /// database.
        /// </summary>
        public DataTable GetDeclarations(int year, string month, bool isComplementary, int ProjectId, string companyId, string CompanyName, string _conection)
        {
            try
            {
                var _dataLayer = new CLS_MAESTRA { ConnectionString = _conection };

                // GetHeaderTableName resolves a book key to its physical table name. These names
                // are placed directly into the query text through the {0} and {1} placeholders.
                string bookDeclarations = _dataLayer.GetHeaderTableName("BTDeclaraciones");
                string bookTramites = _dataLayer.GetHeaderTableName("BTTramiteDevolucionCompensacion");

                if (string.IsNullOrWhiteSpace(bookDeclarations) || string.IsNullOrWhiteSpace(bookTramites))
                {
                    return null;
                }

                // A non-empty month adds a filter on d.Periodo, which holds the period name
                // compared as text. A null or empty month returns the whole year.
                string _month = !string.IsNullOrEmpty(month) ? string.Format(" and d.{0} = @month", "Periodo") : string.Empty;
                // Non-complementary requests keep only rows whose TipoDeclaracion is 'Normal'.
                // Complementary requests add no type filter.
                string _normalType = !isComplementary ? " AND d.TipoDeclaracion = 'Normal'" : "";

                // The LEFT JOIN keeps declarations with no tramite. For those, Tramite is 0 and
                // SaldoFavor is 0, while SaldoFavorDeclaracion keeps the declared balance.
                // DISTINCT removes only fully identical rows, so a declaration with two tramites
                // of different amounts appears twice.
                string query = @"
                    SELECT DISTINCT d.Ejercicio, d.Periodo, d.TipoDeclaracion, d.SaldoFavor [SaldoFavorDeclaracion], ISNULL(T.MontoDevolver,0) [SaldoFavor], d.NoOperacion, d.FechaPresentacion,
                    CAST(CASE WHEN ISNULL(T.NUM_DOC,0) > 0 THEN 1 ELSE 0 END AS BIT) As Tramite
                    FROM {0} AS d 
                    LEFT JOIN {1} T ON T.NoDeclaracion = D.NoOperacion
                    WHERE d.NUM_DOC > 0 AND d.Ejercicio = @year {2} {3} 
                    Order by d.NoOperacion";

                var _parameters = new Hashtable
                {
                    { "@year", year },
                    { "@month", month },
                    { "@companyId", companyId }
                };

                // The placeholders receive, in order: the declarations table, the tramites table,
                // the month filter and the type filter.
                DataTable _return = SqlHelper.ExecuteDatatable(string.Format(query, bookDeclarations, bookTramites, _month, _normalType), _parameters, _conection, 900);
                // Adding a column with a DefaultValue fills it on the rows already loaded, so
                // every row gets these values. The int ProjectId is converted to the string column
                // type, which the relation in GetDeclarations relies on to match the tramites'
                // string IdProyecto.
                DataColumn _idProyecto = new DataColumn("IdProyecto", typeof(string));
                _idProyecto.DefaultValue = ProjectId;
                _return.Columns.Add(_idProyecto);

                DataColumn _idEmpresa = new DataColumn("IdEmpresa", typeof(string));
                _idEmpresa.DefaultValue = companyId;
                _return.Columns.Add(_idEmpresa);

                DataColumn _nombreEmpresa = new DataColumn("NombreEmpresa", typeof(string));
                _nombreEmpresa.DefaultValue = CompanyName;
                _return.Columns.Add(_nombreEmpresa);

                // Estatus has no default value and is set for each row in the loop below.
                _return.Columns.Add("Estatus", typeof(string));

                if (_return != null && _return.Rows.Count > 0)
                {
                    foreach (DataRow _dr in _return.Rows)
                    {
                        // Converts the Spanish month name in Periodo to 1–12. An unrecognised name
                        // gives 0, and with month 0 ExistDeclaration finds nothing, which yields
                        // the "No existe" status.
                        int _month2 = getMonthNumber(_dr["Periodo"].ToString());
                        if (ExistDeclaration(year, _month2, companyId, 0))
                        {
                            // Returns the id of a declaration for that month whose
                            // Importe_Presentacion is null or 0. Any such id marks the row as
                            // pending synchronisation; no match gives 0 and "Información
                            // sincronizada".
                            int _requiriendoValidacion = GetDeclaracionEmpresa(year, _month2, companyId, "Importe_Presentacion");
                            _dr["Estatus"] = _requiriendoValidacion > 0 ? "Pendiente por sincronizar" : "Información sincronizada";
                        }
                        else
                        {
                            _dr["Estatus"] = "No existe una declaración en el semáforo para este mes";
                        }
                    }
                }

                return _return;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetDeclaraciones: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Gathers tramites, each joined to its declaration, for every configured project (or only
        /// those with the selected IdEmpresa) into one table with an added IdProyecto column.
        /// Returns an empty, column-less table when nothing matches.
        /// </summary>
        public DataTable GetTramites(int year, string monthName, bool isComplementary, int ProjectIdSelected = 0)
        {
            try
            {
                var _function = new CLS_Function();
                string _connection = string.Empty;
                DataTable tramites = new DataTable();
                int ProjectId = 0;
                List<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info> _proyectos = this.ConfigurationIVAInfo.Proyectos;

                if (ProjectIdSelected > 0)
                {
                    _proyectos = _proyectos.FindAll(x => x.IdEmpresa== ProjectIdSelected);
                }

                // Checks the unfiltered configuration list. A filter that leaves no projects
                // simply makes the loop run zero times.
                if (this.ConfigurationIVAInfo.Proyectos != null && this.ConfigurationIVAInfo.Proyectos.Count > 0)
                {
                    foreach (var proyect in _proyectos)
                    {
                        if (ProjectId != proyect.IdEmpresa)
                        {
                            ProjectId = proyect.IdEmpresa;
                            _connection = _function.NewConnectionString(proyect.IdEmpresa);
                        }

                        var _dataLayer = new CLS_MAESTRA { ConnectionString = _connection };
                        string bookDeclarations = _dataLayer.GetHeaderTableName("BTDeclaraciones");
                        string bookTramites = _dataLayer.GetHeaderTableName("BTTramiteDevolucionCompensacion");

                        // Projects whose books lack either table are skipped without an error.
                        if (!string.IsNullOrWhiteSpace(bookDeclarations) && !string.IsNullOrWhiteSpace(bookTramites))
                        {
                            // Filters on t.Periodo by name. An empty or null monthName selects the
                            // whole year.
                            string _month = !string.IsNullOrEmpty(monthName) ? string.Format(" and t.{0} = @month", "Periodo", monthName) : string.Empty;
                            string _normalType = !isComplementary ? "AND D.TipoDeclaracion = 'Normal'" : "";

                            // Here T is the tramites book and D the declarations book, the reverse
                            // of the overload above. The condition D.NUM_DOC > 0 drops tramites
                            // with no matching declaration. The declaration's date is renamed
                            // FechaDeclaracion so it does not clash with T.FechaPresentacion.
                            var query = @"
                            SELECT T.FHA_CAMBIO, T.NumeroControl, CAST(T.NoDeclaracion AS FLOAT) NoDeclaracion, T.Ejercicio, T.Periodo, T.MontoDevolver, T.FechaPresentacion, T.MontoPagado, T.Estatus, D.FechaPresentacion FechaDeclaracion, T.FechaPago  
                            FROM {0} AS T 
                            LEFT JOIN {1} D ON T.NoDeclaracion = D.NoOperacion
                            WHERE D.NUM_DOC > 0 AND T.NUM_DOC > 0 AND t.Ejercicio = @year {2} {3}";

                            var parameterQuery = new Hashtable
                            {
                                { "@year", year },
                                { "@month", monthName },
                                { "@companyId", proyect.Clave }
                            };

                            // The tramites table is passed first here, matching the query's {0}
                            // slot for T.
                            DataTable _return = SqlHelper.ExecuteDatatable(string.Format(query, bookTramites, bookDeclarations, _month, _normalType), parameterQuery, _connection, 900);
                            DataColumn _idProyecto = new DataColumn("IdProyecto", typeof(string));
                            _idProyecto.DefaultValue = proyect.IdEmpresa;
                            _return.Columns.Add(_idProyecto);

                            // Merging into the initially empty table adds the first result's
                            // columns, so later projects merge into that schema.
                            tramites.Merge(_return);
                        }
                    }
                }

                return tramites;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetTramites: {0}", ex.Message));
            }
        }

        /// <summary>
        /// With IsBPM false, only ActualizarDeclaracion runs, and the method returns an empty
        /// string. With IsBPM true, it reads the TimerSolicitaDevolucion value, sets
        /// VarSolicitaDevolucionTerminado on ControlIvaEjecucion, updates the declaration, marks it
        /// current, then completes the workflow step with that timer.
        /// </summary>
        public string enviarDevolucionSAT(Dictionary<string, object> param, Dictionary<string, object> paramWS, bool IsBPM)
        {
            try
            {
                DataTable Timer = new DataTable();
                // The timer is read before any write, so a failing parameter lookup stops the
                // method before anything changes.
                if (IsBPM)
                    Timer = SeleccionarParametro("TimerSolicitaDevolucion");

                // ACTUALIZAR BPM VARIABLES
                if (IsBPM)
                    InsertarVariableBPM(Convert.ToInt32(paramWS["Incidente"]), "ControlIvaEjecucion" , "VarSolicitaDevolucionTerminado");
                // param goes unchanged to uspUpdDeclaracion, so its keys must be that procedure's
                // parameter names. In BPM mode it must also hold @IdDeclaracion.
                ActualizarDeclaracion(param);
                if (IsBPM)
                    ActualizarDeclaracionVigente(Convert.ToInt32(param["@IdDeclaracion"]));

                if (IsBPM)
                {
                    // An empty timer result makes this index throw after the variable and
                    // declaration updates have already run. Nothing here undoes those updates.
                    paramWS["Timer"] = Convert.ToDouble(Timer.Rows[0]["Valor"]);
                   return enviarSolicitudWebService(paramWS);
                }
                else
                    return string.Empty;
            }
            catch (Exception ex)
            {
                throw new Exception("enviarDevolucionSAT: " + ex.Message);
            }
            finally
            {
                
            }
        }

        /// <summary>
        /// Handles the first requirement. In order, it reads the deposit timer, runs the
        /// requirement validation procedure, updates the declaration, inserts a REQ1 requirement
        /// stamped with the current local time, sets VarRespuestaSATTerminado and completes the
        /// workflow step. The declaration id is read from the key "IdDeclaracion", without the @
        /// prefix.
        /// </summary>
        public string requerimiento1(Dictionary<string, object> param, Dictionary<string, object> paramWS)
        {
            try
            {
                // OBTENGO EL TIMER DEL PARAMETROS
                DataTable TimerRegistraDeposito = SeleccionarParametro("TimerRegistraDeposito");

                // The procedure's result is not read; only an exception from it affects this
                // method, stopping it before any later write.
                selValidacionNoRequerimiento(Convert.ToInt32(param["IdDeclaracion"]));
                ActualizarDeclaracion(param);

               

                var _param = new Dictionary<string, object>();
                _param.Add("@IdDeclaracion", Convert.ToInt32(param["IdDeclaracion"]));
                _param.Add("@RequerimientoTipo", "REQ1");
                _param.Add("@No_Requerimiento", "Requerimiento 1");
                _param.Add("@Fecha_Requerimiento", DateTime.Now);
                // Records the requirement date without an answer date; respuestaRequerimiento1
                // later inserts the answer for the same REQ1 type.
                insertarRequerimiento(_param);

                // ACTUALIZAR LAS VARIABLES BPM
                InsertarVariableBPM(Convert.ToInt32(paramWS["Incidente"]), "ControlIvaEjecucion", "VarRespuestaSATTerminado");

                // An empty timer result is reported with an explicit message. This check still
                // runs after the requirement and variable writes.
                if (TimerRegistraDeposito != null && TimerRegistraDeposito.Rows.Count > 0)
                    paramWS["Timer"] = Convert.ToDouble(TimerRegistraDeposito.Rows[0]["Valor"]);
                else
                    throw new Exception("El valor del timer no fue generado");

                return enviarSolicitudWebService(paramWS);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Requerimiento 1: {0}", ex.Message));
            }
            finally
            {
                
            }
        }

        /// <summary>
        /// The timer parameter name, the process name and the variable name all come from
        /// paramDesistida (keys Parametro, ProcessNameBPM, VariableBPM). The looked-up parameter
        /// table is not kept, so paramWS must already carry Timer. The web service's message is not
        /// returned.
        /// </summary>
        public void Desistida(Dictionary<string, object> param, Dictionary<string, object> paramWS, Dictionary<string, object> paramDesistida)
        {
            try
            {
                SeleccionarParametro(Convert.ToString(paramDesistida["Parametro"]));
                ActualizarDeclaracion(param);
                InsertarVariableBPM(Convert.ToInt32(paramWS["Incidente"]), Convert.ToString(paramDesistida["ProcessNameBPM"]), Convert.ToString(paramDesistida["VariableBPM"]));
                enviarSolicitudWebService(paramWS);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Desistida: {0}", ex.Message));
            }
            finally
            {
               
            }
        }

        /// <summary>
        /// Records the answer to requirement 1. It reads the ControlIvaEjecucion incident first,
        /// then copies the answer's acknowledgement file, updates the declaration, inserts a REQ1
        /// row with the answer date and acknowledgement, and sets VarSolicitaContestacion1Terminado
        /// on ControlIvaRequerimiento1. No workflow task is completed here.
        /// </summary>
        public void respuestaRequerimiento1(Dictionary<string, object> param, int idProyecto, string acuse)
        {
            try
            {
                // GetIncident returns 0 when the declaration has no incident, and that 0 is then
                // used for the variable write at the end.
                int incidencia = GetIncident(Convert.ToInt32(param["IdDeclaracion"]));
                // acuse serves both as the attachment field name used to locate the file and as
                // the @Acuse value stored below.
                procesoCopiarGuardarArchivo(idProyecto, Convert.ToInt32(param["IdDeclaracion"]), "Acuse Contestación Requerimiento 1", acuse);
                SeleccionarParametro("TimerRespuestaReq1");
                ActualizarDeclaracion(param);

                var _param = new Dictionary<string, object>();
                _param.Add("@IdDeclaracion", Convert.ToInt32(param["IdDeclaracion"]));
                _param.Add("@RequerimientoTipo", "REQ1");
                _param.Add("@Fecha_Requerimiento", null);
                _param.Add("@No_Requerimiento", "Requerimiento 1");
                _param.Add("@Fecha_Contestacion", DateTime.Now);
                _param.Add("@Acuse", acuse);
                insertarRequerimiento(_param);
                InsertarVariableBPM(incidencia, "ControlIvaRequerimiento1", "VarSolicitaContestacion1Terminado");
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("RespuestaRequerimiento1: {0}", ex.Message));
            }
            finally
            {
                
            }
        }

        /// <summary>
        /// Sets VarDepositoTerminado, updates the declaration and completes the workflow step, in
        /// that order. The fiscal notification is inserted only after those steps succeed, and the
        /// web service message is returned. Errors carry the same prefix as enviarDevolucionSAT.
        /// </summary>
        public string enviarRegistroDepositoSAT(Dictionary<string, object> param, Dictionary<string, object> paramNotificacion, Dictionary<string, object> paramWS)
        {
            try
            {
                InsertarVariableBPM(Convert.ToInt32(paramWS["Incidente"]), "ControlIvaEjecucion", "VarDepositoTerminado");
                ActualizarDeclaracion(param);
                var _result = enviarSolicitudWebService(paramWS);
                InsertarNotificacionFiscal(paramNotificacion);

                return _result;
            }
            catch (Exception ex)
            {
                throw new Exception("enviarDevolucionSAT: " + ex.Message);
            }
            finally
            {
            
            }
        }

        /// <summary>
        /// A null or empty param returns an empty string before any database or web service call.
        /// paramWS is not checked.
        /// </summary>
        public string enviarResuestaAutorizadaSAT(Dictionary<string, object> param, Dictionary<string, object> paramWS)
        {
            try
            {
                if(param == null || param.Count <= 0)
                {
                    return string.Empty;
                }
                var response = SeleccionarParametro("TimerRegistraDeposito");
                ActualizarDeclaracion(param);
                InsertarVariableBPM(Convert.ToInt32(paramWS["Incidente"]), "ControlIvaEjecucion", "VarRespuestaSATTerminado");
                // An empty TimerRegistraDeposito result throws here, after the declaration and
                // variable writes have run.
                paramWS["Timer"] = Convert.ToDouble(response.Rows[0]["Valor"]);
                return enviarSolicitudWebService(paramWS);
            }
            catch (Exception ex)
            {
                throw new Exception("enviarDevolucionSAT: " + ex.Message);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Copies a declaration's attachment to a local Temp folder and records it as a required
        /// file. It does nothing when no required-file row exists for the document description, or
        /// when the attachment has no file name.
        /// </summary>
        public void procesoCopiarGuardarArchivo(int idProyecto, int idDeclaracion, string descripcionDocumento, string docAcuse)
        {
            try
            {
                var _function = new CLS_Function();
                // Resolves the document's short name and the required-file row. GuidArchivo and
                // IdArchivoRequerido below come from the first row.
                DataTable _dtColumnas = obtenerGuidArchivo(idDeclaracion, descripcionDocumento);
                if (_dtColumnas != null && _dtColumnas.Rows.Count > 0)
                {
                    string _connection = _function.NewConnectionString(idProyecto);
                    // The attachment lives in the project's BTDeclaraciones book. It is addressed
                    // by book id, the record kind "E", the declaration id as the record, and
                    // docAcuse as the field.
                    var _book = new CLS_Book() { ConnectionString = _connection }.GetBook("BTDeclaraciones");
                    var _fileFieldAttachment = new CLS_FileFieldAttachmentBAL() { ConnectionString = _connection };
                    var fileName = _fileFieldAttachment.GetFileName(_book.Id, "E", idDeclaracion, docAcuse);

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        byte[] file = _fileFieldAttachment.GetFileData(_book.Id, "E", idDeclaracion, docAcuse);
                        // The Temp folder sits under the process's current working directory and
                        // is created on first use. The attachment's file name becomes the last
                        // path segment.
                        string path = Path.Combine(Environment.CurrentDirectory, "Temp");
                        string _path = Path.Combine(path, fileName);

                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }

                        CLS_FileAccess.WriteFile(_path, file);

                        var _param = new Dictionary<string, object>();
                        _param.Add("@IdDeclaracion", idDeclaracion);
                        _param.Add("@GuidArchivo", _dtColumnas.Rows[0]["GuidArchivo"].ToString());
                        _param.Add("@IdArchivoRequerido", Convert.ToInt32(_dtColumnas.Rows[0]["IdArchivoRequerido"]));
                        _param.Add("@NombreArchivo", fileName);
                        insertarArchivo(_param);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is rethrown; the original stack trace is not kept.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the id of one declaration of the company in a year (and month, unless mes is 0)
        /// whose campo column is null or 0. When estatus is given, the declaration must also have
        /// that status short name. Returns 0 when none matches. For example, mes 3 and campo
        /// Importe_Presentacion add "and MONTH(Fecha_Declaracion)=3" and
        /// "ISNULL(Importe_Presentacion,0)=0".
        /// </summary>
        public int GetDeclaracionEmpresa(int anio, int mes, string empresa, string campo, string estatus = "")
        {
            try
            {
                string consultaMes = mes != 0 ? string.Format(" and MONTH(Fecha_Declaracion)={0}", mes) : string.Empty;
                // campo is inserted as a column name, so it must name a column of the joined
                // tables. TOP 1 without ORDER BY returns an unspecified row when several match.
                string query = string.Format("SELECT TOP 1 ISNULL(IdDeclaracion, 0) AS IdDeclaracion FROM [Declaracion] LEFT OUTER JOIN [DeclaracionEstatus] ON DeclaracionEstatus.IdDeclaracionEstatus = Declaracion.IdDeclaracionEstatus WHERE YEAR(FECHA_DECLARACION)={0} {1} AND CompId=@empresa AND ISNULL({2},0)=0", anio, consultaMes, campo);
                var _parameters = new Hashtable
                {
                    { "@empresa", empresa ?? string.Empty }
                };

                if (!string.IsNullOrWhiteSpace(estatus))
                {
                    // Compared with DeclaracionEstatus.NombreCorto through the LEFT OUTER JOIN.
                    // Declarations without a status row never match a given estatus.
                    query += " AND NombreCorto = @estatus";
                    _parameters.Add("@estatus", estatus);
                }

                // Runs on ConnectionStringDalnolio, so the tables are named without server or
                // database.
                DataTable response = SqlHelper.ExecuteDatatable(query, _parameters, this.ConnectionStringDalnolio, 900);

                if (response != null && response.Rows.Count > 0)
                {
                    return Convert.ToInt32(response.Rows[0][0]);
                }

                return 0;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the ControlIvaEjecucion incident number of a declaration, or 0 when the scalar
        /// result is null, for example when no row exists.
        /// </summary>
        public int GetIncident(int id)
        {
            try
            {
                var response = SqlHelper.ExecuteScalar(string.Format("SELECT ISNULL(IncidentNumber, 0) AS IncidentNumber FROM [DeclaracionIncidente] WHERE IdDeclaracion = {0} AND ProcessName='ControlIvaEjecucion'", id), this.ConnectionStringDalnolio);

                if (response != null)
                {
                    return Convert.ToInt32(response);
                }

                return 0;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns IdTask, the Schema as text and GuidTask for the workflow tasks of an incident
        /// with the given recipient and step name. It runs on the BPM database, through
        /// sp_executesql with typed parameters.
        /// </summary>
        public DataTable GetTask(int incidencia, string recipient, string step)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine("DECLARE @QUERY NVARCHAR(MAX);");
                // Schema is cast to NVARCHAR(MAX) so that GenerarXML receives it as text.
                sb.AppendLine("SET @QUERY = N'SELECT IdTask, CAST([Schema] AS NVARCHAR(MAX)) AS [Schema], GuidTask ");
                sb.AppendLine("FROM[Task] WHERE IncidentNumber = @incidencia AND Recipient = @recipient AND StepName = @step' ");
                sb.AppendLine("EXEC SP_EXECUTESQL @QUERY, N'@incidencia INT, @recipient NVARCHAR(MAX), @step NVARCHAR(MAX)', @incidencia, @recipient, @step");

                // Null recipient or step values become empty strings, so every parameter has a
                // value.
                var _parameters = new Hashtable
                {
                    { "@incidencia", incidencia },
                    { "@recipient", recipient ?? string.Empty },
                    { "@step", step ?? string.Empty }
                };

                return SqlHelper.ExecuteDatatable(sb.ToString(), _parameters, this.ConnectionStringBPM, 900);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns the status short name of a declaration through four-part names on
        /// ConnectionString, or an empty string when no row matches.
        /// </summary>
        public string GetEstatusDeclaracion(int id)
        {
            try
            {
                var response = SqlHelper.ExecuteScalar(string.Format("SELECT s.NombreCorto FROM [{0}].[{1}].[dbo].[Declaracion] d INNER JOIN [{0}].[{1}].[dbo].[DeclaracionEstatus] s on d.IdDeclaracionEstatus = s.IdDeclaracionEstatus WHERE d.IdDeclaracion = {2}", this.servidor, this.bdFiscalDB, id), this.ConnectionString);
                if (response != null)
                {
                    return response.ToString();
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetEstatusDeclaracion: {0}", e.Message));
            }
        }

        /// <summary>
        /// Uses the same year, month and campo filter as GetDeclaracionEmpresa, but returns the
        /// whole first matching row through four-part names, with no status join.
        /// </summary>
        public DataTable GetDataDeclaracionEmpresa(int anio, int mes, string empresa, string campo)
        {
            try
            {
                string consultaMes = mes != 0 ? string.Format(" and MONTH(Fecha_Declaracion)={0}", mes) : string.Empty;
                var _query = string.Format("SELECT TOP 1 * FROM [{0}].[{1}].[dbo].[Declaracion] WHERE YEAR(FECHA_DECLARACION)={2} {3} AND CompId=@empresa AND ISNULL({4},0)=0", this.servidor, this.bdFiscalDB, anio, consultaMes, campo);
                var _parameters = new Hashtable
                {
                    { "@empresa", empresa ?? string.Empty }
                };
                // The final query text goes to CLS_FileAccess.WriteTextFile under the name
                // queryPrueba.txt on every call, before the query runs.
                CLS_FileAccess.WriteTextFile("queryPrueba.txt", _query);
                return SqlHelper.ExecuteDatatable(_query, _parameters, this.ConnectionString, 900);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Maps a document description to its short name in ArchivoRequerido. If several rows
        /// match, the first is used; if none match, an empty string is returned.
        /// </summary>
        public string GetNombreCortoDocumento(string descripcion)
        {
            try
            {
                var _parameters = new Hashtable
                {
                    { "@descripcion", descripcion ?? string.Empty }
                };
                DataTable response = SqlHelper.ExecuteDatatable(string.Format("SELECT NombreCorto FROM [{0}].[{1}].[dbo].[ArchivoRequerido] WHERE DescripcionDocumento=@descripcion", this.servidor, this.bdFiscalDB), _parameters, this.ConnectionString, 900);

                if (response != null && response.Rows.Count > 0)
                {
                    return response.Rows[0][0].ToString();
                }

                return string.Empty;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetNombreCortoDocumento: {0}", e.Message));
            }
        }

        public DataTable SeleccionarEmpresaActivacionAutomatica(DateTime fecha)
        {
            try
            {
                var param = new Hashtable();
                param.Add("@Fecha", fecha);
                param.Add("@IdEmpresa", "default");

                return SqlHelper.GetTableFromStoredProcedure(string.Format("[{0}].[{1}].[DBO].[{2}]", this.servidor, this.bdFiscalDB, uspSelEmpresaActivacionAutomatica), param, this.ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("SeleccionarEmpresaActivacionAutomatica: {0}", e.Message));
            }
        }

        /// <summary>
        /// Looks up a named parameter. Callers in this class read its first row's Valor column as
        /// the workflow timer.
        /// </summary>
        public DataTable SeleccionarParametro(string parametro)
        {
            try
            {
                var param = new Hashtable();
                param.Add("@Parametro", parametro);

                return SqlHelper.GetTableFromStoredProcedure(uspSelParametro, param, this.ConnectionStringDalnolio);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("SeleccionarParametro: {0}", e.Message));
            }
        }

        public void SeleccionarEmpresaNotificacion(string IdEmpresa)
        {
            try
            {
                var param = new Hashtable();
                param.Add("@CompId", IdEmpresa);
                param.Add("@Corporativo", 0);
                SqlHelper.ExecuteStoredProcedure(string.Format("[{0}].[{1}].[DBO].[{2}]", this.servidor, this.bdFiscalDB, uspSelEmpresaNotificacion), param, this.ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("SeleccionaEmpresaNotificacion: {0}", e.Message));
            }
        }

        public void InsertarVariableBPM(int incidente, string procesName, string variable)
        {
            try
            {
                var param = new Hashtable();
                param.Add("@IncidentNumber", incidente);
                param.Add("@ProcessName", procesName);
                param.Add("@ProcessVersion", 1);
                param.Add("@Variable", variable);
                param.Add("@Valor", "1");
                SqlHelper.ExecuteStoredProcedure(uspInsVariableBPM, param, this.ConnectionStringDalnolio);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("InsertarVariableBPM: {0}", e.Message));
            }
        }

        /// <summary>
        /// The dictionary's keys become the stored procedure's parameter names one for one.
        /// </summary>
        public void ActualizarDeclaracion(Dictionary<string, object> dictionary)
        {
            try
            {
                var param = new Hashtable(dictionary);
                SqlHelper.ExecuteStoredProcedure(uspUpdDeclaracion, param, this.ConnectionStringDalnolio);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("ActualizarDeclaracion: {0}", e.Message));
            }
        }

        public void InsertarEmpresaRecordatorioLog(int id)
        {
            try
            {
                var param = new Hashtable();
                param.Add("@IdEmpresaRecordatorio", id);
                param.Add("@Lote", "2A0AB4E7-B30B-43BE-AFBD-740D3E3DA90D");
                param.Add("@Fecha", DateTime.Now);
                SqlHelper.ExecuteStoredProcedure(string.Format("[{0}].[{1}].[DBO].[{2}]", this.servidor, this.bdFiscalDB, uspInsEmpresaRecordatorioLog), param, this.ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("InsertarEmpresaRecordatorioLog: {0}", e.Message));
            }
        }

        /// <summary>
        /// Calls uspUpdDeclaracionVigente for one declaration id. enviarDevolucionSAT calls it only
        /// in BPM mode, right after ActualizarDeclaracion.
        /// </summary>
        public void ActualizarDeclaracionVigente(int id)
        {
            try
            {
                var param = new Hashtable();
                param.Add("@IdDeclaracion", id);
                SqlHelper.ExecuteStoredProcedure(uspUpdDeclaracionVigente, param, this.ConnectionStringDalnolio);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("ActualizarDeclaracionVigente: {0}", e.Message));
            }
        }

        /// <summary>
        /// Passes the caller's dictionary as procedure parameters, addressed by four-part name on
        /// ConnectionString.
        /// </summary>
        public void InsertarNotificacionFiscal(Dictionary<string, object> param)
        {
            try
            {
                var _param = new Hashtable(param);
                SqlHelper.ExecuteStoredProcedure(string.Format("[{0}].[{1}].[DBO].[{2}]", this.servidor, this.bdFiscalDB, uspInsNotificacionFiscal), _param, this.ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("InsertarNotificacionFiscal: {0}", e.Message));
            }
        }

        public DataTable obtenerGuidArchivo(int id, string descripcionDocumento)
        {
            try
            {
                var parametros = new Hashtable();
                parametros.Add("@IdDeclaracion", id);
                parametros.Add("@GuidArchivo", "00000000-0000-0000-0000-000000000000");
                parametros.Add("@NombreCorto", this.GetNombreCortoDocumento(descripcionDocumento));
                return SqlHelper.GetTableFromStoredProcedure(string.Format("[{0}].[{1}].[DBO].[{2}]", this.servidor, this.bdFiscalDB, uspSelArchivo), parametros, this.ConnectionString);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("ObtenerGUIDArchivo: {0}", e.Message));
            }
        }

        public void insertarArchivo(Dictionary<string, object> param)
        {
            try
            {
                var _param = new Hashtable(param);
                SqlHelper.ExecuteStoredProcedure(string.Format("[{0}].[{1}].[DBO].[{2}]", this.servidor, this.bdFiscalDB, uspInsArchivo), _param, this.ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertarArchivo: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Runs the REQ1 validation procedure with a fixed "Requerimiento " number text. Any
        /// returned rows are discarded; only an exception reaches the caller.
        /// </summary>
        public void selValidacionNoRequerimiento(int IdDeclaracion)
        {
            try
            {
                var param = new Hashtable();
                param.Add("@IdDeclaracion", IdDeclaracion);
                param.Add("@RequerimientoTipo", "REQ1");
                param.Add("@No_Requerimiento", "Requerimiento ");
                SqlHelper.ExecuteStoredProcedure(uspSelValidacionNoRequerimiento, param, this.ConnectionStringDalnolio);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SelValidacionNoRequerimiento: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The keys of param become the parameter names, so requerimiento1 and
        /// respuestaRequerimiento1 each supply a different set of parameters to the same procedure.
        /// </summary>
        public void insertarRequerimiento(Dictionary<string, object> param)
        {
            try
            {
                var _param = new Hashtable(param);
                SqlHelper.ExecuteStoredProcedure(uspInsRequerimiento, _param, this.ConnectionStringDalnolio);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("InsertarRequerimiento: {0}", ex.Message));
            }
        }

        public void resetConnection()
        {
        }

        /// <summary>
        /// Lists a declaration's requirements with their type short name and answer date, ordered
        /// by type short name.
        /// </summary>
        public DataTable GetRequerimientoDeclaracion(int id)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine("SELECT R.IdDeclaracion, T.NombreCorto AS Tipo, R.Fecha_Contestacion FROM Requerimiento R ");
                sb.AppendLine("INNER JOIN RequerimientoTipo T ON T.IdRequerimientoTipo = R.IdRequerimientoTipo ");
                sb.AppendLine("LEFT OUTER JOIN Declaracion D ON D.IdDeclaracion = R.IdDeclaracion ");
                sb.AppendLine(string.Format("WHERE R.IdDeclaracion = {0} ", id));
                sb.AppendLine("ORDER BY T.NombreCorto");

                return SqlHelper.ExecuteDatatable(sb.ToString(), this.ConnectionStringDalnolio);
            }
            catch (Exception ex)
            {
                throw new Exception("GetRequerimientoDeclaracion: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first declaration of the company for the year and month, with no filter on
        /// declaration type. Returns an empty table when none exists.
        /// </summary>
        public DataTable GetDeclaracionNormal(int anio, int mes, string empresa)
        {
            try
            {
                var _query = string.Format("SELECT TOP 1 * FROM Declaracion WHERE YEAR(Fecha_Declaracion) = {0} AND MONTH(Fecha_Declaracion) = {1} AND CompId = @empresa", anio, mes);
                var _parameters = new Hashtable
                {
                    { "@empresa", empresa ?? string.Empty }
                };

                return SqlHelper.ExecuteDatatable(_query, _parameters, this.ConnectionStringDalnolio, 900);
            }
            catch (Exception ex)
            {
                throw new Exception("GetDeclaracionNormal: " + ex.Message);
            }
        }

        /// <summary>
        /// Finds or creates the declaration for a company and month, then updates it unless it is
        /// already settled, and returns (id, statusZero). typeDeclaration 0 looks up any
        /// declaration of the month; other values look for a second declaration with the same
        /// presentation date. statusZero true means no update ran. The caller's parameters
        /// dictionary is modified in place, so passing it twice fails on the repeated Add.
        /// </summary>
        public Tuple<int, bool> CreateOrUpdateDeclaration(int year, int month, string companyId, int typeDeclaration, Dictionary<string, object> parameters, bool IsTramite)
        {
            try
            {
                bool _existDeclaration = false;
                bool _statusZero = false;

                var _declaraciones = GetDeclarations(year, month, companyId, "");

                int _declarationId = 0;
                if (typeDeclaration == 0)
                {
                    var declaracionNormal = GetDeclaracionNormal(year, month, companyId);

                    // An existing declaration counts as settled when Importe_Presentacion is
                    // positive, or when that amount is present and the status id is "13". A null
                    // or blank amount leaves statusZero false whatever the status.
                    _existDeclaration = declaracionNormal != null && declaracionNormal.Rows.Count > 0 ? true : false;
                    if (_existDeclaration)
                    {
                        _declarationId = Convert.ToInt32(declaracionNormal.Rows[0]["IdDeclaracion"]);
                        var _estatus = Convert.ToString(declaracionNormal.Rows[0]["IdDeclaracionEstatus"]);

                        if (declaracionNormal.Rows[0]["Importe_Presentacion"] != DBNull.Value && !string.IsNullOrWhiteSpace(Convert.ToString(declaracionNormal.Rows[0]["Importe_Presentacion"])))
                        {
                            _statusZero = Convert.ToDecimal(declaracionNormal.Rows[0]["Importe_Presentacion"]) > 0 || _estatus == "13";
                        }
                        // A tramite never counts as settled, so a tramite always reaches the
                        // update.
                        if (IsTramite)
                        {
                            _statusZero = false;
                        }
                    }
                }
                else
                {
                    // The hh format gives 12-hour time, but GetIdDeclaracionComplentaria compares
                    // only the date part, so the hour does not affect the match.
                    _declarationId = GetIdDeclaracionComplentaria(year, month, Convert.ToDateTime(parameters["@Fecha_Presentacion"]).ToString("yyyy-MM-dd hh:mm:ss"), companyId);
                    var dataDeclaracionComplentaria = GetDeclaracion(_declarationId);

                    if (_declarationId > 0)
                    {
                        _existDeclaration = true;

                        if (dataDeclaracionComplentaria != null && dataDeclaracionComplentaria.Rows.Count > 0 && dataDeclaracionComplentaria.Rows[0]["Importe_Presentacion"] != DBNull.Value)
                        {
                            // A null amount on the complementary declaration leaves statusZero
                            // false.
                            _statusZero = Convert.ToDecimal(dataDeclaracionComplentaria.Rows[0]["Importe_Presentacion"]) > 0;
                        }
                        if (IsTramite)
                        {
                            _statusZero = false;
                        }
                    }
                }

                if (!_existDeclaration)
                {
                    var _param = new Hashtable(parameters);
                    // The procedure's return value is taken as the new declaration id. A value of
                    // 0 or less skips the update below.
                    _declarationId = Convert.ToInt32(SqlHelper.ExecuteStoredProcedure("uspInsDeclaracion", _param, this.ConnectionStringDalnolio));
                }

                if (_declarationId > 0 && !_statusZero)
                {
                    // Add throws if @IdDeclaracion is already present. The three removed keys are
                    // needed only by the insert procedure, not by uspUpdDeclaracion.
                    parameters.Add("@IdDeclaracion", _declarationId);
                    parameters.Remove("@Fecha_Declaracion");
                    parameters.Remove("@Auto");
                    parameters.Remove("@IdEmpresa");
                    parameters["@ExcluirSemaforo"] = IsTramite ? 0 : 1;

                    // Example: with IsTramite false and @Importe_Presentacion 0, the status
                    // becomes "12" and @ExcluirSemaforo changes from 1 to 0. With amount 1500, the
                    // status becomes "01" and @ExcluirSemaforo stays 1.
                    if (Convert.ToDecimal(parameters["@Importe_Presentacion"]) <= 0)
                    {
                        parameters.Add("@Estatus_Declaracion", "12");
                        parameters["@ExcluirSemaforo"] = 0;
                    }
                    else
                    {
                        parameters.Add("@Estatus_Declaracion", "01");
                    }

                    // Every updated declaration must have a ControlIvaEjecucion incident. Failing
                    // to get one aborts the method before the update.
                    if (GetOrCreateIncidentNumber(_declarationId, "ControlIvaEjecucion") <= 0)
                    {
                        throw new Exception(string.Format("No se creo el numero de incidente para la declaración: {0}", _declarationId));
                    }

                    // Both operands are bool, so & gives the same result as &&; the operand order
                    // does not matter. The month-wide DisableDeclaration runs before
                    // ActualizarDeclaracion, so this declaration's own update comes after it.
                    if (typeDeclaration == 1 & IsTramite)
                    {
                        DisableDeclaration(year, month, companyId);
                    }

                    ActualizarDeclaracion(parameters);
                }

                return new Tuple<int, bool>(_declarationId, _statusZero);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CrearDeclaracion: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Sets Excluir_Semaforo to 1 on every declaration of the company for that year and month,
        /// inside a transaction. The CATCH block rolls back and only assigns the error details to
        /// local variables; it raises nothing.
        /// </summary>
        public void DisableDeclaration(int anio, int mes, string empresa)
        {
            try
            {
                var parameters = new Hashtable();
                parameters.Add("@anio", anio);
                parameters.Add("@mes", mes);
                parameters.Add("@empresa", empresa);

                SqlHelper.ExecuteDatatable(@"
                BEGIN TRAN
                BEGIN TRY
                    UPDATE Declaracion SET Excluir_Semaforo = 1 WHERE YEAR(Fecha_Declaracion) = @anio AND MONTH(Fecha_Declaracion) = @mes AND CompId = @empresa
                    COMMIT TRAN
                END TRY
                BEGIN CATCH
                    DECLARE @ErrorMessage NVARCHAR(4000);
                    DECLARE @ErrorSeverity INT;
                    DECLARE @ErrorState INT;

                    SELECT
                        @ErrorMessage = 'DISABLE DECLARATION - ' + ERROR_MESSAGE(),
                        @ErrorSeverity = ERROR_SEVERITY(),
                        @ErrorState = ERROR_STATE();

                    ROLLBACK
                END CATCH", parameters, this.ConnectionStringDalnolio, 900);
            }
            catch (Exception e)
            {
                throw new Exception("DisableDeclaration: " + e.Message);
            }
        }

        //Se debe obtener la declaracion relacionada con la complementaria, debe venir Normal
        public int GetIdDeclaracionComplentaria(int anio, int mes, string FechaPresentacion, string empresa)
        {
            try
            {
                var parameters = new Hashtable();
                parameters.Add("@anio", anio);
                parameters.Add("@mes", mes);
                parameters.Add("@empresa", empresa);
                parameters.Add("@FechaPresentacion", FechaPresentacion);
                var resultData = SqlHelper.ExecuteDatatable(@"
                    DECLARE @IDDECLARACION INT 
                    DECLARE @IDDECLARACIONCOMPLENTARIA INT

                    SELECT TOP 1 @IDDECLARACION = IdDeclaracion FROM Declaracion WHERE YEAR(Fecha_Declaracion) = @anio AND MONTH(Fecha_Declaracion) = @mes AND CompId = @empresa
                    SELECT TOP 1 @IDDECLARACIONCOMPLENTARIA = IdDeclaracion FROM Declaracion WHERE YEAR(Fecha_Declaracion) = @anio AND MONTH(Fecha_Declaracion) = @mes AND CompId = @empresa AND CAST(Fecha_Presentacion AS DATE) = CAST(@FechaPresentacion AS DATE) AND iddeclaracion <> @IDDECLARACION

                    SELECT ISNULL(@IDDECLARACIONCOMPLENTARIA, 0) AS IdDeclaracion", parameters, this.ConnectionStringDalnolio, 900);

                if (resultData != null && resultData.Rows.Count > 0)
                {
                    return Convert.ToInt32(resultData.Rows[0]["IdDeclaracion"]);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("ExisteDeclaracion: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when at least one declaration of the company exists for that year and
        /// month. Month 0 never matches, because MONTH returns 1–12.
        /// </summary>
        public bool ExistDeclaration(int anio, int mes, string empresa, int typeDeclaration)
        {
            try
            {
                var _parameters = new Hashtable
                {
                    { "@empresa", empresa ?? string.Empty }
                };
                DataTable response = SqlHelper.ExecuteDatatable(string.Format("SELECT COUNT(*) as Total FROM[Declaracion] WHERE YEAR(FECHA_DECLARACION)= {0}  and MONTH(Fecha_Declaracion)= {1} AND CompId = @empresa --AND Excluir_Semaforo = {2}", anio, mes, typeDeclaration), _parameters, this.ConnectionStringDalnolio, 900);

                if (response != null && response.Rows.Count > 0 && Convert.ToInt32(response.Rows[0][0]) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                throw new Exception("ExisteDeclaracion: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the declaration's incident number for the process, creating one if needed. A new
        /// incident number is the maximum across all of DeclaracionIncidente plus 1; for example,
        /// if the highest is 41, the new row gets 42 and is inserted with ProcessVersion 1 and the
        /// current date.
        /// </summary>
        public int GetOrCreateIncidentNumber(int IdDeclaracion, string ProcessName)
        {
            try
            {
                var parameters = new Hashtable
                {
                    {"@IdDeclaracion", IdDeclaracion },
                    {"@ProcessName", ProcessName }
                };
                DataTable _return = SqlHelper.ExecuteDatatable(@"
                        DECLARE @IncidentNumber INT = 0
                        SELECT @IncidentNumber = IncidentNumber FROM DeclaracionIncidente WHERE IdDeclaracion = @IdDeclaracion AND ProcessName = @ProcessName

                        IF @IncidentNumber <= 0 BEGIN
	                        SELECT @IncidentNumber = ISNULL(MAX(IncidentNumber),0) + 1 FROM DeclaracionIncidente
	                        INSERT INTO DeclaracionIncidente(IdDeclaracion, IncidentNumber, ProcessName, ProcessVersion, Fecha)
	                        VALUES(@IdDeclaracion, @IncidentNumber,  @ProcessName, 1, GETDATE())
                        END

                        SELECT @IncidentNumber AS IncidentNumber", parameters, this.ConnectionStringDalnolio , 900);

                if (_return != null && _return.Rows.Count > 0)
                {
                    return Convert.ToInt32(_return.Rows[0]["IncidentNumber"]);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw new Exception("GetIncident: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the ids of the company's declarations for a year and month. A non-blank
        /// datePresentation adds an exact match on Fecha_Presentacion, including its time.
        /// </summary>
        public DataTable GetDeclarations(int year, int month, string companyId, string datePresentation)
        {
            try
            {
                var parameters = new Hashtable
                {
                    {"@year", year },
                    {"@month", month },
                    {"@companyId", companyId }
                };

                var query = "SELECT ISNULL(IdDeclaracion,0) IdDeclaracion FROM Declaracion WHERE YEAR(Fecha_Declaracion) = @year AND MONTH(Fecha_Declaracion) = @month AND CompId = @companyId";

                if (!string.IsNullOrWhiteSpace(datePresentation))
                {
                    query += " AND Fecha_Presentacion = @datePresentation";
                    parameters.Add("@datePresentation", datePresentation);
                }

                return SqlHelper.ExecuteDatatable(query, parameters, this.ConnectionStringDalnolio, 900);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetTramites: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the id when the declaration exists and, if fieldName is given, that column is
        /// null or 0; otherwise it returns 0. fieldName is concatenated as a column name.
        /// </summary>
        public int GetDeclaracionById(int DeclarationId, string fieldName = "")
        {
            try
            {
                string query = string.Format("SELECT ISNULL(iddeclaracion,0) iddeclaracion FROM Declaracion WHERE iddeclaracion = {0}", DeclarationId);

                if (!string.IsNullOrWhiteSpace(fieldName))
                {
                    query = query + " AND ISNULL(" + fieldName + ",0) = 0";
                }

                var result = SqlHelper.ExecuteScalar(query, this.ConnectionStringDalnolio);

                if (result != null)
                    return Convert.ToInt32(result);

                return 0;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns the declaration row plus its status short name, or an empty table when the id
        /// does not exist, as CreateOrUpdateDeclaration relies on for id 0.
        /// </summary>
        public DataTable GetDeclaracion(int DeclarationId)
        {
            try
            {
                return SqlHelper.ExecuteDatatable(string.Format("SELECT Declaracion.*, DeclaracionEstatus.NombreCorto FROM Declaracion LEFT OUTER JOIN DeclaracionEstatus ON DeclaracionEstatus.IdDeclaracionEstatus = Declaracion.IdDeclaracionEstatus WHERE Declaracion.iddeclaracion = {0}", DeclarationId), this.ConnectionStringDalnolio);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Converts a Spanish month name to 1–12 regardless of case, and returns 0 for an unknown
        /// name. A null name throws. For example, "marzo" matches "MARZO"; IndexOf("MARZO") is 2,
        /// so the result is 3.
        /// </summary>
        public int getMonthNumber(string name)
        {
            var list = new string[] { "ENERO", "FEBRERO", "MARZO", "ABRIL", "MAYO", "JUNIO", "JULIO", "AGOSTO", "SEPTIEMBRE", "OCTUBRE", "NOVIEMBRE", "DICIEMBRE" };
            if (list.ToList().Find(x => x.ToUpper() == name.ToUpper()) != null)
            {
                return list.ToList().IndexOf(name.ToUpper()) + 1;
            }

            return 0;
        }

        #region "Constantes Store Procedures"
        /*Proceso de Activacion Automatica*/
        public const string uspSelEmpresaActivacionAutomatica = "uspSelEmpresaActivacionAutomatica";

        /*Se consulta parametros*/
        public const string uspSelParametro = "uspSelParametro";

        /*Se crea la declaración en SC*/
        public const string uspInsDeclaracion = "uspInsDeclaracion";

        /*Se consulta el dato de empresa*/
        public const string uspSelEmpresaNotificacion = "uspSelEmpresaNotificacion";

        /*Se inserta la variable BPM*/
        public const string uspInsVariableBPM = "uspInsVariableBPM";

        /*Se actualiza la declaración en SC*/
        public const string uspUpdDeclaracion = "uspUpdDeclaracion";

        /*Se crea la Declaración en BPM*/
        public const string CreateDeclaration = "uspInsDeclaracion";

        //uspInsEmpresaRecordatorioLog
        public const string uspInsEmpresaRecordatorioLog = "uspInsEmpresaRecordatorioLog";

        //uspUpdDeclaracionVigente
        public const string uspUpdDeclaracionVigente = "uspUpdDeclaracionVigente";

        //uspInsNotificacionFiscal
        public const string uspInsNotificacionFiscal = "uspInsNotificacionFiscal";

        //uspSelArchivo
        public const string uspSelArchivo = "uspSelArchivo";

        //uspInsArchivo
        public const string uspInsArchivo = "uspInsArchivo";

        //uspSelValidacionNoRequerimiento
        public const string uspSelValidacionNoRequerimiento = "uspSelValidacionNoRequerimiento";

        //usp_reset_connection
        public const string usp_reset_connection = "usp_reset_connection";

        //uspInsRequerimiento
        public const string uspInsRequerimiento = "uspInsRequerimiento";

        public const string sp_reset_connection = "sp_reset_connection";
        #endregion
    }
}
