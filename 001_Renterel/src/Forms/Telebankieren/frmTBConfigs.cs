/*
 * Lists the administration's bank settings in a grid and lets the user add, edit or delete one.
 * Init fills the grid from BankSettings.LoadAll and subscribes to BankSettingsChanged. Every later
 * change that raises that event reloads the whole list, so a delete here shows up through the
 * event and not through a direct refresh. Editing and double-clicking both go through Selected,
 * which reads the chosen entry again by ID before frmImport gets it. FormClosed unsubscribes the
 * handler and removes the TBConfigs key from the form manager.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using CommonTypes.Data;
using CommonTypes.Entities;

namespace Renterel.Forms.Telebankieren
{
    /// <summary>
    /// The bank-import configurations of the administration. Nieuw and Bewerken open frmImport
    /// (registered as TBImport, with the configuration id as SubKey for a stored one), from which
    /// the import is started.
    /// </summary>
    public class frmTBConfigs : RenterelForm
    {
        private Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();

        public frmTBConfigs()
        {
            Name = "frmTBConfigs";
            Text = "Telebankieren instellingen";
            ClientSize = new System.Drawing.Size(640, 320);
            dataGrid1.Dock = DockStyle.Fill;
            // Selected only returns an entry when exactly one row is selected, so the grid allows
            // no more than one.
            dataGrid1.MultiSelect = false;

            // With RightToLeft flow the first button added sits rightmost: Sluiten ends at the
            // right and Nieuw at the left.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(Knop("Sluiten", (s, e) => Close()));
            buttons.Controls.Add(Knop("Verwijderen", cmdDelete_Click));
            buttons.Controls.Add(Knop("Bewerken", (s, e) => Bewerken()));
            // Nieuw uses a TBImport key without a SubKey, so it never matches the
            // per-configuration keys that Bewerken builds.
            buttons.Controls.Add(Knop("Nieuw", (s, e) => App.Current.MainForm.FormManager.OpenForm(new FormKey(FormKeys.TBImport))));
            Controls.Add(dataGrid1);
            Controls.Add(buttons);
            FormClosed += frmTBConfigs_FormClosed;

            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        public override void Init()
        {
            dataGrid1.Init(GetGridDef("tbconfigs", "default"));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.MouseDoubleClick += (s, e) => Bewerken();
            dataGrid1.SetData(App.Current.Administratie.BankSettings.LoadAll());
            App.Current.Administratie.BankSettings.BankSettingsChanged += BankSettings_Changed;
        }

        private void BankSettings_Changed(CommonTypes.Data.Action action, BankSettingsCollection items)
        {
            // The event may come from another thread.
            if (InvokeRequired)
                Invoke(new MethodInvoker(() => BankSettings_Changed(action, items)));
            else if (!IsDisposed)
            {
                // Reached only on the UI thread and only while the form is not disposed, so an
                // event that arrives after closing touches no control. The action and changed
                // items are ignored and the full list is loaded again.
                dataGrid1.ClearCache();
                dataGrid1.SetData(App.Current.Administratie.BankSettings.LoadAll());
                dataGrid1.Invalidate(true);
            }
        }

        /// <summary>
        /// Returns null unless exactly one selected row holds a BankSettings. In that case the
        /// entry is fetched again through BankSettings.Select by its ID, rather than the grid's row
        /// object being used.
        /// </summary>
        private BankSettings Selected()
        {
            if (dataGrid1.SelectedItems.Count != 1 || !(dataGrid1.SelectedItems[0].Data is BankSettings))
                return null;
            return App.Current.Administratie.BankSettings.Select(((BankSettings)dataGrid1.SelectedItems[0].Data).ID);
        }

        private void Bewerken()
        {
            BankSettings bs = Selected();
            if (bs == null)
                return;
            // The ID in invariant culture becomes the SubKey, so each configuration gets its own
            // key; for example, ID 12 gives SubKey "12". The lambda only builds and initialises
            // frmImport for that key.
            FormKey fk = new FormKey(FormKeys.TBImport) { SubKey = bs.ID.ToString(CultureInfo.InvariantCulture) };
            App.Current.MainForm.FormManager.ShowOnce(fk, () =>
            {
                frmImport imp = new frmImport();
                imp.Init(bs);
                return imp;
            });
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            BankSettings bs = Selected();
            // With no selection nothing is asked. Button2 makes "Nee" the default, so deleting
            // needs an explicit Yes.
            if (bs != null && App.Current.ShowMessage("Instelling '" + bs.Name + "' verwijderen?", Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) == DialogResult.Yes)
            {
                try
                {
                    // A failing delete is handed to HandleDBError. On success the grid is
                    // refreshed by the BankSettingsChanged event, not by this method.
                    App.Current.Administratie.BankSettings.Delete(bs.ID, DeletedBy.User);
                }
                catch (Exception ex)
                {
                    HandleDBError(ex);
                }
            }
        }

        /// <summary>
        /// Administratie is checked for null before unsubscribing; the form-manager key is removed
        /// either way.
        /// </summary>
        private void frmTBConfigs_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (App.Current.Administratie != null)
                App.Current.Administratie.BankSettings.BankSettingsChanged -= BankSettings_Changed;
            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.TBConfigs));
        }
    }
}
