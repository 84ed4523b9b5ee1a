/*
 * Splits text of the form keyword:query: "css:border" gives the search "border" with keyword
 * "css", "a:b:c" gives keyword "a" and search "b:c", and text without a colon becomes the whole
 * search.
 */
namespace Velocity.Shared.Support
{
    public class BasicSearchTextParser : MiniParser
    {
        public BasicSearchTextParser(string text)
            : base(text)
        {
        }

        public SearchRequest Parse()
        {
            string firstToken = StringUntil(':');
            if (IsDone())
            {
                return new SearchRequest(firstToken);
            }

            Char(':');
            var request = new SearchRequest(StringUntilDone());
            request.AddKeyword(firstToken);
            return request;
        }
    }
}
