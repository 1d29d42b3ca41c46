// Stand-in for the framework's system catalog (Estuder database): menu, option types, client configuration, task lists, ribbon.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_MenuInfo
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string OptionName { get; set; }
        public string ProgramCode { get; set; }
    }

    public class CLS_MenuOptionInfo
    {
        public int Id { get; set; }
        /// <summary>Id of the option type (CLS_OptionType).</summary>
        public int ItemType { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string FileFullPath { get; set; }
        public string Parameters { get; set; }
    }

    public class CLS_TaskListInfo
    {
        public int Id { get; set; }
        public string Code { get; set; }
    }

    public class CLS_TaskItemInfo
    {
        public int ItemTypeId { get; set; }
        public string ItemParam { get; set; }
        public string ItemDescription { get; set; }
    }

    /// <summary>ItemType: 0 root, 1 group, 2 item pointing at a menu option.</summary>
    public class CLS_RibbonConfigurationInfo
    {
        public string Descripcion { get; set; }
        public int ParentId { get; set; }
        public int Order { get; set; }
        public int ItemType { get; set; }
        public string ProgramCode { get; set; }
        public int MenuOptionId { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    internal static class EstuderStore
    {
        public static string ConnectionString => GLOBAL.CONFIG.EstuderConnectionString;

        public static void Ensure() => SqlHelper.ExecuteNonQuery(
            "CREATE TABLE IF NOT EXISTS dbMenu (Id INTEGER PRIMARY KEY, ParentId INTEGER, OptionName NVARCHAR(200) COLLATE NOCASE, Description NVARCHAR(500), " +
            "ProgramCode NVARCHAR(200) COLLATE NOCASE, OptionType NVARCHAR(20), AssemblyPath NVARCHAR(500), Parameters NVARCHAR(500), OptionId INTEGER, Icon BLOB, " +
            "UrlDocumentation NVARCHAR(500), Extra NVARCHAR(500)); " +
            "CREATE TABLE IF NOT EXISTS dbOptionType (Id INTEGER PRIMARY KEY, Code NVARCHAR(20) COLLATE NOCASE UNIQUE); " +
            "INSERT OR IGNORE INTO dbOptionType (Id, Code) VALUES (1, 'EXE'), (2, 'LISTA'); " +
            "CREATE TABLE IF NOT EXISTS dbClientConfiguration (OptionType INTEGER); " +
            "CREATE TABLE IF NOT EXISTS dbTaskList (Id INTEGER PRIMARY KEY, Code NVARCHAR(100) COLLATE NOCASE, Name NVARCHAR(200), Description NVARCHAR(500), IsSilenceMode INTEGER); " +
            "CREATE TABLE IF NOT EXISTS dbTaskListItem (TaskListId INTEGER, Position INTEGER, ItemTypeId INTEGER, ItemParam NVARCHAR(500), ItemDescription NVARCHAR(500)); " +
            "CREATE TABLE IF NOT EXISTS dbRibbon (Id INTEGER PRIMARY KEY, Descripcion NVARCHAR(200), ParentId INTEGER, Position INTEGER, ItemType INTEGER, " +
            "ProgramCode NVARCHAR(200) COLLATE NOCASE, MenuOptionId INTEGER)", ConnectionString);

        public static int Insert(string sql, Hashtable parameters)
        {
            Ensure();
            return Convert.ToInt32(SqlHelper.ExecuteScalar(sql + "; SELECT last_insert_rowid()", parameters, ConnectionString));
        }

        public static DataTable Query(string sql, Hashtable parameters = null)
        {
            Ensure();
            return SqlHelper.ExecuteDatatable(sql, parameters, ConnectionString, 0);
        }
    }

    /// <summary>The program's menu tree: items (groups) and options that start an executable (EXE) or a task list (LISTA).</summary>
    public class CLS_MENU
    {
        private const string InsertSql = "INSERT INTO dbMenu (ParentId, OptionName, Description, ProgramCode, OptionType, AssemblyPath, Parameters, OptionId, Icon, UrlDocumentation, Extra) " +
                                         "VALUES (@parent, @name, @description, @program, @type, @path, @parameters, @option, @icon, @url, @extra)";

        /// <summary>The entries whose program code and caption match the filter's (an empty filter value matches all).</summary>
        public List<CLS_MenuInfo> FindBy(CLS_MenuInfo filter)
        {
            DataTable rows = EstuderStore.Query("SELECT * FROM dbMenu WHERE (@program IS NULL OR ProgramCode = @program) AND (@name IS NULL OR OptionName = @name)",
                new Hashtable { { "@program", string.IsNullOrEmpty(filter?.ProgramCode) ? null : filter.ProgramCode }, { "@name", string.IsNullOrEmpty(filter?.OptionName) ? null : filter.OptionName } });
            return rows.Rows.Cast<DataRow>().Select(r => new CLS_MenuInfo
            {
                Id = Convert.ToInt32(r["Id"]), ParentId = Convert.ToInt32(r["ParentId"]), OptionName = r["OptionName"].ToString(), ProgramCode = r["ProgramCode"].ToString()
            }).ToList();
        }

        public int CreateMenuItem(int parentId, string caption, string description, string programCode)
            => Create(parentId, caption, description, programCode, "", null, null, 0, null, null, null);

        public int CreateMenuItem(CLS_MenuInfo menu, CLS_MenuOptionInfo option)
            => Create(menu.ParentId, menu.OptionName, option?.LongDescription, menu.ProgramCode, option == null ? "" : new CLS_OptionType().GetCode(option.ItemType),
                      option?.FileFullPath, option?.Parameters, 0, null, null, null);

        public int CreateMenuOption(int parentId, string caption, string description, string optionType, int optionId, byte[] icon, string urlDocumentation, string programCode, string extra)
            => Create(parentId, caption, description, programCode, optionType, null, null, optionId, icon, urlDocumentation, extra);

        public int CreateMenuOption(int parentId, string caption, string description, string optionType, string assemblyPath, string parameters, byte[] icon, string urlDocumentation, string programCode, string extra)
            => Create(parentId, caption, description, programCode, optionType, assemblyPath, parameters, 0, icon, urlDocumentation, extra);

        private static int Create(int parentId, string caption, string description, string programCode, string optionType, string path, string parameters, int optionId, byte[] icon, string url, string extra)
            => EstuderStore.Insert(InsertSql, new Hashtable
            {
                { "@parent", parentId }, { "@name", caption }, { "@description", description }, { "@program", programCode }, { "@type", optionType }, { "@path", path },
                { "@parameters", parameters }, { "@option", optionId }, { "@icon", icon }, { "@url", url }, { "@extra", extra }
            });
    }

    public class CLS_MENU_FILE
    {
        /// <summary>The menu option with that id, or null.</summary>
        public CLS_MenuOptionInfo GetMenuOption(int id)
        {
            DataTable rows = EstuderStore.Query("SELECT m.*, t.Id AS TypeId FROM dbMenu m LEFT JOIN dbOptionType t ON t.Code = m.OptionType WHERE m.Id = @id", new Hashtable { { "@id", id } });
            if (rows.Rows.Count == 0) return null;
            DataRow r = rows.Rows[0];
            return new CLS_MenuOptionInfo
            {
                Id = id, ItemType = r["TypeId"] == DBNull.Value ? 0 : Convert.ToInt32(r["TypeId"]), ShortDescription = r["OptionName"].ToString(),
                LongDescription = r["Description"].ToString(), FileFullPath = r["AssemblyPath"].ToString(),
                Parameters = r["OptionType"].ToString() == "LISTA" ? r["OptionId"].ToString() : r["Parameters"].ToString()
            };
        }
    }

    public class CLS_OptionType
    {
        public int GetId(string code) => Convert.ToInt32(EstuderStore.Query("SELECT Id FROM dbOptionType WHERE Code = @code", new Hashtable { { "@code", code } }).Rows.Cast<DataRow>().FirstOrDefault()?[0] ?? 0);

        public string GetCode(int id) => EstuderStore.Query("SELECT Code FROM dbOptionType WHERE Id = @id", new Hashtable { { "@id", id } }).Rows.Cast<DataRow>().FirstOrDefault()?[0].ToString() ?? "";
    }

    /// <summary>The client's configuration: the menu option it starts with (0 when none).</summary>
    public class CLS_ClientConfiguration
    {
        public int GetOptionType() => Convert.ToInt32(EstuderStore.Query("SELECT OptionType FROM dbClientConfiguration").Rows.Cast<DataRow>().FirstOrDefault()?[0] ?? 0);
    }

    /// <summary>A list of programs run in order (e.g. when the host starts), stored with its items.</summary>
    public class CLS_TaskList
    {
        public CLS_TaskList()
        {
        }

        public CLS_TaskList(int id)
        {
            DataRow row = EstuderStore.Query("SELECT * FROM dbTaskList WHERE Id = @id", new Hashtable { { "@id", id } }).Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null) return;
            Id = id;
            Code = row["Code"].ToString();
            Name = row["Name"].ToString();
            Description = row["Description"].ToString();
            IsSilenceMode = Convert.ToInt32(row["IsSilenceMode"]) != 0;
            ListDetail = EstuderStore.Query("SELECT * FROM dbTaskListItem WHERE TaskListId = @id ORDER BY Position", new Hashtable { { "@id", id } }).Rows.Cast<DataRow>()
                .Select(r => new CLS_TaskItemInfo { ItemTypeId = Convert.ToInt32(r["ItemTypeId"]), ItemParam = r["ItemParam"].ToString(), ItemDescription = r["ItemDescription"].ToString() }).ToList();
        }

        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSilenceMode { get; set; }
        public List<CLS_TaskItemInfo> ListDetail { get; set; }

        public List<CLS_TaskListInfo> FindBy(CLS_TaskListInfo filter)
            => EstuderStore.Query("SELECT Id, Code FROM dbTaskList WHERE @code IS NULL OR Code = @code", new Hashtable { { "@code", filter?.Code } }).Rows.Cast<DataRow>()
                .Select(r => new CLS_TaskListInfo { Id = Convert.ToInt32(r["Id"]), Code = r["Code"].ToString() }).ToList();

        /// <summary>Saves the list and its items; returns its id.</summary>
        public int SaveTaskList()
        {
            var values = new Hashtable { { "@id", Id }, { "@code", Code }, { "@name", Name }, { "@description", Description }, { "@silence", IsSilenceMode } };
            if (Id <= 0)
                Id = EstuderStore.Insert("INSERT INTO dbTaskList (Code, Name, Description, IsSilenceMode) VALUES (@code, @name, @description, @silence)", values);
            else
                EstuderStore.Query("UPDATE dbTaskList SET Code = @code, Name = @name, Description = @description, IsSilenceMode = @silence WHERE Id = @id", values);
            EstuderStore.Query("DELETE FROM dbTaskListItem WHERE TaskListId = @id", new Hashtable { { "@id", Id } });
            int position = 0;
            foreach (CLS_TaskItemInfo item in ListDetail ?? new List<CLS_TaskItemInfo>())
                EstuderStore.Query("INSERT INTO dbTaskListItem VALUES (@id, @position, @type, @param, @description)",
                    new Hashtable { { "@id", Id }, { "@position", position++ }, { "@type", item.ItemTypeId }, { "@param", item.ItemParam }, { "@description", item.ItemDescription } });
            return Id;
        }
    }

    /// <summary>The host's ribbon: a root per program, groups under it, and items that run menu options.</summary>
    public class CLS_RibbonConfiguration
    {
        public DataTable GetSimpleTable() => EstuderStore.Query("SELECT Id, Descripcion AS Description, ProgramCode, ParentId, ItemType, MenuOptionId FROM dbRibbon");

        /// <summary>Column 0 the option id, column 1 its caption, column "Opcion" the caption to match.</summary>
        public DataTable GetOptionMenu() => EstuderStore.Query("SELECT Id, OptionName AS Descripcion, OptionName AS Opcion FROM dbMenu WHERE OptionType IN ('EXE', 'LISTA')");

        public int InsertParent(CLS_RibbonConfigurationInfo info) => Insert(info);

        public void InsertChild(CLS_RibbonConfigurationInfo info) => Insert(info);

        private static int Insert(CLS_RibbonConfigurationInfo info)
            => EstuderStore.Insert("INSERT INTO dbRibbon (Descripcion, ParentId, Position, ItemType, ProgramCode, MenuOptionId) VALUES (@description, @parent, @order, @type, @program, @option)",
                new Hashtable { { "@description", info.Descripcion }, { "@parent", info.ParentId }, { "@order", info.Order }, { "@type", info.ItemType }, { "@program", info.ProgramCode }, { "@option", info.MenuOptionId } });
    }

    /// <summary>Integration settings of the host; setup only creates it.</summary>
    public class CLS_IntegradorConfigBAL
    {
    }
}
