/*
 * Shows cash receipts (FactuurType.Contantbon) in the invoice list, using their own grid, template
 * and form keys, and opens each one in frmContantbon.
 */
using CommonTypes;

namespace Renterel.Forms.Factuur
{
    public class frmContantbonOverzicht : frmFactuurOverzicht
    {
        public frmContantbonOverzicht()
            : base("frmContantbonOverzicht", "Contantbonnen", FactuurType.Contantbon, "contantbon", "contantbon", "autonamefact", FormKeys.BonLijst, FormKeys.Bon)
        {
        }

        protected override frmFactuurBase CreateItemForm()
        {
            return new frmContantbon();
        }
    }
}
