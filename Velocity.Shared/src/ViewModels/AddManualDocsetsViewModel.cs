/*
 * Imports a docset archive the user picks from disk and shows its install progress in a shared
 * list. Import asks the file dialog for one .docset.tgz path, starts the install on a background
 * task, and adds a progress entry that follows the installer's reports. When the install succeeds,
 * is cancelled or fails, the status text says so for two seconds, then the entry is removed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PCLStorage;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.ViewModels
{
    public class AddManualDocsetsViewModel : IAddContentViewModel, IViewModel
    {
        private readonly InstallingDocsetsViewModel _installingDocsetsVm;
        private readonly IOpenFileDialogService _openFileDialogService;
        private readonly IDocsetInstaller _docsetInstaller;

        public AddManualDocsetsViewModel(InstallingDocsetsViewModel installingDocsetsVm,
                                   IOpenFileDialogService openFileDialogService,
                                   IDocsetInstaller docsetInstaller)
        {
            _installingDocsetsVm = installingDocsetsVm;
            _docsetInstaller = docsetInstaller;
            _openFileDialogService = openFileDialogService;
        }

        public void Initialize()
        {
        }

        public async void Import()
        {
            var args = new OpenFileDialogInputArgs
            {
                Types = new FileDialogFileType[]
                {
                    new FileDialogFileType("docset", new[] { "*.docset.tgz" }, null)
                }
            };
            // SingleOrDefault gives null when the dialog returns no path, which ends the import,
            // and more than one path would throw.
            var pathName = _openFileDialogService.GetFilePathsToOpen(args).SingleOrDefault();
            if (pathName == null) return;

            using(AppLog.ActionScope("AddManualDocsets", "Import", pathName))
            {
                // The library entry is identified by the file name alone, e.g. "Foo.docset.tgz",
                // with Import as its source.
                var dsle = new DocsetLibraryEntry
                {
                    Source = "Import",
                    Id = Path.GetFileName(pathName)
                };

                var progress = new ObservableProgress<int>();
                // The install runs on the thread pool and is awaited below, so the progress entry
                // can be added to the list first.
                var taskInstall = Task.Run(() => _docsetInstaller.InstallAsync(Path.GetFileName(pathName), pathName, dsle, progress));

                var progressVm = new ProgressInfoViewModel
                {
                    Status = "Installing " + dsle.Id + "..."
                };
                // Each progress report sets the entry's percentage.
                progress.Subscribe(a => progressVm.PercentComplete = a);
                InstallingDocsets.Add(progressVm);

                try
                {
                    await taskInstall;
                    progressVm.Status = "Installed " + dsle.Id + ".";
                }
                catch (OperationCanceledException)
                {
                    progressVm.Status = "Cancelled " + dsle.Id + ".";
                }
                catch (Exception e)
                {
                    progressVm.Status = "Failed " + dsle.Id + ": " + e.GetUserMessage();
                }

                // Leaves the final status visible for two seconds before the entry is removed.
                await Task.Delay(2000);

                InstallingDocsets.Remove(progressVm);
            }
        }

        /// <summary>
        /// The collection belongs to the injected InstallingDocsetsViewModel, so it is shared with
        /// whatever else uses that view model.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ProgressInfoViewModel> InstallingDocsets
        {
            get { return _installingDocsetsVm.InstallingDocsets; }
        }
    }
}
