using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CommonTypes.Clauses;
using MelriNor.Data;

namespace Renterel.Controls
{
	/// <summary>
	/// How the grid shows its rows. Auto shows expand boxes only when some top-level row has
	/// children, so flat data looks like a plain list.
	/// </summary>
	public enum HierarchicalGridMode
	{
		Auto
	}

	/// <summary>
	/// Virtual tree grid on a ListView in VirtualMode. The rows are the visible items below the
	/// hidden root item data; each row's cells come from the column definition ColDefs[item.Type]
	/// (ColDefs[0] when there is none) and are cached per list index until ClearCache. Rows are
	/// owner drawn: indent and expand box in the first column, colours from the item, the cell or
	/// the column definition. Selection is kept in VirtualListItem.Selected.
	/// </summary>
	public class HierarchicalGrid : ListView
	{
		/// <summary>
		/// Column headers plus the colours for rows that use them.
		/// </summary>
		public class ColumnDefinition
		{
			public List<ColumnHeaderEx> Columns = new List<ColumnHeaderEx>();
			public Brush BackgroundBrush;
			public Brush ForegroundBrush;
			public Brush BackgroundBrushSelected;
			public Brush ForegroundBrushSelected;
		}

		public class HierarchicalGridEventArgs : EventArgs
		{
			public MouseEventArgs MouseEventArgs;
			/// <summary>
			/// The row under the mouse, or null.
			/// </summary>
			public VirtualListItem Item;

			public HierarchicalGridEventArgs(MouseEventArgs e, VirtualListItem item)
			{
				MouseEventArgs = e;
				Item = item;
			}
		}

		public delegate void MouseClickHandler(object sender, HierarchicalGridEventArgs e);
		public delegate void MouseDoubleClickHandler(object sender, HierarchicalGridEventArgs e);
		public delegate void RetrieveVirtualColumnHandler(object sender, VirtualColumnEventArgs e);
		public delegate void RetrieveVirtualRowHandler(object sender, VirtualItemRowEventArgs e);
		public delegate void SelectionChangedHandler(object sender, EventArgs e);
		public delegate void RowExpandHandler(object sender, VirtualListItem item);

		public new event MouseClickHandler MouseClick;
		public new event MouseDoubleClickHandler MouseDoubleClick;
		public event RetrieveVirtualColumnHandler RetrieveVirtualColumn;
		public event RetrieveVirtualRowHandler RetrieveVirtualRow;
		public event SelectionChangedHandler SelectionChanged;
		/// <summary>
		/// Raised before a row's children are shown, so they can be loaded on demand.
		/// </summary>
		public event RowExpandHandler RowExpand;

		public List<ColumnDefinition> ColDefs = new List<ColumnDefinition>();
		/// <summary>
		/// Hidden root; its children are the top-level rows.
		/// </summary>
		public VirtualListItem data;
		public HierarchicalGridMode ListMode = HierarchicalGridMode.Auto;
		public bool ShowIcons;
		/// <summary>
		/// Images by VirtualListItem.ImageKey, drawn in the first column when ShowIcons is set.
		/// </summary>
		public ImageList Icons = new ImageList();
		/// <summary>
		/// A right click also selects the row under the mouse.
		/// </summary>
		public bool RightClickSetsSelection = true;

		private const int Indent = 16;
		private Dictionary<int, VirtualListItemRow> cache = new Dictionary<int, VirtualListItemRow>();
		private bool showTree;
		private bool syncing;
		private bool autoSizing;

		public HierarchicalGrid()
		{
			View = View.Details;
			VirtualMode = true;
			OwnerDraw = true;
			FullRowSelect = true;
			HideSelection = false;
			DoubleBuffered = true;
			Icons.ColorDepth = ColorDepth.Depth32Bit;
		}

		#region data
		public VirtualListItem RootItem
		{
			get { return data; }
		}

		public void SetData(VirtualListItem root)
		{
			// The selection is cleared while the rows still belong to the old root: under Mono the
			// clear reads the selected rows.
			syncing = true;
			SelectedIndices.Clear();
			syncing = false;
			data = root;
			if (data != null)
				data.Expanded = true;
			ReindexData();
			RestoreSelection();
		}

		/// <summary>
		/// Renumbers the visible rows after the tree or an Expanded flag changed.
		/// </summary>
		public void ReindexData()
		{
			ClearCache();
			int count = 0;
			showTree = false;
			if (data != null)
			{
				// The root takes index -1, so its first child is row 0.
				count = data.SetIndices(-1);
				foreach (VirtualListItem item in data.Items)
					showTree |= item.Items.Count > 0;
			}
			if (VirtualListSize != count)
				VirtualListSize = count;
			Invalidate();
		}

