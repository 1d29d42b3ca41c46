/*
 * Reads and writes communique records kept in the "BTComunicados" book, whose header table name is
 * looked up once through CLS_MAESTRA when the object is built. Read methods build SQL text against
 * that header table and turn each returned DataRow into a CLS_Comunicado_Info through
 * GetEntityObject(DataRow), while Insert and Update pass field lists to the book helper Functions
 * instead of writing SQL. Rows are never physically removed: DeleteLogic negates NUM_DOC, and most
 * read queries keep only NUM_DOC > 0. The priority and date-range lists join each communique to a
 * master CFDI table chosen at run time, which adds Total and CanceladoSAT. Every public method
 * rethrows failures as a new Exception whose message is prefixed with a method name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer.ModEnums;
using FieldValues = LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer.CLS_FieldValues;

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Capa de acceso a datos del objeto comunicado
    /// </summary>
    public class CLS_Comunicado_DAL
    {
        /// <summary>
        /// Table names are resolved from this value only in the constructors, so assigning a
        /// different connection string afterwards does not change which tables later queries
        /// target.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Book key used both to look up the header table name and as the target book for Insert
        /// and Update.
        /// </summary>
        public const string BookName = "BTComunicados";

        /// <summary>
        /// Stays null when the constructor receives an empty connection string, so
        /// GetAuditaNetMaestraTable and GetGuardataMaestraTable then fail with a wrapped
        /// null-reference error.
        /// </summary>
        private readonly CLS_MAESTRA maestraDal;

        /// <summary>
        /// Null when construction had no connection string; most query methods test it first and
        /// throw the "book not found" error instead of running SQL.
        /// </summary>
        private readonly string headerTableName;
        private readonly string detailTableName;

        public CLS_Comunicado_DAL()
        {
            // With an empty global connection string, all fields keep their defaults and the
            // instance can only raise errors on use.
            if (!string.IsNullOrEmpty(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but with a caller-supplied connection
        /// string instead of the global configuration.
        /// </summary>
        public CLS_Comunicado_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Nos trae un comunicado por el ID interno
        /// </summary>
        public CLS_Comunicado_Info GetEntityObject(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Unlike the FolioSAT overload, this query has no NUM_DOC > 0 filter, so
                    // passing a negated id such as -57 returns the row that DeleteLogic hid.
                    string sqlCmd = string.Format("Select * FROM {0} WHERE NUM_DOC = {1};", headerTableName, Id);
                    DataTable dt = SqlHelper.ExecuteDatatable(sqlCmd, ConnectionString);
                    // Only the first row is mapped; no match gives null rather than an exception.
                    return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
                }
                throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
            }
            catch (Exception e) { throw new Exception($"GetEntityObject: {e.Message}"); }
        }

        /// <summary>
        /// Nos trae un comunicado por el folio sat
        /// </summary>
        public CLS_Comunicado_Info GetEntityObject(string FolioSAT)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // The column name comes from nameof, so it must match the property name
                    // exactly; doubling single quotes keeps a folio like O'X inside the SQL
                    // literal.
                    string sqlCmd = string.Format("Select * FROM {0} WHERE NUM_DOC > 0 AND {1}='{2}';", headerTableName, nameof(CLS_Comunicado_Info.FolioSAT), FolioSAT?.Replace("'", "''"));
                    DataTable dt = SqlHelper.ExecuteDatatable(sqlCmd, ConnectionString);
                    return dt != null && dt.Rows.Count > 0 ? GetEntityObject(dt.Rows[0]) : null;
                }
                throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
            }
            catch (Exception e) { throw new Exception($"GetEntityObject: {e.Message}"); }
        }

        /// <summary>
        /// Nos devuelve el objeto desde un datarow
        /// </summary>
        public CLS_Comunicado_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row == null) throw new ArgumentNullException("El Valor del registro especificado está vació.");
                CLS_Comunicado_Info comunicadoInfo = new CLS_Comunicado_Info();
                // Each column is copied only when it is not DBNull, so NULL columns leave the
                // entity's default values in place.
                if (row["NUM_DOC"] != DBNull.Value) comunicadoInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                if (row["FechaRecuperacion"] != DBNull.Value) comunicadoInfo.FechaRecuperacion = DateTime.Parse(row["FechaRecuperacion"].ToString());
                if (row["FolioSAT"] != DBNull.Value) comunicadoInfo.FolioSAT = row["FolioSAT"].ToString();
                if (row["Encabezado"] != DBNull.Value) comunicadoInfo.Encabezado = row["Encabezado"].ToString();
                if (row["Contenido"] != DBNull.Value) comunicadoInfo.Contenido = row["Contenido"].ToString();
                if (row["ContenidoHtml"] != DBNull.Value) comunicadoInfo.ContenidoHtml = row["ContenidoHtml"].ToString();
                // Enum.Parse accepts either a member name or its numeric text, so a stored "2"
                // maps to the member whose value is 2.
                if (row["Prioridad"] != DBNull.Value) comunicadoInfo.Prioridad = (CLS_Comunicado_Info.Priority)Enum.Parse(typeof(CLS_Comunicado_Info.Priority), row["Prioridad"].ToString());
                // The stored value must read as integer text; "1" becomes 1 and then true, "0"
                // becomes false, while text such as "True" throws a FormatException here.
                if (row["Leido"] != DBNull.Value) comunicadoInfo.Leido = Convert.ToBoolean(Convert.ToInt32(row["Leido"].ToString()));
                if (row["RFCEmpresa"] != DBNull.Value) comunicadoInfo.RFCEmpresa = row["RFCEmpresa"].ToString();
                if (row["FechaDeteccionLectura"] != DBNull.Value) comunicadoInfo.FechaDeteccionLectura = DateTime.Parse(row["FechaDeteccionLectura"].ToString());
                if (row["UUIDAsociado"] != DBNull.Value) comunicadoInfo.UUIDAsociado = row["UUIDAsociado"].ToString();
                if (row["Acuse"] != DBNull.Value) comunicadoInfo.Acuse = row["Acuse"].ToString();
                // Total and CanceladoSAT exist only in rows from GetCommuniquesAndCfdiScript
                // queries; a plain SELECT * from the header table lacks them, hence the column
                // checks.
                if (row.Table.Columns.Contains("Total") && row["Total"] != DBNull.Value) comunicadoInfo.Total = Convert.ToDouble(row["Total"]);
                if (row.Table.Columns.Contains("CanceladoSAT") && row["CanceladoSAT"] != DBNull.Value) comunicadoInfo.CanceladoSAT = row["CanceladoSAT"].ToString();
                return comunicadoInfo;
            }
            catch (Exception e) { throw new Exception($"GetEntityObject: {e.Message}"); }
        }

        /// <summary>
        /// Nos trae todos los comunicados en un listado
        /// </summary>
        public List<CLS_Comunicado_Info> GetEntityObjects()
        {
            try
            {
                List<CLS_Comunicado_Info> comunicados = new List<CLS_Comunicado_Info>();
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // FechaRecuperacion is converted with SQL Server style 103 (dd/mm/yyyy), so
                    // rows are ordered by real date instead of text order.
                    string sqlCmd = string.Format("Select * FROM {0} WHERE NUM_DOC > 0 order by convert(datetime, {1}, 103) ASC;", headerTableName, nameof(CLS_Comunicado_Info.FechaRecuperacion));
                    DataTable dt = SqlHelper.ExecuteDatatable(sqlCmd, ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                            comunicados.Add(GetEntityObject(row));
                    }
                    // Returns an empty list when nothing matches, unlike the date-range and
                    // priority methods, which return null.
                    return comunicados;
                }
                throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
            }
            catch (Exception e) { throw new Exception($"GetEntityObjects: {e.Message}"); }
        }

        /// <summary>
        /// Regresa lista de comunicados dentro de un rango
        /// </summary>
        public List<CLS_Comunicado_Info> GetEntityObjectsByDateRange(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                // Stays null when no rows match, so callers must check for null rather than for an
                // empty list.
                List<CLS_Comunicado_Info> comunicados = null;
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    string sqlCmd = GetCommuniquesAndCfdiScript();
                    // Both bounds are written as invariant yyyy-MM-dd HH:mm:ss text and parsed
                    // with style 120, while the stored date is parsed with style 103; BETWEEN
                    // includes both ends, so a row stamped exactly at EndDate is returned.
                    sqlCmd += $"WHERE T1.NUM_DOC > 0 AND convert(datetime, T1.{nameof(CLS_Comunicado_Info.FechaRecuperacion)}, 103) BETWEEN convert(datetime, '{StartDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}', 120) AND convert(datetime, '{EndDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}', 120) ";
                    // Prioridad sorts ascending, and by the mapping in GetCountCommuniques 0 is
                    // Baja, so low-priority rows come first; within a priority, larger CFDI totals
                    // come first.
                    sqlCmd += "ORDER BY Prioridad, Total DESC";
                    DataTable dt = SqlHelper.ExecuteDatatable(sqlCmd, ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        comunicados = new List<CLS_Comunicado_Info>();
                        foreach (DataRow row in dt.Rows)
                            comunicados.Add(GetEntityObject(row));
                    }
                    return comunicados;
                }
                throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
            }
            catch (Exception e) { throw new Exception($"GetEntityObjects: {e.Message}"); }
        }

        /// <summary>
        /// Returns unread, not logically deleted communiques joined to their CFDI data, or null
        /// when there are none.
        /// </summary>
        public List<CLS_Comunicado_Info> GetPriorityEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                string sqlText = GetCommuniquesAndCfdiScript();
                // The script ends with a space after its FROM or JOIN clause, so the WHERE clause
                // can be appended directly.
                sqlText += $"WHERE T1.NUM_DOC > 0 AND T1.LEIDO = 0 ";
                sqlText += "ORDER BY Prioridad, Total DESC";
                DataTable dataTable = SqlHelper.ExecuteDatatable(sqlText, ConnectionString);
                List<CLS_Comunicado_Info> comunicadosList = null;

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    comunicadosList = new List<CLS_Comunicado_Info>();

                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        comunicadosList.Add(GetEntityObject(dataRow));
                    }
                }

                return comunicadosList;
            }
            catch (Exception e)
            {
                throw new Exception($"GetEntityObjects: {e.Message}");
            }
        }

        /// <summary>
        ///  Nos inserta un registro de comunicado
        /// </summary>
        public int Insert(CLS_Comunicado_Info comunicadoInfo)
        {
            try
            {
                if (comunicadoInfo != null)
                {
                    // Dates and numbers are passed as text tagged with a FieldType;
                    // FechaRecuperacion uses DateTime.ToString() with the current culture's
                    // format.
                    List<FieldValues> fieldValues = new List<FieldValues>
                    {
                        new FieldValues(nameof(CLS_Comunicado_Info.FolioSAT), comunicadoInfo.FolioSAT, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Encabezado), comunicadoInfo.Encabezado, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Contenido), comunicadoInfo.Contenido, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.ContenidoHtml), comunicadoInfo.ContenidoHtml, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Prioridad), ((int)comunicadoInfo.Prioridad).ToString(), FieldType.Integer),
                        new FieldValues(nameof(CLS_Comunicado_Info.Leido), (comunicadoInfo.Leido ? 1 : 0).ToString(), FieldType.Integer),
                        new FieldValues(nameof(CLS_Comunicado_Info.RFCEmpresa), comunicadoInfo.RFCEmpresa, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.UUIDAsociado), comunicadoInfo.UUIDAsociado, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Acuse), comunicadoInfo.Acuse, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.FechaRecuperacion), comunicadoInfo.FechaRecuperacion.ToString(), FieldType.DateTime)
                    };

                    // FechaDeteccionLectura is written only for communiques already marked as
                    // read.
                    if (comunicadoInfo.Leido)
                        fieldValues.Add(new FieldValues(nameof(CLS_Comunicado_Info.FechaDeteccionLectura), comunicadoInfo.FechaDeteccionLectura.ToString(), FieldType.DateTime));

                    // The returned int comes straight from Functions.InsertinBook.
                    return Functions.InsertinBook(BookName, fieldValues, null, ConnectionString);
                }
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception e) { throw new Exception($"Insert:{e.Message}"); }
        }

        /// <summary>
        /// Nos actualiza un registro de un comunicado
        /// </summary>
        public int Update(CLS_Comunicado_Info comunicadoInfo)
        {
            try
            {
                if (comunicadoInfo != null)
                {
                    List<FieldValues> fieldValues = new List<FieldValues>
                    {
                        new FieldValues(nameof(CLS_Comunicado_Info.FolioSAT), comunicadoInfo.FolioSAT, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Encabezado), comunicadoInfo.Encabezado, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Contenido), comunicadoInfo.Contenido, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.ContenidoHtml), comunicadoInfo.ContenidoHtml, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Prioridad), ((int)comunicadoInfo.Prioridad).ToString(), FieldType.Integer),
                        new FieldValues(nameof(CLS_Comunicado_Info.Leido), (comunicadoInfo.Leido ? 1 : 0).ToString(), FieldType.Integer),
                        new FieldValues(nameof(CLS_Comunicado_Info.RFCEmpresa), comunicadoInfo.RFCEmpresa, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.UUIDAsociado), comunicadoInfo.UUIDAsociado, FieldType.String),
                        new FieldValues(nameof(CLS_Comunicado_Info.Acuse), comunicadoInfo.Acuse, FieldType.String),
                    };

                    // Dates left at default(DateTime) are not added to the field list, so an
                    // entity loaded without those dates does not send them to UpdateinBook.
                    if (comunicadoInfo.FechaRecuperacion != default(DateTime))
                        fieldValues.Add(new FieldValues(nameof(CLS_Comunicado_Info.FechaRecuperacion), comunicadoInfo.FechaRecuperacion.ToString(), FieldType.DateTime));

                    if (comunicadoInfo.FechaDeteccionLectura != default(DateTime))
                        fieldValues.Add(new FieldValues(nameof(CLS_Comunicado_Info.FechaDeteccionLectura), comunicadoInfo.FechaDeteccionLectura.ToString(), FieldType.DateTime));

                    // The row is located by comunicadoInfo.Id, which GetEntityObject fills from
                    // NUM_DOC.
                    return Functions.UpdateinBook(BookName, fieldValues, null, comunicadoInfo.Id, ConnectionString);
                }
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception e) { throw new Exception($"Update: {e.Message}"); }
        }

        /// <summary>
        /// Nos elimina un comunicado
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Negating the key turns NUM_DOC 57 into -57, which the NUM_DOC > 0 filters
                    // then exclude; SELECT @@RowCount returns 1 when the row existed and 0
                    // otherwise.
                    string sqlCmd = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount ", headerTableName, Id);
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCmd, ConnectionString));
                }
                else
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

            }
            catch (Exception e) { throw new Exception($"DeleteLogic: {e.Message}"); }
        }

        /// <summary>
        /// Este método verifica si las columnas contenido y contenidohtml tienen longitud 4000 para asi cambiarlas a NVARCHAR(MAX)
        /// </summary>
        public bool ChangeContentColumnLength()
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    string sqlCmd = string.Empty;

                    // [COLUMN] is a placeholder replaced once per column below;
                    // CHARACTER_MAXIMUM_LENGTH is 4000 for NVARCHAR(4000) and -1 for
                    // NVARCHAR(MAX).
                    sqlCmd = "SELECT CHARACTER_MAXIMUM_LENGTH as Caracteres FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + headerTableName + "' AND COLUMN_NAME = '[COLUMN]';";
                    string sqlViejo = "ALTER TABLE " + headerTableName + " ALTER COLUMN [COLUMN] NVARCHAR(MAX);";
                    // A column that is not found returns no row, so ExecuteScalar gives null,
                    // which falls back to "0" and skips the ALTER.
                    int lengthContenido = Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCmd.Replace("[COLUMN]", "Contenido"), ConnectionString) ?? "0");
                    int lengthContenidoHtml = Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCmd.Replace("[COLUMN]", "ContenidoHtml"), ConnectionString) ?? "0");

                    // Only a length of exactly 4000 triggers the change; once a column is
                    // NVARCHAR(MAX) it reports -1, so repeated calls leave it alone.
                    if (lengthContenido == 4000) SqlHelper.ExecuteNonQuery(sqlViejo.Replace("[COLUMN]", "Contenido"), ConnectionString);
                    if (lengthContenidoHtml == 4000) SqlHelper.ExecuteNonQuery(sqlViejo.Replace("[COLUMN]", "ContenidoHtml"), ConnectionString);

                    // True means the check ran, whether or not any column was altered.
                    return true;
                }
                else
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
            }
            catch (Exception e) { throw new Exception("ChangeContentColumnType: " + e.Message); }
        }

        /// <summary>
        /// Nos regresa el ultimo id insertado
        /// </summary>
        public int GetLastId()
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // ISNULL makes an empty table return 0; MAX also sees negated, logically
                    // deleted keys.
                    string sqlCmd = "SELECT ISNULL(MAX(NUM_DOC),0) FROM " + headerTableName + ";";
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCmd, ConnectionString) ?? "0");
                }
                else
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
            }
            catch (Exception e) { throw new Exception("GetLastId: " + e.Message); }
        }

        /// <summary>
        /// Nos indica si existe ya un comunicado con ese FolioSAT
        /// </summary>
        public bool Exists(string FolioSAT)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // TOP 1 1 yields 1 for the first live match, or no row at all, which the null
                    // fallback below turns into 0 and so false.
                    string sqlCmd = "SELECT TOP 1 1 FROM " + headerTableName + " WHERE NUM_DOC>0 AND FolioSAT = '" + FolioSAT?.Replace("'", "''") + "'";
                    return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCmd, ConnectionString) ?? "0") > 0 ? true : false;
                }
                else
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }
            }
            catch (Exception e) { throw new Exception("Exists: " + e.Message); }
        }

        /// <summary>
        /// Nos trae el nombre de la tabla de auditanet maestra SAT
        /// </summary>
        public string GetAuditaNetMaestraTable()
        {
            try
            {
                // Looks up the table registered for the "gMaestraSAT" book through the same
                // CLS_MAESTRA lookup used for the header table.
                return maestraDal.GetHeaderTableName("gMaestraSAT");
            }
            catch (Exception e) { throw new Exception("GetAuditaNetMaestraTable: " + e.Message); }
        }

        public string GetGuardataMaestraTable()
        {
            try
            {
                // Same lookup for the "gMaestra" book; GetCommuniquesAndCfdiScript uses it only
                // when the gMaestraSAT lookup returns an empty name.
                return maestraDal.GetHeaderTableName("gMaestra");
            }
            catch (Exception e) { throw new Exception("GetAuditaNetMaestraTable: " + e.Message); }
        }

        /// <summary>
        /// Nos genera el script para traer todos los comunicados con su cfdi asociado
        /// </summary>
        private string GetCommuniquesAndCfdiScript()
        {
            try
            {
                // Both names are resolved on every call, so this script costs two lookups before
                // the main query runs.
                string auditanetMaestraTable = GetAuditaNetMaestraTable();
                string guardataMaestraTalbe = GetGuardataMaestraTable();
                StringBuilder sb = new StringBuilder();


                sb.Append("SELECT T1.*, ");
                // The gMaestraSAT table wins when both exist; with neither, Total is a NULL column
                // so GetEntityObject still finds it.
                sb.Append(!string.IsNullOrEmpty(auditanetMaestraTable) ? "G.TOTALSAT AS [Total], " : !string.IsNullOrEmpty(guardataMaestraTalbe) ? "G.TOTAL AS [Total], " : "NULL AS [Total], ");
                // The cancel flag becomes text: 0 gives 'NO', 1 gives 'SI', and anything else,
                // including a missing match, gives NULL.
                sb.Append(!string.IsNullOrEmpty(auditanetMaestraTable) ? "CASE WHEN G.CANCELADOSAT = 0 THEN 'NO' WHEN G.CANCELADOSAT = 1 THEN 'SI' ELSE NULL END [CanceladoSAT] " : !string.IsNullOrEmpty(guardataMaestraTalbe) ? "CASE WHEN G.CANCELADO = 0 THEN 'NO' WHEN G.CANCELADO = 1 THEN 'SI' ELSE NULL END [CanceladoSAT] " : "NULL AS [CanceladoSAT] ");
                sb.Append("FROM " + headerTableName + " T1 ");
                // LEFT JOIN keeps communiques with no matching CFDI, leaving Total and
                // CanceladoSAT as NULL; when neither table is available, no join is added.
                sb.Append(!string.IsNullOrEmpty(auditanetMaestraTable) ? "LEFT JOIN " + auditanetMaestraTable + " AS G ON T1.UUIDASOCIADO = G.UUIDSAT " : !string.IsNullOrEmpty(guardataMaestraTalbe) ? "LEFT JOIN " + guardataMaestraTalbe + " AS G ON T1.UUIDASOCIADO = G.UUID " : "");

                return sb.ToString();
            }
            catch (Exception e) { throw new Exception("GetCommuniquesAndCfdiScript: " + e.Message); }
        }

        /// <summary>
        /// Regresa la cantidad de comunicados no leídos dependiendo su prioridad
        /// </summary>
        public (int High, int Medium, int Low) GetCountCommuniques()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // Each SUM(iif(...)) counts unread live rows of one priority: 0 as Baja, 1 as
                // Media, 2 as Alta. An aggregate without GROUP BY always returns one row.
                DataTable dataTable = SqlHelper.ExecuteDatatable($"select SUM(iif(Prioridad=0,1,0)) as Baja,SUM(iif(Prioridad=1,1,0)) as Media,SUM(iif(Prioridad=2,1,0)) as Alta from {headerTableName} where NUM_DOC>0 and Leido=0 ", ConnectionString);

                // Defensive fallback; a successful aggregate query always returns one row.
                if (dataTable == null || dataTable.Rows.Count == 0) return (0, 0, 0);

                DataRow row = dataTable.Rows[0];

                int low = 0, medium = 0, high = 0;
                // When no rows qualify, SUM yields NULL, so each count defaults to 0.
                if (row["Baja"] != DBNull.Value) low = Convert.ToInt32(row["Baja"]);
                if (row["Media"] != DBNull.Value) medium = Convert.ToInt32(row["Media"]);
                if (row["Alta"] != DBNull.Value) high = Convert.ToInt32(row["Alta"]);

                // The tuple order is high, medium, low, the reverse of the SQL column order;
                // unread priorities 0, 0 and 2 give (1, 0, 2).
                return (high, medium, low);
            }
            catch (Exception e)
            {
                throw new Exception($"GetCountCommuniques: {e.Message}");
            }
        }
    }
}
