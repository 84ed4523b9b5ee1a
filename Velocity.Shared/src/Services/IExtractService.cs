/*
 * Extracts a stream into a PCLStorage folder, reporting integer progress.
 */
using System.IO;
using System.Threading.Tasks;
using PCLStorage;

namespace Velocity.Shared.Services
{
    public interface IExtractService
    {
        Task ExtractAsync(Stream stream, IFolder destFolder, System.IProgress<int> progress);
    }
}
