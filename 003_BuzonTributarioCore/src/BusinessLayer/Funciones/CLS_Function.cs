using System;
using LORVAVEX.EVRERA;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;

namespace BuzonTributarioCore.BusinessLayer.Funciones
{
    /// <summary>
    /// Helpers of the multi-project jobs: the projects of project.sys and the switch of the session to one of them.
    /// </summary>
    public class CLS_Function
    {
        /// <summary>
        /// The project with that id in project.sys, or null.
        /// </summary>
        public CLS_ProjectInfo GetProject(int projectId)
        {
            try
            {
                return new CLS_Project().GetProjectFromSys(projectId);
            }
            catch (Exception ex)
            {
                throw new Exception("GetProject: " + ex.Message);
            }
        }

        /// <summary>
        /// Switches GLOBAL.CONFIG to the project and returns its system connection string.
        /// </summary>
        public string NewConnectionString(int projectId)
        {
            try
            {
                var project = GetProject(projectId) ?? throw new Exception($"No existe el proyecto {projectId} en project.sys.");
                SelectProject(project);
                return GLOBAL.CONFIG.SystemConnectionString;
            }
            catch (Exception ex)
            {
                throw new Exception("NewConnectionString: " + ex.Message);
            }
        }

        /// <summary>
        /// Points GLOBAL.CONFIG (databases, credentials, license and connection strings) at the project.
        /// </summary>
        public static void SelectProject(CLS_ProjectInfo project)
        {
            var config = GLOBAL.CONFIG;
            config.DbEstuder = project.EstuderDatabase;
            config.DbPass = project.PasswordDatabase;
            config.DbSystem = project.EbookDatabase;
            config.Password = project.PasswordPassword;
            config.ProjectName = project.ConfigurationName;
            config.Server = project.PasswordServer;
            config.Username = project.PasswordUser;
            config.LicenseCode = project.IdSerial.ToString();
            config.ProjectCode = project.Id.ToString();
            config.LicenseObjectId = project.LicenseObjectId;
            config.LicenseSerial = project.LicenseSerial;

            // The framework builds them: SQL authentication with a user name, Windows integrated security without one.
            var connectionStrings = new CLS_Project().GetConnectionStringsObject(project);
            config.SystemConnectionString = connectionStrings.SystemConnectionString;
            config.PassConnectionString = connectionStrings.PassConnectionString;
            config.EstuderConnectionString = connectionStrings.EstuderConnectionString;
            // CONN_STRING_SIST is the Estuder database, CONN_STRING_BOOK the System one.
            config.CONN_STRING_SIST = config.EstuderConnectionString;
            config.CONN_STRING_PASS = config.PassConnectionString;
            config.CONN_STRING_BOOK = config.SystemConnectionString;
        }
    }
}
