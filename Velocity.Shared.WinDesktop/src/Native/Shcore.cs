using System;
using System.Runtime.InteropServices;

namespace Velocity.Shared.WinDesktop.Native
{
	public static class Shcore
	{
		public enum MONITOR_DPI_TYPE
		{
			MDT_Effective_DPI = 0
		}

		[DllImport("shcore.dll")]
		public static extern int GetDpiForMonitor(IntPtr hmonitor, MONITOR_DPI_TYPE dpiType, out uint dpiX, out uint dpiY);
	}
}
