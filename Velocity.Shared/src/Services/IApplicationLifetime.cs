/*
 * Offers an IDisposable app lock, an exit-pending flag and an asynchronous exit.
 */
using System;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    public interface IApplicationLifetime
    {
        IDisposable LockApp();
        bool IsExitPending { get; }
        Task<bool> Exit();
    }
}
