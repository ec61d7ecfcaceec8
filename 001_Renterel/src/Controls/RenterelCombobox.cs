/*
 * Base combobox bound to its own ComboItems list, showing each item's Text and returning its Value
 * as SelectedValue; DropDownList allows no typed values.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Renterel.Controls
{
    public class RenterelCombobox : ComboBox
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BindingList<IRenterelComboboxBaseItem> ComboItems = new BindingList<IRenterelComboboxBaseItem>();
        
        public RenterelCombobox()
        {
            DataSource = ComboItems;
            DisplayMember = "Text";
            ValueMember = "Value";
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }
}
