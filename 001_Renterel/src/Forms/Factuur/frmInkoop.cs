/*
 * Drives the purchase invoice screen on top of the shared invoice form. Init lets the user pick a
 * creditor, and the overrides supply the creditor lookup, purchase prices and numbering.
 * Doorboeken stores the invoice and passes its ID to the article layer. WerkFactuur and the Dirty
 * flag are the state these methods share with the base form. Processing first pulls the grid into
 * WerkFactuur, then validates, asks for confirmation, marks the invoice processed, stores it and
 * only then updates the articles.
 */
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using Renterel.Forms.DebiteurCrediteur;
using static Renterel.BusinessLayer.RenterelObjects.Factuur;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// Purchase invoice (inkoopfactuur) of a creditor. Processing (cmdDoorboek) stores it and
    /// takes its article lines into the articles: purchase price and stock. No ledger entries are
    /// made. Numbers run on over all years (highest purchase invoice + 1).
    /// </summary>
    public class frmInkoop : frmFactuurBase
    {
        /// <summary>
        /// Outside the designer the form becomes an MDI child of the main window and restores its
        /// saved layout under its Name, so Name must be set before LoadState.
        /// </summary>
        public frmInkoop()
        {
            FactuurType = CommonTypes.FactuurType.Inkoop;
            Name = "frmInkoop";
            Text = "Inkoopfactuur";
            TemplateName = "inkoop";
            if (!DesignMode)
            {
                MdiParent = App.Current.MainForm;
                LoadState(Name);
                ApplyFormState();
            }
        }

        /// <summary>
        /// Loads a new purchase invoice and lets the user choose its creditor; false (the screen is
        /// closed) when no creditor was chosen.
        /// </summary>
        public new bool Init()
        {
            // Declared with new, this Init hides the base one: only calls through an frmInkoop
            // reference reach it. A false from Init2 ends setup before any creditor is asked for.
            if (!Init2())
                return false;
            dgFactuurLines.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            frmZoekCred zoek = new frmZoekCred();
            zoek.Init();
            DebCred cred = null;
            // Only a DebCred selection counts, and its code is looked up again through
            // SelectRelatie, so a deleted or non-creditor record still gives null and the screen
            // is not opened.
            if (zoek.ShowDialog(App.Current.MainForm) == DialogResult.OK && zoek.SelectedItem is DebCred)
                cred = SelectRelatie(((DebCred)zoek.SelectedItem).Code);
            // The search dialog is disposed whether or not a creditor was chosen.
            zoek.Dispose();
            if (cred == null)
                return false;
            SetRelatie(cred);
            // Dirty is cleared after the creditor is set, so a new invoice with only a creditor
            // does not trigger the unsaved-changes question on close.
            Dirty = false;
            return true;
        }

        protected override DebCred SelectRelatie(B36 code)
        {
            // A null code returns null without querying.
            if (code == null)
                return null;
            // A record matches only if it is not deleted, has exactly this code and is of creditor
            // type; the first match is returned, or null when there is none.
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, code.Value, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)DebCredType.Crediteur, ClauseMatchType.Equals));
            DebCredCollection coll = App.Current.Administratie.DebCred.Select(q, 1);
            return coll.Count > 0 ? coll[0] : null;
        }

        protected override Money ArtikelPrijs(CommonTypes.Entities.Artikel a)
        {
            // Article lines on a purchase invoice are priced at the article's purchase price.
            return a.InkoopPrijs;
        }

        protected override void SetNummer()
        {
            // A number is drawn only while the invoice has none (0), so a loaded or
            // user-renumbered invoice keeps its number; the header field is updated so the screen
            // shows it.
            if (WerkFactuur.Nummer == 0)
            {
                WerkFactuur.Nummer = App.Current.Administratie.Facturen.GetInkoopVolgNr(App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
                epFactuurHdr.SetFieldValue("nummer", WerkFactuur.Nummer);
            }
        }

        protected override void WijzigFactuurNummer()
        {
            dlgFactuurNummer dlg = new dlgFactuurNummer();
            dlg.txtFactuurNummer.Text = epFactuurHdr.GetFieldValue("nummer");
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // Only a positive number replaces the current one: "125" sets 125, while an entry
                // that converts to 0 or less leaves both the field and WerkFactuur unchanged.
                int nummer = dlg.txtFactuurNummer.Text.StringToInt();
                if (nummer > 0)
                {
                    epFactuurHdr.SetFieldValue("nummer", nummer);
                    WerkFactuur.Nummer = nummer;
                }
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Purchase numbers have no counter or check in the business layer.
        /// </summary>
        protected override bool CheckFactuurNummer(FactuurNummerMode fnm, bool final)
        {
            return true;
        }

        protected override void ClosingAction(FormClosingEventArgs e)
        {
            // The question is asked only for a loaded invoice with unsaved changes; No, the
            // default button, cancels closing and leaves the screen registered.
            if (WerkFactuur != null && Dirty)
            {
                if (App.Current.ShowMessage("Inkoopfactuur is nog niet opgeslagen. Scherm sluiten?", "Inkoopfactuur", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, this) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // A new key equal to the registered one removes this screen from the form manager.
            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.Inkoop));
        }

        protected override bool CheckFactuurVelden()
        {
            // Base checks run first; the later checks run in the order date, creditor, lines, and
            // each shows its own message and stops at the first failure.
            if (!base.CheckFactuurVelden())
                return false;
            if (WerkFactuur.Datum == null)
            {
                App.Current.ShowMessage("Geen factuurdatum ingevoerd", "Verwerken", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                return false;
            }
            // The creditor is looked up again at processing time, so one deleted after the invoice
            // was started blocks processing.
            if (SelectRelatie(WerkFactuur.Debiteur.Code) == null)
            {
                App.Current.ShowMessage("Crediteur nummer bestaat niet", "Verwerken", MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
                return false;
            }
            if (WerkFactuur.Regels.Count == 0)
            {
                App.Current.ShowMessage("Inkoopfactuur heeft geen regels.", "Verwerken", MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the invoice as processed and updates the articles once; a processed invoice is not
        /// processed again, since that would add its stock twice.
        /// </summary>
        protected override void Doorboeken()
        {
            // An invoice with Doorgeboekt above 0 is refused before any data is read from the
            // grid.
            if (WerkFactuur.Doorgeboekt > 0)
            {
                App.Current.ShowMessage("Deze inkoopfactuur is al verwerkt.", "Verwerken", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                return;
            }
            // Grid edits are copied into WerkFactuur first so the checks below see the lines as
            // they are on screen.
            GetEditgridData();
            WerkFactuur.Type = FactuurType;
            if (!CheckFactuurVelden())
                return;
            if (App.Current.ShowMessage("Inkoopfactuur verwerken? Inkoopprijs en voorraad van de artikelen worden bijgewerkt.", "Verwerken", MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) != DialogResult.Yes)
                return;
            Cursor oldCursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                // Year and processed flag are set before the store, so they are saved with the
                // invoice.
                WerkFactuur.Boekjaar = App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar;
                WerkFactuur.Doorgeboekt = 1;
                // ID 0 means the invoice has not been stored yet, so it is inserted; otherwise the
                // stored record is updated.
                if (WerkFactuur.ID == 0)
                    App.Current.Administratie.Facturen.Insert(WerkFactuur);
                else
                    App.Current.Administratie.Facturen.Update(WerkFactuur);
                // The articles are updated from the invoice's ID only after the invoice is stored.
                App.Current.Administratie.Artikelen.VerwerkInkoopFactuur(WerkFactuur.ID);
                Dirty = false;
                FillFields(true);
            }
            catch (System.Exception ex)
            {
                // On a database error the flag goes back to 0, so the invoice can be processed
                // again.
                WerkFactuur.Doorgeboekt = 0;
                HandleDBError(ex);
            }
            // The cursor is restored after both the success path and the error path.
            App.Current.SetCursor(oldCursor);
        }
    }
}
