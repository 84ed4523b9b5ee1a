/*
 * Values reported after a docset install: location, start page, icon id, storage version.
 */
namespace Velocity.Shared.Models
{
    public class DocsetInstallResult
    {
        public string InstallPath { get; set; }
        public string StartPageUrl { get; set; }
        public string IconId { get; set; }
        public int StorageVersion { get; set; }
    }
}
