/*
 * Common base type that the button, separator and tab backstage entries derive from.
 */
namespace Velocity.Shared.Framework
{
    public class BackstageItemViewModel
    {
        public BackstageItemViewModel()
        {
        }
    }
}