		public virtual void ClearCache()
		{
			cache.Clear();
		}

		/// <summary>
		/// Removes the data; AddColumnHeaderCollection replaces the columns.
		/// </summary>
		public new void Clear()
		{
			data = null;
			ReindexData();
		}

		public VirtualListItem Find(int index)
		{
			if (data == null || index < 0)
				return null;
			return data.Find(index);
		}

		public VirtualListItem FindID(int id)
		{
			return data == null ? null : data.FindID(id);
		}

		public int ItemCount
		{
			get { return VirtualListSize; }
		}

		/// <summary>
		/// The visible rows, top to bottom.
		/// </summary>
		public List<VirtualListItem> ListItems
		{
			get
			{
				List<VirtualListItem> list = new List<VirtualListItem>();
				for (int i = 0; i < VirtualListSize; i++)
				{
					VirtualListItem item = Find(i);
					if (item != null)
						list.Add(item);
				}
				return list;
			}
		}

		public VirtualListItem LastItem()
		{
			return data == null ? null : data.LastItem();
		}

		/// <summary>
		/// The selected items of the whole tree, collapsed ones included.
		/// </summary>
		public new List<VirtualListItem> SelectedItems
		{
			get { return data == null ? new List<VirtualListItem>() : data.SelectedItems; }
		}

		public void RemoveItem(int index)
		{
			VirtualListItem item = Find(index);
			if (item != null)
			{
				item.Remove();
				ReindexData();
				RestoreSelection();
			}
		}

		public void ClearHighlights()
		{
			if (data != null)
				data.ClearHighlights();
			Invalidate();
		}
		#endregion

		#region expand / navigation
		public void Expand(VirtualListItem item)
		{
			if (item == null || item.Expanded)
				return;
			item.Expanded = true;
			if (RowExpand != null)
				RowExpand(this, item);
			ReindexData();
			RestoreSelection();
		}

		private void Collapse(VirtualListItem item)
		{
			if (item == null || !item.Expanded)
				return;
			item.Expanded = false;
			ReindexData();
			RestoreSelection();
		}

		public void ExpandAll(VirtualListItem item)
		{
			if (item == null)
				return;
			item.Expanded = true;
			item.ExpandAll(true);
			ReindexData();
			RestoreSelection();
		}

		/// <summary>
		/// Expands the item's parents when needed and scrolls it into view.
		/// </summary>
		public void EnsureVisible(VirtualListItem item)
		{
			if (item == null || item == data)
				return;
			if (item.EnsureVisble())
			{
				ReindexData();
				RestoreSelection();
			}
			if (item.ListIndex >= 0 && item.ListIndex < VirtualListSize)
				base.EnsureVisible(item.ListIndex);
		}

		public int GetSelectedIndex()
		{
			return SelectedIndices.Count > 0 ? SelectedIndices[0] : -1;
		}

		/// <summary>
		/// Selects only the row at index, limited to the last row. Returns the row selected, or -1
		/// when there is none.
		/// </summary>
		public int SetSelectedIndex(int index)
		{
			index = Math.Max(-1, Math.Min(index, VirtualListSize - 1));
			syncing = true;
			SelectedIndices.Clear();
			if (index >= 0)
			{
				SelectedIndices.Add(index);
				FocusedItem = Items[index];
			}
			syncing = false;
			SyncSelection();
			return index;
		}

		public int GetTopIndex()
		{
			ListViewItem top = VirtualListSize > 0 ? TopItem : null;
			return top == null ? 0 : top.Index;
		}

		public void SetTopindex(int index)
		{
			if (index >= 0 && index < VirtualListSize)
				TopItem = Items[index];
		}

