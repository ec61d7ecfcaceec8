/*
 * Builds a message box at run time. Init sets title, text and icon, adds one Dutch-labelled button
 * for each DialogResult of the chosen MessageBoxButtons, and then sizes the window around the
 * measured message. GetIcon maps the four distinct MessageBoxIcon values to system icons and is
 * also used by dlgErrorMessage; aliases such as Error and Warning share those values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Forms.UtilForms
{
	/// <summary>
	/// Message box with Dutch button texts. The first button is the default, Annuleren / Nee (or
	/// the only button) answers Escape.
	/// </summary>
	public class dlgMessageBox : Form
	{
		private PictureBox picIcon;
		private Label lblMessage;
		private FlowLayoutPanel pnlButtons;

		public dlgMessageBox()
		{
			InitializeComponent();
		}

		public void Init(String title, String message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			Text = title;
			lblMessage.Text = message;
			picIcon.Image = GetIcon(icon);
			// None or an unmatched value gives no image, so the picture box is hidden, while the
			// text still starts at x 56.
			picIcon.Visible = picIcon.Image != null;

			switch(buttons)
			{
				case MessageBoxButtons.OK:
					AddButton("OK", DialogResult.OK);
					break;
				case MessageBoxButtons.OKCancel:
					AddButton("OK", DialogResult.OK);
					AddButton("Annuleren", DialogResult.Cancel);
					break;
				case MessageBoxButtons.YesNo:
					AddButton("Ja", DialogResult.Yes);
					AddButton("Nee", DialogResult.No);
					break;
				case MessageBoxButtons.YesNoCancel:
					AddButton("Ja", DialogResult.Yes);
					AddButton("Nee", DialogResult.No);
					AddButton("Annuleren", DialogResult.Cancel);
					break;
				case MessageBoxButtons.RetryCancel:
					AddButton("Opnieuw", DialogResult.Retry);
					AddButton("Annuleren", DialogResult.Cancel);
					break;
				case MessageBoxButtons.AbortRetryIgnore:
					AddButton("Afbreken", DialogResult.Abort);
					AddButton("Opnieuw", DialogResult.Retry);
					AddButton("Negeren", DialogResult.Ignore);
					break;
			}
			// The first button added becomes the default and the last one answers Escape. For
			// AbortRetryIgnore that last one is Negeren.
			AcceptButton = (IButtonControl)pnlButtons.Controls[0];
			CancelButton = (IButtonControl)pnlButtons.Controls[pnlButtons.Controls.Count - 1];

			// Size the window to the message: at most 400 pixels of text per line.
			Size textSize = TextRenderer.MeasureText(message, lblMessage.Font, new Size(400, 0), TextFormatFlags.WordBreak);
			// Text wraps at 400 pixels and the label gets 4 extra pixels each way. For a label 204
			// wide (right edge 260) and a 160-pixel button row, the width is max(272, 184) = 272.
			lblMessage.Size = new Size(textSize.Width + 4, textSize.Height + 4);
			int width = Math.Max(lblMessage.Right + 12, pnlButtons.PreferredSize.Width + 24);
			int height = Math.Max(lblMessage.Bottom, picIcon.Bottom) + 12;
			// The button row is right-aligned with a 12-pixel margin and placed 12 pixels below
			// whichever is lower, the text or the icon.
			pnlButtons.Location = new Point(width - pnlButtons.PreferredSize.Width - 12, height);
			pnlButtons.Size = pnlButtons.PreferredSize;
			ClientSize = new Size(width, pnlButtons.Bottom + 12);
			// When a main form exists, the dialog drops CenterScreen and keeps whatever location
			// it is given.
			if(App.Current != null && App.Current.MainForm != null)
				StartPosition = FormStartPosition.Manual;
		}

		private void AddButton(String text, DialogResult result)
		{
			Button b = new Button();
			b.Text = text;
			b.DialogResult = result;
			b.Size = new Size(75, 23);
			pnlButtons.Controls.Add(b);
		}

		/// <summary>
		/// Each call creates a new bitmap. Any value other than the four icon cases returns null.
		/// </summary>
		internal static Image GetIcon(MessageBoxIcon icon)
		{
			switch(icon)
			{
				case MessageBoxIcon.Hand:
					return SystemIcons.Hand.ToBitmap();
				case MessageBoxIcon.Exclamation:
					return SystemIcons.Exclamation.ToBitmap();
				case MessageBoxIcon.Asterisk:
					return SystemIcons.Asterisk.ToBitmap();
				case MessageBoxIcon.Question:
					return SystemIcons.Question.ToBitmap();
			}
			return null;
		}

		private void InitializeComponent()
		{
			this.picIcon = new PictureBox();
			this.lblMessage = new Label();
			this.pnlButtons = new FlowLayoutPanel();
			this.SuspendLayout();
			// 
			// picIcon
			// 
			this.picIcon.Location = new Point(12, 12);
			this.picIcon.Size = new Size(32, 32);
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new Point(56, 14);
			this.lblMessage.UseMnemonic = false;
			// 
			// pnlButtons
			// 
			this.pnlButtons.AutoSize = true;
			this.pnlButtons.WrapContents = false;
			// 
			// dlgMessageBox
			// 
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.pnlButtons);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
