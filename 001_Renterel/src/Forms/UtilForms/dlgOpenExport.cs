/*
 * After an export, offers to show the written file in the file explorer. ShowFor creates, shows
 * and disposes the dialog, so a caller needs only that one call.
 */
using System;
using System.Windows.Forms;

namespace Renterel.Forms.UtilForms
{
    /// <summary>
    /// Shown after an export file is written: the user may have it shown in the file explorer.
    /// The choice is remembered in the master setting openexportfile.
    /// </summary>
    public class dlgOpenExport : Form
    {
        public CheckBox chkOpen;
        private Label lblDone;
        private Button cmdOK;
        private Button cmdCancel;

        public dlgOpenExport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks after an export whether to show fileName; the checkbox starts from the saved
        /// choice, which is saved again only on OK.
        /// </summary>
        public static void ShowFor(Form owner, string title, string fileName)
        {
            dlgOpenExport dlg = new dlgOpenExport();
            dlg.Text = title;
            // The setting is stored as "true" or "false" and defaults to "false" when absent, so
            // the first time the box starts unchecked.
            dlg.chkOpen.Checked = MelriNor.Conversions.StringToBool(App.Current.BusinessLayer.Master.Settings.GetSetting("openexportfile", "false"));
            // Annuleren or closing the window opens nothing and leaves the saved choice as it was.
            if (dlg.ShowDialog(owner) == DialogResult.OK)
            {
                App.Current.BusinessLayer.Master.Settings.SetSetting("openexportfile", dlg.chkOpen.Checked ? "true" : "false");
                if (dlg.chkOpen.Checked)
                    App.Current.HighlightInExplorer(fileName);
            }
            dlg.Dispose();
        }

        private void InitializeComponent()
        {
            this.lblDone = new Label();
            this.chkOpen = new CheckBox();
            this.cmdOK = new Button();
            this.cmdCancel = new Button();
            this.SuspendLayout();
            this.lblDone.Location = new System.Drawing.Point(12, 12);
            this.lblDone.Size = new System.Drawing.Size(260, 20);
            this.lblDone.Text = "Het bestand is aangemaakt.";
            this.chkOpen.Location = new System.Drawing.Point(12, 38);
            this.chkOpen.Size = new System.Drawing.Size(260, 20);
            this.chkOpen.Text = "Bestand tonen in verkenner";
            this.chkOpen.TabIndex = 0;
            this.cmdOK.DialogResult = DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(116, 72);
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "OK";
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(197, 72);
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Annuleren";
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(284, 107);
            this.Controls.Add(this.lblDone);
            this.Controls.Add(this.chkOpen);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "dlgOpenExport";
            this.ResumeLayout(false);
        }
    }
}
