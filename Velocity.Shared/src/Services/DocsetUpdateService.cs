/*
 * Checks installed docsets for newer versions and updates them, either on demand or every five
 * minutes while AutoUpdate is on. Start waits for the docset manager to load before any periodic
 * checking can begin; until then, setting AutoUpdate only records the flag. A check groups the
 * manager's docsets by source and looks up a registered provider for each source. For each
 * provider it opens an update scope, waits for it to initialize, then queries and updates that
 * provider's docsets concurrently, while a legacy updater check runs alongside. Callers can wait
 * for the most recent check through CheckForUpdatesWaitAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Features.Indexed;
using Nito.AsyncEx;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;
using Velocity.Shared.Updaters;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Update service which keeps track of all registered <see cref="IUpdatable"/> instances.
    /// </summary>
    public class DocsetUpdateService : IDocsetUpdateService, IStartable
    {
        /// <summary>
        /// Keyed by the same string as DocsetToCheck.Provider, which comes from a docset's Source;
        /// a source with no entry here is skipped.
        /// </summary>
        private readonly IIndex<string, IDocsetProvider> _docsetProviders;
        private readonly IDocsetsManager _docsetsManager;
        private readonly IDocsetUpdater _docsetUpdater;
        private readonly AddDashDocsetsStaticViewModel _legacyUpdater;
        /// <summary>
        /// Completion source of the most recently started check; null when no check is running, so
        /// waiters get an already completed task.
        /// </summary>
        private TaskCompletionSource<object> _tcsCheckForUpdates;

        /// <summary>
        /// Null until Start has finished waiting for load; afterwards it holds the current interval
        /// subscription, and assigning a new one disposes the old one.
        /// </summary>
        private SerialDisposable _updateCheckSub;
        private bool _autoUpdate;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocsetUpdateService"/> class.
        /// </summary>
        public DocsetUpdateService(
                IIndex<string, IDocsetProvider> docsetProviders,
                IDocsetsManager docsetsManager,
                IDocsetUpdater docsetUpdater,
                AddDashDocsetsStaticViewModel legacyUpdater)
        {
            _docsetProviders = docsetProviders;
            _docsetsManager = docsetsManager;
            _docsetUpdater = docsetUpdater;
            _legacyUpdater = legacyUpdater;
        }

        /// <summary>
        /// <see cref="IDocsetUpdateService.AutoUpdate"/>
        /// </summary>
        public bool AutoUpdate
        {
            get { return _autoUpdate; }
            set
            {
                if (_autoUpdate == value)
                    return;

                _autoUpdate = value;

                // Before Start creates the subscription holder, only the flag changes; Start reads
                // the flag later and begins checks then.
                if (_updateCheckSub == null)
                    return;

                // Turning on restarts the five-minute timer without an immediate check; turning
                // off disposes the running timer.
                if (_autoUpdate)
                    StartAutoUpdateChecks(checkNow: false);
                else
                    _updateCheckSub.Disposable = null;
            }
        }

        /// <summary>
        /// <see cref="IStartable.Start"/>
        /// </summary>
        public async void Start()
        {
            await _docsetsManager.WaitForLoad();

            _updateCheckSub = new SerialDisposable();

            if (AutoUpdate)
                StartAutoUpdateChecks(checkNow: true);
        }

        private void StartAutoUpdateChecks(bool checkNow)
        {
            _updateCheckSub.Disposable = Observable.Interval(TimeSpan.FromMinutes(5))
                .ObserveOnUiThread()
                .Subscribe(_ => CheckForUpdatesAsync(false, CancellationToken.None));

            // Only Start asks for an immediate check, so the first check at startup does not wait
            // five minutes.
            if (checkNow)
                UiThread.Run(() => CheckForUpdatesAsync(false, CancellationToken.None));
        }

        /// <summary>
        /// <see cref="IDocsetUpdateService.CheckForUpdatesAsync"/>
        /// </summary>
        public async Task CheckForUpdatesAsync(bool force, CancellationToken ct)
        {
            var tcsCheckForUpdates = _tcsCheckForUpdates = new TaskCompletionSource<object>();

            try
            {
                IDocsetProvider docsetProvider;
                // Started before the provider checks and awaited after them, so the legacy check
                // runs in parallel with them.
                var legacyUpdateTask = _legacyUpdater.CheckForUpdates(true);

                // Example: docsets A and B with source x and C with source y, where only x is
                // registered, give one scope for x covering A and B; C is dropped.
                await Task.WhenAll(
                    GetDocsetsToCheck()
                        .GroupBy(docset => docset.Provider)
                        .Select(providerDocsets => new { providerDocsets, providerId = providerDocsets.Key })
                        .Select(a => new { a.providerDocsets, a.providerId, provider = _docsetProviders.TryGetValue(a.providerId, out docsetProvider) ? docsetProvider : null })
                        .Where(a => a.provider != null)
                        .Select(a => new { a.provider, docsets = a.providerDocsets.Where(d => d.Provider == a.providerId) })
                        .Select(a => UpdateProviderAsync(a.provider.GetUpdateScope(), a.docsets, ct))
                );

                await legacyUpdateTask;
            }
            finally
            {
                // This runs even when a check throws, so callers waiting on
                // CheckForUpdatesWaitAsync are always released. An older check that ends first
                // leaves the newest one's field in place.
                tcsCheckForUpdates.SetResult(null);
                if (_tcsCheckForUpdates == tcsCheckForUpdates)
                    _tcsCheckForUpdates = null;
            }
        }

        /// <summary>
        /// Makes callers able to wait until update checks are finished.
        /// </summary>
        public Task CheckForUpdatesWaitAsync()
        {
            if (_tcsCheckForUpdates != null)
                return _tcsCheckForUpdates.Task;

            return TaskConstants.Completed;
        }

        private async Task UpdateProviderAsync(IProviderUpdateScope updateScope, IEnumerable<DocsetToCheck> docsets, CancellationToken ct)
        {
            // No status query is made until the provider's scope has finished initializing.
            await updateScope.Initialized;

            await Task.WhenAll(
                docsets.Select(d => CheckAndUpdateDocsetAsync(updateScope, d, ct))
            );
        }

        private async Task CheckAndUpdateDocsetAsync(IProviderUpdateScope updateScope, DocsetToCheck docset, CancellationToken ct)
        {
            var status = await updateScope.GetUpdateStatus(docset.Identifier, docset.Version, ct);
            if (!status.NeedsUpdate)
                return;

            // Awaiting UpdateTask makes this docset's check, and so the whole check, end only
            // after the update itself ends.
            await _docsetUpdater
                .UpdateDocset(status.DocsetFamily, status.Docset, docset.ManagerKey)
                .UpdateTask;
        }

        IEnumerable<DocsetToCheck> GetDocsetsToCheck()
        {
            // Deferred: the manager's docsets are read when the check enumerates this, not when it
            // is called.
            return _docsetsManager.AllDocsets.Select(d => new DocsetToCheck(d.Key, d.Id, d.Source, d.Version));
        }

        class DocsetToCheck
        {
            public DocsetToCheck(int managerKey, string identifier, string provider, string version)
            {
                ManagerKey = managerKey;
                Identifier = identifier;
                Provider = provider;
                Version = version;
            }

            public int ManagerKey { get; }

            public string Identifier { get; }

            public string Provider { get; }

            public string Version { get; }
        }
    }
}
