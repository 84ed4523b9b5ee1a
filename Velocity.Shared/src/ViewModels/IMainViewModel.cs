/*
 * Main view model: opens URLs, shows docset add or manage views, takes search requests.
 */
using Velocity.Shared.Services;
using Velocity.Shared.Support;

namespace Velocity.Shared.ViewModels
{
    public interface IMainViewModel : IViewModel
    {
        void OpenUrl(string url);
        void ShowAddDocsets();
        void ShowManageDocsets();
        void SetSearchRequest(SearchRequest searchRequest);
    }
}
