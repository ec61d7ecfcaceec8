/*
 * Shows a small borderless window that does not take focus and holds one label, with the window
 * sized to fit the label text. A timer hides the window once the cursor is outside both the window
 * itself and AllowedBounds, which is checked in OwnerControl's client coordinates. With no
 * OwnerControl, only the window's own area keeps it open. KeepBounds, run from the LocationChanged
 * handler, pushes the window back inside the virtual screen.
 */
namespace Renterel.Controls.Tooltip
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for frmToolTip.
	/// </summary>
	public partial class frmToolTip : System.Windows.Forms.Form
	{
		public frmToolTip()
		{
			InitializeComponent();
		}
		
		public System.Drawing.Rectangle AllowedBounds;
		public System.Windows.Forms.Control OwnerControl;
		
		public string Text {
			get {return label1.Text;}
			set {
				label1.Text = value;
				ResizeControl();
				this.Invalidate(true);
			}
		}

		/// <summary>
		/// Measures the text wrapped at 380 pixels wide and adds 12 by 8 pixels around it; text
		/// measuring 100 by 13 gives a 112 by 21 window.
		/// </summary>
		protected void ResizeControl() {
			Graphics g = this.CreateGraphics();
			SizeF s = g.MeasureString(label1.Text,label1.Font, 380);
			//now resize the control
			this.Size = new System.Drawing.Size((int)s.Width+12, (int)s.Height+8);
			g.Dispose();
		}
		protected override bool ShowWithoutActivation {
			get { return true; }   
		}

		protected override CreateParams CreateParams
		{
			get
			{		
				const int CS_DBLCLKS = 0x8;
				
				CreateParams cp = base.CreateParams;
				cp.ExStyle |= CS_DBLCLKS;
				return cp;
			}
		}
		
		/// <summary>
		/// A hidden window is left alone on each tick.
		/// </summary>
		private void tmrCheck_Tick(object sender, System.EventArgs e) {
			if (this.Visible) {	
				if (OwnerControl == null || (!this.AllowedBounds.Contains(OwnerControl.PointToClient(System.Windows.Forms.Cursor.Position))))
					if (!this.ClientRectangle.Contains(this.PointToClient(System.Windows.Forms.Cursor.Position)))
						this.Hide();
			}
		}
		
		private void frmToolTip_LocationChanged(object sender, System.EventArgs e) {
			KeepBounds();
		}
		
		/// <summary>
		/// Left is checked before right, so a window wider than the virtual screen ends up aligned
		/// to its right edge; top and bottom work the same way.
		/// </summary>
		private void KeepBounds() {			
			if (this.Left < System.Windows.Forms.SystemInformation.VirtualScreen.Left )
				this.Left = SystemInformation.VirtualScreen.Left;
			if (this.Right > System.Windows.Forms.SystemInformation.VirtualScreen.Right)
				this.Left = SystemInformation.VirtualScreen.Right - this.Width;
			if (this.Top < SystemInformation.VirtualScreen.Top)
				this.Top = System.Windows.Forms.SystemInformation.VirtualScreen.Top;
			if (this.Bottom > SystemInformation.VirtualScreen.Bottom)
				this.Top = System.Windows.Forms.SystemInformation.VirtualScreen.Bottom - this.Height;
		}
    }
}
