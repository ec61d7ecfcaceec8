namespace Renterel.Controls
{
	/// <summary>
	/// One cell of a VirtualListItemRow: the value shown (drawn as its ToString) and, optionally,
	/// its own colours for a row that is not selected.
	/// </summary>
	public class VirtualListItemColumn
	{
		public object Value;
		public VirtualListItemBrush Colors;

		public VirtualListItemColumn(object value) : this(value, null) { }

		public VirtualListItemColumn(object value, VirtualListItemBrush colors)
		{
			Value = value;
			Colors = colors;
		}

		public override string ToString()
		{
			return Value == null ? "" : Value.ToString();
		}
	}
}
