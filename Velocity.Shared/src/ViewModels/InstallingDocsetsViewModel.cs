/*
 * Owns the one observable collection of install progress items that other view models add to and
 * remove from.
 */
using System.Collections.ObjectModel;

namespace Velocity.Shared.ViewModels
{
    public class InstallingDocsetsViewModel
    {
        public InstallingDocsetsViewModel()
        {
            InstallingDocsets = new ObservableCollection<ProgressInfoViewModel>();
        }

        public ObservableCollection<ProgressInfoViewModel> InstallingDocsets { get; private set; }
    }
}
