using System;
using System.Collections.Generic;

namespace Renterel.Controls
{
	/// <summary>
	/// A row after its cells are filled; Row.Columns[i] belongs to the header Columns[i].
	/// </summary>
	public class VirtualItemRowEventArgs : EventArgs
	{
		public VirtualListItemRow Row;
		public List<ColumnHeaderEx> Columns;

		public VirtualItemRowEventArgs(VirtualListItemRow row, List<ColumnHeaderEx> columns)
		{
			Row = row;
			Columns = columns;
		}
	}
}
