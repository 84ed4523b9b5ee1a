/*
 * Extends the read-only settings source with an asynchronous, callback-based settings update.
 */
using System;
using System.Threading.Tasks;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface ISettingsService : ISettingsSource
    {
        Task UpdateSettings(Action<Settings> updateAction);
    }
}
