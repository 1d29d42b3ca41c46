/*
 * Reads and writes notification records in the header table of the book named BTNotificaciones,
 * mapping table rows to CLS_Notificacion_Info objects and back. A constructor resolves the table
 * names once through CLS_MAESTRA. The query methods then build SQL text against headerTableName
 * and run it with SqlHelper on ConnectionString. Rows are deleted logically by negating NUM_DOC,
 * so the list, folio lookup, existence and count queries keep only NUM_DOC > 0. Inserts and
 * updates go through Functions with lists of CLS_FieldValues, and FixAttachments copies uploaded
 * file names into the three attachment columns afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.EVRERA.GLOBAL;
// ReSharper disable PossibleInvalidOperationException
// ReSharper disable AssignNullToNotNullAttribute

namespace BuzonTributarioCore.DataLayer
{
    /// <summary>
    /// Clase de acceso a datos para el libro [BTNotificaciones].
    /// </summary>
    public class CLS_Notificacion_DAL
    {
        /// <summary>
        /// Created only when a non-empty connection string is given; otherwise it and both table
        /// names stay null.
        /// </summary>
        private CLS_MAESTRA             maestraDal;
        public  string                  ConnectionString { get; set; }
        /// <summary>
        /// Book key passed to CLS_MAESTRA to look up the table names and to Functions for inserts
        /// and updates.
        /// </summary>
        public  const string            BookName         = "BTNotificaciones";
        
        /// <summary>
        /// Resolved in the constructor; the read and count methods check it and throw when it is
        /// null or empty, which is the case after construction with an empty connection string.
        /// </summary>
        private readonly string         headerTableName;
        private readonly string         detailTableName;

        /// <summary>
        /// Uses the configured system connection string; if that is empty the object is still
        /// created but has no table names, so later reads fail with the book-not-found message.
        /// </summary>
        public CLS_Notificacion_DAL()
        {
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                ConnectionString = CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
                headerTableName = maestraDal.GetHeaderTableName(BookName);
                detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Same setup as the parameterless constructor, but with a caller-supplied connection
        /// string.
        /// </summary>
        public CLS_Notificacion_DAL(string connectionString)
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
        /// Looks up by NUM_DOC without the NUM_DOC &gt; 0 filter, so passing a negative Id can
        /// return a logically deleted row.
        /// </summary>
        public CLS_Notificacion_Info GetEntityObject(int Id)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Returns null when no row matches; only the first row is mapped.
                    var dt = SqlHelper.ExecuteDatatable($@"Select * FROM {headerTableName} WHERE NUM_DOC = {Id};",ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                        return GetEntityObject(dt.Rows[0]);
                    return null;
                } 
                // This throw is caught just below and rewrapped, so callers see "GetEntityObject:
                // No se encontró el book [...]".
                throw new Exception($"No se encontró el book [{BookName}]");
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns one live row whose FolioAdministrativo equals the given text, or null when there
        /// is none.
        /// </summary>
        public CLS_Notificacion_Info GetEntityObjectByFolioAdministrativo(string folio)
        {
            try
            {
                if (!string.IsNullOrEmpty(headerTableName))
                {
                    // Single quotes are doubled so a folio like O'X becomes 'O''X' in the literal;
                    // a null folio concatenates as an empty string and matches rows with an empty
                    // folio. TOP 1 has no ORDER BY, so with duplicate folios which row is returned
                    // is not fixed.
                    var dt = SqlHelper.ExecuteDatatable("Select top 1 * FROM " + headerTableName + @" WHERE NUM_DOC>0 AND FolioAdministrativo = '"+folio?.Replace("'", "''")+@"';",ConnectionString);
                    if (dt != null && dt.Rows.Count > 0)
                        return GetEntityObject(dt.Rows[0]);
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
        /// Maps one row to an entity: each column is copied only when it is not DBNull, so missing
        /// values keep the entity's defaults (for example DateTime.MinValue for dates, which Insert
        /// and Update then skip).
        /// </summary>
        public CLS_Notificacion_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    var notificacionInfo = new CLS_Notificacion_Info();
                        
                    // NUM_DOC is negative for logically deleted rows, and that sign carries into
                    // Id.
                    if (row["NUM_DOC"] != DBNull.Value)
                        notificacionInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                        
                    if (row[nameof(CLS_Notificacion_Info.FechaRecuperacion)] != DBNull.Value)
                        notificacionInfo.FechaRecuperacion = Convert.ToDateTime(row[nameof(CLS_Notificacion_Info.FechaRecuperacion)]);
                        
                    if (row[nameof(CLS_Notificacion_Info.FolioAdministrativo)] != DBNull.Value)
                        notificacionInfo.FolioAdministrativo = row[nameof(CLS_Notificacion_Info.FolioAdministrativo)].ToString();

                    if (row[nameof(CLS_Notificacion_Info.AutoridadEmisora)] != DBNull.Value)
                        notificacionInfo.AutoridadEmisora = row[nameof(CLS_Notificacion_Info.AutoridadEmisora)].ToString();
                        
                    if (row[nameof(CLS_Notificacion_Info.ActoAdministrativo)] != DBNull.Value)
                        notificacionInfo.ActoAdministrativo = row[nameof(CLS_Notificacion_Info.ActoAdministrativo)].ToString();
                        
                    if (row[nameof(CLS_Notificacion_Info.FechaNotificacion)] != DBNull.Value)
                        notificacionInfo.FechaNotificacion = Convert.ToDateTime(row[nameof(CLS_Notificacion_Info.FechaNotificacion)]);

                    // Enum.Parse takes the column text, so either a numeric value such as "2" or a
                    // member name of Priority is accepted.
                    if (row[nameof(CLS_Notificacion_Info.Prioridad)] != DBNull.Value)
                        notificacionInfo.Prioridad = (CLS_Notificacion_Info.Priority)Enum.Parse(typeof(CLS_Notificacion_Info.Priority),row[nameof(CLS_Notificacion_Info.Prioridad)].ToString());
                        
                    if (row[nameof(CLS_Notificacion_Info.RFCEmpresa)] != DBNull.Value)
                        notificacionInfo.RFCEmpresa = row[nameof(CLS_Notificacion_Info.RFCEmpresa)].ToString();
                        
                    // The value is read as text, parsed to an int and then to bool: a stored 1
                    // becomes "1", then 1, then true; 0 becomes false.
                    if (row[nameof(CLS_Notificacion_Info.Leido)] != DBNull.Value)
                        notificacionInfo.Leido = Convert.ToBoolean(Convert.ToInt32(row[nameof(CLS_Notificacion_Info.Leido)].ToString()));
                        
                    if (row[nameof(CLS_Notificacion_Info.FechaDeteccionLectura)] != DBNull.Value)
                        notificacionInfo.FechaDeteccionLectura = Convert.ToDateTime(row[nameof(CLS_Notificacion_Info.FechaDeteccionLectura)]);
                        
                    if (row[nameof(CLS_Notificacion_Info.AvisoNotificacionFile)] != DBNull.Value)
                        notificacionInfo.AvisoNotificacionFile = row[nameof(CLS_Notificacion_Info.AvisoNotificacionFile)].ToString();

                    if (row[nameof(CLS_Notificacion_Info.ActoAdministrativoFile)] != DBNull.Value)
                        notificacionInfo.ActoAdministrativoFile = row[nameof(CLS_Notificacion_Info.ActoAdministrativoFile)].ToString();

                    if (row[nameof(CLS_Notificacion_Info.AcuseNotificacionFile)] != DBNull.Value)
                        notificacionInfo.AcuseNotificacionFile = row[nameof(CLS_Notificacion_Info.AcuseNotificacionFile)].ToString();

                    // The integer column is cast straight to ValidStatus, mirroring the (int) cast
                    // used when writing.
                    if (row[nameof(CLS_Notificacion_Info.Valido)] != DBNull.Value)
                        notificacionInfo.Valido = (CLS_Notificacion_Info.ValidStatus)Convert.ToInt32(row[nameof(CLS_Notificacion_Info.Valido)]);

                    return notificacionInfo;
                }
                // Caught by the catch below, so a null row reaches the caller as a plain
                // Exception, not an ArgumentNullException.
                throw new ArgumentNullException("El Valor del registro especificado está vació.");
            }
            catch (Exception ex)
            {
                // The original exception type is not kept; only its message is carried with this
                // prefix. Called from the Id lookup, a failure here shows as "GetEntityObject:
                // GetEntityObject: ...".
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene la lista de entidades que coinciden con el criterio de búsqueda o vacío si no hay coincidencias.
        /// Excluye los registros que hayan sido borrados lógicamente.
        /// </summary>
        /// <returns></returns>
        public List<CLS_Notificacion_Info> GetEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");

                // Style 103 parses FechaRecuperacion as a dd/mm/yyyy value, so the ascending sort
                // is chronological, not by text.
                var dt = SqlHelper.ExecuteDatatable($@"Select * FROM {headerTableName} WHERE NUM_DOC > 0 order by convert(datetime, {nameof(CLS_Notificacion_Info.FechaRecuperacion)}, 103) ASC;",ConnectionString);
                
                // Stays null when the query returns no rows, so callers get null rather than an
                // empty list and must test for it.
                List<CLS_Notificacion_Info> lstObjects = null;

                if (dt != null && dt.Rows.Count > 0)
                {
                    lstObjects = new List<CLS_Notificacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        lstObjects.Add(GetEntityObject(row));
                    }
                }

                return lstObjects;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene todas las entidades de la entrada de la tabla [BTNotificaciones] que se encuentren en el rango de fechas proporcionado.
        /// </summary>
        /// <param name="StartDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public List<CLS_Notificacion_Info> GetEntityObjectsByDateRange(DateTime StartDate,DateTime EndDate)
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");

                // The bounds are formatted with the invariant culture as yyyy-MM-dd HH:mm:ss and
                // converted with style 120, so they don't depend on the client's culture; the
                // column uses style 103. BETWEEN is inclusive, so a row exactly at StartDate or
                // EndDate is returned. Like GetEntityObjects, this returns null when nothing
                // matches, and its errors carry the "GetEntityObjects:" prefix.
                var dt = SqlHelper.ExecuteDatatable($@"SELECT * FROM {headerTableName} WHERE NUM_DOC > 0 AND convert(datetime, {nameof(CLS_Notificacion_Info.FechaRecuperacion)}, 103) BETWEEN convert(datetime, '{StartDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}', 120) AND convert(datetime, '{EndDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)}', 120) ORDER BY {nameof(CLS_Notificacion_Info.FechaRecuperacion)} ASC;",ConnectionString);

                List<CLS_Notificacion_Info> lstObjects = null;

                if (dt != null && dt.Rows.Count > 0)
                {
                    lstObjects = new List<CLS_Notificacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        lstObjects.Add(GetEntityObject(row));
                    }
                }

                return lstObjects;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Obtiene todas las entidades de la entrada de la tabla [BTNotificaciones] que se encuentren vigentes/no leídas.
        /// </summary>
        /// <returns></returns>
        public List<CLS_Notificacion_Info> GetPriorityEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");

                // Selects live rows with Leido = 0 regardless of Prioridad; as above, no rows
                // gives null and errors are prefixed "GetEntityObjects:".
                var dt = SqlHelper.ExecuteDatatable($@"SELECT *  FROM " + headerTableName + @" WHERE NUM_DOC > 0 AND Leido = 0 ORDER BY FechaRecuperacion ASC;",ConnectionString);

                List<CLS_Notificacion_Info> lstObjects = null;

                if (dt != null && dt.Rows.Count > 0)
                {
                    lstObjects = new List<CLS_Notificacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        lstObjects.Add(GetEntityObject(row));
                    }
                }

                return lstObjects;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the core fields and no attachment file columns; those are filled later by Update
        /// or FixAttachments. The return value is whatever Functions.InsertinBook returns.
        /// </summary>
        public int Insert(CLS_Notificacion_Info notificacionInfo)
        {
            try
            {
                if (notificacionInfo != null)
                {
                    List<CLS_FieldValues> lstKeyFieldValues = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("FechaRecuperacion", notificacionInfo.FechaRecuperacion.ToString(), ModEnums.FieldType.DateTime),
                        new CLS_FieldValues("FolioAdministrativo", notificacionInfo.FolioAdministrativo, ModEnums.FieldType.text),
                        new CLS_FieldValues("AutoridadEmisora", notificacionInfo.AutoridadEmisora, ModEnums.FieldType.text),
                        new CLS_FieldValues("ActoAdministrativo", notificacionInfo.ActoAdministrativo, ModEnums.FieldType.text),
                        new CLS_FieldValues("Prioridad", ((int)notificacionInfo.Prioridad).ToString(), ModEnums.FieldType.Numeric),
                        new CLS_FieldValues("RFCEmpresa", notificacionInfo.RFCEmpresa, ModEnums.FieldType.text),
                        new CLS_FieldValues("Leido", notificacionInfo.Leido ? "1" : "0", ModEnums.FieldType.Numeric),
                        new CLS_FieldValues("Valido", ((int)notificacionInfo.Valido).ToString(), ModEnums.FieldType.Numeric),
                    };

                    // dotList is the same list object, not a copy, so the optional dates below are
                    // appended to lstKeyFieldValues itself.
                    var dotList = lstKeyFieldValues; //se crea una lista temporal de datos
                    
                    // default(DateTime) equals DateTime.MinValue, the value an entity has when no
                    // date was set, so an unset date is left out of the insert.
                    if(notificacionInfo.FechaNotificacion != default(DateTime))
                        dotList.Add(new CLS_FieldValues("FechaNotificacion", notificacionInfo.FechaNotificacion.ToString(), ModEnums.FieldType.DateTime));
                    
                    if(notificacionInfo.FechaDeteccionLectura != default(DateTime))
                        dotList.Add(new CLS_FieldValues("FechaDeteccionLectura", notificacionInfo.FechaDeteccionLectura.ToString(), ModEnums.FieldType.DateTime));

                    return Functions.InsertinBook(BookName, dotList, null, ConnectionString);
                } //if(notificacionInfo != null)
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception ex)
            {
                throw new Exception($"Insert:{ex.Message}");
            }
        }

        /// <summary>
        /// Returns true when at least one live row has the folio; quotes are doubled the same way
        /// as in GetEntityObjectByFolioAdministrativo.
        /// </summary>
        public bool Exists(string FolioAdministrativo)
        {
            try
            {
                // SELECT TOP 1 1 gives 1 for a match; when the scalar is null (no match) the "0"
                // fallback makes n 0 and the result false.
                var n = Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT TOP 1 1 FROM " + headerTableName + @" WHERE NUM_DOC>0 AND FolioAdministrativo = '" + FolioAdministrativo?.Replace("'", "''") + @"'", ConnectionString) ?? "0");
                return n > 0;
            }
            catch (Exception ex)
            {
                throw new Exception("CheckForExistingNotification: " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike Insert, this also writes the three attachment file columns from the entity, so
        /// updating an entity read before FixAttachments ran writes back the values it had then.
        /// </summary>
        public int Update(CLS_Notificacion_Info notificacionInfo)
        {
            try
            {
                if (notificacionInfo != null)
                {
                    List<CLS_FieldValues> lstKeyFieldValues = new List<CLS_FieldValues>
                    {
                        new CLS_FieldValues("FechaRecuperacion", notificacionInfo.FechaRecuperacion.ToString(), ModEnums.FieldType.DateTime),
                        new CLS_FieldValues("FolioAdministrativo", notificacionInfo.FolioAdministrativo, ModEnums.FieldType.text),
                        new CLS_FieldValues("AutoridadEmisora", notificacionInfo.AutoridadEmisora, ModEnums.FieldType.text),
                        new CLS_FieldValues("ActoAdministrativo", notificacionInfo.ActoAdministrativo, ModEnums.FieldType.text),
                        new CLS_FieldValues("Prioridad", ((int)notificacionInfo.Prioridad).ToString(), ModEnums.FieldType.Numeric),
                        new CLS_FieldValues("RFCEmpresa", notificacionInfo.RFCEmpresa, ModEnums.FieldType.text),
                        new CLS_FieldValues("Leido", notificacionInfo.Leido ? "1" : "0", ModEnums.FieldType.Numeric),
                        new CLS_FieldValues("Valido", ((int)notificacionInfo.Valido).ToString(), ModEnums.FieldType.Numeric),
                        new CLS_FieldValues("AvisoNotificacionFile", notificacionInfo.AvisoNotificacionFile, ModEnums.FieldType.text),
                        new CLS_FieldValues("ActoAdministrativoFile", notificacionInfo.ActoAdministrativoFile, ModEnums.FieldType.text),
                        new CLS_FieldValues("AcuseNotificacionFile", notificacionInfo.AcuseNotificacionFile, ModEnums.FieldType.text),
                    };

                    var dotList = lstKeyFieldValues; //se crea una lista temporal de datos

                    // FechaNotificacion and FechaDeteccionLectura are written only when set, so an
                    // existing stored date is kept when the entity has none.
                    if (notificacionInfo.FechaNotificacion != DateTime.MinValue)
                        dotList.Add(new CLS_FieldValues("FechaNotificacion", notificacionInfo.FechaNotificacion.ToString(), ModEnums.FieldType.DateTime));

                    if (notificacionInfo.FechaDeteccionLectura != DateTime.MinValue)
                        dotList.Add(new CLS_FieldValues("FechaDeteccionLectura", notificacionInfo.FechaDeteccionLectura.ToString(), ModEnums.FieldType.DateTime));

                    // The row is addressed by notificacionInfo.Id, so the entity must come from a
                    // read or carry the NUM_DOC returned for it.
                    return Functions.UpdateinBook(BookName, dotList, null, notificacionInfo.Id, ConnectionString);
                } //if(notificacionInfo != null)
                throw new Exception("No se recibió parámetro para agregar.");
            }
            catch (Exception ex)
            {
                throw new Exception($"Update: {ex.Message}");
            }
        }

        public int DeleteLogic(int Id)
        {
            try
            {
                return Convert.ToInt32(SqlHelper.ExecuteScalar($"UPDATE {headerTableName} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {Id}; SELECT @@RowCount ", ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception($"DeleteLogic: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes the enum's integer value into Prioridad (0 low, 1 medium, 2 high, as counted in
        /// GetCountNotifications) and returns the affected row count; a logically deleted row has a
        /// negative NUM_DOC, so passing its positive Id affects 0 rows.
        /// </summary>
        public int SetNotificationPriority(int Id, CLS_Notificacion_Info.Priority Priority)
        {
            try
            {
                return Convert.ToInt32(
                    SqlHelper.ExecuteScalar(
                        $"UPDATE {headerTableName} SET {nameof(CLS_Notificacion_Info.Prioridad)} = {((int)Priority)} WHERE NUM_DOC = {Id}; SELECT @@RowCount",ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception("SetNotificationPriority: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the highest NUM_DOC in the table, deleted rows included; when every row is
        /// deleted that maximum is negative.
        /// </summary>
        public int GetLastId()
        {
            try
            {
                // A null scalar (no rows) falls back to "0", giving 0.
                return Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT NUM_DOC FROM " + headerTableName + " WHERE NUM_DOC=(SELECT MAX(NUM_DOC) FROM " + headerTableName + @");",ConnectionString) ?? "0");
            }
            catch (Exception ex)
            {
                throw new Exception("GetLastId: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies file names from dbFilesUploaded into the three attachment columns for rows that
        /// have a matching upload record; rows without one are left unchanged.
        /// </summary>
        public void FixAttachments()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");


                // The block code is the first run of digits in the header table name, so a name
                // whose first digits are 15 gives 15. A name with no digits makes the conversion
                // throw, and the exception is rewrapped below.
                var blockCode = Convert.ToInt32(Regex.Match(headerTableName, @"\d+").Value);

                // Each statement joins upload records on NUM_DOC = Enc_Det, the block code, and
                // Campo equal to the column name, so each attachment column only takes uploads
                // recorded for that same column. The three statements are independent; a failure
                // in one stops the later ones, with no rollback of earlier ones.
                SqlHelper.ExecuteNonQuery(
                    $@"update {headerTableName} set {nameof(CLS_Notificacion_Info.AvisoNotificacionFile)}=f.[FileName]
                                from {headerTableName} n
                                inner
                                join dbFilesUploaded f
                                on n.NUM_DOC = f.Enc_Det and f.Cve_Bloq = {blockCode} and Campo = '{nameof(CLS_Notificacion_Info.AvisoNotificacionFile)}'",ConnectionString);

                SqlHelper.ExecuteNonQuery(
                    $@"update {headerTableName} set {nameof(CLS_Notificacion_Info.ActoAdministrativoFile)}=f.[FileName]
                                from {headerTableName} n
                                inner
                                join dbFilesUploaded f
                                on n.NUM_DOC = f.Enc_Det and f.Cve_Bloq = {blockCode} and Campo = '{nameof(CLS_Notificacion_Info.ActoAdministrativoFile)}'",ConnectionString);

                SqlHelper.ExecuteNonQuery(
                    $@"update {headerTableName} set {nameof(CLS_Notificacion_Info.AcuseNotificacionFile)}=f.[FileName]
                                from {headerTableName} n
                                inner
                                join dbFilesUploaded f
                                on n.NUM_DOC = f.Enc_Det and f.Cve_Bloq = {blockCode} and Campo = '{nameof(CLS_Notificacion_Info.AcuseNotificacionFile)}'",ConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception("FixAttachments: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts unread live notifications per priority, returned as (Alta, Media, Baja).
        /// </summary>
        public (int Alta, int Media, int Baja) GetCountNotifications()
        {
            try
            {
                if (string.IsNullOrEmpty(headerTableName))
                    throw new Exception($"No encontré la tabla de encabezado del book [{BookName}] ");   

                // An aggregate with no GROUP BY always yields one row; with no unread rows the
                // SUMs are NULL, which the DBNull checks below turn into zeros.
                var dt = SqlHelper.ExecuteDatatable(@"select SUM(iif(Prioridad=0,1,0)) as Baja,SUM(iif(Prioridad=1,1,0)) as Media,SUM(iif(Prioridad=2,1,0)) as Alta from " + headerTableName + @" where NUM_DOC>0 and Leido=0 ",ConnectionString);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return (0, 0, 0);
                }

                var row = dt.Rows[0];
                var cBaja = 0;
                var cMedia = 0;
                var cAlta = 0;
                // Each column is read by alias; a DBNull leaves the count at 0.
                if (row["Baja"] != DBNull.Value)
                    cBaja = Convert.ToInt32(row["Baja"]);                
                if (row["Media"] != DBNull.Value)
                    cMedia = Convert.ToInt32(row["Media"]);                
                if (row["Alta"] != DBNull.Value)
                    cAlta = Convert.ToInt32(row["Alta"]);                



                // The tuple order is the reverse of the SELECT column order: with unread rows at
                // priorities 2, 2 and 0, the result is (2, 0, 1).
                return (cAlta, cMedia, cBaja);
            }
            catch (Exception ex)
            {
                throw new Exception("GetCountNotifications: " + ex.Message);
            }
        }
    }
}
