/*
 * Persists DocsetUpdateState records through create, save and delete, like the install-state
 * persistor.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetUpdateStatePersistor
    {
        void Create(DocsetUpdateState state);
        void Save(DocsetUpdateState state);
        void Delete(DocsetUpdateState state);
    }
}
