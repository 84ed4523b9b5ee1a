/*
 * Builds a resource handler for each docset-scheme request and hands it the resource file strategy
 * plus a map from each docset folder's last path segment to its full path. The map is built lazily
 * by subscribing to the manager's AllDocsets property, and each emission replaces the whole map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Xilium.CefGlue;

namespace Velocity.Cef
{
    public class DocsetSchemeHandlerFactory : CefSchemeHandlerFactory
    {
        private readonly IResourceFileStrategy _rfs;
        private readonly IDocsetsManager _docsetsManager;
        /// <summary>
        /// Keyed by Path.GetFileName of the folder, so "C:\Docsets\Foo" maps under "Foo";
        /// ToDictionary throws if two folders share a last segment.
        /// </summary>
        private Dictionary<string, string> _folderById;

        public DocsetSchemeHandlerFactory(IResourceFileStrategy rfs, IDocsetsManager docsetsManager)
        {
            _rfs = rfs;
            _docsetsManager = docsetsManager;
        }

        protected override CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            if (_folderById == null)
            {
                _docsetsManager.WatchProperty(a => a.AllDocsets).Subscribe(ad => _folderById = ad.ToDictionary(a => Path.GetFileName(a.Folder), a => a.Folder));
            }

            // Each handler keeps the dictionary it was given, because the subscription assigns a
            // new dictionary rather than changing this one.
            return new DocsetCefResourceHandler(_rfs, _folderById);
        }
    }
}
