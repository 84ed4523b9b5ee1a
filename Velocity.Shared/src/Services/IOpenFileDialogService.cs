/*
 * Returns the file paths chosen in an open-file dialog.
 */
using System.Collections.Generic;

namespace Velocity.Shared.Services
{
    public interface IOpenFileDialogService
    {
        IEnumerable<string> GetFilePathsToOpen(OpenFileDialogInputArgs args);
    }
}
