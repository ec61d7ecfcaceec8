using System;
using System.Drawing;
using System.Windows.Forms;

using CommonTypes.Entities;
using MelriNor.Xml;

namespace Renterel.Controls
{
	/// <summary>
	/// Code text box with a popup grid of the entities that match what is typed: codes that start
	/// with the text or whose free-search text contains it. Down opens the popup, Up/Down move in
	/// it, Enter or a click takes the row's code, Escape closes it. The popup size is kept per Key.
	/// </summary>
	public abstract class TextBoxDropdownGrid : UserControl
	{
		public abstract string Key { get; }

		/// <summary>
		/// Everything the popup can show; loaded by LoadData when null or when ReloadData is set.
		/// </summary>
		protected BaseEntityCollection data;
		public bool ReloadData = true;
		protected DataGrid grid = new DataGrid();
		/// <summary>
		/// While set, losing the focus raises no Leave (used while a search dialog is open).
		/// </summary>
		public bool SuppressLeaveEvent;
		/// <summary>
		/// Leaving the field takes the code of the row selected in the open popup.
		/// </summary>
		public bool AutoComplete;

		private TextBox txt = new TextBox();
		private Button cmd = new Button();
		private DropDownContainer popup;
		private Size popupSize = Size.Empty;
		private Size savedSize;
		private bool settingText;

		protected TextBoxDropdownGrid()
		{
			cmd.Text = "...";
			cmd.Width = 22;
			cmd.Dock = DockStyle.Right;
			cmd.TabStop = false;
			cmd.Visible = false;
			cmd.Click += delegate { OnSearchClick(); };
			txt.Dock = DockStyle.Fill;
			txt.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
			txt.TextChanged += delegate
			{
				if (txt.Focused && !settingText)
					OpenPopup();
			};
			Controls.Add(txt);
			Controls.Add(cmd);
			Height = txt.PreferredHeight;
			ActiveControl = txt;

			grid.MultiSelect = false;
			grid.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			// The keys stay with the text box while the popup is open.
			grid.GotFocus += delegate
			{
				BeginInvoke((MethodInvoker)delegate
				{
					if (popup != null)
						txt.Focus();
				});
			};
			grid.MouseDown += delegate(object sender, MouseEventArgs e)
			{
				ListViewItem lvi = e.Button == MouseButtons.Left && grid.ItemCount > 0 ? grid.GetItemAt(e.X, e.Y) : null;
				if (lvi != null)
				{
					grid.SetSelectedIndex(lvi.Index);
					Pick();
				}
			};
		}

		public bool SearchButton
		{
			get { return cmd.Visible; }
			set { cmd.Visible = value; }
		}

		/// <summary>
		/// The text box's colour, so an active-field colour shows in it.
		/// </summary>
		public override Color BackColor
		{
			get { return txt.BackColor; }
			set { txt.BackColor = value; }
		}

		public override string Text
		{
			get { return txt.Text; }
			set
			{
				settingText = true;
				txt.Text = value;
				settingText = false;
			}
		}

		protected abstract void LoadData();
		protected abstract void InitializeGrid();
		protected abstract string GetCode(BaseEntity b);
		/// <summary>
		/// Text searched for the typed text anywhere; idx is the entity's place in data.
		/// </summary>
		protected abstract string GetFreeSearchText(BaseEntity b, int idx);

		/// <summary>
		/// Loads the data again and shows it; overridden to load on another thread.
		/// </summary>
		protected virtual void StartDynamicLoading()
		{
			LoadData();
			FillGrid(Text);
		}

		protected virtual void OnSearchClick()
		{
		}

		public new virtual void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			return HandleKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Down opens the popup or moves down in it, Up moves up, Enter takes the selected row,
		/// Escape closes the popup; true when the key was used.
		/// </summary>
		private bool HandleKey(Keys key)
		{
			bool open = popup != null && popup.Visible;
			switch (key)
			{
				case Keys.Down:
					if (open)
						MoveSelection(1);
					else
						OpenPopup();
					return true;
				case Keys.Up:
					if (open)
						MoveSelection(-1);
					return open;
				case Keys.Enter:
					if (open && grid.GetSelectedIndex() >= 0)
					{
						Pick();
						return true;
					}
					return false;
				case Keys.Escape:
					ClosePopup();
					return open;
			}
			return false;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			txt.Focus();
		}

		protected override void OnLeave(EventArgs e)
		{
			if (SuppressLeaveEvent)
				return;
			if (AutoComplete && popup != null && popup.Visible && grid.GetSelectedIndex() >= 0)
				Pick();
			ClosePopup();
			base.OnLeave(e);
		}

		/// <summary>
		/// Shows the entities matching text; may be called from a loading thread.
		/// </summary>
		protected void FillGrid(string text)
		{
			if (!IsHandleCreated)
				return;
			if (InvokeRequired)
			{
				BeginInvoke((MethodInvoker)delegate { FillGrid(text); });
				return;
			}
			BaseEntityCollection shown = new BaseEntityCollection();
			string t = text.Trim();
			if (data != null)
			{
				int idx = 0;
				foreach (BaseEntity b in data)
				{
					if (t.Length == 0 || GetCode(b).StartsWith(t, StringComparison.OrdinalIgnoreCase)
						|| (GetFreeSearchText(b, idx) ?? "").IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0)
						shown.Add(b);
					idx++;
				}
			}
			grid.SetData(shown);
			grid.SetSelectedIndex(0);
		}

		private void OpenPopup()
		{
			if (grid.Columns.Count == 0)
				InitializeGrid();
			if (data == null || ReloadData)
			{
				ReloadData = false;
				LoadData();
			}
			if (popup == null || popup.IsDisposed)
			{
				popup = new DropDownContainer(this, grid);
				popup.ShowSearch = SearchButton;
				popup.cmdSearch.Click += delegate
				{
					ClosePopup();
					OnSearchClick();
				};
				popup.Resized += delegate { popupSize = popup.Size; };
				if (popupSize.IsEmpty)
				{
					Node n = App.Current.BusinessLayer.Master.Settings.LoadFormState("formstate_" + Key).SelectSingleNode("formstate");
					popupSize = new Size(n.GetInt("@width", Math.Max(Width, 300)), n.GetInt("@height", 250));
					savedSize = popupSize;
				}
				popup.Size = popupSize;
				popup.Show((Form)TopLevelControl);
			}
			FillGrid(Text);
		}

		private void ClosePopup()
		{
			if (popup == null)
				return;
			if (!popup.IsDisposed)
				popup.Close();
			popup = null;
			if (popupSize == savedSize)
				return;
			savedSize = popupSize;
			Document d = new Document("<formstate/>");
			d.SelectSingleNode("formstate").SetAttributeInt("width", popupSize.Width);
			d.SelectSingleNode("formstate").SetAttributeInt("height", popupSize.Height);
			App.Current.BusinessLayer.Master.Settings.SaveFormState("formstate_" + Key, d);
		}

		private void MoveSelection(int delta)
		{
			int idx = grid.SetSelectedIndex(Math.Max(0, grid.GetSelectedIndex() + delta));
			if (idx >= 0)
				grid.EnsureVisible(idx);
		}

		/// <summary>
		/// Takes the code of the selected popup row.
		/// </summary>
		private void Pick()
		{
			VirtualListItem item = grid.Find(grid.GetSelectedIndex());
			if (item != null && item.Data is BaseEntity)
			{
				Text = GetCode((BaseEntity)item.Data);
				txt.SelectAll();
			}
			ClosePopup();
			txt.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (popup != null && !popup.IsDisposed)
					popup.Dispose();
				grid.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
