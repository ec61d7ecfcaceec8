/*
 * Lists deleted debtor or creditor records of one type for restoring. The public constructor fixes
 * the debtor type, and the protected one lets the creditor form pass its own type, name, title and
 * key.
 */
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.Forms.DebiteurCrediteur
{
    public class frmRestoreDebiteur : frmRestoreBase
    {
        /// <summary>
        /// Set once by the constructor and used to restrict every query LoadData runs.
        /// </summary>
        private DebCredType type;

        public frmRestoreDebiteur()
            : this(DebCredType.Debiteur, "frmRestoreDebiteur", "Debiteuren herstellen", FormKeys.RestoreDebiteur)
        {
        }

        protected frmRestoreDebiteur(DebCredType dcType, string name, string title, FormKeys key)
            : base(name, title, "debcred", key)
        {
            type = dcType;
        }

        protected override BaseEntityCollection LoadData(Query q)
        {
            // Restricts the listing to records of this form's type, ordered by code.
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)type, ClauseMatchType.Equals));
            q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
            return App.Current.Administratie.DebCred.Select(q);
        }

        /// <summary>
        /// DebCred has no CreateRestoreFilter of its own: the text is matched in the name.
        /// </summary>
        protected override ClauseCollection CreateFilter(string text)
        {
            ClauseCollection cc = new ClauseCollection();
            // Empty search text adds no condition, so the collection comes back empty.
            if (text.Length > 0)
                cc.InnerClause.Add(new Clause(ClauseEntity.Naam, text, ClauseMatchType.Contains));
            return cc;
        }

        protected override void Undelete(int id)
        {
            App.Current.Administratie.DebCred.Undelete(id);
        }
    }
}
