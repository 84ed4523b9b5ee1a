using Velocity.Shared.Framework;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace Velocity.Shared.ViewModels
{
    /// <summary>
    /// Provides the prime view model for backstage.
    /// </summary>
    public interface IBackstageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The items that display in the left-hand menu. These items produce "views" on the right.
        /// </summary>
        ObservableCollection<BackstageItemViewModel> BackstageItems { get; }

        /// <summary>
        /// Is the backstage view visible?
        /// </summary>
        bool BackstageVisible { get; set; }

        /// <summary>
        /// The tab item whose view is shown on the right; expected to be one of BackstageItems.
        /// </summary>
        BackstageTabItemViewModel CurrentBackstageTabItem { get; set; }
    }
}
