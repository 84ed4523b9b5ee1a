using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Velocity.Shared.ProxyCredentials;
using Velocity.Shared.Services;
using Xunit;

namespace Velocity.Tests
{
    /// <summary>
    /// The stub server (stubs/server) as a proxy that demands user:pass; HttpClientFactory's clients
    /// reach it through WebRequest.DefaultWebProxy.
    /// </summary>
    public class ProxySignInTests : IDisposable
    {
        private const string FeedUrl = "http://newyork.kapeli.com/feeds/Proxy.xml";
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velocity-proxy-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly IWebProxy _savedProxy = WebRequest.DefaultWebProxy;
        private readonly Process _server;
        private readonly string _proxyUrl;

        public ProxySignInTests()
        {
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_root, "kapeli", "feeds")).FullName, "Proxy.xml"), "<entry/>");
            var server = Path.Combine(RepoRoot(), "stubs", "server", "server.py");
            _server = Process.Start(new ProcessStartInfo("python3", $"-u \"{server}\" --port 0 --root \"{_root}\" --proxy-auth user:pass")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // "listening on 127.0.0.1:<port>, serving ..."
            _proxyUrl = "http://" + _server.StandardOutput.ReadLine().Split(' ')[2].TrimEnd(',');
            WebRequest.DefaultWebProxy = new WebProxy(_proxyUrl);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _savedProxy;
            _server.Kill();
            // Background work may still be writing there.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        [Fact]
        public async Task SavedCredentialsAnswerA407AndTheRequestSucceeds()
        {
            var pcs = new CredentialService { Saved = new NetworkCredential("user", "pass") };

            var response = await new HttpClientFactory(pcs).Create().GetAsync(FeedUrl);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("<entry/>", await response.Content.ReadAsStringAsync());
            Assert.Equal("127.0.0.1", pcs.LoadedFor);
            Assert.Null(pcs.PromptedFor);
            Assert.Null(pcs.Confirmed);

            // A later 407, here from a proxy that has not been given them yet, is answered the same way.
            WebRequest.DefaultWebProxy = new WebProxy(_proxyUrl);
            var again = new HttpClientFactory(pcs).Create().GetAsync(FeedUrl);
            Assert.Same(again, await Task.WhenAny(again, Task.Delay(20000)));
            Assert.Equal(HttpStatusCode.OK, (await again).StatusCode);
        }

        [Fact]
        public async Task EnteredCredentialsAreRetriedThreeTimesConfirmedOnSuccessAndCancelStops()
        {
            var pcs = new CredentialService { Entered = new CredentialResult { Credential = new NetworkCredential("user", "wrong"), Target = "127.0.0.1" } };
            var response = await new HttpClientFactory(pcs).Create().GetAsync(FeedUrl);

            Assert.Equal(HttpStatusCode.ProxyAuthenticationRequired, response.StatusCode);
            Assert.Equal(3, pcs.Prompts);
            Assert.Equal("127.0.0.1 Velocity stub proxy", pcs.PromptedFor);
            Assert.Null(pcs.Confirmed);

            // The third answer is tried too: wrong, wrong, right succeeds.
            var entered = new CredentialResult { Credential = new NetworkCredential("user", "pass"), ShouldSave = true, Target = "127.0.0.1" };
            pcs.Prompts = 0;
            pcs.Answers.Enqueue(pcs.Entered);
            pcs.Answers.Enqueue(pcs.Entered);
            pcs.Answers.Enqueue(entered);
            response = await new HttpClientFactory(pcs).Create().GetAsync(FeedUrl);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(3, pcs.Prompts);
            Assert.Same(entered, pcs.Confirmed);

            WebRequest.DefaultWebProxy = new WebProxy(_proxyUrl);
            pcs.Entered = new CredentialResult { Cancelled = true };
            await Assert.ThrowsAsync<TaskCanceledException>(() => new HttpClientFactory(pcs).Create().GetAsync(FeedUrl));
        }

        private static string RepoRoot([System.Runtime.CompilerServices.CallerFilePath] string path = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", ".."));

        private class CredentialService : IProxyCredentialService
        {
            public NetworkCredential Saved;
            public CredentialResult Entered;
            public readonly System.Collections.Generic.Queue<CredentialResult> Answers = new System.Collections.Generic.Queue<CredentialResult>();
            public string LoadedFor, PromptedFor;
            public int Prompts;
            public CredentialResult Confirmed;

            public NetworkCredential Load(string target)
            {
                LoadedFor = target;
                return Saved;
            }

            public CredentialResult GetFromUser(string target, string realm)
            {
                PromptedFor = target + " " + realm;
                Prompts++;
                return Answers.Count > 0 ? Answers.Dequeue() : Entered;
            }

            public void ConfirmResult(CredentialResult result) => Confirmed = result;
        }
    }
}
