/*
 * Artikel dropdown textbox that loads its popup list on a background thread and reloads it
 * whenever the Artikelen collection raises ArtikelChanged. StartDynamicLoading waits for or aborts
 * a running load, points data at a fresh empty collection and starts ArtFill, which fills that
 * collection and then calls FillGrid. F7 or the search button opens frmZoekArtikel, and the chosen
 * article's Nummer becomes the text. The constructor subscribes to ArtikelChanged and Dispose
 * unsubscribes.
 */
using System;
using System.Threading;

using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using Renterel.BusinessLayer.RenterelObjects;
using MelriNor.Xml;
using Renterel.Forms.Artikel;

using System.Windows.Forms;

using Action = CommonTypes.Data.Action;
using Artikel = CommonTypes.Entities.Artikel;

namespace Renterel.Controls
{
    class TextboxDropdownArtikel : TextBoxDropdownGrid
    {
        public override string Key { get { return "artikelpopup"; } }

        private int uid;
        private Thread artFillThread;
        private bool bDynamicArtTreadRunning = false;

        public TextboxDropdownArtikel()
        {
            // App.Current.Administratie must be non-null when the control is constructed.
            App.Current.Administratie.Artikelen.ArtikelChanged += Artikelen_ArtikelChanged;
            SearchButton = true;
            Random rand = new Random();
            // Random.Next excludes the upper bound, so uid lies between 1 and 99998.
            uid = rand.Next(1, 99999);
        }

        #region Events
        void Artikelen_ArtikelChanged(Action action, ArtikelCollection items)
        {
            StartDynamicLoading();
        }

        protected override void StartDynamicLoading()
        {
            //Als er dynamisch gezocht wordt start een nieuwe zoekopdracht.
            if (bDynamicArtTreadRunning)
            {
                System.DateTime start = System.DateTime.UtcNow;
                // Polls every 100 ms for at most 5 seconds, about 50 checks; if the load is still
                // running after that, it is aborted and the flag is reset.
                while (bDynamicArtTreadRunning)
                {
                    if ((System.DateTime.UtcNow - start).TotalSeconds > 5.0) break;
                    Thread.Sleep(100);
                }

                if (bDynamicArtTreadRunning && artFillThread != null)
                {
                    artFillThread.Abort();
                    artFillThread = null;
                    bDynamicArtTreadRunning = false;
                }
            }

            ArtikelCollection target = new ArtikelCollection();
            // data points at the new, empty collection at once, so the grid sees no rows until
            // ArtFill fills it. The closure captures target, so each thread fills only the
            // collection made for its own load.
            data = target;

            // The delegate fills the collection created for this load.
            ThreadStart starter = delegate { ArtFill(target); };
            artFillThread = new Thread(starter);
            artFillThread.IsBackground = true;
            // Set before Start so that a call arriving immediately afterwards already sees a load
            // in progress.
            bDynamicArtTreadRunning = true;
            artFillThread.Start();
        }

        protected override void LoadData()
        {
            StartDynamicLoading();
        }

        protected override void InitializeGrid()
        {
            Document forms = App.Current.LoadSystemFormsXml();
            grid.Init(forms.SelectSingleNode("forms/form[@name='artikel']/gridpopup"));
        }

        protected override string GetCode(BaseEntity b)
        {
            return ((Artikel)b).Nummer.ToString();
        }

        protected override string GetFreeSearchText(BaseEntity b, int idx)
        {
            var desc = ((Artikel) b).Omschrijving;
            // A null description becomes empty text; idx is not used.
            return desc ?? "";
        }

        protected override void Dispose(bool disposing)
        {//Based on Dispose.Pattern
            if (disposing)
            {
                // Gebruikte disposable objects moeten ontgrendeld worden.
                if (App.Current.Administratie != null)
                {
                    App.Current.Administratie.Artikelen.ArtikelChanged -= new Renterel.BusinessLayer.RenterelObjects.ArtikelBase.ArtikelChangedHandler(Artikelen_ArtikelChanged);
                }

                if (artFillThread != null)
                {
                    artFillThread.Abort();
                }
            }

            base.Dispose(disposing);
        }

        public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.F7)
            {
                this.OpenSearchWindow();
                e.Handled = true;
                // Handled and SuppressKeyPress keep F7 from reaching the textbox or the base
                // handling.
                e.SuppressKeyPress = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnSearchClick()
        {
            this.OpenSearchWindow();
        }

        protected void OpenSearchWindow()
        {
            // SuppressLeaveEvent stays true the whole time the modal dialog is open.
            SuppressLeaveEvent = true;

            frmZoekArtikel frm = new frmZoekArtikel();
            frm.Init();
            if (frm.ShowDialog(this.FindForm()) == System.Windows.Forms.DialogResult.OK)
            {
                if (frm.SelectedItem != null)
                    this.Text = ((Artikel)frm.SelectedItem).Nummer.ToString();
                
                // SendKeys.Send does not wait, so the queued Tab is handled after the Focus call
                // below and moves focus past this box once a choice is made.
                System.Windows.Forms.SendKeys.Send("{TAB}");
            }

            SuppressLeaveEvent = false;

            //ensure focus
            Focus();
            frm.Dispose();
        }
        #endregion

        private void ArtFill(ArtikelCollection target)
        {
            bDynamicArtTreadRunning = true;
            ArtikelCollection artcoll = App.Current.Administratie.Artikelen.SelectForPopup();
            // Runs on the background thread. The flag is cleared before FillGrid, which is called
            // with an empty search text.
            target.Clear();
            target.Add(artcoll);
            bDynamicArtTreadRunning = false;

            FillGrid("");
        }
    }
}