		/// <summary>
		/// Copies the ListView selection into the items' Selected flags.
		/// </summary>
		private void SyncSelection()
		{
			if (syncing || data == null)
				return;
			data.ClearSelection();
			foreach (int i in SelectedIndices)
			{
				VirtualListItem item = Find(i);
				if (item != null)
					item.Selected = true;
			}
			Invalidate();
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Selects the visible rows whose items are marked Selected, after the rows were renumbered.
		/// </summary>
		private void RestoreSelection()
		{
			if (data == null)
				return;
			syncing = true;
			SelectedIndices.Clear();
			foreach (VirtualListItem item in data.SelectedItems)
				if (item != data && item.IsVisible() && item.ListIndex >= 0 && item.ListIndex < VirtualListSize)
					SelectedIndices.Add(item.ListIndex);
			syncing = false;
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			SyncSelection();
		}

		protected override void OnVirtualItemsSelectionRangeChanged(ListViewVirtualItemsSelectionRangeChangedEventArgs e)
		{
			base.OnVirtualItemsSelectionRangeChanged(e);
			SyncSelection();
		}
		#endregion

		#region columns
		/// <summary>
		/// Sets the column definition for rows of item type position; definition 0 gives the
		/// grid's own columns.
		/// </summary>
		public void AddColumnHeaderCollection(int position, ColumnDefinition colDef)
		{
			while (ColDefs.Count <= position)
				ColDefs.Add(null);
			ColDefs[position] = colDef;
			if (position == 0)
			{
				BeginUpdate();
				Columns.Clear();
				foreach (ColumnHeaderEx ch in colDef.Columns)
					Columns.Add(ch);
				EndUpdate();
				ResizeAutoSizeColumns();
			}
			ClearCache();
		}

		protected ColumnDefinition ColDefFor(VirtualListItem item)
		{
			if (item.Type > 0 && item.Type < ColDefs.Count && ColDefs[item.Type] != null)
				return ColDefs[item.Type];
			return ColDefs.Count > 0 ? ColDefs[0] : null;
		}

		/// <summary>
		/// Applies stored widths by column name.
		/// </summary>
		public void SetColumnWidths(CaseInsensitiveDictionary<int> widths)
		{
			if (widths == null || ColDefs.Count == 0 || ColDefs[0] == null)
				return;
			foreach (ColumnHeaderEx ch in ColDefs[0].Columns)
			{
				if (!string.IsNullOrEmpty(ch.Name) && widths.ContainsKey(ch.Name))
				{
					ch.Width = widths[ch.Name];
					ch.OriginalWidth = ch.Width;
				}
			}
			ResizeAutoSizeColumns();
		}

		/// <summary>
		/// Shares the width left over in the client area among the autogrow columns, in proportion
		/// to their own widths.
		/// </summary>
		public void ResizeAutoSizeColumns()
		{
			if (ColDefs.Count == 0 || ColDefs[0] == null)
				return;
			int fixedWidth = 0;
			int growWidth = 0;
			foreach (ColumnHeaderEx ch in ColDefs[0].Columns)
			{
				if (ch.AutoGrow)
					growWidth += Math.Max(1, ch.OriginalWidth);
				else
					fixedWidth += ch.Width;
			}
			if (growWidth == 0)
				return;
			int spare = Math.Max(0, ClientSize.Width - fixedWidth - growWidth);
			autoSizing = true;
			foreach (ColumnHeaderEx ch in ColDefs[0].Columns)
			{
				if (ch.AutoGrow)
				{
					int original = Math.Max(1, ch.OriginalWidth);
					ch.Width = original + spare * original / growWidth;
					ch.OriginalWidth = original;
				}
			}
			autoSizing = false;
		}

		protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
		{
			Invalidate();
			// Widths set by the autogrow pass are not the user's choice, so nobody hears of them.
			if (!autoSizing)
				base.OnColumnWidthChanged(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ResizeAutoSizeColumns();
		}
		#endregion

		#region virtual rows
		protected virtual void RetrieveVirtualRowData(VirtualListItemRow row)
		{
			row.Data = row.Item.Data;
		}

		protected virtual void OnRetrieveVirtualColumn(VirtualColumnEventArgs e)
		{
			if (e.Column == null)
				e.Column = new VirtualListItemColumn("");
			if (RetrieveVirtualColumn != null)
				RetrieveVirtualColumn(this, e);
		}

		/// <summary>
		/// The filled row at a list index: row data first, then each cell, then RetrieveVirtualRow.
		/// </summary>
		protected VirtualListItemRow GetRow(int index)
		{
			VirtualListItemRow row;
			// A cached row counts only while the same item is still at that index.
			if (cache.TryGetValue(index, out row) && row.Item == Find(index))
				return row;
			row = new VirtualListItemRow();
			row.Item = Find(index);
			if (row.Item != null)
			{
				RetrieveVirtualRowData(row);
				ColumnDefinition cd = ColDefFor(row.Item);
				List<ColumnHeaderEx> headers = cd == null ? new List<ColumnHeaderEx>() : cd.Columns;
				foreach (ColumnHeaderEx ch in headers)
				{
					VirtualColumnEventArgs e = new VirtualColumnEventArgs(row, ch);
					OnRetrieveVirtualColumn(e);
					row.Columns.Add(e.Column ?? new VirtualListItemColumn(""));
				}
				if (RetrieveVirtualRow != null)
					RetrieveVirtualRow(this, new VirtualItemRowEventArgs(row, headers));
			}
			cache[index] = row;
			return row;
		}

		protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
		{
			VirtualListItemRow row = GetRow(e.ItemIndex);
			ListViewItem lvi = new ListViewItem(row.Columns.Count > 0 ? row.Columns[0].ToString() : "");
			for (int i = 1; i < Math.Max(1, Columns.Count); i++)
				lvi.SubItems.Add(i < row.Columns.Count ? row.Columns[i].ToString() : "");
			e.Item = lvi;
			base.OnRetrieveVirtualItem(e);
		}
		#endregion

		#region drawing
		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawBackground();
			Rectangle r = Rectangle.Inflate(e.Bounds, -3, 0);
			ColumnHeaderEx ch = e.Header as ColumnHeaderEx;
			if (ch != null && ch.Sort && ch.Direction != Direction.None && r.Width > 12)
			{
				// Small triangle at the right: point up for ascending, down for descending.
				int x = r.Right - 8, y = r.Top + r.Height / 2;
				Point[] pts = ch.Direction == Direction.Ascending
					? new Point[] { new Point(x - 4, y + 2), new Point(x + 4, y + 2), new Point(x, y - 2) }
					: new Point[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) };
				e.Graphics.FillPolygon(SystemBrushes.ControlDark, pts);
				r.Width -= 14;
			}
			DrawText(e.Graphics, e.Header.Text, Font, SystemBrushes.ControlText, r, e.Header.TextAlign);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			// Details view: the cells are drawn in OnDrawSubItem.
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			int col = e.ColumnIndex;
			if (col >= Columns.Count)
				return;
			// The first sub item's bounds can cover the whole row, so take the column's width.
			Rectangle bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, Columns[col].Width, e.Bounds.Height);
			VirtualListItemRow row = GetRow(e.ItemIndex);
			VirtualListItem item = row.Item;
			if (item == null)
			{
				e.Graphics.FillRectangle(SystemBrushes.Window, bounds);
				return;
			}
			ColumnDefinition cd = ColDefFor(item);

