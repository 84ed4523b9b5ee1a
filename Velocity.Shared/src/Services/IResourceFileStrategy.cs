/*
 * Asynchronously creates a resource file writer or opens a reader for a docset path.
 */
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    public interface IResourceFileStrategy
    {
        Task<IResourceFileWriter> CreateAsync(string docsetPath);
        Task<IResourceFileReader> OpenAsync(string docsetPath);
    }
}
