/*
 * Turns a sequence of HTML strings into one PDF. Each string is written to a temporary file and
 * converted by wkhtmltopdf.exe, which must sit next to the program. The pages of each converted
 * file are imported into a single PdfSharp document, and an optional outline entry points at the
 * first page of each input. Progress is reported before each conversion starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace XmlToHtmlReader
{
    public class PdfSaver : IDisposable
    {
        #region fields

        /// <summary>
        /// The path is resolved against the program's base directory, so the converter is taken
        /// from beside the executable rather than from PATH.
        /// </summary>
        readonly string WkHtmlPdf = Path.Combine(Program.AssemblyDirectory, "wkhtmltopdf.exe");

        #endregion

        #region Constructor

        public PdfSaver()
        {
        }

        #endregion

        #region main
        public void SavePdf(IEnumerable<string> list, string output, IEnumerable<string> index = null, Action<int, int> progressAction = null)
        {
            using (var pdf = new PdfDocument())
            {
                var files = list.ToArray();
                // Titles are matched to inputs by position, so when index is given it needs at
                // least as many items as list.
                var pdfIndex = index?.ToArray();
                var idx = 0;
                var beginPage = 0;
                var total = files.Count();
                foreach (var file in files)
                {
                    // Progress is reported before the conversion, so the first call reads 0 of N
                    // and the last reads N-1 of N.
                    progressAction?.Invoke(idx, total);
                    
                    ExecuteCmdLine(file, p => {
                        // This is recorded inside the callback, before the pages are appended, so
                        // it is the index of this input's first page. With a 3-page first file and
                        // a 2-page second file, the second bookmark points at page index 3.
                        beginPage = pdf.PageCount;
                        foreach (var page in p.Pages)
                        {
                            pdf.AddPage(page);
                        }
                    });
                    if (pdfIndex != null)
                    {
                        // The outline entry is created expanded (true) and targets the first page
                        // of this input.
                        pdf.Outlines.Add(pdfIndex[idx], pdf.Pages[beginPage], true);
                    }
                    idx++;
                }
                pdf.Save(output);
            }
        }

        void ExecuteCmdLine(string html, Action<PdfDocument> action)
        {
            // The empty files that GetTempFileName creates keep the names taken until the end.
            var inputTemp = System.IO.Path.GetTempFileName();
            var inputFile = inputTemp + ".htm";
            var outputTemp = System.IO.Path.GetTempFileName();
            var outputFile = outputTemp + ".pdf";

            try
            {
                File.AppendAllText(inputFile, html);
                var arguments = $@"""{inputFile}"" ""{outputFile}""";
                CommandExecuter.Execute(WkHtmlPdf, arguments);

                // Import mode is what lets PdfSharp copy these pages into another document.
                using (var p = PdfReader.Open(outputFile, PdfDocumentOpenMode.Import))
                {
                    action(p);
                }
            }
            finally
            {
                // The temporary files are removed only after the imported document has been
                // closed, and also when the conversion fails.
                File.Delete(outputFile);
                File.Delete(inputFile);
                File.Delete(outputTemp);
                File.Delete(inputTemp);
            }
        }
        #endregion
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
