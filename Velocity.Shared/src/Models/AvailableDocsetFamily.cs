/*
 * Plain data describing a docset family offered by a provider, with opaque provider data and
 * flags.
 */
namespace Velocity.Shared.Models
{
    public class AvailableDocsetFamily
    {
        public string Provider { get; set; }
        public string Identifier { get; set; }
        public object ProviderData { get; set; }
        public bool HasVersions { get; set; }
        public bool Internal { get; set; }
    }
}
