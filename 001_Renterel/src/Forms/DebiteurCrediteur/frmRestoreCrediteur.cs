/*
 * Restore screen for deleted creditors; it is the debtor restore form with the creditor type,
 * name, title and key.
 */
using CommonTypes;

namespace Renterel.Forms.DebiteurCrediteur
{
    public class frmRestoreCrediteur : frmRestoreDebiteur
    {
        public frmRestoreCrediteur()
            : base(DebCredType.Crediteur, "frmRestoreCrediteur", "Crediteuren herstellen", FormKeys.RestoreCrediteur)
        {
        }
    }
}
