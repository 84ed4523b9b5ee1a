using System.Collections.Generic;

namespace Velocity.Shared
{
    /// <summary>
    ///   Implement on each platform
    /// </summary>
    public interface IPlistProvider
    {
        /// <summary>
        /// Returns the plist contents as key-value pairs.
        /// </summary>
        IDictionary<string, object> GetPlist(string fileName);
    }
}
