/*
 * Builds grid columns from an XML grid definition and supplies each cell's text from the business
 * entity behind its row. GenerateColumnHeader turns each field node into a ColumnHeaderEx, and
 * Init adds these as column set 0. Cell retrieval reads the entity value named by the column and
 * formats it by type. Resizes go through a short timer before auto-size columns are recalculated,
 * and SetSortState copies the top sort entry onto the headers.
 */
using System;
using System.Windows.Forms;

using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

using Renterel.Utils;

namespace Renterel.Controls
{	
	public class DataGridBase : Renterel.Controls.HierarchicalGrid
	{
		public delegate void SortHandler(object sender, ColumnClickEventArgs e);
		public Node TableDef;

		public Dictionary Formats = new Dictionary();

		/// <summary>
		/// Called when a row's item holds no entity, to fetch one for it.
		/// </summary>
		public delegate BaseEntity RetrieveDataCallback(VirtualListItem vli);
		public RetrieveDataCallback RetrieveData;

		public DataGridBase() : base()
		{
			timer = new Timer();
			timer.Tick += new System.EventHandler(this.timer_Tick);			
		}

		public void Init(Node grid) 
		{
			this.SetColumnHeaderCollection(0, grid);
		}
		
		public void SetColumnHeaderCollection(int position, Node grid) 
		{
			AddColumnHeaderCollection(position, GenerateColumnHeader(grid));
		}

		public static Renterel.Controls.HierarchicalGrid.ColumnDefinition GenerateColumnHeader(Node n) 
		{
			Renterel.Controls.HierarchicalGrid.ColumnDefinition colDef = new Renterel.Controls.HierarchicalGrid.ColumnDefinition();
			foreach (Node field in n.SelectNodes("fields//field")) 
			{
				Renterel.Controls.ColumnHeaderEx colHeader = new ColumnHeaderEx();
				// Title, width and align are read from the field first, then from the same-named
				// field in the parent's fields list; width falls back to 25.
				colHeader.Text = field.GetText("@title", n.GetText("../fields/field[@name='" + field.GetAttribute("name") + "']/@title"));
				colHeader.Width = field.GetInt("@width", n.GetInt("../fields/field[@name='" + field.GetAttribute("name") + "']/@width", 25));
				colHeader.Name = field.GetAttribute("name");
				colHeader.Colspan = field.GetInt("@colspan", 1);
				colHeader.AutoGrow = field.GetBool("@autogrow", false);
				// OriginalWidth starts at the declared width; OnColumnWidthChanging overwrites it
				// when the user changes a column width.
				colHeader.OriginalWidth = colHeader.Width;
				colHeader.Padding = FormUtils.ParsePadding(field.GetText("@padding", "2,0,2,0"));
				colHeader.DefaultText = field.Text;
				// Columns are sortable unless the sortable attribute says otherwise.
				colHeader.IsSortable = Conversions.StringToBool(field.GetText("@sortable", "true"));
				
				switch (field.GetText("@align", n.GetText("../fields/field[@name='" + field.GetAttribute("name") + "']/@align"))) 
				{
					case "right": 	colHeader.TextAlign = HorizontalAlignment.Right; break;
					case "center": 	colHeader.TextAlign = HorizontalAlignment.Center; break;
					default: 			colHeader.TextAlign = HorizontalAlignment.Left; break;
				}

                // The field's type attribute is kept in Tag, empty when absent.
                colHeader.Tag = field.GetText("@type", "");

				colDef.Columns.Add(colHeader);
			}
			return colDef;
		}

		public override void ClearCache() 
		{
			base.ClearCache();
		}

