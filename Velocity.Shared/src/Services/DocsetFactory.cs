/*
 * Turns a library entry into a concrete Docset by reading the install folder's Info.plist and
 * probing its database. A database with a search index yields IndexedDocset, and any other yields
 * AppleDocset. Any exception along the way becomes a BrokenDocset carrying the message, so callers
 * get a docset object in every case.
 */
namespace Velocity.Shared.Services
{
    using System;
    using System.IO;
    using Models;
    
    public class DocsetFactory : IDocsetFactory
    {
        private readonly IPlistProvider _plistProvider;

        public DocsetFactory(IPlistProvider plistProvider)
        {
            _plistProvider = plistProvider;
        }

        public Docset CreateDocset(DocsetLibraryEntry dsle)
        {
            try
            {
                var contentsFolder = dsle.InstallPath;

                // The "Internal" marker, which DocsetIconFinder returns when icon.png exists, is
                // replaced on the entry itself by a Local: path to that file.
                if (dsle.IconId == "Internal")
                {
                    dsle.IconId = "Local:" + Path.Combine(contentsFolder + "/icon.png");
                }

                var plist = _plistProvider.GetPlist(Path.Combine(contentsFolder, "Contents\\Info.plist"));

                using (var db = Docset.OpenDatabase(contentsFolder))
                {
                    if (db.HasSearchIndex())
                    {
                        return new IndexedDocset(dsle, plist);
                    }
                }

                return new AppleDocset(dsle, plist);
            }
            catch (Exception ex)
            {
                return new BrokenDocset(dsle, ex.Message);
            }
        }       
    }
}
