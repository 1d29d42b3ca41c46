/*
 * Reads and writes declaration-obligation records stored in the book named by BookName, whose
 * header table name is looked up through CLS_MAESTRA when an instance is built. Insert and Update
 * hand field lists to the shared Functions book helpers, while deletes and reads run SQL directly
 * against that header table, using NUM_DOC as the record key. Deletion is logical: a positive
 * NUM_DOC is turned negative, and the list and lookup-by-operation reads only accept NUM_DOC > 0,
 * so deleted rows drop out of them. Every data method catches failures and rethrows a plain
 * Exception whose message is prefixed with the method's name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.EVRERA.DataAccess;
using static LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

namespace BuzonTributarioCore.DataLayer
{
    public class CLS_DeclaracionObligacion_DAL
    {
        #region Campos

        /// <summary>
        /// Set only when a non-empty connection string reaches a constructor, and used there to
        /// resolve the table names.
        /// </summary>
        private CLS_MAESTRA maestraDal = null;

        #endregion

        #region Constantes

        /// <summary>
        /// The same book key goes to the table-name lookups and to
        /// Functions.InsertinBook/UpdateinBook, so the direct SQL and the helper calls address the
        /// same book.
        /// </summary>
        public const string BookName = "BTDeclaracionObligaciones";

        #endregion

        #region propiedades

        /// <summary>
        /// Stays null if the constructor got an empty string; setting it later does not re-resolve
        /// the table names, which are fixed at construction.
        /// </summary>
        public string ConnectionString { get; set; }
        
        #endregion

        #region Propiedades internas

        /// <summary>
        /// Readonly and resolved only in a constructor; when null or empty, every delete and read
        /// method throws the book-not-found message before building SQL, while Insert and Update do
        /// not check it.
        /// </summary>
        private readonly string headerTableName = null;
        private readonly string detailTableName = null;

        #endregion

        #region Constructores

        /// <summary>
        /// Takes the system-wide connection string from CONFIG; if that is empty, the instance
        /// keeps no connection and no table names, so later reads and deletes fail with the
        /// book-not-found message.
        /// </summary>
        public CLS_DeclaracionObligacion_DAL()
        {
            if (!string.IsNullOrEmpty(CONFIG.SystemConnectionString))
            {
                this.ConnectionString = CONFIG.SystemConnectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                this.headerTableName = maestraDal.GetHeaderTableName(BookName);
                this.detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }

        /// <summary>
        /// Resolves the table names the same way as the parameterless constructor, but from a
        /// caller-supplied string; a null or empty one leaves the same unconfigured state.
        /// </summary>
        public CLS_DeclaracionObligacion_DAL(string connectionString)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                this.ConnectionString = connectionString;
                maestraDal = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                this.headerTableName = maestraDal.GetHeaderTableName(BookName);
                this.detailTableName = maestraDal.GetDetailTableName(BookName);
            }
        }
        #endregion

        #region Create

        /// <summary>
        /// Sends the five data columns to Functions.InsertinBook as typed field values; Id is not
        /// sent, and the helper's int result is returned unchanged.
        /// </summary>
        public  int Insert(EntityObjects.CLS_DeclaracionObligacion_Info DeclaracionDETInfo )
        {
            try
            {
                if (DeclaracionDETInfo == null) { throw new Exception("No se recibió parámetro para agregar."); }

                // Numeric properties are passed as their ToString() text tagged Decimal, so the
                // helper receives text plus a type tag rather than numbers.
                List<CLS_FieldValues> fvalues = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues("NoOperacion", DeclaracionDETInfo.NoOperacion.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Concepto", DeclaracionDETInfo.Concepto, ModEnums.FieldType.String),
                    new CLS_FieldValues("Archivo", DeclaracionDETInfo.Archivo, ModEnums.FieldType.String),
                    new CLS_FieldValues("SaldoFavor", DeclaracionDETInfo.SaldoFavor.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("SaldoCargo", DeclaracionDETInfo.SaldoCargo.ToString(), ModEnums.FieldType.Decimal)
                };
                    return Functions.InsertinBook(BookName, fvalues, null, ConnectionString);

            }
            catch (Exception ex)
            {
                // Only the inner message is carried over; the original exception is not attached
                // as InnerException.
                throw new Exception("Insert: " + ex.Message);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Builds the same field list as Insert and identifies the record by DeclaracionDETInfo.Id,
        /// which the DataRow reader fills from NUM_DOC.
        /// </summary>
        public int Update(EntityObjects.CLS_DeclaracionObligacion_Info DeclaracionDETInfo)
        {
            try
            {
                if (DeclaracionDETInfo == null) { throw new Exception("No se recibió parámetro para agregar."); }

                List<CLS_FieldValues> fvalues = new List<CLS_FieldValues>
                {
                    new CLS_FieldValues("NoOperacion", DeclaracionDETInfo.NoOperacion.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("Concepto", DeclaracionDETInfo.Concepto, ModEnums.FieldType.String),
                    new CLS_FieldValues("Archivo", DeclaracionDETInfo.Archivo, ModEnums.FieldType.String),
                    new CLS_FieldValues("SaldoFavor", DeclaracionDETInfo.SaldoFavor.ToString(), ModEnums.FieldType.Decimal),
                    new CLS_FieldValues("SaldoCargo", DeclaracionDETInfo.SaldoCargo.ToString(), ModEnums.FieldType.Decimal)
                };
                return Functions.UpdateinBook(BookName, fvalues, null, DeclaracionDETInfo.Id, ConnectionString);

            }
            catch (Exception ex)
            {
                throw new Exception("Update: " + ex.Message);
            }
        }


        #endregion

        #region Delete

        /// <summary>
        /// Eliminación lógica de todos los registros de declaración de obligaciones en bloque
        /// </summary>
        public int DeleteAll()
        {

            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception("No se encontró el book [BTDeclaracionObligaciones]");
                }


                // Negates NUM_DOC on every currently positive row and returns @@RowCount from the
                // same batch; for example, rows numbered 3 and 5 become -3 and -5 and the result
                // is 2. Rows already negative are left alone, so an immediate second call returns
                // 0.
                return Convert.ToInt32(
                        SqlHelper.ExecuteScalar(
                            string.Format(
                                "UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC > 0; SELECT @@RowCount ",
                                this.headerTableName),
                            this.ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteAll: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Logically deletes one record by negating its NUM_DOC: Id 7 becomes -7 and the call
        /// returns 1, while calling again with 7 or with an unknown Id returns 0. A negative Id
        /// such as -7 would match the deleted row and set it back to 7.
        /// </summary>
        public int DeleteLogic(int Id)
        {
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception("No se encontró el book [BTDeclaracionObligaciones]");
                }


                return Convert.ToInt32(
                        SqlHelper.ExecuteScalar(
                            string.Format(
                                "UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount ",
                                this.headerTableName, Id),
                            this.ConnectionString));
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteLogic: {0}", ex.Message));
            }
        }
        #endregion

        #region Read

        /// <summary>
        /// Matches NUM_DOC exactly, without the NUM_DOC &gt; 0 filter used by the other readers, so
        /// a record deleted from 7 is found with -7, not 7. Returns null when nothing matches;
        /// otherwise only the first row is mapped.
        /// </summary>
        public EntityObjects.CLS_DeclaracionObligacion_Info GetEntityObject(int Id)
        {
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception("No se encontró el book [BTDeclaracionObligaciones]");
                }


                DataTable dt = SqlHelper.ExecuteDatatable(string.Format("SELECT * FROM {0} WHERE NUM_DOC = {1};",
                    this.headerTableName, Id),
                    this.ConnectionString);

                if (dt != null && dt.Rows.Count > 0)
                {
                    return GetEntityObject(dt.Rows[0]);
                }

                return null;

            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }



        /// <summary>
        /// Finds the first active record (NUM_DOC &gt; 0) with the given operation number and
        /// concept, or returns null when none matches.
        /// </summary>
        public EntityObjects.CLS_DeclaracionObligacion_Info GetEntityObject(long NumeroOperacion, string Concepto)
        {
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception("No se encontró el book [BTDeclaracionObligaciones]");
                }


                // A null concept is searched as an empty string, and each single quote is doubled,
                // so A'B becomes A''B and stays one SQL string literal.
                DataTable dt = SqlHelper.ExecuteDatatable(
                    string.Format("SELECT * FROM {0} WHERE {1} = {2} AND {3} = '{4}' AND NUM_DOC > 0;",
                        this.headerTableName, "NoOperacion", NumeroOperacion, "Concepto", (Concepto ?? string.Empty).Replace("'", "''")),
                        this.ConnectionString);

                if (dt != null && dt.Rows.Count > 0)
                {
                    return GetEntityObject(dt.Rows[0]);
                }

                return null;

            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Maps one header row to an entity; each column is copied only when it is not DBNull, so a
        /// null column leaves that property as the new entity holds it. A missing column makes the
        /// indexer throw, which is rethrown with the GetEntityObject prefix.
        /// </summary>
        public EntityObjects.CLS_DeclaracionObligacion_Info GetEntityObject(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    var DeclaracionDETInfo = new EntityObjects.CLS_DeclaracionObligacion_Info();

                    if (row["NUM_DOC"] != DBNull.Value)
                    {
                        // NUM_DOC becomes Id, the key that Update and DeleteLogic act on; a
                        // logically deleted row yields a negative Id.
                        DeclaracionDETInfo.Id = Convert.ToInt32(row["NUM_DOC"]);
                    }

                    if (row["NoOperacion"] != DBNull.Value)
                    {
                        DeclaracionDETInfo.NoOperacion = Convert.ToInt64(row["NoOperacion"]);
                    }
                    if (row["Concepto"] != DBNull.Value)
                    {
                        DeclaracionDETInfo.Concepto = row["Concepto"].ToString();
                    }
                    if (row["Archivo"] != DBNull.Value)
                    {
                        DeclaracionDETInfo.Archivo = row["Archivo"].ToString();
                    }
                    if (row["SaldoFavor"] != DBNull.Value)
                    {
                        DeclaracionDETInfo.SaldoFavor = Convert.ToDecimal(row["SaldoFavor"]);
                    }
                    if (row["SaldoCargo"] != DBNull.Value)
                    {
                        DeclaracionDETInfo.SaldoCargo = Convert.ToDecimal(row["SaldoCargo"]);
                    }

                    return DeclaracionDETInfo;

                }
                else
                {
                    // Caught by the catch below and rethrown as a plain Exception, so callers see
                    // only the prefixed message.
                    throw new ArgumentNullException("El Valor del registro especificado está vació.");
                }


            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObject: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns all active records (NUM_DOC &gt; 0), or null rather than an empty list when none
        /// exist, so callers must check for null before iterating.
        /// </summary>
        public List<EntityObjects.CLS_DeclaracionObligacion_Info> GetEntityObjects()
        {
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

                var dt = SqlHelper.ExecuteDatatable("SELECT * FROM " + this.headerTableName + " WHERE NUM_DOC > 0;",
                    this.ConnectionString);

                List<EntityObjects.CLS_DeclaracionObligacion_Info> DeclaracionesInfo = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    DeclaracionesInfo = new List<EntityObjects.CLS_DeclaracionObligacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        // Each row goes through the DataRow overload; a failure there aborts the
                        // whole list, and the message gains a second prefix, as in
                        // "GetEntityObjects: GetEntityObject: ...".
                        DeclaracionesInfo.Add(GetEntityObject(row));
                    }
                }

                return DeclaracionesInfo;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }

        /// <summary>
        /// Works like the parameterless list but is limited to one NoOperacion; returns null when
        /// that operation has no active records.
        /// </summary>
        public List<EntityObjects.CLS_DeclaracionObligacion_Info> GetEntityObjects(long NumeroOperacion)
        {
            try
            {
                if (string.IsNullOrEmpty(this.headerTableName))
                {
                    throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
                }

                var dt = SqlHelper.ExecuteDatatable(
                    string.Format("SELECT * FROM {0} WHERE {1} = {2} AND NUM_DOC > 0;", this.headerTableName, "NoOperacion", NumeroOperacion),
                    this.ConnectionString);

                List<EntityObjects.CLS_DeclaracionObligacion_Info> DeclaracionesInfo = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    DeclaracionesInfo = new List<EntityObjects.CLS_DeclaracionObligacion_Info>();
                    foreach (DataRow row in dt.Rows)
                    {
                        DeclaracionesInfo.Add(GetEntityObject(row));
                    }
                }

                return DeclaracionesInfo;
            }
            catch (Exception ex)
            {
                throw new Exception("GetEntityObjects: " + ex.Message);
            }
        }


        #endregion
    }

}
