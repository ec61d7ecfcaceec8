/*
 * Lets the user check and post the bank lines of one configuration. Init imports the file and
 * marks lines as skipped. Koppel then matches every line to a rule and has MaakMutatie build its
 * journal entry, storing a message per RegelNr in meldingen. ToonRegels filters and counts the
 * lines, and the virtual columns show the rule, the entry fields and the message. Every change,
 * such as a skip toggle or an edited rule, reruns Koppel, which restarts the TempVolgNr counters
 * from the stored Volgnr values. Doorboeken refuses to post while any unskipped line has a
 * message, then posts and writes the counters and the last line back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Xml;
using Renterel.BusinessLayer.Report;

namespace Renterel.Forms.Telebankieren
{
    /// <summary>
    /// The lines of the bank file of one configuration (frmImport sets BankSettings). The first
    /// rule that fits a line books it: the ledger account that the configuration maps the bank
    /// account to, against the rule's account, with the rule's boeknummer, description and extra
    /// field, in which [codes] of the bank line are filled in and [volgnummer] takes the next
    /// sequence number (the rule's own when it has one, else the configuration's). Lines up to the
    /// last one posted before start skipped. Doorboeken posts the other lines and keeps the
    /// sequence numbers and the last line posted.
    /// </summary>
    public class frmImportMuts : RenterelForm
    {
        /// <summary>
        /// Must be set before Init, which reads its Name, FileType and Last.
        /// </summary>
        public CommonTypes.Entities.BankSettings BankSettings;
        /// <summary>
        /// Replaced by the imported collection in Init.
        /// </summary>
        private BankMutatieCollection bms = new BankMutatieCollection();
        /// <summary>Why a line cannot be booked, by RegelNr; empty when it can.</summary>
        private Dictionary<int, string> meldingen = new Dictionary<int, string>();
        private Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        private TextBox txtZoek = new TextBox { Width = 200 };
        private Label lblStatus = new Label { AutoSize = true, Padding = new Padding(0, 8, 20, 0) };

        public frmImportMuts()
        {
            Name = "frmImportMuts";
            Text = "Telebankieren mutaties";
            ClientSize = new System.Drawing.Size(900, 480);
            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.FullRowSelect = true;
            dataGrid1.MultiSelect = false;

            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 30 };
            top.Controls.Add(new Label { Text = "Zoeken", AutoSize = true, Padding = new Padding(0, 6, 0, 0) });
            top.Controls.Add(txtZoek);
            // Searching only changes which lines are shown; it does not match them again.
            txtZoek.TextChanged += (s, e) => ToonRegels();

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(Knop("Sluiten", (s, e) => Close()));
            buttons.Controls.Add(Knop("Doorboeken", cmdBoeken_Click));
            buttons.Controls.Add(Knop("Overslaan aan/uit", cmdSkip_Click));
            buttons.Controls.Add(Knop("Regel bewerken", (s, e) => RegelBewerken()));
            // The status label sits left of the buttons because the panel flows right to left.
            buttons.Controls.Add(lblStatus);
            Controls.Add(dataGrid1);
            Controls.Add(top);
            Controls.Add(buttons);

            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        public override void Init()
        {
            // BankSettings must already be set at this point.
            Text = "Telebankieren mutaties - " + BankSettings.Name;
            dataGrid1.Init(GetGridDef("tbimport", "default"));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.RetrieveVirtualColumn += dataGrid1_RetrieveVirtualColumn;
            dataGrid1.MouseDoubleClick += (s, e) => RegelBewerken();

            Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                // Any exception while reading is logged and becomes FileError, so the user gets
                // the file-type message.
                bms = App.Current.Administratie.Telebankieren.Import.ImportBankMutaties(BankSettings);
            }
            catch (Exception ex)
            {
                App.Current.WriteErrorLog(ex);
                bms = new BankMutatieCollection { Status = BankMutatie.BankMutatiesStatus.FileError };
            }
            App.Current.SetCursor(cursor);

            // FileEmpty gets its own message; every other status other than FileRead gets the
            // file-type message.
            if (bms.Status != BankMutatie.BankMutatiesStatus.FileRead)
            {
                App.Current.ShowMessage(bms.Status == BankMutatie.BankMutatiesStatus.FileEmpty ? "Er staan geen mutaties in het bestand"
                    : "Het bestand kan niet gelezen worden als bestand type " + BankSettings.FileType, "Telebankieren import", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, null);
                // Close is deferred to Shown because Init runs before the window is visible.
                Shown += (s, e) => Close();
                return;
            }

            // Lines up to the last one posted from this configuration, and lines dated before
            // it, were imported before.
            Node last = BankSettings.Last.Root;
            System.DateTime datum = Conversions.FromXmlDate(last.GetText("datum"));
            // tot is the index of the last line whose hash matches the stored one; with several
            // matches the last wins. It stays -1 when no hash is stored or nothing matches.
            int tot = -1;
            for (int i = 0; i < bms.Count; i++)
                if (last.GetText("hash").Length > 0 && bms[i].GetHash() == last.GetText("hash"))
                    tot = i;
            for (int i = 0; i < bms.Count; i++)
                bms[i].Skip = i <= tot || bms[i].ValutaDatum.Value < datum;
            Koppel();
        }

        /// <summary>
        /// Matches every line with the rules again and makes its journal entry; the sequence
        /// numbers restart, so they follow the lines that are not skipped.
        /// </summary>
        private void Koppel()
        {
            // Rules are read again on every call, so rules just edited are included.
            CriteriaCollection regels = App.Current.Administratie.Criteria.SelectAll();
            // Counters restart from the stored values. For example, with Volgnr 12, the first two
            // lines that ask for a number get 13 and 14, and after a skip toggle the numbering
            // starts again at 13.
            foreach (Criteria cr in regels)
                cr.TempVolgNr = cr.Volgnr;
            BankSettings.TempVolgNr = BankSettings.Volgnr;
            // Skipped lines get no entry in meldingen, so every reader checks Skip before indexing
            // it.
            meldingen.Clear();
            foreach (BankMutatie bm in bms)
            {
                bm.RenterelMutaties = new MutatieCollection();
                // Regel is set for skipped lines too, so their rule column still shows.
                bm.Regel = regels.Find(bm);
                if (!bm.Skip)
                    meldingen[bm.RegelNr] = MaakMutatie(bm);
            }
            ToonRegels();
        }

        private static string Normaal(string rekNr)
        {
            // Leading zeros are stripped and letters upper-cased after NormalizeRekNr, so "0012ab"
            // and "12AB" compare equal.
            return BankMutatie.NormalizeRekNr(rekNr).TrimStart('0').ToUpperInvariant();
        }

        /// <summary>
        /// Adds the entry of a line to its RenterelMutaties; returns why it cannot be posted, or "".
        /// </summary>
        private string MaakMutatie(BankMutatie bm)
        {
            var A = App.Current.Administratie;
            if (bm.Regel == null)
                return "Geen regel";
            string rek = null;
            // The loop does not stop at a match, so the last mapping that fits wins. A null bm.Rek
            // never matches.
            foreach (Node n in BankSettings.Rek.Root.SelectNodes("mapping"))
                if (bm.Rek != null && Normaal(n.GetAttribute("rek")) == Normaal(bm.Rek))
                    rek = n.GetAttribute("mut");
            if (rek == null)
                return "Geen rekeningkaart voor bankrekening " + bm.Rek;

            Node v = bm.Regel.Values.Root;
            // volgnr is shared by the closure: 0 means not yet taken, so every field of this line
            // that asks for [volgnummer] gets the same number.
            int volgnr = 0;
            Func<string, string> vul = t =>
            {
                // One sequence number per line, taken only when a field asks for it.
                if (t.Contains("[volgnummer]"))
                {
                    if (volgnr == 0)
                        volgnr = bm.Regel.Volgnr > 0 ? ++bm.Regel.TempVolgNr : ++BankSettings.TempVolgNr;
                    t = t.Replace("[volgnummer]", volgnr.ToString(CultureInfo.InvariantCulture));
                }
                // After the [codes] are filled in, line breaks become spaces and the result is
                // trimmed.
                return ConditionParser2.ParseCodes(t, bm, App.Current.BusinessLayer.DataFormat).ToString().Replace("\r\n", " ").Trim();
            };

            Mutatie m = A.Mutatie.CreateEmptyItem(A.Boekjaar.ActiefBoekjaar.Jaar);
            m.RekNr = new B36(rek);
            string tgr = vul(v.GetText("tgr"));
            // An empty tgr result leaves TgrNr null, and then no invoice matching is tried.
            m.TgrNr = tgr.Length > 0 ? new B36(tgr) : null;
            m.Datum = bm.ValutaDatum;
            m.AfschriftNr = bm.VolgNr;
            m.Bedrag = new Money(bm.Bedrag.Value, A.AdminValuta);
            bm.RenterelMutaties.Add(m);

            // A payment from or to a debtor or creditor takes the number of the open invoice it
            // pays: the number found in the bank description, or the invoice of the same amount.
            bool opDesc = Conversions.StringToBool(v.GetText("matchdesc")), opBedrag = Conversions.StringToBool(v.GetText("matchbedrag"));
            // The card is only looked up when one of the matching options is on.
            Rekeningkaart kaart = m.TgrNr != null && (opDesc || opBedrag) ? A.Rekeningschema.Select(m.TgrNr) : null;
            if (kaart != null && (kaart.Type == RekeningkaartType.Debiteur || kaart.Type == RekeningkaartType.Crediteur))
            {
                foreach (Mutatie f in A.Mutatie.GetOpenstaandePosten(m.TgrNr, m.Boekjaar))
                {
                    // The first open item that fits wins. The \b word bounds mean boeknr 12
                    // matches "nota 12" but not "123". Amounts are compared as absolute values.
                    if ((opDesc && bm.Description != null && Regex.IsMatch(bm.Description, @"\b" + f.BoekNr.ToString(CultureInfo.InvariantCulture) + @"\b"))
                        || (opBedrag && Math.Abs(A.Mutatie.GetOpenstaandFactuurBedrag(m.TgrNr, f.BoekNr, m.Boekjaar).Value) == Math.Abs(bm.Bedrag.Value)))
                    {
                        m.BoekNr = f.BoekNr;
                        break;
                    }
                }
            }
            // The rule's boeknr field is used only when no invoice was matched.
            if (m.BoekNr == 0)
                m.BoekNr = Conversions.StringToInt(vul(v.GetText("boeknr")));

            string desc = v.GetText("description");
            // The description comes from the rule first, then the telebankierendesc setting, then
            // the bank description.
            if (desc.Length == 0)
                desc = A.Settings.GetSetting("telebankierendesc");
            m.Description = desc.Length > 0 ? vul(desc) : (bm.Description ?? "").Replace("\r\n", " ");
            m.Extra = vul(v.GetText("mutextra"));

            string fout;
            // fout holds the reason when the check fails, and it is trimmed before it is returned.
            bool ok = A.Mutatie.CheckTBMutCorrect(m, out fout);
            // The bank amount includes the BTW of the account's group.
            decimal pct = A.Mutatie.GetBTWPercentage(m);
            // For example, an amount of -121 at 21 percent gives 121 × 21 / 121 = 21.00. A
            // percentage of 0 gives 0. This is worked out even when the check failed.
            m.AbsBtw = new Money(Math.Abs(m.Bedrag.Value) * pct / (100M + pct), m.Bedrag.Code).Round();
            return ok ? "" : fout.Trim();
        }

        private void ToonRegels()
        {
            // The selection is remembered so it can be put back after the grid is given new data.
            BankMutatie sel = Selected();
            BankMutatieCollection shown = new BankMutatieCollection();
            int skip = 0, fout = 0;
            foreach (BankMutatie bm in bms)
            {
                // The counts cover all lines, not only the ones shown.
                if (txtZoek.Text.Length == 0 || bm.FindText(txtZoek.Text, App.Current.BusinessLayer.DataFormat))
                    shown.Add(bm);
                if (bm.Skip)
                    skip++;
                else if (meldingen[bm.RegelNr].Length > 0)
                    fout++;
            }
            lblStatus.Text = string.Format("{0} regels, {1} overgeslagen, {2} niet te boeken", bms.Count, skip, fout);
            dataGrid1.ClearCache();
            dataGrid1.SetData(shown);
            // A selected line that is now filtered out leaves nothing selected.
            VirtualListItem li = sel != null ? dataGrid1.FindID(sel.ID) : null;
            if (li != null)
            {
                dataGrid1.SetSelectedIndex(li.ListIndex);
                dataGrid1.EnsureVisible(li.ListIndex);
            }
            dataGrid1.Invalidate(true);
        }

        private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
        {
            BankMutatie bm = e.Row.Data as BankMutatie;
            if (bm == null)
                return;
            // Only the first entry of a line feeds these columns.
            Mutatie m = bm.RenterelMutaties.Count > 0 ? bm.RenterelMutaties[0] : null;
            // Columns not named below keep the value they already had.
            object val = e.Column.Value;
            switch (e.ColumnHeader.Name)
            {
                case "regel": val = bm.Regel != null ? bm.Regel.Name : ""; break;
                case "mut.tgrnr": val = m != null && m.TgrNr != null ? m.TgrNr.ToString() : ""; break;
                case "mut.boeknr": val = m != null && m.BoekNr != 0 ? m.BoekNr.ToString(CultureInfo.InvariantCulture) : ""; break;
                case "mut.description": val = m != null ? m.Description : ""; break;
                case "melding": val = bm.Skip ? "Overslaan" : meldingen[bm.RegelNr]; break;
            }
            e.Column = new VirtualListItemColumn(val, null);
        }

        private BankMutatie Selected()
        {
            return dataGrid1.SelectedItems.Count == 1 ? dataGrid1.SelectedItems[0].Data as BankMutatie : null;
        }

        /// <summary>
        /// Edits the rule of the line, or makes one from it; all lines are matched again after.
        /// </summary>
        private void RegelBewerken()
        {
            // With no selected line nothing opens.
            BankMutatie bm = Selected();
            if (bm == null)
                return;
            frmCriteriaEdit frm = new frmCriteriaEdit();
            frm.Init(bm);
            // Only OK matches the lines again; Cancel leaves matches and numbers as they were.
            if (frm.ShowDialog(this) == DialogResult.OK)
                Koppel();
            frm.Dispose();
        }

        private void cmdSkip_Click(object sender, EventArgs e)
        {
            BankMutatie bm = Selected();
            if (bm == null)
                return;
            bm.Skip = !bm.Skip;
            // Toggling skip renumbers all lines, because sequence numbers follow only unskipped
            // lines.
            Koppel();
        }

        private void cmdBoeken_Click(object sender, EventArgs e)
        {
            var A = App.Current.Administratie;
            int aantal = 0;
            BankMutatie laatste = null;
            // All lines are checked before anything is posted: the first line with a message or a
            // date outside the demo range stops with a message. laatste ends as the last unskipped
            // line in file order.
            foreach (BankMutatie bm in bms)
            {
                if (bm.Skip)
                    continue;
                if (meldingen[bm.RegelNr].Length > 0)
                {
                    App.Current.ShowMessage("Regel " + bm.RegelNr.ToString(CultureInfo.InvariantCulture) + ": " + meldingen[bm.RegelNr] + "\r\nBewerk de regel of sla hem over."
                        , Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                    return;
                }
                if (App.Current.DemoMode && !App.Current.CheckDemoDatum(bm.ValutaDatum.Value))
                {
                    App.Current.ShowErrorMessage("Dit is een demoversie. Alleen datums tussen " + App.Current.DemoDatumStart.ToString("dd-MM-yyyy") + " en " + App.Current.DemoDatumEnd.ToString("dd-MM-yyyy") + " zijn toegestaan.", "Demoversie", MessageBoxIcon.Asterisk, this);
                    return;
                }
                aantal++;
                laatste = bm;
            }
            if (aantal == 0)
            {
                App.Current.ShowMessage("Er zijn geen regels om door te boeken", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                return;
            }
            // Posting needs an explicit Yes, and the prompt names the active boekjaar.
            if (App.Current.ShowMessage(aantal.ToString(CultureInfo.InvariantCulture) + " regels doorboeken in boekjaar " + A.Boekjaar.ActiefBoekjaar.Jaar.ToString(CultureInfo.InvariantCulture) + "?"
                , Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) != DialogResult.Yes)
                return;

            Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                A.Mutatie.BankMutatiesDoorboeken(bms);
                // The counters saved are the ones from the last Koppel, which are also the numbers
                // the posted entries carry.
                BankSettings.Volgnr = BankSettings.TempVolgNr;
                // Last is replaced with the date, name and hash of laatste, which Init uses next
                // time to skip lines already imported.
                BankSettings.Last = new Document("<last/>");
                BankSettings.Last.Root.SetText("datum", Conversions.ToXmlDate(laatste.ValutaDatum.Value));
                BankSettings.Last.Root.SetText("naam", laatste.TgrNaam ?? "");
                BankSettings.Last.Root.SetText("hash", laatste.GetHash());
                A.BankSettings.Update(BankSettings);
                foreach (Criteria cr in bms.Criteria)
                {
                    // Only rules whose counter moved are written back.
                    if (cr.TempVolgNr != cr.Volgnr)
                    {
                        cr.Volgnr = cr.TempVolgNr;
                        A.Criteria.Update(cr);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an error the cursor is restored and the form stays open.
                App.Current.SetCursor(cursor);
                HandleDBError(ex);
                return;
            }
            App.Current.SetCursor(cursor);
            App.Current.ShowMessage(aantal.ToString(CultureInfo.InvariantCulture) + " regels doorgeboekt", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
            // The form closes only after a successful post.
            Close();
        }
    }
}
