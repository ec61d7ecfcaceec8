using System;

namespace Renterel.Controls
{
	/// <summary>
	/// Asks for the cell of one column of a row. Column holds the value found so far; a handler
	/// may change its Value or replace it.
	/// </summary>
	public class VirtualColumnEventArgs : EventArgs
	{
		public VirtualListItemRow Row;
		public ColumnHeaderEx ColumnHeader;
		public VirtualListItemColumn Column;

		public VirtualColumnEventArgs(VirtualListItemRow row, ColumnHeaderEx columnHeader)
		{
			Row = row;
			ColumnHeader = columnHeader;
		}
	}
}
