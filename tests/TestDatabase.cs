using System;
using System.Collections.Generic;
using System.IO;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.Classes;
using LORVAVEX.EVRERA.DataAccess;

namespace BuzonTributario.Tests
{
    /// <summary>
    /// An empty working folder with a Config99.ini, set as the current directory and loaded into GLOBAL.CONFIG, with a
    /// logged-in user; the databases are created in it on first use.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "bt-test-" + Guid.NewGuid().ToString("N"));

        public TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, CLS_Config99.FileName), "Server=localhost\nUsername=sa\nPassword=x\nDbSystem=BTSystem\nDbPass=BTPass\nDbEstuder=BTEstuder\nProjectName=Pruebas\n");
            Environment.CurrentDirectory = Folder;
            SqlHelper.CHKConnections = null;
            GLOBAL.CONFIG = new CLS_Config99("Lorvavex", Folder);
            GLOBAL.CONFIG.Read();
            GLOBAL.gUsuario = new CLS_USUARIO { Login = "tester", Nombre = "Usuario de prueba", Iniciales = "TST", Email = "tester@example.com" };
        }

        public string System => GLOBAL.CONFIG.SystemConnectionString;

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
