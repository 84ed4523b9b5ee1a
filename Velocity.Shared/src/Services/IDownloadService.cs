/*
 * Writes a download into a named file in a PCLStorage folder, either from a URL or from an
 * existing response, reporting integer progress.
 */
namespace Velocity.Shared.Services
{
    using System.Net.Http;
    using System.Threading.Tasks;
    using PCLStorage;

    public interface IDownloadService
    {
        Task DownloadUrlToFile(HttpClient httpClient, string url, IFolder folder, string fileName, System.Action<int> onProgress);
        Task DownloadResponseToFile(HttpResponseMessage response, IFolder folder, string fileName, System.Action<int> onProgress);
    }
}
