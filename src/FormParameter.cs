/*
 * Carries the command-line window options to MainForm; a null coordinate makes the form use its
 * default origin or the screen edge.
 */
namespace XmlToHtmlReader
{
    public class FormParameter
    {
        public string Title { get; set; }
        public bool TopMost { get; set; }
        public int? XStart { get; set; }
        public int? XEnd { get; set; }
        public int? YStart { get; set; }
        public int? YEnd { get; set; }
    }
}
