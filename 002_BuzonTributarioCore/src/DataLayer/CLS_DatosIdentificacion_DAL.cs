/*
 * Reads and writes identification records (RFC, situation and address columns) kept in the header
 * table of the book named by BookName. A constructor resolves that book's header and detail table
 * names through CLS_MAESTRA. The read and logical-delete methods then build SQL text against the
 * header table and run it through SqlHelper, while Insert and Update pass a column-to-value list
 * to the Functions book helpers. Deletion is logical: the row's NUM_DOC is negated, so queries
 * that filter on NUM_DOC > 0 skip it. Every public method rewraps failures in an Exception whose
 * message starts with a method label.
 */
using BuzonTributarioCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.GLOBAL;
using System;
using System.Collections.Generic;
using System.Data;

namespace BuzonTributarioCore.DataLayer
{
	/// <summary>
	/// Each instance is bound to one connection string at construction. If that string is empty,
	/// the table names stay null and the header-table checks in the read methods throw.
	/// </summary>
	public class CLS_DatosIdentificacion_DAL
	{
		#region Attributes

		/// <summary>
		/// The setter is public, but changing it later does not re-resolve the table names, which
		/// were looked up with the constructor's connection string.
		/// </summary>
		public string ConnectionString { get; set; }

		/// <summary>
		/// Used only by the constructors, to look up the table names for BookName.
		/// </summary>
		private CLS_MAESTRA maestraDal;

		/// <summary>
		/// Key passed to CLS_MAESTRA and to the Functions insert and update helpers; the read
		/// methods also put it in their not-found messages.
		/// </summary>
		public const string BookName = "BTDatosIdentificacion";
		/// <summary>
		/// Resolved once in a constructor and left null when no connection string is available; the
		/// read methods and DeleteLogic interpolate it directly into SQL text.
		/// </summary>
		private readonly string headerTableName;
		private readonly string detailTableName;


		#endregion

		#region Constructors

		/// <summary>
		/// Uses the system-wide CONFIG connection string. With none configured, the object is still
		/// created but has no connection string and no table names.
		/// </summary>
		public CLS_DatosIdentificacion_DAL()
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
		/// Same as the parameterless constructor, but with a caller-supplied connection string; a
		/// null or empty string leaves the instance unconfigured.
		/// </summary>
		public CLS_DatosIdentificacion_DAL(string connectionString)
		{
			if (!string.IsNullOrEmpty(connectionString))
			{
				ConnectionString = connectionString;
				maestraDal = new CLS_MAESTRA { ConnectionString = ConnectionString };
				headerTableName = maestraDal.GetHeaderTableName(BookName);
				detailTableName = maestraDal.GetDetailTableName(BookName);
			}
		}
		#endregion

		#region Custom Methods

