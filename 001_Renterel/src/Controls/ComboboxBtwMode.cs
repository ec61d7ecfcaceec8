/*
 * Combobox for inclusive or exclusive btw, with static helpers mapping its bound values 1 and 6 to
 * the codes "i" and "e" and back.
 */
using System;

namespace Renterel.Controls
{
    class ComboboxBtwMode : RenterelCombobox
    {
        public ComboboxBtwMode()
        {
            ComboItems.Add(new RenterelComboboxItem(1, "Inclusief btw"));
            ComboItems.Add(new RenterelComboboxItem(6, "Exclusief btw"));
        }

        /// <summary>
        /// Any other input, null included, maps to "i", just as BtwModeToCbo falls back to 1.
        /// </summary>
        public static String CboToBtwMode(String number)
        {
            switch (number)
            {
                case "1": return "i";
                case "6": return "e";
                default: return "i";
            }
        }

        public static int BtwModeToCbo(String mode)
        {
            switch (mode)
            {
                case "i": return 1;
                case "e": return 6;
                default: return 1;
            }
        }
    }
}
