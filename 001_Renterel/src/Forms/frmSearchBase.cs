using System;
using System.Drawing;
using System.Windows.Forms;

using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Xml;

using Renterel.Controls;
using Renterel.Utils;

namespace Renterel.Forms
{
	/// <summary>
	/// Search dialog: the inputs come from Forms.xml form FormName, edit "search", the results
	/// grid from its grid "search" (or the columns chosen for custom key "search"). Enter in the
	/// inputs searches, a column click sorts, OK or a double click returns the row as
	/// SelectedItem.
	/// </summary>
	public abstract class frmSearchBase : RenterelForm
	{
		protected SortStack Sorts = new SortStack();
		protected EditPanel epInputs = new EditPanel();
		protected Renterel.Controls.DataGrid hgResults = new Renterel.Controls.DataGrid();
		public BaseEntity SelectedItem;

		private Panel pnlTop = new Panel();
		private Button cmdCols = new Button();

		protected frmSearchBase()
		{
			Button cmdSearch = new Button();
			cmdSearch.Text = "Zoeken";
			cmdSearch.Click += delegate { Search(true); };
			cmdCols.Text = "Kolommen...";
			cmdCols.Click += delegate { DoColChange(); };
			FlowLayoutPanel pnlSearch = new FlowLayoutPanel();
			pnlSearch.FlowDirection = FlowDirection.TopDown;
			pnlSearch.Dock = DockStyle.Right;
			pnlSearch.Width = 90;
			pnlSearch.Controls.Add(cmdSearch);
			pnlSearch.Controls.Add(cmdCols);
			epInputs.Dock = DockStyle.Fill;
			epInputs.AutoScroll = true;
			epInputs.EditPanelFinished += delegate { Search(true); };
			pnlTop.Dock = DockStyle.Top;
			pnlTop.Controls.Add(epInputs);
			pnlTop.Controls.Add(pnlSearch);

			hgResults.Dock = DockStyle.Fill;
			hgResults.MultiSelect = false;
			hgResults.ColumnClick += delegate(object sender, ColumnClickEventArgs e) { Sort(e.Column); };
			hgResults.MouseDoubleClick += delegate(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
			{
				if (e.Item != null)
					Pick();
			};
			hgResults.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Enter)
					Pick();
			};

			Button cmdOK = new Button();
			cmdOK.Text = "OK";
			cmdOK.Click += delegate { Pick(); };
			Button cmdCancel = new Button();
			cmdCancel.Text = "Annuleren";
			cmdCancel.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel pnlBottom = new FlowLayoutPanel();
			pnlBottom.FlowDirection = FlowDirection.RightToLeft;
			pnlBottom.Dock = DockStyle.Bottom;
			pnlBottom.Height = 32;
			pnlBottom.Controls.Add(cmdCancel);
			pnlBottom.Controls.Add(cmdOK);

			Controls.Add(hgResults);
			Controls.Add(pnlTop);
			Controls.Add(pnlBottom);
			CancelButton = cmdCancel;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			Shown += ShownAction;
		}

		public override void Init()
		{
			Init(true);
		}

		/// <summary>
		/// Builds the results grid; with includeEvents the inputs too (the first time).
		/// </summary>
		public virtual void Init(bool includeEvents)
		{
			hgResults.Init(ProcessGridDef(GetGridDef(FormName, "search", true, "search")));
			hgResults.SetSortState(Sorts);
			if (includeEvents)
			{
				epInputs.PanelDef = GetEditDef(FormName, "search");
				epInputs.DrawPanel(this);
				pnlTop.Height = Math.Max(60, epInputs.GetPreferredSize(Size.Empty).Height + 8);
				cmdCols.Visible = AllowColChange;
			}
		}

		/// <summary>
		/// The Forms.xml form with this dialog's inputs and grid.
		/// </summary>
		protected abstract string FormName { get; }

		/// <summary>
		/// The query for the inputs; the base gives the chosen sort order.
		/// </summary>
		protected virtual Query ProcessSearchInputs()
		{
			Query q = new Query();
			foreach (SortStack.SortStackEntry sse in Sorts)
				q.OrderBy.Add(sse.OrderBy);
			return q;
		}

		protected abstract BaseEntityCollection LoadData(Query q);

		/// <summary>
		/// What SelectedItem gets for a chosen row.
		/// </summary>
		protected abstract BaseEntity GetItemData(BaseEntity item);

		protected abstract ClauseEntity GetClauseEntity(string name);

		protected virtual Node ProcessGridDef(Node n)
		{
			return n;
		}

		protected virtual bool AllowColChange
		{
			get { return false; }
		}

		protected virtual void DoColChange()
		{
		}

		/// <summary>
		/// Runs the first search once the dialog shows.
		/// </summary>
		protected virtual void ShownAction(object sender, EventArgs e)
		{
			Search(false);
		}

		private void Search(bool focusResults)
		{
			Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
			try
			{
				hgResults.ClearCache();
				hgResults.SetData(LoadData(ProcessSearchInputs()));
				if (hgResults.SetSelectedIndex(0) >= 0 && focusResults)
					hgResults.Focus();
			}
			catch (Exception ex)
			{
				HandleDBError(ex);
			}
			finally
			{
				App.Current.SetCursor(cur);
			}
		}

		private void Sort(int column)
		{
			ColumnHeaderEx ch = hgResults.Columns[column] as ColumnHeaderEx;
			if (ch == null || !ch.IsSortable)
				return;
			ClauseEntity ce = GetClauseEntity(ch.Name);
			if (ce == ClauseEntity.Always || ce == ClauseEntity.None)
				return;
			UpdateSortStack(hgResults, ce, Sorts, ch.Name);
			Search(false);
		}

		private void Pick()
		{
			VirtualListItem item = hgResults.Find(hgResults.GetSelectedIndex());
			if (item == null || !(item.Data is BaseEntity))
				return;
			SelectedItem = GetItemData((BaseEntity)item.Data);
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
