/*
 * Edits a stored XML mapping for ten extra debtor fields. Init labels each row from the settings
 * debextra1 to debextra10. It then fills each text box from element extraN of the
 * webshopdebmapping setting. The OK handler rebuilds the whole document from the boxes and writes
 * it back under the same key. The constructor only builds the controls, so Init has to run before
 * the boxes show stored values. The element names used in Init and cmdOK_Click must stay
 * identical, or a value saved under one name would not be read back.
 */
using System;
using MelriNor.Xml;

namespace Renterel.Forms.Webshop
{
    /// <summary>
    /// Formulier om de extra debiteuren velden te mappen.
    /// </summary>
    public class frmWebShopMapping: RenterelForm
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Rows 1 to 10 pair lblExtraN with txtExtraN. The number N ties each row to setting
        /// debextraN for its caption and to element extraN of the stored mapping.
        /// </summary>
        private System.Windows.Forms.Label lblExtra1;
        private System.Windows.Forms.TextBox txtExtra1;
        private System.Windows.Forms.Label lblExtra2;
        private System.Windows.Forms.TextBox txtExtra2;
        private System.Windows.Forms.Label lblExtra3;
        private System.Windows.Forms.TextBox txtExtra3;
        private System.Windows.Forms.Label lblExtra4;
        private System.Windows.Forms.TextBox txtExtra4;
        private System.Windows.Forms.Label lblExtra5;
        private System.Windows.Forms.TextBox txtExtra5;
        private System.Windows.Forms.Label lblExtra6;
        private System.Windows.Forms.TextBox txtExtra6;
        private System.Windows.Forms.Label lblExtra7;
        private System.Windows.Forms.TextBox txtExtra7;
        private System.Windows.Forms.Label lblExtra8;
        private System.Windows.Forms.TextBox txtExtra8;
        private System.Windows.Forms.Label lblExtra9;
        private System.Windows.Forms.TextBox txtExtra9;
        private System.Windows.Forms.Label lblExtra10;
        private System.Windows.Forms.TextBox txtExtra10;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;

