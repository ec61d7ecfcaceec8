namespace Renterel.Controls
{
	/// <summary>
	/// A choice of a RenterelCombobox: Value is bound as SelectedValue, Text is shown.
	/// </summary>
	public interface IRenterelComboboxBaseItem
	{
		int Value { get; set; }
		string Text { get; set; }
	}
}
