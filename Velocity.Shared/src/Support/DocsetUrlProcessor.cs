/*
 * Splits a URL's path into a docset identifier, a resource path under Documents/ and a MIME type.
 * These are stored for the properties to read after Process returns true.
 */
namespace Velocity.Shared.Support
{
    using System;

    public class DocsetUrlProcessor
    {
        private string _mimeType;
        private string _docsetId;
        private string _resourcePath;

        /// <summary>
        /// For an unescaped path "mydocs/guide/", DocsetId becomes "mydocs", ResourcePath becomes
        /// "Documents/guide/index.html" and MimeType becomes text/html.
        /// </summary>
        public bool Process(string url)
        {
            // Throws UriFormatException when url is not a valid absolute URI.
            var uri = new Uri(url);
            string relativePath = uri.GetComponents(UriComponents.Path, UriFormat.Unescaped);

            // A path without any '/' returns false and leaves the values of an earlier call in
            // place.
            int index = relativePath.IndexOf('/');
            if (index == -1)
            {
                return false;
            }

            _docsetId = relativePath.Substring(0, index);
            
            // Everything after the first slash is kept, including deeper folders, so "id/a/b.css"
            // maps to "Documents/a/b.css".
            string resourcePath = "Documents/" + relativePath.Substring(index + 1);
            if (resourcePath.EndsWith("/"))
            {
                resourcePath += "index.html";
            }
            _mimeType = GetMimeType(PathUtils.GetExtension(resourcePath));
            _resourcePath = resourcePath;

            return true;
        }

        public string MimeType
        {
            get { return _mimeType; }
        }

        public string DocsetId
        {
            get { return _docsetId; }
        }

        public string ResourcePath
        {
            get { return _resourcePath; }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so ".HTML" or any extension not listed yields
        /// null.
        /// </summary>
        private static string GetMimeType(string extension)
        {
            switch (extension)
            {
                case ".htm":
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

                case ".svg":
                    return "image/svg+xml";

                default:
                    return null;
            }
        }
    }
}
