using System;
using System.Windows.Forms;
using CommonTypes.Entities;
using MelriNor.Xml;
using Renterel.Controls;
using Renterel.Forms.UtilForms;

namespace Renterel.Forms
{
    /// <summary>
    /// Master-data list (accounts, VAT groups, articles): the grid lists the records, the edit
    /// panel under it shows the selected one. Nieuw empties the panel, Opslaan inserts (ID 0) or
    /// updates, Verwijderen flags the shown record deleted. Grid "default" and the edit
    /// definition come from Forms.xml form FormName.
    /// </summary>
    public abstract class frmBeheerBase : RenterelForm
    {
        protected Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        protected EditPanel editPanel1 = new EditPanel();
        /// <summary>Dataset name and template key for Afdrukken; no template, no print button.</summary>
        protected string PrintDataKey, PrintTemplate;
        private Button cmdPrint = new Button { Text = "Afdrukken" };
        private string formName, firstField;
        private FormKeys formKey;

        protected frmBeheerBase(string name, string title, string form, string focusField, FormKeys key)
        {
            Name = name;
            Text = title;
            formName = form;
            firstField = focusField;
            formKey = key;
            ClientSize = new System.Drawing.Size(680, 560);

            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.MultiSelect = false;
            editPanel1.Dock = DockStyle.Bottom;
            editPanel1.Height = 220;
            editPanel1.AutoScroll = true;

            Button cmdNew = new Button { Text = "Nieuw" };
            cmdNew.Click += (s, e) => NewItem();
            Button cmdSave = new Button { Text = "Opslaan" };
            cmdSave.Click += (s, e) => Save();
            Button cmdDelete = new Button { Text = "Verwijderen" };
            cmdDelete.Click += cmdDelete_Click;
            cmdPrint.Click += cmdPrint_Click;
            Button cmdClose = new Button { Text = "Sluiten", DialogResult = DialogResult.Cancel };
            cmdClose.Click += (s, e) => Close();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cmdClose, cmdPrint, cmdDelete, cmdSave, cmdNew });

            // Docked from the last added up: buttons, edit panel, splitter, then the grid fills.
            Controls.Add(dataGrid1);
            Controls.Add(new Splitter { Dock = DockStyle.Bottom });
            Controls.Add(editPanel1);
            Controls.Add(buttons);
            CancelButton = cmdClose;
            FormClosed += (s, e) => App.Current.MainForm.FormManager.Remove(new FormKey(formKey));

            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        /// <summary>Fills dataGrid1 with the current records.</summary>
        protected abstract void LoadGrid();

        /// <summary>A copy of the stored record, to be changed and saved.</summary>
        protected abstract BaseEntity SelectItem(int id);

        protected abstract BaseEntity CreateItem(int parentId);

        protected abstract void FromDisplayString(BaseEntity item, string name, string value);

        /// <summary>Inserts or updates the record; returns why it was not stored, or null.</summary>
        protected abstract string Store(BaseEntity item);

        /// <summary>Flags the record deleted; returns why it may not be deleted, or null.</summary>
        protected abstract string DeleteItem(int id);

        /// <summary>Lets a screen change a grid or edit definition before use.</summary>
        protected virtual Node ProcessDef(Node def)
        {
            return def;
        }

        protected virtual BaseEntityCollection PrintData()
        {
            return null;
        }

        public override void Init()
        {
            dataGrid1.Init(ProcessDef(GetGridDef(formName, "default")));
            dataGrid1.SelectionChanged += dataGrid1_SelectionChanged;
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            editPanel1.PanelDef = ProcessDef(GetEditDef(formName));
            editPanel1.DrawPanel(this);
            editPanel1.EditPanelFinished += (s, e) => Save();
            cmdPrint.Visible = PrintTemplate != null;
            LoadGrid();
            NewItem();
        }

        /// <summary>
        /// Called from the BL's changed events, which may come from another thread: the grid is
        /// rebuilt on the UI thread.
        /// </summary>
        protected void DataChanged()
        {
            if (InvokeRequired)
                Invoke(new MethodInvoker(DataChanged));
            else if (!IsDisposed)
            {
                try
                {
                    LoadGrid();
                }
                catch (Exception ex)
                {
                    App.Current.WriteErrorLog(ex);
                }
            }
        }

        protected static int ParentOf(BaseEntity item)
        {
            HierarchicalBaseEntity h = item as HierarchicalBaseEntity;
            return h != null ? h.ParentID : 0;
        }

        protected virtual void ShowItem(BaseEntity item)
        {
            editPanel1.ClearForm();
            editPanel1.SetFormValues(item);
            editPanel1.EnableEdit(item.ID, ParentOf(item));
        }

        /// <summary>
        /// A new record gets the parent of the selected one, so it lands beside it in a tree.
        /// </summary>
        protected void NewItem()
        {
            BaseEntity selected = editPanel1.ID > 0 ? SelectItem(editPanel1.ID) : null;
            ShowItem(CreateItem(selected != null ? ParentOf(selected) : 0));
            editPanel1.SetFieldFocus(firstField);
        }

        private void dataGrid1_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGrid1.SelectedItems.Count == 1)
            {
                BaseEntity item = dataGrid1.SelectedItems[0].Data as BaseEntity;
                if (item != null)
                    ShowItem(item);
            }
        }

        protected void Save()
        {
            BaseEntity item = editPanel1.ID > 0 ? SelectItem(editPanel1.ID) : CreateItem(editPanel1.ParentID);
            if (item == null)
                return;
            foreach (var kvp in editPanel1.GetFormValues())
                FromDisplayString(item, kvp.Key, kvp.Value == null ? "" : kvp.Value.ToString());

            var cursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                string msg = Store(item);
                if (msg != null)
                    App.Current.ShowMessage(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                else
                {
                    // The changed event has rebuilt the grid; the stored record stays in the panel.
                    editPanel1.EnableEdit(item.ID, ParentOf(item));
                    VirtualListItem li = dataGrid1.FindID(item.ID);
                    if (li != null)
                    {
                        dataGrid1.SetSelectedIndex(li.ListIndex);
                        dataGrid1.EnsureVisible(li.ListIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
            App.Current.SetCursor(cursor);
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            if (editPanel1.ID <= 0 || App.Current.ShowMessage("Dit item verwijderen?", "Item verwijderen", MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) != DialogResult.Yes)
                return;
            try
            {
                string msg = DeleteItem(editPanel1.ID);
                if (msg != null)
                    App.Current.ShowMessage(msg, "Item verwijderen", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                else
                {
                    editPanel1.EnableEdit(0, 0);
                    NewItem();
                }
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
        }

        private void cmdPrint_Click(object sender, EventArgs e)
        {
            dlgOutputSelection dlg = new dlgOutputSelection();
            if (dlg.ShowDialog(this) == DialogResult.OK)
                Print(dlg.Output, PrintDataKey, PrintData(), PrintTemplate);
            dlg.Dispose();
        }
    }
}
