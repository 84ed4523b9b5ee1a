using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Autofac.Features.Indexed;
using PCLStorage;
using Velocity.Shared;
using Velocity.Shared.Dash;
using Velocity.Shared.Models;
using Velocity.Shared.ProxyCredentials;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Xunit;

namespace Velocity.Tests
{
    public class SharedServicesTests : IDisposable
    {
        private readonly Folders _folders = new Folders();

        public void Dispose()
        {
            // Background work may still be writing there.
            try { Directory.Delete(_folders.Root, true); } catch (IOException) { }
        }

        // ---- DocsetsManager over the real library file ----

        private async Task<(DocsetsManager, DocsetLibraryAccess)> LoadManager()
        {
            var access = new DocsetLibraryAccess(_folders);
            var manager = new DocsetsManager(access, new DocsetFactory(Fake<IPlistProvider>()), _folders);
            await manager.Load();
            return (manager, access);
        }

        private async Task<int> Add(IDocsetsManager manager, string id)
        {
            var folder = Directory.CreateDirectory(Path.Combine(_folders.Root, "Docsets", id + ".docset")).FullName;
            File.WriteAllText(Path.Combine(folder, "page.html"), id);
            await manager.AddDocsetAsync(new DocsetLibraryEntry { Source = "Dash", Id = id + ".xml", Version = "1.0/1", InstallPath = folder });
            return manager.GetLibraryKey("Dash", id + ".xml");
        }

        private static string[] Ids(IEnumerable<Docset> docsets) => docsets.Select(a => a.Id).ToArray();

        [Fact]
        public async Task LibraryKeepsOrderEnabledFlagsAndContextNarrowing()
        {
            var (manager, access) = await LoadManager();
            var seen = new List<string[]>();
            manager.PropertyChanged += (s, e) => { if (e.PropertyName == "VisibleDocsets") seen.Add(Ids(manager.VisibleDocsets)); };
            int a = await Add(manager, "A"), b = await Add(manager, "B"), c = await Add(manager, "C");

            manager.ChangeProfileDocsetOrder(2, 0);
            manager.SetDocsetEnabled(a, false);
            manager.NotifyProfileChanged();
            Assert.Equal(new[] { "C", "A", "B" }, Ids(manager.AllDocsets));
            Assert.Equal(new[] { "C", "B" }, Ids(manager.VisibleDocsets));

            manager.SetContextVisibleDocsets(new[] { b, a });
            Assert.Equal(new[] { "A", "B" }, Ids(manager.VisibleDocsets));
            manager.ClearContextVisibleDocsets();
            Assert.Equal(new[] { "C", "B" }, seen.Last());

            manager.NotifyIndexComplete(c, 4);
            manager.LastUpdateCheck = new DateTimeOffset(2020, 1, 2, 0, 0, 0, TimeSpan.Zero);
            await access.UpdateLibraryAsync(l => { });

            var (reloaded, _) = await LoadManager();
            Assert.Equal(new[] { "C", "A", "B" }, Ids(reloaded.AllDocsets));
            Assert.Equal(new[] { "C", "B" }, Ids(reloaded.VisibleDocsets));
            Assert.Equal(4, reloaded.GetIndexVersion(reloaded.AllDocsets.First()));
            Assert.Equal(2020, reloaded.LastUpdateCheck.Year);
        }

        [Fact]
        public async Task RemoveDeletesFolderEntryAndProfileSlot()
        {
            var (manager, _) = await LoadManager();
            int a = await Add(manager, "A"), b = await Add(manager, "B");
            var folder = manager.AllDocsets.First().Folder;

            await manager.RemoveDocsetAsync(a);

            Assert.False(Directory.Exists(folder));
            Assert.Equal(0, manager.GetLibraryKey("Dash", "A.xml"));
            Assert.Equal(new[] { b }, manager.ProfileEntries.Select(e => e.Key));
            Assert.Equal(new[] { "B" }, Ids((await LoadManager()).Item1.AllDocsets));
        }

        [Fact]
        public async Task UpdateKeepsKeyAndProfileSlot()
        {
            var (manager, _) = await LoadManager();
            int a = await Add(manager, "A"), b = await Add(manager, "B");
            manager.SetDocsetEnabled(a, false);
            var oldFolder = manager.AllDocsets.First().Folder;
            var keysSeen = new List<int[]>();
            manager.PropertyChanged += (s, e) => { if (e.PropertyName == "AllDocsets") keysSeen.Add(manager.AllDocsets.Select(d => d.Key).ToArray()); };

            await manager.RemoveDocsetForUpdateAsync(a);
            Assert.False(Directory.Exists(oldFolder));
            await manager.AddDocsetForUpdateAsync(new DocsetLibraryEntry { Key = a, Source = "Dash", Id = "A.xml", Version = "2.0/1", InstallPath = oldFolder + "2" });

            // The key leaves and comes back, so the search index drops the old version and indexes the new one.
            Assert.Equal(new[] { new[] { b }, new[] { a, b } }, keysSeen);
            Assert.Equal("2.0/1", manager.AllDocsets.First().Version);
            Assert.False(manager.ActiveProfile.GetEntryByKey(a).Enabled);
            Assert.Equal(a, (await LoadManager()).Item1.GetLibraryKey("Dash", "A.xml"));
        }

