/*
 * Backs the purchase prompt: Initialize does nothing, and Purchase passes the store purchase page
 * to the injected website launcher.
 */
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Serilog;

namespace Velocity.Shared.ViewModels
{
    public class NagViewModel : IViewModel
    {
        private readonly IExternalWebsiteLauncher _websiteLauncher;

        public NagViewModel(IExternalWebsiteLauncher websiteLauncher) 
        {
            _websiteLauncher = websiteLauncher;
        }

        public void Initialize()
        {
        }

        public void Purchase()
        {
            _websiteLauncher.OpenPage("https://store.example/buy");
        }
    }
}
