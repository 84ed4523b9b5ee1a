/*
 * Reads the scheme in lowercase, requires "://" after it, and hands the rest to the dash or
 * dash-plugin parser. Empty text, a malformed prefix or any other scheme gives null.
 */
namespace Velocity.Shared.Support
{
    public class SearchUrlParser : MiniParser
    {
        public SearchUrlParser(string text)
            : base(text)
        {
        }

        public SearchRequest Parse()
        {
            if (IsDone())
            {
                return null;
            }

            var schema = StringUntil(':').ToLowerInvariant();
            if (!Char(':'))
            {
                return null;
            }

            if (!Char('/'))
            {
                return null;
            }

            if (!Char('/'))
            {
                return null;
            }

            var rest = StringUntilDone();
            switch (schema)
            {
                case "dash":
                    return new DashUrlParser(rest).Parse();

                case "dash-plugin":
                    return new DashPluginUrlParser(rest).Parse();
            }

            return null;
        }
    }
}
