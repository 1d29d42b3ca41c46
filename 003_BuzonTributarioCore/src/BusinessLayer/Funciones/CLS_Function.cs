using System;
using LORVAVEX.EVRERA;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;

namespace BuzonTributarioCore.BusinessLayer.Funciones
{
    /// <summary>
    /// Helpers of the semáforo jobs: the projects of project.sys and the switch of the session's books to one of them.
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
        /// Points the session's books (GLOBAL.CONFIG's system connection) at the project and returns that connection string.
        /// </summary>
        public string NewConnectionString(int projectId)
        {
            try
            {
                var project = GetProject(projectId) ?? throw new Exception($"No existe el proyecto {projectId} en project.sys.");
                GLOBAL.CONFIG.SystemConnectionString = new CLS_Project().GetConnectionStringsObject(project).SystemConnectionString;
                GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                return GLOBAL.CONFIG.SystemConnectionString;
            }
            catch (Exception ex)
            {
                throw new Exception("NewConnectionString: " + ex.Message);
            }
        }
    }
}
