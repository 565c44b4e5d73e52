/*
 * Runs an external program with a hidden window, waits for it to end and returns its exit code.
 * PdfSaver uses it to call the HTML-to-PDF converter.
 */
using System.Diagnostics;

namespace XmlToHtmlReader
{
    static class CommandExecuter
    {
        public static int Execute(string cmd, string arguments)
        {
            int exit;
            using (var p = new Process())
            {
                var info = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = cmd,
                    Arguments = arguments
                };
                p.StartInfo = info;
                p.Start();
                // The call blocks here, so when Execute returns, the converter's output file is
                // complete and ExitCode can be read.
                p.WaitForExit();
                exit = p.ExitCode;
            }

            return exit;
        }
    }
}
