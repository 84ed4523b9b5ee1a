/*
 * Describes a backstage tab by its caption and a factory that builds the view model for its
 * content.
 */
namespace Velocity.Shared.Framework
{
    using System;
    using ViewModels;

    public class BackstageTabItemViewModel : BackstageItemViewModel
    {
        public string Caption { get; set; }

        public Func<IViewModel> ViewModelFactory { get; set; }
    }
}
