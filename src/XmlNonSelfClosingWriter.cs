/*
 * An XML writer that always writes a separate closing tag for elements. XmlToHtmlParser sends both
 * the XSLT output and the rebuilt fallback page through it, so empty HTML elements such as an
 * empty p come out as a start tag followed by an end tag.
 */
using System.IO;
using System.Xml;

namespace XmlToHtmlReader
{
    class XmlNonSelfClosingWriter : XmlTextWriter
    {
        public XmlNonSelfClosingWriter(StringWriter stream) : base(stream)
        {
        }


        /// <summary>
        /// Format XML following:
        /// &lt;name&gt;&lt;/name&gt; rather then more compact &lt;name /&gt;
        ///   
        /// Especially useful for XHTML and parsing XML with a browser.
        /// </summary>      
        public override void WriteEndElement()
        {
            base.WriteFullEndElement();
        }
    }
}
