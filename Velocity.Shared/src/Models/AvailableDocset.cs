namespace Velocity.Shared.Models
{
    /// <summary>
    /// One downloadable version of a docset family. Equal when provider, identifier and both
    /// version parts match, so a freshly fetched instance finds the one used as a dictionary key.
    /// </summary>
    public class AvailableDocset
    {
        public string Provider { get; set; }
        public string Identifier { get; set; }
        public string Title { get; set; }
        public bool IsLatest { get; set; }
        public string ApiVersion { get; set; }
        public string DocsetVersion { get; set; }
        public object ProviderData { get; set; }

        /// <summary>
        /// The raw feed version that ApiVersion and DocsetVersion were split from, as stored in
        /// DocsetLibraryEntry.Version: "4.2.1" and "1" give "4.2.1/1"; without a docset version
        /// the API version alone.
        /// </summary>
        public string GetLegacyVersion()
        {
            return string.IsNullOrEmpty(DocsetVersion) ? ApiVersion : ApiVersion + "/" + DocsetVersion;
        }

        public override bool Equals(object obj)
        {
            var other = obj as AvailableDocset;
            return other != null && Provider == other.Provider && Identifier == other.Identifier
                && ApiVersion == other.ApiVersion && DocsetVersion == other.DocsetVersion;
        }

        public override int GetHashCode()
        {
            return (Provider + "|" + Identifier + "|" + ApiVersion + "|" + DocsetVersion).GetHashCode();
        }
    }
}
