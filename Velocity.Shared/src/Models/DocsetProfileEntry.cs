/*
 * Records whether the docset with this library key is enabled in a profile.
 */
namespace Velocity.Shared.Models
{
    public class DocsetProfileEntry
    {
        public int Key { get; set; }
        public bool Enabled { get; set; }
    }
}
