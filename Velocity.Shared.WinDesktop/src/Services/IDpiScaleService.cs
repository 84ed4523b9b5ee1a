namespace Velocity.Shared.WinDesktop.Services {
	/// <summary>
	/// Scales a size given in 96 DPI pixels to the screen DPI.
	/// </summary>
	public interface IDpiScaleService {
		int ScalePixel(int standardPixel);
	}
}
