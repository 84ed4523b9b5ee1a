using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Autofac;
using Autofac.Builder;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using SQLite.Net.Interop;
using Velocity.Cef;
using Velocity.CefProcess;
using Velocity.Shared;
using Velocity.Shared.DocsetData;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;
using Velocity.Shared.ProxyCredentials;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop;
using Velocity.Shared.WinDesktop.Services;
using Velocity.ViewSupport;
using Xilium.CefGlue;
using Xunit;

namespace Velocity.Tests
{
    // The main window, the browser stand-in's runtime and Program.MainForm are one per process.
    [CollectionDefinition(nameof(ReadingJobsTests), DisableParallelization = true)]
    public class ReadingJobsCollection { }

    /// <summary>
    /// Reading and searching in the main window: content tree, search, docset pages, history with
    /// scroll state and find in page, through the view model, search engine, scheme handler, main
    /// view and browser bridge as the program's container joins them, over two docsets written
    /// as Dash docsets are (Info.plist, docSet.dsidx, Resources.db). The browser is the stand-in,
    /// its renderer 002's handler; only dialogs, license and images are fakes.
    /// </summary>
    [Collection(nameof(ReadingJobsTests))]
    public class ReadingJobsTests : IDisposable
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-reading-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            CefRuntime.Shutdown();
            Program.MainForm = null;
            // Background work of the container may still be writing there.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        [Fact]
        public void ContentTree_ExpandsDocsetToEntryTypesAndEntriesAndOpensTheClickedEntry() => OnUiThread(async () =>
        {
            var (container, vm) = await Start();
            var opened = "";
            vm.OnLoadUrl = url => opened = url;
            DpiScaleService.SetDpi(new System.Drawing.SizeF(96, 96));
            var treeList = new TreeList();
            var adapter = new ContentTreeAdapter(container.Resolve<IWinFormImageSource>(), new DpiScaleService(), treeList);
            adapter.Connect(vm.ContentTree.ChildNodes);
            await Until(() => vm.ContentTree.ChildNodes.Count == 2);
            var pebble = vm.ContentTree.ChildNodes.Single(a => a.Caption == "Pebble");

            adapter.GetTreeNodeForVm(pebble).Expanded = true;
            Assert.Equal(new[] { "Classes (2)", "Functions (1)" }, pebble.ChildNodes.Select(a => a.Caption));
            var classes = pebble.ChildNodes[0];
            classes.Expand();
            classes.ChildNodes.Single(a => a.Caption == "Map").Click();
            Assert.Equal("http://docset.velocity/Pebble.docset/classes.html#Map", opened);

            adapter.GetTreeNodeForVm(pebble).Expanded = false;
            Assert.Empty(pebble.ChildNodes);

            // A docset node replaced in the list is replaced in its place in the tree.
            var replaced = adapter.GetTreeNodeForVm(vm.ContentTree.ChildNodes[0]);
            var replacement = new DocsetNode(vm, container.Resolve<IDocsetsManager>().VisibleDocsets.First());
            vm.ContentTree.ChildNodes[0] = replacement;
            Assert.Equal(0, treeList.GetNodeIndex(adapter.GetTreeNodeForVm(replacement)));
            Assert.Equal(-1, treeList.GetNodeIndex(replaced));
        });

        [Fact]
        public void Search_CoversEveryDocsetAndAKeywordNarrowsItUntilTheContextIsCleared() => OnUiThread(async () =>
        {
            var (container, vm) = await Start();
            string[] Docsets() => vm.SearchResults.Select(a => a.Entry.Docset.Name).Distinct().OrderBy(a => a).ToArray();
            var opened = "";
            vm.OnLoadUrl = url => opened = url;

            vm.SearchText = "ma";
            await Until(() => Docsets().SequenceEqual(new[] { "Nimbus", "Pebble" }));
            Assert.Contains("Map", vm.SearchResults.Select(a => a.Title));

            vm.SearchText = "pebble:ma";
            await Until(() => Docsets().SequenceEqual(new[] { "Pebble" }));
            Assert.Equal("ma", vm.SearchText);
            Assert.Equal(new[] { "pebble" }, vm.ActiveKeywords);

            vm.ClearSearchContext();
            await Until(() => Docsets().Length == 2);

            // An empty search in a keyword's context opens that docset's first node.
            vm.SearchText = "";
            vm.SearchText = "nimbus:";
            await Until(() => opened != "");
            Assert.Equal("http://docset.velocity/Nimbus.docset/index.html", opened);
            Assert.Empty(vm.SearchResults);

            // Once the keyword's docset is removed, its context leaves an empty tree and nothing to open.
            var manager = container.Resolve<IDocsetsManager>();
            await manager.RemoveDocsetAsync(manager.AllDocsets.Single(d => d.Name == "Nimbus").Key);
            await Until(() => vm.ContentTree.ChildNodes.Count == 0);
            vm.SearchText = "x";
            vm.SearchText = "";
            await Task.Delay(300);
        });

