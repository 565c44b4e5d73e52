/*
 * Entry point of the tool. It parses the command-line options and checks that the input and the
 * style sheet exist. It then either transforms the whole input into one HTML page shown in
 * MainForm, or, when --pdf gives a path, transforms each file on its own and saves them as one
 * bookmarked PDF. The input may be a single file or a folder. Per-file failures are collected by
 * XmlToHtmlParser instead of stopping the run, and in window mode they are shown in message boxes.
 * The exit code is -1 on bad syntax or missing files.
 */
using Fclp;
using Fclp.Internals;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace XmlToHtmlReader
{
    static class Program
    {
        /// <summary>
        /// The application domain's base directory; it holds wkhtmltopdf.exe, debug.log and
        /// debug.htm.
        /// </summary>
        public static string AssemblyDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// WinForms and the WebBrowser control need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Saved so the console colour can be restored after red error output.
            var foreground = Console.ForegroundColor;
            string xmlname = null;
            string xsltname = null;
            string pdfprint = null;
            bool debug = false;
            var parameter = new FormParameter();

            var p = new FluentCommandLineParser();


            // Option names match regardless of case, so --PDF works like --pdf.
            p.IsCaseSensitive = false;

            p.Setup<string>('i', "input")
                .Callback(i => xmlname = i)
                .WithDescription("File XML di input")
                .Required();

            // When -t is absent, xmlview.xsl beside the executable is used.
            p.Setup<string>('t', "transform")
                .Callback(t => xsltname = t)
                .WithDescription("File XSLT utilizzato per la trasformazione (default xmlview.xsl)")
                .SetDefault(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "xmlview.xsl"));

            p.Setup<string>("title")
                .Callback(v => parameter.Title = v)
                .WithDescription("Titolo del form");

            p.Setup<bool>("topmost")
                .Callback(v => parameter.TopMost = v)
                .WithDescription("Modalità del form top-most");

            p.Setup<int>("x_start")
                .Callback(v => parameter.XStart = v)
                .WithDescription("Coord. X iniziale");

            p.Setup<int>("x_end")
                .Callback(v => parameter.XEnd = v)
                .WithDescription("Coord. X finale");

            p.Setup<int>("y_start")
                .Callback(v => parameter.YStart = v)
                .WithDescription("Coord. Y iniziale");

            p.Setup<int>("y_end")
                .Callback(v => parameter.YEnd = v)
                .WithDescription("Coord. Y finale");

            // A non-blank value here switches the run from window display to PDF output.
            p.Setup<string>("pdf")
                .Callback(v => pdfprint = v)
                .WithDescription("Output PDF");
            
            p.Setup<bool>('d', "debug")
                .Callback(d => debug = d)
                .WithDescription("Modalita di debug?")
                .SetDefault(false);

            p.SetupHelp("?", "help")
                .Callback(text => Console.WriteLine(text));

            ICommandLineParserResult result = p.Parse(args);
            InitializeLog(debug);
            // When help was requested, the help callback has already printed the text and nothing
            // else runs.
            if (!result.HelpCalled)
            {
                if (result.HasErrors)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Error.WriteLine("Sintassi invalida");
                    p.HelpOption.ShowHelp(p.Options);
                    Environment.ExitCode = -1;
                }
                else if ((!Directory.Exists(xmlname) && !File.Exists(xmlname)) || !File.Exists(xsltname))
                {
                    // Reached when the input is neither an existing file nor an existing folder,
                    // or when the style sheet file is missing.
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Error.WriteLine("I seguenti file non sono presenti sul disco:");
                    if (!Directory.Exists(xmlname) && !File.Exists(xmlname))
                    {
                        Console.Error.WriteLine("File XML : " + Path.GetFullPath(xmlname));
                    }
                    if (!File.Exists(xsltname))
                    {
                        Console.Error.WriteLine("File XSLT: " + Path.GetFullPath(xsltname));
                    }
                    Environment.ExitCode = -1;
                }
                else
                {
                    try
                    {
                        // Window mode renders the whole input, whether a file or a folder, into
                        // one HTML document.
                        if (String.IsNullOrWhiteSpace(pdfprint))
                        {
                            // JUST DISPLAY DATA
                            Log("XSLT Transformation", debug);
                            
                            // ParseXml returns an empty writer instead of throwing when a file
                            // fails, so the window still opens and the failures are listed from
                            // Errors.
                            using (var xmldoc = XmlToHtmlParser.ParseXml(xmlname, xsltname))
                            {
                                var xmlRendered = xmldoc.ToString();
                                // With debug on, the rendered HTML is also saved as debug.htm
                                // beside the executable.
                                if (debug)
                                    File.WriteAllText(Path.Combine(AssemblyDirectory, "debug.htm"), xmlRendered);

                                Log("Opening window", debug);

                                // Visual style settings must be applied before the first window is
                                // created.
                                Application.EnableVisualStyles();
                                Application.SetCompatibleTextRenderingDefault(false);
                                // Errors gathered during parsing are shown one message box at a
                                // time before the form opens.
                                foreach (var error in XmlToHtmlParser.Errors)
                                {
                                    MessageBox.Show(error.Message);
                                }
                                // Run blocks until the window is closed; the closing log entry is
                                // written afterwards.
                                Application.Run(new MainForm(xmlRendered, parameter));
                                Log("Closing window", debug);
                            }
                        }
                        else
                        {
                            using (var pdfsaver = new PdfSaver())
                            {
                                // PDF mode keeps each file as a separate HTML page, sorted by
                                // path, so each file gets its own bookmark named after it.
                                var transformation = XmlToHtmlParser.ParseMultipleXml(xmlname, xsltname);
                                Console.WriteLine("PDF Rendering");
                                // The callback redraws the console bar before each file is
                                // converted.
                                pdfsaver.SavePdf(transformation.Htmls, pdfprint, transformation.Indexes, (i, count) => drawTextProgressBar(i, count));
                            }
                        }
                    }
                    catch (NeverThrownException exc)
                    {
                        Console.ForegroundColor = ConsoleColor.Red;
                        Console.Error.WriteLine(exc.ToString());
                        Log(exc.ToString(), debug);
                        Environment.ExitCode = -1;
                    }
                }
                Console.ForegroundColor = foreground;
            }
        }

        static void InitializeLog(bool debug)
        {
            if (debug)
            {
                File.WriteAllText(Path.Combine(AssemblyDirectory, "debug.log"), "");
            }
        }

        static void Log(string message, bool debug)
        {
            if (debug)
            {
                File.AppendAllText(Path.Combine(AssemblyDirectory, "debug.log"), message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Draws a 30-cell bar between brackets at columns 0 and 32, then the counts from column
        /// 35, overwriting the same console line on every call. Each unit of progress fills
        /// 30/total cells. With total 4 and progress 2 the first loop runs while i &lt; 15,
        /// painting columns 1–15 green and columns 16–31 red.
        /// </summary>
        static void drawTextProgressBar(int progress, int total)
        {
            //draw empty progress bar
            Console.CursorLeft = 0;
            Console.Write("["); //start
            Console.CursorLeft = 32;
            Console.Write("]"); //end
            Console.CursorLeft = 1;
            float onechunk = 30.0f / total;

            //draw filled part
            int position = 1;
            for (int i = 0; i < onechunk * progress; i++)
            {
                Console.BackgroundColor = ConsoleColor.Green;
                Console.CursorLeft = position++;
                Console.Write(" ");
            }

            //draw unfilled part
            for (int i = position; i <= 31; i++)
            {
                Console.BackgroundColor = ConsoleColor.Red;
                Console.CursorLeft = position++;
                Console.Write(" ");
            }

            //draw totals
            Console.CursorLeft = 35;
            // Black is restored before the counts are written, so the text is not painted green or
            // red.
            Console.BackgroundColor = ConsoleColor.Black;

            Console.Write(progress.ToString() + " of " + total.ToString() + "    "); //blanks at the end remove any excess
        }
    }
}
