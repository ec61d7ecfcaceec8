namespace Renterel.Forms.Artikel
{
    partial class frmMaakEtiket
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Renterel.Controls.DataGrid dataGrid1;
        private Renterel.Controls.EditPanel editPanel1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMaakEtiket));
            this.dataGrid1 = new Renterel.Controls.DataGrid();
            this.editPanel1 = new Renterel.Controls.EditPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSkip = new System.Windows.Forms.TextBox();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmdPrint = new System.Windows.Forms.ToolStripButton();
            this.cmdPdf = new System.Windows.Forms.ToolStripButton();
            this.tsbExcel = new System.Windows.Forms.ToolStripDropDownButton();
            this.exportExcelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdPreview = new System.Windows.Forms.ToolStripButton();
            this.lblTotaal = new System.Windows.Forms.Label();
            this.cmdPrintButton = new System.Windows.Forms.Button();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGrid1
            // 
            this.dataGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.dataGrid1.Cursor = System.Windows.Forms.Cursors.Default;
            this.dataGrid1.FullRowSelect = true;
            this.dataGrid1.ListMode = Renterel.Controls.HierarchicalGridMode.Auto;
            this.dataGrid1.Location = new System.Drawing.Point(12, 28);
            this.dataGrid1.MultiSelect = false;
            this.dataGrid1.Name = "dataGrid1";
            this.dataGrid1.OwnerDraw = true;
            this.dataGrid1.Size = new System.Drawing.Size(452, 236);
            this.dataGrid1.TabIndex = 0;
            this.dataGrid1.UseCompatibleStateImageBehavior = false;
            this.dataGrid1.View = System.Windows.Forms.View.Details;
            this.dataGrid1.VirtualMode = true;
            // 
            // editPanel1
            // 
            this.editPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.editPanel1.AutoScroll = true;
            this.editPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.editPanel1.Location = new System.Drawing.Point(12, 296);
            this.editPanel1.Name = "editPanel1";
            this.editPanel1.Size = new System.Drawing.Size(452, 70);
            this.editPanel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 375);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(130, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Aantal etiketten overslaan";
            // 
            // txtSkip
            // 
            this.txtSkip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.txtSkip.Location = new System.Drawing.Point(150, 372);
            this.txtSkip.Name = "txtSkip";
            this.txtSkip.Size = new System.Drawing.Size(50, 20);
            this.txtSkip.TabIndex = 2;
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(308, 398);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "Annuleren";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdPrint,
            this.cmdPdf,
            this.tsbExcel,
            this.cmdPreview});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(476, 25);
            this.toolStrip1.TabIndex = 6;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cmdPrint
            // 
            this.cmdPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdPrint.Image = global::Renterel.Properties.Resources.PrintHS;
            this.cmdPrint.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdPrint.Name = "cmdPrint";
            this.cmdPrint.Size = new System.Drawing.Size(23, 22);
            this.cmdPrint.Text = "Afdrukken";
            this.cmdPrint.Click += new System.EventHandler(this.cmdPrint_Click);
            // 
            // cmdPdf
            // 
            this.cmdPdf.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdPdf.Image = global::Renterel.Properties.Resources.page_white_acrobat;
            this.cmdPdf.ImageTransparentColor = System.Drawing.Color.White;
            this.cmdPdf.Name = "cmdPdf";
            this.cmdPdf.Size = new System.Drawing.Size(23, 22);
            this.cmdPdf.Text = "Pdf";
            this.cmdPdf.Click += new System.EventHandler(this.cmdPdf_Click);
            // 
            // tsbExcel
            // 
            this.tsbExcel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcel.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportExcelToolStripMenuItem,
            this.exportCSVToolStripMenuItem});
            this.tsbExcel.Image = global::Renterel.Properties.Resources.page_white_excel;
            this.tsbExcel.ImageTransparentColor = System.Drawing.Color.White;
            this.tsbExcel.Name = "tsbExcel";
            this.tsbExcel.Size = new System.Drawing.Size(29, 22);
            this.tsbExcel.Text = "toolStripDropDownButton1";
            // 
            // exportExcelToolStripMenuItem
            // 
            this.exportExcelToolStripMenuItem.Name = "exportExcelToolStripMenuItem";
            this.exportExcelToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.exportExcelToolStripMenuItem.Text = "Export Excel";
            this.exportExcelToolStripMenuItem.Click += new System.EventHandler(this.exportExcelToolStripMenuItem_Click);
            // 
            // exportCSVToolStripMenuItem
            // 
            this.exportCSVToolStripMenuItem.Name = "exportCSVToolStripMenuItem";
            this.exportCSVToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.exportCSVToolStripMenuItem.Text = "Export CSV";
            this.exportCSVToolStripMenuItem.Click += new System.EventHandler(this.exportCSVToolStripMenuItem_Click);
            // 
            // cmdPreview
            // 
            this.cmdPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdPreview.Image = global::Renterel.Properties.Resources.PrintPreviewHS;
            this.cmdPreview.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdPreview.Name = "cmdPreview";
            this.cmdPreview.Size = new System.Drawing.Size(23, 22);
            this.cmdPreview.Text = "Afdrukvoorbeeld";
            this.cmdPreview.Click += new System.EventHandler(this.cmdPreview_Click);
            // 
            // lblTotaal
            // 
            this.lblTotaal.AutoSize = true;
            this.lblTotaal.Location = new System.Drawing.Point(12, 273);
            this.lblTotaal.Name = "lblTotaal";
            this.lblTotaal.Size = new System.Drawing.Size(113, 13);
            this.lblTotaal.TabIndex = 7;
            this.lblTotaal.Text = "Totaal aantal etiketten";
            // 
            // cmdPrintButton
            // 
            this.cmdPrintButton.Location = new System.Drawing.Point(389, 398);
            this.cmdPrintButton.Name = "cmdPrintButton";
            this.cmdPrintButton.Size = new System.Drawing.Size(75, 23);
            this.cmdPrintButton.TabIndex = 9;
            this.cmdPrintButton.Text = "Afdrukken";
            this.cmdPrintButton.UseVisualStyleBackColor = true;
            this.cmdPrintButton.Click += new System.EventHandler(this.cmdPrintButton_Click);
            // 
            // frmMaakEtiket
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(476, 430);
            this.Controls.Add(this.cmdPrintButton);
            this.Controls.Add(this.lblTotaal);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.txtSkip);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.editPanel1);
            this.Controls.Add(this.dataGrid1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMaakEtiket";
            this.Text = "Etiketten";
            this.Shown += new System.EventHandler(this.frmMaakEtiket_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMaakEtiket_FormClosed);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtSkip;
        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton cmdPrint;
        private System.Windows.Forms.ToolStripButton cmdPdf;
        private System.Windows.Forms.ToolStripDropDownButton tsbExcel;
        private System.Windows.Forms.ToolStripMenuItem exportExcelToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportCSVToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton cmdPreview;
        private System.Windows.Forms.Label lblTotaal;
        private System.Windows.Forms.Button cmdPrintButton;
    }
}
