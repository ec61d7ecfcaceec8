using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonTypes.Entities;
using MelriNor;
using static Renterel.BusinessLayer.RenterelObjects.Factuur;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// Entry screen of one document of the factuur table (invoice, order, cash receipt, purchase
    /// invoice). Header (epFactuurHdr), lines (dgFactuurLines, edited in the line panel under it) and
    /// totals with the action buttons (dpFactuurStatus) come from Forms.xml form TemplateName, edits
    /// "header", "regel", "status" and grid "regels". Subclasses do the numbering, posting and output.
    /// </summary>
    public abstract class frmFactuurBase : RenterelForm
    {
        /// <summary>ID the screen was opened for (0 = new); the FormManager key is built from it.</summary>
        public int FactuurID;
        /// <summary>CommonTypes.FactuurType value of the document.</summary>
        public int FactuurType = CommonTypes.FactuurType.Normal;
        public CommonTypes.Entities.Factuur WerkFactuur;
        /// <summary>Changes on screen that are not stored yet.</summary>
        public bool Dirty;
        /// <summary>Forms.xml form and print template key.</summary>
        protected string TemplateName = "factuur";
        protected EditPanel epFactuurHdr = new EditPanel();
        protected Renterel.Controls.DataGrid dgFactuurLines = new Renterel.Controls.DataGrid();
        protected EditPanel epFactuurRegel = new EditPanel();
        protected DisplayPanel dpFactuurStatus = new DisplayPanel();
        /// <summary>The line shown in the line panel, null for a new line.</summary>
        private FactuurRegel editRegel;
        private Dictionary<string, object> hdrValues = new Dictionary<string, object>();
        private bool editable;

        protected frmFactuurBase()
        {
            Name = "frmFactuurBase";
            Text = "Factuur";
            ClientSize = new System.Drawing.Size(760, 600);
            epFactuurHdr.Dock = DockStyle.Top;
            epFactuurHdr.Height = 170;
            epFactuurHdr.AutoScroll = true;
            dgFactuurLines.Dock = DockStyle.Fill;
            dgFactuurLines.FullRowSelect = true;
            dgFactuurLines.ListMode = HierarchicalGridMode.Auto;
            dgFactuurLines.MultiSelect = false;
            dgFactuurLines.OwnerDraw = true;
            dgFactuurLines.UseCompatibleStateImageBehavior = false;
            dgFactuurLines.View = View.Details;
            dgFactuurLines.VirtualMode = true;
            epFactuurRegel.Dock = DockStyle.Bottom;
            epFactuurRegel.Height = 60;
            dpFactuurStatus.Dock = DockStyle.Bottom;
            dpFactuurStatus.Height = 80;
            Controls.Add(dgFactuurLines);
            Controls.Add(epFactuurRegel);
            Controls.Add(dpFactuurStatus);
            Controls.Add(epFactuurHdr);
            FormClosing += (s, e) => ClosingAction(e);
        }

        public override void Init()
        {
            base.Init();
            Init2();
        }

        /// <summary>
        /// Builds the panels and loads the document (FactuurID, or a new one in the active year).
        /// False when the document cannot be loaded.
        /// </summary>
        public virtual bool Init2()
        {
            epFactuurHdr.PanelDef = GetEditDef(TemplateName, "header");
            epFactuurHdr.DrawPanel(this);
            epFactuurHdr.InputLeave += new EditPanel.InputLeaveHandler(HandleHdrLeave);
            epFactuurHdr.FinishOnEnter = false;
            epFactuurRegel.PanelDef = GetEditDef(TemplateName, "regel");
            epFactuurRegel.DrawPanel(this);
            epFactuurRegel.InputLeave += new EditPanel.InputLeaveHandler(HandleRegelLeave);
            epFactuurRegel.EditPanelFinished += new EditPanel.EditPanelFinishedHandler(HandleRegelFinished);
            epFactuurRegel.FinishOnEnter = false;
            dpFactuurStatus.PanelDef = GetEditDef(TemplateName, "status");
            dpFactuurStatus.DrawPanel(this);
            dpFactuurStatus.ButtonClick += new EditPanel.ButtonClickHandler(HandleStatusButton);
            dgFactuurLines.Init(GetGridDef(TemplateName, "regels"));
            dgFactuurLines.SetColumnWidths(ColumnWidths);
            dgFactuurLines.MouseClick += new HierarchicalGrid.MouseClickHandler(dgFactuurLines_MouseClick);
            dgFactuurLines.MouseDoubleClick += (s, e) => EditRegel(e.Item);

            if (FactuurID > 0)
            {
                WerkFactuur = App.Current.Administratie.Facturen.Select(FactuurID);
                if (WerkFactuur == null)
                {
                    App.Current.ShowMessage("Document " + FactuurID + " bestaat niet (meer).", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                    return false;
                }
            }
            else
                WerkFactuur = App.Current.Administratie.Facturen.CreateEmptyItem(App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar, FactuurType);
            // A stored concept has no number (it gets one when posted), so it gets a proposal again.
            SetNummer();
            FillFields(false);
            return true;
        }

        #region to be done by the document types
        protected abstract void SetNummer();
        protected abstract void WijzigFactuurNummer();
        /// <summary>Checks (final: fixes) the number; false when the document may not be stored.</summary>
        protected abstract bool CheckFactuurNummer(FactuurNummerMode fnm, bool final);
        protected abstract void ClosingAction(FormClosingEventArgs e);
        protected abstract void Doorboeken();
        #endregion

        /// <summary>
        /// Checks the document before it is posted; in demo mode only a date within the demo
        /// period passes.
        /// </summary>
        protected virtual bool CheckFactuurVelden()
        {
            if (App.Current.DemoMode && (WerkFactuur.Datum == null || !App.Current.CheckDemoDatum(WerkFactuur.Datum.Value)))
            {
                string meld = "Dit is een demoversie. Alleen datums tussen " + App.Current.DemoDatumStart.ToString("dd-MM-yyyy") + " en " + App.Current.DemoDatumEnd.ToString("dd-MM-yyyy") + " zijn toegestaan.";
                App.Current.ShowErrorMessage(meld, "Demoversie", MessageBoxIcon.Asterisk, this);
                return false;
            }
            return true;
        }

        #region output, by the document types that print
        protected virtual bool PrintFactuur(bool useDefaults)
        {
            return false;
        }

        protected virtual bool MailFactuur(bool useDefaults)
        {
            return false;
        }

        protected virtual void GeneratePdf()
        {
        }

        protected virtual void GenerateEmail()
        {
        }

        protected virtual void PreviewFactuur(bool devMode)
        {
        }

        protected virtual void GenerateCsv()
        {
        }

        protected virtual void GenerateExcel()
        {
        }

        protected virtual void SaveText()
        {
        }
        #endregion

        /// <summary>
        /// Debtor (creditor for purchase invoices) with this code, or null.
        /// </summary>
        protected virtual DebCred SelectRelatie(B36 code)
        {
            return App.Current.Administratie.DebCred.SelectDebiteur(code);
        }

        /// <summary>Price a line takes from its article.</summary>
        protected virtual Money ArtikelPrijs(CommonTypes.Entities.Artikel a)
        {
            return a.VerkoopPrijs;
        }

        /// <summary>
        /// Puts WerkFactuur on screen. readOnly keeps it there without letting it be changed; a posted
        /// document is only editable with the master setting "bewerkdoorgeboekt".
        /// </summary>
        protected void FillFields(bool readOnly)
        {
            bool bewerk = WerkFactuur.Doorgeboekt == 0 || Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("bewerkdoorgeboekt"));
            epFactuurHdr.ClearForm();
            epFactuurHdr.SetFormValues(WerkFactuur);
            hdrValues = epFactuurHdr.GetFormValues();
            FillLines();
            ClearRegel();
            editable = !readOnly && bewerk;
            epFactuurHdr.EnableEdit(WerkFactuur.ID, 0);
            epFactuurRegel.EnableEdit(0, 0);
            epFactuurHdr.Enabled = epFactuurRegel.Enabled = editable;
            dpFactuurStatus.SetEnabled("cmdOpslaan", editable);
            dpFactuurStatus.SetEnabled("cmdNummer", editable);
            EnableDoorboekButton(bewerk);
        }

        private void FillLines()
        {
            dgFactuurLines.ClearCache();
            dgFactuurLines.SetData(WerkFactuur.Regels, false);
            dgFactuurLines.Invalidate(true);
            dpFactuurStatus.SetFormValues(WerkFactuur);
        }

        protected virtual void EnableDoorboekButton(bool enable)
        {
            dpFactuurStatus.SetEnabled("cmdDoorboek", enable);
        }

        /// <summary>
        /// Takes the header fields, and a line typed but not yet added, into WerkFactuur.
        /// </summary>
        protected void GetEditgridData()
        {
            foreach (KeyValuePair<string, object> kvp in epFactuurHdr.GetFormValues())
                App.Current.Administratie.Facturen.FromDisplayString(WerkFactuur, kvp.Key, kvp.Value == null ? "" : kvp.Value.ToString());
            if (RegelIngevuld())
                AddRegel();
        }

        private bool RegelIngevuld()
        {
            return epFactuurRegel.GetFieldValue("omschrijving").Trim().Length > 0 || epFactuurRegel.GetFieldValue("artikelnummer").Trim().Length > 0;
        }

        /// <summary>
        /// Header changes make the screen dirty; a new debtor code fills the debtor data.
        /// </summary>
        protected void HandleHdrLeave(EditPanel.EditPanelEventArgs e)
        {
            string value = epFactuurHdr.GetFieldValue(e.Name);
            object old;
            if (hdrValues.TryGetValue(e.Name, out old) && value == (old == null ? "" : old.ToString()))
                return;
            hdrValues[e.Name] = value;
            Dirty = true;
            if (e.Name != "debiteur.code" || !B36.IsValid(value.Trim()))
                return;
            DebCred deb = SelectRelatie(new B36(value.Trim()));
            if (deb != null)
                SetRelatie(deb);
        }

        /// <summary>
        /// Copies the debtor (creditor) into the document and its header fields. The document keeps
        /// its own billing address row, which takes the debtor's address.
        /// </summary>
        protected void SetRelatie(DebCred deb)
        {
            int adresId = WerkFactuur.Debiteur.AdresFactuurID;
            WerkFactuur.Debiteur = deb.Clone();
            WerkFactuur.Debiteur.AdresFactuurID = adresId;
            if (WerkFactuur.Debiteur.AdresFactuur != null)
                WerkFactuur.Debiteur.AdresFactuur.ID = adresId;
            WerkFactuur.Rekeningkaart = App.Current.Administratie.Rekeningschema.Select(deb.Code);
            foreach (string name in new List<string>(hdrValues.Keys))
            {
                if (name.StartsWith("debiteur.", StringComparison.Ordinal))
                {
                    epFactuurHdr.SetFieldValue(name, WerkFactuur[name]);
                    hdrValues[name] = epFactuurHdr.GetFieldValue(name);
                }
            }
            Dirty = true;
        }

        #region lines
        /// <summary>
        /// An article number fills description, price, VAT mode and revenue account of the line.
        /// </summary>
        protected void HandleRegelLeave(EditPanel.EditPanelEventArgs e)
        {
            if (e.Name != "artikelnummer")
                return;
            string nummer = epFactuurRegel.GetFieldValue("artikelnummer").Trim();
            if (nummer.Length == 0 || (editRegel != null && editRegel.ArtikelNummer == nummer))
                return;
            CommonTypes.Entities.Artikel a = App.Current.Administratie.Artikelen.Select(nummer);
            if (a == null)
                return;
            epFactuurRegel.SetFieldValue("omschrijving", a.Omschrijving);
            epFactuurRegel.SetFieldValue("prijs", ArtikelPrijs(a));
            epFactuurRegel.SetFieldValue("btwinclusief", a.BTWInclusief ? "true" : "false");
            epFactuurRegel.SetFieldValue("omzetkaartnr", a.OmzetKaartNr);
            if (epFactuurRegel.GetFieldValue("aantal").Trim().Length == 0)
                epFactuurRegel.SetFieldValue("aantal", "1");
        }

        protected void HandleRegelFinished(object sender, EventArgs e)
        {
            if (RegelIngevuld())
                AddRegel();
            epFactuurRegel.SetFieldFocus("artikelnummer");
        }

        /// <summary>
        /// Adds the line panel as a new line, or replaces the line being edited.
        /// </summary>
        private void AddRegel()
        {
            FactuurRegel r = editRegel != null ? editRegel.Clone() : App.Current.Administratie.FactuurRegels.CreateEmptyItem();
            foreach (KeyValuePair<string, object> kvp in epFactuurRegel.GetFormValues())
                App.Current.Administratie.FactuurRegels.FromDisplayString(r, kvp.Key, kvp.Value == null ? "" : kvp.Value.ToString());
            // A line without article or price is a text line.
            r.Type = (!string.IsNullOrEmpty(r.ArtikelNummer) || r.Prijs != null) ? (int)CommonTypes.FactuurRegelType.Artikel : (int)CommonTypes.FactuurRegelType.Regel;
            if (r.OmzetKaartNr != null)
            {
                Rekeningkaart k = App.Current.Administratie.Rekeningschema.Select(r.OmzetKaartNr);
                if (k != null)
                {
                    r.BTWCode = k.BTWCode;
                    App.Current.Administratie.FactuurRegels.FixBTWPercentage(r);
                }
            }
            if (editRegel != null)
                App.Current.Administratie.Facturen.ReplaceLine(r, WerkFactuur);
            else
            {
                r.Rank = WerkFactuur.Regels.LastRank + 1;
                App.Current.Administratie.Facturen.AddLine(r, WerkFactuur);
            }
            Dirty = true;
            FillLines();
            ClearRegel();
        }

        private void ClearRegel()
        {
            editRegel = null;
            epFactuurRegel.ClearForm();
            // New lines start with the VAT mode of setting "invfakbtw" (i = inclusive, e = exclusive).
            epFactuurRegel.SetFieldValue("btwinclusief", App.Current.Administratie.Settings.GetSetting("invfakbtw") == "e" ? "false" : "true");
        }

        private void EditRegel(VirtualListItem item)
        {
            FactuurRegel r = item == null ? null : item.Data as FactuurRegel;
            if (r == null || !editable)
                return;
            editRegel = r;
            epFactuurRegel.ClearForm();
            epFactuurRegel.SetFormValues(r);
            epFactuurRegel.SetFieldFocus("artikelnummer");
        }

        private void dgFactuurLines_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            FactuurRegel r = e.Item == null ? null : e.Item.Data as FactuurRegel;
            if (e.MouseEventArgs.Button != MouseButtons.Right || r == null || !editable)
                return;
            ContextMenu cm = new ContextMenu();
            cm.MenuItems.Add(new MenuItem("Wijzigen", (s, a) => EditRegel(e.Item)));
            cm.MenuItems.Add(new MenuItem("Verwijderen", (s, a) =>
            {
                WerkFactuur.Regels.RemoveAt(WerkFactuur.Regels.IndexOf(r));
                Dirty = true;
                FillLines();
                ClearRegel();
            }));
            cm.Show(dgFactuurLines, e.MouseEventArgs.Location);
        }
        #endregion

        protected virtual void HandleStatusButton(EditPanel.EditPanelEventArgs e)
        {
            switch (e.Name)
            {
                case "cmdDoorboek":
                    Doorboeken();
                    break;
                case "cmdOpslaan":
                    Cursor oldCursor = App.Current.SetCursor(Cursors.WaitCursor);
                    SaveData();
                    App.Current.SetCursor(oldCursor);
                    break;
                case "cmdNummer":
                    WijzigFactuurNummer();
                    break;
                case "cmdNieuw":
                    if (Dirty && App.Current.ShowMessage("Wijzigingen zijn nog niet opgeslagen. Doorgaan?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, this) == DialogResult.No)
                        return;
                    WerkFactuur = App.Current.Administratie.Facturen.CreateEmptyItem(App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar, FactuurType);
                    SetNummer();
                    Dirty = false;
                    FillFields(false);
                    epFactuurHdr.SetFieldFocus("debiteur.code");
                    break;
                case "cmdAfdrukken":
                    ShowOutputMenu();
                    break;
            }
        }

        private void ShowOutputMenu()
        {
            ContextMenu cm = new ContextMenu();
            cm.MenuItems.Add(new MenuItem("Afdrukken", (s, a) => PrintFactuur(false)));
            cm.MenuItems.Add(new MenuItem("Afdrukvoorbeeld", (s, a) => PreviewFactuur(false)));
            cm.MenuItems.Add(new MenuItem("Afdrukvoorbeeld (ontwikkelmodus)", (s, a) => PreviewFactuur(true)));
            cm.MenuItems.Add(new MenuItem("PDF", (s, a) => GeneratePdf()));
            cm.MenuItems.Add(new MenuItem("Excel", (s, a) => GenerateExcel()));
            cm.MenuItems.Add(new MenuItem("CSV", (s, a) => GenerateCsv()));
            cm.MenuItems.Add(new MenuItem("Tekstbestand", (s, a) => SaveText()));
            // E-mail output is switched off outside the beta test.
            if (App.Current.Betatest)
                cm.MenuItems.Add(new MenuItem("E-mail", (s, a) => GenerateEmail()));
            cm.Show(this, PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Stores the document as it is on screen, without posting it.
        /// </summary>
        protected virtual bool SaveData()
        {
            GetEditgridData();
            WerkFactuur.Type = FactuurType;
            if (!CheckFactuurNummer(FactuurNummerMode.NummerJaar, false))
                return false;
            try
            {
                if (WerkFactuur.ID == 0)
                    App.Current.Administratie.Facturen.Insert(WerkFactuur);
                else
                    App.Current.Administratie.Facturen.Update(WerkFactuur);
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
                return false;
            }
            Dirty = false;
            return true;
        }

        /// <summary>
        /// Takes the screen into WerkFactuur for output; false when there is nothing to print.
        /// </summary>
        protected bool PrepareFormForPrint()
        {
            GetEditgridData();
            WerkFactuur.Type = FactuurType;
            if (WerkFactuur.Regels.Count == 0)
            {
                App.Current.ShowMessage("Er zijn geen regels om af te drukken.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The template the debtor prefers for this kind of document (debtor memo
        /// templates/TemplateName holds its source), or null.
        /// </summary>
        protected Template getPreferredTemplate()
        {
            string source = WerkFactuur.Debiteur == null ? "" : Convert.ToString(WerkFactuur.Debiteur["memo/templates/" + TemplateName]);
            return source.Length > 0 ? App.Current.Administratie.Templates.FindFromSource(source) : null;
        }

        /// <summary>
        /// E-mail output of a document (RenterelForm tells that mail is off in this build).
        /// </summary>
        protected void CreateAndSendEmail(string dataKey, BaseEntityCollection data, string templateType, bool useDefaults, bool showSetDefault)
        {
            CreateAndSendEmail(dataKey, data, templateType);
        }
    }
}
