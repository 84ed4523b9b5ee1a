/*
 * Win32 helpers for WinForms: turning painting off and on with WM_SETREDRAW, reading a window's
 * monitor DPI, and a message filter that sends mouse-wheel messages to the window under the cursor
 * instead of the one that received them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velocity.Shared.WinDesktop.Native
{
	/// <summary>
	///	http://stackoverflow.com/questions/487661/how-do-i-suspend-painting-for-a-control-and-its-children 
	/// </summary>
	public static class ControlHelper
	{
		public static void SuspendRedraw(Control control)
		{
			// Null, disposed or handle-less controls are skipped, since reading Handle would throw
			// or create a handle.
			if(control == null || control.IsDisposed || !control.IsHandleCreated)
				return;

			SuspendRedraw(control.Handle);
		}

		public static void SuspendRedraw(IntPtr handle)
		{
			// wParam 0 stops redrawing until ResumeRedraw sends 1 to the same handle.
			User32.SendMessage(handle, Messages.WM_SETREDRAW, (IntPtr)0, IntPtr.Zero);
		}

		public static void ResumeRedraw(Control control)
		{
			if(control == null || control.IsDisposed || !control.IsHandleCreated)
				return;

			ResumeRedraw(control.Handle);
		}

		public static void ResumeRedraw(IntPtr handle)
		{
			User32.SendMessage(handle, Messages.WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
		}

		public static Point GetDpiForMonitor(Control control)
		{
			uint dpiX, dpiY;
			// MONITOR_DEFAULTTONEAREST picks the closest monitor even when the window is on none;
			// effective DPI comes back as X and Y, e.g. 144,144 at 150% scaling.
			var monitor = User32.MonitorFromWindow(control.Handle, User32.MonitorFromWindowFlags.MONITOR_DEFAULTTONEAREST);
			Shcore.GetDpiForMonitor(monitor, Shcore.MONITOR_DPI_TYPE.MDT_Effective_DPI, out dpiX, out dpiY);

			return new Point((int)dpiX, (int)dpiY);
		}
	}

	internal sealed class Messages
	{
		public const int WM_SETREDRAW = 0x000B;
		public const int WM_MOUSEWHEEL = 0x020A;
		public const int WM_MOUSEHWHEEL = 0x020E;
	}

	/// <summary>
	///	Partially stolen from http://stackoverflow.com/questions/8455296/is-it-possible-to-redirect-winforms-mouse-wheel-events-to-a-control-with-focus
	/// </summary>
	public class MouseWheelHelper : IMessageFilter
	{
		/// <summary>
		/// The filter takes effect only once added with Application.AddMessageFilter; this form's
		/// bounds limit which wheel messages are redirected.
		/// </summary>
		private readonly Form _form;

		public MouseWheelHelper(Form form)
		{
			_form = form;
		}

		public bool PreFilterMessage(ref Message m)
		{
			switch(m.Msg)
			{
				case Messages.WM_MOUSEWHEEL: 
				case Messages.WM_MOUSEHWHEEL:
					// LParam holds the cursor's screen position, x in the low word and y in the
					// high; Point(int) splits it that way, and the cast through long avoids
					// overflow on 64-bit values.
					var screenPos = new Point(unchecked((int)(long)m.LParam));

					IntPtr hWnd = User32.WindowFromPoint(screenPos);

					// The window under the cursor already receives this message, so it proceeds
					// normally.
					if(hWnd == m.HWnd)
						return false;

					if (!_form.Bounds.Contains(screenPos))
						return false;

					User32.SendMessage(hWnd, (uint)m.Msg, m.WParam, m.LParam);

					// Returning true drops the original message, so only the window under the
					// cursor handles the wheel.
					return true;

			}

			return false;
		}
	}
}
