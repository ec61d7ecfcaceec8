/*
 * Combobox of template categories whose codes skip 3 and 7, so a stored value must be matched by
 * code rather than by list position; Anders (0) comes first and is where a fresh instance starts.
 */
namespace Renterel.Controls
{
    public class ComboboxTemplateType : RenterelCombobox
    {
        public ComboboxTemplateType()
        {
            ComboItems.Add(new RenterelComboboxItem(0, "Anders"));
            ComboItems.Add(new RenterelComboboxItem(1, "Artikelen"));
            ComboItems.Add(new RenterelComboboxItem(2, "Contantbon"));
            ComboItems.Add(new RenterelComboboxItem(4, "Facturen"));
            ComboItems.Add(new RenterelComboboxItem(5, "Rapportage Rekeningkaar"));
            ComboItems.Add(new RenterelComboboxItem(6, "Rapportage Rapport"));
            ComboItems.Add(new RenterelComboboxItem(8, "Rekeningschema"));
            ComboItems.Add(new RenterelComboboxItem(9, "Orders"));
            ComboItems.Add(new RenterelComboboxItem(10, "Voorraad"));
            ComboItems.Add(new RenterelComboboxItem(11, "Aanmaning"));
            ComboItems.Add(new RenterelComboboxItem(12, "Debiteur / Crediteur"));
        }
    }
}
