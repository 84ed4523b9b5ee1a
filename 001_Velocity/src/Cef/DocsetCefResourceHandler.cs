using System;
using System.Collections.Generic;
using System.IO;
using Velocity.Shared.Services;
using Velocity.Shared.Support;
using Xilium.CefGlue;

namespace Velocity.Cef
{
    /// <summary>
    /// Serves http://docset.velocity/&lt;docset folder name&gt;/&lt;path&gt; from the resource file of that
    /// docset.
    /// </summary>
    public class DocsetCefResourceHandler : CefResourceHandler
    {
        private readonly IResourceFileStrategy _rfs;
        private readonly Dictionary<string, string> _folderById;
        private byte[] _buffer;
        private int _pos;
        private string _mimeType;

        public DocsetCefResourceHandler(IResourceFileStrategy rfs, Dictionary<string, string> folderById)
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

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = _mimeType;
            responseLength = _buffer.Length;
            redirectUrl = null;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            var count = Math.Min(bytesToRead, _buffer.Length - _pos);
            if (count <= 0)
            {
                bytesRead = 0;
                return false;
            }

            response.Write(_buffer, _pos, count);
            _pos += count;
            bytesRead = count;
            callback.Continue();
            return true;
        }

        protected override bool CanGetCookie(CefCookie cookie)
        {
            return false;
        }

        protected override bool CanSetCookie(CefCookie cookie)
        {
            return false;
        }

        protected override void Cancel()
        {
        }
    }
}
