/*
 * Builds a SQL Server CREATE TABLE statement from a DataTable's columns and runs it on a
 * connection, inside a transaction when one is set. GetCreateSQL produces the text. It maps each
 * column's CLR type through SQLGetType and picks key columns either from explicit ordinals or from
 * columns flagged Unique. The statement is wrapped in an existence check, so a table that already
 * exists is left alone. SaveTableOnDB chains the pieces in one ReadCommitted transaction: drop any
 * existing table, create it, bulk copy the rows, then commit, or roll back on any failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace BuzonTributarioCore.DataLayer
{
    public class CLS_SqlTableCreator
    {
        #region PROPIEDADES

        /// <summary>
        /// Create runs its command on this connection without opening it, so the caller must open
        /// it first.
        /// </summary>
        private SqlConnection _connection;
        public SqlConnection Connection { get => _connection; set => _connection = value; }

        /// <summary>
        /// Used only while it and its Connection are non-null; a transaction that has already been
        /// committed or rolled back reports a null Connection, so the command then runs without it.
        /// </summary>
        private SqlTransaction _transaction;
        public SqlTransaction Transaction { get => _transaction; set => _transaction = value; }

        /// <summary>
        /// When empty at Create time, it is filled from the schema's TableName and kept, so later
        /// Create calls on the same instance reuse the first name.
        /// </summary>
        private string _tableName;
        public string TableName { get => _tableName; set => _tableName = value; }

        #endregion

        #region CONSTRUCTOR E INICIALIZACION

        /// <summary>
        /// Leaves Connection null; it must be assigned before Create is called.
        /// </summary>
        public CLS_SqlTableCreator()
        {
        }
        public CLS_SqlTableCreator(SqlConnection connection)
            : this(connection, null)
        {
        }
        public CLS_SqlTableCreator(SqlConnection connection, SqlTransaction transaction)
        {
            _connection = connection;
            _transaction = transaction;
        }

        #endregion
       
        #region METODOS PUBLICOS

        public object Create(DataTable schema)
        {
            return Create(schema, null);
        }
        /// <summary>
        /// primaryKeys are ordinals into schema.Columns; null or empty falls back to the columns
        /// flagged Unique.
        /// </summary>
        public object Create(DataTable schema, int[] primaryKeys)
        {
            if (string.IsNullOrEmpty(_tableName))
            {
                _tableName = schema.TableName;
            }
            string strSQL = GetCreateSQL(_tableName, schema, primaryKeys);
            SqlCommand comando;
            if (_transaction != null && _transaction.Connection != null)
            {
                comando = new SqlCommand(strSQL, _connection, _transaction);
            }
            else
            {
                comando = new SqlCommand(strSQL, _connection);
            }
            // Returns the boxed result of ExecuteNonQuery, which for a CREATE TABLE statement is
            // -1 rather than a row count.
            return comando.ExecuteNonQuery();
        }
        /// <summary>
        /// Example: table "T" with Id (Int32, not nullable, AutoIncrement) and Name (String,
        /// MaxLength 50), keys {0}, gives "if not exists (...) CREATE TABLE [T] ([Id] INT NOT NULL
        /// IDENTITY(1, 1), [Name] VARCHAR(50) , CONSTRAINT PK_T PRIMARY KEY CLUSTERED (Id))",
        /// spread over several lines.
        /// </summary>
        public static string GetCreateSQL(string tableName, DataTable schema, int[] primaryKeys)
        {
            string sql = "\nCREATE TABLE [" + tableName + "] (\n";
            foreach (DataColumn column in schema.Columns)
            {
                sql += "\t[" + column.ColumnName.ToString() + "] " + SQLGetType(column);
                if (column.AllowDBNull == false)
                {
                    sql += " NOT NULL";
                }
                if (column.AutoIncrement == true)
                {
                    sql += " IDENTITY(1, 1)";
                }
                sql += ",\n";
            }
            // Strips the ",\n" left after the last column. The constraint clause therefore starts
            // with its own comma.
            sql = sql.TrimEnd(new char[] { ',', '\n' }) + "\n";
            string primaryKeyStatement = ", CONSTRAINT PK_" + tableName + " PRIMARY KEY CLUSTERED (";
            bool hasPrimaryKey = primaryKeys != null && primaryKeys.Length > 0;
            if (hasPrimaryKey)
            {
                foreach (int key in primaryKeys)
                {
                    primaryKeyStatement += schema.Columns[key].ColumnName.ToString() + ", ";
                }
            }
            else
            {
                // Every Unique column becomes part of the key. If there are none, the joined
                // string is empty, hasPrimaryKey turns false and the constraint is left out.
                var arr = GetPrimaryKeys(schema);
                string strArr = string.Join(", ", arr);
                primaryKeyStatement += strArr;
                hasPrimaryKey = strArr.Length > 0;
            }
            // Removes the trailing ", " that the ordinal loop leaves after the last key name
            // before closing the parenthesis.
            primaryKeyStatement = primaryKeyStatement.TrimEnd(new char[] { ',', ' ', '\n' }) + ")\n";
            if (hasPrimaryKey)
            {
                sql += primaryKeyStatement;
            }
            sql += ")";
            var builder = new StringBuilder();
            // The check looks for a user table (xtype 'U') of that name in sysobjects, so running
            // the script against an existing table skips the CREATE instead of raising an error.
            builder.AppendLine("if not exists (select * from sysobjects where name='"+tableName + "' and xtype='U') " + sql);
            return builder.ToString();
        }
        /// <summary>
        /// Collects the names of the columns flagged Unique, in column order; two such columns
        /// produce a two-column key.
        /// </summary>
        public static string[] GetPrimaryKeys(DataTable schema)
        {
            List<string> primaryKeys = new List<string>();
            foreach (DataColumn column in schema.Columns)
            {
                if (column.Unique)
                {
                    primaryKeys.Add(column.ColumnName.ToString());
                }
            }
            return primaryKeys.ToArray();
        }
        /// <summary>
        /// The type is matched on its ToString, so a Type argument yields its full name, such as
        /// "System.String". Double and Single both become REAL.
        /// </summary>
        public static string SQLGetType(object type, int columnSize, int numericPrecision, int numericScale)
        {
            switch (type.ToString())
            {
                case "System.String":
                    // A size of -1 (no MaxLength set on the DataColumn) becomes VARCHAR(MAX).
                    // Above 8000 it becomes VARCHAR(MAX). Otherwise the size is used as is, so 50
                    // gives VARCHAR(50).
                    return "VARCHAR(" + (columnSize == -1 ? "MAX" : columnSize > 8000 ? "MAX" : columnSize.ToString()) + ")";
                case "System.Decimal":
                    // Any positive scale maps to DECIMAL of that precision and scale. With scale 0,
                    // a precision above 10 gives BIGINT and anything else gives INT.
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
                // Any other type, for example System.Byte[] or System.Char, stops table creation
                // with this exception.
                default:
                    throw new Exception(type.ToString() + " not implemented.");
            }
        }
        public static string SQLGetType(DataColumn column)
        {
            // Passes precision 10 and scale 2, so a Decimal column always takes the scale > 0
            // branch and becomes DECIMAL(10,2).
            return SQLGetType(column.DataType, column.MaxLength, 10, 2);
        }
        /// <summary>
        /// Recreates a table named after the DataTable and fills it with the DataTable's rows,
        /// using the global system connection string.
        /// </summary>
        public static  void SaveTableOnDB(DataTable table)
        {
            var connection = new SqlConnection(LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString);

            connection.Open();
            // Open and BeginTransaction run before the try, so a failure here propagates unwrapped
            // and without a rollback.
            var transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);
            var tableCreador = new CLS_SqlTableCreator(connection, transaction); // basado en info del datatable

            try
            {
                if (string.IsNullOrEmpty(table.TableName))
                    throw new Exception("El data table recibido debería tener un nombre asignado (TableName).");

                // primero, eliminar la tabla si existe
                LORVAVEX.EVRERA.DataAccess.SqlHelper.ExecuteNonQuery(("IF OBJECT_ID('dbo." + table.TableName + "', 'U') IS NOT NULL Drop table " + table.TableName + ";"), connection, transaction, 0);

                // luego, crear la nueva tabla temporal
                tableCreador.Create(table);

                // usar SqlBulkCopy para el registro masivo, segun la transaccion actual
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.KeepIdentity, transaction))
                {
                    // The timeout is 600 seconds for the whole copy. KeepIdentity writes the
                    // DataTable's own values into IDENTITY columns instead of letting the server
                    // number them.
                    bulkCopy.BulkCopyTimeout = 600;
                    // Matches the table just created, because the fresh creator took its name from
                    // table.TableName.
                    bulkCopy.DestinationTableName = table.TableName;
                    bulkCopy.WriteToServer(table);
                }

                transaction.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back the drop, the create and any copied rows together. Only the original
                // message survives, prefixed with "SaveTableOnDB: ".
                transaction.Rollback();

                throw new Exception(string.Format("SaveTableOnDB: {0}", ex.Message));
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is always closed.
                connection.Close();
                connection.Dispose();
            }
        }

        #endregion
    }
}