		/// <summary>
		/// Builds one CLS_FieldValues per column and returns whatever Functions.InsertinBook
		/// returns. The column names must match those GetEntityObject(DataRow) reads back. Id is
		/// not in the list.
		/// </summary>
		public int Insert(CLS_DatosIdentificacion_Info DatosIdentificacionInfo)
		{
			try
			{
				if (DatosIdentificacionInfo != null)
				{

					// The three date properties go through ToString(), so they travel as text in
					// the current culture's default format while being tagged ftDateTime.
					var fields = new List<CLS_FieldValues>
					{
						new CLS_FieldValues("RazonSocial",DatosIdentificacionInfo.RazonSocial,ModEnums.FieldType.ftString),
 new CLS_FieldValues("RFC",DatosIdentificacionInfo.RFC,ModEnums.FieldType.ftString),
 new CLS_FieldValues("FechaConstitucion",DatosIdentificacionInfo.FechaConstitucion.ToString(),ModEnums.FieldType.ftDateTime),
 new CLS_FieldValues("Situacion",DatosIdentificacionInfo.Situacion,ModEnums.FieldType.ftString),
 new CLS_FieldValues("DetalleSituacion",DatosIdentificacionInfo.DetalleSituacion,ModEnums.FieldType.ftString),
 new CLS_FieldValues("FechaSituacion",DatosIdentificacionInfo.FechaSituacion.ToString(),ModEnums.FieldType.ftDateTime),
 new CLS_FieldValues("EstatusDomicilio",DatosIdentificacionInfo.EstatusDomicilio,ModEnums.FieldType.ftString),
 new CLS_FieldValues("EstatusContribuyenteDomicilio",DatosIdentificacionInfo.EstatusContribuyenteDomicilio,ModEnums.FieldType.ftString),
 new CLS_FieldValues("FechaAltaDomicilio",DatosIdentificacionInfo.FechaAltaDomicilio.ToString(),ModEnums.FieldType.ftDateTime),
 new CLS_FieldValues("AD",DatosIdentificacionInfo.AD,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreEntidadFederativa",DatosIdentificacionInfo.NombreEntidadFederativa,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreMunicipio",DatosIdentificacionInfo.NombreMunicipio,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreLocalidad",DatosIdentificacionInfo.NombreLocalidad,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreColonia",DatosIdentificacionInfo.NombreColonia,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreVialidad",DatosIdentificacionInfo.NombreVialidad,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NumeroExterior",DatosIdentificacionInfo.NumeroExterior,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NumeroInterior",DatosIdentificacionInfo.NumeroInterior,ModEnums.FieldType.ftString),
 new CLS_FieldValues("EntreCalle",DatosIdentificacionInfo.EntreCalle,ModEnums.FieldType.ftString),
 new CLS_FieldValues("YCalle",DatosIdentificacionInfo.YCalle,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TipoVialidad",DatosIdentificacionInfo.TipoVialidad,ModEnums.FieldType.ftString),
 new CLS_FieldValues("CodigoPostal",DatosIdentificacionInfo.CodigoPostal,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TipoInmueble",DatosIdentificacionInfo.TipoInmueble,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TelFijo",DatosIdentificacionInfo.TelFijo,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TelMovil",DatosIdentificacionInfo.TelMovil,ModEnums.FieldType.ftString),
 new CLS_FieldValues("Correo",DatosIdentificacionInfo.Correo,ModEnums.FieldType.ftString),
 new CLS_FieldValues("Referencias",DatosIdentificacionInfo.Referencias,ModEnums.FieldType.ftString),
					};
					return Functions.InsertinBook(BookName, fields, null, connectionString: ConnectionString);
				}
				else
					throw new Exception("No se recibió parámetro para agregar.");
			}
			catch (Exception e)
			{
				// Only the inner message is kept, prefixed with the method name, so a null
				// argument surfaces as "Insert: No se recibió parámetro para agregar.".
				throw new Exception("Insert: " + e.Message);
			}
		}

		/// <summary>
		/// Sends the same column list as Insert, so a column added to one must also be added to the
		/// other and to GetEntityObject(DataRow). The record to change is chosen by
		/// DatosIdentificacionInfo.Id, a NUM_DOC value of this book.
		/// </summary>
		public int Update(CLS_DatosIdentificacion_Info DatosIdentificacionInfo)
		{
			try
			{
				if (DatosIdentificacionInfo != null)
				{
					var fields = new List<CLS_FieldValues>
					{
						new CLS_FieldValues("RazonSocial",DatosIdentificacionInfo.RazonSocial,ModEnums.FieldType.ftString),
 new CLS_FieldValues("RFC",DatosIdentificacionInfo.RFC,ModEnums.FieldType.ftString),
 new CLS_FieldValues("FechaConstitucion",DatosIdentificacionInfo.FechaConstitucion.ToString(),ModEnums.FieldType.ftDateTime),
 new CLS_FieldValues("Situacion",DatosIdentificacionInfo.Situacion,ModEnums.FieldType.ftString),
 new CLS_FieldValues("DetalleSituacion",DatosIdentificacionInfo.DetalleSituacion,ModEnums.FieldType.ftString),
 new CLS_FieldValues("FechaSituacion",DatosIdentificacionInfo.FechaSituacion.ToString(),ModEnums.FieldType.ftDateTime),
 new CLS_FieldValues("EstatusDomicilio",DatosIdentificacionInfo.EstatusDomicilio,ModEnums.FieldType.ftString),
 new CLS_FieldValues("EstatusContribuyenteDomicilio",DatosIdentificacionInfo.EstatusContribuyenteDomicilio,ModEnums.FieldType.ftString),
 new CLS_FieldValues("FechaAltaDomicilio",DatosIdentificacionInfo.FechaAltaDomicilio.ToString(),ModEnums.FieldType.ftDateTime),
 new CLS_FieldValues("AD",DatosIdentificacionInfo.AD,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreEntidadFederativa",DatosIdentificacionInfo.NombreEntidadFederativa,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreMunicipio",DatosIdentificacionInfo.NombreMunicipio,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreLocalidad",DatosIdentificacionInfo.NombreLocalidad,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreColonia",DatosIdentificacionInfo.NombreColonia,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NombreVialidad",DatosIdentificacionInfo.NombreVialidad,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NumeroExterior",DatosIdentificacionInfo.NumeroExterior,ModEnums.FieldType.ftString),
 new CLS_FieldValues("NumeroInterior",DatosIdentificacionInfo.NumeroInterior,ModEnums.FieldType.ftString),
 new CLS_FieldValues("EntreCalle",DatosIdentificacionInfo.EntreCalle,ModEnums.FieldType.ftString),
 new CLS_FieldValues("YCalle",DatosIdentificacionInfo.YCalle,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TipoVialidad",DatosIdentificacionInfo.TipoVialidad,ModEnums.FieldType.ftString),
 new CLS_FieldValues("CodigoPostal",DatosIdentificacionInfo.CodigoPostal,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TipoInmueble",DatosIdentificacionInfo.TipoInmueble,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TelFijo",DatosIdentificacionInfo.TelFijo,ModEnums.FieldType.ftString),
 new CLS_FieldValues("TelMovil",DatosIdentificacionInfo.TelMovil,ModEnums.FieldType.ftString),
 new CLS_FieldValues("Correo",DatosIdentificacionInfo.Correo,ModEnums.FieldType.ftString),
 new CLS_FieldValues("Referencias",DatosIdentificacionInfo.Referencias,ModEnums.FieldType.ftString),
					};
					// Id selects the record and is not itself part of the field list.
					return Functions.UpdateinBook(BookName, fields, null, DatosIdentificacionInfo.Id, connectionString: ConnectionString);
				}
				else
					throw new Exception("No se recibió parámetro para agregar.");
			}
			catch (Exception e)
			{
				throw new Exception("Update: " + e.Message);
			}
		}


		public int DeleteLogic(int Id)
		{
			try
			{
				var sqlCmd = string.Format("UPDATE {0} SET NUM_DOC = (NUM_DOC * -1) WHERE NUM_DOC = {1}; SELECT @@RowCount ",
					headerTableName, Id);
				// The UPDATE yields no result set, so the scalar read is the @@RowCount value from
				// the second statement, converted to int.
				return Convert.ToInt32(SqlHelper.ExecuteScalar(sqlCmd, ConnectionString));
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("DeleteLogic: {0}", ex.Message));
			}
		}


		/// <summary>
		/// Looks up by exact NUM_DOC, without the NUM_DOC &gt; 0 filter used elsewhere. A logically
		/// deleted row is therefore found only by passing its negative key. Returns null when no
		/// row matches.
		/// </summary>
		public CLS_DatosIdentificacion_Info GetEntityObject(int Id)
		{
			try
			{
				if (!string.IsNullOrEmpty(headerTableName))
				{
					var sqlCommand = string.Format("SELECT * FROM {0} WHERE NUM_DOC = {1};", headerTableName, Id);
					var dtbl = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
					// If several rows matched, only the first would be mapped and returned.
					if (dtbl != null && dtbl.Rows.Count > 0)
						return GetEntityObject(dtbl.Rows[0]);
					else
						return null;
				}
				else
					throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
			}
			catch (Exception ex)
			{
				throw new Exception("GetEntityObject: " + ex.Message);
			}
		}
		/// <summary>
		/// Finds the first active row whose RFC column equals the given text and whose
		/// FechaSituacion column equals the formatted date of the given value. Returns null when
		/// nothing matches.
		/// </summary>
		public CLS_DatosIdentificacion_Info GetEntityObjectByRFCAndSituationDate(string RFC, DateTime FechaSituacion)
		{
			try
			{
				if (!string.IsNullOrEmpty(headerTableName))
				{
					// Column names come from nameof on the parameters, so renaming a parameter
					// changes the SQL column name. Single quotes in RFC are doubled, so O'X is
					// sent as 'O''X', and a null RFC formats as ''. The yyy-MM-dd format writes a
					// four-digit year in full with two-digit month and day and no time part.
					var sqlCommand = string.Format("SELECT * FROM {0} WHERE {1} = '{2}' AND {3} = '{4:yyy-MM-dd}' AND NUM_DOC > 0;", headerTableName, nameof(RFC), RFC?.Replace("'", "''"), nameof(FechaSituacion), FechaSituacion);
					var dtbl = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
					if (dtbl != null && dtbl.Rows.Count > 0)
						return GetEntityObject(dtbl.Rows[0]);
					else
						return null;
				}
				else
					throw new Exception(string.Format("No se encontró el book [{0}]", BookName));
			}
			catch (Exception ex)
			{
				throw new Exception("GetEntityObject: " + ex.Message);
			}
		}

		/// <summary>
		/// Maps one row into a new entity. Every column named below must exist in the row's table,
		/// otherwise the indexer throws and the error comes back prefixed "GetEntityObject:". A
		/// DBNull column leaves its property at its default value.
		/// </summary>
		public CLS_DatosIdentificacion_Info GetEntityObject(DataRow row)
		{
			try
			{
				if (row != null)
				{
					var entityObject = new CLS_DatosIdentificacion_Info();
					// NUM_DOC becomes Id, so a row fetched with a negative key yields a negative
					// Id.
					if (row["NUM_DOC"] != DBNull.Value)
						entityObject.Id = Convert.ToInt32(row["NUM_DOC"]);
					if (row["RazonSocial"] != DBNull.Value)
						entityObject.RazonSocial = row["RazonSocial"].ToString();
					if (row["RFC"] != DBNull.Value)
						entityObject.RFC = row["RFC"].ToString();
					if (row["FechaConstitucion"] != DBNull.Value)
						entityObject.FechaConstitucion = Convert.ToDateTime(row["FechaConstitucion"]);
					if (row["Situacion"] != DBNull.Value)
						entityObject.Situacion = row["Situacion"].ToString();
					if (row["DetalleSituacion"] != DBNull.Value)
						entityObject.DetalleSituacion = row["DetalleSituacion"].ToString();
					if (row["FechaSituacion"] != DBNull.Value)
						entityObject.FechaSituacion = Convert.ToDateTime(row["FechaSituacion"]);
					if (row["EstatusDomicilio"] != DBNull.Value)
						entityObject.EstatusDomicilio = row["EstatusDomicilio"].ToString();
					if (row["EstatusContribuyenteDomicilio"] != DBNull.Value)
						entityObject.EstatusContribuyenteDomicilio = row["EstatusContribuyenteDomicilio"].ToString();
					if (row["FechaAltaDomicilio"] != DBNull.Value)
						entityObject.FechaAltaDomicilio = Convert.ToDateTime(row["FechaAltaDomicilio"]);
					if (row["AD"] != DBNull.Value)
						entityObject.AD = row["AD"].ToString();
					if (row["NombreEntidadFederativa"] != DBNull.Value)
						entityObject.NombreEntidadFederativa = row["NombreEntidadFederativa"].ToString();
					if (row["NombreMunicipio"] != DBNull.Value)
						entityObject.NombreMunicipio = row["NombreMunicipio"].ToString();
					if (row["NombreLocalidad"] != DBNull.Value)
						entityObject.NombreLocalidad = row["NombreLocalidad"].ToString();
					if (row["NombreColonia"] != DBNull.Value)
						entityObject.NombreColonia = row["NombreColonia"].ToString();
					if (row["NombreVialidad"] != DBNull.Value)
						entityObject.NombreVialidad = row["NombreVialidad"].ToString();
					if (row["NumeroExterior"] != DBNull.Value)
						entityObject.NumeroExterior = row["NumeroExterior"].ToString();
					if (row["NumeroInterior"] != DBNull.Value)
						entityObject.NumeroInterior = row["NumeroInterior"].ToString();
					if (row["EntreCalle"] != DBNull.Value)
						entityObject.EntreCalle = row["EntreCalle"].ToString();
					if (row["YCalle"] != DBNull.Value)
						entityObject.YCalle = row["YCalle"].ToString();
					if (row["TipoVialidad"] != DBNull.Value)
						entityObject.TipoVialidad = row["TipoVialidad"].ToString();
					if (row["CodigoPostal"] != DBNull.Value)
						entityObject.CodigoPostal = row["CodigoPostal"].ToString();
					if (row["TipoInmueble"] != DBNull.Value)
						entityObject.TipoInmueble = row["TipoInmueble"].ToString();
					if (row["TelFijo"] != DBNull.Value)
						entityObject.TelFijo = row["TelFijo"].ToString();
					if (row["TelMovil"] != DBNull.Value)
						entityObject.TelMovil = row["TelMovil"].ToString();
					if (row["Correo"] != DBNull.Value)
						entityObject.Correo = row["Correo"].ToString();
					if (row["Referencias"] != DBNull.Value)
						entityObject.Referencias = row["Referencias"].ToString();
					return entityObject;
				}
				else
					throw new ArgumentNullException("El Valor del registro especificado está vació.");
			}
			catch (Exception e)
			{
				throw new Exception("GetEntityObject: " + e.Message);
			}
		}

		/// <summary>
		/// Returns every row with a positive NUM_DOC, that is, not logically deleted, each mapped
		/// through GetEntityObject(DataRow). When no such row exists it returns null rather than an
		/// empty list, so callers must null-check the result.
		/// </summary>
		public List<CLS_DatosIdentificacion_Info> GetEntityObjects()
		{
			try
			{
				if (!string.IsNullOrEmpty(headerTableName))
				{
					var sqlCommand = string.Format("SELECT * FROM {0} WHERE NUM_DOC > 0;", headerTableName);
					var dtbl = SqlHelper.ExecuteDatatable(sqlCommand, ConnectionString);
					// Stays null unless at least one row is read.
					List<CLS_DatosIdentificacion_Info> entityObjects = null;
					if (dtbl != null && dtbl.Rows.Count > 0)
					{
						entityObjects = new List<CLS_DatosIdentificacion_Info>();
						foreach (DataRow row in dtbl.Rows)
							entityObjects.Add(GetEntityObject(row));
					}
					return entityObjects;
				}
				else
					throw new Exception(string.Format("No encontré la tabla de encabezado del book [{0}] ", BookName));
			}
			catch (Exception ex)
			{
				throw new Exception("GetEntityObjects: " + ex.Message);
			}
		}

		#endregion
	}
}
