/*
 * Calls XmlToHtmlParser.ParseXml directly with the test style sheet, on single files and on
 * temporary folders, and checks the merged HTML and the errors each call records. The parser's
 * error list belongs to the whole process, so the helper counts the list first and keeps only the
 * messages added after that point.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static XmlToHtmlReader.Tests.ProgramTests;

namespace XmlToHtmlReader.Tests
{
    public class XmlToHtmlParserTests
    {
        static readonly string Style = Data("style.xsl");

        /// <summary>
        /// Parses the input for the window and returns the HTML with the messages of the errors it
        /// recorded; the error list is shared by the whole process.
        /// </summary>
        static (string Html, string[] Errors) ParseXml(string input)
        {
            var before = XmlToHtmlParser.Errors.Count();
            using (var html = XmlToHtmlParser.ParseXml(input, Style))
                return (html.ToString(), XmlToHtmlParser.Errors.Skip(before).Select(e => e.Message).ToArray());
        }

        [Fact]
        public void FolderIsMergedWithPageBreaksAndSkipsABrokenFile()
        {
            var folder = Folder("fattura1.xml", "fattura2.xml");
            File.WriteAllText(Path.Combine(folder, "fattura0.xml"), "<Fattura>");

            var (html, errors) = ParseXml(folder);

            // Removing all whitespace makes the match independent of layout. Either order of the
            // two invoices is accepted, and the broken fattura0.xml must add one error and nothing
            // to the body.
            var body = Regex.Replace(html, @"\s", "");
            Assert.Matches("<body><h1>Fatturanumero(1|2)</h1>" +
                "<pclass=\"page-break-after\"style=\"page-break-after:always;\"></p>" +
                "<pclass=\"page-break-before\"style=\"page-break-before:always;\"></p>" +
                "<h1>Fatturanumero(1|2)</h1></body>", body);
            Assert.Contains("numero1", body);
            Assert.Contains("numero2", body);
            Assert.Single(errors);
        }

        [Fact]
        public void OneFileFolderActsAsThatFile()
        {
            // Tuples compare by value, so both the HTML and the error messages of a one-file
            // folder must equal those of the file itself.
            Assert.Equal(ParseXml(Data("fattura1.xml")), ParseXml(Folder("fattura1.xml")));
        }

        [Fact]
        public void SignedFilesAreVerifiedAndUnpacked()
        {
            var folder = Folder("fattura1.xml", "fattura3.xml.p7m");
            // The upper-case extension checks that a signed file is still recognised.
            File.Move(Path.Combine(folder, "fattura3.xml.p7m"), Path.Combine(folder, "fattura3.xml.P7M"));
            var signed = File.ReadAllBytes(Data("fattura3.xml.p7m"));
            // Finds the first '3' straight after a '>' in the signed bytes and turns it into '4',
            // so the content no longer matches its signature.
            var content = Enumerable.Range(0, signed.Length).First(i => signed[i] == (byte)'3' && signed[i - 1] == (byte)'>');
            signed[content] = (byte)'4';
            File.WriteAllBytes(Path.Combine(folder, "altered.xml.p7m"), signed);
            // Plain XML under a .p7m name is not signed-data, so it must be rejected just like the
            // altered file.
            File.WriteAllText(Path.Combine(folder, "plain.xml.p7m"), "<Fattura></Fattura>");

            var (html, errors) = ParseXml(folder);

            Assert.Contains("<h1>Fattura numero 1</h1>", html);
            Assert.Contains("<h1>Fattura numero 3</h1>", html);
            Assert.DoesNotContain("numero 4", html);
            Assert.Equal(new[] { "FIle altered.xml.p7m non valido", "FIle plain.xml.p7m non valido" }, errors.OrderBy(e => e));
        }
    }
}
