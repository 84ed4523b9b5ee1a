using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using Autofac.Builder;
using DevExpress.XtraBars.Ribbon;
using Velocity.Shared;
using Velocity.Shared.Framework;
using Velocity.Shared.ProxyCredentials;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop;
using Velocity.Shared.WinDesktop.DevExpressUi;
using Velocity.Shared.WinDesktop.Services;
using Xunit;

namespace Velocity.Tests
{
    // The backstage test sets the process's UI context and WinForms' AutoInstall for a moment.
    [CollectionDefinition(nameof(ViewJobsTests), DisableParallelization = true)]
    public class ViewJobsCollection { }

    /// <summary>
    /// The jobs behind the backstage views and the trial reminder, through the view models and
    /// services as the container joins them; only the dialogs and the browser launcher are fakes.
    /// </summary>
    [Collection(nameof(ViewJobsTests))]
    public class ViewJobsTests : IDisposable
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-viewjobs-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly List<string> _calls = new List<string>();
        private readonly List<object> _shownViewModels = new List<object>();
        private string _chosenFile;

        public void Dispose()
        {
            // Background work of the container may still be writing there.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        [Fact]
        public async Task ImportedArchiveIsInstalledAndListedInManage()
        {
            using (var container = Build())
            {
                await container.Resolve<IDocsetsManager>().Load();

                var import = await Import(container, "Nimbus.docset.tgz");

                Assert.Equal("Installed Nimbus.docset.tgz.", import.InstallingDocsets.Single().Status);
                Assert.Equal(100, import.InstallingDocsets.Single().PercentComplete);
                var manage = container.Resolve<ManageDocsetsViewModel>();
                OnUiContext(manage.Initialize);
                var entry = manage.Docsets.Single();
                Assert.Equal(("Nimbus", "nimbus", true), (entry.Title, entry.Keyword, entry.Enabled));
                Assert.Same(entry, manage.Selection);
                Assert.True(File.Exists(Path.Combine(_root, "DefaultDocset", "Import", "Nimbus.docset", "Contents", "Info.plist")));
            }
        }

        [Fact]
        public async Task ADamagedArchiveShowsItsFailureOnBothImportPagesAndLeavesTheList()
        {
            using (var container = Build())
            {
                await container.Resolve<IDocsetsManager>().Load();
                _chosenFile = Path.Combine(Directory.CreateDirectory(Path.Combine(_root, "chosen")).FullName, "Broken.docset.tgz");
                File.WriteAllText(_chosenFile, "not an archive");
                var xcode = container.Resolve<AddXCodeDocsetsViewModel>();
                var manual = container.Resolve<AddManualDocsetsViewModel>();

                xcode.Import();
                await Until(() => xcode.InstallingDocsets.Any(a => a.Status.StartsWith("Failed Broken.docset.tgz: ")));
                await Until(() => xcode.InstallingDocsets.Count == 0);
                manual.Import();
                await Until(() => manual.InstallingDocsets.Any(a => a.Status.StartsWith("Failed Broken.docset.tgz: ")));
                await Until(() => manual.InstallingDocsets.Count == 0);
                Assert.Empty(container.Resolve<IDocsetsManager>().AllDocsets);
            }
        }

        [Fact]
        public async Task ManageDisablesReordersAndDeletesAndItIsKeptForTheNextStart()
        {
            using (var container = Build())
            {
                var manager = container.Resolve<IDocsetsManager>();
                await manager.Load();
                foreach (var name in new[] { "A.docset.tgz", "B.docset.tgz", "C.docset.tgz" })
                    await Import(container, name);
                var manage = container.Resolve<ManageDocsetsViewModel>();
                OnUiContext(manage.Initialize);

                manage.Docsets[0].Enabled = false;
                Assert.Equal(new[] { "B", "C" }, manager.VisibleDocsets.Select(a => a.Id));

                manage.Selection = manage.Docsets[2];
                Assert.False(manage.MoveDownEnabled);
                manage.MoveUp();
                Assert.Equal(new[] { "A", "C", "B" }, manage.Docsets.Select(a => Id(manager, a.Key)));
                Assert.Equal(new[] { "A", "C", "B" }, manager.AllDocsets.Select(a => a.Id));

                manage.Selection = manage.Docsets[1];
                manage.Delete();
                await Until(() => manage.Docsets.Count == 2);
                Assert.Equal(new[] { "A", "B" }, manager.AllDocsets.Select(a => a.Id));
                await Until(() => !Directory.Exists(Path.Combine(_root, "DefaultDocset", "Import", "C.docset")));
            }

            using (var container = Build())
            {
                var manager = container.Resolve<IDocsetsManager>();
                await manager.Load();
                Assert.Equal(new[] { "A", "B" }, manager.AllDocsets.Select(a => a.Id));
                Assert.Equal(new[] { "B" }, manager.VisibleDocsets.Select(a => a.Id));
            }
        }

        [Fact]
        public async Task AutomaticUpdatesSettingIsKeptForTheNextStart()
        {
            using (var container = Build())
            {
                var settings = container.Resolve<SettingsViewModel>();
                Assert.True(settings.AutoUpdateDocsets);
                settings.AutoUpdateDocsets = false;
                // Updates are saved in turn, so this one ends after the save above.
                await container.Resolve<ISettingsService>().UpdateSettings(s => { });
            }

            using (var container = Build())
            {
                Assert.False(container.Resolve<SettingsViewModel>().AutoUpdateDocsets);
                Assert.False(container.Resolve<IDocsetUpdateService>().AutoUpdate);
            }

            // The settings page made without a view model ignores its update button.
            using (var page = new Velocity.Views.SettingsControl(null))
                typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(page.Controls.Find("_btnCheckAndUpdateNow", true).Single(), new object[] { EventArgs.Empty });
        }

        [Fact]
        public async Task WithoutALicenceTheReminderComesOnThePageOpenedOnceItsTimeHasCome()
        {
            using (var container = Build())
            {
                await container.Resolve<IDocsetsManager>().Load();
                var main = container.Resolve<MainViewModel>();
                main.OnLoadUrl = url => _calls.Add("load " + url);

                main.OpenUrl("http://docset.velocity/A.docset/index.html");
                // The reminder's timer ends minutes later by setting this flag.
                typeof(MainViewModel).GetField("_needsNag", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(main, true);
                main.OpenUrl("http://docset.velocity/A.docset/other.html");
                await Until(() => _calls.Count == 2);
                main.OpenUrl("http://docset.velocity/A.docset/third.html");
                await Until(() => _calls.Count == 3);

                Assert.IsType<NagViewModel>(_shownViewModels.Single());
                ((NagViewModel)_shownViewModels.Single()).Purchase();
                Assert.Equal(new[] { "load http://docset.velocity/A.docset/index.html", "load http://docset.velocity/A.docset/other.html",
                    "load http://docset.velocity/A.docset/third.html", "open https://store.example/buy" }, _calls);
            }
        }

        [Fact]
        public void ABackstagePageThatIsHiddenAgainDisposesItsView()
        {
            var page = new BackstageTabItemViewModel { Caption = "Settings", ViewModelFactory = () => Fake<IViewModel>(null) };
            var vm = Fake<IBackstageViewModel>((name, args) => name == "get_BackstageItems" ? new ObservableCollection<BackstageItemViewModel> { page }
                : name == "get_BackstageVisible" ? (object)true : null);
            // The controls would put Mono's own context in place of the test's.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            var view = new UserControl();

            OnUiContext(() =>
            {
                UiThread.Initialize();
                var backstage = new BackstageViewControl { Visible = true };
                using (new BackstageViewModelBinder(null, Fake<IViewManager>((name, args) => view), vm, new RibbonControl(), backstage))
                {
                    backstage.SelectedTab = backstage.Items.OfType<BackstageViewTabItem>().Single();
                    Assert.Same(backstage, view.Parent.Parent);
                    backstage.SelectedTab = null;
                }
            });
            WindowsFormsSynchronizationContext.AutoInstall = true;

            Assert.True(view.IsDisposed);
        }

        // ---- helpers ----

        /// <summary>
        /// The shared services over folders under one temporary root, with the desktop's own
        /// archive extraction, plist reading and licence check. Start-up work is left out but for
        /// the settings, so no update check goes to the network.
        /// </summary>
        private IContainer Build()
        {
            Platform.SqlitePlatform = new SQLite.Net.Platform.Win32.SQLitePlatformWin32();
            Platform.PListProvider = new PListProvider();
            var folders = new FolderService();
            foreach (var id in new[] { FolderId.Resources, FolderId.UserData, FolderId.DefaultDocset })
                folders.AddFolder(id, Path.Combine(_root, id.ToString()));
            folders.CreateFoldersAsync().Wait();

            var builder = new ContainerBuilder();
            builder.RegisterModule<SharedModule>();
            builder.RegisterInstance<IFolderService>(folders);
            builder.RegisterInstance(Platform.PListProvider);
            builder.RegisterType<ExtractService>().As<IExtractService>();
            builder.RegisterType<LicenseLoader>().As<ILicenseSource>().SingleInstance();
            builder.RegisterType<StartupLogoCache>().As<IStartupLogoCache>().SingleInstance();
            builder.RegisterInstance(Fake<IOpenFileDialogService>((name, args) => new[] { _chosenFile }));
            builder.RegisterInstance(Fake<IExternalWebsiteLauncher>((name, args) => { _calls.Add("open " + args[0]); return null; }));
            builder.RegisterInstance(Fake<IViewManager>((name, args) => { _shownViewModels.Add(((Delegate)args[0]).DynamicInvoke()); return 1; }));
            foreach (var type in new[] { typeof(IApplicationLifetime), typeof(ISearchEngine), typeof(IMessageBoxService),
                typeof(IAddDocsetInteractionService), typeof(IDocsetInstallerInteractions), typeof(IProxyCredentialService) })
                builder.RegisterInstance(Fake(type, null)).As(type);

            var container = builder.Build(ContainerBuildOptions.IgnoreStartableComponents);
            ((IStartable)container.Resolve<ISettingsService>()).Start();
            return container;
        }

        /// <summary>
        /// Imports a copy of the sample docset under the given file name, as the XCode page's
        /// Import button does, and waits until its progress row says it ended.
        /// </summary>
        private async Task<AddXCodeDocsetsViewModel> Import(IContainer container, string fileName)
        {
            _chosenFile = Path.Combine(Directory.CreateDirectory(Path.Combine(_root, "chosen")).FullName, fileName);
            File.Copy(Path.Combine(DataFolder(), "Nimbus.docset.tgz"), _chosenFile);
            var import = container.Resolve<AddXCodeDocsetsViewModel>();
            import.Import();
            await Until(() => import.InstallingDocsets.Any(a => a.Status.StartsWith("Installed " + fileName)));
            return import;
        }

        /// <summary>
        /// The view models watch the docsets on the context they are started on, the UI thread's
        /// in the program; here one that runs the work at once, so no list is read while it is
        /// being rebuilt.
        /// </summary>
        private static void OnUiContext(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            action();
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        private class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        private static string Id(IDocsetsManager manager, int key) => manager.AllDocsets.Single(a => a.Key == key).Id;

        private static async Task Until(Func<bool> condition)
        {
            for (var waited = 0; !condition(); waited += 20)
            {
                Assert.True(waited < 20000, "timed out");
                await Task.Delay(20);
            }
        }

        private static string DataFolder([CallerFilePath] string path = "") => Path.Combine(Path.GetDirectoryName(path), "Data");

        private static T Fake<T>(Func<string, object[], object> answer) => (T)Fake(typeof(T), answer);

        private static object Fake(Type type, Func<string, object[], object> answer) => new FakeProxy(type, answer).GetTransparentProxy();

        /// <summary>
        /// Any interface; a call returns what the answer gives, or the default of its return type.
        /// </summary>
        private class FakeProxy : RealProxy
        {
            private readonly Func<string, object[], object> _answer;

            public FakeProxy(Type type, Func<string, object[], object> answer) : base(type) { _answer = answer; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var result = _answer?.Invoke(call.MethodName, call.Args) ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
