/*
 * Lists deleted Rekeningkaarten so they can be restored, through the frmRestoreBase overrides.
 * Data comes from a query sorted by code, filtered by search text through CreateRestoreFilter, and
 * a card is brought back by its id.
 */
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.Forms.Rekeningschema
{
    public class frmRestoreRekeningSchema : frmRestoreBase
    {
        public frmRestoreRekeningSchema()
            : base("frmRestoreRekeningSchema", "Rekeningkaarten herstellen", "rekeningschema", FormKeys.RestoreRekeningkaart)
        {
        }

        protected override BaseEntityCollection LoadData(Query q)
        {
            // The code order is added to the query the caller passed in, after any order that is
            // already there.
            q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
            return App.Current.Administratie.Rekeningschema.Select(q);
        }

        protected override ClauseCollection CreateFilter(string text)
        {
            return App.Current.Administratie.Rekeningschema.CreateRestoreFilter(text);
        }

        protected override void Undelete(int id)
        {
            App.Current.Administratie.Rekeningschema.Undelete(id);
        }
    }
}
