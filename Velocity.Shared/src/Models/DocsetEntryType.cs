/*
 * Base description of one entry category: its type id and how many entries it holds.
 */
namespace Velocity.Shared.Models
{
    public class DocsetEntryType
    {
        public DocsetEntryType(string entryType, int count)
        {
            EntryType = entryType;
            Count = count;
        }

        public string EntryType { get; private set; }
        public int Count { get; private set; }
    }
}
