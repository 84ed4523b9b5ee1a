using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Handles saving/loading/deleting of <see cref="DocsetUpdateState"/> instances.  This class represents the
    /// one source of truth for saving/loading for the entire app.
    /// </summary>
    public class DocsetUpdateStatePersistor : IDocsetUpdateStatePersistor
    {
        /// <summary>
        /// <see cref="IDocsetUpdateStatePersistor.Create"/>
        /// </summary>
        public void Create(DocsetUpdateState state)
        {
        }

        /// <summary>
        /// <see cref="IDocsetUpdateStatePersistor.Save"/>
        /// </summary>
        public void Save(DocsetUpdateState state)
        {
        }

        /// <summary>
        /// <see cref="IDocsetUpdateStatePersistor.Delete"/>
        /// </summary>
        public void Delete(DocsetUpdateState state)
        {
        }
    }
}
