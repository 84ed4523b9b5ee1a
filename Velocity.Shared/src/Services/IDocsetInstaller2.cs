/*
 * Starts an installing activity for a docset, or looks up the existing activity for that docset.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetInstaller2
    {
        InstallingDocsetActivity GetExistingActivity(AvailableDocset docset);
        InstallingDocsetActivity InstallDocset(AvailableDocsetFamily docsetFamily, AvailableDocset docset);
    }
}
