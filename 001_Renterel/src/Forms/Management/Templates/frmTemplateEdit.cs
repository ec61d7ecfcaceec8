/*
 * Shows the XML of one template in a monospaced, non-wrapping text box and saves the edited text
 * back through Templates.SaveTemplate, stamped with the current time. CTE must be set before Init.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonTypes.Entities;

namespace Renterel.Forms.Management.Templates
{
    /// <summary>
    /// Edits the XML of template CTE as text. Saving stores it where it came from; with KeepOpen
    /// the editor stays open after saving (the developer preview reloads from it).
    /// </summary>
    public class frmTemplateEdit : Form
    {
        public Template CTE;
        public bool KeepOpen;
        private TextBox txtXml;
        private Button cmdSave;
        private Button cmdClose;

        public frmTemplateEdit()
        {
            InitializeComponent();
        }

        public void Init()
        {
            Text = "Template bewerken: " + CTE.Naam;
            // CRLF is first reduced to LF and then every LF is widened to CRLF, so mixed line
            // endings all become CRLF without doubling. A null load shows an empty box.
            txtXml.Text = (App.Current.Administratie.LoadFileAsText(CTE.Source) ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
            txtXml.Select(0, 0);
        }

        private void cmdSave_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie.Templates.SaveTemplate(CTE, txtXml.Text, System.DateTime.Now))
            {
                if (!KeepOpen) Close();
                return;
            }
            // When the failure came with an XML error, the parse message is shown instead of the
            // general one. The form stays open either way.
            App.Current.ShowMessage(CTE.XMLError && CTE.LastException != null ? "Fout in XML: " + CTE.LastException.Message : "Template kon niet worden opgeslagen",
                "Template bewerken", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.txtXml = new TextBox();
            this.cmdSave = new Button();
            this.cmdClose = new Button();
            this.SuspendLayout();
            this.txtXml.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtXml.Font = new Font(FontFamily.GenericMonospace, 9F);
            this.txtXml.Location = new Point(12, 12);
            this.txtXml.Multiline = true;
            this.txtXml.AcceptsReturn = true;
            this.txtXml.AcceptsTab = true;
            this.txtXml.ScrollBars = ScrollBars.Both;
            this.txtXml.WordWrap = false;
            this.txtXml.Size = new Size(660, 480);
            this.txtXml.TabIndex = 0;
            this.cmdSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdSave.Location = new Point(516, 500);
            this.cmdSave.Size = new Size(75, 23);
            this.cmdSave.TabIndex = 1;
            this.cmdSave.Text = "Opslaan";
            this.cmdSave.Click += new EventHandler(this.cmdSave_Click);
            this.cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdClose.Location = new Point(597, 500);
            this.cmdClose.Size = new Size(75, 23);
            this.cmdClose.TabIndex = 2;
            this.cmdClose.Text = "Sluiten";
            this.cmdClose.Click += new EventHandler(this.cmdClose_Click);
            this.ClientSize = new Size(684, 535);
            this.Controls.Add(this.txtXml);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.cmdClose);
            this.Name = "frmTemplateEdit";
            this.ResumeLayout(false);
        }
    }
}
