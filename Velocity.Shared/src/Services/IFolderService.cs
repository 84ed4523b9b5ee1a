/*
 * Maps FolderId values to PCLStorage folders, and resolves, creates, tests for emptiness and
 * deletes folders or files by path string.
 */
namespace Velocity.Shared.Services
{
    using System.Threading.Tasks;
    using PCLStorage;

    /// <summary>
    /// Implement this on each platform
    /// </summary>
    public interface IFolderService
    {
        /// <summary>
        /// Aliased FolderId members share a value, so e.g. Logs and UserData reach this method as
        /// the same argument.
        /// </summary>
        IFolder GetFolder(FolderId folderId);
        Task<IFile> GetFileFromPathAsync(string path);
        Task<IFolder> GetFolderFromPathAsync(string path);
        Task<IFolder> GetOrCreateFolderFromPathAsync(string path);
        Task<bool> IsFolderEmptyAsync(string path);
        Task DeleteFolderAsync(string path);
    }
}
