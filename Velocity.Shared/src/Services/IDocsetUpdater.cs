/*
 * Starts an updating activity for a docset at a library key, or finds the existing one.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetUpdater
    {
        UpdatingDocsetActivity GetExistingActivity(AvailableDocset docset);
        UpdatingDocsetActivity UpdateDocset(AvailableDocsetFamily docsetFamily, AvailableDocset docset, int libraryKey);
    }
}
