using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PCLStorage;
using Velocity.Shared;
using Velocity.Shared.Services;
using Velocity.Shared.WinDesktop.Services;
using Xunit;

namespace Velocity.Tests
{
    /// <summary>
    /// Program update: SoftwareUpdateService against an update server reached as a proxy, and the updater (005).
    /// </summary>
    public class UpdateJobsTests : IDisposable
    {
        private const string ReleaseNotes = "https://downloads.example/releasenotes.html";
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-update-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly List<string> _requests = new List<string>();

        public void Dispose()
        {
            // Background work of the container may still be writing there.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        // ---- SoftwareUpdateService ----

        [Theory]
        [InlineData("3.0.0.0", "3.1.0", "Velocity-3.1.0.msi", true)]
        [InlineData("3.0.9.0", "3.0.10", "Velocity-3.0.10.msi", true)]
        [InlineData("3.0.0.7", "3.0.0", "Velocity-3.0.0.msi", false)]
        [InlineData("3.1.0.0", "3.0.12", "Velocity-3.0.12.msi", false)]
        [InlineData("3.0.0.0", "3.1.0", "../Velocity-3.1.0.msi", false)]
        public async Task OffersOnlyANewerVersionWithAPlainInstallerName(string app, string latest, string installer, bool offered)
        {
            var answers = new Answers();
            using (var server = Serve(latest, installer))
                await Service(server.Url, app, answers).StartAsync();

            Assert.Equal(new[] { "http://downloads.example/updates/v3/latest.txt" }, _requests);
            Assert.Equal(offered ? new[] { "download" } : new string[0], answers.Calls);
            if (offered)
                Assert.Equal((string.Join(".", app.Split('.').Take(3)), latest, ReleaseNotes), (answers.Info.CurrentVersion, answers.Info.AvailableVersion, answers.Info.SupportUrl));
        }

        [Fact]
        public async Task AcceptedUpdateIsDownloadedOnceAndThenOfferedForInstall()
        {
            var first = new Answers { Download = UpdateResponseType.Accept };
            var second = new Answers();
            using (var server = Serve("3.1.0", "Velocity-3.1.0.msi"))
            {
                await Service(server.Url, "3.0.0.0", first).StartAsync();
                await Service(server.Url, "3.0.0.0", second).StartAsync();
            }

            Assert.Equal(new[] { "download", "install" }, first.Calls);
            Assert.Equal(new[] { "install" }, second.Calls);
            Assert.Equal(1, _requests.Count(r => r == "http://downloads.example/downloads/Velocity-3.1.0.msi"));
            Assert.Equal("package 3.1.0", File.ReadAllText(Path.Combine(_root, "Update", "Velocity-3.1.0.msi")));
            Assert.Equal("Velocity-3.1.0.msi", File.ReadAllText(Path.Combine(_root, "Update", "downloaded.txt")));
        }

        [Fact]
        public async Task UnreachableServerEndsTheCheckOnceRetryIsDeclined()
        {
            var answers = new Answers();
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var proxy = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
            closed.Stop();

            await Service(proxy, "3.0.0.0", answers).StartAsync();

            Assert.Equal(new[] { "check error" }, answers.Calls);
        }

        private SoftwareUpdateService Service(string proxy, string appVersion, Answers answers)
        {
            var service = new SoftwareUpdateService(new Folders(_root), answers, new ProxiedClients(proxy), new DownloadService(), new NullBackgroundActivityTracker(), null);
            typeof(SoftwareUpdateService).GetProperty("RawAppVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, new Version(appVersion));
            return service;
        }

        /// <summary>
        /// The update server's two files, as make_samples.py writes them.
        /// </summary>
        private Server Serve(string latest, string installer) => new Server(url =>
        {
            lock (_requests) _requests.Add(url);
            if (url == "http://downloads.example/updates/v3/latest.txt")
                return (200, string.Join("\r\n", latest, "3", ReleaseNotes, installer, "https://downloads.example/upgrade.html") + "\r\n");
            return url == "http://downloads.example/downloads/" + installer ? (200, "package " + latest) : (404, "not found");
        });

        private class Answers : IUpdateInteractionService
        {
            public UpdateResponseType Download = UpdateResponseType.Decline;
            public readonly List<string> Calls = new List<string>();
            public UpdateInformation Info;

            public bool OnCheckException(Exception e) { Calls.Add("check error"); return false; }
            public UpdateResponseType OnDownloadNeeded(UpdateInformation updateInfo) { Calls.Add("download"); Info = updateInfo; return Download; }
            public bool OnDownloadException(Exception e) { Calls.Add("download error"); return false; }
            public UpdateResponseType OnInstallNeeded(UpdateInformation updateInfo) { Calls.Add("install"); return UpdateResponseType.Decline; }
        }

        /// <summary>
        /// Clients whose https requests go as plain http to the proxy (the stand-in for the TLS tunnel).
        /// </summary>
        private class ProxiedClients : IHttpClientFactory
        {
            private readonly string _proxy;
            public ProxiedClients(string proxy) { _proxy = proxy; }
            public HttpClient Create() => new HttpClient(new PlainHttp(new HttpClientHandler { Proxy = new WebProxy(_proxy), UseProxy = true }));
            public HttpClient Create(HttpClientOptions options) => Create();

            private class PlainHttp : DelegatingHandler
            {
                public PlainHttp(HttpMessageHandler inner) : base(inner) { }

                protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
                {
                    request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "http", Port = 80 }.Uri;
                    return base.SendAsync(request, cancellationToken);
                }
            }
        }

        private class Folders : IFolderService
        {
            private readonly string _root;
            public Folders(string root) { _root = root; }
            public IFolder GetFolder(FolderId folderId) => new FileSystemFolder(_root, true);
            public Task<IFolder> GetFolderFromPathAsync(string path) => FileSystem.Current.GetFolderFromPathAsync(path);
            public Task<IFile> GetFileFromPathAsync(string path) => throw new NotSupportedException();
            public Task<IFolder> GetOrCreateFolderFromPathAsync(string path) => throw new NotSupportedException();
            public Task<bool> IsFolderEmptyAsync(string path) => throw new NotSupportedException();
            public Task DeleteFolderAsync(string path) => throw new NotSupportedException();
        }

        /// <summary>
        /// HTTP server on 127.0.0.1 answering (status, body) for each requested URL; as a proxy it gets them whole.
        /// </summary>
        private class Server : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

            public Server(Func<string, (int, string)> answer)
            {
                _listener.Start();
                Task.Run(async () =>
                {
                    while (true)
                    {
                        var client = await _listener.AcceptTcpClientAsync();
                        using (client)
                        using (var stream = client.GetStream())
                        {
                            var reader = new StreamReader(stream, Encoding.ASCII);
                            var url = reader.ReadLine().Split(' ')[1];
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            var (status, body) = answer(url);
                            var bytes = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}");
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                });
            }

            public string Url => "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";

            public void Dispose() => _listener.Stop();
        }

        // ---- Velocity.Updater.exe ----

        [Fact]
        public void UpdaterInTestModeRunsTheInstallerKeepsThePackageAndRestarts()
        {
            var update = Directory.CreateDirectory(Path.Combine(_root, "Update")).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Velocity.Updater.exe"), Path.Combine(update, "Velocity.Updater.exe"));
            File.WriteAllText(Path.Combine(update, "Velocity-3.1.0.msi"), "package");
            File.WriteAllText(Path.Combine(update, "downloaded.txt"), "Velocity-3.1.0.msi");
            File.WriteAllText(Path.Combine(_root, "UpdaterTestMode.txt"), "");
            Script("msiexec", 0);
            var start = new ProcessStartInfo(Path.Combine(update, "Velocity.Updater.exe"), $"Velocity-3.1.0.msi \"{Script("restart", 0)}\"") { UseShellExecute = false, WorkingDirectory = _root };
            start.EnvironmentVariables["PATH"] = _root + Path.PathSeparator + start.EnvironmentVariables["PATH"];

            using (var updater = Process.Start(start))
                Assert.True(updater.WaitForExit(30000));

            Assert.Equal(new[] { $"msiexec /package Velocity-3.1.0.msi /passive in {update}", "restart  in " + _root }, Log(2));
            Assert.True(File.Exists(Path.Combine(update, "Velocity-3.1.0.msi")) && File.Exists(Path.Combine(update, "downloaded.txt")));
        }

        [Fact]
        public void FailedInstallIsReportedAndItsPackageDroppedBeforeTheRestart()
        {
            var updater = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Velocity.Updater.exe"));
            var package = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Velocity-" + Guid.NewGuid().ToString("N") + ".msi");
            File.WriteAllText(package, "package");
            Script("msiexec", 3);
            var restart = Script("restart", 0);
            var boxes = new List<string>();
            var path = Environment.GetEnvironmentVariable("PATH");

            // msiexec is found on PATH; the updater's message box is closed as it shows.
            using (var closer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Text == "Velocity Updater").ToList())
                    {
                        boxes.Add(box.Text);
                        box.Close();
                    }
                };
                Environment.SetEnvironmentVariable("PATH", _root + Path.PathSeparator + path);
                try
                {
                    updater.GetType("Velocity.Updater.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { Path.GetFileName(package), restart } });
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
            }

            Assert.Equal(new[] { "Velocity Updater" }, boxes);
            Assert.False(File.Exists(package));
            Assert.Equal(new[] { "msiexec", "restart" }, Log(2).Select(line => line.Split(' ')[0]));
        }

        /// <summary>
        /// A shell script in the temporary root that logs its name, arguments and folder, and exits with the given code.
        /// </summary>
        private string Script(string name, int exitCode)
        {
            var script = Path.Combine(_root, name);
            File.WriteAllText(script, $"#!/bin/sh\necho \"{name} $* in $PWD\" >> \"{_root}/log.txt\"\nexit {exitCode}\n");
            Process.Start("chmod", $"+x \"{script}\"").WaitForExit();
            return script;
        }

        /// <summary>
        /// The scripts' log once it has the given number of lines (the restart runs after the updater has ended).
        /// </summary>
        private string[] Log(int lines)
        {
            var log = Path.Combine(_root, "log.txt");
            for (var i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < lines); i++)
                Thread.Sleep(100);
            return File.ReadAllLines(log);
        }
    }
}
