namespace Renterel.Forms.UtilForms
{
    partial class frmPrintPreview
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrintPreview));
            this.panel1 = new Renterel.Controls.ScrollablePanel();
            this.reportView1 = new Renterel.Controls.ReportView.ReportView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cmdZoomIn = new System.Windows.Forms.ToolStripButton();
            this.cmdZoomOut = new System.Windows.Forms.ToolStripButton();
            this.lblZoomLevel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.cboPages = new System.Windows.Forms.ToolStripComboBox();
            this.toolbtnPrevPage = new System.Windows.Forms.ToolStripButton();
            this.toolbtnNextPage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdPrint = new System.Windows.Forms.ToolStripButton();
            this.cmdPdf = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdReload = new System.Windows.Forms.ToolStripButton();
            this.cmdEdit = new System.Windows.Forms.ToolStripButton();
            this.cmdBlokElement = new System.Windows.Forms.ToolStripButton();
            this.cmdGrid = new System.Windows.Forms.ToolStripButton();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.reportView1);
            this.panel1.Location = new System.Drawing.Point(12, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(686, 486);
            this.panel1.TabIndex = 12;
            // 
            // reportView1
            // 
            this.reportView1.Location = new System.Drawing.Point(0, 3);
            this.reportView1.Name = "reportView1";
            this.reportView1.Size = new System.Drawing.Size(400, 400);
            this.reportView1.TabIndex = 1;
            this.reportView1.Zoom = 100;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdZoomIn,
            this.cmdZoomOut,
            this.lblZoomLevel,
            this.toolStripSeparator1,
            this.toolStripLabel2,
            this.cboPages,
            this.toolbtnPrevPage,
            this.toolbtnNextPage,
            this.toolStripSeparator2,
            this.cmdPrint,
            this.cmdPdf,
            this.toolStripSeparator3,
            this.cmdReload,
            this.cmdEdit,
            this.cmdBlokElement,
            this.cmdGrid});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(710, 25);
            this.toolStrip1.TabIndex = 18;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // cmdZoomIn
            // 
            this.cmdZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdZoomIn.Image = global::Renterel.Properties.Resources.ZoomOutHS;
            this.cmdZoomIn.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdZoomIn.Name = "cmdZoomIn";
            this.cmdZoomIn.Size = new System.Drawing.Size(23, 22);
            this.cmdZoomIn.Text = "+";
            this.cmdZoomIn.ToolTipText = "Zoom in";
            this.cmdZoomIn.Click += new System.EventHandler(cmdZoomOut_Click);
            // 
            // cmdZoomOut
            // 
            this.cmdZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdZoomOut.Image = global::Renterel.Properties.Resources.ZoomInHS;
            this.cmdZoomOut.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdZoomOut.Name = "cmdZoomOut";
            this.cmdZoomOut.Size = new System.Drawing.Size(23, 22);
            this.cmdZoomOut.Text = "-";
            this.cmdZoomOut.ToolTipText = "Zoom uit";
            this.cmdZoomOut.Click += new System.EventHandler(cmdZoomIn_Click);
            // 
            // lblZoomLevel
            // 
            this.lblZoomLevel.Name = "lblZoomLevel";
            this.lblZoomLevel.Size = new System.Drawing.Size(61, 22);
            this.lblZoomLevel.Text = "zoomlevel";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(43, 22);
            this.toolStripLabel2.Text = "Pagina";
            // 
            // cboPages
            // 
            this.cboPages.Name = "cboPages";
            this.cboPages.Size = new System.Drawing.Size(75, 25);
            this.cboPages.SelectedIndexChanged += new System.EventHandler(this.cboPages_SelectedIndexChanged);
            // 
            // toolbtnPrevPage
            // 
            this.toolbtnPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnPrevPage.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnPrevPage.Image")));
            this.toolbtnPrevPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnPrevPage.Name = "toolbtnPrevPage";
            this.toolbtnPrevPage.Size = new System.Drawing.Size(23, 22);
            this.toolbtnPrevPage.Text = "-";
            this.toolbtnPrevPage.ToolTipText = "Vorige pagina";
            this.toolbtnPrevPage.Click += new System.EventHandler(this.toolbtnPrevPage_Click);
            // 
            // toolbtnNextPage
            // 
            this.toolbtnNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolbtnNextPage.Image = ((System.Drawing.Image)(resources.GetObject("toolbtnNextPage.Image")));
            this.toolbtnNextPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolbtnNextPage.Name = "toolbtnNextPage";
            this.toolbtnNextPage.Size = new System.Drawing.Size(23, 22);
            this.toolbtnNextPage.Text = "+";
            this.toolbtnNextPage.ToolTipText = "Volgende pagina";
            this.toolbtnNextPage.Click += new System.EventHandler(this.toolbtnNextPage_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdPrint
            // 
            this.cmdPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdPrint.Image = global::Renterel.Properties.Resources.PrintHS;
            this.cmdPrint.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdPrint.Name = "cmdPrint";
            this.cmdPrint.Size = new System.Drawing.Size(23, 22);
            this.cmdPrint.Text = "Print";
            this.cmdPrint.Click += new System.EventHandler(this.cmdPrint_Click);
            // 
            // cmdPdf
            // 
            this.cmdPdf.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdPdf.Image = global::Renterel.Properties.Resources.page_white_acrobat;
            this.cmdPdf.ImageTransparentColor = System.Drawing.Color.White;
            this.cmdPdf.Name = "cmdPdf";
            this.cmdPdf.Size = new System.Drawing.Size(23, 22);
            this.cmdPdf.Text = "Maak PDF";
            this.cmdPdf.Click += new System.EventHandler(this.cmdPdf_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // cmdReload
            // 
            this.cmdReload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdReload.Enabled = false;
            this.cmdReload.Image = global::Renterel.Properties.Resources.RefreshDocViewHS;
            this.cmdReload.ImageTransparentColor = System.Drawing.Color.Black;
            this.cmdReload.Name = "cmdReload";
            this.cmdReload.Size = new System.Drawing.Size(23, 22);
            this.cmdReload.Text = "Preview verversen";
            this.cmdReload.Visible = false;
            this.cmdReload.Click += new System.EventHandler(this.cmdReload_Click);
            // 
            // cmdEdit
            // 
            this.cmdEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdEdit.Enabled = false;
            this.cmdEdit.Image = global::Renterel.Properties.Resources.Comment;
            this.cmdEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdEdit.Name = "cmdEdit";
            this.cmdEdit.Size = new System.Drawing.Size(23, 22);
            this.cmdEdit.Text = "Template bewerken";
            this.cmdEdit.Visible = false;
            this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
            // 
            // cmdBlokElement
            // 
            this.cmdBlokElement.CheckOnClick = true;
            this.cmdBlokElement.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cmdBlokElement.Enabled = false;
            this.cmdBlokElement.Image = ((System.Drawing.Image)(resources.GetObject("cmdBlokElement.Image")));
            this.cmdBlokElement.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdBlokElement.Name = "cmdBlokElement";
            this.cmdBlokElement.Size = new System.Drawing.Size(124, 22);
            this.cmdBlokElement.Text = "Toon Blok elementen";
            this.cmdBlokElement.Visible = false;
            this.cmdBlokElement.CheckedChanged += new System.EventHandler(this.cmdBlokElement_CheckedChanged);
            // 
            // cmdGrid
            // 
            this.cmdGrid.CheckOnClick = true;
            this.cmdGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cmdGrid.Enabled = false;
            this.cmdGrid.Image = ((System.Drawing.Image)(resources.GetObject("cmdGrid.Image")));
            this.cmdGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdGrid.Name = "cmdGrid";
            this.cmdGrid.Size = new System.Drawing.Size(64, 22);
            this.cmdGrid.Text = "Toon Grid";
            this.cmdGrid.Visible = false;
            this.cmdGrid.CheckedChanged += new System.EventHandler(this.cmdGrid_CheckedChanged);
            // 
            // frmPrintPreview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(710, 526);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frmPrintPreview";
            this.Text = "Print Preview";
            this.Shown += new System.EventHandler(this.PrintPreview_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmPrintPreview_KeyDown);
            this.panel1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
