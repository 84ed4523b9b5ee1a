/*
 * Persists DocsetInstallState records through separate create, save and delete operations.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetInstallStatePersistor
    {
        void Create(DocsetInstallState state);
        void Save(DocsetInstallState state);
        void Delete(DocsetInstallState state);
    }
}