        // ---- DashFeedService against a local server reached as the mirrors' proxy ----

        private const string FeedXml = "<entry><version>2.1/3</version><url>http://newyork.kapeli.com/feeds/Pebble.tgz</url>" +
            "<url>http://london.kapeli.com/feeds/Pebble.tgz</url><other-versions><version><name>1.0</name></version></other-versions></entry>";

        [Fact]
        public async Task FeedComesFromAWorkingMirrorAndDownloadsFallBack()
        {
            File.Copy(Path.Combine(RepoRoot(), "Velocity", "Resources", "DashFeeds.json"), Path.Combine(_folders.GetFolder(FolderId.Resources).Path, "DashFeeds.json"));
            var requests = new List<string>();
            using (var server = new Server(url =>
            {
                lock (requests) requests.Add(url);
                // Only london has the files, and it is the slowest mirror, so it is asked last.
                if (url.EndsWith("latencyTest_v2.txt")) return url.StartsWith("http://london.") ? (500, "") : (200, "ok");
                if (!url.StartsWith("http://london.")) return (500, "");
                return url.EndsWith("/feeds/Pebble.xml") ? (200, FeedXml) : url.EndsWith(".tgz") ? (200, "archive") : (404, "");
            }))
            using (var httpClient = new HttpClient(new HttpClientHandler { Proxy = new WebProxy(server.Url), UseProxy = true }))
            {
                var feedService = new DashFeedService(_folders, null, new KapeliHostService());
                var provider = new DashDocsetProvider(httpClient, feedService);
                var family = (await provider.GetAvailableDocsetFamilies(CancellationToken.None)).Single(f => f.Identifier == "Pebble");

                var latest = await provider.GetLatestVersion(family, CancellationToken.None);
                Assert.Equal("2.1", latest.ApiVersion);
                Assert.Equal("2.1/3", latest.GetLegacyVersion());

                var response = await provider.GetDocset(latest, CancellationToken.None);
                Assert.Equal("http://london.kapeli.com/feeds/Pebble.tgz", response.RequestMessage.RequestUri.ToString());
                Assert.Equal("archive", await response.Content.ReadAsStringAsync());

                var older = (await provider.GetAvailableVersions(family, CancellationToken.None)).Single();
                response = await provider.GetDocset(older, CancellationToken.None);
                Assert.Equal("http://london.kapeli.com/feeds/zzz/versions/Pebble/1.0/Pebble.tgz", response.RequestMessage.RequestUri.ToString());
            }
            Assert.Contains("http://newyork.kapeli.com/feeds/Pebble.xml", requests);
            Assert.Contains("http://newyork.kapeli.com/feeds/Pebble.tgz", requests);
        }

        [Fact]
        public async Task CatalogueHostsAreTriedInOrderAndUnreachableFeedsAreLeftOut()
        {
            using (var server = new Server(url => url.Contains("/b/feeds/Pebble.xml") ? (200, FeedXml) : (404, "")))
            {
                var hosts = "[\"" + server.Url + "a\", \"" + server.Url + "b\"]";
                File.WriteAllText(Path.Combine(_folders.GetFolder(FolderId.Resources).Path, "DashFeeds.json"),
                    "[{\"Source\": \"Pebble.xml\", \"Hosts\": " + hosts + "}, {\"Source\": \"Other.xml\", \"Hosts\": " + hosts + "}]");
                var feedService = new DashFeedService(_folders, new HttpClientFactory(Fake<IProxyCredentialService>()), new KapeliHostService());

                var infos = (await feedService.GetOnlineFeedInfosAsync(new[] { "Pebble", "Other" })).ToList();

                Assert.Equal("Pebble", infos.Single().Name);
                Assert.Equal("2.1/3", infos.Single().Version);
            }
        }

        // ---- SettingsService ----

        [Fact]
        public async Task MalformedSettingsFileGivesTheDefaults()
        {
            File.WriteAllText(Path.Combine(_folders.GetFolder(FolderId.UserData).Path, "Settings.json"), "{ \"AutoUpdateDocsets\": ");
            var service = new SettingsService(_folders);

            service.Start();

            var read = Task.Run(() => service.Settings);
            Assert.Same(read, await Task.WhenAny(read, Task.Delay(10000)));
            Assert.True((await read).AutoUpdateDocsets);
        }

