/*
 * Holds raw icon image bytes at normal and double resolution.
 */
namespace Velocity.Shared.Models
{
    public class DocsetIcon
    {
        public DocsetIcon(byte[] icon, byte[] icon2X)
        {
            Icon = icon;
            Icon2x = icon2X;
        }

        public byte[] Icon { get; private set; }
        public byte[] Icon2x { get; private set; }
    }
}
