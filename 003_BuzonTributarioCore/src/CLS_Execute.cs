/*
 * Turns one space-separated command string into a single tax-mailbox synchronisation run and wraps
 * the outcome in a response object. ExecuteOption drives the sequence. Login sets the working
 * directory, loads configuration, checks the database and the user, and splits the tokens into an
 * option key and its parameters. VerifySelectProject may then point every connection string at
 * another project, ConfigureIEBrowserEmulator writes a per-process registry value, and the chosen
 * worker method runs on its own thread through RunProcess. Workers catch their own exceptions and
 * leave a message in the shared ErrorMessage field, which RunProcess turns back into an exception
 * after the thread ends; both outcomes become a ten-field pipe string converted by
 * GetResponseFromString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.Classes;
using LORVAVEX.EVRERA.DataAccess;

using Microsoft.Win32;

using BuzonTributarioCore.Classes;
using BuzonTributarioCore.BusinessLayer;
using BuzonTributarioCore.EntityObjects;

/// <summary>
/// Keeps per-command state in instance fields. ErrorMessage and optionKey are written again by each
/// Login, so one instance handles one command at a time.
/// </summary>
public class CLS_Execute
{
    /// <summary>
    /// Shared channel between the worker threads and the caller. Login's result is stored here,
    /// workers write their prefixed failure text here, and RunProcess reads it after Join. Because
    /// Login returns String.Empty on success, a successful login clears any text left by an earlier
    /// call before a worker runs.
    /// </summary>
    public String ErrorMessage;

    /// <summary>
    /// The third positional token after the path token is removed, for example "BTK". The switch in
    /// ExecuteOption matches it exactly and case-sensitively.
    /// </summary>
    private String optionKey;
    /// <summary>
    /// Holds the tokens from the fourth one onward, in order. It is assigned only when such tokens
    /// exist, so on a fresh instance it stays null for a three-token command. VerifySelectProject
    /// removes the ProjectId token from it before any worker receives it.
    /// </summary>
    private List<String> parameterList;

    public CLS_Execute()
    {
    }

    /// <summary>
    /// Runs the whole command and turns any exception from its steps into a failure response.
    /// Example: the args "user pw BTS 0 60" log in, set optionKey to BTS and parameterList to [0,
    /// 60], and run SyncAcuses in historic mode with timeout 60. The reply then carries
    /// "1|True|Acuses de declaraciones sincronizadas correctamente.|||||||".
    /// </summary>
    public Object ExecuteOption(String id, String args, String path)
    {
        try
        {
            // The string is split on single spaces. A double space yields an empty token that
            // still counts as a position, and neither the path nor any other token can contain a
            // space.
            ErrorMessage = Login(args.Split(' ').ToList(), path);
            // Login returns an empty string on success. Any other text is rethrown so that the
            // catch at the bottom formats it as the failure response.
            if(!String.IsNullOrEmpty(ErrorMessage))
            {
                throw new Exception(ErrorMessage);
            }

            // This must follow Login because it reads parameterList and overwrites the
            // GLOBAL.CONFIG that Login prepared. It must precede the worker so the worker sees the
            // selected project's connections and a parameter list without the ProjectId token,
            // since workers read their arguments by position.
            VerifySelectProject();
            // Runs on every call before any worker, and its return value is not used. A registry
            // exception here is caught below and reported as a failed response.
            ConfigureIEBrowserEmulator();

            // Each case blocks until the worker thread ends. If the worker left a message,
            // RunProcess throws, which skips the success return and lands in the catch. A key such
            // as "bta" matches no case because the comparison is case-sensitive.
            switch (optionKey)
            {
                case "BTA":
                    RunProcess(SyncContacts, parameterList);
                    // The format yields "1|True|<message>|||||||". A bool true prints as "True",
                    // and the seven trailing pipes bring the split to exactly ten fields, which is
                    // the minimum GetResponseFromString needs to fill the response.
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Contactos sincronizados correctamente."));
                case "BTC":
                    RunProcess(SyncComunicados, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Comunicados sincronizados correctamente."));
                case "BTE":
                    RunProcess(SyncNotifications, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Notificaciones sincronizadas correctamente."));
                case "BTH":
                    // BTH and BTJ use the parameterless RunProcess, so any tokens after the option
                    // key are ignored. SyncBuzonSAT sets no TimeOut on its sites.
                    RunProcess(SyncBuzonSAT);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Buzón Tributario sincronizado correctamente."));
                case "BTJ":
                    RunProcess(VerifyFIEL);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Fiel validada correctamente."));
                case "BTK":
                    RunProcess(SyncDeclarations, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Declaraciones sincronizadas correctamente."));
                case "BTP":
                    RunProcess(SyncTramites, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Tramites sincronizados correctamente."));
                case "BTR":
                    RunProcess(SyncFielSat, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Vencimiento fiel sincronizado correctamente."));
                case "BTS":
                    RunProcess(SyncAcuses, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Acuses de declaraciones sincronizadas correctamente."));
                case "BTU":
                    RunProcess(SyncPayments, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Declaraciones pagadas sincronizadas correctamente."));
                case "BTV":
                    RunProcess(SyncMandatoryDeclarations, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Declaraciones por obligación sincronizadas correctamente."));
                case "BTW":
                    RunProcess(SyncInfoFiscal, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Información fiscal sincronizada correctamente."));
                case "BTAD":
                    RunProcess(RequestOpinion, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Opinión de cumplimiento recuperada correctamente."));
                case "BTAG":
                    RunProcess(SyncDIOT, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Declaraciones informativas recuperadas correctamente."));
                case "BTAH":
                    RunProcess(SyncDeclarationAnual, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Declaraciones anuales recuperadas correctamente."));
                case "BTAI":
                    RunProcess(SyncAcuseAnual, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Acuses de declaraciones anuales recuperados correctamente."));
                case "BTAJ":
                    RunProcess(SyncPaymentsAnual, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Acuses de pago anuales recuperados correctamente."));
                case "BTAK":
                    RunProcess(SyncObligatoriasAnual, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Obligaciones de declaraciones anuales recuperados correctamente."));
                case "BTAL":
                    RunProcess(SyncAcusesRecibo, parameterList);
                    return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 1, true, "Acuses de recibo recuperados correctamente."));
            }

            // Reached only when no case matched. For example, key "BTZ" produces "La opción
            // especificada [BTZ] no existe".
            throw new Exception(String.Format("La opción especificada [{0}] no existe", optionKey));
        }
        catch (Exception E)
        {
            // The failure response is "0|False|<message>|||||||". A worker failure arrives here as
            // "RunProcess: SyncContacts: <inner text>", so the description names both the wrapper
            // and the worker.
            return GetResponseFromString(String.Format("{0}|{1}|{2}|||||||", 0, false, E.Message));
        }
    }

    /// <summary>
    /// Parses the tokens and prepares global state, returning error text instead of throwing; an
    /// empty string means success. After the path token is removed, the expected layout is: login,
    /// a second user token, the option key, then the worker parameters.
    /// </summary>
    private String Login(List<String> Parameters, String Path)
    {
        try
        {
            // The path token may appear at any position. Find takes the first token containing
            // "path=", and Replace strips every occurrence of that text. The token is removed
            // before the positional reads below, so "user pw path=X BTA 30" still yields option
            // BTA and parameter 30.
            String projectCode = Parameters.Find(x => x.Contains("path="));
            if (!String.IsNullOrEmpty(projectCode))
            {
                Environment.CurrentDirectory = projectCode.Replace("path=", "");
                Parameters.Remove(projectCode);
            }
            else
            {
                // Without a path token, the caller's path becomes the current directory, which the
                // configuration constructor below then receives.
                Environment.CurrentDirectory = Path;
            }

            // A configuration is built only when none exists or it lacks a system connection
            // string. An existing GLOBAL.CONFIG is kept as it is, including any project switch
            // that an earlier VerifySelectProject applied to it.
            if (GLOBAL.CONFIG == null || String.IsNullOrEmpty(GLOBAL.CONFIG.SystemConnectionString))
            {
                GLOBAL.CONFIG = new LORVAVEX.EVRERA.BusinessLayer.CLS_Config99("Lorvavex", Environment.CurrentDirectory);
                GLOBAL.CONFIG.Read();
                // The three CONN_STRING aliases mirror the strings just read. CONN_STRING_SIST
                // takes the Estuder string, not the system one, and VerifySelectProject repeats
                // the same mapping after a project switch.
                GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                GLOBAL.CONFIG.CLAVE_SISTEMA = "Buzon Tributario";
            }

            // The check uses the SystemConnectionString of whatever configuration is in force. On
            // failure, the returned message names ProjectName.
            if (!SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
            {
                return String.Format("No fue posible conectarse con los datos de conexión: {0}", GLOBAL.CONFIG.ProjectName);
            }

            // At least two tokens are required. The first is the login and goes to both user
            // calls; the second goes only to ExistUsuario_. On a match, the user record is stored
            // in GLOBAL.gUsuario for the rest of the run.
            if (Parameters.Count > 1)
            {
                if (CLS_USUARIO.ExistUsuario_(Parameters[0], Parameters[1]))
                {
                    GLOBAL.gUsuario = CLS_USUARIO.GetUsuaurioByLogin_(Parameters[0]);
                }
                else
                {
                    return "El usuario especificado no existe, favor de verificar los datos.";
                }
            }
            else
            {
                return "No se establecieron los datos de usuario";
            }

            // The third token becomes the option key, and every token from the fourth onward is
            // copied in order into a new list. With exactly three tokens, parameterList is not
            // reassigned.
            if (Parameters.Count > 2)
            {
                optionKey = Parameters[2];

                if (Parameters.Count > 3)
                {
                    parameterList = new List<String>();
                    for (Int32 i = 3; i < Parameters.Count; i++)
                    {
                        parameterList.Add(Parameters[i]);
                    }
                }
            }
            else
            {
                return "No se ha especificado la opción a ejecutar";
            }

            return String.Empty;
        }
        catch (Exception E)
        {
            // Exceptions such as a failing directory change or a failed configuration read come
            // back as plain text. ExecuteOption then reports them like any other login error.
            return E.Message;
        }
    }

    /// <summary>
    /// Switches the run to another project when a parameter contains "[ProjectId=". It returns
    /// silently when there is no such token or the project is not found. It throws when the new
    /// system connection cannot be opened, or when the token holds no digits, because
    /// Convert.ToInt32 of an empty match throws.
    /// </summary>
    private void VerifySelectProject()
    {
        if (parameterList != null && parameterList.Count > 0)
        {
            String projectData = parameterList.Find(x => x.Contains("[ProjectId="));

            if (!String.IsNullOrEmpty(projectData))
            {
                // Takes the first run of digits anywhere in the token. For example,
                // "[ProjectId=5]" gives "5" and "[ProjectId=12x3]" gives "12".
                String projectId = Regex.Match(projectData, @"\d+").Value;
                CLS_Project project = new CLS_Project();
                CLS_ProjectInfo _project = project.GetProjectFromSys(Convert.ToInt32(projectId));
                // The token is removed before the null check, so workers never see it even when
                // the lookup fails. If the token preceded the other parameters, they shift down
                // one position; "[ProjectId=5] 0 60" leaves [0, 60].
                parameterList.Remove(projectData);

                // An unknown id leaves GLOBAL.CONFIG as Login built it, and the run continues
                // against that configuration.
                if (_project == null)
                {
                    return;
                }

                // Copies the project record's fields onto the shared configuration, where they
                // stay in effect after this call.
                GLOBAL.CONFIG.DbEstuder = _project.EstuderDatabase;
                GLOBAL.CONFIG.DbPass = _project.PasswordDatabase;
                GLOBAL.CONFIG.DbSystem = _project.EbookDatabase;
                GLOBAL.CONFIG.Password = _project.PasswordPassword;
                GLOBAL.CONFIG.ProjectName = _project.ConfigurationName;
                GLOBAL.CONFIG.Server = _project.PasswordServer;
                GLOBAL.CONFIG.Username = _project.PasswordUser;
                GLOBAL.CONFIG.LicenseCode = _project.IdSerial.ToString();
                GLOBAL.CONFIG.ProjectCode = _project.Id.ToString();
                GLOBAL.CONFIG.LicenseObjectId = _project.LicenseObjectId;
                GLOBAL.CONFIG.LicenseSerial = _project.LicenseSerial;

                // A non-empty user name selects SQL logins with the project's user and password
                // for all three databases on one server. An empty or null name switches all three
                // to integrated security, and the password is not used.
                if (!String.IsNullOrEmpty(GLOBAL.CONFIG.Username))
                {
                    GLOBAL.CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                                                                                GLOBAL.CONFIG.Server.ToString().Trim(),
                                                                                GLOBAL.CONFIG.Username.ToString().Trim(),
                                                                                GLOBAL.CONFIG.Password.ToString().Trim(),
                                                                                GLOBAL.CONFIG.DbSystem.ToString().Trim());

                    GLOBAL.CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                                                                                GLOBAL.CONFIG.Server.ToString().Trim(),
                                                                                GLOBAL.CONFIG.Username.ToString().Trim(),
                                                                                GLOBAL.CONFIG.Password.ToString().Trim(),
                                                                                GLOBAL.CONFIG.DbPass.ToString().Trim());

                    GLOBAL.CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}",
                                                                                GLOBAL.CONFIG.Server.ToString().Trim(),
                                                                                GLOBAL.CONFIG.Username.ToString().Trim(),
                                                                                GLOBAL.CONFIG.Password.ToString().Trim(),
                                                                                GLOBAL.CONFIG.DbEstuder.ToString().Trim());
                }
                else
                {
                    GLOBAL.CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", GLOBAL.CONFIG.DbSystem.ToString().Trim(), GLOBAL.CONFIG.Server.ToString().Trim());
                    GLOBAL.CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", GLOBAL.CONFIG.DbPass.ToString().Trim(), GLOBAL.CONFIG.Server.ToString().Trim());
                    GLOBAL.CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", GLOBAL.CONFIG.DbEstuder.ToString().Trim(), GLOBAL.CONFIG.Server.ToString().Trim());
                }

                // Repeats the alias mapping from Login, because the strings above replaced the
                // ones Login used.
                GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                GLOBAL.CONFIG.CLAVE_SISTEMA = "Buzón Tributario";

                // The check runs after every field has been overwritten. When it fails,
                // GLOBAL.CONFIG still holds the selected project's settings when the exception
                // leaves.
                if (!SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
                {
                    throw new Exception(String.Format("No fue posible conectarse al proyecto especificado: {0}", projectId));
                }
            }
        }
    }

    /// <summary>
    /// Converts a pipe-separated string into a response. Field 1 sets OK, compared
    /// case-insensitively with surrounding spaces ignored, and field 2 becomes Description. The
    /// first ten fields are stored as the XML of a DataSet "Result" holding one "Response" table
    /// with columns Campo1 to Campo10. With fewer than ten fields, the response keeps its defaults.
    /// Example: "1|True|Hecho|||||||" gives OK true, Description "Hecho", Campo1 "1", and empty
    /// Campo4 to Campo10.
    /// </summary>
    private LORVAVEX.EVRERA.BusinessLayer.CLS_ServerZeroClient.Response GetResponseFromString(String resultMessage)
    {
        try
        {
            LORVAVEX.EVRERA.BusinessLayer.CLS_ServerZeroClient.Response result = new LORVAVEX.EVRERA.BusinessLayer.CLS_ServerZeroClient.Response();
            String[] responseData = resultMessage.Split('|');

            if (responseData.Length >= 10)
            {
                result.OK = responseData[1].ToLower().Trim() == "true";
                result.Description = responseData[2];

                DataTable dt = new DataTable("Response");
                // Column names are 1-based while the row is filled by 0-based index, so Campo1
                // holds field 0 and Campo10 holds field 9.
                for (Int32 i = 1; i <= 10; i++)
                {
                    dt.Columns.Add(String.Format("Campo{0}", i.ToString()), typeof(String));
                }

                DataRow row = dt.NewRow();
                // Only the first ten fields are copied; any fields beyond the tenth are dropped.
                for (Int32 i = 0; i < 10; i++)
                {
                    row[i] = responseData[i];
                }

                dt.Rows.Add(row);

                DataSet ds = new DataSet("Result");
                ds.Tables.Add(dt);

                result.Data = ds.GetXml();
            }

            return result;
        }
        catch (Exception E)
        {
            // Only the message is kept when rethrowing; the original exception type and stack
            // trace are lost.
            throw new Exception(E.Message);
        }
    }

    /// <summary>
    /// Runs the worker on a new single-threaded-apartment thread and blocks in Join until it ends,
    /// so the call is synchronous despite the extra thread. Workers report failure through
    /// ErrorMessage rather than throwing, so that field is read only after Join.
    /// </summary>
    public void RunProcess(ThreadStart Process)
    {
        try
        {
            Thread thread = new Thread(Process);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            // Any non-blank ErrorMessage becomes an exception. This relies on Login having cleared
            // the field earlier in the same ExecuteOption call.
            if (!String.IsNullOrWhiteSpace(ErrorMessage))
                throw new Exception(ErrorMessage);
        }
        catch (Exception ex)
        {
            // Every failure here, including the one thrown just above, gains the "RunProcess: "
            // prefix.
            throw new Exception(String.Format("RunProcess: {0}", ex.Message));
        }
    }

    /// <summary>
    /// Works like the parameterless form but passes args as the thread's start object. Workers cast
    /// it back with "as List&lt;String&gt;", so a null list reaches them as null and they report
    /// missing parameters.
    /// </summary>
    public void RunProcess(ParameterizedThreadStart Process, List<String> args)
    {
        try
        {
            Thread thread = new Thread(Process);
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(args);
            thread.Join();

            if (!String.IsNullOrWhiteSpace(ErrorMessage))
                throw new Exception(ErrorMessage);
        }
        catch (Exception ex)
        {
            throw new Exception(String.Format("RunProcess: {0}", ex.Message));
        }
    }

    /// <summary>
    /// Follows the pattern of the single-site workers: cast the object, require at least one entry,
    /// set TimeOut from entry 0, start the site class, then rethrow its ErrorMessage. Any
    /// exception, including a non-numeric timeout rejected by Convert.ToInt32, ends up in
    /// ErrorMessage as "SyncContacts: &lt;text&gt;".
    /// </summary>
    public void SyncContacts(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATContactos s = new CLS_SATContactos();
            s.TimeOut = Convert.ToInt32(arguments[0]);
            s.Start();

            if (!String.IsNullOrWhiteSpace(s.ErrorMessage))
                throw new Exception(s.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncContacts: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Follows the same pattern as SyncContacts with the communications site. A site error made
    /// only of whitespace counts as success here, because IsNullOrWhiteSpace is the test.
    /// </summary>
    public void SyncComunicados(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATComunicados c = new CLS_SATComunicados();
            c.TimeOut = Convert.ToInt32(arguments[0]);
            c.Start();

            if (!String.IsNullOrWhiteSpace(c.ErrorMessage))
                throw new Exception(c.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncComunicados: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Follows the same pattern, but the site error is tested with IsNullOrEmpty, so a message made
    /// only of whitespace counts as a failure.
    /// </summary>
    public void SyncNotifications(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATNotificaciones n = new CLS_SATNotificaciones();
            n.TimeOut = Convert.ToInt32(arguments[0]);
            n.Start();

            if (!String.IsNullOrEmpty(n.ErrorMessage))
                throw new Exception(n.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncNotifications: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Uses the declarations site class in Tramites mode with a timeout only. No year and no
    /// historic flag are set.
    /// </summary>
    public void SyncTramites(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
            d.CurrentProcess = CLS_SATDeclaraciones.Process.Tramites;
            d.TimeOut = Convert.ToInt32(arguments[0]);
            d.Start();

            if (!String.IsNullOrEmpty(d.ErrorMessage))
                throw new Exception(d.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncTramites: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Needs three entries: the timeout, a start date and an end date, with the dates parsed by
    /// Convert.ToDateTime under the current culture. The Count check guards only the first entry,
    /// so with one or two entries the indexer throws ArgumentOutOfRangeException, which is caught
    /// and stored like any other failure.
    /// </summary>
    public void SyncDIOT(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATDIOT d = new CLS_SATDIOT();
            d.TimeOut = Convert.ToInt32(arguments[0]);
            d.InitialDate = Convert.ToDateTime(arguments[1]);
            d.EndDate = Convert.ToDateTime(arguments[2]);
            d.Start();

            if (!String.IsNullOrEmpty(d.ErrorMessage))
                throw new Exception(d.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncTramites: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Follows the single-site pattern with the FIEL site class and a timeout from entry 0.
    /// </summary>
    public void SyncFielSat(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATFiel f = new CLS_SATFiel();
            f.TimeOut = Convert.ToInt32(arguments[0]);
            f.Start();

            if (!String.IsNullOrEmpty(f.ErrorMessage))
                throw new Exception(f.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncFielSat: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Reads the information from GetFielInfo and compares its expiration date with the local
    /// DateTime.Now. An expiration already in the past, or any error while reading, is stored in
    /// ErrorMessage with the "VerifyFIEL: " prefix. Nothing is thrown to the caller.
    /// </summary>
    private void VerifyFIEL()
    {
        try
        {
            CLS_FielTemporal_BAL fielBAL = new CLS_FielTemporal_BAL();
            CLS_FielTemporalInfo cerInfo = fielBAL.GetFielInfo();
            if (fielBAL.GetExpirationDate(cerInfo, true) < DateTime.Now)
                throw new Exception("La Fiel ha vencido");
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("VerifyFIEL: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Runs the contacts, communications and notifications sites in that order through one
    /// base-type variable, and stops at the first site that leaves an error. VerifyFIEL reports
    /// through ErrorMessage without throwing, so the sites still run after a failed check. Unless a
    /// later site fails and overwrites it, the VerifyFIEL message stays in ErrorMessage and
    /// RunProcess reports it.
    /// </summary>
    public void SyncBuzonSAT()
    {
        try
        {
            VerifyFIEL();

            CLS_SatWebBase site = new CLS_SATContactos();
            site.Start();

            if (!String.IsNullOrWhiteSpace(site.ErrorMessage))
                throw new Exception(site.ErrorMessage);

            site = new CLS_SATComunicados();
            site.Start();

            if (!String.IsNullOrWhiteSpace(site.ErrorMessage))
                throw new Exception(site.ErrorMessage);

            site = new CLS_SATNotificaciones();
            site.Start();

            if (!String.IsNullOrWhiteSpace(site.ErrorMessage))
                throw new Exception(site.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncBuzonSAT: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Entry 0 is either "0" for historic mode or a year for Ejercicio, and entry 1 is the timeout.
    /// Both site classes run in the same process mode, one after the other. Their errors are
    /// checked only after both finish, so the second runs even when the first failed, and the
    /// first's error is the one reported. Example: ["0","60"] runs both in historic mode with
    /// timeout 60.
    /// </summary>
    public void SyncDeclarations(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            // The comparison is on the exact string. "00" is not treated as historic; it goes to
            // the else branch, where int.Parse reads it as Ejercicio 0.
            if (arguments[0] == "0")
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Declaraciones;
                d.IsHistoric = true;
                d.TimeOut = int.Parse(arguments[1]);
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Declaraciones;
                d2.IsHistoric = true;
                d2.TimeOut = int.Parse(arguments[1]);
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
            else
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Declaraciones;
                d.Ejercicio = int.Parse(arguments[0].Trim());
                d.TimeOut = int.Parse(arguments[1].Trim());
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Declaraciones;
                d2.Ejercicio = int.Parse(arguments[0].Trim());
                d2.TimeOut = int.Parse(arguments[1].Trim());
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncDeclarations: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Same two-class structure as SyncDeclarations but in Obligaciones mode. Its failure text also
    /// carries the "SyncDeclarations: " prefix.
    /// </summary>
    public void SyncMandatoryDeclarations(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            if (arguments[0] == "0")
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Obligaciones;
                d.IsHistoric = true;
                d.TimeOut = int.Parse(arguments[1]);
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Obligaciones;
                d2.IsHistoric = true;
                d2.TimeOut = int.Parse(arguments[1]);
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
            else
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Obligaciones;
                d.Ejercicio = int.Parse(arguments[0].Trim());
                d.TimeOut = int.Parse(arguments[1].Trim());
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Obligaciones;
                d2.Ejercicio = int.Parse(arguments[0].Trim());
                d2.TimeOut = int.Parse(arguments[1].Trim());
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncDeclarations: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Same two-class structure as SyncDeclarations, run in Acuses mode, with the same
    /// "SyncDeclarations: " prefix on failure.
    /// </summary>
    public void SyncAcuses(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            if (arguments[0] == "0")
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Acuses;
                d.IsHistoric = true;
                d.TimeOut = int.Parse(arguments[1]);
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Acuses;
                d2.IsHistoric = true;
                d2.TimeOut = int.Parse(arguments[1]);
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
            else
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Acuses;
                d.Ejercicio = int.Parse(arguments[0].Trim());
                d.TimeOut = int.Parse(arguments[1].Trim());
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Acuses;
                d2.Ejercicio = int.Parse(arguments[0].Trim());
                d2.TimeOut = int.Parse(arguments[1].Trim());
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncDeclarations: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Same two-class structure as SyncDeclarations, run in Pagadas mode, with entry 0 as "0" or a
    /// year and entry 1 as the timeout.
    /// </summary>
    public void SyncPayments(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            if (arguments[0] == "0")
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Pagadas;
                d.IsHistoric = true;
                d.TimeOut = int.Parse(arguments[1]);
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Pagadas;
                d2.IsHistoric = true;
                d2.TimeOut = int.Parse(arguments[1]);
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
            else
            {
                CLS_SATDeclaraciones d = new CLS_SATDeclaraciones();
                d.CurrentProcess = CLS_SATDeclaraciones.Process.Pagadas;
                d.Ejercicio = int.Parse(arguments[0].Trim());
                d.TimeOut = int.Parse(arguments[1].Trim());
                d.Start();

                CLS_SATDeclaracionesv9 d2 = new CLS_SATDeclaracionesv9();
                d2.CurrentProcess = CLS_SATDeclaracionesv9.Process.Pagadas;
                d2.Ejercicio = int.Parse(arguments[0].Trim());
                d2.TimeOut = int.Parse(arguments[1].Trim());
                d2.Start();

                if (!String.IsNullOrEmpty(d.ErrorMessage))
                    throw new Exception(d.ErrorMessage);
                if (!String.IsNullOrEmpty(d2.ErrorMessage))
                    throw new Exception(d2.ErrorMessage);
            }
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncPayments: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Sets only the timeout and starts the site. The site's ErrorMessage is not read here, so only
    /// exceptions thrown by Start reach ErrorMessage.
    /// </summary>
    public void SyncInfoFiscal(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATInformacionFiscal fiscal = new CLS_SATInformacionFiscal();
            fiscal.TimeOut = int.Parse(arguments[0]);
            fiscal.Start();
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncInfoFiscal: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Same shape as SyncInfoFiscal. Only an exception from the cast check, the timeout parse or
    /// Start is reported.
    /// </summary>
    public void RequestOpinion(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATOpinionCumplimiento o = new CLS_SATOpinionCumplimiento();
            o.TimeOut = int.Parse(arguments[0]);
            o.Start();
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("RequestOpinion: {0}", ex.Message);
        }
    }

    /// <summary>
    /// The annual workers share one site class, whose process mode selects what is synced. They
    /// take only a timeout from entry 0, with no year and no historic flag.
    /// </summary>
    public void SyncDeclarationAnual(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATDeclaracionAnual d = new CLS_SATDeclaracionAnual();
            d.TimeOut = Convert.ToInt32(arguments[0]);
            d.CurrentProcess = CLS_SATDeclaracionAnual.Process.Declaraciones;
            d.Start();

            if (!String.IsNullOrEmpty(d.ErrorMessage))
                throw new Exception(d.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncDeclarationAnual: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Annual worker in Acuses mode. A site error is rethrown and stored with the "SyncAcuseAnual:
    /// " prefix.
    /// </summary>
    public void SyncAcuseAnual(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATDeclaracionAnual d = new CLS_SATDeclaracionAnual();
            d.TimeOut = Convert.ToInt32(arguments[0]);
            d.CurrentProcess = CLS_SATDeclaracionAnual.Process.Acuses;
            d.Start();

            if (!String.IsNullOrEmpty(d.ErrorMessage))
                throw new Exception(d.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncAcuseAnual: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Annual worker in Pagadas mode, following the same pattern with a timeout from entry 0.
    /// </summary>
    public void SyncPaymentsAnual(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATDeclaracionAnual d = new CLS_SATDeclaracionAnual();
            d.TimeOut = Convert.ToInt32(arguments[0]);
            d.CurrentProcess = CLS_SATDeclaracionAnual.Process.Pagadas;
            d.Start();

            if (!String.IsNullOrEmpty(d.ErrorMessage))
                throw new Exception(d.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncPaymentsAnual: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Annual worker in Obligaciones mode. Its failure text carries the "SyncPaymentsAnual: "
    /// prefix.
    /// </summary>
    public void SyncObligatoriasAnual(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATDeclaracionAnual d = new CLS_SATDeclaracionAnual();
            d.TimeOut = Convert.ToInt32(arguments[0]);
            d.CurrentProcess = CLS_SATDeclaracionAnual.Process.Obligaciones;
            d.Start();

            if (!String.IsNullOrEmpty(d.ErrorMessage))
                throw new Exception(d.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncPaymentsAnual: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Sets WaitForFinish to true before Start; otherwise it follows the single-site pattern with a
    /// timeout from entry 0.
    /// </summary>
    public void SyncAcusesRecibo(Object args)
    {
        try
        {
            List<String> arguments = args as List<String>;
            if (arguments == null || arguments.Count == 0)
                throw new Exception("No se recuperaron los parámetros necesarios.");

            CLS_SATAcuseRecibo d = new CLS_SATAcuseRecibo();
            d.WaitForFinish = true;
            d.TimeOut = Convert.ToInt32(arguments[0]);
            d.Start();

            if (!String.IsNullOrEmpty(d.ErrorMessage))
                throw new Exception(d.ErrorMessage);
        }
        catch (Exception ex)
        {
            ErrorMessage = String.Format("SyncPaymentsAnual: {0}", ex.Message);
        }
    }

    /// <summary>
    /// Opens the FEATURE_BROWSER_EMULATION key under the current user for writing, creating it when
    /// missing. It then writes the value 11001 as a DWORD under a name taken from the running
    /// executable, so the setting affects only that process name. It always returns true, and any
    /// registry error surfaces as an exception in ExecuteOption.
    /// </summary>
    private Boolean ConfigureIEBrowserEmulator()
    {
        RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true);

        if (rk == null)
            rk = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION");

        // The value name is ProcessName plus ".exe", so a process named "Host" writes "Host.exe".
        // Each call overwrites the existing value.
        rk.SetValue(System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe", "11001", RegistryValueKind.DWord);

        rk.Close();

        return true;
    }
}
