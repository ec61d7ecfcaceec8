/*
 * Lists every template from Templates.GetAllTemplates in a grid, and lets the user open, copy or
 * delete the selected one. Init loads the grid and then subscribes to TemplateListChanged, whose
 * handler reloads the whole list. FormClosed removes that subscription and the form's FormManager
 * entry. Every action works on Selected(), which gives null unless exactly one row is selected.
 * The location column is not stored on the template; RetrieveVirtualColumn fills it when the grid
 * asks for it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;

namespace Renterel.Forms.Management.Templates
{
    /// <summary>
    /// Every print and e-mail template in the program folder, the administration and data
    /// folders, the master and administration databases and the repository
    /// (Templates.GetAllTemplates). Openen edits one in frmTemplateEdit; Kopiëren stores a copy
    /// in another place; Verwijderen deletes one that is not a program template.
    /// </summary>
    public class frmPrintTemplateOverzicht : RenterelForm
    {
        /// <summary>
        /// Multi-selection is switched off in the constructor, but Selected still checks that
        /// exactly one row is selected.
        /// </summary>
        private Renterel.Controls.DataGrid dataGrid1 = new Renterel.Controls.DataGrid();
        private Button cmdCopy;

        /// <summary>
        /// Builds the grid and the button bar in code. The bar flows right to left, so the first
        /// button added, Sluiten, ends up rightmost and Openen leftmost. Saved window state is
        /// applied only outside the designer.
        /// </summary>
        public frmPrintTemplateOverzicht()
        {
            Name = "frmPrintTemplateOverzicht";
            Text = "Afdruktemplates";
            ClientSize = new System.Drawing.Size(760, 420);
            dataGrid1.Dock = DockStyle.Fill;
            dataGrid1.MultiSelect = false;

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(Knop("Sluiten", (s, e) => Close()));
            buttons.Controls.Add(Knop("Verwijderen", cmdDelete_Click));
            buttons.Controls.Add(cmdCopy = Knop("Kopiëren naar...", cmdCopy_Click));
            buttons.Controls.Add(Knop("Openen", (s, e) => Openen()));
            // The Fill grid is added before the Bottom panel, so docking gives the panel its strip
            // and the grid takes the rest.
            Controls.Add(dataGrid1);
            Controls.Add(buttons);
            FormClosed += frmPrintTemplateOverzicht_FormClosed;

            if (!DesignMode)
            {
                LoadState(Name);
                ApplyFormState();
            }
        }

        /// <summary>
        /// Runs after the constructor. The change subscription is made after the first load, and
        /// FormClosed removes it again.
        /// </summary>
        public override void Init()
        {
            dataGrid1.Init(GetGridDef("template", "default"));
            dataGrid1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            dataGrid1.SetColumnWidths(ColumnWidths);
            dataGrid1.RetrieveVirtualColumn += dataGrid1_RetrieveVirtualColumn;
            dataGrid1.MouseDoubleClick += (s, e) => Openen();
            LoadGrid();
            App.Current.Administratie.Templates.TemplateListChanged += Templates_Changed;
        }

        /// <summary>
        /// Drops cached rows and hands the grid the complete list again. It runs once from Init and
        /// again on every list change.
        /// </summary>
        private void LoadGrid()
        {
            dataGrid1.ClearCache();
            dataGrid1.SetData(App.Current.Administratie.Templates.GetAllTemplates());
            dataGrid1.Invalidate(true);
        }

        /// <summary>
        /// Fills only the location column; other columns and rows that are not templates are left
        /// alone. A file template reads 'Programma' when IsSystemTemplate says so, and 'Bestand'
        /// otherwise. A source type outside the switch gets empty text. XMLError appends ' (fout)',
        /// so a master-database template with an XML error reads 'Centrale database (fout)'.
        /// </summary>
        private void dataGrid1_RetrieveVirtualColumn(object sender, VirtualColumnEventArgs e)
        {
            Template t = e.Row.Data as Template;
            if (t == null || e.ColumnHeader.Name != "location")
                return;
            string location = "";
            switch (t.SourceType)
            {
                case TemplateSource.File: location = App.Current.IsSystemTemplate(t) ? "Programma" : "Bestand"; break;
                case TemplateSource.MasterDB: location = "Centrale database"; break;
                case TemplateSource.AdminDB: location = "Administratie database"; break;
                case TemplateSource.Repo: location = "Repository"; break;
            }
            e.Column = new VirtualListItemColumn(t.XMLError ? location + " (fout)" : location, null);
        }

        /// <summary>
        /// The IsDisposed check covers a call queued by BeginInvoke that only runs after the form
        /// has closed.
        /// </summary>
        private void Templates_Changed()
        {
            // Raised by whoever saved or deleted a template, maybe on another thread.
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(Templates_Changed));
            else if (!IsDisposed)
                LoadGrid();
        }

        /// <summary>
        /// Returns null unless exactly one row is selected and that row holds a Template.
        /// </summary>
        private Template Selected()
        {
            return dataGrid1.SelectedItems.Count == 1 ? dataGrid1.SelectedItems[0].Data as Template : null;
        }

        /// <summary>
        /// Opens the editor as a non-modal child of this form's MDI parent; double-clicking a row
        /// comes here too. CTE must be set before Init, because Init reads the template's source.
        /// </summary>
        private void Openen()
        {
            Template t = Selected();
            if (t == null)
                return;
            frmTemplateEdit form = new frmTemplateEdit();
            form.CTE = t;
            form.MdiParent = MdiParent;
            form.Init();
            form.Show();
        }

        /// <summary>
        /// Offers the places a copy can go; the copy keeps the file name of the source.
        /// </summary>
        private void cmdCopy_Click(object sender, EventArgs e)
        {
            Template t = Selected();
            if (t == null)
                return;
            string naam = Path.GetFileName(t.Source.Replace('\\', '/'));
            ContextMenu m = new ContextMenu();
            // Both database targets are always offered. The folder is offered only when the
            // administration has a directory, and the repository only when it reports Online.
            m.MenuItems.Add(new MenuItem("Administratie database", (s, a) => Kopieer(t, "DB.admin://" + naam)));
            m.MenuItems.Add(new MenuItem("Centrale database", (s, a) => Kopieer(t, "DB.master://" + naam)));
            AdministratieInfo ai = App.Current.Administratie.AdministratieInfo;
            if (ai != null && ai.SpecialPath != null && ai.SpecialPath.AdministratieDirectory != null)
                m.MenuItems.Add(new MenuItem("Administratie map", (s, a) => Kopieer(t, "file://" + Path.Combine(ai.SpecialPath.AdministratieDirectory, naam))));
            if (App.Current.Administratie.RepoOnline() == RepoStatus.Online)
                m.MenuItems.Add(new MenuItem("Repository", (s, a) => Kopieer(t, "repo.files://" + App.Current.Administratie.RenterelID + "\\" + naam)));
            // The menu pops up directly below the Kopiëren button.
            m.Show(cmdCopy, new System.Drawing.Point(0, cmdCopy.Height));
        }

        private void Kopieer(Template t, string target)
        {
            Renterel.BusinessLayer.Containers.Templates templates = App.Current.Administratie.Templates;
            // Copying onto the template's own source does nothing; the comparison ignores case.
            if (string.Equals(target, t.Source, StringComparison.OrdinalIgnoreCase))
                return;
            // An existing template at the target is overwritten only after the user answers Yes,
            // and No is the default button.
            if (templates.FindFromSource(target) != null && App.Current.ShowMessage("Template '" + target + "' bestaat al. Overschrijven?", Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, this) != DialogResult.Yes)
                return;
            try
            {
                // The template object for the target receives the contents loaded from the source,
                // stamped with the current time. A false result shows a warning, and an exception
                // goes to HandleDBError.
                if (!templates.SaveTemplate(templates.GetTemplate(target), templates.LoadTemplate(t), System.DateTime.Now))
                    App.Current.ShowMessage("Template kon niet worden gekopieerd", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            Template t = Selected();
            if (t == null)
                return;
            // Program templates are refused before any confirmation is asked.
            if (App.Current.IsSystemTemplate(t))
            {
                App.Current.ShowMessage("Een template van het programma kan niet worden verwijderd", Text, MessageBoxButtons.OK, MessageBoxIcon.Information, this);
                return;
            }
            // The question shows both name and source, and No is the default button.
            if (App.Current.ShowMessage("Template '" + t.Naam + "' (" + t.Source + ") verwijderen?", Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, this) != DialogResult.Yes)
                return;
            try
            {
                if (!App.Current.Administratie.Templates.DeleteTemplate(t))
                    App.Current.ShowMessage("Template kon niet worden verwijderd", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
        }

        private void frmPrintTemplateOverzicht_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The event is unsubscribed only while an administration is still loaded. The
            // FormManager entry is removed in either case.
            if (App.Current.Administratie != null)
                App.Current.Administratie.Templates.TemplateListChanged -= Templates_Changed;
            App.Current.MainForm.FormManager.Remove(new FormKey(FormKeys.TemplateLijst));
        }
    }
}
