/*
 * Starts the Windows Forms application after filling the shared GLOBAL configuration and,
 * optionally, the logged-in user from the command line. LoadMainConfiguration first lets a "path="
 * argument change the working directory, then reads the configuration from that directory only if
 * no system connection string is set yet. After a database connection check passes, a login and
 * password argument pair sets GLOBAL.gUsuario. A further argument runs a single menu option and
 * ends the process without opening the main menu form. Any exception or failed check shows a
 * message and exits.
 */
#region Using Directives


using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using BuzonTributario.Classes;
using LORVAVEX.EVRERA;

#endregion

namespace BuzonTributario
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // This runs before the form is created because it may end the process.
            LoadMainConfiguration();
            Application.Run(new MainMenuForm());
        }

        /// <summary>
        /// Método que carga e inicializa la configuración para el sistema
        /// </summary>
        private static void LoadMainConfiguration()
        {
            try
            {
                // Element 0 is the program path, so after a "path=" entry is removed, index 1 is
                // the login, index 2 the password and index 3 the menu option; for example
                // "app.exe path=C:\x user pw opt" becomes [app.exe, user, pw, opt].
                List<string> lstParametros = Environment.GetCommandLineArgs().ToList();
                // Must run before the configuration is built, since that constructor receives
                // Environment.CurrentDirectory.
                CheckWorkingDirectory(lstParametros);
                if (GLOBAL.CONFIG == null || string.IsNullOrEmpty(GLOBAL.CONFIG.SystemConnectionString))
                {
                    GLOBAL.CONFIG = new LORVAVEX.EVRERA.BusinessLayer.CLS_Config99("Nasa", Environment.CurrentDirectory);
                    GLOBAL.CONFIG.Read();
                    GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                    GLOBAL.CONFIG.CLAVE_SISTEMA = Properties.Resources.ProgramName;
                    GLOBAL.SateliteProductName = Properties.Resources.ProgramName;
                    GLOBAL.SateliteProductVersion =
                        FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
                }
                if (LORVAVEX.EVRERA.DataAccess.SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
                {
                    // Cargando configuración del menú
                    if (lstParametros.Count > 2)
                    {
                        if (LORVAVEX.EVRERA.Classes.CLS_USUARIO.ExistUsuario_(lstParametros[1], lstParametros[2]))
                            GLOBAL.gUsuario = LORVAVEX.EVRERA.Classes.CLS_USUARIO.GetUsuaurioByLogin_(lstParametros[1]);
                        else
                        {
                            MessageBox.Show("El usuario especificado no existe, favor de verificar los datos.");
                            Environment.Exit(0);
                        }

                        // Any arguments after the option, from index 4 on, are passed to it in
                        // order.
                        if (lstParametros.Count > 3)
                        {
                            BuzonTributario.Classes.CLS_MenuOptions menuOptions = new Classes.CLS_MenuOptions(lstParametros[3]);
                            if (lstParametros.Count > 4)
                                for (int i = 4; i < lstParametros.Count; i++)
                                    menuOptions.ParameterList.Add(lstParametros[i]);
                            menuOptions.PerformOption();
                            Environment.Exit(0);
                        }
                    }
                }
                else
                {
                    MessageBox.Show($"No fue posible conectarse con los datos de conexión: {GLOBAL.CONFIG.ProjectName}");
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{ex.TargetSite.Name} ::: {ex.Message}");
                Environment.Exit(0);
            }
        }

        private static void CheckWorkingDirectory(List<string> Parameters)
        {
            // Takes the first argument containing "path=" anywhere in it, and Replace strips every
            // occurrence of that text to leave the directory.
            string parameter = Parameters?.Find(x => x.Contains("path="));
            if (!string.IsNullOrEmpty(parameter))
            {
                Environment.CurrentDirectory = parameter.Replace("path=", "");
                Parameters.Remove(parameter);
            }
        }
    }
}
