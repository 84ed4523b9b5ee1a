/*
 * Adds resources by path, each one written by a callback given a Stream.
 */
namespace Velocity.Shared.Services
{
    using System;
    using System.IO;

    public interface IResourceFileWriter : IDisposable
    {
        void AddResource(string path, Action<Stream> resourceWriter);
    }
}
