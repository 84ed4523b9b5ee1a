using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json.Linq;
using Velocity.Shared;
using Velocity.Shared.Dash;
using Velocity.Shared.Framework;
using Velocity.Shared.ProxyCredentials;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop;
using Velocity.Shared.WinDesktop.Services;
using Xunit;

namespace Velocity.Tests
{
    /// <summary>
    /// WebRequest.DefaultWebProxy, which the program's HTTP clients follow, is set for the whole
    /// process, so these tests run alone.
    /// </summary>
    [CollectionDefinition(nameof(MirrorJobsTests), DisableParallelization = true)]
    public class MirrorJobsCollection { }

    /// <summary>
    /// The docset jobs run through the program's services, joined by its modules, against the
    /// stub mirrors (stubs/server) serving the sample docsets of make_samples.py, on a thread
    /// standing in for the program's UI thread.
    /// </summary>
    [Collection(nameof(MirrorJobsTests))]
    public class MirrorJobsTests : IDisposable
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-mirrors-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly IWebProxy _savedProxy = WebRequest.DefaultWebProxy;
        private readonly List<string> _log = new List<string>();
        private readonly Interactions _interactions = new Interactions();
        private readonly Process _server;
        private readonly FolderService _folders = new FolderService();

        public MirrorJobsTests()
        {
            Python("make_samples.py", "--www", Www).WaitForExit();
            _server = Python("server.py", "--port", "0", "--root", Www);
            // "listening on 127.0.0.1:<port>, serving ..."
            WebRequest.DefaultWebProxy = new WebProxy("http://" + _server.StandardOutput.ReadLine().Split(' ')[2].TrimEnd(','));
            Task.Run(() => { for (string line; (line = _server.StandardOutput.ReadLine()) != null;) lock (_log) _log.Add(line); });

            // As WinDesktopPlatform.Initialize and WinDesktopModule do.
            Platform.PListProvider = new PListProvider();
            Platform.SqlitePlatform = new SQLite.Net.Platform.Win32.SQLitePlatformWin32();
            _folders.AddFolder(FolderId.Docsets, Path.Combine(_root, "Docsets"));
            _folders.AddFolder(FolderId.Resources, Path.Combine(RepoRoot(), "Velocity", "Resources"));
            _folders.AddFolder(FolderId.Local, _root);
            _folders.CreateFoldersAsync().Wait();
            AutoUpdate(false);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _savedProxy;
            _server.Kill();
            // The search index may still be written in the background for a moment.
            for (int i = 0; ; i++)
                try { Directory.Delete(_root, true); break; }
                catch (IOException) when (i < 50) { Thread.Sleep(100); }
        }

        [Fact]
        public void AddDash_DownloadsFromTheFastestMirrorFallsBackIndexesAndRemoves()
        {
            Rules("newyork.kapeli.com slow 300", "sanfrancisco.kapeli.com slow 300", "newyork.kapeli.com/feeds/*.tgz 500");
            Run(async c =>
            {
                var vm = c.Resolve<AddDashDocsetsViewModel>();
                vm.Initialize();
                await vm.Initialized;
                Assert.Equal(JArray.Parse(File.ReadAllText(Path.Combine(RepoRoot(), "Velocity", "Resources", "DashFeeds.json"))).Count, vm.Docsets.Count);
                var nimbus = vm.Docsets.Single(d => d.Title == "Nimbus");

                vm.Download(nimbus);
                await Until(() => nimbus.State == DocsetState.Installed);
                Assert.Equal(new[] { "london 200" }, Requests("/feeds/Nimbus.xml"));
                Assert.Equal(new[] { "newyork 500", "london 200" }, Requests("/feeds/Nimbus.tgz"));
                var manager = c.Resolve<IDocsetsManager>();
                var search = c.Resolve<ISearchEngine>();
                await Until(() => search.GetResults(manager.VisibleDocsets, new SearchRequest("deploy")).Any(r => r.Title == "deploy"));

                var folder = manager.AllDocsets.Single().Folder;
                vm.Remove(nimbus);
                await Until(() => nimbus.State == DocsetState.Available);
                Assert.Empty(manager.AllDocsets);
                Assert.False(Directory.Exists(folder));
            });
        }

