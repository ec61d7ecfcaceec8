using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Controls
{
	/// <summary>
	/// Popup window with a button bar at the bottom (search, close). It can be resized by dragging
	/// its bottom-right corner; each resize while shown is reported through Resized.
	/// </summary>
	public class DropDownContainerBase : ToolWindow
	{
		protected Panel panel1;
		protected internal Button cmdSearch;
		private Button cmdClose;

		public delegate void ResizedHandler(object sender, ResizeEventArgs e);
		public event ResizedHandler Resized;

		public DropDownContainerBase()
		{
			panel1 = new Panel();
			panel1.Height = 26;
			panel1.Dock = DockStyle.Bottom;
			cmdClose = new Button();
			cmdClose.Text = "Sluiten";
			cmdClose.Width = 75;
			cmdClose.Dock = DockStyle.Right;
			cmdClose.TabStop = false;
			cmdClose.Click += CloseButtonClick;
			cmdSearch = new Button();
			cmdSearch.Text = "Zoeken...";
			cmdSearch.Width = 75;
			cmdSearch.Dock = DockStyle.Left;
			cmdSearch.TabStop = false;
			panel1.Controls.Add(cmdSearch);
			panel1.Controls.Add(cmdClose);
			Controls.Add(panel1);

			// The bar covers the resize corner, so it passes the drag on to the window.
			panel1.MouseDown += delegate(object sender, MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Left)
					StartResizing();
			};
			panel1.MouseMove += delegate(object sender, MouseEventArgs e)
			{
				panel1.Cursor = MouseInResizeArea() ? Cursors.SizeNWSE : Cursors.Default;
			};
		}

		protected virtual void CloseButtonClick(Object sender, EventArgs e)
		{
			Close();
		}

		public virtual void OnResize(ResizeEventArgs e)
		{
			if (Resized != null)
				Resized(this, e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Sizing before the popup is shown is not a user resize.
			if (Visible)
				OnResize(new ResizeEventArgs());
		}
	}
}
