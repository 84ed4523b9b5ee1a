using System;
using System.Collections;
using SQLite.Net.Interop;

namespace Velocity.Shared
{
    /// <summary>
    /// Platform pieces set once at startup by the platform project and the program.
    /// </summary>
    public static class Platform
    {
        public static ISQLitePlatform SqlitePlatform { get; set; }

        public static IPlistProvider PListProvider { get; set; }

        /// <summary>
        /// Reports an exception with extra data to the crash reporting of the program.
        /// </summary>
        public static Action<Exception, IDictionary> ReportException { get; set; }
    }
}
