/*
 * Lets the user pick which records to print: all of them, the caller's current selection, or
 * numbers typed into txtNummers. Optional skip and per-record counts go in a group box. The caller
 * fills SelectedIds and ShowPrintSettings, calls Init before showing the form, and reads the
 * public radio buttons and text boxes afterwards. No input is parsed or checked here.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using MelriNor.Data;

#endregion Using directives

namespace Renterel.Forms.UtilForms
{
  public class dlgPrintSelection : System.Windows.Forms.Form
  {
    public bool ShowPrintSettings;
    /// <summary>
    /// Left empty, this disables the Selectie option in Init.
    /// </summary>
    public MelriNor.Data.IntCollection SelectedIds = new MelriNor.Data.IntCollection();

    #region Designer generated code
    public dlgPrintSelection()
    {
      InitializeComponent();
    }

    private void cmdOk_Click(object sender, EventArgs e)
    {
      DialogResult =  System.Windows.Forms.DialogResult.OK;
      Close();    
    }

    private void cmdCancel_Click(object sender, EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Runs after Init when the form appears and overrides the designer default of Alles when ids
    /// exist.
    /// </summary>
    private void frmPrintSelection_Shown(object sender, EventArgs e)
    {
      if (SelectedIds.Count > 0)
      {
        rbAlles.Checked = false;
        rbSelected.Checked = true;
      }
    }

    /// <summary>
    /// Reads the fields only once, so set them before calling this.
    /// </summary>
    public void Init()
    {
      if (SelectedIds.Count == 0) rbSelected.Enabled = false;
      if(!ShowPrintSettings) gbPrintSettings.Enabled = false;
    }

    private void txtNummers_TextChanged(object sender, EventArgs e)
    {
      // Any non-blank text switches to the range option; clearing the text does not switch back.
      if (txtNummers.Text.Trim().Length>0)
      {
        rbAlles.Checked = false;
        rbRange.Checked = true;
        rbSelected.Checked = false;
      }
    }
  
    System.ComponentModel.IContainer components;
    public System.Windows.Forms.RadioButton rbRange;
    public System.Windows.Forms.RadioButton rbSelected;
    public System.Windows.Forms.RadioButton rbAlles;
    private System.Windows.Forms.Button cmdCancel;
    private System.Windows.Forms.Button cmdOk;
    public System.Windows.Forms.TextBox txtNummers;
    private System.Windows.Forms.GroupBox gbPrintSettings;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// Starts as "1" (txtSkip starts as "0") and is handed back as raw text.
    /// </summary>
    public System.Windows.Forms.TextBox txtPerRecord;
    public System.Windows.Forms.TextBox txtSkip;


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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgPrintSelection));
      this.txtNummers = new System.Windows.Forms.TextBox();
      this.rbRange = new System.Windows.Forms.RadioButton();
      this.rbSelected = new System.Windows.Forms.RadioButton();
      this.rbAlles = new System.Windows.Forms.RadioButton();
      this.cmdCancel = new System.Windows.Forms.Button();
      this.cmdOk = new System.Windows.Forms.Button();
      this.gbPrintSettings = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.txtPerRecord = new System.Windows.Forms.TextBox();
      this.txtSkip = new System.Windows.Forms.TextBox();
      this.gbPrintSettings.SuspendLayout();
      this.SuspendLayout();
      // 
      // txtNummers
      // 
      this.txtNummers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.txtNummers.Location = new System.Drawing.Point(149, 56);
      this.txtNummers.Name = "txtNummers";
      this.txtNummers.Size = new System.Drawing.Size(187, 20);
      this.txtNummers.TabIndex = 3;
      this.txtNummers.TextChanged += new System.EventHandler(this.txtNummers_TextChanged);
      // 
      // rbRange
      // 
      this.rbRange.AutoSize = true;
      this.rbRange.Location = new System.Drawing.Point(12, 57);
      this.rbRange.Name = "rbRange";
      this.rbRange.Size = new System.Drawing.Size(131, 17);
      this.rbRange.TabIndex = 2;
      this.rbRange.Text = "De volgende nummers";
      this.rbRange.UseVisualStyleBackColor = true;
      // 
      // rbSelected
      // 
      this.rbSelected.AutoSize = true;
      this.rbSelected.Location = new System.Drawing.Point(12, 34);
      this.rbSelected.Name = "rbSelected";
      this.rbSelected.Size = new System.Drawing.Size(63, 17);
      this.rbSelected.TabIndex = 1;
      this.rbSelected.Text = "Selectie";
      this.rbSelected.UseVisualStyleBackColor = true;
      // 
      // rbAlles
      // 
      this.rbAlles.AutoSize = true;
      this.rbAlles.Checked = true;
      this.rbAlles.Location = new System.Drawing.Point(12, 12);
      this.rbAlles.Name = "rbAlles";
      this.rbAlles.Size = new System.Drawing.Size(47, 17);
      this.rbAlles.TabIndex = 0;
      this.rbAlles.TabStop = true;
      this.rbAlles.Text = "Alles";
      this.rbAlles.UseVisualStyleBackColor = true;
      // 
      // cmdCancel
      // 
      this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cmdCancel.Location = new System.Drawing.Point(180, 214);
      this.cmdCancel.Name = "cmdCancel";
      this.cmdCancel.Size = new System.Drawing.Size(75, 23);
      this.cmdCancel.TabIndex = 6;
      this.cmdCancel.Text = "Annuleren";
      this.cmdCancel.UseVisualStyleBackColor = true;
      this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
      // 
      // cmdOk
      // 
      this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdOk.Location = new System.Drawing.Point(261, 214);
      this.cmdOk.Name = "cmdOk";
      this.cmdOk.Size = new System.Drawing.Size(75, 23);
      this.cmdOk.TabIndex = 5;
      this.cmdOk.Text = "OK";
      this.cmdOk.UseVisualStyleBackColor = true;
      this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
      // 
      // gbPrintSettings
      // 
      this.gbPrintSettings.Controls.Add(this.label2);
      this.gbPrintSettings.Controls.Add(this.label1);
      this.gbPrintSettings.Controls.Add(this.txtPerRecord);
      this.gbPrintSettings.Controls.Add(this.txtSkip);
      this.gbPrintSettings.Location = new System.Drawing.Point(12, 108);
      this.gbPrintSettings.Name = "gbPrintSettings";
      this.gbPrintSettings.Size = new System.Drawing.Size(324, 75);
      this.gbPrintSettings.TabIndex = 4;
      this.gbPrintSettings.TabStop = false;
      this.gbPrintSettings.Text = "Afdruk instellingen";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(6, 48);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(167, 13);
      this.label2.TabIndex = 3;
      this.label2.Text = "Aantal items / etiketten per record";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(6, 25);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(165, 13);
      this.label1.TabIndex = 2;
      this.label1.Text = "Aantal items / etiketten overslaan";
      // 
      // txtPerRecord
      // 
      this.txtPerRecord.Location = new System.Drawing.Point(181, 45);
      this.txtPerRecord.Name = "txtPerRecord";
      this.txtPerRecord.Size = new System.Drawing.Size(40, 20);
      this.txtPerRecord.TabIndex = 1;
      this.txtPerRecord.Text = "1";
      // 
      // txtSkip
      // 
      this.txtSkip.Location = new System.Drawing.Point(181, 22);
      this.txtSkip.Name = "txtSkip";
      this.txtSkip.Size = new System.Drawing.Size(40, 20);
      this.txtSkip.TabIndex = 0;
      this.txtSkip.Text = "0";
      // 
      // dlgPrintSelection
      // 
      this.AcceptButton = this.cmdOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.cmdCancel;
      this.ClientSize = new System.Drawing.Size(348, 249);
      this.Controls.Add(this.gbPrintSettings);
      this.Controls.Add(this.cmdOk);
      this.Controls.Add(this.cmdCancel);
      this.Controls.Add(this.txtNummers);
      this.Controls.Add(this.rbRange);
      this.Controls.Add(this.rbSelected);
      this.Controls.Add(this.rbAlles);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "dlgPrintSelection";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Afdruk selectie";
      this.Shown += new System.EventHandler(this.frmPrintSelection_Shown);
      this.gbPrintSettings.ResumeLayout(false);
      this.gbPrintSettings.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

  }
  #endregion
  }
}
