using System;
using System.Drawing;
using System.Linq;
using System.Resources;
using DevExpress.Utils;
using Velocity.Shared.Services;
using Velocity.Shared.WinDesktop.Framework;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Shared.WinDesktop {
    public static class WinDesktopPlatform {
        public static void Initialize() {
			// Must run before the container is built, because WinDesktopModule reads
			// Platform.PListProvider.
			PlatformExceptionWriters.Initialize();
            Platform.PListProvider = new PListProvider();
            Platform.SqlitePlatform = new SQLite.Net.Platform.Win32.SQLitePlatformWin32();
        }

        private static readonly int[] FallbackSizes = new[] { 256, 128, 64, 48, 32, 16 };
        /// <summary>
        /// Resource names end in "_WxH", for example "open_16x16"; the size is scaled by DPI and
        /// the closest stored bitmap is looked up by width only.
        /// </summary>
        public static void ResolveImage(ImageCollectionResolveImageEventArgs e,
                ResourceManager resourceManager) {
            var nameParts = e.ResourceName.Split(new[] { '_' });
            if (nameParts.Length < 2)
                return;

            var size = nameParts[nameParts.Length - 1].Split(new[] {'x'});
            if (size.Length < 2)
                return;

            int width;
            if (!Int32.TryParse(size[0], out width))
                return;

            int height;
            if (!Int32.TryParse(size[1], out height))
                return;

            // 96 DPI is 100%; at 144 DPI a 16 px request becomes 24.
            width = (int)((e.Dpi.Width/96f)*width);
            height = (int)((e.Dpi.Height/96f)*height);

            // Joins the remaining parts again so names that contain underscores keep them.
            var name = String.Join("_", nameParts.Take(nameParts.Length - 1));

            e.Image = GetResourceImage(resourceManager, name, width);
        }

        /// <summary>
        /// Tries the exact square size first, then the fallback sizes from largest to smallest,
        /// scaling the first match; returns null if none exist.
        /// </summary>
        public static Image GetResourceImage(ResourceManager resourceManager, string name, int size) {
            var resourceImage = resourceManager.GetObject(String.Format("{0}_{1}x{2}", name, size, size)) as Bitmap;
            if (resourceImage != null)
                return resourceImage;

            foreach (var fallbackSize in FallbackSizes) {
                resourceImage = resourceManager.GetObject(String.Format("{0}_{1}x{2}", name, fallbackSize, fallbackSize)) as Bitmap;
                if (resourceImage != null)
                    return WinFormImageSource.ScaleResize(resourceImage, size, size);
            }

            return null;
        }
    }
}
