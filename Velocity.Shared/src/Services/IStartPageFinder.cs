using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// The start page finder attempts to find the "start page" for a docset - i.e. the easiest place to start browsing
    /// through it. There's not really a specification for how this "should" be done, so the process is attempted as follows:
    /// 
    /// - look at the Info.plist:
    ///     DashDocSetDefaultFilename
    /// - look at the domain/Info.plist:
    ///     CFBundleName
    /// - look at the dash_toc.xml
    ///     for a file named: domain/index.html
    ///     
    /// </summary>
    public interface IStartPageFinder
    {
        /// <summary>
        /// Takes the docset folder and returns a URL for its start page as a string, found by
        /// trying the sources listed above in order.
        /// </summary>
        Task<string> GetStartPageUrl(string folder);
    }
}
