/*
 * Shows a modal choice of output targets (printer, PDF, preview, Excel, CSV, e-mail) as large
 * buttons, each with an icon painted on top of it. A click stores the matching
 * RenterelForm.PrinterSelection in Output and sets DialogResult to OK, which closes a modally
 * shown form, so the caller reads Output only after an OK result. The e-mail button is hidden
 * unless App.Current.Betatest is set, and greyed out when App.Current.CheckMailConfig() returns
 * false. Cancel, Escape and the window close box leave Output untouched.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
#endregion Using directives

namespace Renterel.Forms.UtilForms
{
  public class dlgOutputSelection : System.Windows.Forms.Form
  {
    /// <summary>
    /// Only meaningful after DialogResult.OK; on cancel it keeps whatever value it had before,
    /// initially the enum's default.
    /// </summary>
    public RenterelForm.PrinterSelection Output;
    #region Designer generated code
    public dlgOutputSelection()
    {
        InitializeComponent();
        // Must follow InitializeComponent, because cmdEmail is only created there.
        if (!App.Current.Betatest)
        {
            cmdEmail.Enabled = false;
            cmdEmail.Visible = false;
        }
        else
            if (!App.Current.CheckMailConfig())
                cmdEmail.Enabled = false;
    }
    private void cmdPrinter_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        System.Drawing.Bitmap Logo = Renterel.Properties.Resources.PrintHH;
        Logo.MakeTransparent(Color.Black);
        int x = 20;
        // Centres the icon vertically 20 pixels from the left edge: a 46-pixel button with a
        // 32-pixel-high image gives y = (46 - 32) / 2 = 7.
        int y = (cmdPrinter.Height - Logo.Height) / 2;
        e.Graphics.DrawImage(Logo, x, y);
    }
    private void cmdPdf_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        System.Drawing.Bitmap Logo = Renterel.Properties.Resources.Pdf32;
        int x = 20;
        // Measures cmdPreview rather than cmdPdf; both are 46 pixels high in the designer, so the
        // result is the same unless one of them is resized.
        int y = (cmdPreview.Height - Logo.Height) / 2;
        e.Graphics.DrawImage(Logo, x, y);
    }
    private void cmdPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        System.Drawing.Bitmap Logo = Renterel.Properties.Resources.PrintPreviewHH;
        Logo.MakeTransparent(Color.Black);
        int x = 20;
        int y = (cmdPreview.Height - Logo.Height) / 2;
        e.Graphics.DrawImage(Logo, x, y);
    }
    private void cmdExcel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        System.Drawing.Bitmap Logo = Renterel.Properties.Resources.logo_excel;
        Logo.MakeTransparent(Color.Black);
        int x = 20;
        // The extra - 2 lifts this icon two pixels above true centre.
        int y = (cmdPreview.Height - Logo.Height) / 2 - 2;
        e.Graphics.DrawImage(Logo, x, y);
    }
    private void cmdCsv_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        // The resource is converted with ToBitmap and, unlike the printer icons, is not made
        // transparent on black.
        System.Drawing.Bitmap Logo = Renterel.Properties.Resources.textdoc.ToBitmap();
        int x = 20;
        int y = (cmdPreview.Height - Logo.Height) / 2 - 2;
        e.Graphics.DrawImage(Logo, x, y);
    }
    private void cmdEmail_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
        System.Drawing.Bitmap Logo = Renterel.Properties.Resources.email.ToBitmap();
        int x = 20;
        int y = (cmdPreview.Height - Logo.Height) / 2 - 2;
        e.Graphics.DrawImage(Logo, x, y);
    }    
    System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgOutputSelection));
        this.cmdPrinter = new System.Windows.Forms.Button();
        this.cmdPdf = new System.Windows.Forms.Button();
        this.cmdExcel = new System.Windows.Forms.Button();
        this.cmdCsv = new System.Windows.Forms.Button();
        this.cmdCancel = new System.Windows.Forms.Button();
        this.cmdPreview = new System.Windows.Forms.Button();
        this.cmdEmail = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // cmdPrinter
        // 
        this.cmdPrinter.Location = new System.Drawing.Point(12, 12);
        this.cmdPrinter.Name = "cmdPrinter";
        this.cmdPrinter.Size = new System.Drawing.Size(193, 46);
        this.cmdPrinter.TabIndex = 0;
        this.cmdPrinter.Text = "Printer";
        this.cmdPrinter.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.cmdPrinter.UseVisualStyleBackColor = true;
        this.cmdPrinter.Paint += new System.Windows.Forms.PaintEventHandler(this.cmdPrinter_Paint);
        this.cmdPrinter.Click += new System.EventHandler(this.cmdPrinter_Click);
        // 
        // cmdPdf
        // 
        this.cmdPdf.Location = new System.Drawing.Point(12, 64);
        this.cmdPdf.Name = "cmdPdf";
        this.cmdPdf.Size = new System.Drawing.Size(193, 46);
        this.cmdPdf.TabIndex = 1;
        this.cmdPdf.Text = "PDF";
        this.cmdPdf.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.cmdPdf.UseVisualStyleBackColor = true;       
        this.cmdPdf.Paint += new System.Windows.Forms.PaintEventHandler(this.cmdPdf_Paint);
        this.cmdPdf.Click += new System.EventHandler(this.cmdPdf_Click);
        // 
        // cmdExcel
        // 
        this.cmdExcel.Location = new System.Drawing.Point(12, 168);
        this.cmdExcel.Name = "cmdExcel";
        this.cmdExcel.Size = new System.Drawing.Size(193, 46);
        this.cmdExcel.TabIndex = 3;
        this.cmdExcel.Text = "Excel";
        this.cmdExcel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.cmdExcel.UseVisualStyleBackColor = true;
        this.cmdExcel.Paint += new System.Windows.Forms.PaintEventHandler(this.cmdExcel_Paint);
        this.cmdExcel.Click += new System.EventHandler(this.cmdExcel_Click);
        // 
        // cmdCsv
        // 
        this.cmdCsv.Location = new System.Drawing.Point(12, 220);
        this.cmdCsv.Name = "cmdCsv";
        this.cmdCsv.Size = new System.Drawing.Size(193, 46);
        this.cmdCsv.TabIndex = 4;
        this.cmdCsv.Text = "CSV";
        this.cmdCsv.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.cmdCsv.UseVisualStyleBackColor = true;
        this.cmdCsv.Paint += new System.Windows.Forms.PaintEventHandler(this.cmdCsv_Paint);
        this.cmdCsv.Click += new System.EventHandler(this.cmdCsv_Click);
        // 
        // cmdCancel
        // 
        this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cmdCancel.Location = new System.Drawing.Point(130, 335);
        this.cmdCancel.Name = "cmdCancel";
        this.cmdCancel.Size = new System.Drawing.Size(75, 23);
        this.cmdCancel.TabIndex = 6;
        this.cmdCancel.Text = "Annuleren";
        this.cmdCancel.UseVisualStyleBackColor = true;
        this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
        // 
        // cmdPreview
        // 
        this.cmdPreview.Location = new System.Drawing.Point(12, 116);
        this.cmdPreview.Name = "cmdPreview";
        this.cmdPreview.Size = new System.Drawing.Size(193, 46);
        this.cmdPreview.TabIndex = 2;
        this.cmdPreview.Text = "Afdrukvoorbeeld";
        this.cmdPreview.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
        this.cmdPreview.UseVisualStyleBackColor = true;
        this.cmdPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.cmdPreview_Paint);
        this.cmdPreview.Click += new System.EventHandler(this.cmdPreview_Click);
        // 
        // cmdEmail
        // 
        this.cmdEmail.Location = new System.Drawing.Point(12, 272);
        this.cmdEmail.Name = "cmdEmail";
        this.cmdEmail.Size = new System.Drawing.Size(193, 46);
        this.cmdEmail.TabIndex = 5;
        this.cmdEmail.Text = "E-mail";
        this.cmdEmail.UseVisualStyleBackColor = true;
        this.cmdEmail.Paint += new System.Windows.Forms.PaintEventHandler(this.cmdEmail_Paint);
        this.cmdEmail.Click += new System.EventHandler(this.cmdEmail_Click);
        // 
        // dlgOutputSelection
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cmdCancel;
        this.ClientSize = new System.Drawing.Size(217, 371);
        this.Controls.Add(this.cmdEmail);
        this.Controls.Add(this.cmdCancel);
        this.Controls.Add(this.cmdCsv);
        this.Controls.Add(this.cmdExcel);
        this.Controls.Add(this.cmdPreview);
        this.Controls.Add(this.cmdPdf);
        this.Controls.Add(this.cmdPrinter);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "dlgOutputSelection";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Kies afdrukmethode";
        this.ResumeLayout(false);

    }
    private System.Windows.Forms.Button cmdPrinter;
    private System.Windows.Forms.Button cmdPdf;
    private System.Windows.Forms.Button cmdExcel;
    private System.Windows.Forms.Button cmdCsv;
    private System.Windows.Forms.Button cmdCancel;
    private System.Windows.Forms.Button cmdPreview;
    private System.Windows.Forms.Button cmdEmail;

    #endregion

    private void cmdPrinter_Click(object sender, EventArgs e)
    {
        Output = RenterelForm.PrinterSelection.Printer;
        // Setting DialogResult on a modally shown form closes it; the handlers below follow the
        // same pattern.
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void cmdPdf_Click(object sender, EventArgs e)
    {
        Output = RenterelForm.PrinterSelection.Pdf;
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void cmdPreview_Click(object sender, EventArgs e)
    {
        Output = RenterelForm.PrinterSelection.Preview;
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void cmdExcel_Click(object sender, EventArgs e)
    {
        Output = RenterelForm.PrinterSelection.Excel;
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void cmdCsv_Click(object sender, EventArgs e)
    {
        Output = RenterelForm.PrinterSelection.Csv;
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    /// <summary>
    /// The designer also gives cmdCancel DialogResult.Cancel and makes it the CancelButton, so
    /// Escape ends the dialog the same way.
    /// </summary>
    private void cmdCancel_Click(object sender, EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
    }

    private void cmdEmail_Click(object sender, EventArgs e)
    {
        Output = RenterelForm.PrinterSelection.EMail;
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }
  }
}
