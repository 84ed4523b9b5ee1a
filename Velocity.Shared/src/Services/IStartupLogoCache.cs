using System.Linq;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// This is an abstraction over a service that gets a random startup image from:
    /// 
    /// Android: Client.Droid/Assets/startup_cache.dat
    /// 
    /// </summary>
    public interface IStartupLogoCache
    {
        /// <summary>
        /// A task rather than a method, so the loaded image bytes are shared by every caller that
        /// awaits it.
        /// </summary>
        Task<byte[]> CacheDataAsync { get; }
    }
}
