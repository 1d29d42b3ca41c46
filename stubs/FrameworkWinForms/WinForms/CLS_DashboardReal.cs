// Stand-in for the maker's dashboard viewer (LORVAVEX.MINETRA.WinForms.eBOOK.CLS_DashboardReal): shows the rows of the report the dashboard names.
using System;
using System.Data;
using System.Xml.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.WinForms.eBOOK
{
    public class CLS_DashboardReal
    {
        /// <summary>
        /// Reads the dashboard's XMLContent (&lt;Dashboard Title="…"&gt;&lt;DataSource Report="…" /&gt;&lt;/Dashboard&gt;), runs that report and
        /// shows its rows under the dashboard's title. The callers pass no parameters.
        /// </summary>
        public void PerformDashboard(int dashboardId, object parameters)
        {
            CLS_DashboardInfo dashboard = new CLS_DashboardBAL().GetEntityObject(dashboardId) ?? throw new Exception($"No existe el dashboard con Id {dashboardId}.");
            XElement root;
            try
            {
                root = XDocument.Parse(dashboard.XMLContent).Root;
            }
            catch (Exception ex)
            {
                throw new Exception($"El contenido del dashboard [{dashboard.Name}] no es válido: {ex.Message}");
            }
            string reportName = (string)root.Element("DataSource")?.Attribute("Report");
            if (string.IsNullOrEmpty(reportName)) throw new Exception($"El dashboard [{dashboard.Name}] no indica su reporte.");
            var reportBAL = new CLS_ReportBAL();
            CLS_ReportInfo report = reportBAL.GetReport(reportName) ?? throw new Exception($"No existe el reporte [{reportName}] del dashboard [{dashboard.Name}].");
            DataTable rows = reportBAL.Execute(report);
            string title = (string)root.Attribute("Title");
            new BookGridForm(string.IsNullOrEmpty(title) ? dashboard.Description : title, rows).ShowWindow();
        }
    }
}
