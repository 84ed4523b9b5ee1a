/*
 * Contract every docset source implements. It lists families and resolves the latest or all
 * versions of a family. It also fetches a docset's HTTP response, checks update status, and
 * supplies an update scope, a default folder and an icon. Identifier names the provider.
 */
namespace Velocity.Shared.Services
{
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using Velocity.Shared.Models;

    public interface IDocsetProvider
    {
        string Identifier { get; }

        Task<AvailableDocsetFamily[]> GetAvailableDocsetFamilies(CancellationToken ct);
        Task<AvailableDocset> GetLatestVersion(AvailableDocsetFamily docsetFamily, CancellationToken ct);
        Task<AvailableDocset[]> GetAvailableVersions(AvailableDocsetFamily docsetFamily, CancellationToken ct);
        Task<HttpResponseMessage> GetDocset(AvailableDocset docset, CancellationToken ct);
        Task<AvailableDocset> GetUpdateStatus(InstalledDocset docset, CancellationToken ct);
        IProviderUpdateScope GetUpdateScope();
        string GetDefaultFolder(AvailableDocset docset);
        DocsetIcon GetIcon(AvailableDocsetFamily docsetFamily);
    }
}
