/*
 * Installs docsets with integer progress reports: into a library entry, into a target folder
 * yielding a DocsetInstallResult, or as an update to an entry.
 */
using System.Threading.Tasks;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetInstaller
    {
        Task InstallAsync(string title, string pathName, DocsetLibraryEntry entry, System.IProgress<int> progress);
        Task<DocsetInstallResult> InstallAsync2(string title, string pathName, string targetFolder, System.IProgress<int> progress);
        Task InstallUpdateAsync(string title, string pathName, DocsetLibraryEntry entry, System.IProgress<int> progress);
    }
}