        [Fact]
        public void AddDash_UnreachableFeedOffersRetryAndCancel()
        {
            Rules("*.kapeli.com/feeds/*.xml 500");
            Run(async c =>
            {
                var vm = c.Resolve<AddDashDocsetsViewModel>();
                vm.Initialize();
                await vm.Initialized;
                var pebble = vm.Docsets.Single(d => d.Title == "Pebble");

                _interactions.Answer = () => false;
                vm.Download(pebble);
                await Until(() => _interactions.Calls.Count == 1 && pebble.State == DocsetState.Available);
                Assert.Empty(c.Resolve<IDocsetsManager>().AllDocsets);

                _interactions.Answer = () => { Rules(); return true; };
                vm.Download(pebble);
                await Until(() => pebble.State == DocsetState.Installed);
                Assert.Equal(new[] { "feed Pebble", "feed Pebble" }, _interactions.Calls);
            });
        }

        [Fact]
        public void UserContributed_ListsWithBylineAndIconInstallsFromAWorkingMirrorAndRemoves()
        {
            Rules("newyork.kapeli.com slow 300", "sanfrancisco.kapeli.com slow 300", "london.kapeli.com/feeds/zzz/*.tgz 500");
            Run(async c =>
            {
                var vm = c.Resolve<AddUserContribDocsetsViewModel>();
                vm.Initialize();
                await vm.Initialized;
                var marmot = vm.Docsets.Single();
                Assert.Equal("Marmot;https://example.org/sample-author;Sample Author", marmot.Title);
                Assert.NotEmpty(marmot.Icon);

                vm.Install(marmot);
                await Until(() => marmot.Status == DocsetStatus.Installed);
                var requests = Requests("/Marmot/Marmot.tgz");
                Assert.Equal(2, requests.Length);
                Assert.Equal("london 500", requests[0]);
                Assert.EndsWith(" 200", requests[1]);
                var manager = c.Resolve<IDocsetsManager>();
                var docset = manager.AllDocsets.Single();
                Assert.Equal("Marmot 1.0", docset.Id + " " + docset.Version);

                vm.Remove(marmot);
                await Until(() => marmot.Status == DocsetStatus.Available);
                Assert.Empty(manager.AllDocsets);
                Assert.False(Directory.Exists(docset.Folder));
            });
        }

        [Fact]
        public void UserContributed_AFailedInstallIsShownAndCanBeInstalledAgain()
        {
            Rules("*.kapeli.com/feeds/zzz/*.tgz 500");
            Run(async c =>
            {
                var vm = c.Resolve<AddUserContribDocsetsViewModel>();
                vm.Initialize();
                await vm.Initialized;
                var marmot = vm.Docsets.Single();

                vm.Install(marmot);
                Assert.Equal(DocsetStatus.Downloading, marmot.Status);
                await Until(() => marmot.Status == DocsetStatus.Available);
                Rules();
                vm.Install(marmot);
                await Until(() => marmot.Status == DocsetStatus.Installed);
            });
        }

        [Fact]
        public void Updates_AFailedUpdateLeavesTheDocsetAvailableAndTheCheckDue()
        {
            Run(async c =>
            {
                var dash = c.Resolve<AddDashDocsetsViewModel>();
                dash.Initialize();
                await dash.Initialized;
                var nimbus = dash.Docsets.Single(d => d.Title == "Nimbus");
                dash.Download(nimbus);
                await Until(() => nimbus.State == DocsetState.Installed);
                var manager = c.Resolve<IDocsetsManager>();
                var lastCheck = manager.LastUpdateCheck;

                Bump("Nimbus");
                File.WriteAllText(Path.Combine(Www, "kapeli", "feeds", "Nimbus.tgz"), "not an archive");
                var settings = c.Resolve<SettingsViewModel>();
                settings.CheckAndUpdateNow();
                await Until(() => settings.CheckAndUpdateNowEnabled);
                Assert.Equal(DocsetState.Available, nimbus.State);
                Assert.Equal(lastCheck, manager.LastUpdateCheck);
            });
        }

