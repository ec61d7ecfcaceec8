/*
 * Implements the three frmRestoreBase hooks for mutaties. Loading, filtering and undeleting are
 * each passed to the administratie's Mutatie layer, and loading is limited to the active boekjaar.
 */
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.Forms.Mutaties
{
    /// <summary>
    /// Deleted journal entries of the active boekjaar (FormManager asks for one first).
    /// </summary>
    public class frmRestoreMutatie : frmRestoreBase
    {
        public frmRestoreMutatie()
            : base("frmRestoreMutatie", "Mutaties herstellen", "mutatie", FormKeys.RestoreMutatie)
        {
        }

        protected override BaseEntityCollection LoadData(Query q)
        {
            // Adds to the query it is given rather than replacing it, and sorts on date first,
            // then on boeknr within one date.
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar, ClauseMatchType.Equals));
            q.OrderBy.Add(new OrderBy(ClauseEntity.Datum));
            q.OrderBy.Add(new OrderBy(ClauseEntity.BoekNr));
            return App.Current.Administratie.Mutatie.Select(q);
        }

        protected override ClauseCollection CreateFilter(string text)
        {
            return App.Current.Administratie.Mutatie.CreateRestoreFilter(text);
        }

        protected override void Undelete(int id)
        {
            App.Current.Administratie.Mutatie.Undelete(id);
        }
    }
}
