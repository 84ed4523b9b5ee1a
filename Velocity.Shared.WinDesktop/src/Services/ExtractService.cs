using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using PCLStorage;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services {
    public class ExtractService : IExtractService {
        private const char TarPathSeparator = '/';
        private static readonly string ResourcesPath = @"Contents\Resources".Replace('\\',
                TarPathSeparator);

        private readonly IResourceFileStrategy _rfs;

        public ExtractService(IResourceFileStrategy rfs) {
            _rfs = rfs;
        }

        /// <summary>
        /// Runs on the thread pool; the caller owns the stream and must keep it open until the task
        /// completes.
        /// </summary>
        public Task ExtractAsync(Stream stream, IFolder destFolder, IProgress<int> progress) {
            return Task.Run(() => ExecExtractAsync(stream, destFolder, progress));
        }

        /// <summary>
        /// The archive must be gzip tar with a single root folder, whose name is stripped from
        /// every entry path. Mac "._" files are skipped, and nested files under Contents/Resources
        /// go to the resource writer instead of to disk.
        /// </summary>
        private async Task ExecExtractAsync(Stream stream, IFolder destFolder, IProgress<int> progress) {
            // Length is read before decompression starts and is used with the compressed position
            // to report progress from 0 to 100.
            var streamLength = stream.Length;

			using (var gzip = new GZipStream(stream, CompressionMode.Decompress)) {
                // The trailing backslash makes IsBaseOf treat the destination as a folder when
                // checking entries.
                var filesPath = new Uri(destFolder.Path + @"\");

                var reader = new tar_cs.TarReader(gzip);
                CheckNotEmpty(reader.MoveNext(false));
                var skip = false;
                // Leading "._" entries are skipped, and their data is skipped too, before the root
                // folder is read.
                while (IsMacResourceFile(GetNormalizedFileName(reader.FileInfo.FileName))) {
                    CheckNotEmpty(reader.MoveNext(true));
                }
                var normalizedBasePath = GetNormalizedFileName(reader.FileInfo.FileName);
                // The first real entry must be exactly "root/", with one separator and that
                // separator last.
                if (normalizedBasePath.IndexOf(TarPathSeparator) != (normalizedBasePath.Length - 1))
                    throw new InvalidOperationException("The docset does not have a simple root folder.");

                string longName = null;
                using (var resourceFileWriter = await _rfs.CreateAsync(filesPath.LocalPath)) {
                    // skip is set when the previous entry was not read, so the reader skips its
                    // data instead of treating it as a header.
                    while (reader.MoveNext(skip)) {
                        skip = false;
                        if (reader.FileInfo.EntryType == tar_cs.EntryType.PaxExtendedHeader) {
                            longName = ProcessPaxHeader(reader);
                            continue;
                        }

                        if (reader.FileInfo.EntryType == tar_cs.EntryType.LongName) {
                            longName = ProcessLongNameHeader(reader);
                            continue;
                        }

                        // A pending long name from a PAX or GNU header replaces the truncated name
                        // of this entry and is then cleared.
                        var filePath = GetNormalizedFileName(longName ?? reader.FileInfo.FileName);
                        if (filePath.StartsWith(normalizedBasePath, StringComparison.OrdinalIgnoreCase))
                            filePath = filePath.Substring(normalizedBasePath.Length);
                        var fileName = new Uri(filesPath, filePath);
                        longName = null;

                        // Rejects entries such as "../x" that resolve outside the destination
                        // folder.
                        if (!filesPath.IsBaseOf(fileName))
                            throw new InvalidOperationException("Cannot untar a file outside the docset folder (security risk).");

                        if (IsMacResourceFile(filePath)) {
                            skip = true;
                            continue;
                        }

                        // Resource paths use tar's '/' separator because the constant was
                        // converted when it was built.
                        var isResourceFile = filePath.StartsWith(ResourcesPath);
                        if (filePath[filePath.Length - 1] == TarPathSeparator || reader.FileInfo.EntryType == tar_cs.EntryType.Directory) {
                            if (!isResourceFile)
                                Directory.CreateDirectory(fileName.LocalPath);
                        } 
                        else {

                            string resourcePath = isResourceFile ? filePath.Substring(ResourcesPath.Length + 1) : null;
                            // Files directly in Resources are written to disk; deeper ones go
                            // through the resource writer.
                            if (!isResourceFile || resourcePath.IndexOf(TarPathSeparator) == -1) {
                                using (var fileStream = File.OpenWrite(fileName.LocalPath)) {
                                    reader.Read(fileStream);
                                }
                            }
                            else
                                resourceFileWriter.AddResource(resourcePath, reader.Read);
                        }

                        // With 512 MB read out of 1 GB compressed, this reports 50.
                        progress.Report(
							//we're guaranteed to have stream open since task is awaited within a using block
							(int)Math.Round(((double)stream.Position / streamLength) * 100));
                    }
                }
            }
        }

        private string ProcessLongNameHeader(tar_cs.TarReader reader) {
			using (var memoryStream = new MemoryStream()) {
                reader.Read(memoryStream);
				var buffer = memoryStream.GetBuffer();
                // Drops the last byte, the NUL terminator of a GNU long-name record.
                return Encoding.UTF8.GetString(buffer, 0, (int)memoryStream.Length - 1);
            }
        }

        private string ProcessPaxHeader(tar_cs.TarReader reader) {
			using (var memoryStream = new MemoryStream()) {
                reader.Read(memoryStream);
                var buffer = memoryStream.GetBuffer();
                // PAX records have the form "<len> key=value"; only "path" is used, and null means
                // no path record was found.
                var paxFields = Encoding.UTF8.GetString(buffer, 0, (int)memoryStream.Length);
                var paxFieldsSet = paxFields.Split('\n');
                foreach (var paxField in paxFieldsSet) {
                    var i = paxField.IndexOf(' ');
                    // The check of i + 7 requires "path=" followed by at least one character
                    // before Substring is called.
                    if (i == -1 || paxField.Length < (i + 7) || paxField.Substring(i + 1, 4) != "path")
                        continue;

                    return paxField.Substring(i + 6);
                }
            }

            return null;
        }

        private string GetNormalizedFileName(string fileName) {
            return fileName.TrimStart(TarPathSeparator);
        }

        // Files in docsets whose names begin with '._' are considered Mac Resource Fork metadata files that store information not relevant to Dash/Velocity.
        private bool IsMacResourceFile(string filePath) {
            var nameStart = filePath.LastIndexOf(TarPathSeparator) + 1;
            // nameStart is the index just after the last '/', or 0 if there is none; "a/._b" is a
            // match.
            return ((nameStart + 1) < filePath.Length) && (filePath[nameStart] == '.') && (filePath[nameStart + 1] == '_');
        }

        private void CheckNotEmpty(bool notEmpty) {
            if (!notEmpty)
                throw new InvalidOperationException("The docset is empty.");
        }
    }
}
