/*
 * Describes an installed docset by provider and identifier, with version, latest flag, opaque
 * provider data and status.
 */
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Models
{
    public class InstalledDocset
    {
        public string Provider { get; set; }
        public string Identifier { get; set; }
        public bool Latest { get; set; }
        public string Version { get; set; }
        public object ProviderData { get; set; }
        public DocsetStatus Status { get; set; }
    }
}
