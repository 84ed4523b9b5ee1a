/*
 * Ranks documentation download hosts by measured request latency. GetHostsInLowLatencyOrder first
 * runs Initialize under an async lock: it times the three known hosts, takes the alternate host
 * list from the first successful latency-test body that has an "Extra mirrors:" line, then times
 * those alternates and caches every result. Each ranking call shuffles the combined host list and
 * gets each host's latency from a cache entry under 20 minutes old or from a fresh request. It
 * then sorts the hosts ascending by latency, treating any within 30 ms of the fastest as tied. The
 * alternate host array is static and shared by all instances, while the latency cache belongs to
 * each instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Velocity.Shared.Models;
using Velocity.Shared.Utils;

namespace Velocity.Shared.Dash
{
    public class KapeliHostService
    {
        /// <summary>
        /// Each thread gets its own Random, so shuffles running on different threads never share
        /// one generator.
        /// </summary>
        private static readonly ThreadLocal<Random> Rng = new ThreadLocal<Random>(() => new Random());

        private static readonly string[] KnownHosts =
        {
            "http://newyork.kapeli.com", "http://london.kapeli.com", "http://sanfrancisco.kapeli.com"
        };

        private readonly AsyncLock _initializationLock = new AsyncLock();
        private readonly Dictionary<string, HostLatency> _hostLatency = new Dictionary<string, HostLatency>();
        private DateTimeOffset _lastAlternateHostsCheck;
        /// <summary>
        /// Null means discovery has not yet produced a list; Initialize replaces null with an empty
        /// array when no mirrors are found.
        /// </summary>
        private static string[] _alternateHosts;

        public async Task<List<string>> GetHostsInLowLatencyOrder(HttpClient httpClient)
        {
            await Initialize(httpClient);

            var hostsToCheck = KnownHosts.Concat(_alternateHosts).Distinct().ToList();
            // randomize list since most ISPs download from the first host that returns
            for (int i = hostsToCheck.Count - 1; i > 0; i--)
            {
                // Fisher–Yates shuffle: j is drawn from 0..i inclusive. With three hosts, i=2
                // swaps with any position, then i=1 swaps with position 0 or 1.
                int j = Rng.Value.Next(i + 1);
                var temporaryValue = hostsToCheck[i];
                hostsToCheck[i] = hostsToCheck[j];
                hostsToCheck[j] = temporaryValue;
            }

            var tasks = hostsToCheck.Select(h => GetLatencyForHost(httpClient, h)).ToList();
            var times = await Task.WhenAll(tasks);
            // Failed hosts report int.MaxValue, so they only set the minimum when every host
            // failed.
            long fastestTime = times.Min();

            // Hosts within 30 ms of the fastest all get the fastest time as their key, and the
            // stable OrderBy keeps them in shuffled order. Times 100, 120 and 135 give keys 100,
            // 100 and 135, so the first two stay in random order.
            var hostAndTime = hostsToCheck.Select((h, i) => Tuple.Create(h, i)).OrderBy(t =>
                times[t.Item2] - fastestTime < 30L
                    ? fastestTime
                    : times[t.Item2]);
            return hostAndTime.Select(t => t.Item1).ToList();
        }

        /// <summary>
        /// True only for a successful response with content type application/x-tar whose request
        /// URI file name, without extension, equals filename.
        /// </summary>
        public static bool IsValidDocsetResponse(HttpResponseMessage response, string filename) =>
            response.IsSuccessStatusCode &&
            response.Content.Headers.ContentType.MediaType == "application/x-tar" &&
            filename == PathUtils.GetFileNameWithoutExtension(response.RequestMessage.RequestUri);

        private async Task Initialize(HttpClient httpClient)
        {
            using (await _initializationLock.LockAsync())
            {
                // The default _lastAlternateHostsCheck is the minimum date, so the first call
                // always enters; after that, an attempt runs at most once every five minutes.
                if ((_alternateHosts == null || _alternateHosts.Length == 0) &&
                    _lastAlternateHostsCheck.AddMinutes(5) <= DateTimeOffset.Now)
                {
                    _lastAlternateHostsCheck = DateTime.Now;

                    // ordering is intentional, since the first one is the preferred host
                    var taskList = KnownHosts.Select(h => RunLatencyTestAsync(httpClient, h)).ToList();
                    var tasks = taskList.ToList();
                    // Results are taken in completion order until one body yields the mirror list.
                    // Reading Result does not block because WhenAny returned a finished task, and
                    // RunLatencyTestAsync never throws.
                    while (_alternateHosts == null && tasks.Count > 0)
                    {
                        var taskResult = await Task.WhenAny(tasks);
                        if (taskResult.Result.Content != null) SetAlternateHosts(taskResult.Result.Content);
                        tasks.Remove(taskResult);
                    }
                    _alternateHosts = _alternateHosts ?? new string[0]; // don't retry if no mirrors found
                    // The known-host tasks are already running or finished, so awaiting them again
                    // reuses their results; only alternates get new requests.
                    var userResults =
                        (await Task.WhenAll(taskList.Concat(_alternateHosts.Select(h => RunLatencyTestAsync(httpClient, h)))
                            .ToList()));
                    foreach (var r in userResults) SetHostLatency(r);
                }
            }
        }

        private async Task<int> GetLatencyForHost(HttpClient client, string host)
        {
            int requestLength;

            HostLatency latency;
            // A cached latency is reused for 20 minutes before the host is measured again.
            if (_hostLatency.TryGetValue(host, out latency) && latency.LastChecked.AddMinutes(20) > DateTimeOffset.Now)
            {
                requestLength = latency.RequestLengthInMilliseconds;
            }
            else
            {
                var testResults = await RunLatencyTestAsync(client, host);
                SetHostLatency(testResults);
                requestLength = testResults.RequestLengthInMilliseconds;
            }

            return requestLength;
        }

        private void SetHostLatency(LatencyTestResult latencyTestResult)
        {
            _hostLatency[latencyTestResult.Host] = new HostLatency
            {
                LastChecked = DateTimeOffset.Now,
                RequestLengthInMilliseconds = latencyTestResult.RequestLengthInMilliseconds
            };
        }

        private static async Task<LatencyTestResult> RunLatencyTestAsync(HttpClient client, string host)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                // The timing covers both the request and reading the body. A non-success status or
                // any exception gives int.MaxValue and a null Content, so the host sorts last and
                // is never parsed for mirrors.
                var response = await client.GetAsync(host + "/feeds/latencyTest_v2.txt");
                var content = await response.Content.ReadAsStringAsync();
                stopwatch.Stop();
                return response.IsSuccessStatusCode
                    ? new LatencyTestResult
                    {
                        Host = host,
                        Content = content,
                        RequestLengthInMilliseconds = (int) stopwatch.ElapsedMilliseconds
                    }
                    : new LatencyTestResult
                    {
                        Host = host,
                        Content = null,
                        RequestLengthInMilliseconds = int.MaxValue
                    };
            }
            catch
            {
                return new LatencyTestResult {Host = host, Content = null, RequestLengthInMilliseconds = int.MaxValue};
            }
        }

        private void SetAlternateHosts(string latencyTestContent)
        {
            if (_alternateHosts != null) return;
            var extraMirrorsLine =
                latencyTestContent.Split('\n').FirstOrDefault(l => l.StartsWith("Extra mirrors:"));
            if (extraMirrorsLine == null) return;
            _alternateHosts =
                extraMirrorsLine.Substring("Extra mirrors:".Length)
                    .Split(',')
                    .Select(GetHostFromUrl)
                    .Where(h => h != null && !KnownHosts.Contains(h))
                    .ToArray();
        }

        /// <summary>
        /// Reduces a URL to scheme and server; relative or malformed input makes the Uri
        /// constructor throw, which returns null for the caller to filter out.
        /// </summary>
        private string GetHostFromUrl(string url)
        {
            try
            {
                url = url.Trim();
                return new Uri(url).GetComponents(UriComponents.SchemeAndServer, UriFormat.SafeUnescaped);
            }
            catch
            {
                return null;
            }
        }

        #region Nested type: LatencyTestResult

        private class LatencyTestResult
        {
            public string Host { get; set; }
            public string Content { get; set; }
            public int RequestLengthInMilliseconds { get; set; }
        }

        #endregion
    }
}
