/*
 * Loads XML invoices and runs them through an XSLT style sheet to get HTML; signed .p7m files are
 * first verified by Chilkat and unpacked to a temporary XML file. For display, the results from a
 * folder are merged into the first document's body, with page-break paragraphs between them. For
 * PDF, each file stays a separate HTML string paired with its name. A failure on one file is
 * caught and appended to a shared static error list that is never cleared here. When the style
 * sheet produces an empty body, a list of every leaf element and its value is put in its place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Linq;
using XmlToHtmlReader.Properties;
using Chilkat;

namespace XmlToHtmlReader
{
    public static class XmlToHtmlParser
    {
        /// <summary>
        /// These are built once and shared; XElement.Add copies a node that already has a parent,
        /// so the same instances can be added after every merged document.
        /// </summary>
        private static readonly XElement PageBreakAfter;
        private static readonly XElement PageBreakBefore;

        private static readonly List<Exception> _errors;

        static XmlToHtmlParser()
        {
            PageBreakAfter = CreateNode(@"<p class=""page-break-after"" style=""page-break-after: always;""></p>");
            PageBreakBefore = CreateNode(@"<p class=""page-break-before"" style=""page-break-before: always;""></p>");
            _errors = new List<Exception>();
            // Unlocks the Chilkat bundle once per process, before any Crypt2 is created in
            // GetXMLFromP7M.
            Global gbl = new Global();
            gbl.UnlockBundle(@"CHILKAT_UNLOCK_CODE");
        }

        public static IEnumerable<Exception> Errors
        {
            // A read-only view, so callers can list the errors but only this class adds them.
            get { return _errors.AsReadOnly(); }
        }

        public static StringWriter ParseXml(string xmlfile, string xsltfile)
        {
            var xmlFileAttribute = File.GetAttributes(xmlfile);

            // A folder with one file is treated like that file, a folder with several files has
            // all of them merged, and an empty folder gives an empty writer.
            if(xmlFileAttribute.HasFlag(FileAttributes.Directory))
            {
                var files = Directory.EnumerateFiles(xmlfile).ToArray();

                if(files.Length == 1)
                    return ParseSingleXml(files[0], xsltfile);
                else if (files.Length > 1)
                    return ParseXmlInOneFile(files, xsltfile);

                return new StringWriter();
            }

            return ParseSingleXml(xmlfile, xsltfile);
        }
        
        public static StringWriter ParseXmlInOneFile(IEnumerable<string> xmlfiles, string xsltfile)
        {
            var output = new StringWriter();
            var first = true;

            XDocument doc = null;
            XElement firstBody = null;

            var xslt = new XslCompiledTransform();
            // The style sheet is compiled once and reused for every file.
            xslt.Load(xsltfile);

            foreach(var xmlfile in xmlfiles)
            {
                try
                {
                    var xml = GetXMLFromFile(xmlfile);

                    var html = TransformHtml(xslt, xml, null);

                    var currentDoc = XDocument.Parse(html);

                    // The first document that transforms successfully becomes the result, so if
                    // the first file fails, the next successful file takes its place.
                    if (first)
                    {
                        first = false;
                        doc = currentDoc;
                        // local-name() matches html and body whether or not the output uses the
                        // XHTML namespace.
                        firstBody = currentDoc.XPathSelectElement("/*[local-name() = 'html']/*[local-name() = 'body']");
                    }
                    else
                    {
                        var elements = currentDoc.XPathSelectElements("/*[local-name() = 'html']/*[local-name() = 'body']/*");

                        // Each later document is preceded by a break-after and a break-before
                        // paragraph, so printing starts it on a new page. Three files give the
                        // body contents A, breaks, B, breaks, C.
                        firstBody.Add(PageBreakAfter);
                        firstBody.Add(PageBreakBefore);

                        // Only the children of the later body are carried over; its head is
                        // dropped.
                        firstBody.Add(elements.ToArray());

                    }
                }
                catch (Exception e)
                {
                    _errors.Add(e);
                }
            }

            // If every file failed, the writer stays empty.
            if (doc != null)
                output.Write(doc.ToString());

            return output;
        }

        public static TransformationResult ParseMultipleXml(string xmlfile, string xsltfile)
        {
            var xmlFileAttribute = File.GetAttributes(xmlfile);

            if (xmlFileAttribute.HasFlag(FileAttributes.Directory))
            {
                var files = Directory.EnumerateFiles(xmlfile).ToArray();

                // A one-file folder is transformed on its own, and its entry is named after that
                // file.
                if (files.Length == 1) {
                    using (var xml = ParseSingleXml(files[0], xsltfile))
                        return new TransformationResult(new[] { Path.GetFileNameWithoutExtension(files[0]) }, new[] { xml.ToString() });
                }
                else if (files.Length > 1)
                    return ParseMultipleXml(files, xsltfile);

                // An empty folder yields two empty lists.
                return new TransformationResult(new string[0], new string[0]);
            }

            // For a single file, a failed transform still yields one entry, with empty HTML,
            // because ParseSingleXml records the error instead of throwing.
            using (var xml = ParseSingleXml(xmlfile, xsltfile))
                return new TransformationResult(new[] { Path.GetFileNameWithoutExtension(xmlfile) }, new[] { xml.ToString() });
        }

        public static TransformationResult ParseMultipleXml(IEnumerable<string> xmlfiles, string xsltfile)
        {
            var indexes = new List<string>();
            var htmls = new List<string>();
            var xslt = new XslCompiledTransform();
            xslt.Load(xsltfile);
            // Files are sorted by full path, so within one folder the bookmarks follow file-name
            // order.
            foreach (var xmlfile in xmlfiles.OrderBy(s => s))
            {
                try
                {
                    var xml = GetXMLFromFile(xmlfile);

                    // The HTML comes first, so a file whose transform throws leaves no name
                    // behind to shift the later titles.
                    htmls.Add(TransformHtml(xslt, xml, null));
                    indexes.Add(Path.GetFileNameWithoutExtension(xmlfile));

                }
                catch (Exception e)
                {
                    _errors.Add(e);
                }
            }

            return new TransformationResult(indexes, htmls);
        }

        public static StringWriter ParseSingleXml(string xmlfile, string xsltfile)
        {
            try
            {
                // Any failure, from an invalid p7m to a broken style sheet, is recorded and
                // answered with an empty writer.
                var xml = GetXMLFromFile(xmlfile);

                var xslt = new XslCompiledTransform();
                xslt.Load(xsltfile);

                var output = new StringWriter();

                output.Write(TransformHtml(xslt, xml, null));

                return output;
            }
            catch (Exception e)
            {
                _errors.Add(e);
                return new StringWriter();
            }
        }

        static XElement CreateNode(string content)
        {
            return XElement.Parse(content);
        }
        
        /// <summary>
        /// Runs the transform into a string, then looks at the html/body element of the output.
        /// Output whose body has content is returned unchanged; otherwise a fallback list is built
        /// from the input and the page is serialized again.
        /// </summary>
        static string TransformHtml(this XslCompiledTransform xslt, IXPathNavigable input, XsltArgumentList arguments)
        {
            var render = "";
            using (var strWriter = new StringWriter())
            {
                using (var writer = new XmlNonSelfClosingWriter(strWriter))
                {
                    xslt.Transform(input, arguments, writer);
                }
                render = strWriter.ToString();
            }
            // The output must be well-formed XML here, or Parse throws and the caller records the
            // error.
            var html = XDocument.Parse(render);

            var body = html.XPathSelectElement("/*[local-name() = 'html']/*[local-name() = 'body']");
            
            // A missing body, or one that has any node, returns the raw output; only a body that
            // exists and is empty gets the fallback.
            if (body == null || body.Nodes().Any()) return render;

            // Selects every element that has no child elements, that is, each leaf field of the
            // input, in document order.
            var nodes = input.CreateNavigator().Select("//*[count(./*) = 0]");
            var ul = new XElement("ul");
            while (nodes.MoveNext())
            {
                var nav = nodes.Current;
                if (nav.IsNode)
                {
                    // Each leaf becomes a list item: the element name in bold followed by its text
                    // cut to 100 characters. For example, <Total>12.50</Total> gives "Total:
                    // 12.50".
                    var bold = new XElement("strong", string.Format("{0}: ", nav.Name));
                    var li = new XElement("li");
                    li.Add(bold);
                    li.Add(nav.Value.Truncate(100));
                    ul.Add(li);
                }
            }
            body.Add(ul);

            // The changed document is written out through the same writer again, so empty elements
            // keep their full closing tags.
            render = "";
            using (var strWriter = new StringWriter())
            {
                using (var writer = new XmlNonSelfClosingWriter(strWriter))
                {
                    html.WriteTo(writer);
                }
                render = strWriter.ToString();
            }
            
            return render;
        }

        /// <summary>
        /// Null and empty strings come back unchanged. A 150-character value becomes its first 100
        /// characters plus "...", so the result is 103 characters long.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength) + "...";
        }

        static XPathDocument GetXMLFromFile(string fileName)
        {
            var fileWithoutP7m = fileName;
            // The extension test ignores case, so .p7m and .P7M both go through verification.
            if (Path.GetExtension(fileName).ToUpperInvariant() == ".P7M")
            {
                // Every p7m is unpacked to the same fixed temp path; XPathDocument reads the whole
                // file when it is built, so the next extraction can overwrite it.
                string pathXml = Path.Combine(Path.GetTempPath(), "tempFile.xml");

                GetXMLFromP7M(fileName, pathXml);

                fileWithoutP7m = pathXml;
            }

            return new XPathDocument(fileWithoutP7m);
        }

        static void GetXMLFromP7M(string pathP7M, string pathXML)
        {
            Chilkat.Crypt2 crypt = new Chilkat.Crypt2();
            // VerifyP7M checks the signature and writes the signed content to pathXML. A false
            // result becomes NotValidP7MException, which the callers record in Errors.
            bool success = crypt.VerifyP7M(pathP7M, pathXML);
            if (!success)
            {
                throw new NotValidP7MException(Path.GetFileName(pathP7M));
            }
        }
    }

    public class NotValidP7MException : Exception
    {
        public NotValidP7MException(string fileName) : base($"FIle {fileName} non valido")
        {
        }
    }
}
