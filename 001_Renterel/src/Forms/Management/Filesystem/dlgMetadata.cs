/*
 * Loads the Metadata string into a document in Init and shows three of its elements. On OK it
 * writes the two editable ones back into the same document and returns its XML in Metadata. Init
 * must run before OK, since it creates the document that cmdOK_Click writes into. Cancel leaves
 * Metadata as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MelriNor.Xml;

namespace Renterel.Forms.Management.Filesystem
{
	/// <summary>
	/// Edits the shown name and the description in a repository file's metadata
	/// (&lt;metadata&gt;&lt;dispname/&gt;&lt;type/&gt;&lt;desc/&gt;&lt;/metadata&gt;); the other elements stay as they are.
	/// </summary>
	public class dlgMetadata : Form
	{
		/// <summary>
		/// The metadata XML: set before Init, read after OK.
		/// </summary>
		public string Metadata = "";

		private TextBox txtDispName = new TextBox { Location = new Point(100, 12), Width = 240 };
		/// <summary>
		/// The type is shown read-only and never written back.
		/// </summary>
		private TextBox txtType = new TextBox { Location = new Point(100, 38), Width = 120, ReadOnly = true };
		private TextBox txtDesc = new TextBox { Location = new Point(100, 64), Size = new Size(240, 60), Multiline = true, ScrollBars = ScrollBars.Vertical };
		private Document doc;

		public dlgMetadata()
		{
			Text = "Bestandsinformatie";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(352, 165);
			Controls.Add(new Label { Text = "Naam", AutoSize = true, Location = new Point(12, 15) });
			Controls.Add(new Label { Text = "Soort", AutoSize = true, Location = new Point(12, 41) });
			Controls.Add(new Label { Text = "Omschrijving", AutoSize = true, Location = new Point(12, 67) });
			Controls.Add(txtDispName);
			Controls.Add(txtType);
			Controls.Add(txtDesc);
			Button cmdOK = new Button { Text = "OK", Location = new Point(184, 132) };
			Button cmdCancel = new Button { Text = "Annuleren", DialogResult = DialogResult.Cancel, Location = new Point(265, 132) };
			cmdOK.Click += cmdOK_Click;
			Controls.Add(cmdOK);
			Controls.Add(cmdCancel);
			AcceptButton = cmdOK;
			CancelButton = cmdCancel;
		}

		public void Init()
		{
			doc = new Document(Metadata, "<metadata/>");
			txtDispName.Text = doc.Root.GetText("dispname");
			txtType.Text = doc.Root.GetText("type");
			txtDesc.Text = doc.Root.GetText("desc");
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// The text box values are written as typed, without trimming, and the whole document
			// is then serialised back into Metadata.
			doc.Root.CreatePath("dispname", txtDispName.Text);
			doc.Root.CreatePath("desc", txtDesc.Text);
			Metadata = doc.OuterXml;
			DialogResult = DialogResult.OK;
		}
	}
}
