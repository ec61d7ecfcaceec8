using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using MelriNor.Xml;

using Renterel.Controls;
using Renterel.Forms.UtilForms;
using Renterel.Utils;

using Action = CommonTypes.Data.Action;

namespace Renterel.Forms.DebiteurCrediteur
{
	/// <summary>
	/// List of debtors or creditors: the rows hold record ids and load their record when shown.
	/// Search text, sort by column click, custom columns, advanced selection, print, new, edit
	/// (frmDebCredEdit, registered as DebCredEdit with the record id as SubKey) and delete.
	/// </summary>
	public abstract class frmDebCredBase : RenterelForm
	{
		protected Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
		protected TextBox txtSearch = new TextBox();
		protected SortStack Sorts = new SortStack();
		/// <summary>
		/// The records FillToPrint chose for printing.
		/// </summary>
		protected DebCredCollection ToPrint = new DebCredCollection();

		private delegate void DebCredChangedHandler(Action action, DebCredCollection items);

		protected frmDebCredBase()
		{
			ClientSize = new System.Drawing.Size(700, 450);
			FlowLayoutPanel top = new FlowLayoutPanel();
			top.Dock = DockStyle.Top;
			top.Height = 32;
			Label lbl = new Label();
			lbl.Text = "Zoeken";
			lbl.AutoSize = true;
			lbl.Padding = new Padding(0, 6, 0, 0);
			txtSearch.Width = 180;
			txtSearch.KeyDown += delegate(object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Enter)
				{
					LoadList();
					e.SuppressKeyPress = true;
				}
			};
			top.Controls.Add(lbl);
			top.Controls.Add(txtSearch);
			top.Controls.Add(NewButton("Zoeken", delegate { LoadList(); }));
			top.Controls.Add(NewButton("Geavanceerd...", delegate { AdvancedSearch(); }));
			top.Controls.Add(NewButton("Kolommen...", delegate { ChangeCols(); }));

			FlowLayoutPanel bottom = new FlowLayoutPanel();
			bottom.Dock = DockStyle.Bottom;
			bottom.Height = 32;
			bottom.FlowDirection = FlowDirection.RightToLeft;
			bottom.Controls.Add(NewButton("Sluiten", delegate { Close(); }));
			bottom.Controls.Add(NewButton("Afdrukken...", delegate { PrintList(); }));
			bottom.Controls.Add(NewButton("Verwijderen", delegate { DeleteSelected(); }));
			bottom.Controls.Add(NewButton("Bewerken", delegate { EditSelected(); }));
			bottom.Controls.Add(NewButton("Nieuw", delegate { EditItem(0); }));

			dataGrid1.Dock = DockStyle.Fill;
			dataGrid1.MultiSelect = true;
			Controls.Add(dataGrid1);
			Controls.Add(top);
			Controls.Add(bottom);

			FormClosed += ClosedHandler;
			FormClosed += delegate
			{
				if (App.Current.Administratie != null)
					App.Current.Administratie.DebCred.DebCredChanged -= DebCred_DebCredChanged;
			};
			Shown += delegate { ShownAction(); };
		}

		private static Button NewButton(string text, EventHandler click)
		{
			Button b = new Button();
			b.Text = text;
			b.AutoSize = true;
			b.Click += click;
			return b;
		}

		public override void Init()
		{
			Init(true);
		}

