/*
 * Parses the part of a dash URL after the scheme, such as "/?css:border" or "css:border", by
 * unescaping the rest and handing it to BasicSearchTextParser.
 */
namespace Velocity.Shared.Support
{
    public class DashUrlParser : MiniParser
    {
        public DashUrlParser(string text)
            : base(text)
        {
        }

        public SearchRequest Parse()
        {
            Char('/');

            // in case the query is followed by a '/'
            if (Char('?') == false && GetLastChar() == '/')
            {
                TrimLastChar();
            }

            var parser = new BasicSearchTextParser(System.Uri.UnescapeDataString(StringUntilDone()));
            return parser.Parse();
        }
    }
}
