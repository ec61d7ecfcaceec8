/*
 * Combobox offering a blank choice (0), Balans (4) and Verlies & winst (5) as bound values.
 */
namespace Renterel.Controls
{
    class ComboboxBalansVW : RenterelCombobox
    {
        public ComboboxBalansVW()
        {
            ComboItems.Add(new RenterelComboboxItem(0, ""));
            ComboItems.Add(new RenterelComboboxItem(4, "Balans"));
            ComboItems.Add(new RenterelComboboxItem(5, "Verlies & winst"));
        }
    }
}
