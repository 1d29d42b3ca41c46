// Stand-in for the maker's Excel export (LORVAVEX.MINETRA.WinForms.Common.Classes.CLS_Excel): writes a grid's shown columns and rows with ClosedXML and opens the file.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace LORVAVEX.MINETRA.WinForms.Common.Classes
{
    public static class CLS_Excel
    {
        /// <summary>Writes the grid's main view (shown columns, data rows in shown order) to an .xlsx in the temp folder and opens it.</summary>
        public static void ExportAndOpenExcelFile(GridControl gridControl)
        {
            GridView view = gridControl.MainView as GridView ?? throw new InvalidOperationException("El grid no tiene una vista de datos.");
            GridColumn[] columns = view.VisibleColumns.ToArray();
            string name = string.IsNullOrEmpty(gridControl.Name) ? "Datos" : gridControl.Name;
            string path = Path.Combine(Path.GetTempPath(), $"{name}_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx");
            using (XLWorkbook workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.Worksheets.Add(name.Length > 31 ? name.Substring(0, 31) : name);
                for (int c = 0; c < columns.Length; c++)
                {
                    sheet.Cell(1, c + 1).Value = columns[c].GetCaption();
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }
                for (int h = 0; h < view.DataRowCount; h++)
                    for (int c = 0; c < columns.Length; c++)
                        sheet.Cell(h + 2, c + 1).Value = ToCellValue(view.GetRowCellValue(h, columns[c]), view.GetRowCellDisplayText(h, columns[c]));
                workbook.SaveAs(path);
            }
            Process.Start(path);
        }

        private static XLCellValue ToCellValue(object value, string displayText)
        {
            switch (value)
            {
                case DateTime d: return d == DateTime.MinValue ? Blank.Value : (XLCellValue)d;
                case bool b: return b;
                case decimal m: return m;
                case double d: return d;
                case float f: return f;
                case int i: return i;
                case long l: return l;
                case short s: return s;
                default: return displayText ?? "";
            }
        }
    }
}
