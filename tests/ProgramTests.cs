/*
 * Runs the built XmlToHtmlReader.exe under mono as a separate process, as a user would, and checks
 * its exit code, console output, debug files and PDF output. Start and Run launch it with each
 * argument quoted. OpenWindow adds -d, waits for the debug files, then kills the still-running
 * process. Folder copies data files into a fresh temporary folder, so tests that add or rename
 * files leave the shared data alone; XmlToHtmlParserTests reuses Data and Folder. Test
 * parallelization is disabled for the assembly, since runs share debug.log and debug.htm in the
 * output folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PdfSharp.Pdf.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XmlToHtmlReader.Tests
{
    /// <summary>
    /// Runs the built program with mono, as a user would.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// The test output folder holds the built program, the data folder and the debug files the
        /// program writes with -d.
        /// </summary>
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Exe = Path.Combine(Dir, "XmlToHtmlReader.exe");

        internal static string Data(string name) => Path.Combine(Dir, "data", name);

        /// <summary>
        /// A new folder holding copies of the named data files.
        /// </summary>
        internal static string Folder(params string[] names)
        {
            // A GUID name gives each call its own folder, so files one test adds or renames never
            // reach another.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            foreach (var name in names) File.Copy(Data(name), Path.Combine(folder, name));
            return folder;
        }

        static Process Start(string[] args)
        {
            // Each argument is wrapped in double quotes so that a path with spaces reaches the
            // program as one word.
            var info = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            return Process.Start(info);
        }

        static (int Code, string Out, string Error) Run(params string[] args)
        {
            using (var p = Start(args))
            {
                // Standard output is read asynchronously while standard error is read to the end,
                // so a child that fills one pipe cannot block while the test waits on the other.
                var output = p.StandardOutput.ReadToEndAsync();
                var error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output.Result, error);
            }
        }

        /// <summary>
        /// Starts the program with -d and returns debug.htm once the window is opening.
        /// </summary>
        static string OpenWindow(params string[] args)
        {
            var log = Path.Combine(Dir, "debug.log");
            var htm = Path.Combine(Dir, "debug.htm");
            // Deleting debug.htm first keeps the wait loop from accepting a file left by an
            // earlier run.
            File.Delete(htm);
            using (var p = Start(args.Concat(new[] { "-d" }).ToArray()))
            {
                // Polls every 100 ms for at most 300 tries, about 30 seconds, until debug.htm
                // exists and debug.log records the window opening; the && reads the log only once
                // debug.htm is there.
                for (var i = 0; i < 300 && !(File.Exists(htm) && File.ReadAllText(log).Contains("Opening window")); i++)
                    Thread.Sleep(100);
                // After a further half second the process must still be running, since it is
                // showing a window; it is then killed so that no window stays open.
                Thread.Sleep(500);
                Assert.False(p.HasExited);
                p.Kill();
            }
            return File.ReadAllText(htm);
        }

        [Fact]
        public void HelpListsTheOptionsAndRunsNothingElse()
        {
            var run = Run("-?");
            Assert.Equal(0, run.Code);
            // A help line is a tab, the names with one dash for a single letter and two otherwise,
            // another tab, then the description.
            Assert.Contains("-i, --input\tFile XML di input", run.Out);
            Assert.Contains("--x_start\tCoord. X iniziale", run.Out);
            Assert.Equal("", run.Error);
        }

        [Theory]
        [InlineData("")]
        [InlineData("-i a.xml --x_start abc")]
        public void BadSyntaxShowsTheHelpAndFails(string args)
        {
            // RemoveEmptyEntries turns the empty case into no arguments at all; the second case
            // gives --x_start a value it cannot convert.
            var run = Run(args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            // Either syntax error must exit with 255, report the error on standard error and print
            // the option list on standard output.
            Assert.Equal(255, run.Code);
            Assert.Contains("Sintassi invalida", run.Error);
            Assert.Contains("--input", run.Out);
        }

        [Fact]
        public void MissingFilesAreListed()
        {
            var run = Run("-i", "missing.xml");
            Assert.Equal(255, run.Code);
            Assert.Contains("I seguenti file non sono presenti sul disco:", run.Error);
            // The missing path is resolved against the working directory the child inherits, and
            // only the kinds of file that are missing are listed.
            Assert.Contains("File XML : " + Path.GetFullPath("missing.xml"), run.Error);
            Assert.DoesNotContain("File XSLT", run.Error);

            // The input exists this time, in a fresh folder, so only the style sheet is reported.
            run = Run("-i", Folder("fattura1.xml"), "-t", "missing.xsl");
            Assert.Equal(255, run.Code);
            Assert.Contains("File XSLT: " + Path.GetFullPath("missing.xsl"), run.Error);
            Assert.DoesNotContain("File XML", run.Error);
        }

        [Fact]
        public void WindowShowsTheLeafListOfTheDefaultStyleSheet()
        {
            // Without -t the program uses its default style sheet, whose output lists the leaf
            // values with bold labels.
            var html = OpenWindow("-i", Data("fattura1.xml"));
            Assert.Contains("<strong>Numero: </strong>1</li>", html);
            Assert.Contains("<strong>Totale: </strong>11.50</li>", html);
        }

        [Fact]
        public void DebugLogHoldsOnlyTheLastRun()
        {
            OpenWindow("-i", Data("fattura1.xml"));
            // Two runs in a row: debug.log must hold only the second run's two lines, so each run
            // starts the log afresh.
            var html = OpenWindow("-i", Data("fattura2.xml"), "-t", Data("style.xsl"));
            Assert.Contains("<h1>Fattura numero 2</h1>", html);
            Assert.Equal("XSLT Transformation" + Environment.NewLine + "Opening window" + Environment.NewLine, File.ReadAllText(Path.Combine(Dir, "debug.log")));
        }

        /// <summary>
        /// The titles of the PDF's bookmarks, each with the index of the page it points at.
        /// </summary>
        static string[] Bookmarks(string pdf)
        {
            using (var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Import))
            {
                // The page list lets each bookmark's destination be matched to its zero-based page
                // index.
                var pages = Enumerable.Range(0, document.PageCount).Select(i => document.Pages[i]).ToList();
                return document.Outlines.Select(o => o.Title + " " + pages.IndexOf(o.DestinationPage)).ToArray();
            }
        }

        [Fact]
        public void PdfHasABookmarkPerFileInNameOrder()
        {
            // In ordinal name order fattura1.xml comes before fattura15.xml, because '.' sorts
            // before '5', and fattura15.xml comes before fattura2.xml. The expected bookmarks
            // therefore show by position that fattura0.xml and fattura15.xml were left out. The
            // signed file keeps its .xml because only the last extension is dropped.
            var folder = Folder("fattura2.xml", "fattura1.xml", "fattura3.xml.p7m");
            File.WriteAllText(Path.Combine(folder, "fattura0.xml"), "<Fattura>");
            File.WriteAllText(Path.Combine(folder, "fattura15.xml"), "<Nota>testo</Nota>");
            var pdf = Path.Combine(folder, "out.pdf");

            var run = Run("-i", folder, "-t", Data("style.xsl"), "--pdf", pdf);

            Assert.Equal(0, run.Code);
            Assert.Contains("PDF Rendering", run.Out);
            // The progress output reaches the second of three documents, matching the three
            // bookmarks.
            Assert.Contains("2 of 3", run.Out);
            Assert.Equal(new[] { "fattura1 0", "fattura2 1", "fattura3.xml 2" }, Bookmarks(pdf));
            // With - as the output name, pdftotext writes the text to standard output, where the
            // three invoices must appear in this order.
            using (var text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                Assert.Matches("Fattura numero 1\\s+Fattura numero 2\\s+Fattura numero 3", text.StandardOutput.ReadToEnd());

            // A single-file run writing to the same path must replace the earlier PDF, leaving one
            // bookmark.
            Assert.Equal(0, Run("-i", Data("fattura1.xml"), "--pdf", pdf).Code);
            Assert.Equal(new[] { "fattura1 0" }, Bookmarks(pdf));
        }
    }
}
