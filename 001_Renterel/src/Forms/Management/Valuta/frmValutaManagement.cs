/*
 * Shows the administration's currencies and their exchange rates in an MDI child window, and lets
 * the user add, edit and delete currencies and change the three base currencies. The combo box
 * lists the Code3 of each currency. The selected entry is the target currency: SetExchangeRates
 * builds one rate row per currency into it, and the grid then fills its description, short code
 * and converted-value columns lazily through RetrieveVirtualColumn. Init subscribes to the
 * business layer's Valuta and ExchangeRate change events, and FormClosed unsubscribes them. Both
 * handlers re-enter on the UI thread before they rebuild the combo box or the grid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using MelriNor.Data;
using MelriNor.Xml;

using Renterel.Controls;

using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;


namespace Renterel.Forms.Management.Valuta
{
    public class frmValutaManagement : RenterelForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox cboValuta;
        private System.Windows.Forms.Button cmdAddXch;
        private Renterel.Controls.DataGrid dataGrid1;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button cmdChangeFactuur;
        private System.Windows.Forms.Button cmdChangeArtikel;
        private System.Windows.Forms.Button cmdChangeAdmin;
        private System.Windows.Forms.Label lblFactuurValuta;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblArtikelValuta;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblAdminValuta;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel panel1;

        protected Document template = new Document();
        /// <summary>
        /// Signatures match the business-layer change events, so a handler can pass itself to
        /// Control.Invoke when an event arrives on a worker thread.
        /// </summary>
        private delegate void ERChangedHandler(CommonTypes.Data.Action action, ExchangeRateCollection items);
        private delegate void VChangedHandler(CommonTypes.Data.Action action, ValutaCollection items);

        public frmValutaManagement()
        {
            InitializeComponent();

            // Skipped in the designer, where App.Current and its main form are not available.
            if (!DesignMode)
            {
                this.MdiParent = (Form)App.Current.MainForm;
                // Saved state is looked up by the form's Name ("frmValutaManagement"), so renaming
                // the form changes which stored state is applied.
                this.LoadState(this.Name);
                this.ApplyFormState();
            }
        }

        /// <summary>
        /// Must run before the window is used. Without it the grid has no column definition and no
        /// virtual-column callback, and business-layer changes are not reflected here.
        /// </summary>
        public override void Init()
        {
            App.Current.Administratie.Valuta.ValutaChanged += new Renterel.BusinessLayer.RenterelObjects.ValutaBase.ValutaChangedHandler(Valuta_ValutaChanged);
            App.Current.Administratie.ExchangeRate.ExchangeRateChanged += new Renterel.BusinessLayer.RenterelObjects.ExchangeRateBase.ExchangeRateChangedHandler(ExchangeRate_ExchangeRateChanged);

            this.dataGrid1.Init(this.GetGridDef("valmgr", "default"));
            dataGrid1.RetrieveVirtualColumn += new HierarchicalGrid.RetrieveVirtualColumnHandler(dataGrid1_RetrieveVirtualColumn);
            dataGrid1.MouseClick += new HierarchicalGrid.MouseClickHandler(dataGrid1_MouseClick);
        }

        void dataGrid1_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            // The menu appears only for a right click on an actual row; a click on empty grid
            // space does nothing.
            if (e.MouseEventArgs.Button == MouseButtons.Right && e.Item != null)
            {
                MenuItem m1 = new MenuItem("Bewerken", new EventHandler(HandleEditClick));
                MenuItem m2 = new MenuItem("-");
                MenuItem m3 = new MenuItem("Verwijderen", new EventHandler(HandleDeleteClick));

                ContextMenu m = new ContextMenu();
                m.MenuItems.Add(m1);
                m.MenuItems.Add(m2);
                m.MenuItems.Add(m3);

                m.Show(dataGrid1, e.MouseEventArgs.Location);
            }
        }

        /// <summary>
        /// Maps the selected rate row back to its currency through the rate's From code, and edits
        /// only that currency's code, short code and description. It acts only when exactly one row
        /// is selected.
        /// </summary>
        private void HandleEditClick(object sender, EventArgs e)
        {
            if (dataGrid1.SelectedItems.Count == 1)
            {
                StringCollection valids = new StringCollection();
                foreach (VirtualListItem v in dataGrid1.SelectedItems)
                    valids.Add(((ExchangeRate)v.Data).From);

                Query q = new Query();
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code3, valids, ClauseMatchType.ListMatch));
                // Excludes soft-deleted currencies, so a deleted currency with the same Code3 is
                // never edited.
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

                ValutaCollection values = App.Current.Administratie.Valuta.Select(q, 1);
                if (values.Count > 0)
                {
                    CommonTypes.Entities.Valuta v = values[0];
                    frmValuta f = new frmValuta();
                    f.txtCode.Text = v.Code3;
                    f.txtCode.Enabled = false;
                    f.txtCodeS.Text = v.Code1;
                    f.txtDesc.Text = v.Description;

                    if (f.ShowDialog(this) == DialogResult.OK)
                    {
                        v.Code1 = f.txtCodeS.Text;
                        v.Code3 = f.txtCode.Text;
                        v.Description = f.txtDesc.Text;
                        App.Current.Administratie.Valuta.Update(v);
                        // Rebuilding the combo reselects the admin currency, which in turn
                        // refreshes the grid through SelectedIndexChanged when the selection
                        // changes.
                        this.UpdateValutas();
                    }
                    f.Dispose();
                }
            }
        }

        private void ExchangeRate_ExchangeRateChanged(CommonTypes.Data.Action action, ExchangeRateCollection items)
        {
            // Events can be raised off the UI thread. Invoke re-calls this method on the UI
            // thread, and that second call takes the else branch.
            if (this.InvokeRequired)
                this.Invoke(new ERChangedHandler(ExchangeRate_ExchangeRateChanged), action, items);
            else
                UpdateFromCombo();
        }

        /// <summary>
        /// Called per row and column while the grid paints. The currency is looked up again from
        /// the rate's From code on every call, so edits show up once the grid cache is cleared.
        /// </summary>
        private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
        {
            ExchangeRate er = e.Row.Data as ExchangeRate;
            CommonTypes.Entities.Valuta v = App.Current.Administratie.Valuta.SmartSelect(er.From);

            // The grid may pass no column object yet; one is created so the value assignments
            // below have a target.
            if (e.Column == null)
                e.Column = new VirtualListItemColumn("", null);

            switch (e.ColumnHeader.Name)
            {
                case "description":
                    // A currency that can't be found leaves description and short code blank
                    // instead of failing.
                    if (v != null)
                        e.Column.Value = v.Description;
                    break;
                case "short":
                    if(v != null)
                        e.Column.Value = v.Code1;
                    break;
                case "calcvalue":
                    // Converts one unit of the source currency through this rate and shows five
                    // decimals in invariant culture, so a result of 1.234567 displays as "1.23457"
                    // whatever the user's locale.
                    Money m1 = er.Calculate(new Money(1, er.From));
                    e.Column.Value = m1.Value.ToString("#0.00000", System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
        }

        /// <summary>
        /// After rebuilding the combo box, the grid is refreshed explicitly, because reselecting
        /// the same item may not raise SelectedIndexChanged. Errors are only logged, since this
        /// runs from an event callback.
        /// </summary>
        private void Valuta_ValutaChanged(CommonTypes.Data.Action action, ValutaCollection items)
        {
            if (this.InvokeRequired)
                this.Invoke(new VChangedHandler(Valuta_ValutaChanged), action, items);
            else
            {
                try
                {
                    UpdateValutas();

                    if (cboValuta.SelectedItem != null)
                        SetExchangeRates(cboValuta.SelectedItem.ToString());

                }
                catch (System.Exception ex)
                {
                    App.Current.WriteErrorLog(ex);
                }
            }

        }

        private void cmdAddXch_Click(object sender, EventArgs e)
        {
            frmXchRate dlg = new frmXchRate();
            dlg.ShowDialog(this);
            dlg.Dispose();
        }

        /// <summary>
        /// Both the combo box and the base-currency labels are filled only on Load, not in the
        /// constructor.
        /// </summary>
        private void frmValutaManagement_Load(object sender, EventArgs e)
        {
            this.UpdateValutas();
            this.UpdateSettings();
        }

        protected void UpdateSettings()
        {
            lblAdminValuta.Text = App.Current.Administratie.AdminValuta;
            lblArtikelValuta.Text = App.Current.Administratie.ArtikelValuta;
            lblFactuurValuta.Text = App.Current.Administratie.FactuurValuta;
        }

        protected void UpdateValutas()
        {
            this.cboValuta.Items.Clear();

            foreach (CommonTypes.Entities.Valuta v in App.Current.Administratie.Valuta.Valutas)
            {
                // Currencies without a Code3 are left out, because rates are keyed on that code.
                if (v.Code3.Length > 0)
                    cboValuta.Items.Add(v.Code3);
            }

            // The administration currency becomes the default target currency whenever the list is
            // rebuilt.
            if (cboValuta.Items.Count > 0)
                cboValuta.SelectedItem = App.Current.Administratie.AdminValuta;
        }


        /// <summary>
        /// Builds one row per currency, each holding the rate from that currency into the given
        /// one. The grid thus always lists every currency, even those with no stored rate.
        /// </summary>
        private void SetExchangeRates(string valuta)
        {
            // An empty code leaves the grid's current data untouched.
            if (valuta.Length == 0)
                return;

            ExchangeRateCollection rates = new ExchangeRateCollection();
            foreach (CommonTypes.Entities.Valuta v in App.Current.Administratie.Valuta.Valutas)
            {
                ExchangeRate er = App.Current.Administratie.ExchangeRate.Select(v.Code3, valuta);
                if (er != null)
                    rates.Add(er);
                else
                {
                    // A missing rate is shown as 1.0. This placeholder only lives in the grid's
                    // collection; nothing here stores it.
                    er = new ExchangeRate(v.Code3, valuta, 1.0m);
                    rates.Add(er);
                }
            }

            dataGrid1.SetData(rates);
            dataGrid1.Invalidate(true);
        }

        private void cmdAddValuta_Click(object sender, EventArgs e)
        {
            FormKey k = new FormKey(FormKeys.Valuta);
            App.Current.MainForm.FormManager.OpenForm(k);
        }

        /// <summary>
        /// Passing a new delegate instance still removes the earlier subscription, because
        /// delegates compare equal on target and method. Without this, the business objects would
        /// keep calling into a closed form.
        /// </summary>
        private void frmValutaManagement_FormClosed(object sender, FormClosedEventArgs e)
        {
            //unattach the events
            if (App.Current.Administratie != null)
            {
                App.Current.Administratie.Valuta.ValutaChanged -= new Renterel.BusinessLayer.RenterelObjects.ValutaBase.ValutaChangedHandler(Valuta_ValutaChanged);
                App.Current.Administratie.ExchangeRate.ExchangeRateChanged -= new Renterel.BusinessLayer.RenterelObjects.ExchangeRateBase.ExchangeRateChangedHandler(ExchangeRate_ExchangeRateChanged);
            }
            // Deregisters this window under the ValutaBeheer key from the main form's FormManager.
            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.ValutaBeheer));
        }

        private void cboValuta_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFromCombo();
        }

        /// <summary>
        /// Shared by the combo box and the rate-change event. Clearing the grid cache makes the
        /// virtual columns fetch fresh values instead of showing stale text.
        /// </summary>
        private void UpdateFromCombo()
        {
            object o = this.cboValuta.SelectedItem;
            if (o != null)
                this.SetExchangeRates(o.ToString());
            
            this.dataGrid1.Invalidate(true);
            this.dataGrid1.ClearCache();
            this.dataGrid1.Update();
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The label is reread from the administration after the dialog, whatever the dialog
        /// result, so it shows whatever the dialog stored.
        /// </summary>
        private void cmdChangeAdmin_Click(object sender, EventArgs e)
        {
            frmValutaWijzig dlg = new frmValutaWijzig();
            dlg.Init(BasisItem.Administratie);
            dlg.ShowDialog(this);
            dlg.Dispose();

            this.lblAdminValuta.Text = App.Current.Administratie.AdminValuta;
        }

        private void cmdChangeArtikel_Click(object sender, EventArgs e)
        {
            frmValutaWijzig dlg = new frmValutaWijzig();
            dlg.Init(BasisItem.Artikel);
            dlg.ShowDialog(this);
            dlg.Dispose();

            this.lblArtikelValuta.Text = App.Current.Administratie.ArtikelValuta;
        }

        private void cmdChangeFactuur_Click(object sender, EventArgs e)
        {
            frmValutaWijzig dlg = new frmValutaWijzig();
            dlg.Init(BasisItem.Factuur);
            dlg.ShowDialog(this);
            dlg.Dispose();

            this.lblFactuurValuta.Text = App.Current.Administratie.FactuurValuta;
        }

        /// <summary>
        /// Deletes currencies, not rates: each selected row's From code is resolved to non-deleted
        /// currencies, and their IDs are soft-deleted as user actions.
        /// </summary>
        private void HandleDeleteClick(object sender, EventArgs e)
        {
            if (dataGrid1.SelectedItems.Count > 0)
            {
                string msg;
                // The confirmation wording switches between singular and plural by selection
                // count; No is the default button.
                if (dataGrid1.SelectedItems.Count == 1)
                    msg = "Deze valuta verwijderen?";
                else
                    msg = "Deze valuta's verwijderen?";

                if (App.Current.ShowMessage(msg, "Item verwijderen", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2, this) == System.Windows.Forms.DialogResult.Yes)
                {
                    try
                    {

                        StringCollection valids = new StringCollection();
                        foreach (VirtualListItem v in dataGrid1.SelectedItems)
                        {

                            // Rows without data are skipped, so they add no code to the match
                            // list.
                            if (v.Data != null)
                                valids.Add(((ExchangeRate)v.Data).From);

                        }

                        Query q = new Query();
                        q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code3, valids, ClauseMatchType.ListMatch));
                        q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

                        ValutaCollection values = App.Current.Administratie.Valuta.Select(q, 99999);
                        // Deletion and refresh happen only if at least one matching currency still
                        // exists.
                        if (values.IDs.Count > 0)
                        {
                            App.Current.Administratie.Valuta.Delete(values.IDs, CommonTypes.Data.DeletedBy.User);

                            this.UpdateValutas();

                        }

                    }
                    catch (Exception exc)
                    {
                        // Database errors from the select or delete are routed to the form's
                        // common handler instead of escaping the menu click.
                        this.HandleDBError(exc);
                    }

                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
                frmValuta f = new frmValuta();

                if (f.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    // Both codes are required; the description may stay empty.
                    if (f.txtCode.Text.Length > 0 && f.txtCodeS.Text.Length > 0)
                    {

                        CommonTypes.Entities.Valuta newValuta = App.Current.Administratie.Valuta.CreateEmptyItem();
                        newValuta.Code1 = f.txtCodeS.Text;
                        newValuta.Code3 = f.txtCode.Text;
                        newValuta.Description = f.txtDesc.Text;

                        // A failed insert shows a message, but execution continues. The ID check
                        // below decides whether the list is refreshed.
                        if (App.Current.Administratie.Valuta.Insert(newValuta).Success == false)
                            App.Current.ShowMessage("Kan valuta niet opslaan", "Valuta aanmaken", this);

                        if (newValuta.ID > 0)
                        {


                            this.UpdateValutas();

                        }
                    }
                    else
                        App.Current.ShowMessage("Beide codes moeten ingevuld zijn", "Valuta aanmaken", this);
                }
                f.Dispose();

        }

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the grid runs in virtual, owner-drawn, single-select mode, which is why
        /// cell text comes from RetrieveVirtualColumn. cmdClose is the CancelButton, so Escape
        /// closes the window.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmValutaManagement));
            this.cboValuta = new System.Windows.Forms.ComboBox();
            this.cmdAddXch = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGrid1 = new Renterel.Controls.DataGrid();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cmdChangeFactuur = new System.Windows.Forms.Button();
            this.cmdChangeArtikel = new System.Windows.Forms.Button();
            this.cmdChangeAdmin = new System.Windows.Forms.Button();
            this.lblFactuurValuta = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblArtikelValuta = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblAdminValuta = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cboValuta
            // 
            this.cboValuta.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cboValuta.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboValuta.FormattingEnabled = true;
            this.cboValuta.Location = new System.Drawing.Point(348, 17);
            this.cboValuta.Name = "cboValuta";
            this.cboValuta.Size = new System.Drawing.Size(54, 21);
            this.cboValuta.TabIndex = 0;
            this.cboValuta.SelectedIndexChanged += new System.EventHandler(this.cboValuta_SelectedIndexChanged);
            // 
            // cmdAddXch
            // 
            this.cmdAddXch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAddXch.Location = new System.Drawing.Point(205, 388);
            this.cmdAddXch.Name = "cmdAddXch";
            this.cmdAddXch.Size = new System.Drawing.Size(119, 23);
            this.cmdAddXch.TabIndex = 4;
            this.cmdAddXch.Text = "Koers wijzigen";
            this.cmdAddXch.UseVisualStyleBackColor = true;
            this.cmdAddXch.Click += new System.EventHandler(this.cmdAddXch_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdClose.Location = new System.Drawing.Point(330, 388);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(75, 23);
            this.cmdClose.TabIndex = 0;
            this.cmdClose.Text = "Sluiten";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.dataGrid1);
            this.groupBox3.Controls.Add(this.cboValuta);
            this.groupBox3.Location = new System.Drawing.Point(12, 117);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(408, 269);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Valuta";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(280, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Koers in";
            // 
            // dataGrid1
            // 
            this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGrid1.Cursor = System.Windows.Forms.Cursors.Default;
            this.dataGrid1.FullRowSelect = true;
            this.dataGrid1.ListMode = HierarchicalGridMode.Auto;
            this.dataGrid1.Location = new System.Drawing.Point(6, 44);
            this.dataGrid1.MultiSelect = false;
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.OwnerDraw = true;
            this.dataGrid1.Size = new System.Drawing.Size(396, 219);
            this.dataGrid1.TabIndex = 0;
            this.dataGrid1.UseCompatibleStateImageBehavior = false;
            this.dataGrid1.View = System.Windows.Forms.View.Details;
            this.dataGrid1.VirtualMode = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.cmdChangeFactuur);
            this.groupBox1.Controls.Add(this.cmdChangeArtikel);
            this.groupBox1.Controls.Add(this.cmdChangeAdmin);
            this.groupBox1.Controls.Add(this.lblFactuurValuta);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.lblArtikelValuta);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.lblAdminValuta);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(408, 99);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Basisvaluta";
            // 
            // cmdChangeFactuur
            // 
            this.cmdChangeFactuur.Location = new System.Drawing.Point(265, 69);
            this.cmdChangeFactuur.Name = "cmdChangeFactuur";
            this.cmdChangeFactuur.Size = new System.Drawing.Size(75, 23);
            this.cmdChangeFactuur.TabIndex = 2;
            this.cmdChangeFactuur.Text = "Wijzig";
            this.cmdChangeFactuur.UseVisualStyleBackColor = true;
            this.cmdChangeFactuur.Click += new System.EventHandler(this.cmdChangeFactuur_Click);
            // 
            // cmdChangeArtikel
            // 
            this.cmdChangeArtikel.Location = new System.Drawing.Point(265, 40);
            this.cmdChangeArtikel.Name = "cmdChangeArtikel";
            this.cmdChangeArtikel.Size = new System.Drawing.Size(75, 23);
            this.cmdChangeArtikel.TabIndex = 1;
            this.cmdChangeArtikel.Text = "Wijzig";
            this.cmdChangeArtikel.UseVisualStyleBackColor = true;
            this.cmdChangeArtikel.Click += new System.EventHandler(this.cmdChangeArtikel_Click);
            // 
            // cmdChangeAdmin
            // 
            this.cmdChangeAdmin.Location = new System.Drawing.Point(265, 11);
            this.cmdChangeAdmin.Name = "cmdChangeAdmin";
            this.cmdChangeAdmin.Size = new System.Drawing.Size(75, 23);
            this.cmdChangeAdmin.TabIndex = 0;
            this.cmdChangeAdmin.Text = "Wijzig";
            this.cmdChangeAdmin.UseVisualStyleBackColor = true;
            this.cmdChangeAdmin.Click += new System.EventHandler(this.cmdChangeAdmin_Click);
            // 
            // lblFactuurValuta
            // 
            this.lblFactuurValuta.AutoSize = true;
            this.lblFactuurValuta.Location = new System.Drawing.Point(176, 74);
            this.lblFactuurValuta.Name = "lblFactuurValuta";
            this.lblFactuurValuta.Size = new System.Drawing.Size(83, 13);
            this.lblFactuurValuta.TabIndex = 5;
            this.lblFactuurValuta.Text = "lblFactuurValuta";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(72, 74);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(75, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Factuur valuta";
            // 
            // lblArtikelValuta
            // 
            this.lblArtikelValuta.AutoSize = true;
            this.lblArtikelValuta.Location = new System.Drawing.Point(176, 45);
            this.lblArtikelValuta.Name = "lblArtikelValuta";
            this.lblArtikelValuta.Size = new System.Drawing.Size(76, 13);
            this.lblArtikelValuta.TabIndex = 3;
            this.lblArtikelValuta.Text = "lblArtikelValuta";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(72, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(68, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Artikel valuta";
            // 
            // lblAdminValuta
            // 
            this.lblAdminValuta.AutoSize = true;
            this.lblAdminValuta.Location = new System.Drawing.Point(176, 16);
            this.lblAdminValuta.Name = "lblAdminValuta";
            this.lblAdminValuta.Size = new System.Drawing.Size(76, 13);
            this.lblAdminValuta.TabIndex = 1;
            this.lblAdminValuta.Text = "lblAdminValuta";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(72, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Administratie valuta";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(76, 388);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(123, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "Valuta toevoegen";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.cmdClose);
            this.panel1.Controls.Add(this.cmdAddXch);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Location = new System.Drawing.Point(12, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(408, 414);
            this.panel1.TabIndex = 5;
            // 
            // frmValutaManagement
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new System.Drawing.Size(432, 430);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Name = "frmValutaManagement";
            this.Text = "Valuta instellingen";
            this.Load += new System.EventHandler(this.frmValutaManagement_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmValutaManagement_FormClosed);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
