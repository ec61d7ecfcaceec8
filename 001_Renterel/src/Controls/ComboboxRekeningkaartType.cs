/*
 * Combobox listing Rekeningkaart types by numeric code. For example, Grootboek is 0, KBG is 1,
 * Openingsbalans is 99 and Mutatieverslag is 100, so values must be compared by code and not by
 * list position.
 */
namespace Renterel.Controls
{
    class ComboboxRekeningkaartType : RenterelCombobox
    {
        public ComboboxRekeningkaartType()
        {
            // The blank -1 entry comes first, so a freshly bound combobox starts on it rather than
            // on a concrete type.
            ComboItems.Add(new RenterelComboboxItem(-1, "")); //Alle
            ComboItems.Add(new RenterelComboboxItem(0, "Grootboek"));
            ComboItems.Add(new RenterelComboboxItem(1, "KBG"));
            ComboItems.Add(new RenterelComboboxItem(2, "Debiteur"));
            ComboItems.Add(new RenterelComboboxItem(3, "Crediteur"));
            ComboItems.Add(new RenterelComboboxItem(7, "Inkoop"));
            ComboItems.Add(new RenterelComboboxItem(8, "Verkoop"));
            ComboItems.Add(new RenterelComboboxItem(9, "BTW"));
            ComboItems.Add(new RenterelComboboxItem(67, "InkoopSplitsing"));
            ComboItems.Add(new RenterelComboboxItem(68, "VerkoopSplitsing"));
            ComboItems.Add(new RenterelComboboxItem(98, "Overboek"));
            ComboItems.Add(new RenterelComboboxItem(99, "Openingsbalans"));
            ComboItems.Add(new RenterelComboboxItem(100, "Mutatieverslag"));
        }
    }
}
