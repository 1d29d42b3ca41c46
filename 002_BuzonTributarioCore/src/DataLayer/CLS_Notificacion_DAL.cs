/*
 * Reads and writes notification records kept in the header table of the book named
 * BTNotificaciones. The real table names are looked up through CLS_MAESTRA when an instance is
 * built. The read methods build SQL text against that header table and pass each returned row
 * through GetEntityObject(DataRow), so all of them map columns to CLS_Notificacion_Info the same
 * way. Inserts and updates instead hand lists of field values to Functions.InsertinBook and
 * Functions.UpdateinBook. A row whose NUM_DOC is not positive is logically deleted: DeleteLogic
 * negates the key, and the list, folio, existence and count queries filter on NUM_DOC > 0.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using static BuzonTributarioCore.EntityObjects.CLS_Notificacion_Info;
using BuzonTributarioCore.EntityObjects;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// An instance only gets table names when it is given a non-empty connection string. Otherwise
    /// ConnectionString, maestraDal and both table names stay null, and every method that checks
    /// headerTableName throws its book-not-found message. Each method except the constructors
    /// catches any exception and throws a new Exception whose message is a method label plus the
    /// inner message, so the original exception type and stack are not carried along.
    /// </summary>
    public class CLS_Notificacion_DAL
    {
        /// <summary>
        /// Resolves BookName to physical table names; it is assigned only in the constructors.
        /// </summary>
        CLS_MAESTRA maestraDal;

        /// <summary>
        /// The same key is used for the table-name lookup, for Functions.InsertinBook/UpdateinBook
        /// and in error messages, so all three must refer to the same book.
        /// </summary>
        public const string BookName = "BTNotificaciones";
        /// <summary>
        /// Setting this after construction does not look up the table names again; they stay as
        /// resolved by the constructor.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Readonly, so it is fixed at construction; every SQL statement in this class targets this
        /// table.
        /// </summary>
        private readonly string headerTableName;
        private readonly string detailTableName;

        /// <summary>
        /// Takes the connection string from the global configuration; if that is empty the instance
        /// is left without table names.
        /// </summary>
        public CLS_Notificacion_DAL()
        {
            if (!string.IsNullOrEmpty(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Same setup as the parameterless constructor but with an explicit connection string; a
        /// null or empty value leaves the table names unresolved.
        /// </summary>
        public CLS_Notificacion_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA() { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Obtiene la información de la notificación contenida en la tabla. 
        /// </summary>
        /// <param name="Id">Id de la notificación</param>
        /// <returns></returns>
        public CLS_Notificacion_Info GetEntityObject(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Id is an int, so its text is only digits. There is no NUM_DOC > 0 filter,
                    // but a deleted row has a negated key: after DeleteLogic(7) the row holds -7,
                    // so GetEntityObject(7) returns null.
                    string queryString = $"Select * FROM {headerTableName} WHERE NUM_DOC = {Id};";
                    DataTable dt = SqlHelper.ExecuteDatatable(queryString, this.ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Exceptions from the DataRow overload are wrapped again here, giving
                        // messages such as "GetEntityObject: GetEntityObject: ...".
                        return this.GetEntityObject(dt.Rows[0]);
                    }
                    return null;
                }
                throw new Exception($"No se encontró el book [{BookName}]");
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene la informacion de una notificacion por medio de su folio administrativo
        /// </summary>
        /// <param name="folio"></param>
        /// <returns></returns>
        public CLS_Notificacion_Info GetEntityObjectByFolioAdministrativo(string folio)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Single quotes are doubled so the folio stays one SQL literal, e.g. O'Neil
                    // becomes 'O''Neil'. A null folio concatenates as an empty literal. With TOP 1
                    // and no ORDER BY, when several rows share a folio, which one is returned is
                    // up to the database.
                    string queryString = "Select top 1 * FROM " + headerTableName + " WHERE NUM_DOC>0 AND FolioAdministrativo = '" + folio?.Replace("'", "''") + "';";
                    DataTable dt = SqlHelper.ExecuteDatatable(queryString, this.ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return this.GetEntityObject(dt.Rows[0]);
                    }
                    return null;
                }
                throw new Exception($"No se encontró el book [{BookName}]");
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjectByFolioAdministrativo: " + ex.Message);
            }
        }

        /// <summary>
        /// Regresa la notificación contenida en el registro
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public CLS_Notificacion_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    CLS_Notificacion_Info notificacionInfo = new CLS_Notificacion_Info();
                    // Each column is indexed by name, so the row must contain all thirteen columns
                    // (the callers use SELECT *). DBNull values are skipped and leave the property
                    // at its default.
                    if (row["NUM_DOC"] != DBNull.Value)
                    {
                        notificacionInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                    }
                    if (row["FechaRecuperacion"] != DBNull.Value)
                    {
                        notificacionInfo.FechaRecuperacion = Convert.ToDateTime(row["FechaRecuperacion"]);
                    }
                    if (row["FolioAdministrativo"] != DBNull.Value)
                    {
                        notificacionInfo.FolioAdministrativo = row["FolioAdministrativo"].ToString();
                    }
                    if (row["AutoridadEmisora"] != DBNull.Value)
                    {
                        notificacionInfo.AutoridadEmisora = row["AutoridadEmisora"].ToString();
                    }
                    if (row["ActoAdministrativo"] != DBNull.Value)
                    {
                        notificacionInfo.ActoAdministrativo = row["ActoAdministrativo"].ToString();
                    }
                    if (row["FechaNotificacion"] != DBNull.Value)
                    {
                        notificacionInfo.FechaNotificacion = Convert.ToDateTime(row["FechaNotificacion"]);
                    }
                    if (row["Prioridad"] != DBNull.Value)
                    {
                        // The stored integer text is parsed by Enum.Parse, so "2" becomes the
                        // Priority member whose value is 2. Text that is neither a member name nor
                        // a number throws and is wrapped below.
                        notificacionInfo.Prioridad = (Priority)Enum.Parse(typeof(Priority), row["Prioridad"].ToString());
                    }
                    if (row["RFCEmpresa"] != DBNull.Value)
                    {
                        notificacionInfo.RFCEmpresa = row["RFCEmpresa"].ToString();
                    }
                    if (row["Leido"] != DBNull.Value)
                    {
                        // The text must be an integer such as "0" or "1". It becomes an int first
                        // and then a bool, so any non-zero value reads as true.
                        notificacionInfo.Leido = Convert.ToBoolean(Convert.ToInt32(row["Leido"].ToString()));
                    }
                    if (row["FechaDeteccionLectura"] != DBNull.Value)
                    {
                        notificacionInfo.FechaDeteccionLectura = Convert.ToDateTime(row["FechaDeteccionLectura"]);
                    }
                    if (row["AvisoNotificacionFile"] != DBNull.Value)
                    {
                        notificacionInfo.AvisoNotificacionFile = row["AvisoNotificacionFile"].ToString();
                    }
                    if (row["ActoAdministrativoFile"] != DBNull.Value)
                    {
                        notificacionInfo.ActoAdministrativoFile = row["ActoAdministrativoFile"].ToString();
                    }
                    if (row["AcuseNotificacionFile"] != DBNull.Value)
                    {
                        notificacionInfo.AcuseNotificacionFile = row["AcuseNotificacionFile"].ToString();
                    }
                    return notificacionInfo;
                }
                // A null row ends here; the catch below turns it into a plain Exception prefixed
                // with "GetEntityObject: ".
                throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Regresa todas las notificaciones contenidas en la tabla
        /// </summary>
        /// <returns></returns>
        public List<CLS_Notificacion_Info> GetEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // The interpolated string is only the column name. Rows are ordered by
                // FechaRecuperacion converted with SQL Server style 103 (day/month/year).
                string queryString = $"Select * FROM {headerTableName} WHERE NUM_DOC > 0 order by convert(datetime, {"FechaRecuperacion"}, 103) ASC;";
                DataTable dt = SqlHelper.ExecuteDatatable(queryString, this.ConnectionString);
                // Stays null when no rows match, so callers get null rather than an empty list and
                // must check for it.
                List<CLS_Notificacion_Info> notificacionInfos = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    notificacionInfos = new List<CLS_Notificacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        notificacionInfos.Add(this.GetEntityObject(row));
                    }
                }
                return notificacionInfos;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Regresa todas las notificaciones contenidas en la tabla en un rango de fechas
        /// </summary>
        /// <param name="StartDate">Fecha inicial</param>
        /// <param name="EndDate">Fecha final</param>
        /// <returns></returns>
        public List<CLS_Notificacion_Info> GetEntityObjectsByDateRange(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // Both bounds are written as yyyy-MM-dd HH:mm:ss text, and BETWEEN includes both
                // ends. An EndDate at midnight therefore leaves out later times on that day. Here
                // rows are ordered by the raw column, without the style-103 conversion that
                // GetEntityObjects uses.
                string queryString = $"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND {"FechaRecuperacion"} BETWEEN '{StartDate.ToString("yyyy-MM-dd HH:mm:ss")}' AND '{EndDate.ToString("yyyy-MM-dd HH:mm:ss")}' ORDER BY {"FechaRecuperacion"} ASC;";
                DataTable dt = SqlHelper.ExecuteDatatable(queryString, this.ConnectionString);
                List<CLS_Notificacion_Info> notificacionInfos = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    notificacionInfos = new List<CLS_Notificacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        notificacionInfos.Add(this.GetEntityObject(row));
                    }
                }
                return notificacionInfos;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Regresa las notificaciones no leídas contenidas en la tabla
        /// </summary>
        /// <returns></returns>
        public List<CLS_Notificacion_Info> GetPriorityEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // Only Leido = 0 selects rows; Prioridad neither filters nor orders the result,
                // which comes back oldest recovery first.
                string queryString = "SELECT *  FROM " + headerTableName + " WHERE NUM_DOC > 0 AND Leido = 0 ORDER BY FechaRecuperacion ASC;";
                DataTable dt = SqlHelper.ExecuteDatatable(queryString, this.ConnectionString);
                List<CLS_Notificacion_Info> notificacionInfos = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    notificacionInfos = new List<CLS_Notificacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        notificacionInfos.Add(this.GetEntityObject(row));
                    }
                }
                return notificacionInfos;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Agrega un nuevo registro a la tabla.
        /// </summary>
        /// <param name="notificacionInfo">Parámetro de la notificación a agregar.</param>
        /// <returns></returns>
        public int Insert(CLS_Notificacion_Info notificacionInfo)
        {
            try
            {
                if (notificacionInfo != null)
                {
                    // Prioridad is stored as the enum's integer and Leido as 1 or 0, the forms
                    // GetEntityObject parses back. FechaRecuperacion uses DateTime.ToString(), the
                    // current culture's format. The three attachment file columns are not written
                    // here; FixAttachments or Update fills them. Valido is written on insert only.
                    List<CLS_FieldValues> hFields = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("FechaRecuperacion",  notificacionInfo.FechaRecuperacion.ToString(), ModEnums.FieldType.DATETIME),
                        new CLS_FieldValues("FolioAdministrativo", notificacionInfo.FolioAdministrativo, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("AutoridadEmisora", notificacionInfo.AutoridadEmisora, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("ActoAdministrativo",  notificacionInfo.ActoAdministrativo, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("Prioridad", ((int)notificacionInfo.Prioridad).ToString(), ModEnums.FieldType.NUMERIC),
                        new CLS_FieldValues("RFCEmpresa", notificacionInfo.RFCEmpresa, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("Leido", (notificacionInfo.Leido ? 1 : 0).ToString(), ModEnums.FieldType.NUMERIC),
                        new CLS_FieldValues("Valido", ((int)notificacionInfo.Valido).ToString(), ModEnums.FieldType.NUMERIC)
                    };

                    // default(DateTime) equals DateTime.MinValue, so an unset date is left out of
                    // the field list rather than sent as the minimum date.
                    if (notificacionInfo.FechaNotificacion != default(System.DateTime))
                        hFields.Add(new CLS_FieldValues("FechaNotificacion", notificacionInfo.FechaNotificacion.ToString(), ModEnums.FieldType.DATETIME));
                    if (notificacionInfo.FechaDeteccionLectura != default(System.DateTime))
                        hFields.Add(new CLS_FieldValues("FechaDeteccionLectura", notificacionInfo.FechaDeteccionLectura.ToString(), ModEnums.FieldType.DATETIME));

                    // No detail field list is passed, so only the header fields above are sent.
                    // The int result is returned as InsertinBook gives it.
                    return Functions.InsertinBook(BookName, hFields, null, this.ConnectionString);
                }
                else
                {
                    throw new Exception("No se recibió parámetro para agregar.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Insert:{ex.Message}");
            }
        }

        /// <summary>
        /// Valida si existe una notificación con el folio administrativo
        /// </summary>
        /// <param name="FolioAdministrativo"></param>
        /// <returns></returns>
        public bool Exists(string FolioAdministrativo)
        {
            try
            {
                // Unlike the read methods, this does not check headerTableName first. Quotes in
                // the folio are doubled as in GetEntityObjectByFolioAdministrativo.
                object nExists = SqlHelper.ExecuteScalar("SELECT TOP 1 1 FROM " + headerTableName +
                    " WHERE NUM_DOC>0 AND FolioAdministrativo = '" + FolioAdministrativo?.Replace("'", "''") + "'", ConnectionString);
                // A match yields 1, giving true. A null result is replaced by "0", so
                // Convert.ToInt32 gives 0 and the method returns false.
                return Convert.ToInt32(nExists ?? "0") > 0;
            }
            catch (Exception ex)
            {
                throw new Exception("CheckForExistingNotification: " + ex.Message);
            }
        }

        /// <summary>
        /// Actualiza los datos de la notificacion contenida en la tabla.
        /// </summary>
        /// <param name="notificacionInfo">Parámetros de la notificación.</param>
        /// <returns></returns>
        public int Update(CLS_Notificacion_Info notificacionInfo)
        {
            try
            {
                //Actualiza encabezado, el sistema se encarga de armar la instruccion UPDATE.
                if (notificacionInfo != null)
                {
                    // All three attachment file columns are written from the object's values. An
                    // object read through GetEntityObject carries the stored names; a newly built
                    // object carries whatever it was given. Valido is not included.
                    List<CLS_FieldValues> hFields = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("FechaRecuperacion",  notificacionInfo.FechaRecuperacion.ToString(), ModEnums.FieldType.DATETIME),
                        new CLS_FieldValues("FolioAdministrativo", notificacionInfo.FolioAdministrativo, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("AutoridadEmisora", notificacionInfo.AutoridadEmisora, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("ActoAdministrativo",  notificacionInfo.ActoAdministrativo, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("Prioridad", ((int)notificacionInfo.Prioridad).ToString(), ModEnums.FieldType.NUMERIC),
                        new CLS_FieldValues("RFCEmpresa", notificacionInfo.RFCEmpresa, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("Leido", (notificacionInfo.Leido ? 1 : 0).ToString(), ModEnums.FieldType.NUMERIC),
                        new CLS_FieldValues("AvisoNotificacionFile", notificacionInfo.AvisoNotificacionFile, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("ActoAdministrativoFile", notificacionInfo.ActoAdministrativoFile, ModEnums.FieldType.TEXT),
                        new CLS_FieldValues("AcuseNotificacionFile", notificacionInfo.AcuseNotificacionFile, ModEnums.FieldType.TEXT)
                    };
                    // FechaNotificacion and FechaDeteccionLectura are written only once they are set.
                    if (notificacionInfo.FechaNotificacion != DateTime.MinValue)
                    {
                        hFields.Add(new CLS_FieldValues("FechaNotificacion", notificacionInfo.FechaNotificacion.ToString(), ModEnums.FieldType.DATETIME));
                    }
                    if (notificacionInfo.FechaDeteccionLectura != DateTime.MinValue)
                    {
                        hFields.Add(new CLS_FieldValues("FechaDeteccionLectura", notificacionInfo.FechaDeteccionLectura.ToString(), ModEnums.FieldType.DATETIME));
                    }
                    // The row is chosen by notificacionInfo.Id, which GetEntityObject fills from
                    // NUM_DOC.
                    return Functions.UpdateinBook(CLS_Notificacion_DAL.BookName, hFields, null, notificacionInfo.Id, ConnectionString);
                }
                else
                {
                    throw new Exception("No se recibió parámetro para agregar.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Update: {ex.Message}");
            }
        }

        /// <summary>
        /// Deshabilita el registro.
        /// </summary>
        /// <param name="Id">Id de la notificacion a deshabilitar.</param>
        /// <returns></returns>
        public int DeleteLogic(int Id)
        {
            try
            {
                // Negating the key, e.g. 15 to -15, hides the row from every query that filters
                // NUM_DOC > 0. @@RowCount returns 1 when the id was found and 0 otherwise, so
                // calling again with 15 returns 0.
                string sqlString = $"UPDATE {this.headerTableName} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {Id}; SELECT @@RowCount ";
                return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlString, this.ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }

        /// <summary>
        /// Cambia la prioridad de la notificación.
        /// </summary>
        /// <param name="Id">Id de la notificación.</param>
        /// <param name="Priority">Prioridad de la notificación.</param>
        /// <returns></returns>
        public int SetNotificationPriority(int Id, Priority Priority)
        {
            try
            {
                // The enum is written as its integer. The returned value is the number of rows
                // updated, 0 when no row has that NUM_DOC.
                string sqlString = $"UPDATE {this.headerTableName} " +
                                   $"SET {"Prioridad"} = {(int)Priority} " +
                                   $"WHERE NUM_DOC = {Id}; " +
                                   $"SELECT @@RowCount";
                return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlString, this.ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception("SetNotificationPriority: " + ex.Message);
            }
        }

        /// <summary>
        /// Regresa el Id de la última notificación guardada
        /// </summary>
        /// <returns></returns>
        public int GetLastId()
        {
            try
            {
                // Deleted rows are not excluded: with keys 3 and -5 the result is 3, and with only
                // -5 it is -5. An empty table makes the subquery NULL and the result null, which
                // becomes "0" and returns 0.
                string sqlString = "SELECT NUM_DOC FROM " + headerTableName + " WHERE NUM_DOC=(SELECT MAX(NUM_DOC) FROM " + headerTableName + ");";
                return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlString, this.ConnectionString) ?? "0");
            }
            catch (Exception ex)
            {
                throw new Exception("GetLastId: " + ex.Message);
            }
        }

        /// <summary>
        /// Actualiza en la tabla los nombres de los archivos adjuntos cargados
        /// </summary>
        public void FixAttachments()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
                // The first run of digits in the header table name becomes the Cve_Bloq used to
                // find uploaded files: a name containing 123 gives 123. A name without digits
                // makes the conversion fail, and the error is wrapped below.
                int cveBloq = Convert.ToInt32(Regex.Match(headerTableName, @"\d+").Value);

                //Avisos de notificación
                string sqlString = $"update {headerTableName} set {"AvisoNotificacionFile"}=f.[FileName]\r\n                                from {headerTableName} n\r\n                                inner\r\n                                join dbFilesUploaded f\r\n                                on n.NUM_DOC = f.Enc_Det and f.Cve_Bloq = {cveBloq} and Campo = '{"AvisoNotificacionFile"}'";
                // Copies FileName from dbFilesUploaded into the column for each header row whose
                // NUM_DOC equals Enc_Det, where Cve_Bloq matches and Campo names that column. Rows
                // with no matching upload keep their current value.
                SqlHelper.ExecuteNonQuery(sqlString, this.ConnectionString);

                //Actos Administrativos
                sqlString = $"update {headerTableName} set {"ActoAdministrativoFile"}=f.[FileName]\r\n                                from {headerTableName} n\r\n                                inner\r\n                                join dbFilesUploaded f\r\n                                on n.NUM_DOC = f.Enc_Det and f.Cve_Bloq = {cveBloq} and Campo = '{"ActoAdministrativoFile"}'";
                // Each statement runs on its own with no transaction here. If this one fails, the
                // notice file names written just before stay in place.
                SqlHelper.ExecuteNonQuery(sqlString, this.ConnectionString);

                //Acuses de recibo
                sqlString = $"update {headerTableName} set {"AcuseNotificacionFile"}=f.[FileName]\r\n                                from {headerTableName} n\r\n                                inner\r\n                                join dbFilesUploaded f\r\n                                on n.NUM_DOC = f.Enc_Det and f.Cve_Bloq = {cveBloq} and Campo = '{"AcuseNotificacionFile"}'";
                // Same join as the two statements above, for the acknowledgement file column; the
                // three statements do not depend on each other's order.
                SqlHelper.ExecuteNonQuery(sqlString, this.ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("FixAttachments: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts notifications that are unread and not deleted, grouped by Prioridad: 0 is counted
        /// as Low, 1 as Medium and 2 as High. Any other value is not counted. The tuple is ordered
        /// High, Medium, Low, the reverse of the SQL column order. For example, unread rows with
        /// priorities 2, 2 and 0 return (2, 0, 1).
        /// </summary>
        public (int High, int Medium, int Low) GetCountNotifications()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                string sqlString = "select " +
                                        "SUM(iif(Prioridad=0,1,0)) as Baja," +
                                        "SUM(iif(Prioridad=1,1,0)) as Media," +
                                        "SUM(iif(Prioridad=2,1,0)) as Alta " +
                                    "from " + headerTableName +
                                    " where NUM_DOC>0 and Leido=0 ";
                DataTable dt = SqlHelper.ExecuteDatatable(sqlString, this.ConnectionString);
                // An aggregate without GROUP BY still returns one row. This guard covers a null
                // table or no rows from SqlHelper.
                if (dt == null || dt.Rows.Count == 0) return (0, 0, 0);
                var row = dt.Rows[0];
                int Low = 0, Medium = 0, High = 0;
                // SUM over zero matching rows yields NULL, so each DBNull check turns an empty
                // table into a count of 0.
                if (row["Baja"] != DBNull.Value)
                {
                    Low = Convert.ToInt32(row["Baja"]);
                }
                if (row["Media"] != DBNull.Value)
                {
                    Medium = Convert.ToInt32(row["Media"]);
                }
                if (row["Alta"] != DBNull.Value)
                {
                    High = Convert.ToInt32(row["Alta"]);
                }
                return (High, Medium, Low);
            }
            catch (Exception ex)
            {
                throw new Exception("GetCountNotifications: " + ex.Message);
            }
        }
    }
}
