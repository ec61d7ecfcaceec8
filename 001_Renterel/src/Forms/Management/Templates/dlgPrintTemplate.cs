/*
 * Callers set the public fields, call Init and show the dialog, then on OK read SelectedTemplate
 * and chkSetDefault. Init fills the list from the virtual LoadTemplates, which a subclass can
 * override to offer other templates.
 */
using System;
using System.Windows.Forms;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Data;

namespace Renterel.Forms.Management.Templates
{
    /// <summary>
    /// Lets the user pick a print template of TemplateType for one of TemplateTargets. SelectedKey
    /// (a template Source) is preselected, else the first; chkSetDefault, shown only with
    /// ShowDefaultOption, asks to make the choice the default.
    /// </summary>
    public class dlgPrintTemplate : Form
    {
        public string ExtraTitleText = "";
        public TemplateType TemplateType = TemplateType.Anders;
        public string SelectedKey = "";
        public bool ShowDefaultOption;
        public StringCollection TemplateTargets = new StringCollection();
        public CheckBox chkSetDefault;
        protected string TitleText = "Kies een afdruktemplate";
        protected ListBox lstTemplates;
        private Button cmdOK;
        private Button cmdCancel;

        public dlgPrintTemplate()
        {
            InitializeComponent();
        }

        public Template SelectedTemplate
        {
            get { return lstTemplates.SelectedItem as Template; }
        }

        protected virtual TemplateCollection LoadTemplates()
        {
            return App.Current.Administratie.Templates.GetTemplates(TemplateType, TemplateTargets);
        }

        public void Init()
        {
            // Example: ExtraTitleText "Factuur" gives "Kies een afdruktemplate - Factuur".
            Text = TitleText + (string.IsNullOrEmpty(ExtraTitleText) ? "" : " - " + ExtraTitleText);
            chkSetDefault.Visible = ShowDefaultOption;
            lstTemplates.Items.Clear();
            foreach (Template t in LoadTemplates())
            {
                lstTemplates.Items.Add(t);
                // When several templates share the same Source, the last one listed stays
                // selected.
                if (t.Source == SelectedKey) lstTemplates.SelectedItem = t;
            }
            // Falls back to the first item when SelectedKey matched none. With an empty list OK is
            // disabled, so the dialog can only be cancelled.
            if (lstTemplates.SelectedIndex < 0 && lstTemplates.Items.Count > 0) lstTemplates.SelectedIndex = 0;
            cmdOK.Enabled = lstTemplates.Items.Count > 0;
        }

        private void lstTemplates_DoubleClick(object sender, EventArgs e)
        {
            // cmdOK closes the dialog with OK through its own DialogResult. A double-click does
            // the same, but only when an item is selected.
            if (SelectedTemplate != null) DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lstTemplates = new ListBox();
            this.chkSetDefault = new CheckBox();
            this.cmdOK = new Button();
            this.cmdCancel = new Button();
            this.SuspendLayout();
            this.lstTemplates.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstTemplates.IntegralHeight = false;
            this.lstTemplates.Location = new System.Drawing.Point(12, 12);
            this.lstTemplates.Size = new System.Drawing.Size(310, 200);
            this.lstTemplates.TabIndex = 0;
            this.lstTemplates.DoubleClick += new EventHandler(this.lstTemplates_DoubleClick);
            this.chkSetDefault.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkSetDefault.Location = new System.Drawing.Point(12, 220);
            this.chkSetDefault.Size = new System.Drawing.Size(310, 20);
            this.chkSetDefault.TabIndex = 1;
            this.chkSetDefault.Text = "Als standaard instellen";
            this.cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdOK.DialogResult = DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(166, 248);
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 2;
            this.cmdOK.Text = "OK";
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(247, 248);
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "Annuleren";
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(334, 283);
            this.Controls.Add(this.lstTemplates);
            this.Controls.Add(this.chkSetDefault);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "dlgPrintTemplate";
            this.ResumeLayout(false);
        }
    }
}
