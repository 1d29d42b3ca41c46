/*
 * Maps communiqué records between CLS_Comunicado_Info objects and the header table of the
 * "BTComunicados" book. The table name is resolved once at construction through CLS_MAESTRA, and
 * SQL text is then run through SqlHelper. Reads fill a DataTable and pass each row through
 * GetEntityObject(DataRow); writes build CLS_FieldValues lists and hand them to
 * Functions.InsertinBook or UpdateinBook. A row is live while its NUM_DOC is positive; DeleteLogic
 * negates it, and most queries filter on NUM_DOC > 0. Apart from the constructors, each method
 * catches failures and rethrows a new Exception carrying the old message behind a text label.
 */
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace BuzonTributarioCore.DataLayer
{
    public class CLS_Comunicado_DAL
    {



        #region "Variables"


        /// <summary>
        /// Resolves book names to table names; it stays null when the constructor got an empty
        /// connection string, so the maestra-table lookups need an instance built with a configured
        /// connection.
        /// </summary>
        private CLS_MAESTRA maestraDal;

        #endregion


        #region "Propiedades"


        /// <summary>
        /// Table names are resolved only in the constructors, so assigning a different connection
        /// string afterwards still uses the table names found through the first one.
        /// </summary>
        public string ConnectionString { get; set; }

        public const string BookName = "BTComunicados";

        /// <summary>
        /// Set only by a constructor that received a non-empty connection string; the methods that
        /// query this table check it first and throw the book-not-found message instead of running
        /// SQL when it is null or empty.
        /// </summary>
        readonly string headerTableName;

        readonly string detailTableName;


        #endregion


        #region "Constructores"


        /// <summary>
        /// Takes the connection string from the global configuration; if that is empty nothing is
        /// initialised and later queries fail with the book-not-found message.
        /// </summary>
        public CLS_Comunicado_DAL()
        {
            if (!string.IsNullOrEmpty(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString))
            {
                ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString;

                maestraDal = new CLS_MAESTRA
                {
                    ConnectionString = ConnectionString
                };

                headerTableName = maestraDal.GetHeaderTableName(BookName);

                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Does the same initialisation as the parameterless constructor with a caller-supplied
        /// connection string; an empty string leaves the instance unusable in the same way.
        /// </summary>
        public CLS_Comunicado_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                ConnectionString = connectionString;

                maestraDal = new CLS_MAESTRA
                {
                    ConnectionString = ConnectionString
                };

                headerTableName = maestraDal.GetHeaderTableName(BookName);

                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        #endregion



        #region "Métodos"


        /// <summary>
        /// Looks up one row by NUM_DOC without the NUM_DOC &gt; 0 filter and returns null when
        /// nothing matches. Example: after DeleteLogic(15) the row holds -15, so
        /// GetEntityObject(15) returns null while GetEntityObject(-15) still returns it.
        /// </summary>
        public CLS_Comunicado_Info GetEntityObject(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Id is an int, so the interpolated text is only digits and an optional minus
                    // sign.
                    string script = $"Select * FROM {headerTableName} WHERE NUM_DOC = {Id};";
                    DataTable table = SqlHelper.ExecuteDatatable(script, ConnectionString);
                    if (table != null && table.Rows.Count > 0)
                    {
                        return GetEntityObject(table.Rows[0]);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }
            }
            catch (Exception ex)
            {
                // This wrap plus the one in GetEntityObject(DataRow) stacks labels, so a bad
                // column surfaces as "GetEntityObject: GetEntityObject: ...".
                throw new Exception(@"GetEntityObject: " + ex.Message);
            }
        }
        /// <summary>
        /// Looks up a live row by FolioSAT and returns null when none matches; if several live rows
        /// share the folio, the first row returned is used, and no ORDER BY decides which.
        /// </summary>
        public CLS_Comunicado_Info GetEntityObject(string FolioSAT)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No se encontró el book [{BookName}]");
                }

                // Single quotes inside the folio are doubled so the value stays within the quoted
                // SQL literal, e.g. A'B becomes A''B.
                string script = $"Select * FROM {headerTableName} WHERE NUM_DOC > 0 AND FolioSAT='{FolioSAT?.Replace("'", "''")}';";

                DataTable table = SqlHelper.ExecuteDatatable(script, ConnectionString);

                if (table != null && table.Rows.Count > 0)
                {
                    return GetEntityObject(table.Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(@"GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies each column only when it is not DBNull, so absent values keep the object's
        /// defaults. The twelve base columns are read unconditionally and must exist in the row's
        /// table or the indexer throws. Total and CanceladoSAT are guarded with Columns.Contains
        /// because only rows built from GetCommuniquesAndCfdiScript carry them.
        /// </summary>
        public CLS_Comunicado_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row == null)
                {
                    throw new ArgumentNullException(@"El Valor del registro especificado está vació.");
                }

                CLS_Comunicado_Info comunicadoInfo = new CLS_Comunicado_Info();
                if (row["NUM_DOC"] != DBNull.Value)
                {
                    comunicadoInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                }
                if (row["FechaRecuperacion"] != DBNull.Value)
                {
                    // Dates go through ToString and DateTime.Parse, so their text form must be
                    // readable under the current culture.
                    comunicadoInfo.FechaRecuperacion = DateTime.Parse(row["FechaRecuperacion"].ToString());
                }
                if (row["FolioSAT"] != DBNull.Value)
                {
                    comunicadoInfo.FolioSAT = row["FolioSAT"].ToString();
                }
                if (row["Encabezado"] != DBNull.Value)
                {
                    comunicadoInfo.Encabezado = row["Encabezado"].ToString();
                }
                if (row["Contenido"] != DBNull.Value)
                {
                    comunicadoInfo.Contenido = row["Contenido"].ToString();
                }
                if (row["ContenidoHtml"] != DBNull.Value)
                {
                    comunicadoInfo.ContenidoHtml = row["ContenidoHtml"].ToString();
                }
                if (row["Prioridad"] != DBNull.Value)
                {
                    // Insert stores Prioridad as its integer value, and Enum.Parse accepts numeric
                    // text, so "2" becomes the member whose value is 2.
                    comunicadoInfo.Prioridad = (CLS_Comunicado_Info.Priority)Enum.Parse(typeof(CLS_Comunicado_Info.Priority), row["Prioridad"].ToString());
                }
                if (row["Leido"] != DBNull.Value)
                {
                    // Leido is stored as 1 or 0; the text is converted to an int and then to a
                    // bool, so "1" gives true and "0" gives false.
                    comunicadoInfo.Leido = Convert.ToBoolean(Convert.ToInt32(row["Leido"].ToString()));
                }
                if (row["RFCEmpresa"] != DBNull.Value)
                {
                    comunicadoInfo.RFCEmpresa = row["RFCEmpresa"].ToString();
                }
                if (row["FechaDeteccionLectura"] != DBNull.Value)
                {
                    comunicadoInfo.FechaDeteccionLectura = DateTime.Parse(row["FechaDeteccionLectura"].ToString());
                }
                if (row["UUIDAsociado"] != DBNull.Value)
                {
                    comunicadoInfo.UUIDAsociado = row["UUIDAsociado"].ToString();
                }
                if (row["Acuse"] != DBNull.Value)
                {
                    comunicadoInfo.Acuse = row["Acuse"].ToString();
                }
                if (row.Table.Columns.Contains("Total") && (row["Total"] != DBNull.Value))
                {
                    comunicadoInfo.Total = Convert.ToDouble(row["Total"]);
                }
                if (row.Table.Columns.Contains("CanceladoSAT") && (row["CanceladoSAT"] != DBNull.Value))
                {
                    comunicadoInfo.CanceladoSAT = row["CanceladoSAT"].ToString();
                }

                return comunicadoInfo;
            }
            catch (Exception ex)
            {
                throw new Exception($"GetEntityObject: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns all live rows, and an empty list rather than null when none exist, unlike the
        /// date-range and priority queries. These rows carry no Total or CanceladoSAT because this
        /// query has no join.
        /// </summary>
        public List<CLS_Comunicado_Info> GetEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // Style 103 makes SQL Server read FechaRecuperacion as dd/mm/yyyy when the column
                // holds text, so the order is chronological rather than by string.
                string script = $"Select * FROM {headerTableName} WHERE NUM_DOC > 0 order by convert(datetime, FechaRecuperacion, 103) ASC;";
                DataTable table = SqlHelper.ExecuteDatatable(script, ConnectionString);

                List<CLS_Comunicado_Info> comunicadoInfoCollection = new List<CLS_Comunicado_Info>();
                if ((table != null) && (table.Rows.Count > 0))
                {
                    foreach (DataRow row in table.Rows)
                    {
                        comunicadoInfoCollection.Add(GetEntityObject(row));
                    }
                }

                return comunicadoInfoCollection;
            }
            catch (Exception ex)
            {
                throw new Exception(@"GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns live communiqués whose FechaRecuperacion lies between the two dates, both ends
        /// included, together with the joined amount and cancellation data. It returns null, not an
        /// empty list, when nothing matches.
        /// </summary>
        public List<CLS_Comunicado_Info> GetEntityObjectsByDateRange(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                StringBuilder sb = new StringBuilder(GetCommuniquesAndCfdiScript());
                // Both bounds keep their time part, so passing midnight as EndDate excludes rows
                // recovered later that same day.
                sb.Append("WHERE T1.NUM_DOC > 0 AND T1.FechaRecuperacion BETWEEN '" + StartDate.ToString("yyyy-MM-dd HH:mm:ss") + "' AND '" + EndDate.ToString("yyyy-MM-dd HH:mm:ss") + "' ");

                // Sorts by Prioridad ascending and, within one priority, by Total from highest to
                // lowest.
                sb.Append("ORDER BY Prioridad, Total DESC");

                DataTable table = SqlHelper.ExecuteDatatable(sb.ToString(), ConnectionString);

                List<CLS_Comunicado_Info> comunicadoInfoCollection = null;
                if ((table != null) && (table.Rows.Count > 0))
                {
                    comunicadoInfoCollection = new List<CLS_Comunicado_Info>();
                    foreach (DataRow row in table.Rows)
                    {
                        comunicadoInfoCollection.Add(GetEntityObject(row));
                    }
                }

                return comunicadoInfoCollection;
            }
            catch (Exception ex)
            {
                throw new Exception(@"GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns every unread live communiqué with the same join and ordering as the date-range
        /// query, or null when there are none.
        /// </summary>
        public List<CLS_Comunicado_Info> GetPriorityEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                StringBuilder sb = new StringBuilder(GetCommuniquesAndCfdiScript());
                // The script from GetCommuniquesAndCfdiScript ends with a space and has no WHERE,
                // so the filter is appended directly, and header columns are referenced through
                // that script's T1 alias.
                sb.Append("WHERE T1.NUM_DOC > 0 AND T1.LEIDO = 0 ");

                sb.Append("ORDER BY Prioridad, Total DESC");

                DataTable table = SqlHelper.ExecuteDatatable(sb.ToString(), ConnectionString);

                List<CLS_Comunicado_Info> comunicadoInfoCollection = null;
                if ((table != null) && (table.Rows.Count > 0))
                {
                    comunicadoInfoCollection = new List<CLS_Comunicado_Info>();
                    foreach (DataRow row in table.Rows)
                    {
                        comunicadoInfoCollection.Add(GetEntityObject(row));
                    }
                }

                return comunicadoInfoCollection;
            }
            catch (Exception ex)
            {
                throw new Exception(@"GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the field list for a new row and returns the result of Functions.InsertinBook.
        /// Prioridad is sent as its integer value and Leido as 1 or 0, matching how
        /// GetEntityObject(DataRow) reads them back. A null argument raises an exception instead of
        /// being ignored.
        /// </summary>
        public int Insert(CLS_Comunicado_Info comunicadoInfo)
        {
            try
            {
                if (comunicadoInfo != null)
                {
                    List<CLS_FieldValues> fieldValuesCollection = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("FolioSAT", comunicadoInfo.FolioSAT),
                        new CLS_FieldValues("Encabezado", comunicadoInfo.Encabezado),
                        new CLS_FieldValues("Contenido", comunicadoInfo.Contenido),
                        new CLS_FieldValues("ContenidoHtml", comunicadoInfo.ContenidoHtml),
                        new CLS_FieldValues("Prioridad", ((int)comunicadoInfo.Prioridad).ToString(), fieldtype: ModEnums.FieldType.Integer),
                        new CLS_FieldValues("Leido", ((comunicadoInfo.Leido == true) ? 1 : 0).ToString(), fieldtype: ModEnums.FieldType.Integer),
                        new CLS_FieldValues("RFCEmpresa", comunicadoInfo.RFCEmpresa),
                        new CLS_FieldValues("UUIDAsociado", comunicadoInfo.UUIDAsociado),
                        new CLS_FieldValues("Acuse", comunicadoInfo.Acuse),
                        new CLS_FieldValues("FechaRecuperacion", comunicadoInfo.FechaRecuperacion.ToString(), fieldtype: ModEnums.FieldType.DateTime)
                    };

                    // The read-detection date is sent only for communiqués already marked read;
                    // otherwise that column is not part of the insert.
                    if (comunicadoInfo.Leido)
                    {
                        fieldValuesCollection.Add(new CLS_FieldValues("FechaDeteccionLectura", comunicadoInfo.FechaDeteccionLectura.ToString(), fieldtype: ModEnums.FieldType.DateTime));
                    }

                    return Functions.InsertinBook(BookName, fieldValuesCollection, null, ConnectionString);
                }
                else
                {
                    throw new Exception(@"No se recibió parámetro para agregar.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Insert:{ex.Message}");
            }
        }

        /// <summary>
        /// Writes the same text and flag fields as Insert to the row whose NUM_DOC equals
        /// comunicadoInfo.Id, and returns the result of Functions.UpdateinBook. Unlike Insert, both
        /// dates are optional here.
        /// </summary>
        public int Update(CLS_Comunicado_Info comunicadoInfo)
        {
            try
            {
                if (comunicadoInfo != null)
                {
                    List<CLS_FieldValues> fieldValuesCollection = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("FolioSAT", comunicadoInfo.FolioSAT),
                        new CLS_FieldValues("Encabezado", comunicadoInfo.Encabezado),
                        new CLS_FieldValues("Contenido", comunicadoInfo.Contenido),
                        new CLS_FieldValues("ContenidoHtml", comunicadoInfo.ContenidoHtml),
                        new CLS_FieldValues("Prioridad", ((int)comunicadoInfo.Prioridad).ToString(), fieldtype: ModEnums.FieldType.Integer),
                        new CLS_FieldValues("Leido", ((comunicadoInfo.Leido == true) ? 1 : 0).ToString(), fieldtype: ModEnums.FieldType.Integer),
                        new CLS_FieldValues("RFCEmpresa", comunicadoInfo.RFCEmpresa),
                        new CLS_FieldValues("UUIDAsociado", comunicadoInfo.UUIDAsociado),
                        new CLS_FieldValues("Acuse", comunicadoInfo.Acuse)
                    };

                    // A default(DateTime) value means the date was never set, so it is left out of
                    // the field list rather than written as DateTime.MinValue.
                    if (comunicadoInfo.FechaRecuperacion != default(DateTime))
                    {
                        fieldValuesCollection.Add(new CLS_FieldValues("FechaRecuperacion", comunicadoInfo.FechaRecuperacion.ToString(), fieldtype: ModEnums.FieldType.DateTime));
                    }

                    if (comunicadoInfo.FechaDeteccionLectura != default(DateTime))
                    {
                        fieldValuesCollection.Add(new CLS_FieldValues("FechaDeteccionLectura", comunicadoInfo.FechaDeteccionLectura.ToString(), fieldtype: ModEnums.FieldType.DateTime));
                    }

                    return Functions.UpdateinBook(BookName, fieldValuesCollection, null, comunicadoInfo.Id, ConnectionString);
                }
                else
                {
                    throw new Exception(@"No se recibió parámetro para agregar.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(@"Update: " + ex.Message);
            }
        }

        /// <summary>
        /// Marks a row deleted by negating its NUM_DOC, which keeps the data but hides it from
        /// queries that require NUM_DOC &gt; 0, and returns the number of rows changed. Example: Id
        /// 15 becomes -15 and the result is 1; calling again with 15 matches nothing and returns 0;
        /// calling with -15 turns it back to 15.
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // @@RowCount is read in the same batch right after the UPDATE, so it counts the
                // rows that statement changed.
                string script = $"UPDATE {headerTableName} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {Id}; SELECT @@RowCount ";
                return Convert.ToInt32(SqlHelper.ExecuteScalar(script, ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }

        /// <summary>
        /// Widens Contenido and ContenidoHtml to NVARCHAR(MAX) only when INFORMATION_SCHEMA reports
        /// a maximum length of exactly 4000; any other length is left alone. Running it again
        /// changes nothing, because NVARCHAR(MAX) columns report -1. It returns true whenever no
        /// exception occurs, whether or not a column changed.
        /// </summary>
        public bool ChangeContentColumnLength()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // In both scripts, [COLUMN] is a placeholder that is replaced by each column name
                // before the script runs.
                string srtipt_get_length = @"SELECT CHARACTER_MAXIMUM_LENGTH as Caracteres FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + headerTableName + @"' AND COLUMN_NAME = '[COLUMN]';";
                string script_maxlength = @"ALTER TABLE " + headerTableName + " ALTER COLUMN [COLUMN] NVARCHAR(MAX);";

                // A null scalar becomes 0 and therefore triggers no ALTER.
                int contenidoLength = Convert.ToInt32(SqlHelper.ExecuteScalar(srtipt_get_length.Replace("[COLUMN]", "Contenido"), ConnectionString) ?? "0");
                int contenidoHtmlLength = Convert.ToInt32(SqlHelper.ExecuteScalar(srtipt_get_length.Replace("[COLUMN]", "ContenidoHtml"), ConnectionString) ?? "0");

                if (contenidoLength == 4000)
                {
                    SqlHelper.ExecuteNonQuery(script_maxlength.Replace("[COLUMN]", "Contenido"), ConnectionString);
                }
                if (contenidoHtmlLength == 4000)
                {
                    SqlHelper.ExecuteNonQuery(script_maxlength.Replace("[COLUMN]", "ContenidoHtml"), ConnectionString);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception($"ChangeContentColumnType: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the largest NUM_DOC in the header table, including deleted rows, or 0 when the
        /// table is empty. Because deleted rows are negative, a table whose only row, 15, was
        /// deleted returns -15.
        /// </summary>
        public int GetLastId()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                string script = $"SELECT ISNULL(MAX(NUM_DOC),0) FROM {headerTableName};";
                return Convert.ToInt32(SqlHelper.ExecuteScalar(script, ConnectionString) ?? "0");
            }
            catch (Exception ex)
            {
                throw new Exception($"GetLastId: {ex.Message}");
            }
        }

        /// <summary>
        /// The query yields 1 when a live row has the folio and no row otherwise; the null result
        /// is turned into 0, so the method returns false.
        /// </summary>
        public bool Exists(string FolioSAT)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                // Quotes are doubled here in the same way as in GetEntityObject(string).
                string script = $"SELECT TOP 1 1 FROM {headerTableName} WHERE NUM_DOC>0 AND FolioSAT = '{FolioSAT?.Replace("'", "''")}'";
                object result = SqlHelper.ExecuteScalar(script, ConnectionString) ?? 0;

                return Convert.ToInt32(result) > 0;
            }
            catch (Exception ex)
            {
                throw new Exception($"Exists: {ex.Message}");
            }
        }

        /// <summary>
        /// Resolves the table of the "gMaestraSAT" book, which GetCommuniquesAndCfdiScript joins
        /// whenever this name is non-empty.
        /// </summary>
        public string GetAuditaNetMaestraTable()
        {
            try
            {
                string bookName_maestraNetAuditor = "gMaestraSAT";
                return maestraDal.GetHeaderTableName(bookName_maestraNetAuditor);
            }
            catch (Exception ex)
            {
                throw new Exception("GetAuditaNetMaestraTable: " + ex.Message);
            }
        }

        /// <summary>
        /// Resolves the table of the "gMaestra" book, which GetCommuniquesAndCfdiScript uses only
        /// when the "gMaestraSAT" lookup comes back empty.
        /// </summary>
        public string GetGuardataMaestraTable()
        {
            try
            {
                string bookName_MaestraGuardata = "gMaestra";
                return maestraDal.GetHeaderTableName(bookName_MaestraGuardata);
            }
            catch (Exception ex)
            {
                throw new Exception("GetAuditaNetMaestraTable: " + ex.Message);
            }
        }

        /// <summary>
        /// Retorna un script para obtener los comunicados y sus respectivos CFDs (total y cancelación)
        /// </summary>
        private string GetCommuniquesAndCfdiScript()
        {
            try
            {
                // Both lookups run every time the script is built; the first non-empty name
                // decides the joined table and which of its columns supply Total and CanceladoSAT.
                string auditaNetmaestraTable = GetAuditaNetMaestraTable();
                string guarDataMaestraTable = GetGuardataMaestraTable();
                StringBuilder sb = new StringBuilder();

                sb.Append("SELECT T1.*, ");
                // With a joined table, Total comes from TOTALSAT or TOTAL; with neither table a
                // NULL Total column is still emitted, so readers see the same column names.
                sb.Append(!string.IsNullOrEmpty(auditaNetmaestraTable) ? "G.TOTALSAT AS [Total], " :
                         !string.IsNullOrEmpty(guarDataMaestraTable) ? "G.TOTAL AS [Total], " : "NULL AS [Total], ");
                // The cancellation flag becomes 'SI' for 1, 'NO' for 0 and NULL otherwise, which
                // includes rows where the LEFT JOIN found no match.
                sb.Append(!string.IsNullOrEmpty(auditaNetmaestraTable) ? "CASE WHEN G.CANCELADOSAT = 0 THEN 'NO' WHEN G.CANCELADOSAT = 1 THEN 'SI' ELSE NULL END [CanceladoSAT] " :
                         !string.IsNullOrEmpty(guarDataMaestraTable) ? "CASE WHEN G.CANCELADO = 0 THEN 'NO' WHEN G.CANCELADO = 1 THEN 'SI' ELSE NULL END [CanceladoSAT] " : "NULL AS [CanceladoSAT] ");
                sb.Append("FROM " + headerTableName + " T1 ");
                // The LEFT JOIN keeps communiqués that have no matching UUID, with the key
                // compared against UUIDSAT or UUID depending on the table chosen. When neither
                // table exists, no join is added and the select refers only to T1 and the NULL
                // columns.
                sb.Append(!string.IsNullOrEmpty(auditaNetmaestraTable) ? "LEFT JOIN " + auditaNetmaestraTable + " AS G ON T1.UUIDASOCIADO = G.UUIDSAT " :
                         !string.IsNullOrEmpty(guarDataMaestraTable) ? "LEFT JOIN " + guarDataMaestraTable + " AS G ON T1.UUIDASOCIADO = G.UUID " : "");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception($"GetCommuniquesAndCfdiScript: {ex.Message}");
            }
        }

        /// <summary>
        /// Counts unread live communiqués for priority values 0, 1 and 2 in one aggregate row, but
        /// returns them as (Alta, Media, Baja), the reverse of the SELECT order. Example: unread
        /// priorities 0, 0 and 2 give Baja 2, Media 0 and Alta 1, so the result is (1, 0, 2).
        /// </summary>
        public (int, int, int) GetCountCommuniques()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                {
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");
                }

                string script = $"select SUM(iif(Prioridad=0,1,0)) as Baja,SUM(iif(Prioridad=1,1,0)) as Media,SUM(iif(Prioridad=2,1,0)) as Alta from {headerTableName} where NUM_DOC>0 and Leido=0 ";
                DataTable table = SqlHelper.ExecuteDatatable(script, ConnectionString);

                // The aggregate query normally returns exactly one row, so this branch covers a
                // missing result table.
                if (table == null || table.Rows.Count == 0)
                {
                    return (0, 0, 0);
                }

                DataRow row = table.Rows[0];
                int baja = 0, media = 0, alta = 0;

                // SUM over no matching rows yields NULL, which maps to 0, so with no unread
                // communiqués the result is (0, 0, 0).
                if (row["Baja"] != DBNull.Value)
                {
                    baja = Convert.ToInt32(row["Baja"]);
                }
                if (row["Media"] != DBNull.Value)
                {
                    media = Convert.ToInt32(row["Media"]);
                }
                if (row["Alta"] != DBNull.Value)
                {
                    alta = Convert.ToInt32(row["Alta"]);
                }
                return (alta, media, baja);
            }
            catch (Exception ex)
            {
                throw new Exception($"GetCountCommuniques: {ex.Message}");
            }
        }

        #endregion




    }
}
