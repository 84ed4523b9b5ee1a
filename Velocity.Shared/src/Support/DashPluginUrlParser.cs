/*
 * Parses the part of a dash-plugin URL after the scheme. For example,
 * "/?keys=css,js&query=border%20box" gives keywords css and js and the search text "border box".
 */
namespace Velocity.Shared.Support
{
    using System.Collections.Generic;
    using System.Linq;

    public class DashPluginUrlParser : MiniParser
    {
        public DashPluginUrlParser(string text)
            : base(text)
        {
        }

        public SearchRequest Parse()
        {
            IEnumerable<string> keywords = Enumerable.Empty<string>();
            string searchText = "";

            Char('/');

            // in case the query is followed by a '/' right before "?keys="
            if (Char('?') == false && GetLastChar() == '/')
            {
                TrimLastChar();
            }

            while (IsDone() == false)
            {
                string paramName = StringUntil('=');
                Char('=');
                string paramValues = StringUntil('&');
                // Unknown parameter names are ignored, and a repeated name keeps only its last
                // value.
                switch (paramName)
                {
                    case "keys":
                        // Empty entries, as in "a,,b", are dropped; unlike the query, keywords are
                        // not unescaped.
                        keywords = paramValues.Split(',').Where(s => !string.IsNullOrWhiteSpace(s));
                        break;

                    case "query":
                        searchText = System.Uri.UnescapeDataString(paramValues);
                        break;
                }

                Char('&');
            }

            return new SearchRequest(searchText, keywords);
        }
    }
}
