/*
 * Builds the list of installable docsets from a docset provider and lets the user install or
 * remove them. Initialize fetches the docset families and gets each family's latest version. An
 * entry is marked Installed when the docsets manager has a library key for that version. Otherwise
 * it attaches an install activity the installer already has, or else it is marked Available.
 * Initialized completes once the list is built or has failed. Install and Remove act on one entry,
 * and Dispose disposes every entry view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using PCLStorage;
using Serilog;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.ViewModels
{
    public class AddDocsetsViewModelBase : IAddContentViewModel, IViewModel, IDisposable
    {
        private readonly IDocsetProvider _docsetProvider;
        private readonly IDocsetsManager _docsetsManager;
        private readonly IDocsetInstaller2 _docsetInstaller;
        private readonly IAddDocsetInteractionService _interactionService;

        public AddDocsetsViewModelBase(IDocsetProvider docsetProvider, IDocsetsManager docsetsManager,
                                   IDocsetInstaller2 docsetInstaller, IAddDocsetInteractionService interactionService)
        {
            _docsetProvider = docsetProvider;
            _docsetsManager = docsetsManager;
            _docsetInstaller = docsetInstaller;
            _interactionService = interactionService;
        }

        public async void Initialize()
        {
            // Once Initialized has completed, a later call does nothing.
            if (_tcsInitialized.Task.IsCompleted) return;

            try
            {
                // Failures of the family fetch are handed to the interaction service's handler,
                // labelled as the User Contributed source.
                var families = await Patterns.OptionalRetryAsync(
                    () => _docsetProvider.GetAvailableDocsetFamilies(CancellationToken.None),
                    e => _interactionService.OnGetDocsetGetFamiliesException("User Contributed", e)
                    );

                foreach (var family in families)
                {
                    var icon = _docsetProvider.GetIcon(family);

                    var latestVersion = await _docsetProvider.GetLatestVersion(family, CancellationToken.None);

                    DocsetViewModelForAdd vm;
                    var libraryKey = _docsetsManager.GetLibraryKey(latestVersion.Provider, latestVersion.Identifier);
                    // A non-zero library key means the latest version is already in the library,
                    // and zero means it is not installed.
                    if (libraryKey != 0)
                    {
                        vm = new DocsetViewModelForAdd(family)
                             {
                                 Title = latestVersion.Title,
                                 Status = DocsetStatus.Installed,
                             };
                    }
                    else
                    {
                        var activity = _docsetInstaller.GetExistingActivity(latestVersion);
                        // An install already under way for this version is attached, so the entry
                        // follows its progress and status.
                        if (activity != null)
                        {
                            vm = new DocsetViewModelForAdd(family)
                                 {
                                     Title = latestVersion.Title,
                                 };
                            vm.Attach(activity);
                        }
                        else
                        {
                            vm = new DocsetViewModelForAdd(family)
                                 {
                                     Title = latestVersion.Title,
                                     Status = DocsetStatus.Available,
                                 };
                        }
                    }
                    vm.Icon = icon.Icon;
                    vm.Icon2x = icon.Icon2x;

                    // Entries are keyed by the latest version. Dictionary.Add throws on a
                    // duplicate key, which the catch below turns into an empty list.
                    _viewModels.Add(latestVersion, vm);

                    // The list is rebuilt and sorted by title after each family, so a binding sees
                    // it grow as families load, e.g. after "Ruby" then "Go" it holds Go, Ruby.
                    Docsets = new List<DocsetViewModelForAdd>(_viewModels.Values.OrderBy(dsvm => dsvm.Title));
                }

            }
            catch (Exception e)
            {
                // On cancellation or any other failure the list is empty rather than null, so
                // bindings still have a collection.
                if (!(e is OperationCanceledException))
                    Log.Error(e, "User Contributed: the docset list could not be built");
                Docsets = new List<DocsetViewModelForAdd>();
            }

            // Completes Initialized whether the list was built or the catch emptied it.
            _tcsInitialized.SetResult(true);
        }

        public Task Initialized { get { return _tcsInitialized.Task; } }


        readonly TaskCompletionSource<bool> _tcsInitialized = new TaskCompletionSource<bool>();

        public List<DocsetViewModelForAdd> Docsets { get; private set; }

        /// <summary>
        /// Each entry view model, keyed by the docset version it was built for; Dispose walks these
        /// values.
        /// </summary>
        readonly Dictionary<AvailableDocset, DocsetViewModelForAdd> _viewModels = new Dictionary<AvailableDocset, DocsetViewModelForAdd>();


        /// <summary>
        /// Looks up the latest version again at install time rather than reusing the one seen
        /// during Initialize. It then starts the install and attaches the returned activity so the
        /// entry tracks it.
        /// </summary>
        public async void Install(DocsetViewModelForAdd dsvm)
        {
            // get the latest version
            var ds = await _docsetProvider.GetLatestVersion(dsvm.AvailableDocsetFamily, CancellationToken.None);
            var activity = _docsetInstaller.InstallDocset(dsvm.AvailableDocsetFamily, ds);
            dsvm.Attach(activity);
        }

        public async void Remove(DocsetViewModelForAdd dsvm)
        {
            // get the latest version
            var ds = await _docsetProvider.GetLatestVersion(dsvm.AvailableDocsetFamily, CancellationToken.None);
            var libraryKey = _docsetsManager.GetLibraryKey(ds.Provider, ds.Identifier);
            // There is nothing to remove when the latest version has no library key.
            if (libraryKey == 0) return;

            await _docsetsManager.RemoveDocsetAsync(libraryKey);

            // After removal the entry returns to Available, so it can be installed again.
            dsvm.Status = DocsetStatus.Available;
        }


        private readonly CompositeDisposable _subs = new CompositeDisposable();
        public void Dispose()
        {
            _subs.Dispose();
            foreach (var viewModel in _viewModels)
            {
                viewModel.Value.Dispose();
            }
        }
    }
}
