/*
 * Asks for a bool answer on how to handle an occupied root folder.
 */
namespace Velocity.Shared.Services
{
    public interface IDocsetInstallerInteractions
    {
        bool OnRootFolderExistingDocset(string docsetTitle);
        bool OnRootFolderNotEmpty(string docsetTitle, string rootFolder);
    }
}