		protected override void OnRetrieveVirtualColumn(VirtualColumnEventArgs e) 
		{
			BaseEntity be = e.Row.Data as BaseEntity;
			if (be != null) 
			{
				object val;
				// A column without a name shows its fixed default text instead of an entity value.
				if (e.ColumnHeader.Name.Length == 0)
					val = e.ColumnHeader.DefaultText;
				else
					val = be[e.ColumnHeader.Name];

				if (val is CommonTypes.Entities.Decimal) 
				{
					CommonTypes.Entities.Decimal d = (CommonTypes.Entities.Decimal)val; 
					// The shared DecimalPositions is switched to this value's own precision for
					// formatting and then restored, so 2.5 shows one decimal and 3 shows none.
					int curDec = App.Current.BusinessLayer.DataFormat.DecimalPositions;

                    int decPos = GetPrecision(d.Value);
                    App.Current.BusinessLayer.DataFormat.DecimalPositions = decPos;

					e.Column = new VirtualListItemColumn(((BaseEntity)val).ToString(App.Current.BusinessLayer.DataFormat), null);
					App.Current.BusinessLayer.DataFormat.DecimalPositions = curDec;
				}
				else if (val is BaseEntity) 
				{
					e.Column = new VirtualListItemColumn(((BaseEntity)val).ToString(App.Current.BusinessLayer.DataFormat), null);
				}
				else if (val is Boolean) 
				{
					// Booleans are shown as Ja or Nee.
					e.Column = new VirtualListItemColumn((bool)val ? "Ja" : "Nee", null);
				}
				else 
				{
					e.Column = new VirtualListItemColumn(val, null);
				}
			} 
			else 
			{
				// Rows without an entity, such as the blank rows added by DataGrid, show each
				// column's default text.
				e.Column = new VirtualListItemColumn(((ColumnHeaderEx)(e.ColumnHeader)).DefaultText, null);			
			}
			base.OnRetrieveVirtualColumn(e);
		}

        /// <summary>
        /// Multiplies by growing powers of ten until the product is whole; for 1.25, 1.25 and 12.5
        /// are not whole but 125 is, so the result is 2.
        /// </summary>
        protected int GetPrecision(decimal d)
        {
            int p = 0;
            while (d * (decimal)Math.Pow(10, p) != Math.Round(d * (decimal)Math.Pow(10, p))) p++;
            return p;
        }

		protected override void RetrieveVirtualRowData(VirtualListItemRow row) 
		{
			BaseEntity be = null;
			// The entity stored on the item wins; otherwise RetrieveData is asked, and with
			// neither the row's data stays null.
			if (row.Item.Data is BaseEntity)
				be = (BaseEntity)row.Item.Data;
			else if (RetrieveData != null)
				be = RetrieveData(row.Item);

			row.Data = be;
		}

		/// <summary>
		/// The constructor replaces this instance with one wired to timer_Tick.
		/// </summary>
		Timer timer = new Timer();

		protected override void OnResize(System.EventArgs e) 
		{
			base.OnResize(e);

			// Resizing only enables a 5 ms timer; the tick disables it and recalculates auto-size
			// columns outside the resize handler.
			this.timer.Interval = 5;
			this.timer.Enabled = true;
		}

		private void timer_Tick(object sender, EventArgs e) 
		{
			timer.Enabled = false;
			ResizeAutoSizeColumns();
		}

		protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e) 
		{
			// A width the user sets becomes the OriginalWidth of the header at that index in
			// column set 0.
			if (ColDefs.Count > 0)
				((ColumnHeaderEx)ColDefs[0].Columns[e.ColumnIndex]).OriginalWidth = e.NewWidth;

			base.OnColumnWidthChanging (e);
		}	
		
		public void SetSortState(SortStack ss) 
		{
			// Only the top of the sort stack is shown: the column with its name is marked with its
			// direction, and all other columns are unmarked.
			if (ss.Count > 0) 
			{
				SortStack.SortStackEntry sse = (SortStack.SortStackEntry)ss.Peek();
				foreach (ColumnHeaderEx ch in ColDefs[0].Columns) 
				{
					ch.Sort = false;
					if (sse != null && ch.Name == sse.Name) 
					{
						ch.Sort = true;
						ch.Direction = sse.OrderBy.SortingOrder;
					}
				}
			}
			else 
			{
				// An empty stack clears the sort mark and direction on every column.
				foreach (ColumnHeaderEx ch in ColDefs[0].Columns) 
				{			
					ch.Sort = false;
					ch.Direction = Direction.None;
				}
			}
		}
	}
}