			// Find the cell that covers this column; a cell with colspan covers the next columns too.
			int cell = 0, start = 0;
			if (cd != null)
			{
				for (cell = 0; cell < cd.Columns.Count; cell++)
				{
					int span = Math.Max(1, cd.Columns[cell].Colspan);
					if (col < start + span)
						break;
					start += span;
				}
			}
			VirtualListItemColumn value = cell < row.Columns.Count ? row.Columns[cell] : null;
			ColumnHeaderEx header = cd != null && cell < cd.Columns.Count ? cd.Columns[cell] : Columns[col] as ColumnHeaderEx;

			Brush bg, fg;
			GetBrushes(item, cd, value, out bg, out fg);
			e.Graphics.FillRectangle(bg, bounds);

			// The text rectangle spans the whole cell; this column only paints its own part.
			Rectangle r = bounds;
			for (int i = start; i < col; i++)
				r.X -= Columns[i].Width;
			r.Width = 0;
			for (int i = start; i < Columns.Count && i < start + (header == null ? 1 : Math.Max(1, header.Colspan)); i++)
				r.Width += Columns[i].Width;

			if (start == 0)
			{
				int level = Math.Max(0, item.Depth - data.Depth - 1);
				r.X += level * Indent;
				r.Width -= level * Indent;
				if (showTree)
				{
					if (item.Items.Count > 0)
					{
						Rectangle box = new Rectangle(r.X + 3, r.Y + (r.Height - 9) / 2, 8, 8);
						e.Graphics.FillRectangle(SystemBrushes.Window, box);
						e.Graphics.DrawRectangle(SystemPens.ControlDark, box);
						e.Graphics.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
						if (!item.Expanded)
							e.Graphics.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
					}
					r.X += Indent;
					r.Width -= Indent;
				}
				if (ShowIcons)
				{
					if (Icons.Images.ContainsKey(item.ImageKey))
						e.Graphics.DrawImage(Icons.Images[item.ImageKey], r.X, r.Y + (r.Height - Icons.ImageSize.Height) / 2);
					r.X += Icons.ImageSize.Width + 2;
					r.Width -= Icons.ImageSize.Width + 2;
				}
			}

