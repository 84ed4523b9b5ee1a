/*
 * Imports a local docset archive chosen by the user and shows its install progress. Import asks
 * for a single docset .tgz file, runs the installer on a background task, and adds a progress item
 * to the collection shared through InstallingDocsetsViewModel. Installer progress reports flow
 * into that item, its status text reflects success, cancellation or failure, and after two seconds
 * the item is removed again.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.ViewModels
{
    public class AddXCodeDocsetsViewModel : IAddContentViewModel
    {
        private readonly InstallingDocsetsViewModel _installingDocsetsVm;
        private readonly IOpenFileDialogService _openFileDialogService;
        private readonly IDocsetInstaller _docsetInstaller;

        public AddXCodeDocsetsViewModel(InstallingDocsetsViewModel installingDocsetsVm, IOpenFileDialogService openFileDialogService, IDocsetInstaller docsetInstaller)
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
            // SingleOrDefault yields null when the dialog returns no path and throws if it returns
            // more than one.
            var pathName =
                _openFileDialogService.GetFilePathsToOpen(
                    new OpenFileDialogInputArgs
                    {
                        Types = new[]
                        {
                            new FileDialogFileType("docset", new[] { "*.docset.tgz" }, null),
                        }
                    }).SingleOrDefault();

            if (pathName == null)
            {
                return;
            }

            using (AppLog.ActionScope("AddXCodeDocsets", "Import", pathName))
            {
                // The file name serves as both the install name and the library entry Id, e.g.
                // "Foo.docset.tgz" for "C:\x\Foo.docset.tgz".
                var dsle = new DocsetLibraryEntry { Source = "Import", Id = Path.GetFileName(pathName) };
                var progress = new ObservableProgress<int>();
                // Task.Run keeps the installer off the calling thread; awaiting the task later
                // brings its outcome back here.
                var t = Task.Run(() => _docsetInstaller.InstallAsync(Path.GetFileName(pathName), pathName, dsle, progress));

                var progressVm = new ProgressInfoViewModel
                {
                    Status = "Installing " + dsle.Id + "...",
                };

                // Each reported integer is copied into the progress item's PercentComplete.
                progress.Subscribe(a => { progressVm.PercentComplete = a; });

                InstallingDocsets.Add(progressVm);

                try
                {
                    // Exceptions from the installer surface here and are turned into status text
                    // instead of propagating.
                    await t;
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

                // Keeps the final status visible for two seconds before the item disappears from
                // the shared list.
                await Task.Delay(2000);

                InstallingDocsets.Remove(progressVm);
            }
        }

        public ObservableCollection<ProgressInfoViewModel> InstallingDocsets
        {
            get { return _installingDocsetsVm.InstallingDocsets; }
        }
    }
}
