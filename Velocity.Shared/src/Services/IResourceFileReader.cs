namespace Velocity.Shared.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Dispose when done to release the underlying resource file.
    /// </summary>
    public interface IResourceFileReader : IDisposable
    {
        /// <summary>
        /// Searches for the first path that exists and returns that path.
        /// </summary>
        /// <returns>The path or null if none exist</returns>
        string FindFirstMatch(IList<string> pathsToTry);
        /// <summary>
        /// Returns a callback that writes the resource at the path into a stream.
        /// </summary>
        Action<Stream> GetResourceReader(string path);
    }
}
