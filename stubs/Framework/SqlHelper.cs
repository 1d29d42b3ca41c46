// Stand-in for the framework's SqlHelper (SQL Server data access): runs the given T-SQL on SQLite through Mono.Data.Sqlite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataAccess;

namespace LORVAVEX.EVRERA.DataAccess
{
    /// <summary>
    /// A SQL Server connection string keeps its form; its database name ("database=" or "Initial Catalog=") picks the
    /// file &lt;name&gt;.db in the working folder. A three-part name [Db].dbo.table reaches that other file.
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>While set, every call on one of its databases runs inside its connection and transaction.</summary>
        public static CLS_CHKConnections CHKConnections { get; set; }

        static SqlHelper()
        {
            foreach (Type t in typeof(TSqlFunctions).GetNestedTypes()) SqliteFunction.RegisterFunction(t);
        }

        public static string DatabaseName(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            foreach (string key in new[] { "database", "initial catalog" })
                if (builder.TryGetValue(key, out object name) && !string.IsNullOrWhiteSpace(name?.ToString())) return name.ToString().Trim();
            return null;
        }

        public static string DatabaseFile(string database) => Path.Combine(Environment.CurrentDirectory, database + ".db");

        /// <summary>
        /// Opening a connection creates a missing database file, so a connection string naming a
        /// database that does not exist still returns true here. SQL Server would instead refuse
        /// the login to an unknown database.
        /// </summary>
        public static bool VerifyDatabaseConnection(string connectionString)
        {
            try
            {
                using (var connection = Open(connectionString)) return connection.State == ConnectionState.Open;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static DataTable ExecuteDatatable(string sql, string connectionString) => ExecuteDatatable(sql, null, connectionString, 0);

        public static DataTable ExecuteDatatable(string sql, Hashtable parameters, string connectionString, int commandTimeout)
        {
            DataTable result = null;
            Run(sql, parameters, connectionString, command =>
            {
                using (var reader = command.ExecuteReader())
                    if (reader.FieldCount > 0 && result == null) result = Load(reader, command.CommandText);
            });
            return result ?? new DataTable();
        }

        public static object ExecuteScalar(string sql, string connectionString) => ExecuteScalar(sql, null, connectionString);

        public static object ExecuteScalar(string sql, Hashtable parameters, string connectionString)
        {
            object result = null;
            bool found = false;
            Run(sql, parameters, connectionString, command =>
            {
                using (var reader = command.ExecuteReader())
                    if (!found && reader.FieldCount > 0)
                    {
                        found = true;
                        if (reader.Read() && !reader.IsDBNull(0)) result = reader.GetValue(0);
                    }
            });
            return result;
        }

        public static int ExecuteNonQuery(string sql, string connectionString) => ExecuteNonQuery(sql, null, connectionString);

        public static int ExecuteNonQuery(string sql, Hashtable parameters, string connectionString)
        {
            int rows = 0;
            Run(sql, parameters, connectionString, command => rows += Math.Max(0, command.ExecuteNonQuery()));
            return rows;
        }

        /// <summary>Hands on to SQL Server itself: the caller brings its own SqlClient connection.</summary>
        public static int ExecuteNonQuery(string sql, SqlConnection connection, SqlTransaction transaction, int commandTimeout)
        {
            using (var command = new SqlCommand(sql, connection, transaction) { CommandTimeout = commandTimeout })
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// A stored procedure is a script &lt;name&gt;.sql in the Procedures folder beside the program; its parameters are
        /// bound by name, one the caller leaves out is NULL (as an optional T-SQL parameter). The value of the script's first result is returned.
        /// </summary>
        public static object ExecuteStoredProcedure(string procedure, Hashtable parameters, string connectionString)
            => ExecuteScalar(ProcedureScript(procedure, ref parameters), parameters, connectionString);

        public static DataTable GetTableFromStoredProcedure(string procedure, Hashtable parameters, string connectionString)
            => ExecuteDatatable(ProcedureScript(procedure, ref parameters), parameters, connectionString, 0);

        private static string ProcedureScript(string procedure, ref Hashtable parameters)
        {
            string name = Regex.Replace(procedure ?? "", @"^.*[\.\]]\[?|\]$", "");
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Procedures", name + ".sql");
            if (!File.Exists(path)) throw new Exception($"Could not find stored procedure '{procedure}'.");
            string script = File.ReadAllText(path);
            parameters = new Hashtable(parameters ?? new Hashtable(), StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(script, @"@\w+"))
                if (!parameters.ContainsKey(m.Value) && !parameters.ContainsKey(m.Value.Substring(1))) parameters[m.Value] = null;
            return script;
        }

        /// <summary>Opens a connection to the database file the connection string names, with the T-SQL helpers in place.</summary>
        public static SqliteConnection Open(string connectionString)
        {
            string database = DatabaseName(connectionString);
            if (string.IsNullOrEmpty(database)) throw new Exception("La cadena de conexión no indica la base de datos.");
            bool created = !File.Exists(DatabaseFile(database));
            var connection = new SqliteConnection($"Data Source={DatabaseFile(database)};Version=3;Default Timeout=30");
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "PRAGMA busy_timeout = 30000; " + TSqlTranslator.SchemaViews + (created ? SemaforoSchema(database) : "");
                command.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>The semáforo stand-in's tables (Semaforo.sql beside the program) for the database Config\configServerSemaforo.xml names.</summary>
        private static string SemaforoSchema(string database)
        {
            string settings = Path.Combine(Environment.CurrentDirectory, "Config", "configServerSemaforo.xml");
            return File.Exists(settings) && Regex.IsMatch(File.ReadAllText(settings), $@"<DataBase>\s*{Regex.Escape(database)}\s*</DataBase>", RegexOptions.IgnoreCase)
                ? File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Semaforo.sql")) : "";
        }

        private static void Run(string sql, Hashtable parameters, string connectionString, Action<SqliteCommand> execute)
        {
            string file = DatabaseFile(DatabaseName(connectionString) ?? "");
            SqliteTransaction transaction = CHKConnections?.TransactionFor(file);
            SqliteConnection connection = transaction?.Connection ?? Open(connectionString);
            var values = parameters == null ? new Hashtable() : new Hashtable(parameters);
            SqliteCommand Command(string text)
            {
                var command = new SqliteCommand(text, connection, transaction);
                foreach (DictionaryEntry p in values)
                {
                    string name = p.Key.ToString();
                    if (!Regex.IsMatch(text, "@" + Regex.Escape(name.TrimStart('@')) + @"\b", RegexOptions.IgnoreCase)) continue;
                    command.Parameters.Add(new SqliteParameter(name.StartsWith("@") ? name : "@" + name, ToDbValue(p.Value)));
                }
                return command;
            }
            bool skip = false;
            try
            {
                foreach (string statement in TSqlTranslator.Translate(sql, out List<string> databases))
                {
                    foreach (string database in databases) Attach(connection, database);
                    if (TSqlTranslator.TryAlterColumn(statement, out string table, out string column, out string type))
                    {
                        AlterColumn(connection, transaction, table, column, type);
                        continue;
                    }
                    // A batch's variables (DECLARE @v [= x], SELECT @v = …) are parameters whose values it sets; IF c BEGIN … END skips on false.
                    Match control = Regex.Match(statement, @"^\s*(?:(END)|IF\s+(.+?)\s+BEGIN|DECLARE\s+(@\w+)\s+\S+?(?:\s*=\s*(.+?))?|SELECT\s+(@\w+)\s*=\s*(.+?))\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (skip && !control.Groups[1].Success) continue;
                    if (control.Success)
                    {
                        string variable = control.Groups[3].Success ? control.Groups[3].Value : control.Groups[5].Value;
                        string expression = control.Groups[2].Success ? $"CASE WHEN {control.Groups[2].Value} THEN 1 ELSE 0 END" : control.Groups[4].Value + control.Groups[6].Value;
                        if (control.Groups[3].Success) values[variable] = DBNull.Value;
                        skip = false;
                        if (expression.Length > 0)
                            using (var command = Command("SELECT " + expression))
                            using (var reader = command.ExecuteReader())
                                while (reader.Read())
                                    if (control.Groups[2].Success) skip = Convert.ToInt32(reader.GetValue(0)) == 0;
                                    else values[variable] = reader.GetValue(0);
                        continue;
                    }
                    using (var command = Command(statement)) execute(command);
                }
            }
            finally
            {
                if (transaction == null) connection.Dispose();
            }
        }

        public static object ToDbValue(object value)
        {
            if (value == null) return DBNull.Value;
            // Dates are stored as text to the whole second, so milliseconds are lost, unlike SQL
            // Server's datetime, which keeps them to about 3 ms.
            if (value is DateTime date) return date.ToString("yyyy-MM-dd HH:mm:ss");
            if (value is bool flag) return flag ? 1 : 0;
            return value;
        }

        private static void Attach(SqliteConnection connection, string database)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM pragma_database_list WHERE name = @name";
                command.Parameters.Add(new SqliteParameter("@name", database));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0) return;
                if (!File.Exists(DatabaseFile(database))) Open("Database=" + database).Dispose();   // created as when opened itself
                command.CommandText = $"ATTACH DATABASE @file AS [{database}]";
                command.Parameters.Add(new SqliteParameter("@file", DatabaseFile(database)));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>SQLite can't change a column's type in place: the table is rebuilt with the new type.</summary>
        private static void AlterColumn(SqliteConnection connection, SqliteTransaction transaction, string table, string column, string type)
        {
            using (var command = new SqliteCommand("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @name COLLATE NOCASE", connection, transaction))
            {
                command.Parameters.Add(new SqliteParameter("@name", table));
                string create = command.ExecuteScalar() as string ?? throw new Exception($"Invalid object name '{table}'.");
                string altered = Regex.Replace(create, $@"(\[?{Regex.Escape(column)}\]?\s+)[A-Z]+(\s*\([^)]*\))?", m => m.Groups[1].Value + type, RegexOptions.IgnoreCase);
                if (altered == create) return;
                string copy = table + "_alter";
                command.Parameters.Clear();
                // Unlike SQL Server's ALTER COLUMN, the rebuilt table keeps none of the old
                // table's indexes or triggers. DROP TABLE removes them, and only the CREATE TABLE
                // text is copied.
                command.CommandText = $"{Regex.Replace(altered, @"^CREATE TABLE\s+(IF NOT EXISTS\s+)?[\[""]?\w+[\]""]?", "CREATE TABLE [" + copy + "]", RegexOptions.IgnoreCase)}; " +
                                      $"INSERT INTO [{copy}] SELECT * FROM [{table}]; DROP TABLE [{table}]; ALTER TABLE [{copy}] RENAME TO [{table}];";
                command.ExecuteNonQuery();
            }
        }

        private static readonly Dictionary<string, Type> CastTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase) { { "FLOAT", typeof(double) }, { "BIT", typeof(bool) } };

        private static DataTable Load(IDataReader reader, string sql = "")
        {
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var values = new object[reader.FieldCount];
                for (int i = 0; i < values.Length; i++)
                {
                    try { values[i] = reader.GetValue(i); }
                    catch (Exception) { values[i] = ((SqliteDataReader)reader).GetString(i); }
                }
                rows.Add(values);
            }
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                while (table.Columns.Contains(name)) name += "1";
                Type type;
                try { type = reader.GetFieldType(i) ?? typeof(object); } catch (Exception) { type = typeof(object); }
                // A column without a declared type (an expression) takes the type of its CAST(… AS type), as SQL Server gives it.
                Match cast = Regex.Match(sql, $@"\bAS\s+(\w+)\s*\)\s*(?:AS\s+)?\[?{Regex.Escape(name)}\]?(?!\w)", RegexOptions.IgnoreCase);
                if (type == typeof(object) && cast.Success && CastTypes.TryGetValue(cast.Groups[1].Value, out Type castType)) type = castType;
                else if (rows.Any(r => r[i] != DBNull.Value && !type.IsInstanceOfType(r[i])))
                    type = rows.Select(r => r[i]).Where(v => v != DBNull.Value).Select(v => v.GetType()).Distinct().Count() == 1 ? rows.First(r => r[i] != DBNull.Value)[i].GetType() : typeof(object);
                table.Columns.Add(name, type);
            }
            foreach (object[] values in rows) table.Rows.Add(values);
            return table;
        }
    }
}
