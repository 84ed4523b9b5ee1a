/*
 * Outcome of an update check. The shared NoUpdate instance means nothing to do. The public
 * constructor always sets NeedsUpdate and carries the family and docset.
 */
namespace Velocity.Shared.Models
{
    public class UpdateStatusResult
    {
        public static UpdateStatusResult NoUpdate = new UpdateStatusResult();

        private UpdateStatusResult()
        {
            NeedsUpdate = false;
        }

        public UpdateStatusResult(AvailableDocsetFamily docsetFamily, AvailableDocset docset)
        {
            NeedsUpdate = true;
            DocsetFamily = docsetFamily;
            Docset = docset;
        }

        public bool NeedsUpdate { get; }
        public AvailableDocsetFamily DocsetFamily { get; }
        public AvailableDocset Docset { get; }
    }
}
