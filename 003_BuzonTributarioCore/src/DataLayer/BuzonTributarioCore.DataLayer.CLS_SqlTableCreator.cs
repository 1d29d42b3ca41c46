/*
 * Builds a CREATE TABLE statement from a DataTable's columns and runs it on a SqlConnection,
 * optionally inside a SqlTransaction. Create settles the table name, either the TableName property
 * or else the schema's own name, and gets the text from GetCreateSQL. GetCreateSQL maps each
 * column through SQLGetType and adds a clustered primary key taken from the given column indexes
 * or from Unique columns. SaveTableOnDB chains these steps in one transaction on its own
 * connection: it drops any table of the same name, creates it again and bulk-copies the rows,
 * rolling everything back if any step fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.EVRERA.DataAccess;
using System.Text;

namespace BuzonTributarioCore.DataLayer
{
    public class CLS_SqlTableCreator
    {
        /// <summary>
        /// The instance methods never open or close this connection, so it must already be open
        /// when Create runs.
        /// </summary>
        private SqlConnection _connection;
        private SqlTransaction _transaction;
        private string _tableName;

        public SqlConnection Connection
        {
            get { return _connection; }
            set { _connection = value; }
        }
        public SqlTransaction Transaction
        {
            get { return _transaction; }
            set { _transaction = value; }
        }
        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }


        public CLS_SqlTableCreator() { }
        public CLS_SqlTableCreator(SqlConnection connection)
            : this(connection, null) { }
        /// <summary>
        /// The transaction may be null, in which case Create runs the command without one.
        /// </summary>
        public CLS_SqlTableCreator(SqlConnection connection, SqlTransaction transaction)
        {
            _connection = connection;
            _transaction = transaction;
        }


        public Object Create(DataTable schema)
        {
            return Create(schema, null);
        }
        /// <summary>
        /// When TableName is empty it takes the schema's name and keeps it, so a later call with
        /// another schema reuses the first name.
        /// </summary>
        public Object Create(DataTable schema, int[] primaryKeys)
        {
            if (string.IsNullOrEmpty(_tableName))
            {
                _tableName = schema.TableName;
            }
            string sql = GetCreateSQL(_tableName, schema, primaryKeys);
            SqlCommand command;
            // After Commit or Rollback a SqlTransaction's Connection is null, so a finished
            // transaction is ignored and the command runs outside it.
            if (_transaction != null && _transaction.Connection != null)
            {
                command = new SqlCommand(sql, _connection, _transaction);
            }
            else
            {
                command = new SqlCommand(sql, _connection);
            }
            // Returns the ExecuteNonQuery row count, boxed as object.
            return command.ExecuteNonQuery();
        }



        public static string GetCreateSQL(string tableName, DataTable schema, int[] primaryKeys)
        {
            // Brackets are doubled for the [name] form and quotes for the literal in the
            // sysobjects check, so a]b becomes [a]]b].
            string quotedTableName = (tableName ?? string.Empty).Replace("]", "]]");
            string literalTableName = (tableName ?? string.Empty).Replace("'", "''");
            string sql = "\nCREATE TABLE [" + quotedTableName + "] (\n";
            foreach (DataColumn column in schema.Columns)
            {
                sql += "\t[" + column.ColumnName.ToString().Replace("]", "]]") + "] " + SQLGetType(column);
                if (column.AllowDBNull == false)
                    sql += " NOT NULL";
                if (column.AutoIncrement)
                    sql += " IDENTITY(1, 1)";
                sql += ",\n";
            }
            // Removes the last ",\n" and then adds one "\n" back, so the final column line ends
            // cleanly before the constraint or the closing parenthesis.
            sql = sql.TrimEnd(new char[] { ',', '\n' }) + "\n";

            // Primary Keys

            string primaryKeySQLSentence = ", CONSTRAINT [PK_" + quotedTableName + "] PRIMARY KEY CLUSTERED (";
            // Explicit indexes take priority over Unique columns. They are positions in
            // schema.Columns and must be in range for the indexer.
            bool addPrimaryKey = primaryKeys != null && primaryKeys.Length > 0;
            if (addPrimaryKey)
            {
                foreach (int index in primaryKeys)
                {
                    primaryKeySQLSentence += "[" + schema.Columns[index].ColumnName.Replace("]", "]]") + "], ";
                }
            }
            else
            {
                // Names from GetPrimaryKeys are joined as they are, without brackets or escaping.
                string jionedPKs = string.Join(", ", GetPrimaryKeys(schema));
                primaryKeySQLSentence += jionedPKs;
                addPrimaryKey = jionedPKs.Length > 0;
            }
            // Trimming drops the trailing ", " left by the loop: indexes {0,2} over Id, Name, Rfc
            // give "PRIMARY KEY CLUSTERED ([Id], [Rfc])".
            primaryKeySQLSentence = primaryKeySQLSentence.TrimEnd(new char[] { ',', ' ', '\n' }) + ")\n";
            // With no indexes and no Unique column the constraint is left out, and the table gets
            // no primary key.
            if (addPrimaryKey)
            {
                sql += primaryKeySQLSentence;
            }
            sql += ")";


            StringBuilder sb = new StringBuilder();
            // The CREATE runs only when sysobjects has no user table ('U') of that name, so Create
            // on an existing table does nothing and does not fail.
            sb.AppendLine("if not exists (select * from sysobjects where name='" + literalTableName + "' and xtype='U') " + sql);

            return sb.ToString();
        }
        /// <summary>
        /// Lists the names of every column whose Unique flag is set, in column order, and returns
        /// an empty array when there are none.
        /// </summary>
        public static string[] GetPrimaryKeys(DataTable schema)
        {
            System.Collections.Generic.List<string> usuniquelist = new System.Collections.Generic.List<string>();
            foreach (DataColumn column in schema.Columns)
            {
                if (column.Unique)
                {
                    usuniquelist.Add(column.ColumnName.ToString());
                }
            }
            return usuniquelist.ToArray();
        }

        /// <summary>
        /// Maps a CLR type name to a SQL Server type. Double and Single both become REAL, and Int16
        /// becomes INT. Any type not listed, such as System.Byte[], throws.
        /// </summary>
        public static string SQLGetType(Object type, int columnSize, int numericPrecision, int numericScale)
        {
            switch (type.ToString())
            {
                case "System.String":
                    // DataColumn.MaxLength is -1 when unset, which gives VARCHAR(MAX). A length of
                    // 50 gives VARCHAR(50), and 9000 gives VARCHAR(MAX).
                    return "VARCHAR(" + (columnSize == -1 ? "MAX" : columnSize > 8000 ? "MAX" : columnSize.ToString()) + ")";
                // With scale 0, precision 18 gives BIGINT and precision 8 gives INT.
                case "System.Decimal":
                    if (numericScale > 0)
                        return "DECIMAL(" + numericPrecision + "," + numericScale + ")";
                    else if (numericPrecision > 10)
                        return "BIGINT";
                    else
                        return "INT";
                case "System.Double":
                case "System.Single":
                    return "REAL";
                case "System.Int64":
                    return "BIGINT";
                case "System.Int16":
                case "System.Int32":
                    return "INT";
                case "System.DateTime":
                    return "DATETIME";
                case "System.Boolean":
                    return "BIT";
                case "System.Byte":
                    return "TINYINT";
                case "System.Guid":
                    return "UNIQUEIDENTIFIER";
                default:
                    throw new Exception(type.ToString() + " not implemented.");
            }
        }

        public static string SQLGetType(DataColumn column)
        {
            // Precision and scale are fixed at 10 and 2, so every Decimal column takes the scale >
            // 0 branch and becomes DECIMAL(10,2).
            return SQLGetType(column.DataType, column.MaxLength, 10, 2);
        }







        /// <summary>
        /// The table must have a TableName. Any existing dbo table of that name is dropped, so its
        /// earlier rows are lost before the new schema and rows are written.
        /// </summary>
        public static void SaveTableOnDB(DataTable table)
        {

            SqlConnection connection = new SqlConnection(CONFIG.SystemConnectionString);
            connection.Open();
            SqlTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
            BuzonTributarioCore.DataLayer.CLS_SqlTableCreator ct = new DataLayer.CLS_SqlTableCreator(connection, transaction);
            try
            {
                if (string.IsNullOrEmpty(table.TableName))
                {
                    throw new Exception("El data table recibido debería tener un nombre asignado (TableName).");
                }

                // OBJECT_ID gets the quote-escaped name as a literal, and DROP gets the
                // bracket-quoted identifier.
                string sqlSentence = "IF OBJECT_ID('dbo." + table.TableName.Replace("'", "''") + "', 'U') IS NOT NULL Drop table [" + table.TableName.Replace("]", "]]") + "];";

                SqlHelper.ExecuteNonQuery(sqlSentence, connection, transaction, 0);
                // TableName is unset on ct, so Create uses table.TableName and runs inside the
                // same transaction as the drop.
                ct.Create(table);

                // KeepIdentity writes the DataTable's own values into IDENTITY columns instead of
                // letting the server number them. The timeout is 600 seconds.
                using (SqlBulkCopy s = new SqlBulkCopy(connection, SqlBulkCopyOptions.KeepIdentity, transaction))
                {
                    s.BulkCopyTimeout = 600;
                    s.DestinationTableName = table.TableName;
                    s.WriteToServer(table);
                }
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // Rollback undoes the drop, create and copy together. The new exception carries
                // only the original message, prefixed with "SaveTableOnDB:".
                transaction.Rollback();
                throw new Exception($"SaveTableOnDB: {ex.Message}");
            }
            finally
            {
                // The connection is closed and disposed in finally, on both the success and the
                // failure path.
                connection.Close();
                connection.Dispose();
            }
        }

    }
}
