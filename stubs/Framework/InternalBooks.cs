// Stand-in for the framework's internal books (dashboards, reports, subsets) and the company-info default book.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    /// <summary>A dashboard: its XML names the report whose rows it shows.</summary>
    public class CLS_DashboardInfo
    {
        public enum eDashboardType { Query = 0, Consulta = Query, Pizarron = 1, SingleConsolidated = 2 }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string XMLName { get; set; }
        public string XMLContent { get; set; }
        /// <summary>Setup may rewrite it; false keeps a user's changes.</summary>
        public bool UpdateByChk { get; set; } = true;
        public eDashboardType DashboardType { get; set; }
    }

    public class CLS_ReportInfo
    {
        public enum eReportType { Query = 0, Regular = Query, SQLServer = Query }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string SQLStatement { get; set; }
        public bool ActualizarPorChk { get; set; } = true;
        public eReportType ReportType { get; set; }
    }

    /// <summary>A stored view over a book's rows: the rows of its header table that meet Condition.</summary>
    public class CLS_SubsetInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string BookName { get; set; }
        public string Condition { get; set; }
        public List<string> Processes { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    /// <summary>Shared storage of the internal books: one table each in the system database, made when first needed.</summary>
    internal static class InternalStore
    {
        public static string ConnectionString => GLOBAL.CONFIG.SystemConnectionString;

        public static void Ensure(string table, string columns)
            => SqlHelper.ExecuteNonQuery($"CREATE TABLE IF NOT EXISTS {table} (Id INTEGER PRIMARY KEY, Name NVARCHAR(200) COLLATE NOCASE UNIQUE, {columns})", ConnectionString);

        public static int GetId(string table, string name)
            => Convert.ToInt32(SqlHelper.ExecuteScalar($"SELECT Id FROM {table} WHERE Name = @name", new Hashtable { { "@name", name } }, ConnectionString) ?? 0);

        public static DataRow Get(string table, int id)
        {
            DataTable rows = SqlHelper.ExecuteDatatable($"SELECT * FROM {table} WHERE Id = @id", new Hashtable { { "@id", id } }, ConnectionString, 0);
            return rows.Rows.Count > 0 ? rows.Rows[0] : null;
        }

        /// <summary>Inserts (id 0) or updates the row and returns its id.</summary>
        public static int Save(string table, int id, Hashtable values)
        {
            var names = values.Keys.Cast<string>().ToList();
            var parameters = new Hashtable();
            foreach (string name in names) parameters["@" + name] = values[name];
            if (id <= 0)
            {
                SqlHelper.ExecuteNonQuery($"INSERT INTO {table} ({string.Join(", ", names)}) VALUES ({string.Join(", ", names.Select(n => "@" + n))})", parameters, ConnectionString);
                return GetId(table, values["Name"].ToString());
            }
            parameters["@Id"] = id;
            SqlHelper.ExecuteNonQuery($"UPDATE {table} SET {string.Join(", ", names.Select(n => n + " = @" + n))} WHERE Id = @Id", parameters, ConnectionString);
            return id;
        }
    }

    public class CLS_DashboardBAL
    {
        private const string Table = "dbDashboards";

        public CLS_DashboardBAL() => InternalStore.Ensure(Table, "Description NVARCHAR(500), XMLName NVARCHAR(200), XMLContent NVARCHAR(MAX), UpdateByChk INTEGER, DashboardType INTEGER");

        /// <summary>0 when there is none.</summary>
        public int GetId(string name) => InternalStore.GetId(Table, name);

        /// <summary>null when there is none.</summary>
        public CLS_DashboardInfo GetEntityObject(int id)
        {
            DataRow row = InternalStore.Get(Table, id);
            return row == null ? null : new CLS_DashboardInfo
            {
                Id = id, Name = row["Name"].ToString(), Description = row["Description"].ToString(), XMLName = row["XMLName"].ToString(),
                XMLContent = row["XMLContent"].ToString(), UpdateByChk = Convert.ToInt32(row["UpdateByChk"]) != 0,
                DashboardType = (CLS_DashboardInfo.eDashboardType)Convert.ToInt32(row["DashboardType"])
            };
        }

        public int Save(CLS_DashboardInfo info, object transaction = null)
            => info.Id = InternalStore.Save(Table, info.Id, new Hashtable
            {
                { "Name", info.Name }, { "Description", info.Description }, { "XMLName", info.XMLName }, { "XMLContent", info.XMLContent },
                { "UpdateByChk", info.UpdateByChk }, { "DashboardType", (int)info.DashboardType }
            });
    }

    public class CLS_ReportBAL
    {
        private const string Table = "dbReports";

        public CLS_ReportBAL() => InternalStore.Ensure(Table, "Description NVARCHAR(500), SQLStatement NVARCHAR(MAX), ActualizarPorChk INTEGER, ReportType INTEGER");

        /// <summary>null when there is none.</summary>
        public CLS_ReportInfo GetReport(string name)
        {
            DataRow row = InternalStore.Get(Table, InternalStore.GetId(Table, name));
            return row == null ? null : new CLS_ReportInfo
            {
                Id = Convert.ToInt32(row["Id"]), Name = row["Name"].ToString(), Description = row["Description"].ToString(), SQLStatement = row["SQLStatement"].ToString(),
                ActualizarPorChk = Convert.ToInt32(row["ActualizarPorChk"]) != 0, ReportType = (CLS_ReportInfo.eReportType)Convert.ToInt32(row["ReportType"])
            };
        }

        public int Save(CLS_ReportInfo info, object transaction = null)
            => info.Id = InternalStore.Save(Table, info.Id, new Hashtable
            {
                { "Name", info.Name }, { "Description", info.Description }, { "SQLStatement", info.SQLStatement },
                { "ActualizarPorChk", info.ActualizarPorChk }, { "ReportType", (int)info.ReportType }
            });

        /// <summary>Runs the report's SQL and returns its rows.</summary>
        public DataTable Execute(CLS_ReportInfo report) => SqlHelper.ExecuteDatatable(report.SQLStatement, InternalStore.ConnectionString);
    }

    public class CLS_SubSet
    {
        private const string Table = "dbSubsets";

        public CLS_SubSet() => InternalStore.Ensure(Table, "Description NVARCHAR(500), BookName NVARCHAR(200), Condition NVARCHAR(4000), Processes NVARCHAR(4000)");

        public int GetId(string name) => InternalStore.GetId(Table, name);

        public CLS_SubsetInfo GetEntityObject(int id)
        {
            DataRow row = InternalStore.Get(Table, id);
            return row == null ? null : new CLS_SubsetInfo
            {
                Id = id, Name = row["Name"].ToString(), Description = row["Description"].ToString(), BookName = row["BookName"].ToString(),
                Condition = row["Condition"].ToString(), Processes = GetSubsetProcessList(id)
            };
        }

        public int Save(CLS_SubsetInfo info)
            => info.Id = InternalStore.Save(Table, info.Id, new Hashtable
            {
                { "Name", info.Name }, { "Description", info.Description }, { "BookName", info.BookName }, { "Condition", info.Condition },
                { "Processes", string.Join("\n", info.Processes ?? new List<string>()) }
            });

        /// <summary>The processes the subset offers on its rows (one per line).</summary>
        public List<string> GetSubsetProcessList(int id)
            => (InternalStore.Get(Table, id)?["Processes"].ToString() ?? "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        /// <summary>The live rows of the subset's book that meet its condition.</summary>
        public DataTable GetData(int id)
        {
            CLS_SubsetInfo subset = GetEntityObject(id) ?? throw new Exception($"No existe el subconjunto {id}.");
            string table = new CLS_MAESTRA().GetHeaderTableName(subset.BookName);
            if (string.IsNullOrEmpty(table)) throw new Exception($"No existe el book [{subset.BookName}].");
            string condition = string.IsNullOrWhiteSpace(subset.Condition) ? "" : $" AND ({subset.Condition})";
            return SqlHelper.ExecuteDatatable($"SELECT * FROM [{table}] WHERE NUM_DOC > 0{condition}", InternalStore.ConnectionString);
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks
{
    public class CLS_CompaniaInfo
    {
        public int Id { get; set; }
        public string Rfc { get; set; }
        public string RazonSocial { get; set; }
        public string Email { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks
{
    /// <summary>The company-information book "eFact_CompanyInfo" (one record: Rfc, RazonSocial, Email).</summary>
    public class CLS_CompaniaBAL
    {
        public const string BookName = "eFact_CompanyInfo";

        public string ConnectionString { get; set; } = GLOBAL.CONFIG?.SystemConnectionString;

        public CLS_BookStructure GetCompanyInfoBookStructure(string assemblyName)
        {
            var fields = new CLS_Template_Field_Collection();
            foreach (string name in new[] { "Rfc", "RazonSocial", "Email" })
                fields.Add(new CLS_Template_Fields { SectionType = 'E', FieldType = "TEXTO", FieldName = name, Description = name, Length = name == "Rfc" ? 13 : 500,
                                                     Coord_X = 20, Coord_Y = 20 + fields.Count * 20, Width = 300, TabIndex = fields.Count * 4 });
            return new CLS_BookStructure(assemblyName, new CLS_BookInfo { Name = BookName, Description = "Información de la empresa" }, "Book",
                new CLS_Template { Version = "1.0.0.0", Description = BookName, Fields = fields });
        }

        /// <summary>The company record, or null when none is captured.</summary>
        public CLS_CompaniaInfo GetCompaniaInfo()
        {
            string table = new CLS_MAESTRA { ConnectionString = ConnectionString }.GetHeaderTableName(BookName);
            if (string.IsNullOrEmpty(table)) return null;
            DataTable rows = SqlHelper.ExecuteDatatable($"SELECT * FROM [{table}] WHERE NUM_DOC > 0 ORDER BY NUM_DOC", ConnectionString);
            if (rows.Rows.Count == 0) return null;
            DataRow row = rows.Rows[0];
            return new CLS_CompaniaInfo { Id = Convert.ToInt32(row["NUM_DOC"]), Rfc = row["Rfc"].ToString(), RazonSocial = row["RazonSocial"].ToString(), Email = row["Email"].ToString() };
        }
    }
}
