using System.Drawing;

namespace Velocity.Shared.WinDesktop.Services
{
	/// <summary>
	/// Images for the desktop views, looked up by image id ("DashDocsetIcon:", "DashTypeIcon:",
	/// "DashOtherIcon:", "AppResource:", "Local:") and scaled for the screen DPI.
	/// </summary>
	public interface IWinFormImageSource
	{
		Image GetImage(string imageId, int size);
		Image GetImage(byte[] image);
		Image CenterResize(Image icon, int width, int height);
		Image ScaleResize(Image image, int width, int height);
	}
}
