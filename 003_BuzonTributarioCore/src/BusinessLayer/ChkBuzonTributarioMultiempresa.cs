using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BuzonTributarioCore.Properties;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataAccess;

namespace BuzonTributarioCore.BusinessLayer
{
    /// <summary>
    /// Setup of the multi-company books (contacts and certificates of every project) and of their dashboards, in one
    /// CHK transaction like ChkBuzonTributario.
    /// </summary>
    public class ChkBuzonTributarioMultiempresa : CLS_AssemblyStructure
    {
        public override string GetAssemblyName() => Resources.ProgramName;

        public override string GetAssemblyDescription() => Resources.ProgramDescription;

        public override Image GetAssemblyIcon() => null;

        public override string GetAssemblyUrl() => "";

        public override List<CLS_BookStructure> GetDefaultBookStruct() => new List<CLS_BookStructure>
        {
            new CLS_ContactoMultiempresa_BAL().GetBookStructure(ChkBuzonTributario.AssemblyName),
            new CLS_CertificadoMultiempresa_BAL().GetBookStructure(ChkBuzonTributario.AssemblyName)
        };

        /// <summary>
        /// Creates or updates the books, then the dashboards (and their reports); everything commits together or rolls back.
        /// </summary>
        public override int ExecuteAssemblyBookStructure()
        {
            int result = 0;
            var connections = new CLS_CHKConnections();
            try
            {
                connections.StartConnectionsAndTransactions();
                if (connections.GetType().GetProperties().Select(p => p.GetValue(connections)).All(p => p == null))
                    return result;

                SqlHelper.CHKConnections = connections;
                result = base.ExecuteAssemblyBookStructure();
                // Built after the books exist, so their data layers find the tables.
                new CLS_ContactoMultiempresa_BAL().GetOrCreateDashboardContactosMultiempresa();
                var certificadoBAL = new CLS_CertificadoMultiempresa_BAL();
                certificadoBAL.GetOrCreateDashboardSellosMultiempresa();
                certificadoBAL.GetOrCreateDashboardFielsMultiempresa();
                connections.CloseWithCommit();
                return result;
            }
            catch (Exception ex)
            {
                if (SqlHelper.CHKConnections != null)
                    connections.CloseWithRollBack();
                throw new Exception($"ExecuteAssemblyBookStructure: {ex.Message}");
            }
        }
    }
}
