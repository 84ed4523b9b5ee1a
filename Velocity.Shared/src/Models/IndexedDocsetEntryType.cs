/*
 * Merged entry type keeping every raw database type name it combines.
 */
namespace Velocity.Shared.Models
{
    public class IndexedDocsetEntryType : DocsetEntryType
    {
        public IndexedDocsetEntryType(string entryType, int count, string[] dbEntryTypes)
            : base(entryType, count)
        {
            DbEntryTypes = dbEntryTypes;
        }

        public string[] DbEntryTypes { get; private set; }
    }
}
