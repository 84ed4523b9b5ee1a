/*
 * Marks a divider between backstage entries and carries no data of its own.
 */
namespace Velocity.Shared.Framework
{
    public class BackstageSeparatorItemViewModel : BackstageItemViewModel
    {
    }
}
