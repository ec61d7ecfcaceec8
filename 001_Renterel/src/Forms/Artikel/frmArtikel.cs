/*
 * Manages the articles of the open administration as a frmBeheerBase screen. It fills the grid
 * with all articles, gives the edit side a clone of one article, and checks, stores and deletes
 * articles through App.Current.Administratie.Artikelen. Init subscribes to ArtikelChanged and
 * OnFormClosed unsubscribes, so a change made anywhere refreshes this screen through DataChanged.
 * ProcessDef puts the titles from the administration on the extra1..10 fields.
 */
using System.Windows.Forms;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Xml;

namespace Renterel.Forms.Artikel
{
    /// <summary>
    /// Articles: price, VAT, stock and the extra fields extra1..10, whose titles come from the
    /// administration settings artextra1..10.
    /// </summary>
    public class frmArtikel : frmBeheerBase
    {
        public frmArtikel()
            : base("frmArtikel", "Artikelen", "artikel", "nummer", FormKeys.Artikelen)
        {
            PrintDataKey = "artikelen";
            PrintTemplate = "artikel";
        }

        private Renterel.BusinessLayer.RenterelObjects.Artikel Artikelen
        {
            get { return App.Current.Administratie.Artikelen; }
        }

        public override void Init()
        {
            base.Init();
            Artikelen.ArtikelChanged += Artikelen_ArtikelChanged;
        }

        /// <summary>
        /// Every action and item set leads to the same full refresh; the arguments are not used.
        /// </summary>
        private void Artikelen_ArtikelChanged(Action action, ArtikelCollection items)
        {
            DataChanged();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Skipped once no administration is open, because the Artikelen property reads
            // App.Current.Administratie.
            if (App.Current.Administratie != null)
                Artikelen.ArtikelChanged -= Artikelen_ArtikelChanged;
            base.OnFormClosed(e);
        }

        protected override Node ProcessDef(Node def)
        {
            // An empty setting keeps the title of the definition.
            for (int i = 1; i < 11; i++)
            {
                string title = App.Current.Administratie.Settings.GetSetting("artextra" + i.ToString());
                if (title.Length > 0)
                {
                    // The union matches both the field and its fieldtitle, so a setting artextra3
                    // of "Colour" titles every node named extra3.
                    foreach (Node n in def.SelectNodes(".//field[@name='extra" + i.ToString() + "'] | .//fieldtitle[@name='extra" + i.ToString() + "']"))
                        n.SetAttribute("title", title);
                }
            }
            return def;
        }

        protected override void LoadGrid()
        {
            dataGrid1.SetData(Artikelen.LoadAll());
        }

        protected override BaseEntity SelectItem(int id)
        {
            CommonTypes.Entities.Artikel a = Artikelen.Select(id);
            // An unknown id gives null, not a clone.
            return a != null ? a.Clone() : null;
        }

        protected override BaseEntity CreateItem(int parentId)
        {
            return Artikelen.CreateEmptyItem();
        }

        protected override void FromDisplayString(BaseEntity item, string name, string value)
        {
            Artikelen.FromDisplayString((CommonTypes.Entities.Artikel)item, name, value);
        }

        protected override string Store(BaseEntity item)
        {
            CommonTypes.Entities.Artikel a = (CommonTypes.Entities.Artikel)item;
            // Store returns null when the article is saved, and otherwise the message to show; a
            // blank number is refused before any insert or update.
            if (a.Nummer == null || a.Nummer.Trim().Length == 0)
                return "Vul een artikelnummer in";
            // An ID above zero marks an existing article; any failed update or insert is reported
            // as a duplicate number.
            if ((a.ID > 0 ? Artikelen.Update(a) : Artikelen.Insert(a)).Success)
                return null;
            return "Artikel " + a.Nummer + " bestaat al";
        }

        protected override string DeleteItem(int id)
        {
            // The delete is marked as done by the user, and it is always reported as succeeding.
            Artikelen.Delete(id, DeletedBy.User);
            return null;
        }

        protected override BaseEntityCollection PrintData()
        {
            return Artikelen.LoadAll();
        }
    }
}
