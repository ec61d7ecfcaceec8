/*
 * Extends a list view column header with per-column sort state, colspan, padding, original width,
 * default cell text and auto-grow, filled in by DataGridBase.GenerateColumnHeader.
 */
using System;
using System.Windows.Forms;

using Renterel.Utils;

using CommonTypes.Entities;
using CommonTypes.Clauses;

namespace Renterel.Controls
{
	public class ColumnHeaderEx : ColumnHeader 
	{
        public Direction Direction = Direction.None;
		public Boolean IsSortable;
		public Boolean Sort;
		public int Colspan = 1;
		public Padding Padding;
		public int OriginalWidth;
		public string DefaultText = "";
		public bool AutoGrow;

		public ColumnHeaderEx() : base() {}
	}
}
