/*
 * Drives a window where a user reviews the prospects and orders fetched from the webshop, deciding
 * for each to approve, reject or leave it. Init fetches the next free debtor number, sets up both
 * grids with their webshop layouts and green and salmon header collections, hooks mouse and
 * virtual-column events, and then loads the rows. Rows come from ShopData through the
 * BuildVirtualListItems methods and AddVI. The approve, reject and reset handlers change the
 * selected entities' Status (and for prospects NieuwNummer) plus the row Type, then repaint.
 * Process walks the loaded rows, passes the decided prospects and orders to the Webshop layer
 * inside a modal progress run, confirms and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Renterel.BusinessLayer.RenterelObjects;
using Renterel.Controls;
using CommonTypes.Data;
using CommonTypes.Entities;
using Renterel.Forms.DebiteurCrediteur;
using DebCred = CommonTypes.Entities.DebCred;
using ShopDataBase = Renterel.BusinessLayer.RenterelObjects.ShopDataBase;

namespace Renterel.Forms.Webshop
{
    public partial class frmWebShopImportBase : RenterelForm
    {

        /// <summary>
        /// Next debtor number to give a newly approved prospect. Init replaces the zero start value
        /// with the administration's free number, and each approval of a new prospect takes the
        /// current value and advances it with Next(). Resetting a prospect clears its NieuwNummer
        /// but does not move this counter back.
        /// </summary>
        protected B36 VrijDebNummer = new B36(0L);

        /// <summary>
        /// The DesignMode check keeps the form from touching App.Current and saved state while it
        /// is being edited in the Windows Forms designer. At run time it becomes an MDI child of
        /// the main window and restores the layout stored under its Name.
        /// </summary>
        public frmWebShopImportBase()
        {
            InitializeComponent();
            if (!this.DesignMode)
            {
                MdiParent = (Form)App.Current.MainForm;
                LoadState(this.Name);
                ApplyFormState();
            }
        }

        #region CustomerList

        /// <summary>
        /// On a right-click over a row, builds a fresh context menu whose entries reuse the button
        /// handlers. Those handlers work on dgCustomers.SelectedItems, so the menu acts on the
        /// whole selection and not just the clicked row. Clicks where e.Item is null show nothing.
        /// </summary>
        protected void dgCustomers_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            if (e.MouseEventArgs.Button == MouseButtons.Right)
            {
                // Show list
                if (e.Item != null)
                {
                    ContextMenu cm = new ContextMenu();

                    FillCustomerContextMenu(cm, (ShopDataWithStatus)e.Item.Data);

                    cm.Show(dgCustomers, e.MouseEventArgs.Location);
                }
            }
        }

        /// <summary>
        /// Rebuilds the customer grid from ShopData and tries to keep the user's place. The
        /// selected row's ID is remembered, taken from Data itself when it is an int or from
        /// BaseEntity.ID otherwise. After SetData the row with that ID is selected again and
        /// scrolled into view. Example: if prospect 42 was selected and is still listed, it is
        /// reselected; if it is gone, the old first visible row is restored instead.
        /// </summary>
        protected void ReloadCustomerData()
        {
            dgCustomers.ClearCache();

            int id = 0;
            // Onthoud selectie
            if (dgCustomers.GetSelectedIndex() >= 0)
            {
                Renterel.Controls.VirtualListItem vli = dgCustomers.Find(dgCustomers.GetSelectedIndex());
                if (vli.Data is Int32)
                {
                    id = (int)vli.Data;
                }
                if (vli.Data is BaseEntity)
                {
                    id = ((BaseEntity)vli.Data).ID;
                }
            }
            //Onthoud eerste zichtbaar regel
            int topindex = dgCustomers.GetTopIndex();

            dgCustomers.ClearHighlights();
            ((HierarchicalGrid)dgCustomers).SetData(BuildVirtualListItemsCustomer());
            dgCustomers.Invalidate(true);

            // An ID of 0 means nothing was selected, so this branch is skipped and only the scroll
            // position is restored.
            if (id > 0)
            {
                VirtualListItem vli = dgCustomers.FindID(id);
                if (vli != null)
                {
                    vli.Selected = true;
                    dgCustomers.EnsureVisible(vli);
                    dgCustomers.SetSelectedIndex(vli.ListIndex);
                }
                else
                {
                    dgCustomers.SetTopindex(topindex);
                }
            }
            else
            {
                dgCustomers.SetTopindex(topindex);
            }
        }

        /// <summary>
        /// For each selected prospect, opens the debtor search dialog. On OK with a non-empty code,
        /// it links the prospect to that debtor by setting NieuwNummer to the code and Status to
        /// Merge. With several prospects selected the dialog opens once per prospect, and
        /// cancelling skips only that one.
        /// </summary>
        protected void cmdCustomerChooseExisting_Click(Object sender, EventArgs e)
        {
            foreach (VirtualListItem item in dgCustomers.SelectedItems)
            {
                // Rows whose Data is an int give null from VliToItem, and the as-cast turns any
                // non-Prospect entity into null, so such rows are passed over.
                Prospect entry = VliToItem(item) as Prospect;

                if (entry != null)
                {
                    frmZoekDeb frmZoek = new frmZoekDeb();
                    frmZoek.Init();

                    if (frmZoek.ShowDialog(this) == DialogResult.OK)
                    {
                        String debNR = ((DebCred)frmZoek.SelectedItem).Code.ToString();
                        if (debNR.Length > 0)
                        {
                            entry.NieuwNummer = new B36(debNR);
                            entry.Status = ShopDataWithStatus.ImportStatus.Merge;
                            // The row Type drives the row colouring. Both ready states share the
                            // Goedgekeurd type, matching the mapping in AddVI, while Status keeps
                            // the real distinction.
                            item.Type = (int)ShopDataWithStatus.ImportStatus.Goedgekeurd;
                        }
                    }
                }
            }
            // The grid's cache is cleared before repainting so the changed rows are drawn from
            // their new Type and Status rather than from cached values.
            dgCustomers.ClearCache();
            dgCustomers.Invalidate();
        }

        /// <summary>
        /// The entries mirror the three customer buttons. Linking to an existing debtor is offered
        /// only when the clicked prospect is not already existing, but the handler it calls works
        /// on every selected prospect.
        /// </summary>
        protected void FillCustomerContextMenu(ContextMenu mnuHGContext, ShopDataWithStatus item)
        {
            mnuHGContext.MenuItems.Add(new MenuItem("Afkeuren", new EventHandler(cmdCustomerAfkeuren_Click)));
            mnuHGContext.MenuItems.Add(new MenuItem("Goedkeuren", new EventHandler(cmdCustomerGoedkeuren_Click)));
            mnuHGContext.MenuItems.Add(new MenuItem("Geen actie", new EventHandler(cmdCustomerReset_Click)));
            if (!item.Existing)
            {
                mnuHGContext.MenuItems.Add(new MenuItem("Koppel aan bestaande debiteur...", new EventHandler(cmdCustomerChooseExisting_Click)));
            }
        }

        /// <summary>
        /// Source list for the customer grid, read again on every reload through
        /// BuildVirtualListItemsCustomer.
        /// </summary>
        protected List<Prospect> GetCustomerItems()
        {
            return App.Current.Administratie.ShopData.GetAllTempCustomers();
        }

        /// <summary>
        /// Creates an unattached root item and gives it one child per prospect through AddVI. The
        /// root then builds its hierarchy, sets depths and is marked expanded before SetData
        /// receives it.
        /// </summary>
        protected VirtualListItem BuildVirtualListItemsCustomer()
        {
            VirtualListItem vli = new VirtualListItem();

            foreach (Prospect entry in GetCustomerItems())
            {
                AddVI(vli, entry);
            }

            vli.BuildHierarchy();
            vli.SetDepth();

            vli.Expanded = true;
            return vli;
        }

        /// <summary>
        /// New prospects get the current VrijDebNummer and status Goedgekeurd. Existing ones keep
        /// their own Nummer, converted to B36, and get Merge. Example: with free number N and three
        /// new prospects selected, they receive N, N.Next() and the one after, in the order
        /// SelectedItems yields them, and VrijDebNummer ends three steps on. Approving an approved
        /// new prospect again takes a further number.
        /// </summary>
        private void cmdCustomerGoedkeuren_Click(object sender, EventArgs e)
        {
            foreach (VirtualListItem item in dgCustomers.SelectedItems)
            {
                Prospect entry = item.Data as Prospect;
                if (entry != null)
                {
                    if (!entry.Existing)
                    {
                        entry.NieuwNummer = VrijDebNummer;
                        VrijDebNummer = VrijDebNummer.Next();
                        entry.Status = ShopDataWithStatus.ImportStatus.Goedgekeurd;
                        item.Type = (int)ShopDataWithStatus.ImportStatus.Goedgekeurd;
                    }
                    else
                    {
                        entry.NieuwNummer = new B36(entry.Nummer);
                        entry.Status = ShopDataWithStatus.ImportStatus.Merge;
                        item.Type = (int)ShopDataWithStatus.ImportStatus.Goedgekeurd;
                    }
                }
            }
            dgCustomers.ClearCache();
            dgCustomers.Invalidate();
        }

        /// <summary>
        /// Marks every selected prospect as rejected. NieuwNummer is left as it was, so a number
        /// given by an earlier approval stays on the entity.
        /// </summary>
        private void cmdCustomerAfkeuren_Click(object sender, EventArgs e)
        {
            foreach (VirtualListItem item in dgCustomers.SelectedItems)
            {
                if (item.Data is Prospect)
                {
                    ((Prospect)item.Data).Status = ShopDataWithStatus.ImportStatus.Afgekeurd;
                    item.Type = (int)ShopDataWithStatus.ImportStatus.Afgekeurd;
                }
            }
            dgCustomers.ClearCache();
            dgCustomers.Invalidate();
        }

        /// <summary>
        /// Returns the selected prospects to the undecided state: status None, no new number and
        /// row Type 0. ProcessProspects leaves prospects in this state out of what it sends.
        /// </summary>
        private void cmdCustomerReset_Click(Object sender, EventArgs e)
        {
            foreach (VirtualListItem item in dgCustomers.SelectedItems)
            {
                Prospect entry = item.Data as Prospect;
                if (entry != null)
                {
                    entry.Status = ShopDataWithStatus.ImportStatus.None;
                    entry.NieuwNummer = null;
                    item.Type = 0;
                }
            }
            dgCustomers.ClearCache();
            dgCustomers.Invalidate();
        }

        /// <summary>
        /// Supplies the text for the computed columns of both grids, since Init wires this handler
        /// to each. The "nieuw" column shows nieuw or update depending on Existing, and
        /// "importstatus" shows the decision, with Merge displayed the same as Goedgekeurd. Other
        /// column names, and rows whose Data is not a ShopDataWithStatus, are left untouched.
        /// </summary>
        private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
        {
            ShopDataWithStatus entry = e.Row.Data as ShopDataWithStatus;
            if (entry != null)
            {
                String name = e.ColumnHeader.Name;
                if (name == "nieuw")
                {
                    if (!entry.Existing)
                        e.Column.Value = "nieuw";
                    else
                        e.Column.Value = "update";
                }
                else if (name == "importstatus")
                {
                    // Statuses not listed in the switch show as an empty cell, the same as
                    // None.
                    String s = "";
                    switch (entry.Status)
                    {
                        case ShopDataWithStatus.ImportStatus.Afgekeurd:
                            s = "Afgekeurd";
                            break;

                        case ShopDataWithStatus.ImportStatus.Goedgekeurd:
                        case ShopDataWithStatus.ImportStatus.Merge:
                            s = "Goedgekeurd";
                            break;

                        case ShopDataWithStatus.ImportStatus.None:
                            s = "";
                            break;
                    }
                    e.Column.Value = s;
                }
            }
        }
        #endregion

        #region OrderList

        /// <summary>
        /// Builds the order tree the same way the customer tree is built, with one child per entry
        /// from GetOrderItems.
        /// </summary>
        protected VirtualListItem BuildVirtualListItemsOrder()
        {
            VirtualListItem vli = new VirtualListItem();

            foreach (ImportObjectOrder entry in GetOrderItems())
            {
                AddVI(vli, entry);
            }

            vli.BuildHierarchy();
            vli.SetDepth();

            vli.Expanded = true;
            return vli;
        }

        /// <summary>
        /// Same as the customer grid's right-click handler. The menu entries act on every selected
        /// order.
        /// </summary>
        protected void dgOrders_MouseClick(object sender, HierarchicalGrid.HierarchicalGridEventArgs e)
        {
            if (e.MouseEventArgs.Button == MouseButtons.Right)
            {
                // Show list
                if (e.Item != null)
                {
                    ContextMenu cm = new ContextMenu();

                    FillOrderContextMenu(cm, (ShopDataWithStatus)e.Item.Data);

                    cm.Show(dgOrders, e.MouseEventArgs.Location);
                }
            }
        }

        /// <summary>
        /// Same selection-keeping reload as ReloadCustomerData, applied to dgOrders.
        /// </summary>
        protected void ReloadOrderData()
        {
            dgOrders.ClearCache();

            int id = 0;
            // Onthoud selectie
            if (dgOrders.GetSelectedIndex() >= 0)
            {
                Renterel.Controls.VirtualListItem vli = dgOrders.Find(dgOrders.GetSelectedIndex());
                if (vli.Data is Int32)
                {
                    id = (int)vli.Data;
                }
                if (vli.Data is BaseEntity)
                {
                    id = ((BaseEntity)vli.Data).ID;
                }
            }
            //Onthoud eerste zichtbaar regel
            int topindex = dgOrders.GetTopIndex();

            dgOrders.ClearHighlights();
            ((HierarchicalGrid)dgOrders).SetData(BuildVirtualListItemsOrder());
            dgOrders.Invalidate(true);

            if (id > 0)
            {
                VirtualListItem vli = dgOrders.FindID(id);
                if (vli != null)
                {
                    vli.Selected = true;
                    dgOrders.EnsureVisible(vli);
                    dgOrders.SetSelectedIndex(vli.ListIndex);
                }
                else
                {
                    dgOrders.SetTopindex(topindex);
                }
            }
            else
            {
                dgOrders.SetTopindex(topindex);
            }
        }


        /// <summary>
        /// Orders get only the three decision entries, matching the order buttons; there is no
        /// entry for linking to an existing record.
        /// </summary>
        protected void FillOrderContextMenu(ContextMenu mnuHGContext, ShopDataWithStatus item)
        {
            mnuHGContext.MenuItems.Add(new MenuItem("Afkeuren", new EventHandler(cmdOrderAfkeuren_Click)));
            mnuHGContext.MenuItems.Add(new MenuItem("Goedkeuren", new EventHandler(cmdOrderGoedkeuren_Click)));
            mnuHGContext.MenuItems.Add(new MenuItem("Geen actie", new EventHandler(cmdOrderReset_Click)));
        }

        /// <summary>
        /// Source list for the order grid, read again on every reload.
        /// </summary>
        protected List<ImportObjectOrder> GetOrderItems()
        {
            return App.Current.Administratie.ShopData.GetAllTempOrders();
        }

        private void ShopData_ShopDataChanged(CommonTypes.Data.Action action, ShopDataCollection items)
        {
        }


        /// <summary>
        /// Approving an order changes only its Status and row Type. No number is assigned, unlike
        /// approving a prospect.
        /// </summary>
        private void cmdOrderGoedkeuren_Click(object sender, EventArgs e)
        {
            foreach (VirtualListItem item in dgOrders.SelectedItems)
            {
                ImportObjectOrder entry = item.Data as ImportObjectOrder;
                if (entry != null)
                {
                    entry.Status = ShopDataWithStatus.ImportStatus.Goedgekeurd;
                    item.Type = (int)ShopDataWithStatus.ImportStatus.Goedgekeurd;
                }
            }
            dgOrders.ClearCache();
            dgOrders.Invalidate();
        }

        /// <summary>
        /// Marks every selected order as rejected; ProcessProspects sends these along with the
        /// approved ones.
        /// </summary>
        private void cmdOrderAfkeuren_Click(object sender, EventArgs e)
        {
            foreach (VirtualListItem item in dgOrders.SelectedItems)
            {
                ImportObjectOrder entry = item.Data as ImportObjectOrder;
                if (entry != null)
                {
                    entry.Status = ShopDataWithStatus.ImportStatus.Afgekeurd;
                    item.Type = (int)ShopDataWithStatus.ImportStatus.Afgekeurd;
                }
            }
            dgOrders.ClearCache();
            dgOrders.Invalidate();
        }

        /// <summary>
        /// Puts the selected orders back to None with row Type 0, so they are not sent on
        /// processing.
        /// </summary>
        private void cmdOrderReset_Click(Object sender, EventArgs e)
        {
            foreach (VirtualListItem item in dgOrders.SelectedItems)
            {
                ImportObjectOrder entry = item.Data as ImportObjectOrder;
                if (entry != null)
                {
                    entry.Status = ShopDataWithStatus.ImportStatus.None;
                    item.Type = 0;
                }
            }
            dgOrders.ClearCache();
            dgOrders.Invalidate();
        }

        #endregion

        /// <summary>
        /// The order of steps matters here. base.Init runs first, and the free debtor number is
        /// fetched before any approval can use it. Both grids are then fully configured and have
        /// their events hooked before ReloadData fills them. Each grid gets its webshop grid
        /// definition as its main layout and again as header collections 1 and 2, which are given
        /// light green and salmon backgrounds with black text.
        /// </summary>
        public override void Init()
        {
            base.Init();

            VrijDebNummer = new B36(App.Current.Administratie.DebCred.GetFreeDebNummer());
            
            dgCustomers.Init(GetGridDef("debcred", "webshop"));
            dgCustomers.SetColumnHeaderCollection(1, GetGridDef("debcred", "webshop")); 
            dgCustomers.ColDefs[1].BackgroundBrush = System.Drawing.Brushes.LightGreen;
            dgCustomers.ColDefs[1].ForegroundBrush = System.Drawing.Brushes.Black;
            dgCustomers.SetColumnHeaderCollection(2, GetGridDef("debcred", "webshop"));
            dgCustomers.ColDefs[2].BackgroundBrush = System.Drawing.Brushes.Salmon;
            dgCustomers.ColDefs[2].ForegroundBrush = System.Drawing.Brushes.Black;

            // Turns on multi-select, overriding the designer value of false, so the buttons and
            // menu entries can act on several rows at once.
            dgCustomers.MultiSelect = true;
            dgCustomers.MouseClick += new HierarchicalGrid.MouseClickHandler(dgCustomers_MouseClick);
            dgCustomers.RetrieveVirtualColumn += new HierarchicalGrid.RetrieveVirtualColumnHandler(dataGrid1_RetrieveVirtualColumn);

            App.Current.Administratie.ShopData.ShopDataChanged += new ShopDataBase.ShopDataChangedHandler(ShopData_ShopDataChanged);

            dgOrders.Init(GetGridDef("factuur", "webshop"));
            dgOrders.SetColumnHeaderCollection(1, GetGridDef("factuur", "webshop"));
            dgOrders.ColDefs[1].BackgroundBrush = System.Drawing.Brushes.LightGreen;
            dgOrders.ColDefs[1].ForegroundBrush = System.Drawing.Brushes.Black;
            dgOrders.SetColumnHeaderCollection(2, GetGridDef("factuur", "webshop"));
            dgOrders.ColDefs[2].BackgroundBrush = System.Drawing.Brushes.Salmon;
            dgOrders.ColDefs[2].ForegroundBrush = System.Drawing.Brushes.Black;

            dgOrders.MultiSelect = true;
            dgOrders.MouseClick += new HierarchicalGrid.MouseClickHandler(dgOrders_MouseClick);
            dgOrders.RetrieveVirtualColumn += new HierarchicalGrid.RetrieveVirtualColumnHandler(dataGrid1_RetrieveVirtualColumn);

            App.Current.Administratie.ShopData.ShopDataChanged += new ShopDataBase.ShopDataChangedHandler(ShopData_ShopDataChanged);

            ReloadData();
        }

        /// <summary>
        /// Rebuilds both grids, customers first and then orders. Each one keeps its own selection
        /// and scroll position.
        /// </summary>
        protected void ReloadData()
        {
            ReloadCustomerData();
            ReloadOrderData();
        }



        /// <summary>
        /// Creates a row with no parent, so the caller has to attach it to a tree.
        /// </summary>
        protected VirtualListItem AddVI(ShopDataWithStatus item)
        {
            return AddVI(null, item);
        }

        /// <summary>
        /// Wraps an entity in an expanded row whose Type follows its current Status. Rows rebuilt
        /// from ShopData therefore keep the colouring of a decision made earlier, with Merge mapped
        /// to the same Type as Goedgekeurd. When a parent is given, the row is added to it before
        /// its depth is set.
        /// </summary>
        protected VirtualListItem AddVI(VirtualListItem parent, ShopDataWithStatus item)
        {
            VirtualListItem vli = new VirtualListItem();

            vli.Data = item;
            vli.Expanded = true;
            switch (item.Status)
            {
                case ShopDataWithStatus.ImportStatus.Afgekeurd: 
                    vli.Type = (int)ShopDataWithStatus.ImportStatus.Afgekeurd;
                    break;
                case ShopDataWithStatus.ImportStatus.Goedgekeurd:
                case ShopDataWithStatus.ImportStatus.Merge:
                    vli.Type = (int)ShopDataWithStatus.ImportStatus.Goedgekeurd;
                    break;
                case ShopDataWithStatus.ImportStatus.None:
                    vli.Type = (int)ShopDataWithStatus.ImportStatus.None;
                    break;
            }

            if (parent != null)
                parent.Add(vli);
            vli.SetDepth();

            return vli;
        }

        /// <summary>
        /// Returns the row's entity, or null when the row is null or holds an int ID instead of an
        /// entity.
        /// </summary>
        protected BaseEntity VliToItem(VirtualListItem vli)
        {
            if (vli == null)
                return null;
            if (vli.Data is Int32)
            {
                return null;
            }
            else
            {
                return (BaseEntity)vli.Data;
            }
        }

        private delegate void ShopDataChangedHandler(CommonTypes.Data.Action action, ShopDataCollection items);

        private void frmWebShopImportBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            CloseAction();
        }

        /// <summary>
        /// Removing the ShopDataChanged handler stops the long-lived ShopData from keeping a
        /// reference to the closed form through its event. The null check covers the case where the
        /// administration is already gone when the form closes.
        /// </summary>
        protected void CloseAction()
        {
            if (App.Current.Administratie != null)
            {
                App.Current.Administratie.ShopData.ShopDataChanged -= new ShopDataBase.ShopDataChangedHandler(ShopData_ShopDataChanged);
            }
        }

        /// <summary>
        /// Runs ProcessProspects under a modal progress window, then shows the confirmation and
        /// closes the form. Closing raises FormClosed, which runs CloseAction.
        /// </summary>
        private void cmdProcess_Click(object sender, EventArgs e)
        {
            App.Current.OpenModalProgressFeedback("Verwerken", true, ProcessProspects);
            App.Current.ShowMessage("Beoordelingen klaargezet voor synchronisatie", "Beoordelen prospects", MessageBoxButtons.OK, MessageBoxIcon.Information, this);
            Close();
        }

        /// <summary>
        /// Collects decisions from the rows already loaded in each grid (data.Items) rather than
        /// reading ShopData again. Prospects are handed to VerwerkProspects before any order is
        /// checked, and then the orders go to VerwerkOrders. Either list may be empty and is still
        /// passed on.
        /// </summary>
        private void ProcessProspects()
        {
            List<Prospect> prospects = new List<Prospect>();
            List<ImportObjectOrder> orders = new List<ImportObjectOrder>();
            foreach (VirtualListItem item in dgCustomers.data.Items)
            {
                Prospect entry = item.Data as Prospect;
                if (entry != null)
                {
                    ShopDataWithStatus.ImportStatus status = ((ShopDataWithStatus)entry).Status;
                    // Only decided prospects are sent. None entries stay out of the list,
                    // and rejections are sent along with approvals.
                    if (status == ShopDataWithStatus.ImportStatus.Goedgekeurd ||
                        status == ShopDataWithStatus.ImportStatus.Merge ||
                        status == ShopDataWithStatus.ImportStatus.Afgekeurd)
                    {
                        prospects.Add(entry);
                    }
                }
            }

            App.Current.Administratie.Webshop.VerwerkProspects(prospects);

            foreach (VirtualListItem item in dgOrders.data.Items)
            {
                ImportObjectOrder entry = item.Data as ImportObjectOrder;
                if (entry != null)
                {
                    ShopDataWithStatus.ImportStatus status = ((ShopDataWithStatus)entry).Status;
                    // Order approval only ever sets Goedgekeurd, so Merge is not
                    // checked here.
                    if (status == ShopDataWithStatus.ImportStatus.Goedgekeurd ||
                        status == ShopDataWithStatus.ImportStatus.Afgekeurd)
                    {
                        orders.Add(entry);
                    }
                }
            }

            App.Current.Administratie.Webshop.VerwerkOrders(orders);
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            Close();
        }

    }
}