        [Fact]
        public void KeywordContext_StaysWhenAnotherDocsetIsInstalled() => OnUiThread(async () =>
        {
            var (view, vm, container) = await ShowMainView();
            var combo = (ImageComboBoxEdit)view.Controls.Find("_cbKeywordDocsets", true).Single();
            vm.SearchText = "pebble:";
            Assert.Equal(new[] { "pebble" }, vm.ActiveKeywords);

            await container.Resolve<IDocsetsManager>().AddDocsetAsync(await WriteDocset("Lantern", ("glow", "Function", "functions.html#glow")));
            await Until(() => combo.Properties.Items.Count == 3);
            Assert.Equal(new[] { "pebble" }, vm.ActiveKeywords);
            Assert.Equal("pebble", combo.EditValue);
        });

        [Fact]
        public async Task DocsetPage_AndItsStylesheetAreServedFromTheResourcesDbWithTheirMimeTypes()
        {
            var (container, _) = await Start(initialize: false);
            CefSchemeHandlerFactory factory = container.Resolve<DocsetSchemeHandlerFactory>();

            (bool, string, string) Serve(string url)
            {
                var request = new CefRequest(url, CefResourceType.MainFrame);
                var handler = factory.Create(null, null, "http", request);
                if (!handler.ProcessRequest(request, new CefCallback()))
                    return (false, null, null);
                var response = new CefResponse();
                handler.GetResponseHeaders(response, out var length, out _);
                var body = new MemoryStream();
                while (handler.ReadResponse(body, 1000, out _, new CefCallback())) { }
                Assert.Equal(length, body.Length);
                return (true, response.MimeType, Encoding.UTF8.GetString(body.ToArray()));
            }

            var page = Serve("http://docset.velocity/Pebble.docset/classes.html#Map");
            Assert.Equal((true, "text/html"), (page.Item1, page.Item2));
            Assert.Contains("<title>Pebble - classes.html</title>", page.Item3);
            Assert.Equal((true, "text/css", "p { margin: 0 }"), Serve("http://docset.velocity/Nimbus.docset/style.css"));
            Assert.False(Serve("http://docset.velocity/Pebble.docset/missing.html").Item1);
        }

        [Fact]
        public void BackAndForward_FollowTheHistoryAndRestoreEachPagesScrollState() => OnUiThread(async () =>
        {
            var (view, vm, _) = await ShowMainView();
            var frame = view._webBrowser.Browser.GetMainFrame();
            await Open(vm, "Pebble.docset/classes.html", "Pebble - classes.html");
            Eval(frame, "window.scrollTo(0,120);");
            await Open(vm, "Nimbus.docset/config.html", "Nimbus - config.html");
            Assert.Equal((true, false), (vm.CanBackward, vm.CanForward));

            // Alt+Left pressed in the page goes from the browser's keyboard handler to the window.
            bool isShortcut;
            Assert.True(((CefKeyboardHandler)new VelocityCefKeyboardHandler()).OnPreKeyEvent(view._webBrowser.Browser,
                new CefKeyEvent { Modifiers = CefEventFlags.AltDown, UnmodifiedCharacter = (char)Keys.Left }, IntPtr.Zero, out isShortcut));
            await Until(() => vm.Title == "Pebble - classes.html" && Eval(frame, "window.pageYOffset") == 120);
            Assert.Equal((true, true), (vm.CanBackward, vm.CanForward));

            vm.NavForward();
            await Until(() => vm.Title == "Nimbus - config.html");
            Assert.Equal((0, false), (Eval(frame, "window.pageYOffset"), vm.CanForward));
        });

        [Fact]
        public void Find_SendsTheTextToTheBrowserF3GoesToTheNextMatchAndANewPageEndsIt() => OnUiThread(async () =>
        {
            var (view, vm, _) = await ShowMainView();
            var frame = view._webBrowser.Browser.GetMainFrame();
            await Open(vm, "Pebble.docset/classes.html", "Pebble - classes.html");

            vm.FindText = "needle";
            await Until(() => Eval(frame, "window.pageYOffset") > 0);
            var first = Eval(frame, "window.pageYOffset");
            Assert.True(view.ProcessKeyboardShortcuts(Keys.F3, null));
            await Until(() => Eval(frame, "window.pageYOffset") > first);

            await Open(vm, "Nimbus.docset/config.html", "Nimbus - config.html");
            Assert.Equal("", vm.FindText);
        });

