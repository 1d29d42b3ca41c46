// Stand-in for the framework's session and settings (GLOBAL, CLS_Config99, CLS_USUARIO, CLS_FileAccess).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.Classes;
using LORVAVEX.EVRERA.DataAccess;

namespace LORVAVEX.EVRERA
{
    /// <summary>The process-wide configuration and the logged-in user.</summary>
    public static class GLOBAL
    {
        public static CLS_Config99 CONFIG { get; set; }

        public static CLS_USUARIO gUsuario { get; set; }

        public static string SateliteProductName { get; set; }

        public static string SateliteProductVersion { get; set; }
    }
}

namespace LORVAVEX.EVRERA.BusinessLayer
{
    /// <summary>
    /// The connection settings, read from the file Config99.ini in the given folder (lines "Name=value": Server, Username,
    /// Password, DbSystem, DbPass, DbEstuder, ProjectName, ProjectCode).
    /// </summary>
    public class CLS_Config99
    {
        public const string FileName = "Config99.ini";

        private readonly string folder;

        public CLS_Config99(string brand, string folder)
        {
            this.folder = folder;
        }

        public string SystemConnectionString { get; set; }
        public string EstuderConnectionString { get; set; }
        public string PassConnectionString { get; set; }
        public string CONN_STRING_SIST { get; set; }
        public string CONN_STRING_PASS { get; set; }
        public string CONN_STRING_BOOK { get; set; }
        public string CLAVE_SISTEMA { get; set; }
        public string ProjectName { get; set; }
        public string ProjectCode { get; set; }
        public string DbEstuder { get; set; }
        public string DbPass { get; set; }
        public string DbSystem { get; set; }
        public string Password { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public string LicenseCode { get; set; }
        public string LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }

        public void Read()
        {
            string path = Path.Combine(folder ?? Environment.CurrentDirectory, FileName);
            if (!File.Exists(path)) throw new Exception($"No se encontró el archivo de configuración {path}");
            var values = File.ReadAllLines(path)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0 && !l.StartsWith("#") && l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
            string Value(string key) => values.TryGetValue(key, out string v) ? v : "";
            Server = Value(nameof(Server));
            Username = Value(nameof(Username));
            Password = Value(nameof(Password));
            DbSystem = Value(nameof(DbSystem));
            DbPass = Value(nameof(DbPass));
            DbEstuder = Value(nameof(DbEstuder));
            ProjectName = Value(nameof(ProjectName));
            ProjectCode = Value(nameof(ProjectCode));
            SystemConnectionString = ConnectionString(DbSystem);
            PassConnectionString = ConnectionString(DbPass);
            EstuderConnectionString = ConnectionString(DbEstuder);
        }

        private string ConnectionString(string database) => string.IsNullOrEmpty(Username)
            ? $"Persist Security Info=False; Integrated Security=True; Initial Catalog={database}; Server={Server}"
            : $"server={Server};uid={Username};pwd={Password};database={database}";
    }

    /// <summary>Server answer of a host-invoked option.</summary>
    public class CLS_ServerZeroClient
    {
        public class Response
        {
            public bool OK { get; set; }
            public string Description { get; set; }
            public string Data { get; set; }
        }
    }

    public static class CLS_FileAccess
    {
        public static void WriteFile(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, data);
        }

        public static void WriteTextFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, text);
        }
    }
}

namespace LORVAVEX.EVRERA.Classes
{
    /// <summary>A user of the table dbtabpass in the Pass database (LoginPW, PasswordPW, NombrePW, Iniciales, Email).</summary>
    public class CLS_USUARIO
    {
        public const string Table = "CREATE TABLE IF NOT EXISTS dbtabpass (LoginPW NVARCHAR(50) COLLATE NOCASE PRIMARY KEY, PasswordPW NVARCHAR(100), " +
                                    "NombrePW NVARCHAR(200), Iniciales NVARCHAR(10), Email NVARCHAR(200) COLLATE NOCASE)";

        public string Login { get; set; }
        public string Nombre { get; set; }
        public string Iniciales { get; set; }
        public string Email { get; set; }

        public static bool ExistUsuario_(string login, string password)
        {
            SqlHelper.ExecuteNonQuery(Table, GLOBAL.CONFIG.PassConnectionString);
            var parameters = new Hashtable { { "@login", login }, { "@password", password } };
            return Convert.ToInt32(SqlHelper.ExecuteScalar("SELECT COUNT(*) FROM dbtabpass WHERE LoginPW = @login AND PasswordPW = @password", parameters, GLOBAL.CONFIG.PassConnectionString)) > 0;
        }

        public static CLS_USUARIO GetUsuaurioByLogin_(string login)
        {
            SqlHelper.ExecuteNonQuery(Table, GLOBAL.CONFIG.PassConnectionString);
            DataTable table = SqlHelper.ExecuteDatatable("SELECT * FROM dbtabpass WHERE LoginPW = @login", new Hashtable { { "@login", login } }, GLOBAL.CONFIG.PassConnectionString, 0);
            if (table.Rows.Count == 0) return null;
            DataRow row = table.Rows[0];
            return new CLS_USUARIO { Login = row["LoginPW"].ToString(), Nombre = row["NombrePW"].ToString(), Iniciales = row["Iniciales"].ToString(), Email = row["Email"].ToString() };
        }
    }
}
