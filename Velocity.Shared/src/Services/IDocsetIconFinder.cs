/*
 * Asynchronously resolves an icon id for a docset folder and a given icon id.
 */
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    public interface IDocsetIconFinder
    {
        Task<string> GetDocsetIconId(string folder, string iconId);
    }
}
