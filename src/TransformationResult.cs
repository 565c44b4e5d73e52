/*
 * Pairs bookmark titles with the HTML pages built from the same files, in matching order, so item
 * n of Indexes names item n of Htmls. PdfSaver walks the two lists side by side.
 */
using System;
using System.Collections.Generic;

namespace XmlToHtmlReader
{
    public class TransformationResult
    {
        readonly Tuple<IEnumerable<string>, IEnumerable<string>> _list;

        public TransformationResult(IEnumerable<string> index, IEnumerable<string> htmls)
        {
            _list = Tuple.Create(index, htmls);
        }

        public IEnumerable<string> Indexes
        {
            get { return _list.Item1; }
        }

        public IEnumerable<string> Htmls
        {
            get { return _list.Item2; }
        }
    }
}
