/*
 * Holds one boekstuk in memory as a list of Mutatie lines and writes it in one go. The header
 * panel (dagboek, date, number, description) and the line panel feed MaakRegel, which builds a
 * Mutatie from their display strings. RegelOpslaan checks that line with Controleer and puts it in
 * the list. Boeken copies the header onto every line, inserts or updates each one, then deletes
 * the IDs queued by line removal. The dirty flag marks unbooked changes: it blocks reloading or
 * renumbering from the header, and makes New and closing ask first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

namespace Renterel.Forms.Mutaties
{
    /// <summary>
    /// Boekingen invoeren: a boekstuk of a dagboek (KBG account, date, boekstuk number,
    /// description) with lines on tegenrekeningen (debtors F8, creditors F9, all accounts F7),
    /// each with amount, D/C, BTW and the extra field. Every line is one Mutatie with the dagboek
    /// as Rek (D/C is its side) and the line's account as Tgr, as the business layer books a
    /// cash receipt or a bank import. Boeken inserts, updates and deletes the lines; an existing
    /// boekstuk is opened again by its number.
    /// </summary>
    public class frmInvoerenMutatie : RenterelForm
    {
        private EditPanel epKop = new EditPanel();
        /// <summary>
        /// Panel for one line on a tegenrekening; read trimmed through Regel and cleared by
        /// LeegRegel.
        /// </summary>
        private EditPanel epRegel = new EditPanel();
        private Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        private Label lblTotaal = new Label { Size = new System.Drawing.Size(250, 26), TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        /// <summary>
        /// Working copy of the boekstuk's lines and the data behind the grid. Loaded lines keep
        /// their ID; new ones have ID 0.
        /// </summary>
        private List<Mutatie> regels = new List<Mutatie>();
        /// <summary>
        /// IDs of stored lines removed from the list; the next Boeken deletes them.
        /// </summary>
        private IntCollection verwijderd = new IntCollection();
        /// <summary>The line being changed, null for a new one.</summary>
        private Mutatie huidige;
        /// <summary>
        /// Set when a line is saved or removed; cleared when a boekstuk is started, loaded or
        /// booked.
        /// </summary>
        private bool dirty;
        /// <summary>invmutatiebtw: "i" amounts include BTW, "e" they exclude it.</summary>
        private string btwMode;
        /// <summary>
        /// The last BTW text this form filled in itself, emptied by LeegRegel. A BTW field still
        /// equal to it is recalculated when the amount changes.
        /// </summary>
        private string autoBtw = "";

        public frmInvoerenMutatie()
        {
            Name = "frmInvoerenMutatie";
            Text = "Boekingen invoeren";
            ClientSize = new System.Drawing.Size(860, 520);
            epKop.Dock = DockStyle.Top;
            epRegel.Dock = DockStyle.Top;
            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.FullRowSelect = true;
            dataGrid1.MultiSelect = false;

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft, WrapContents = false };
            buttons.Controls.Add(Knop("Sluiten", (s, e) => Close()));
            buttons.Controls.Add(Knop("Boeken", (s, e) => Boeken()));
            buttons.Controls.Add(Knop("Bestanden...", cmdFiles_Click));
            buttons.Controls.Add(Knop("Regel verwijderen", cmdDelete_Click));
            buttons.Controls.Add(Knop("Regel opslaan", (s, e) => RegelOpslaan()));
            buttons.Controls.Add(Knop("Nieuw boekstuk", cmdNew_Click));
            buttons.Controls.Add(lblTotaal);

            Controls.Add(dataGrid1);
            Controls.Add(epRegel);
            Controls.Add(epKop);
            Controls.Add(buttons);
            FormClosing += frmInvoerenMutatie_FormClosing;
            FormClosed += (s, e) => App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.InvoerenMutaties));
            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        /// <summary>
        /// Reads App.Current.Administratie again on every access.
        /// </summary>
        private Renterel.BusinessLayer.RenterelObjects.Administratie A
        {
            get { return App.Current.Administratie; }
        }

        public override void Init()
        {
            // Any value other than 'e' counts as amounts including BTW.
            btwMode = A.Settings.GetSetting("invmutatiebtw") == "e" ? "e" : "i";
            epKop.PanelDef = GetEditDef("mutatie", "kop");
            epKop.DrawPanel(this);
            Node regelDef = GetEditDef("mutatie", "regel");
            Node gridDef = GetGridDef("mutatie", "default");
            // The line panel and the grid get the same extra-field treatment, so the input and the
            // column appear or disappear together.
            ModifyDef(regelDef);
            ModifyDef(gridDef);
            if (btwMode == "e")
                regelDef.SetAttribute("fields/field[@name='absbedrag']", "title", "Bedrag excl. BTW");
            epRegel.PanelDef = regelDef;
            epRegel.DrawPanel(this);
            foreach (EditPanel ep in new EditPanel[] { epKop, epRegel })
            {
                // Each panel is made as tall as its first control plus 6 pixels; an empty panel
                // gets 6.
                ep.Height = (ep.Controls.Count > 0 ? ep.Controls[0].Height : 0) + 6;
                ep.EnableEdit(0, 0);
            }
            // The names next to the codes are only shown.
            foreach (Control c in Controls.Find("reknaam", true))
                c.TabStop = false;
            foreach (Control c in Controls.Find("tgrnaam", true))
                c.TabStop = false;

            dataGrid1.Init(gridDef);
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.MouseDoubleClick += (s, e) => RegelBewerken(e.Item);

            epKop.InputLeave += Kop_InputLeave;
            // Finishing the header moves focus to the tegenrekening; finishing a line saves it.
            epKop.EditPanelFinished += (s, e) => epRegel.SetFieldFocus("tgrnr");
            epRegel.InputLeave += Regel_InputLeave;
            epRegel.EditPanelFinished += (s, e) => RegelOpslaan();

            // The first KBG account goes into the header before the first boekstuk starts, so
            // VolgendBoekNr has a dagboek to number.
            Rekeningkaart kbg = A.Rekeningschema.GetFirstType(RekeningkaartType.KBG);
            if (kbg != null)
                epKop.SetFieldValue("reknr", kbg.Code);
            // Starts with the program date, formatted the way the program formats dates.
            NieuwBoekstuk(App.Current.BusinessLayer.GetProgramDate().ToString(App.Current.BusinessLayer.DataFormat));
        }

        /// <summary>
        /// The extra field only with setting mutshowextra, titled by mutextratitle.
        /// </summary>
        private void ModifyDef(Node def)
        {
            bool extra = Conversions.StringToBool(A.Settings.GetSetting("mutshowextra"));
            string title = A.Settings.GetSetting("mutextratitle");
            // Matches every element named extra, field or column alike. Without mutshowextra all
            // of them are removed; with an empty mutextratitle the default title stays.
            foreach (Node n in def.SelectNodes(".//*[@name='extra']"))
            {
                if (!extra)
                    n.Remove();
                else if (title.Length > 0 && n.Name == "field")
                    n.SetAttribute("title", title);
            }
        }

        #region boekstuk
        private string Kop(string name) { return epKop.GetFieldValue(name).Trim(); }
        private string Regel(string name) { return epRegel.GetFieldValue(name).Trim(); }

        /// <summary>
        /// Null while the header code is not a valid B36 value, including when it is empty.
        /// </summary>
        private B36 Dagboek
        {
            get { return B36.IsValid(Kop("reknr")) ? new B36(Kop("reknr")) : null; }
        }

        /// <summary>
        /// Clears lines and pending deletions without asking; callers ask first when dirty. The
        /// description is emptied, but the dagboek is kept.
        /// </summary>
        private void NieuwBoekstuk(string datum)
        {
            regels.Clear();
            verwijderd.Clear();
            dirty = false;
            epKop.SetFieldValue("datum", datum);
            epKop.SetFieldValue("description", "");
            epKop.SetFieldValue("boeknr", VolgendBoekNr());
            ToonKbg();
            LeegRegel();
            ToonRegels();
        }

        /// <summary>One past the highest boekstuk of the dagboek in the active boekjaar.</summary>
        private int VolgendBoekNr()
        {
            // Without a dagboek the number is 1.
            if (Dagboek == null)
                return 1;
            Query q = BoekstukQuery();
            q.OrderBy.Add(new OrderBy(ClauseEntity.BoekNr, Direction.Descending));
            // Sorted highest number first, so the first result decides: a highest number of 57
            // gives 58, and no lines give 1.
            MutatieCollection mc = A.Mutatie.Select(q, 1);
            return mc.Count > 0 ? mc[0].BoekNr + 1 : 1;
        }

        /// <summary>
        /// Callers make sure Dagboek is not null, since its Value is read here. Deleted lines and
        /// other boekjaren are left out.
        /// </summary>
        private Query BoekstukQuery()
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Rek, Dagboek.Value, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, A.Boekjaar.ActiefBoekjaar.Jaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            return q;
        }

        /// <summary>Opens the stored lines of the boekstuk in the header, if there are any.</summary>
        private void LaadBoekstuk()
        {
            int boeknr = Conversions.StringToInt(Kop("boeknr"));
            // An empty or non-numeric number reads as 0 and loads nothing.
            if (Dagboek == null || boeknr == 0)
                return;
            Query q = BoekstukQuery();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, boeknr, ClauseMatchType.Equals));
            // Ordered by ID, so lines show in the order they were stored. The header's date and
            // description come from the first line.
            q.OrderBy.Add(new OrderBy(ClauseEntity.ID));
            MutatieCollection mc = A.Mutatie.Select(q);
            // An unknown number empties the list but keeps the typed header, so a new boekstuk can
            // take that number.
            regels.Clear();
            verwijderd.Clear();
            foreach (Mutatie m in mc)
                regels.Add(m);
            if (regels.Count > 0)
            {
                epKop.SetFieldValue("datum", regels[0].Datum);
                epKop.SetFieldValue("description", regels[0].Description);
            }
            dirty = false;
            LeegRegel();
            ToonRegels();
        }

        private void ToonKbg()
        {
            // An unknown or invalid code shows an empty name.
            Rekeningkaart kbg = Dagboek == null ? null : A.Rekeningschema.Select(Dagboek);
            epKop.SetFieldValue("reknaam", kbg == null ? "" : kbg.Description);
        }

        private void Kop_InputLeave(EditPanel.EditPanelEventArgs e)
        {
            if (e.Name == "reknr")
            {
                ToonKbg();
                // A changed dagboek gets a new next number only while nothing has been typed or
                // loaded.
                if (!dirty && regels.Count == 0)
                    epKop.SetFieldValue("boeknr", VolgendBoekNr());
            }
            else if (e.Name == "boeknr" && !dirty)
            {
                // Loads only when the number differs from the loaded lines. While dirty the number
                // is not used to load at all, and Boeken later gives the typed number to every
                // line.
                int nr = Conversions.StringToInt(Kop("boeknr"));
                if (regels.Count == 0 || regels[0].BoekNr != nr)
                    LaadBoekstuk();
            }
        }

        private void ToonRegels()
        {
            // Totals by the sign of Bedrag. Lines of +100 and -40 show D 100 and C 40; the credit
            // is subtracted so it shows as positive.
            MutatieCollection mc = new MutatieCollection();
            Money debet = new Money(0), credit = new Money(0);
            foreach (Mutatie m in regels)
            {
                mc.Add(m);
                if (m.Bedrag.Value < 0)
                    credit -= m.Bedrag;
                else
                    debet += m.Bedrag;
            }
            dataGrid1.ClearCache();
            dataGrid1.SetData(mc);
            dataGrid1.Invalidate(true);
            lblTotaal.Text = "D " + debet.ToString(App.Current.BusinessLayer.DataFormat) + "  C " + credit.ToString(App.Current.BusinessLayer.DataFormat)
                + (dirty ? "  (niet geboekt)" : "");
        }
        #endregion

        #region regel
        private void LeegRegel()
        {
            // Ends any edit, so the next RegelOpslaan makes a new line.
            huidige = null;
            autoBtw = "";
            epRegel.ClearForm();
        }

        private void RegelBewerken(VirtualListItem item)
        {
            // A double-click that hits no item does nothing.
            Mutatie m = item == null ? null : item.Data as Mutatie;
            if (m == null)
                return;
            huidige = m;
            Money btw = m.AbsBtw ?? new Money(0, m.Bedrag.Code);
            // In excluding mode the stored gross amount is shown net: AbsBedrag 121 with AbsBtw 21
            // shows 100. This mirrors how MaakRegel adds the BTW back.
            Money bedrag = btwMode == "e" ? m.AbsBedrag - btw : m.AbsBedrag;
            epRegel.SetFieldValue("tgrnr", m.TgrNr);
            epRegel.SetFieldValue("tgrnaam", m.Tgr == null ? "" : m.Tgr.Description);
            epRegel.SetFieldValue("description", m.Description);
            epRegel.SetFieldValue("absbedrag", bedrag);
            epRegel.SetFieldValue("dc", m.DC.ToString());
            epRegel.SetFieldValue("absbtw", btw);
            epRegel.SetFieldValue("extra", m.Extra);
            // Treats the loaded BTW as automatic, so a change of amount recalculates it unless the
            // user edits the BTW first.
            autoBtw = Regel("absbtw");
            epRegel.SetFieldFocus("tgrnr");
        }

        /// <summary>
        /// Proposals of the business layer: after the account the description, D/C and (for an
        /// open invoice) the amount; after the amount the BTW of the account's BTW group.
        /// </summary>
        private void Regel_InputLeave(EditPanel.EditPanelEventArgs e)
        {
            // Only leaving the account or the amount field triggers proposals.
            if (e.Name != "tgrnr" && e.Name != "absbedrag")
                return;
            // A throwaway line built from the panels; it never goes into the list.
            Mutatie m = MaakRegel(A.Mutatie.CreateEmptyItem(A.Boekjaar.ActiefBoekjaar.Jaar));
            if (e.Name == "tgrnr")
            {
                epRegel.SetFieldValue("tgrnaam", m.Tgr == null ? "" : m.Tgr.Description);
                // No proposals are made without a known dagboek and account.
                if (m.Rek == null || m.Tgr == null)
                    return;
                // Each proposal only fills an empty field; the description is also skipped when
                // NoDefaultDescription is set.
                if (Regel("description").Length == 0 && !App.Current.NoDefaultDescription)
                    epRegel.SetFieldValue("description", A.Mutatie.GetDefaultValue(m, "description", m.Boekjaar, A.AdminValuta, btwMode));
                if (Regel("dc").Length == 0)
                    epRegel.SetFieldValue("dc", A.Mutatie.GetDefaultValue(m, "dc", m.Boekjaar, A.AdminValuta, btwMode));
                // An amount is proposed only for lines of type Factuur.
                if (Regel("absbedrag").Length == 0 && m.Type == MutatieType.Factuur)
                    epRegel.SetFieldValue("absbedrag", A.Mutatie.GetDefaultValue(m, "absbedrag", m.Boekjaar, A.AdminValuta, btwMode));
            }
            else if (Regel("absbtw") == autoBtw)
            {
                // A BTW amount typed by hand is kept.
                autoBtw = Bereken(m, A.StringToMoney(Regel("absbedrag"), A.AdminValuta)).ToString(App.Current.BusinessLayer.DataFormat);
                epRegel.SetFieldValue("absbtw", autoBtw);
            }
        }

        /// <summary>BTW of the account's group on an amount including or excluding it.</summary>
        private Money Bereken(Mutatie m, Money bedrag)
        {
            // The percentage comes from the business layer for the line's account.
            decimal pct = A.Mutatie.GetBTWPercentage(m);
            // Excluding BTW, 100 at 21% gives 21. Including BTW, 121 at 21% gives 121 * 21 / 121 =
            // 21. The result is made positive and rounded.
            Money btw = btwMode == "e" ? bedrag * pct / 100M : bedrag * pct / (100M + pct);
            return new Money(Math.Abs(btw.Value), bedrag.Code).Round();
        }

        /// <summary>Fills m from the header and the line, the way the business layer reads them.</summary>
        private Mutatie MaakRegel(Mutatie m)
        {
            // Every field is read in the administration currency.
            string valuta = A.AdminValuta;
            A.Mutatie.FromDisplayString(m, "reknr", Kop("reknr"), valuta);
            A.Mutatie.FromDisplayString(m, "tgrnr", Regel("tgrnr"), valuta);
            A.Mutatie.FromDisplayString(m, "datum", Kop("datum"), valuta);
            A.Mutatie.FromDisplayString(m, "boeknr", Kop("boeknr"), valuta);
            // A line without its own description takes the header's.
            A.Mutatie.FromDisplayString(m, "description", Regel("description").Length > 0 ? Regel("description") : Kop("description"), valuta);
            A.Mutatie.FromDisplayString(m, "extra", Regel("extra"), valuta);
            Money bedrag = A.StringToMoney(Regel("absbedrag"), valuta);
            // An empty BTW field is calculated. Any typed value, zero included, is used as is.
            Money btw = Regel("absbtw").Length > 0 ? A.StringToMoney(Regel("absbtw"), valuta) : Bereken(m, bedrag);
            // AbsBedrag is kept including BTW, so in excluding mode a typed 100 with 21 BTW
            // becomes 121.
            if (btwMode == "e")
                bedrag = bedrag + btw;
            // Only the absolute value is stored here; D/C is read from its own field right after.
            m.AbsBedrag = new Money(Math.Abs(bedrag.Value), bedrag.Code);
            A.Mutatie.FromDisplayString(m, "dc", Regel("dc"), valuta);
            m.AbsBtw = btw;
            return m;
        }

        private void RegelOpslaan()
        {
            // An empty account on a new line is ignored, so moving on past an empty line does
            // nothing.
            if (Regel("tgrnr").Length == 0 && huidige == null)
                return;
            Mutatie m = MaakRegel(huidige ?? A.Mutatie.CreateEmptyItem(A.Boekjaar.ActiefBoekjaar.Jaar));
            // A failed check leaves the panel as it is so the user can correct it.
            if (!Controleer(m))
                return;
            // An edited line is huidige, filled in place by MaakRegel and already in the list, so
            // only a new line is added.
            if (huidige == null)
                regels.Add(m);
            dirty = true;
            LeegRegel();
            ToonRegels();
            epRegel.SetFieldFocus("tgrnr");
        }

        private bool Controleer(Mutatie m)
        {
            string msg;
            // Checks run in this order and only the first failure is reported. The date is checked
            // on the header text; the rest is checked on the built line.
            if (Conversions.StringToDate(Kop("datum"), App.Current.BusinessLayer.DataFormat.DateFormat) == null)
                msg = "Ongeldige datum";
            else if (m.BoekNr == 0)
                msg = "Vul een boekstuknummer in";
            else if (m.Rek == null)
                msg = "Dagboek " + Kop("reknr") + " bestaat niet";
            else if (m.Tgr == null)
                msg = "Tegenrekening " + Regel("tgrnr") + " bestaat niet";
            else if (m.RekNr == m.TgrNr)
                msg = "Tegenrekening mag niet gelijk zijn aan het dagboek";
            else if (m.Bedrag.Value == 0)
                msg = "Vul een bedrag in";
            else if (App.Current.DemoMode && !App.Current.CheckDemoDatum(m.Datum.Value))
            {
                // In demo mode only dates inside the demo range pass, with a message of their own.
                App.Current.ShowErrorMessage("Dit is een demoversie. Alleen datums tussen " + App.Current.DemoDatumStart.ToString("dd-MM-yyyy") + " en " + App.Current.DemoDatumEnd.ToString("dd-MM-yyyy") + " zijn toegestaan.", "Demoversie", MessageBoxIcon.Asterisk, this);
                return false;
            }
            else
                return true;
            App.Current.ShowMessage(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
            return false;
        }
        #endregion

        #region boeken
        /// <summary>
        /// Stores the boekstuk; header changes go to every line. False when something was refused.
        /// </summary>
        private bool Boeken()
        {
            // A line still in the edit panel is first saved through RegelOpslaan.
            if (Regel("tgrnr").Length > 0)
                RegelOpslaan();
            // Nothing to store counts as success, so closing goes ahead.
            if (regels.Count == 0 && verwijderd.Count == 0)
                return true;
            // A locked active boekjaar refuses the whole boekstuk before anything is written.
            if (A.Boekjaar.ActiefBoekjaar.Lock)
            {
                App.Current.ShowMessage("Boekjaar " + A.Boekjaar.ActiefBoekjaar.Jaar + " is geblokkeerd!", Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, this);
                return false;
            }
            // The current header is copied onto every line first, so a changed dagboek, date or
            // number applies to all of them. The first line that fails Controleer stops the
            // booking before any write.
            foreach (Mutatie m in regels)
            {
                A.Mutatie.FromDisplayString(m, "reknr", Kop("reknr"), A.AdminValuta);
                A.Mutatie.FromDisplayString(m, "datum", Kop("datum"), A.AdminValuta);
                A.Mutatie.FromDisplayString(m, "boeknr", Kop("boeknr"), A.AdminValuta);
                if (!Controleer(m))
                    return false;
            }
            Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                foreach (Mutatie m in regels)
                {
                    // ID 0 marks a line that has not been stored yet.
                    TransactionResult tr = m.ID == 0 ? A.Mutatie.Insert(m) : A.Mutatie.Update(m);
                    // Stops at the first refused line. Lines earlier in the list have already been
                    // written, and the form keeps all lines and the dirty flag.
                    if (!tr.Success)
                    {
                        App.Current.SetCursor(cursor);
                        App.Current.ShowMessage("Regel " + m.TgrNr + " " + m.Description + " is niet geboekt", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                        return false;
                    }
                }
                // Removed stored lines are deleted only after every line in the list has been
                // written.
                if (verwijderd.Count > 0)
                    A.Mutatie.Delete(verwijderd, DeletedBy.User);
            }
            catch (Exception ex)
            {
                App.Current.SetCursor(cursor);
                HandleDBError(ex);
                return false;
            }
            App.Current.SetCursor(cursor);
            // After booking, a fresh boekstuk starts with the same date and the next number.
            NieuwBoekstuk(Kop("datum"));
            epKop.SetFieldFocus("boeknr");
            return true;
        }

        private void cmdNew_Click(object sender, EventArgs e)
        {
            // Asks only when there are unbooked changes, with No as the default.
            if (!dirty || App.Current.ShowMessage("De regels zijn nog niet geboekt. Toch een nieuw boekstuk beginnen?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, this) == DialogResult.Yes)
                NieuwBoekstuk(Kop("datum"));
        }

        private Mutatie GekozenRegel()
        {
            // Falls back to the line in the edit panel when the grid has no single selection.
            return dataGrid1.SelectedItems.Count == 1 ? dataGrid1.SelectedItems[0].Data as Mutatie : huidige;
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            Mutatie m = GekozenRegel();
            if (m == null)
                return;
            regels.Remove(m);
            // Only stored lines need deleting at Boeken; a new line simply leaves the list.
            if (m.ID > 0)
                verwijderd.Add(m.ID);
            dirty = true;
            LeegRegel();
            ToonRegels();
        }

        /// <summary>Files attached to a booked line (frmMutFiles stores them on the Mutatie).</summary>
        private void cmdFiles_Click(object sender, EventArgs e)
        {
            Mutatie m = GekozenRegel();
            // Files need a stored line, because the line is looked up by its ID.
            if (m == null || m.ID == 0)
            {
                App.Current.ShowMessage("Kies een geboekte regel", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                return;
            }
            frmMutFiles frm = new frmMutFiles();
            // The dialog works on a fresh copy from the database; if that is gone, nothing opens.
            frm.Mutatie = A.Mutatie.Select(m.ID);
            if (frm.Mutatie == null)
                return;
            frm.Init();
            frm.ShowDialog(this);
            // The list was saved on the stored entry; the line here must not write back the old one.
            m.MutatieFiles = frm.Mutatie.MutatieFiles;
            frm.Dispose();
        }

        private void frmInvoerenMutatie_FormClosing(object sender, FormClosingEventArgs e)
        {
            // No question is asked when nothing has changed or the administration is already
            // unloaded.
            if (!dirty || App.Current.Administratie == null)
                return;
            // Yes books the lines and keeps the form open if booking fails. No closes and drops
            // the lines. Cancel keeps the form open.
            switch (App.Current.ShowMessage("De regels zijn nog niet geboekt. Nu boeken?", Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, this))
            {
                case DialogResult.Yes: e.Cancel = !Boeken(); break;
                case DialogResult.Cancel: e.Cancel = true; break;
            }
        }
        #endregion
    }
}
