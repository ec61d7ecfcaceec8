using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Renterel
{
	/// <summary>
	/// Support window listing the debug lines of the business layer (IFeedback.WriteDebug). It is
	/// created at start and kept hidden.
	/// </summary>
	public class DebugForm : Form
	{
		private ListBox lstLines;

		private delegate void AddLineHandler(String text);

		public DebugForm()
		{
			InitializeComponent();
		}

		/// <summary>Shows the window; this also creates the handle the lines are added through.</summary>
		public void ShowDebug()
		{
			Show();
		}

		/// <summary>
		/// Puts the time before the line, adds it to the list and returns it. Lines may come from
		/// worker threads; they are added on the window's own thread.
		/// </summary>
		public String GetLineText(String line)
		{
			String text = System.DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + "\t" + line;
			if(IsHandleCreated && !IsDisposed)
			{
				if(InvokeRequired)
					BeginInvoke(new AddLineHandler(AddLine), new object[] { text });
				else
					AddLine(text);
			}
			return text;
		}

		private void AddLine(String text)
		{
			lstLines.Items.Add(text);
		}

		private void InitializeComponent()
		{
			this.lstLines = new ListBox();
			this.SuspendLayout();
			// 
			// lstLines
			// 
			this.lstLines.Dock = DockStyle.Fill;
			this.lstLines.Font = new Font(FontFamily.GenericMonospace, 8F);
			this.lstLines.HorizontalScrollbar = true;
			this.lstLines.IntegralHeight = false;
			// 
			// DebugForm
			// 
			this.ClientSize = new Size(600, 300);
			this.Controls.Add(this.lstLines);
			this.Name = "DebugForm";
			this.ShowInTaskbar = false;
			this.Text = "Renterel debug";
			this.ResumeLayout(false);
		}
	}
}
