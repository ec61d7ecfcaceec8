using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Renterel.Forms
{
	/// <summary>
	/// Progress window: a title, a list of action lines and an optional cancel button. Shown
	/// modally with a WorkerThreadStart, it runs that on a worker thread and closes when it is done.
	/// Every method may be called from a worker thread.
	/// </summary>
	public class dlgProgress : Form
	{
		private Label lblTitle;
		private ListBox lstActions;
		private Button cmdCancel;

		public ThreadStart WorkerThreadStart = null;
		private volatile bool cancelRequest = false;

		private delegate void TextHandler(String text);
		private delegate int ActionHandler(int index, String text);
		private delegate void VoidHandler();

		public dlgProgress()
		{
			InitializeComponent();
		}

		/// <summary>Set by the cancel button; the running job polls it.</summary>
		public bool CancelRequest
		{
			get { return cancelRequest; }
			set { cancelRequest = value; }
		}

		public void SetTitle(String text)
		{
			if(InvokeRequired)
			{
				Invoke(new TextHandler(SetTitle), new object[] { text });
				return;
			}
			lblTitle.Text = text;
			Text = text;
		}

		public void AllowCancel(bool allow)
		{
			cmdCancel.Enabled = allow;
			cmdCancel.Visible = allow;
		}

		public void Clear()
		{
			if(InvokeRequired)
			{
				Invoke(new VoidHandler(Clear));
				return;
			}
			lstActions.Items.Clear();
		}

		/// <summary>
		/// Sets the text of action line index and returns the index used. A negative index changes
		/// the last line, an index past the end (callers use 99999) adds a new line.
		/// </summary>
		public int SetAction(int index, String text)
		{
			if(InvokeRequired)
				return (int)Invoke(new ActionHandler(SetAction), new object[] { index, text });

			if(index < 0 && lstActions.Items.Count > 0)
				index = lstActions.Items.Count - 1;
			if(index < 0 || index >= lstActions.Items.Count)
				index = lstActions.Items.Add(text);
			else
				lstActions.Items[index] = text;
			lstActions.TopIndex = index;
			return index;
		}

		public void CloseDialog()
		{
			if(InvokeRequired)
			{
				Invoke(new VoidHandler(CloseDialog));
				return;
			}
			Close();
		}

		private void dlgProgress_Shown(object sender, EventArgs e)
		{
			if(WorkerThreadStart == null)
				return;
			ThreadStart ts = WorkerThreadStart;
			Thread t = new Thread(delegate()
			{
				try
				{
					ts();
				}
				catch(Exception ex)
				{
					App.Current.WriteErrorLog(ex, "Progress worker");
				}
				finally
				{
					// The job may have closed the window itself already.
					if(IsHandleCreated && !IsDisposed)
						BeginInvoke(new VoidHandler(Close));
				}
			});
			t.IsBackground = true;
			t.Start();
		}

		private void cmdCancel_Click(object sender, EventArgs e)
		{
			cancelRequest = true;
			cmdCancel.Enabled = false;
		}

		private void InitializeComponent()
		{
			this.lblTitle = new Label();
			this.lstActions = new ListBox();
			this.cmdCancel = new Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new Font(this.Font, FontStyle.Bold);
			this.lblTitle.Location = new Point(12, 9);
			this.lblTitle.Size = new Size(396, 20);
			// 
			// lstActions
			// 
			this.lstActions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lstActions.IntegralHeight = false;
			this.lstActions.Location = new Point(12, 32);
			this.lstActions.SelectionMode = SelectionMode.None;
			this.lstActions.Size = new Size(396, 110);
			// 
			// cmdCancel
			// 
			this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cmdCancel.Location = new Point(333, 150);
			this.cmdCancel.Size = new Size(75, 23);
			this.cmdCancel.Text = "Annuleren";
			this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
			// 
			// dlgProgress
			// 
			this.ClientSize = new Size(420, 182);
			this.ControlBox = false;
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lstActions);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "dlgProgress";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Shown += new EventHandler(this.dlgProgress_Shown);
			this.ResumeLayout(false);
		}
	}
}