			if (value != null && r.Width > 0)
			{
				Padding p = header == null ? new Padding(2, 0, 2, 0) : header.Padding;
				r = new Rectangle(r.X + p.Left, r.Y + p.Top, r.Width - p.Horizontal, r.Height - p.Vertical);
				Region clip = e.Graphics.Clip;
				e.Graphics.SetClip(bounds);
				DrawText(e.Graphics, value.ToString(), Font, fg, r, header == null ? HorizontalAlignment.Left : header.TextAlign);
				e.Graphics.Clip = clip;
			}
			if (col == Columns.Count - 1 && item.Selected && Focused && GetSelectedIndex() == e.ItemIndex)
				ControlPaint.DrawFocusRectangle(e.Graphics, new Rectangle(0, e.Bounds.Y, ClientSize.Width, e.Bounds.Height));
		}

		private void GetBrushes(VirtualListItem item, ColumnDefinition cd, VirtualListItemColumn value, out Brush bg, out Brush fg)
		{
			VirtualListItemBrush b;
			if (item.Selected)
				b = item.Highlight ? item.SelectedHighlightedColors : item.SelectedColors;
			else
				b = item.Highlight ? item.HighlightedColors : (item.NormalColors ?? (value == null ? null : value.Colors));

			if (item.Selected)
			{
				bg = (cd == null ? null : cd.BackgroundBrushSelected) ?? SystemBrushes.Highlight;
				fg = (cd == null ? null : cd.ForegroundBrushSelected) ?? SystemBrushes.HighlightText;
			}
			else if (item.Highlight)
			{
				bg = Brushes.LightSteelBlue;
				fg = SystemBrushes.WindowText;
			}
			else
			{
				bg = (cd == null ? null : cd.BackgroundBrush) ?? SystemBrushes.Window;
				fg = (cd == null ? null : cd.ForegroundBrush) ?? SystemBrushes.WindowText;
			}
			if (b != null)
			{
				bg = b.Bg ?? bg;
				fg = b.Fg ?? fg;
			}
		}

		private static void DrawText(Graphics g, string text, Font font, Brush brush, Rectangle r, HorizontalAlignment align)
		{
			using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
			{
				sf.LineAlignment = StringAlignment.Center;
				sf.Trimming = StringTrimming.EllipsisCharacter;
				sf.Alignment = align == HorizontalAlignment.Right ? StringAlignment.Far
					: (align == HorizontalAlignment.Center ? StringAlignment.Center : StringAlignment.Near);
				g.DrawString(text, font, brush, r, sf);
			}
		}
		#endregion

		#region mouse / keyboard
		protected VirtualListItem ItemAt(int x, int y)
		{
			ListViewItem lvi = VirtualListSize > 0 ? GetItemAt(x, y) : null;
			return lvi == null ? null : Find(lvi.Index);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			VirtualListItem item = ItemAt(e.X, e.Y);
			if (e.Button == MouseButtons.Left && item != null && showTree && item.Items.Count > 0)
			{
				// A click on the expand box toggles the row.
				int level = Math.Max(0, item.Depth - data.Depth - 1);
				int x = GetItemRect(item.ListIndex).X + level * Indent;
				if (e.X >= x && e.X < x + Indent)
				{
					if (item.Expanded)
						Collapse(item);
					else
						Expand(item);
				}
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			VirtualListItem item = ItemAt(e.X, e.Y);
			if (e.Button == MouseButtons.Right && RightClickSetsSelection && item != null && !item.Selected)
				SetSelectedIndex(item.ListIndex);
			if (MouseClick != null)
				MouseClick(this, new HierarchicalGridEventArgs(e, item));
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (MouseDoubleClick != null)
				MouseDoubleClick(this, new HierarchicalGridEventArgs(e, ItemAt(e.X, e.Y)));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			VirtualListItem item = Find(GetSelectedIndex());
			if (item != null && item.Items.Count > 0)
			{
				if ((e.KeyCode == Keys.Right || e.KeyCode == Keys.Add) && !item.Expanded)
				{
					Expand(item);
					e.Handled = true;
				}
				else if ((e.KeyCode == Keys.Left || e.KeyCode == Keys.Subtract) && item.Expanded)
				{
					Collapse(item);
					e.Handled = true;
				}
			}
			if (!e.Handled)
				base.OnKeyDown(e);
		}
		#endregion
	}
}