		/// <summary>
		/// Builds the grid (custom columns applied) and loads the list; includeEvents hooks the
		/// events, which is done once.
		/// </summary>
		protected virtual void Init(bool includeEvents)
		{
			Node def = GetGridDef();
			dataGrid1.Init(GetGridDef(def.ParentNode.GetAttribute("name"), def.GetAttribute("name"), true, ""));
			if (Sorts.Count == 0)
				Sorts.Push(new SortStack.SortStackEntry(new OrderBy(ClauseEntity.Code, Direction.Ascending), "code"));
			dataGrid1.SetSortState(Sorts);
			if (includeEvents)
			{
				dataGrid1.RetrieveData = delegate(VirtualListItem vli) { return App.Current.Administratie.DebCred.Select((int)vli.Data); };
				dataGrid1.ColumnClick += delegate(object sender, ColumnClickEventArgs e) { Sort(e.Column); };
				dataGrid1.MouseDoubleClick += delegate(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
				{
					if (e.Item != null)
						EditItem(e.Item.ID);
				};
				dataGrid1.KeyDown += delegate(object sender, KeyEventArgs e)
				{
					if (e.KeyCode == Keys.Enter)
						EditSelected();
					else if (e.KeyCode == Keys.Delete)
						DeleteSelected();
				};
				App.Current.Administratie.DebCred.DebCredChanged += DebCred_DebCredChanged;
			}
			LoadList();
		}

		/// <summary>
		/// The default grid of the list (forms/form/grid), whose form and grid names are used.
		/// </summary>
		protected abstract Node GetGridDef();
		/// <summary>
		/// The ids (with parent ids) of the list, filtered on txtSearch when applyFilter is set.
		/// </summary>
		protected abstract HierarchicalBaseEntityCollection LoadAllID(bool applyFilter);
		/// <summary>
		/// "Debiteur" or "Crediteur", for the texts of this list.
		/// </summary>
		protected abstract string FeedbackType { get; }
		protected abstract DebCredType GetEditMode();
		protected abstract void ClosedHandler(object sender, FormClosedEventArgs e);
		protected abstract bool FillToPrint();
		protected abstract void ShownAction();
		protected abstract void AdvancedSearch();

		protected virtual void ChangeCols()
		{
		}

		/// <summary>
		/// The sort stack as query order, top entry first.
		/// </summary>
		protected List<OrderBy> CreateSortList()
		{
			List<OrderBy> list = new List<OrderBy>();
			foreach (SortStack.SortStackEntry sse in Sorts)
				list.Add(sse.OrderBy);
			return list;
		}

		protected void LoadList()
		{
			Cursor cur = App.Current.SetCursor(Cursors.WaitCursor);
			try
			{
				VirtualListItem root = new VirtualListItem();
				foreach (HierarchicalBaseEntity h in LoadAllID(txtSearch.Text.Trim().Length > 0))
				{
					VirtualListItem vli = new VirtualListItem();
					vli.Data = h;
					root.Add(vli);
				}
				// The tree is built on the parent ids; after that each row keeps just its id.
				root.BuildHierarchy();
				for (VirtualListItem vli = root.next; vli != null; vli = vli.next)
					vli.Data = ((BaseEntity)vli.Data).ID;
				dataGrid1.ClearCache();
				dataGrid1.SetData(root);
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
			ColumnHeaderEx ch = dataGrid1.Columns[column] as ColumnHeaderEx;
			if (ch == null || !ch.IsSortable)
				return;
			ClauseEntity ce = new DebCred().GetClauseEntity(ch.Name);
			if (ce == ClauseEntity.Always)
				return;
			UpdateSortStack(dataGrid1, ce, Sorts, ch.Name);
			LoadList();
		}

		private void DebCred_DebCredChanged(Action action, DebCredCollection items)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new DebCredChangedHandler(DebCred_DebCredChanged), action, items);
				return;
			}
			if (IsDisposed)
				return;
			if (action == Action.Update)
			{
				dataGrid1.ClearCache();
				dataGrid1.Invalidate();
			}
			else
				LoadList();
		}

		private void EditSelected()
		{
			if (dataGrid1.SelectedItems.Count > 0)
				EditItem(dataGrid1.SelectedItems[0].ID);
		}

		/// <summary>
		/// Opens the editor for record id (0: a new record), or brings an open one forward.
		/// </summary>
		private void EditItem(int id)
		{
			FormKey fk = new FormKey(FormKeys.DebCredEdit);
			if (id > 0)
				fk.SubKey = id.ToString(CultureInfo.InvariantCulture);
			App.Current.MainForm.FormManager.ShowOnce(fk, () =>
			{
				frmDebCredEdit frm = new frmDebCredEdit();
				if (frm.Init(id, GetEditMode()))
					return frm;
				frm.Dispose();
				return null;
			});
		}

		private void DeleteSelected()
		{
			List<VirtualListItem> selected = dataGrid1.SelectedItems;
			if (selected.Count == 0)
				return;
			string msg = selected.Count == 1 ? "Deze " + FeedbackType.ToLower() + " verwijderen?" : "De " + selected.Count + " gekozen regels verwijderen?";
			if (App.Current.ShowMessage(msg, FeedbackType + " verwijderen", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) != DialogResult.Yes)
				return;
			try
			{
				foreach (VirtualListItem item in selected)
					App.Current.Administratie.DebCred.Delete(item.ID, true, CommonTypes.Data.DeletedBy.User);
			}
			catch (Exception ex)
			{
				HandleDBError(ex);
			}
			LoadList();
		}

		private void PrintList()
		{
			if (!FillToPrint() || ToPrint.Count == 0)
				return;
			dlgOutputSelection dlg = new dlgOutputSelection();
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				if (dlg.Output == PrinterSelection.EMail)
					CreateAndSendEmail("debcred", ToPrint, "debcred");
				else
					Print(dlg.Output, "debcred", ToPrint, "debcred");
			}
			dlg.Dispose();
		}
	}
}
