/*
 * Chooses an icon identifier for a docset folder. An identifier already given wins, and a bundled
 * icon.png yields "Internal". Otherwise the Info.plist platform family picks the iphone or mac
 * icon, falling back to "unknown".
 */
namespace Velocity.Shared.Services
{
    using System.IO;
    using System.Threading.Tasks;
    
    public class DocsetIconFinder : IDocsetIconFinder
    {
        private readonly IPlistProvider _plistProvider;
        private readonly IFolderService _folderService;

        public DocsetIconFinder(IPlistProvider plistProvider, IFolderService folderService)
        {
            _plistProvider = plistProvider;
            _folderService = folderService;
        }

        public async Task<string> GetDocsetIconId(string folder, string iconId)
        {
            if (iconId != null)
                return iconId;

            var platformFamily = _plistProvider.GetPlist(Path.Combine(folder, "Contents\\Info.plist")).GetStringOrNull("DocSetPlatformFamily");

            var result = "unknown";

            switch (platformFamily)
            {
                case "iphoneos":
                    result = "DashDocsetIcon:iphone";
                    break;
                case "macosx":
                    result = "DashDocsetIcon:mac";
                    break;
            }

            // This check runs after the plist lookup and overrides its result, so a folder with
            // icon.png returns "Internal" even for iphoneos or macosx.
            var icon = await _folderService.GetFileFromPathAsync(Path.Combine(folder, "icon.png"));
            if (icon != null)
                return "Internal";

            return result;
        }
    }
}
