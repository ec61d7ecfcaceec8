/*
 * Configures the shared invoice overview for orders through the base constructor arguments and
 * opens each order in a new frmOrder screen.
 */
using CommonTypes;

namespace Renterel.Forms.Factuur
{
    public class frmOrderOverzicht : frmFactuurOverzicht
    {
        public frmOrderOverzicht()
            : base("frmOrderOverzicht", "Orders", FactuurType.Order, "order", "order", "autonameord", FormKeys.OrderLijst, FormKeys.Order)
        {
        }

        protected override frmFactuurBase CreateItemForm()
        {
            return new frmOrder();
        }
    }
}
