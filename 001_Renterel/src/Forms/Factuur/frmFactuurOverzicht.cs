/*
 * Lists the documents of one factuur type that are not deleted, newest number first, optionally
 * narrowed by order status and search text. The constructor stores the type, grid, template,
 * settings prefix and form keys and builds the controls. Init sets up the grid and status combo,
 * and setting the combo fills the list. Business-layer FactuurChanged events reload the list on
 * the UI thread until FormClosed unsubscribes and removes the list key. Documents open through
 * FormManager.ShowOnce under the item key plus ID, so each document has at most one screen;
 * subclasses choose that screen with CreateItemForm.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.Forms.UtilForms;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// List of the invoices (orders, cash receipts in the subclasses) of one type: search text and
    /// order status filter, open a document (registered under its key with the ID as SubKey), set
    /// the status of a selection, print a selection. Columns: Forms.xml form "factuurlijst".
    /// </summary>
    public class frmFactuurOverzicht : RenterelForm
    {
        /// <summary>
        /// MultiSelect lets status changes and printing act on several rows at once.
        /// </summary>
        protected Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        private TextBox txtFilter = new TextBox { Width = 200 };
        private ComboBox cboStatus = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160 };
        /// <summary>
        /// FactuurType value that LoadList filters on.
        /// </summary>
        private int type;
        /// <summary>
        /// gridName picks the grid inside form "factuurlijst", templateKey goes to Print and
        /// e-mail, and autoName prefixes the file-name settings; e.g. "autonamefact" reads
        /// "autonamefactdir" and "autonamefactcode".
        /// </summary>
        private string gridName, templateKey, autoName;
        /// <summary>
        /// listKey is removed from the FormManager on close; itemKey (with an ID as SubKey) opens
        /// documents.
        /// </summary>
        private FormKeys listKey, itemKey;

        /// <summary>
        /// The plain invoice list: type Normal, grid and template "factuur".
        /// </summary>
        public frmFactuurOverzicht()
            : this("frmFactuurOverzicht", "Facturen", FactuurType.Normal, "factuur", "factuur", "autonamefact", FormKeys.FactuurLijst, FormKeys.Factuur)
        {
        }

        protected frmFactuurOverzicht(string name, string title, int factuurType, string grid, string template, string autoNameSetting, FormKeys list, FormKeys item)
        {
            Name = name;
            Text = title;
            type = factuurType;
            gridName = grid;
            templateKey = template;
            autoName = autoNameSetting;
            listKey = list;
            itemKey = item;
            ClientSize = new System.Drawing.Size(720, 460);

            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.FullRowSelect = true;
            dataGrid1.ListMode = HierarchicalGridMode.Auto;
            dataGrid1.MultiSelect = true;
            dataGrid1.OwnerDraw = true;
            dataGrid1.UseCompatibleStateImageBehavior = false;
            dataGrid1.View = View.Details;
            dataGrid1.VirtualMode = true;

            Button cmdZoek = new Button { Text = "Zoeken" };
            cmdZoek.Click += (s, e) => LoadList();
            // Changing the status reloads at once; search text only applies on Zoeken or Enter,
            // through AcceptButton.
            cboStatus.SelectedIndexChanged += (s, e) => LoadList();
            FlowLayoutPanel top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            top.Controls.AddRange(new Control[] { new Label { Text = "Zoeken naar", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, txtFilter, cmdZoek,
                new Label { Text = "Status", AutoSize = true, Padding = new Padding(10, 6, 0, 0) }, cboStatus });

            Button cmdNew = new Button { Text = "Nieuw" };
            // Nieuw opens the item key without a SubKey, so it is not tied to an existing document
            // ID.
            cmdNew.Click += (s, e) => App.Current.MainForm.FormManager.OpenForm(new FormKey(itemKey));
            Button cmdOpen = new Button { Text = "Openen" };
            // Only the first selected row is opened.
            cmdOpen.Click += (s, e) => { if (dataGrid1.SelectedItems.Count > 0) OpenItem(dataGrid1.SelectedItems[0].ID); };
            Button cmdPrint = new Button { Text = "Afdrukken" };
            cmdPrint.Click += cmdPrint_Click;
            Button cmdClose = new Button { Text = "Sluiten", DialogResult = DialogResult.Cancel };
            cmdClose.Click += (s, e) => Close();
            FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            // With RightToLeft flow, the first control added sits rightmost: Sluiten at the right
            // edge, Nieuw leftmost.
            bottom.Controls.AddRange(new Control[] { cmdClose, cmdPrint, cmdOpen, cmdNew });

            // The Fill grid is added before the docked bars so WinForms lays the bars out first
            // and the grid takes the space left between them.
            Controls.Add(dataGrid1);
            Controls.Add(top);
            Controls.Add(bottom);
            AcceptButton = cmdZoek;
            CancelButton = cmdClose;
            FormClosed += frmFactuurOverzicht_FormClosed;

            // Parent and saved layout are only applied at run time, not in the designer.
            if (!DesignMode)
            {
                MdiParent = App.Current.MainForm;
                LoadState(Name);
                ApplyFormState();
            }
        }

        /// <summary>The screen that edits one document of this list.</summary>
        protected virtual frmFactuurBase CreateItemForm()
        {
            return new frmFactuur();
        }

        public override void Init()
        {
            dataGrid1.Init(GetGridDef("factuurlijst", gridName));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.MouseDoubleClick += new HierarchicalGrid.MouseDoubleClickHandler(dataGrid1_MouseDoubleClick);
            dataGrid1.MouseClick += new HierarchicalGrid.MouseClickHandler(dataGrid1_MouseClick);
            dataGrid1.RetrieveVirtualColumn += new HierarchicalGrid.RetrieveVirtualColumnHandler(dataGrid1_RetrieveVirtualColumn);

            // Item values are strings parsed by LoadList: "-1" means all, "0" means no status, any
            // other value is an OrderStatus ID.
            cboStatus.Items.Add(new ComboBoxItem("Alle", "-1"));
            cboStatus.Items.Add(new ComboBoxItem("Geen status", "0"));
            foreach (OrderStatus os in App.Current.GetOrderStatusListDisplay())
                cboStatus.Items.Add(new ComboBoxItem(os.Description, os.ID.ToString(CultureInfo.InvariantCulture)));
            // Selecting "Alle" fills the list through SelectedIndexChanged.
            cboStatus.SelectedIndex = 0;
            // Paired with the unsubscription in FormClosed; without it the business layer would
            // keep calling a closed list.
            App.Current.Administratie.Facturen.FactuurChanged += Facturen_FactuurChanged;
        }

        protected void LoadList()
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, type, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            // With no selection the status counts as -1 (all); e.g. "Geen status" gives 0 and so a
            // SubType = 0 clause.
            int status = cboStatus.SelectedItem == null ? -1 : int.Parse(((ComboBoxItem)cboStatus.SelectedItem).Value, CultureInfo.InvariantCulture);
            if (status >= 0)
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.SubType, status, ClauseMatchType.Equals));
            q.Clauses.InnerClauses.Add(App.Current.Administratie.Facturen.CreateFilter(txtFilter.Text.Trim()));
            // Highest document number first.
            q.OrderBy.Add(new OrderBy(ClauseEntity.FactuurNummer, Direction.Descending));
            // The cursor is restored after the try/catch, so it also returns after a database
            // error.
            Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                // Rows come without their lines; the total shown is the stored one (dbtotaal).
                IntCollection ids = App.Current.Administratie.Facturen.SelectID(q).IDs;
                dataGrid1.ClearCache();
                // An empty ID list shows an empty collection instead of fetching.
                dataGrid1.SetData(ids.Count > 0 ? App.Current.Administratie.Facturen.SelectWithoutLines(ids) : new FactuurCollection());
                dataGrid1.Invalidate(true);
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
            App.Current.SetCursor(cursor);
        }

        private delegate void FactuurChangedCallback(CommonTypes.Data.Action action, FactuurCollection items);
        private void Facturen_FactuurChanged(CommonTypes.Data.Action action, FactuurCollection items)
        {
            // The event can arrive off the UI thread; Invoke re-enters this method there. The
            // IsDisposed check skips a reload after the form is gone. Action and items are not
            // used: any change reloads the whole list.
            if (InvokeRequired)
                Invoke(new FactuurChangedCallback(Facturen_FactuurChanged), new object[] { action, items });
            else if (!IsDisposed)
                LoadList();
        }

        private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
        {
            CommonTypes.Entities.Factuur f = e.Row.Data as CommonTypes.Entities.Factuur;
            if (f == null)
                return;
            // Computed columns: "doorgeboekt" shows Ja when Doorgeboekt > 0, and "subtype" shows
            // the status description, or blank when no status matches.
            if (e.ColumnHeader.Name == "doorgeboekt")
                e.Column.Value = f.Doorgeboekt > 0 ? "Ja" : "Nee";
            else if (e.ColumnHeader.Name == "subtype")
            {
                OrderStatus os = App.Current.GetOrderStatusListDisplay().Find(f.SubType);
                e.Column.Value = os != null ? os.Description : "";
            }
        }

        private void dataGrid1_MouseDoubleClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            // Only rows with a positive ID open.
            if (e.Item != null && e.Item.ID > 0)
                OpenItem(e.Item.ID);
        }

        private void dataGrid1_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            // The menu only appears on a right-click over a row.
            if (e.MouseEventArgs.Button != MouseButtons.Right || e.Item == null)
                return;
            ContextMenu cm = new ContextMenu();
            cm.MenuItems.Add(new MenuItem("Openen", (s, a) => OpenItem(e.Item.ID)));
            // Openen uses the clicked row, but Afdrukken and Status act on the whole selection.
            cm.MenuItems.Add(new MenuItem("Afdrukken", cmdPrint_Click));
            MenuItem statusMenu = new MenuItem("Status");
            statusMenu.MenuItems.Add(new MenuItem("Geen status", (s, a) => SetStatus(0)));
            // The status menu uses the apply list, while the combo and the column use the display
            // list.
            foreach (OrderStatus os in App.Current.GetOrderStatusListApply())
            {
                // The local copy captured by the lambda gives each menu item its own status ID.
                int id = os.ID;
                statusMenu.MenuItems.Add(new MenuItem(os.Description, (s, a) => SetStatus(id)));
            }
            cm.MenuItems.Add(statusMenu);
            cm.Show(dataGrid1, e.MouseEventArgs.Location);
        }

        /// <summary>
        /// Rows with ID 0 or less are left out.
        /// </summary>
        protected IntCollection SelectedIDs()
        {
            IntCollection ids = new IntCollection();
            foreach (VirtualListItem item in dataGrid1.SelectedItems)
            {
                if (item.ID > 0)
                    ids.Add(item.ID);
            }
            return ids;
        }

        private void SetStatus(int status)
        {
            try
            {
                // The change event of the business layer reloads the list.
                App.Current.Administratie.Facturen.SetOrderStatus(SelectedIDs(), status);
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
        }

        /// <summary>
        /// Brings an open screen for the document to the front, or opens and registers a new one.
        /// </summary>
        protected void OpenItem(int id)
        {
            // ID 42 gives SubKey "42"; opening 42 again brings the open screen to the front.
            FormKey fk = new FormKey(itemKey);
            fk.SubKey = id.ToString(CultureInfo.InvariantCulture);
            Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
            App.Current.MainForm.FormManager.ShowOnce(fk, () =>
            {
                // The factory runs only when no screen is registered under the key. FactuurID is
                // set before Init because Init loads the document by that ID.
                frmFactuurBase frm = CreateItemForm();
                frm.FactuurID = id;
                frm.Init();
                return frm;
            });
            App.Current.SetCursor(cursor);
        }

        private void cmdPrint_Click(object sender, EventArgs e)
        {
            IntCollection ids = SelectedIDs();
            // Printing needs at least one selected document.
            if (ids.Count == 0)
            {
                App.Current.ShowMessage("Kies de documenten die afgedrukt moeten worden", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                return;
            }
            // The dialog is disposed whatever the user chose.
            dlgOutputSelection dlg = new dlgOutputSelection();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Cursor cursor = App.Current.SetCursor(Cursors.WaitCursor);
                // The list rows come without lines, so the full documents are selected again
                // before output.
                FactuurCollection fc = App.Current.Administratie.Facturen.Select(ids);
                foreach (CommonTypes.Entities.Factuur f in fc)
                    App.Current.Administratie.Facturen.PrepareForPrinting(f);
                App.Current.SetCursor(cursor);
                // The data key is always "factuur"; only the template differs per list type.
                if (dlg.Output == PrinterSelection.EMail)
                    CreateAndSendEmail("factuur", fc, templateKey);
                else
                    Print(dlg.Output, "factuur", fc, templateKey);
            }
            dlg.Dispose();
        }

        private void frmFactuurOverzicht_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Administratie may already be gone when the form closes.
            if (App.Current.Administratie != null)
                App.Current.Administratie.Facturen.FactuurChanged -= Facturen_FactuurChanged;
            // Removing the list key lets the list be opened again as a new form.
            App.Current.MainForm.FormManager.Remove(new FormKey(listKey));
        }

        protected override string AutoFileNamePath
        {
            // Both properties read settings named autoName plus a suffix ("dir" or "code").
            get { return App.Current.Administratie.Settings.GetSetting(autoName + "dir"); }
        }

        protected override string AutoFileNameCode
        {
            get { return App.Current.Administratie.Settings.GetSetting(autoName + "code"); }
        }
    }
}
