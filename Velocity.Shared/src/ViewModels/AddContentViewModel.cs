/*
 * Offers a fixed gallery of docset sources and swaps in a content view model for the selected one.
 * Initialize fills DocsetSources, selects the first entry and then subscribes to changes of
 * Selected. Each change looks up a factory keyed by the item's ImageId and builds a new content
 * view model from it. When a content view model is replaced, the old one is disposed through a
 * serial disposable, so only the current one stays alive.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using Autofac.Features.Indexed;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;

namespace Velocity.Shared.ViewModels
{
    public class AddContentViewModel : NotifyPropertyChangedBase, IViewModel
    {
        /// <summary>
        /// Factories keyed by a gallery item's ImageId; each call of a factory creates a fresh
        /// content view model.
        /// </summary>
        private readonly IIndex<string, Func<IAddContentViewModel>> _contentViewModelFactories;

        public AddContentViewModel(IIndex<string, Func<IAddContentViewModel>> contentViewModelFactories)
        {
            _contentViewModelFactories = contentViewModelFactories;
        }

        public void Initialize()
        {
            // The three sources are fixed, and their ImageId values double as keys into the
            // factory index, so a new entry needs a matching registration before it can show
            // content.
            DocsetSources = new ObservableCollection<GalleryItemViewModel>(new[]
                                                                            {
                                                                                new GalleryItemViewModel
                                                                                    {
                                                                                        ImageId = "Dash",
                                                                                        Caption = "Dash",
                                                                                        Description =
                                                                                            "Includes all of the docsets offered by Dash"
                                                                                    },
                                                                                new GalleryItemViewModel
                                                                                    {
                                                                                        ImageId = "UserContrib",
                                                                                        Caption =
                                                                                            "User Contributed",
                                                                                        Description =
                                                                                            "Includes all docsets from the user contributed repo\nmaintained by Dash"
                                                                                    },
                                                                                new GalleryItemViewModel
                                                                                    {
                                                                                        ImageId = "XCode",
                                                                                        Caption = "XCode",
                                                                                        Description =
                                                                                            "Import docsets for iOS7, Mac, etc.."
                                                                                    },
                                                                            });

            Selected = DocsetSources[0];

            // The subscription is made after the first item is selected, and each later change of
            // Selected runs SelectedChanged.
            this.WatchProperty(a => a.Selected).Subscribe(SelectedChanged);
        }

        public ObservableCollection<GalleryItemViewModel> DocsetSources { get; private set; }

        private GalleryItemViewModel _selected;
        public GalleryItemViewModel Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, "Selected", value); }
        }

        IAddContentViewModel _contentViewModel;
        public IAddContentViewModel ContentViewModel
        {
            get { return _contentViewModel; }
            set
            {
                // Setting the same instance again is ignored. Without this guard the serial
                // disposable would dispose the model that is still current.
                if (ReferenceEquals(_contentViewModel, value)) return;
                // Assigning to the serial disposable disposes the previous content view model. A
                // null value or one that is not IDisposable still disposes the old one but holds
                // nothing itself.
                _contentViewModelDisposable.Disposable = value as IDisposable;
                SetProperty(ref _contentViewModel, "ContentViewModel", value);
            }
        }

        /// <summary>
        /// Holds the current content view model as a disposable, so that each replacement disposes
        /// the one before it.
        /// </summary>
        readonly SerialDisposable _contentViewModelDisposable = new SerialDisposable();

        private void SelectedChanged(GalleryItemViewModel galleryItemViewModel)
        {
            Func<IAddContentViewModel> factory;
            // An ImageId with no registered factory clears the content instead of keeping the
            // previous one, and the null assignment disposes the old model.
            if (!_contentViewModelFactories.TryGetValue(galleryItemViewModel.ImageId, out factory))
            {
                ContentViewModel = null;
                return;
            }
            ContentViewModel = factory();
        }
    }
}
