// Stand-in for DevExpress.Pdf.PdfDocumentProcessor (LoadDocument, Text): the text of a PDF read with PdfPig, one visual line per line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace DevExpress.Pdf
{
    public class PdfDocumentProcessor : IDisposable
    {
        private PdfDocument _document;

        /// <summary>
        /// Reads the file into memory, so it is not held open and the caller may delete it.
        /// </summary>
        public void LoadDocument(string path)
        {
            _document?.Dispose();
            _document = PdfDocument.Open(File.ReadAllBytes(path));
        }

        /// <summary>
        /// The text of all pages, top to bottom: the words that share a baseline make one line, left to right.
        /// </summary>
        public string Text
        {
            get
            {
                List<string> lines = new List<string>();
                if (_document != null)
                {
                    foreach (Page page in _document.GetPages())
                        lines.AddRange(PageLines(page));
                }
                return string.Join("\r\n", lines);
            }
        }

        private static IEnumerable<string> PageLines(Page page)
        {
            List<List<Word>> lines = new List<List<Word>>();
            foreach (Word word in page.GetWords().OrderByDescending(Baseline))
            {
                List<Word> line = lines.LastOrDefault();
                if (line == null || Baseline(line[0]) - Baseline(word) > 0.4 * Math.Max(Size(line[0]), Size(word)))
                    lines.Add(line = new List<Word>());
                line.Add(word);
            }
            return lines.Select(l => string.Join(" ", l.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)));
        }

        private static double Baseline(Word word)
        {
            return word.Letters[0].StartBaseLine.Y;
        }

        private static double Size(Word word)
        {
            return Math.Max(2.5, word.Letters.Max(l => l.PointSize));
        }

        public void Dispose()
        {
            _document?.Dispose();
            _document = null;
        }
    }
}
