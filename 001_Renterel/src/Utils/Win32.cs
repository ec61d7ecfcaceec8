using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel
{
	/// <summary>
	/// Window helpers with the Win32 names, done through WinForms so they also work under Mono.
	/// </summary>
	public static class Win32
	{
		/// <summary>
		/// Turns pt from client coordinates of the window hWnd into screen coordinates. A handle
		/// that belongs to no control of this application leaves pt unchanged.
		/// </summary>
		public static bool ClientToScreen(IntPtr hWnd, ref Point pt)
		{
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return false;
			pt = c.PointToScreen(pt);
			return true;
		}
	}

	/// <summary>
	/// Extended window styles (WS_EX_*) for CreateParams.ExStyle.
	/// </summary>
	public enum WinExStyle
	{
		WS_EX_TOPMOST = 0x00000008,
		WS_EX_TOOLWINDOW = 0x00000080,
		WS_EX_WINDOWEDGE = 0x00000100
	}
}
