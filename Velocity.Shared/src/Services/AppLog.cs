using System;
using System.Diagnostics;
using Serilog;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Logging of user actions.
    /// </summary>
    public static class AppLog
    {
        /// <summary>
        /// Logs that the action starts now and, when the scope is disposed, that it ended and how
        /// long it took. Detail may be null.
        /// </summary>
        public static IDisposable ActionScope(string area, string action, string detail)
        {
            return new ActionLogScope(area, action, detail);
        }

        private class ActionLogScope : IDisposable
        {
            private readonly string _area;
            private readonly string _action;
            private readonly string _detail;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            public ActionLogScope(string area, string action, string detail)
            {
                _area = area;
                _action = action;
                _detail = detail;
                Log.Information("{Area}: {Action} {Detail} started", _area, _action, _detail);
            }

            public void Dispose()
            {
                Log.Information("{Area}: {Action} {Detail} ended after {Elapsed} ms", _area, _action, _detail, _stopwatch.ElapsedMilliseconds);
            }
        }
    }
}
