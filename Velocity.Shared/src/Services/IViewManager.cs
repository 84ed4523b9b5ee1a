using System;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Views are built from view model factories, so each call can get a fresh view model.
    /// </summary>
    public interface IViewManager
    {

        /// <summary>
        /// Shows a modeless/non-modal view instance.
        /// </summary>
        void ShowModelessView<T>(Func<T> vmFactory) where T : IViewModel;

        /// <summary>
        /// Shows a modal view...
        /// </summary>
        int ShowModalView<T>(Func<T> vmFactory) where T : IViewModel;

        /// <summary>
        /// Gets a control object for the view model..
        /// </summary>
        object GetControlView(IViewModel vm);
    }
}
