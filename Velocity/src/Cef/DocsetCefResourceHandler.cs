using System.Collections.Generic;
using System.IO;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Xilium.CefGlue;

namespace Velocity.Cef
{
    /// <summary>
    /// Serves http://docset.velocity/&lt;docset folder name&gt;/&lt;path&gt; from the resource file of that
    /// docset; the buffered response is served as the internal pages' is.
    /// </summary>
    public class DocsetCefResourceHandler : InternalCefResourceHandler
    {
        private readonly IResourceFileStrategy _rfs;
        private readonly Dictionary<string, string> _folderById;

        public DocsetCefResourceHandler(IResourceFileStrategy rfs, Dictionary<string, string> folderById)
            : base(null)
        {
            _rfs = rfs;
            _folderById = folderById;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            var urlProcessor = new DocsetUrlProcessor();
            string folder;
            if (!urlProcessor.Process(request.Url) || !_folderById.TryGetValue(urlProcessor.DocsetId, out folder))
                return false;

            using (var reader = _rfs.OpenAsync(folder).Result)
            {
                var resourceReader = reader.GetResourceReader(urlProcessor.ResourcePath);
                if (resourceReader == null)
                    return false;

                using (var stream = new MemoryStream())
                {
                    resourceReader(stream);
                    _buffer = stream.ToArray();
                }
            }

            _mimeType = urlProcessor.MimeType;
            callback.Continue();

            return true;
        }
    }
}