        /// <summary>
        /// Constructor van de frmWebShopMapping klasse
        /// </summary>
        public frmWebShopMapping()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialiseert het formulier.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // An empty caption setting leaves the designer text, such as "Extra 1", on the label,
            // and a non-empty one replaces it. The same pattern repeats for each of the ten
            // settings.
            string caption = App.Current.Administratie.Settings.GetSetting("debextra1");
            if (caption.Length > 0)
            {
                this.lblExtra1.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra2");
            if (caption.Length > 0)
            {
                this.lblExtra2.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra3");
            if (caption.Length > 0)
            {
                this.lblExtra3.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra4");
            if (caption.Length > 0)
            {
                this.lblExtra4.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra5");
            if (caption.Length > 0)
            {
                this.lblExtra5.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra6");
            if (caption.Length > 0)
            {
                this.lblExtra6.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra7");
            if (caption.Length > 0)
            {
                this.lblExtra7.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra8");
            if (caption.Length > 0)
            {
                this.lblExtra8.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra9");
            if (caption.Length > 0)
            {
                this.lblExtra9.Text = caption;
            }

            caption = App.Current.Administratie.Settings.GetSetting("debextra10");
            if (caption.Length > 0)
            {
                this.lblExtra10.Text = caption;
            }

            // The document starts as an empty mapping root, so the reads below have a root to work
            // on.
            Document doc = new Document("<mapping/>");
            string mapping = App.Current.Administratie.Settings.GetSetting("webshopdebmapping");
            try
            {
                doc.LoadXml(mapping);
            }
            catch (Exception )
            {
                // Any exception from LoadXml discards the loaded document and restarts from an
                // empty mapping, so a bad stored value does not stop the form from opening.
                doc = new Document("<mapping/>");
            }

            // Each text box receives the text of the matching child element of the root. These ten
            // names must match the ones written in cmdOK_Click.
            this.txtExtra1.Text = doc.Root.GetText("extra1");
            this.txtExtra2.Text = doc.Root.GetText("extra2");
            this.txtExtra3.Text = doc.Root.GetText("extra3");
            this.txtExtra4.Text = doc.Root.GetText("extra4");
            this.txtExtra5.Text = doc.Root.GetText("extra5");
            this.txtExtra6.Text = doc.Root.GetText("extra6");
            this.txtExtra7.Text = doc.Root.GetText("extra7");
            this.txtExtra8.Text = doc.Root.GetText("extra8");
            this.txtExtra9.Text = doc.Root.GetText("extra9");
            this.txtExtra10.Text = doc.Root.GetText("extra10");
        }

        /// <summary>
        /// De ok knop is gedrukt.
        /// We bewaren de mapping in de database.
        /// </summary>
        /// <param name="sender">Het aanroepende object.</param>
        /// <param name="e">De argumenten.</param>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The mapping is rebuilt from scratch from all ten boxes rather than edited, so any
            // other elements in the previously stored XML are not kept.
            Document doc = new Document("<mapping/>");
            doc.Root.SetText("extra1", this.txtExtra1.Text);
            doc.Root.SetText("extra2", this.txtExtra2.Text);
            doc.Root.SetText("extra3", this.txtExtra3.Text);
            doc.Root.SetText("extra4", this.txtExtra4.Text);
            doc.Root.SetText("extra5", this.txtExtra5.Text);
            doc.Root.SetText("extra6", this.txtExtra6.Text);
            doc.Root.SetText("extra7", this.txtExtra7.Text);
            doc.Root.SetText("extra8", this.txtExtra8.Text);
            doc.Root.SetText("extra9", this.txtExtra9.Text);
            doc.Root.SetText("extra10", this.txtExtra10.Text);
            // The setting is overwritten before the dialog result is set. When the form is shown
            // with ShowDialog, setting DialogResult to OK closes it.
            App.Current.Administratie.Settings.SetSetting("webshopdebmapping", doc.OuterXml);
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Clean up de resources die nog in gebruik zijn.
        /// </summary>
        /// <param name="disposing">True als het managed object zelf ook afgebroken moet worden.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only when disposing is true; the finalizer path
            // skips managed objects.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// AcceptButton is cmdOK, so Enter saves. CancelButton is cmdCancel, whose
        /// DialogResult.Cancel closes the dialog without writing the setting.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblExtra1 = new System.Windows.Forms.Label();
            this.txtExtra1 = new System.Windows.Forms.TextBox();
            this.lblExtra2 = new System.Windows.Forms.Label();
            this.txtExtra2 = new System.Windows.Forms.TextBox();
            this.lblExtra3 = new System.Windows.Forms.Label();
            this.txtExtra3 = new System.Windows.Forms.TextBox();
            this.lblExtra4 = new System.Windows.Forms.Label();
            this.txtExtra4 = new System.Windows.Forms.TextBox();
            this.lblExtra5 = new System.Windows.Forms.Label();
            this.txtExtra5 = new System.Windows.Forms.TextBox();
            this.lblExtra6 = new System.Windows.Forms.Label();
            this.txtExtra6 = new System.Windows.Forms.TextBox();
            this.lblExtra7 = new System.Windows.Forms.Label();
            this.txtExtra7 = new System.Windows.Forms.TextBox();
            this.lblExtra8 = new System.Windows.Forms.Label();
            this.txtExtra8 = new System.Windows.Forms.TextBox();
            this.lblExtra9 = new System.Windows.Forms.Label();
            this.txtExtra9 = new System.Windows.Forms.TextBox();
            this.lblExtra10 = new System.Windows.Forms.Label();
            this.txtExtra10 = new System.Windows.Forms.TextBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblExtra1
            // 
            this.lblExtra1.AutoSize = true;
            this.lblExtra1.Location = new System.Drawing.Point(12, 15);
            this.lblExtra1.Name = "lblExtra1";
            this.lblExtra1.Size = new System.Drawing.Size(40, 13);
            this.lblExtra1.TabIndex = 0;
            this.lblExtra1.Text = "Extra 1";
            // 
            // txtExtra1
            // 
            this.txtExtra1.Location = new System.Drawing.Point(135, 12);
            this.txtExtra1.Name = "txtExtra1";
            this.txtExtra1.Size = new System.Drawing.Size(196, 20);
            this.txtExtra1.TabIndex = 0;
            // 
            // lblExtra2
            // 
            this.lblExtra2.AutoSize = true;
            this.lblExtra2.Location = new System.Drawing.Point(12, 41);
            this.lblExtra2.Name = "lblExtra2";
            this.lblExtra2.Size = new System.Drawing.Size(40, 13);
            this.lblExtra2.TabIndex = 0;
            this.lblExtra2.Text = "Extra 2";
            // 
            // txtExtra2
            // 
            this.txtExtra2.Location = new System.Drawing.Point(135, 38);
            this.txtExtra2.Name = "txtExtra2";
            this.txtExtra2.Size = new System.Drawing.Size(196, 20);
            this.txtExtra2.TabIndex = 1;
            // 
            // lblExtra3
            // 
            this.lblExtra3.AutoSize = true;
            this.lblExtra3.Location = new System.Drawing.Point(12, 67);
            this.lblExtra3.Name = "lblExtra3";
            this.lblExtra3.Size = new System.Drawing.Size(40, 13);
            this.lblExtra3.TabIndex = 0;
            this.lblExtra3.Text = "Extra 3";
            // 
            // txtExtra3
            // 
            this.txtExtra3.Location = new System.Drawing.Point(135, 64);
            this.txtExtra3.Name = "txtExtra3";
            this.txtExtra3.Size = new System.Drawing.Size(196, 20);
            this.txtExtra3.TabIndex = 2;
            // 
            // lblExtra4
            // 
            this.lblExtra4.AutoSize = true;
            this.lblExtra4.Location = new System.Drawing.Point(12, 93);
            this.lblExtra4.Name = "lblExtra4";
            this.lblExtra4.Size = new System.Drawing.Size(40, 13);
            this.lblExtra4.TabIndex = 0;
            this.lblExtra4.Text = "Extra 4";
            // 
            // txtExtra4
            // 
            this.txtExtra4.Location = new System.Drawing.Point(135, 90);
            this.txtExtra4.Name = "txtExtra4";
            this.txtExtra4.Size = new System.Drawing.Size(196, 20);
            this.txtExtra4.TabIndex = 3;
            // 
            // lblExtra5
            // 
            this.lblExtra5.AutoSize = true;
            this.lblExtra5.Location = new System.Drawing.Point(12, 119);
            this.lblExtra5.Name = "lblExtra5";
            this.lblExtra5.Size = new System.Drawing.Size(40, 13);
            this.lblExtra5.TabIndex = 0;
            this.lblExtra5.Text = "Extra 5";
            // 
            // txtExtra5
            // 
            this.txtExtra5.Location = new System.Drawing.Point(135, 116);
            this.txtExtra5.Name = "txtExtra5";
            this.txtExtra5.Size = new System.Drawing.Size(196, 20);
            this.txtExtra5.TabIndex = 4;
            // 
            // lblExtra6
            // 
            this.lblExtra6.AutoSize = true;
            this.lblExtra6.Location = new System.Drawing.Point(12, 145);
            this.lblExtra6.Name = "lblExtra6";
            this.lblExtra6.Size = new System.Drawing.Size(40, 13);
            this.lblExtra6.TabIndex = 0;
            this.lblExtra6.Text = "Extra 6";
            // 
            // txtExtra6
            // 
            this.txtExtra6.Location = new System.Drawing.Point(135, 142);
            this.txtExtra6.Name = "txtExtra6";
            this.txtExtra6.Size = new System.Drawing.Size(196, 20);
            this.txtExtra6.TabIndex = 5;
            // 
            // lblExtra7
            // 
            this.lblExtra7.AutoSize = true;
            this.lblExtra7.Location = new System.Drawing.Point(12, 171);
            this.lblExtra7.Name = "lblExtra7";
            this.lblExtra7.Size = new System.Drawing.Size(40, 13);
            this.lblExtra7.TabIndex = 0;
            this.lblExtra7.Text = "Extra 7";
            // 
            // txtExtra7
            // 
            this.txtExtra7.Location = new System.Drawing.Point(135, 168);
            this.txtExtra7.Name = "txtExtra7";
            this.txtExtra7.Size = new System.Drawing.Size(196, 20);
            this.txtExtra7.TabIndex = 6;
            // 
            // lblExtra8
            // 
            this.lblExtra8.AutoSize = true;
            this.lblExtra8.Location = new System.Drawing.Point(12, 197);
            this.lblExtra8.Name = "lblExtra8";
            this.lblExtra8.Size = new System.Drawing.Size(40, 13);
            this.lblExtra8.TabIndex = 0;
            this.lblExtra8.Text = "Extra 8";
            // 
            // txtExtra8
            // 
            this.txtExtra8.Location = new System.Drawing.Point(135, 194);
            this.txtExtra8.Name = "txtExtra8";
            this.txtExtra8.Size = new System.Drawing.Size(196, 20);
            this.txtExtra8.TabIndex = 7;
            // 
            // lblExtra9
            // 
            this.lblExtra9.AutoSize = true;
            this.lblExtra9.Location = new System.Drawing.Point(12, 223);
            this.lblExtra9.Name = "lblExtra9";
            this.lblExtra9.Size = new System.Drawing.Size(40, 13);
            this.lblExtra9.TabIndex = 0;
            this.lblExtra9.Text = "Extra 9";
            // 
            // txtExtra9
            // 
            this.txtExtra9.Location = new System.Drawing.Point(135, 220);
            this.txtExtra9.Name = "txtExtra9";
            this.txtExtra9.Size = new System.Drawing.Size(196, 20);
            this.txtExtra9.TabIndex = 8;
            // 
            // lblExtra10
            // 
            this.lblExtra10.AutoSize = true;
            this.lblExtra10.Location = new System.Drawing.Point(12, 249);
            this.lblExtra10.Name = "lblExtra10";
            this.lblExtra10.Size = new System.Drawing.Size(46, 13);
            this.lblExtra10.TabIndex = 0;
            this.lblExtra10.Text = "Extra 10";
            // 
            // txtExtra10
            // 
            this.txtExtra10.Location = new System.Drawing.Point(135, 246);
            this.txtExtra10.Name = "txtExtra10";
            this.txtExtra10.Size = new System.Drawing.Size(196, 20);
            this.txtExtra10.TabIndex = 9;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(256, 272);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 10;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(175, 272);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 11;
            this.cmdCancel.Text = "Annuleren";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // frmWebShopMapping
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(340, 306);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.txtExtra10);
            this.Controls.Add(this.lblExtra10);
            this.Controls.Add(this.txtExtra9);
            this.Controls.Add(this.lblExtra9);
            this.Controls.Add(this.txtExtra8);
            this.Controls.Add(this.lblExtra8);
            this.Controls.Add(this.txtExtra7);
            this.Controls.Add(this.lblExtra7);
            this.Controls.Add(this.txtExtra6);
            this.Controls.Add(this.lblExtra6);
            this.Controls.Add(this.txtExtra5);
            this.Controls.Add(this.lblExtra5);
            this.Controls.Add(this.txtExtra4);
            this.Controls.Add(this.lblExtra4);
            this.Controls.Add(this.txtExtra3);
            this.Controls.Add(this.lblExtra3);
            this.Controls.Add(this.txtExtra2);
            this.Controls.Add(this.lblExtra2);
            this.Controls.Add(this.txtExtra1);
            this.Controls.Add(this.lblExtra1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmWebShopMapping";
            this.Text = "Debiteur extra velden";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
