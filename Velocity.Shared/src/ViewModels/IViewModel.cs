/*
 * View model contract required by IViewManager, with one initialization step.
 */
namespace Velocity.Shared.ViewModels
{
    public interface IViewModel
    {
        void Initialize();
    }
}
