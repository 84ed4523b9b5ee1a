/*
 * Serves files from the Resources\Html folder next to the program's assembly, with a "/theme/"
 * path segment swapped for the theme id given at construction. ProcessRequest reads the whole file
 * into a buffer and picks a MIME type from its extension. GetResponseHeaders then reports the
 * buffer's length, and ReadResponse copies the buffer out in chunks, keeping its position between
 * calls.
 */
using System;
using System.IO;
using Xilium.CefGlue;

namespace Velocity.Cef
{
    public class InternalCefResourceHandler : CefResourceHandler
    {
        /// <summary>
        /// Protected, as is the MIME type, so derived handlers can fill them and reuse the header
        /// and read logic.
        /// </summary>
        protected byte[] _buffer;
        private int _pos;
        protected string _mimeType;
        private string _themeId;

        public InternalCefResourceHandler(string themeId)
        {
            _themeId = themeId;
        }

        protected override bool ProcessRequest(CefRequest request, CefCallback callback)
        {
            var uri = new Uri(request.Url);
            var relativePath = uri.GetComponents(UriComponents.Path, UriFormat.Unescaped);
            var resourcePath = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), @"Resources\Html", relativePath);
            // Only a segment with forward slashes on both sides matches, e.g. "css/theme/a.css"
            // becomes "css/vs2013dark/a.css" for the internal scheme's theme.
            resourcePath = resourcePath.Replace("/theme/", "/" + _themeId + "/");

            // Returning false declines the request, so nothing is buffered.
            if (!File.Exists(resourcePath))
                return false;
            
            _buffer = File.ReadAllBytes(resourcePath);
            _mimeType = GetMimeType(Path.GetExtension(resourcePath));
            // Tells CEF the headers are ready, which leads to GetResponseHeaders and then
            // ReadResponse.
            callback.Continue();

            return true;
        }

        protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
        {
            response.MimeType = _mimeType;
            responseLength = _buffer.Length;
            redirectUrl = null;
        }

        /// <summary>
        /// The switch is case-sensitive, so ".HTML" or any unlisted extension gives null.
        /// </summary>
        public string GetMimeType(string extension)
        {
            switch (extension)
            {
                case ".html":
                    return "text/html";
                case ".css":
                    return "text/css";
                case ".js":
                    return "application/javascript";
                case ".jpg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
            }

            return null;
        }

        protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
        {
            // For a 10,000-byte file read 4096 bytes at a time, the counts are 4096, 4096 and
            // 1808, and then 0, which ends the response by returning false.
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

        /// <summary>
        /// No cookies are read or stored for these local files.
        /// </summary>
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
