/*
 * Plain data holder for a gallery item's caption, description and image id.
 */
namespace Velocity.Shared.ViewModels
{
    public class GalleryItemViewModel
    {
        public string Caption { get; set; }
        public string Description { get; set; }
        public string ImageId { get; set; }
    }
}
