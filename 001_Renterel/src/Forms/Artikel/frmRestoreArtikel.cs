/*
 * Lists deleted articles for restoring, ordered by article number and filtered on the typed text
 * through CreateRestoreFilter, and undeletes the chosen id through Artikelen.
 */
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.Forms.Artikel
{
    public class frmRestoreArtikel : frmRestoreBase
    {
        public frmRestoreArtikel()
            : base("frmRestoreArtikel", "Artikelen herstellen", "artikel", FormKeys.RestoreArtikel)
        {
        }

        protected override BaseEntityCollection LoadData(Query q)
        {
            // Appended to the caller's query, so each call adds another number order to q.OrderBy.
            q.OrderBy.Add(new OrderBy(ClauseEntity.ArtikelNummer));
            return App.Current.Administratie.Artikelen.Select(q);
        }

        protected override ClauseCollection CreateFilter(string text)
        {
            return App.Current.Administratie.Artikelen.CreateRestoreFilter(text);
        }

        protected override void Undelete(int id)
        {
            App.Current.Administratie.Artikelen.Undelete(id);
        }
    }
}
