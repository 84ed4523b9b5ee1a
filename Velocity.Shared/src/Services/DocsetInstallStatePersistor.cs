using Velocity.Shared.ViewModels;
using Velocity.Shared.Workers;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Handles saving/loading/deleting of <see cref="DocsetInstallState"/> instances.  This class represents the
    /// one source of truth for saving/loading for the entire app.
    /// </summary>
    public class DocsetInstallStatePersistor : IDocsetInstallStatePersistor
    {
        /// <summary>
        /// <see cref="IDocsetInstallStatePersistor.Create"/>
        /// </summary>
        public void Create(DocsetInstallState state)
        {
        }

        /// <summary>
        /// <see cref="IDocsetInstallStatePersistor.Save(Velocity.Shared.ViewModels.DocsetInstallState)"/>
        /// </summary>
        public void Save(DocsetInstallState state)
        {
        }

        /// <summary>
        /// <see cref="IDocsetInstallStatePersistor.Delete"/>
        /// </summary>
        public void Delete(DocsetInstallState state)
        {
        }
    }
}
