/*
 * Streams an HTTP response into a file in a PCLStorage folder, reporting whole-number percentages
 * when the server sends a content length. DownloadUrlToFile requests with ResponseHeadersRead, so
 * the body is not buffered before copying starts, then hands the response to
 * DownloadResponseToFile. On any failure the partial file is removed before the exception is
 * rethrown.
 */
namespace Velocity.Shared.Services
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using PCLStorage;

    public class DownloadService : IDownloadService
    {
        public async Task DownloadUrlToFile(HttpClient httpClient, string url, IFolder folder, string fileName, Action<int> onProgress)
        {
            using (var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                await DownloadResponseToFile(response, folder, fileName, onProgress);
            }
        }

        public async Task DownloadResponseToFile(HttpResponseMessage response, IFolder folder, string fileName, Action<int> onProgress)
        {
            try
            {
                response.EnsureSuccessStatusCode();

                var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);

                // A missing Content-Length becomes 0, which turns off progress reporting below.
                var totalBytes = response.Content.Headers.ContentLength ?? 0;
                using (var httpStream = await response.Content.ReadAsStreamAsync())
                using (var fileStream = await file.OpenAsync(FileAccess.ReadAndWrite))
                {
                    var buffer = new byte[16 * 1024];
                    // Kept as a float so the division is fractional; for example, 8192 of 32768
                    // bytes gives 0.25, reported as 25.
                    float readSoFar = 0;
                    while (true)
                    {
                        var bytesRead = await httpStream.ReadAsync(buffer, 0, buffer.Length);

                        await fileStream.WriteAsync(buffer, 0, bytesRead);

                        readSoFar += bytesRead;

                        if (totalBytes > 0)
                        {
                            onProgress((int) ((readSoFar / totalBytes) * 100d));
                        }

                        // The loop ends only after a zero-length read, which writes nothing but
                        // still reports progress once more.
                        if (bytesRead <= 0) break;
                    }
                }            
            }
            catch
            {
                TryDeleteFile(folder, fileName);
                throw;
            }
        }

        private static void TryDeleteFile(IFolder folder, string fileName)
        {
            // The delete attempt is waited on, so the original exception is rethrown only after it
            // finishes. Errors from the check or delete are swallowed so they cannot replace that
            // exception.
            Task.Run(async () =>
            {
                try
                {
                    if ((await folder.CheckExistsAsync(fileName)) != ExistenceCheckResult.NotFound)
                    {
                        var file = await folder.GetFileAsync(fileName);
                        await file.DeleteAsync();
                    }
                }
                catch { }
            }).Wait();
        }
    }
}
