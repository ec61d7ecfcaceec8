/*
 * Lists deleted VAT groups for restoring, sorted by code. Filtering by search text and undeleting
 * an id are both delegated to the BTWGroep object of the current administration.
 */
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.Forms.BTWGroep
{
    public class frmRestoreBTW : frmRestoreBase
    {
        public frmRestoreBTW()
            : base("frmRestoreBTW", "BTW groepen herstellen", "btwgroep", FormKeys.RestoreBTWGroep)
        {
        }

        protected override BaseEntityCollection LoadData(Query q)
        {
            // The code ordering is added to whatever query it receives.
            q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
            return App.Current.Administratie.BTWGroep.Select(q);
        }

        protected override ClauseCollection CreateFilter(string text)
        {
            return App.Current.Administratie.BTWGroep.CreateRestoreFilter(text);
        }

        protected override void Undelete(int id)
        {
            App.Current.Administratie.BTWGroep.Undelete(id);
        }
    }
}
