using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Velocity.Shared.WinDesktop.Native
{
	public static class User32
	{
		[Flags]
		public enum HotKeyModifiers : uint
		{
			Control = 0x0002,
			Win = 0x0008,
			NoRepeat = 0x4000
		}

		public enum MonitorFromWindowFlags : uint
		{
			MONITOR_DEFAULTTONEAREST = 0x00000002
		}

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr WindowFromPoint(Point point);

		[DllImport("user32.dll")]
		public static extern IntPtr MonitorFromWindow(IntPtr hwnd, MonitorFromWindowFlags flags);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool RegisterHotKey(IntPtr hWnd, int id, HotKeyModifiers fsModifiers, uint vk);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool AllowSetForegroundWindow(int dwProcessId);
	}
}
