using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Xilium.CefGlue;

namespace Velocity.Cef
{
    /// <summary>
    /// Requests to the render process and their answers. A request carries its id as argument 0; the
    /// renderer answers with a "Response" message carrying the same id, which completes the request.
    /// </summary>
    public static class CefProcessMessageExtensions
    {
        private static readonly ConcurrentDictionary<int, TaskCompletionSource<CefProcessMessage>> PendingRequests =
            new ConcurrentDictionary<int, TaskCompletionSource<CefProcessMessage>>();
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(2);
        private static int _lastRequestId;

        /// <summary>
        /// Sends the request to the renderer and returns its response, or null when none came in time (the
        /// renderer answers nothing when the request fails there).
        /// </summary>
        public static async Task<CefProcessMessage> SendRequest(this CefBrowser browser, CefProcessMessage request)
        {
            var requestId = Interlocked.Increment(ref _lastRequestId);
            var pending = new TaskCompletionSource<CefProcessMessage>();
            PendingRequests[requestId] = pending;
            request.Arguments.SetInt(0, requestId);
            browser.SendProcessMessage(CefProcessId.Renderer, request);

            var completed = await Task.WhenAny(pending.Task, Task.Delay(ResponseTimeout));
            PendingRequests.TryRemove(requestId, out _);
            return completed == pending.Task ? pending.Task.Result : null;
        }

        public static void ResponseReceived(this CefProcessMessage message)
        {
            TaskCompletionSource<CefProcessMessage> pending;
            if (PendingRequests.TryRemove(message.Arguments.GetInt(0), out pending))
                pending.TrySetResult(message);
        }
    }
}
