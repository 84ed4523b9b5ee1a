/*
 * Holds a search string and a list of keywords lowercased with the invariant culture; the search
 * text keeps its case.
 */
namespace Velocity.Shared.Support
{
    using System.Collections.Generic;
    using System.Linq;

    public class SearchRequest
    {
        private readonly string _search;
        private readonly List<string> _keywords;

        public SearchRequest(string search)
        {
            _search = search;
            _keywords = new List<string>();
        }

        public SearchRequest(string search, IEnumerable<string> keywords)
        {
            _search = search;
            // The sequence is enumerated once here and copied, so a caller's lazy query runs at
            // this point.
            _keywords = new List<string>(keywords.Select(a => a.ToLowerInvariant()));
        }

        public void AddKeyword(string keyword)
        {
            _keywords.Add(keyword.ToLowerInvariant());
        }

        public string Search
        {
            get { return _search; }
        }

        /// <summary>
        /// Returns the list itself rather than a copy; items added through it are not lowercased.
        /// </summary>
        public List<string> Keywords
        {
            get { return _keywords; }
        }
    }
}
