using System.Drawing;

namespace Velocity.Shared.WinDesktop.Services {
	public class DpiScaleService : IDpiScaleService {
		private static SizeF _dpi;
		private static float _scaleFactor;

		/// <summary>
		/// The scale factor stays 0 until SetDpi is called, so every result is 0 before then.
		/// </summary>
		public int ScalePixel(int standardPixel) {
			return (int)(_scaleFactor * standardPixel);
		}

		public static void SetDpi(SizeF dpi) {
			_dpi = dpi;
			// Only the horizontal DPI is used; 120 DPI gives 1.25.
			_scaleFactor = _dpi.Width/96;
		}
	}
}
