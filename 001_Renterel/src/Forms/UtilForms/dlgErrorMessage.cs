/*
 * Shows an error text with a system icon and, when Details is non-empty, a read-only scrollable
 * box holding the details. The public fields must be set before Init, which copies them into the
 * controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renterel.Forms.UtilForms
{
	/// <summary>
	/// Error message with an icon and, when Details is set, the technical details in a text box
	/// below it. Set the properties, then call Init before showing.
	/// </summary>
	public class dlgErrorMessage : Form
	{
		private PictureBox picIcon;
		private Label lblMessage;
		private TextBox txtDetails;
		private Button cmdOK;

		public String Message = "";
		public String Details = null;
		public MessageBoxIcon FormIcon = MessageBoxIcon.Hand;

		public dlgErrorMessage()
		{
			InitializeComponent();
		}

		public void Init()
		{
			lblMessage.Text = Message;
			picIcon.Image = dlgMessageBox.GetIcon(FormIcon);
			if(Details != null && Details.Length > 0)
			{
				txtDetails.Text = Details;
			}
			else
			{
				txtDetails.Visible = false;
				// Without details the box is hidden and the window shrinks to 80 + 8 + 23 + 12 =
				// 123 pixels. Because OK is anchored to the bottom, it moves up to 88, keeping its
				// 12-pixel bottom margin.
				ClientSize = new Size(ClientSize.Width, txtDetails.Top + 8 + cmdOK.Height + 12);
			}
		}

		private void InitializeComponent()
		{
			this.picIcon = new PictureBox();
			this.lblMessage = new Label();
			this.txtDetails = new TextBox();
			this.cmdOK = new Button();
			this.SuspendLayout();
			// 
			// picIcon
			// 
			this.picIcon.Location = new Point(12, 12);
			this.picIcon.Size = new Size(32, 32);
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblMessage.Location = new Point(56, 12);
			this.lblMessage.Size = new Size(356, 60);
			this.lblMessage.UseMnemonic = false;
			// 
			// txtDetails
			// 
			this.txtDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtDetails.Location = new Point(12, 80);
			this.txtDetails.Multiline = true;
			this.txtDetails.ReadOnly = true;
			this.txtDetails.ScrollBars = ScrollBars.Both;
			this.txtDetails.Size = new Size(400, 100);
			this.txtDetails.WordWrap = false;
			// 
			// cmdOK
			// 
			this.cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdOK.DialogResult = DialogResult.OK;
			this.cmdOK.Location = new Point(337, 188);
			this.cmdOK.Size = new Size(75, 23);
			this.cmdOK.Text = "OK";
			// 
			// dlgErrorMessage
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdOK;
			this.ClientSize = new Size(424, 223);
			this.Controls.Add(this.picIcon);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.txtDetails);
			this.Controls.Add(this.cmdOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgErrorMessage";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