        [Fact]
        public void Updates_CheckAndUpdateNowAndAutomaticUpdatesReplaceChangedDocsetsInTheirPlace()
        {
            int[] keys = null;
            Run(async c =>
            {
                var contrib = c.Resolve<AddUserContribDocsetsViewModel>();
                contrib.Initialize();
                await contrib.Initialized;
                contrib.Install(contrib.Docsets.Single());
                await Until(() => contrib.Docsets.Single().Status == DocsetStatus.Installed);
                var dash = c.Resolve<AddDashDocsetsViewModel>();
                dash.Initialize();
                await dash.Initialized;
                var nimbus = dash.Docsets.Single(d => d.Title == "Nimbus");
                dash.Download(nimbus);
                await Until(() => nimbus.State == DocsetState.Installed);
                var manager = c.Resolve<IDocsetsManager>();
                keys = manager.AllDocsets.Select(d => d.Key).ToArray();
                // A manual check while another one runs (the automatic one) ends cleanly.
                var updates = c.Resolve<IDocsetUpdateService>();
                await Task.WhenAll(updates.CheckForUpdatesAsync(false, CancellationToken.None), updates.CheckForUpdatesAsync(true, CancellationToken.None));

                Bump("Marmot");
                Bump("Nimbus");
                c.Resolve<SettingsViewModel>().CheckAndUpdateNow();
                await Until(() => Versions(manager) == "Marmot 1.1, Nimbus 1.0/2");
                Assert.Equal(keys, manager.AllDocsets.Select(d => d.Key));
            });

            Bump("Marmot");
            Bump("Nimbus");
            AutoUpdate(true);
            Run(async c =>
            {
                var manager = c.Resolve<IDocsetsManager>();
                await Until(() => Versions(manager) == "Marmot 1.2, Nimbus 1.0/3");
                Assert.Equal(keys, manager.AllDocsets.Select(d => d.Key));
                using (var pages = await c.Resolve<IResourceFileStrategy>().OpenAsync(manager.AllDocsets.First().Folder))
                using (var page = new MemoryStream())
                {
                    pages.GetResourceReader("Documents/index.html")(page);
                    Assert.Contains("version 1.2.", Encoding.UTF8.GetString(page.ToArray()));
                }
                await c.Resolve<IDocsetUpdateService>().CheckForUpdatesWaitAsync();
                c.Resolve<IDocsetUpdateService>().AutoUpdate = false;
            });
        }

        [Fact]
        public void IsValidDocsetResponse_RefusesAnArchiveServedAsAnotherContentType()
        {
            HttpResponseMessage Response(string contentType) => new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent("", Encoding.UTF8, contentType),
                RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://london.kapeli.com/feeds/zzz/user_contributed/build/Marmot/Marmot.tgz"),
            };

