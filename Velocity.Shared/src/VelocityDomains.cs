namespace Velocity.Shared
{
    /// <summary>
    /// Settings domains that keep docset, internal and user-settable app settings apart.
    /// </summary>
    public static class VelocityDomains
    {
        /// <summary>
        ///   The docset domain
        /// </summary>
        public const string Docset = "docset.velocity";

        /// <summary>
        ///   The internal app domain for things not intended to be set by the user
        /// </summary>
        public const string Internal = "internal.velocity";

        /// <summary>
        ///   The user-settable domain for app-level settings
        /// </summary>
        public const string App = "app.velocity";
    }
}
