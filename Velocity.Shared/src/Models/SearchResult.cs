namespace Velocity.Shared.Models
{
    /// <summary>
    /// One search hit: the entry found and its score; the results grid shows Title and Score.
    /// </summary>
    public class SearchResult
    {
        public SearchResult(DocsetEntry entry, float score)
        {
            Entry = entry;
            Score = score;
        }

        public DocsetEntry Entry { get; private set; }
        public float Score { get; private set; }

        public string Title
        {
            get { return Entry.Name; }
        }

        public string EntryTypeImageId
        {
            get { return "DashTypeIcon:" + Entry.EntryType; }
        }

        public string DocsetImageId
        {
            get { return Entry.Docset.IconId; }
        }

        public string GetAbsoluteUrl()
        {
            return Entry.GetAbsoluteUrl();
        }
    }
}