            Assert.True(KapeliHostService.IsValidDocsetResponse(Response("application/x-tar"), "Marmot"));
            Assert.False(KapeliHostService.IsValidDocsetResponse(Response("text/html"), "Marmot"));
        }

        [Fact]
        public async Task GetHostsInLowLatencyOrder_AnyHostMayComeFirstWhenLatenciesAreEqual()
        {
            var client = new HttpClient(new AnsweringHandler());
            var service = new KapeliHostService();
            var first = new HashSet<string>();
            for (var i = 0; i < 40; i++)
                first.Add((await service.GetHostsInLowLatencyOrder(client))[0]);

            Assert.Contains("http://newyork.kapeli.com", first);
        }

        // ---- helpers ----

        private string Www => Path.Combine(_root, "www");

        /// <summary>
        /// Runs the job on the UI thread, after building the container as the program does (its
        /// shared module, the desktop services the jobs use; user interactions answered and the
        /// status bar's activity tracker left out by the test) and loading the library.
        /// </summary>
        private void Run(Func<IContainer, Task> job)
        {
            var started = new TaskCompletionSource<Task>();
            UiContext.Instance.Post(_ => started.SetResult(Job(job)), null);
            var done = started.Task.Unwrap();
            Assert.True(Task.WhenAny(done, Task.Delay(TimeSpan.FromMinutes(2))).Result == done, "The job did not end.");
            done.GetAwaiter().GetResult();
            Assert.Null(Interlocked.Exchange(ref UiContext.Instance.Error, null));
        }

        private async Task Job(Func<IContainer, Task> job)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<SharedModule>();
            builder.RegisterInstance(_folders).As<IFolderService>();
            builder.RegisterInstance(Platform.PListProvider);
            builder.RegisterType<ExtractService>().As<IExtractService>().SingleInstance();
            builder.RegisterType<LuceneSearchEngine>().As<ISearchEngine>().SingleInstance()
                .PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            builder.RegisterInstance(_interactions).As<IAddDocsetInteractionService>().As<IDocsetInstallerInteractions>()
                .As<IProxyCredentialService>().As<IMessageBoxService>();
            builder.RegisterType<NullBackgroundActivityTracker>().As<IBackgroundActivityTracker>();
            using (var container = builder.Build())
            {
                await container.Resolve<IDocsetsManager>().Load();
                await job(container);
            }
        }

        private static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 400 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }

        private static string Versions(IDocsetsManager manager) =>
            string.Join(", ", manager.AllDocsets.Select(d => d.Id + " " + d.Version).OrderBy(a => a));

        /// <summary>
        /// "mirror status" of each request the server saw for a path, in order.
        /// </summary>
        private string[] Requests(string path)
        {
            lock (_log)
                return _log.Where(l => l.Contains(path + " "))
                    .Select(l => Regex.Match(l, @"http://(\w+)\.kapeli\.com\S* HTTP/1\.1"" (\d+)"))
                    .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
        }

        private void Rules(params string[] rules) => File.WriteAllLines(Path.Combine(Www, "failing-hosts.txt"), rules);

        private void Bump(string name) => Python("make_samples.py", "--www", Www, "--bump", name).WaitForExit();

        private void AutoUpdate(bool on) => File.WriteAllText(Path.Combine(_root, "Settings.json"), "{ \"AutoUpdateDocsets\": " + (on ? "true" : "false") + " }");

        private static Process Python(string script, params string[] args) =>
            Process.Start(new ProcessStartInfo("python3", "-u " + string.Join(" ", new[] { Path.Combine(RepoRoot(), "stubs", "server", script) }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });

        private static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string path = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));

        /// <summary>
        /// One thread that runs the work posted to it in turn, as the program's UI thread does.
        /// (Mono's WindowsFormsSynchronizationContext sends every post to the first thread that
        /// made one, which in a test run may be another test's.)
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            public static readonly UiContext Instance = Start();
            public Exception Error;
            private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

            private static UiContext Start()
            {
                var context = new UiContext();
                new Thread(() =>
                {
                    SetSynchronizationContext(context);
                    UiThread.Initialize();
                    foreach (var work in context._work.GetConsumingEnumerable())
                        try { work(); } catch (Exception e) { context.Error = e; }
                }) { IsBackground = true }.Start();
                return context;
            }

            public override void Post(SendOrPostCallback d, object state) => _work.Add(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        private class AnsweringHandler : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("ok") });
        }

        /// <summary>
        /// The user's answers: the Retry/Cancel question comes from Answer; an occupied install
        /// folder is replaced; no proxy asks for credentials; alerts are only noted.
        /// </summary>
        private class Interactions : IAddDocsetInteractionService, IDocsetInstallerInteractions, IProxyCredentialService, IMessageBoxService
        {
            public readonly List<string> Calls = new List<string>();
            public Func<bool> Answer = () => false;

            public bool OnGetDocsetGetFamiliesException(string providerTitle, Exception e) => Ask("families " + providerTitle);
            public bool OnGetFeedInfoException(string docsetTitle, Exception e) => Ask("feed " + docsetTitle);
            public bool OnDownloadException(string docsetTitle, Exception e) => Ask("download " + docsetTitle);

            private bool Ask(string question)
            {
                Calls.Add(question);
                return Answer();
            }

            public bool OnRootFolderExistingDocset(string docsetTitle) => true;
            public bool OnRootFolderNotEmpty(string docsetTitle, string rootFolder) => true;
            public NetworkCredential Load(string target) => null;
            public CredentialResult GetFromUser(string target, string realm) => null;
            public void ConfirmResult(CredentialResult result) { }
            public void ShowAlert(string message, string caption) => Calls.Add("alert " + message);
        }
    }
}
