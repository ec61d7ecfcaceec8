using System;
using System.Windows.Forms;
using MelriNor;

namespace Renterel.Utils
{
	/// <summary>
	/// Small helpers for forms and controls.
	/// </summary>
	public static class FormUtils
	{
		/// <summary>
		/// "l,t,r,b" in pixels; missing or invalid parts are 0, so "2" gives a left padding of 2.
		/// </summary>
		public static Padding ParsePadding(string s)
		{
			string[] p = (s ?? "").Split(',');
			int[] v = new int[4];
			for (int i = 0; i < 4 && i < p.Length; i++)
				v[i] = Conversions.StringToInt(p[i].Trim());
			return new Padding(v[0], v[1], v[2], v[3]);
		}

		/// <summary>
		/// The control that has the keyboard focus in the active form, following nested
		/// containers down; null when no form of this application is active.
		/// </summary>
		public static Control GetFocussedControl()
		{
			Control c = Form.ActiveForm;
			while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null)
				c = ((ContainerControl)c).ActiveControl;
			// An MDI parent passes the focus on to its active child.
			if (c is Form && ((Form)c).ActiveMdiChild != null)
				return GetFocussedControl(((Form)c).ActiveMdiChild);
			return c;
		}

		private static Control GetFocussedControl(Control c)
		{
			while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null)
				c = ((ContainerControl)c).ActiveControl;
			return c;
		}

		/// <summary>
		/// True when child is parent itself or lies somewhere inside it.
		/// </summary>
		public static bool IsChildOf(Control child, Control parent)
		{
			for (Control c = child; c != null; c = c.Parent)
				if (c == parent)
					return true;
			return false;
		}
	}
}
