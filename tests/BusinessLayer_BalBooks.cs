using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace BuzonTributario.Tests
{
    /// <summary>Creates the books of the given business-layer structures, as the setup job does with its list.</summary>
    internal class BalBooks : CLS_AssemblyStructure
    {
        private readonly List<CLS_BookStructure> books;

        public BalBooks(params CLS_BookStructure[] books)
        {
            this.books = books.ToList();
            ExecuteAssemblyBookStructure();
        }

        public override string GetAssemblyName() => "BuzonTributario";
        public override string GetAssemblyDescription() => "";
        public override Image GetAssemblyIcon() => null;
        public override string GetAssemblyUrl() => "";
        public override List<CLS_BookStructure> GetDefaultBookStruct() => books;

        /// <summary>A one-page PDF with one line of text per argument (the writer's standard fonts take ASCII only).</summary>
        public static byte[] Pdf(params string[] lines)
        {
            var builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddStandard14Font(Standard14Font.Helvetica);
            PdfPageBuilder page = builder.AddPage(595, 842);
            for (int i = 0; i < lines.Length; i++)
                page.AddText(lines[i], 10, new PdfPoint(40, 800 - 16 * i), font);
            return builder.Build();
        }
    }
}
