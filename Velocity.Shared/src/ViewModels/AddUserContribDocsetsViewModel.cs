/*
 * A docset-adding view model that hands a user-contributed docset provider, docset manager,
 * installer and interaction service to AddDocsetsViewModelBase, adding no behavior of its own.
 */
using Velocity.Shared.Dash;
using Velocity.Shared.Services;

namespace Velocity.Shared.ViewModels
{
    public class AddUserContribDocsetsViewModel : AddDocsetsViewModelBase
    {
        /// <summary>
        /// Requiring DashUserContribDocsetProvider here means this view model can only be built
        /// with that provider.
        /// </summary>
        public AddUserContribDocsetsViewModel(DashUserContribDocsetProvider docsetProvider,
            IDocsetsManager docsetsManager, IDocsetInstaller2 docsetInstaller,
            IAddDocsetInteractionService interactionService) :
            base(docsetProvider, docsetsManager, docsetInstaller, interactionService)
        {
            
        }
    }
}