        [Fact]
        public void Shortcuts_CtrlTabTogglesBetweenPageAndWindowAndCtrlEInThePageGoesToTheSearchBox() => OnUiThread(async () =>
        {
            var (view, _, _) = await ShowMainView();
            var page = view._webBrowser;
            var searchBox = view.Controls.Find("_teSearch", true).Single();
            await Until(() => searchBox.ContainsFocus);

            Assert.True(view.ProcessKeyboardShortcuts(Keys.Control | Keys.Tab, null));
            await Until(() => page.ContainsFocus);
            Assert.True(view.ProcessKeyboardShortcuts(Keys.Control | Keys.Tab, page.Browser));
            await Until(() => searchBox.ContainsFocus);

            Assert.True(view.ProcessKeyboardShortcuts(Keys.Control | Keys.Tab, null));
            await Until(() => page.ContainsFocus);
            bool isShortcut;
            Assert.True(((CefKeyboardHandler)new VelocityCefKeyboardHandler()).OnPreKeyEvent(page.Browser,
                new CefKeyEvent { Modifiers = CefEventFlags.ControlDown, UnmodifiedCharacter = (char)Keys.E }, IntPtr.Zero, out isShortcut));
            await Until(() => searchBox.ContainsFocus);
        });

        // ---- the program's parts as its container joins them ----

        private async Task<(IContainer, MainViewModel)> Start(bool initialize = true)
        {
            Platform.SqlitePlatform = new SQLite.Net.Platform.Win32.SQLitePlatformWin32();
            Platform.PListProvider = new PListProvider();
            var folders = new FolderService();
            foreach (var id in new[] { FolderId.Resources, FolderId.UserData, FolderId.DefaultDocset })
                folders.AddFolder(id, Path.Combine(_root, id.ToString()));
            await folders.CreateFoldersAsync();

            var builder = new ContainerBuilder();
            builder.RegisterModule<SharedModule>();
            builder.RegisterModule<MainModule>();
            builder.RegisterModule<VelocityCefModule>();
            builder.RegisterType<DocsetSchemeHandlerFactory>().AsSelf().SingleInstance();
            builder.RegisterType<LuceneSearchEngine>().As<ISearchEngine>().SingleInstance()
                .PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            builder.RegisterInstance<IFolderService>(folders);
            builder.RegisterInstance(Platform.PListProvider);
            foreach (var type in new[] { typeof(IApplicationLifetime), typeof(IViewManager), typeof(ILicenseSource), typeof(IExternalWebsiteLauncher),
                typeof(IWinFormImageSource), typeof(IProxyCredentialService), typeof(IMessageBoxService), typeof(IExtractService),
                typeof(IAddDocsetInteractionService), typeof(IDocsetInstallerInteractions), typeof(IOpenFileDialogService) })
                builder.RegisterInstance(new FakeProxy(type).GetTransparentProxy()).As(type);
            var container = builder.Build(ContainerBuildOptions.IgnoreStartableComponents);

            var manager = container.Resolve<IDocsetsManager>();
            await manager.Load();
            await manager.AddDocsetAsync(await WriteDocset("Pebble", ("List", "Class", "classes.html#List"), ("Map", "Class", "classes.html#Map"), ("print", "Function", "functions.html#print")));
            await manager.AddDocsetAsync(await WriteDocset("Nimbus", ("deploy", "Command", "commands.html#deploy"), ("mapping", "Setting", "config.html#mapping")));
            var vm = container.Resolve<MainViewModel>();
            if (initialize)
            {
                new SearchIndexDocsetWatcher(manager, container.Resolve<ISearchEngine>()).Start();
                vm.Initialize();
                // The status bar goes back to ready once the index is written.
                await Until(() => vm.StatusMessage == "");
            }
            return (container, vm);
        }

        /// <summary>
        /// The main window as Program.MainRun and its Shown handler set it up: view model bound, the
        /// browser runtime with 002's app and the docset scheme, the browser created and loaded.
        /// </summary>
        private async Task<(MainView, MainViewModel, IContainer)> ShowMainView()
        {
            var (container, vm) = await Start(initialize: false);
            var view = Program.MainForm = container.Resolve<MainView>();
            view.Vm = vm;
            var shown = new TaskCompletionSource<bool>();
            view.Shown += (s, e) => shown.TrySetResult(true);
            view.Show();
            await shown.Task;
            Application.DoEvents();
            CefRuntime.Initialize(new CefMainArgs(new string[0]), new CefSettings(), new VelocityCefApp(), IntPtr.Zero);
            CefRuntime.RegisterSchemeHandlerFactory("http", "docset.velocity", container.Resolve<DocsetSchemeHandlerFactory>());
            await view.SetupWebBrowser();
            return (view, vm, container);
        }