        // ---- SharedModule ----

        [Fact]
        public Task EveryRegistrationResolves()
        {
            // Off the test's synchronization context: the startables' async Start methods wait for
            // a Load that never comes here, and xunit would wait for them.
            return Task.Run(() => ResolveAll());
        }

        private void ResolveAll()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<SharedModule>();
            builder.RegisterInstance<IFolderService>(_folders);
            foreach (var type in new[] { typeof(IApplicationLifetime), typeof(ISearchEngine), typeof(IViewManager), typeof(ILicenseSource),
                typeof(IExternalWebsiteLauncher), typeof(IPlistProvider), typeof(IExtractService), typeof(IOpenFileDialogService),
                typeof(IMessageBoxService), typeof(IAddDocsetInteractionService), typeof(IDocsetInstallerInteractions), typeof(IProxyCredentialService) })
                builder.RegisterInstance(new FakeProxy(type).GetTransparentProxy()).As(type);

            using (var container = builder.Build())
            {
                foreach (var service in container.ComponentRegistry.Registrations.SelectMany(r => r.Services)
                    .Where(s => !s.Description.Contains(nameof(UpdateNotifyViewModel))))
                    Assert.NotNull(container.ResolveService(service));

                var contentPages = container.Resolve<IIndex<string, Func<IAddContentViewModel>>>();
                Assert.IsType<AddDashDocsetsViewModel>(contentPages["Dash"]());
                Assert.IsType<AddUserContribDocsetsViewModel>(contentPages["UserContrib"]());
                Assert.IsType<AddXCodeDocsetsViewModel>(contentPages["XCode"]());
                Assert.IsType<DashUserContribDocsetProvider>(container.Resolve<IIndex<string, IDocsetProvider>>()["DashUserContrib"]);
                Assert.Same(container.Resolve<MainViewModel>(), container.Resolve<IStatusViewModel>());
                Assert.NotNull(container.Resolve<Func<UpdateInformation, UpdateNotifyViewModel>>()(new UpdateInformation("1", "2", "http://x")));
            }
        }

        // ---- helpers ----

        private static T Fake<T>() => (T)new FakeProxy(typeof(T)).GetTransparentProxy();

        /// <summary>
        /// Any interface; every call returns the default of its return type.
        /// </summary>
        private class FakeProxy : RealProxy
        {
            public FakeProxy(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null, null, 0, call.LogicalCallContext, call);
            }
        }

        private static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string path = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));

        /// <summary>
        /// Every FolderId is a folder named after it under one temporary root.
        /// </summary>
        private class Folders : IFolderService
        {
            public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-services-" + Guid.NewGuid().ToString("N"))).FullName;

            public IFolder GetFolder(FolderId folderId) =>
                new FileSystemFolder(Directory.CreateDirectory(Path.Combine(Root, folderId.ToString())).FullName, true);
            public Task<IFile> GetFileFromPathAsync(string path) => FileSystem.Current.GetFileFromPathAsync(path);
            public Task<IFolder> GetFolderFromPathAsync(string path) => FileSystem.Current.GetFolderFromPathAsync(path);
            public Task<IFolder> GetOrCreateFolderFromPathAsync(string path) => GetFolderFromPathAsync(Directory.CreateDirectory(path).FullName);
            public Task<bool> IsFolderEmptyAsync(string path) => Task.FromResult(!Directory.Exists(path) || !Directory.EnumerateFileSystemEntries(path).Any());
            public Task DeleteFolderAsync(string path) => Task.Run(() => Directory.Delete(path, true));
        }

        /// <summary>
        /// HTTP server on 127.0.0.1 answering (status, body) for each requested absolute URL; as a
        /// proxy it receives the mirrors' URLs unchanged.
        /// </summary>
        private class Server : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public Server(Func<string, (int, string)> answer)
            {
                _listener.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
                Task.Run(async () =>
                {
                    while (true)
                    {
                        var client = await _listener.AcceptTcpClientAsync();
                        Task.Run(() => Serve(client, answer));
                    }
                });
            }

            public string Url { get; }

            private void Serve(TcpClient client, Func<string, (int, string)> answer)
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var target = reader.ReadLine().Split(' ')[1];
                    string line, host = null;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                    var (status, body) = answer(target.StartsWith("http") ? target : "http://" + host + target);
                    var bytes = Encoding.UTF8.GetBytes(body);
                    var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Length: {bytes.Length}\r\nContent-Type: application/x-tar\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }

            public void Dispose() => _listener.Stop();
        }
    }
}