        private static async Task Open(MainViewModel vm, string path, string title)
        {
            vm.OpenUrl("http://docset.velocity/" + path);
            await Until(() => vm.Title == title);
        }

        private static int Eval(CefFrame frame, string code)
        {
            Assert.True(frame.V8Context.TryEval(code, out var value, out _));
            return value.GetIntValue();
        }

        /// <summary>
        /// A Dash docset in the docsets folder: Info.plist, the docSet.dsidx search index and, as
        /// an installed docset keeps them, its pages and a stylesheet in Resources.db. Each page is
        /// long enough to scroll and holds "needle" twice.
        /// </summary>
        private async Task<DocsetLibraryEntry> WriteDocset(string name, params (string Name, string Type, string Path)[] entries)
        {
            var folder = Path.Combine(_root, FolderId.DefaultDocset.ToString(), name + ".docset");
            Directory.CreateDirectory(Path.Combine(folder, "Contents", "Resources"));
            File.WriteAllText(Path.Combine(folder, "Contents", "Info.plist"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>" +
                "<key>CFBundleName</key><string>" + name + "</string><key>DocSetPlatformFamily</key><string>" + name.ToLowerInvariant() + "</string></dict></plist>");
            using (var index = new DocsetDatabase(Path.Combine(folder, "Contents", "Resources", "docSet.dsidx"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create))
            {
                index.Execute("create table searchIndex(id integer primary key, name text, type text, path text)");
                foreach (var entry in entries)
                    index.Execute("insert into searchIndex(name, type, path) values (?, ?, ?)", entry.Name, entry.Type, entry.Path);
            }

            void Add(IResourceFileWriter writer, string path, string text) =>
                writer.AddResource("Documents/" + path, s => s.Write(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text)));
            using (var resources = await new SQLiteResourceFileStrategy().CreateAsync(folder))
            {
                foreach (var page in entries.Select(a => a.Path.Split('#')[0]).Concat(new[] { "index.html" }).Distinct())
                    Add(resources, page, "<html><head><title>" + name + " - " + page + "</title></head><body>" +
                        string.Concat(Enumerable.Range(1, 300).Select(i => "<p>" + (i % 150 == 100 ? "needle" : "line " + i) + "</p>")) + "</body></html>");
                Add(resources, "style.css", "p { margin: 0 }");
            }
            return new DocsetLibraryEntry { Source = "Dash", Id = name + ".xml", Version = "1.0/1", InstallPath = folder, StartPage = "index.html" };
        }

        /// <summary>
        /// Runs the scenario on a thread of its own that pumps WinForms messages, as the program's
        /// UI thread; posts to its context go through a control of that thread. (Mono's own
        /// context, which each new control would install, posts to the first thread that made one.)
        /// </summary>
        private static void OnUiThread(Func<Task> scenario)
        {
            ExceptionDispatchInfo failure = null;
            var thread = new Thread(() =>
            {
                var context = new ControlContext();
                SynchronizationContext.SetSynchronizationContext(context);
                UiThread.Initialize();
                var task = scenario();
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    form.Dispose();
                if (task.IsFaulted)
                    failure = ExceptionDispatchInfo.Capture(task.Exception.InnerException);
                else if (context.Error != null)
                    failure = ExceptionDispatchInfo.Capture(context.Error);
            });
            WindowsFormsSynchronizationContext.AutoInstall = false;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            var ended = thread.Join(TimeSpan.FromMinutes(1));
            WindowsFormsSynchronizationContext.AutoInstall = true;
            Assert.True(ended);
            failure?.Throw();
        }

        private class ControlContext : SynchronizationContext
        {
            private readonly Control _control = new Control();

            public ControlContext()
            {
                _control.CreateControl();
            }

            /// <summary>What a posted callback threw, which the program hands to its crash report.</summary>
            public Exception Error;

            public override void Post(SendOrPostCallback d, object state) => _control.BeginInvoke((SendOrPostCallback)(s =>
            {
                try { d(s); }
                catch (Exception e) { Error = Error ?? e; }
            }), state);
            public override void Send(SendOrPostCallback d, object state) => _control.Invoke(d, state);
        }

        private static async Task Until(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            for (var i = 0; i < 500 && !condition(); i++)
                await Task.Delay(20);
            Assert.True(condition(), "line " + line);
        }

        /// <summary>
        /// Any interface: every call returns the default of its return type, a task one already
        /// completed with it, an interface one a fake too.
        /// </summary>
        private class FakeProxy : RealProxy
        {
            public FakeProxy(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                var result = type == typeof(Task) ? Task.CompletedTask
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>)
                        ? typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()).Invoke(null, new[] { Default(type.GetGenericArguments()[0]) })
                        : type.IsInterface ? new FakeProxy(type).GetTransparentProxy() : Default(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            private static object Default(Type type) => type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
