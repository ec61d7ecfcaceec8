/*
 * Lets the user set up and start a bank statement import: a file type, a file, a sequence number
 * and up to four pairs of bank account number and ledger account code, all held in a BankSettings
 * entity. Init stores the entity and FillForm copies it into the controls. Start import checks
 * that the active fiscal year exists and is not locked, then SaveAndCheckSettings copies the
 * controls back, validates the mappings with TestRekMapping and inserts or updates the entity.
 * Only after a successful save does StartImport hand the entity to frmImportMuts and close this
 * form. Init must run before FillForm, file selection or saving, since they all read BankSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;

using Renterel.BusinessLayer;
using Renterel.Controls;

using CNode = MelriNor.Xml.Node;
using CNodeList = MelriNor.Xml.NodeList;

namespace Renterel.Forms.Telebankieren
{
    public class frmImport : RenterelForm
    {
        /// <summary>
        /// Outcome of TestRekMapping; every value except OK makes SaveAndCheckSettings show its own
        /// message and refuse to save.
        /// </summary>
        internal enum RekMapTestResult
        {
            OK,
            RekMissing,
            MutMissing,
            MutNotFound,
            NoMaps
        }
        /// <summary>
        /// The settings being edited; null until Init runs, and replaced by a freshly selected copy
        /// after Reset.
        /// </summary>
        protected CommonTypes.Entities.BankSettings BankSettings;
        /// <summary>
        /// Created on the first file selection and reused by later clicks.
        /// </summary>
        private OpenFileDialog ofd;
        /// <summary>
        /// ID of the settings as passed to Init, used as the sub key in FormClosed; it stays 0 for
        /// settings that had no ID when Init ran.
        /// </summary>
        private int tempId;
        #region windows form

        private IContainer components;

        private TextBox txtFileName;

        private Label label1;

        private Label label2;

        private ComboBox cboFileType;

        private Button cmdSelFile;

        private GroupBox groupBox1;

        private Button cmdOk;

        private Button cmdCancel;

        private Label label3;

        private Label lblLastMut;

        private Button cmdResetLast;

        private GroupBox groupBox2;

        private TextBox txtNaam;

        private Label label5;

        private EditPanel editPanel1;

        private TextBox txtVolgNr;
        private Label label4;

        public frmImport()
        {
            InitializeComponent();

            // Placeholder with an empty value; while it is selected SaveAndCheckSettings returns
            // false, because the value's length is 0.
            cboFileType.Items.Add(new ComboBoxItem("Kies bestand type", ""));

            // The second argument is stored in BankSettings.FileType and matched again in
            // FillForm, so it must stay stable; the display text can change freely.
            cboFileType.Items.Add(new ComboBoxItem("ABN SWIFT MT940 (IBAN)", "MT940ABN"));
            cboFileType.Items.Add(new ComboBoxItem("ABN CSV", "CSVABN"));
            cboFileType.Items.Add(new ComboBoxItem("CAMT.053 XML (IBAN)", "CAMT053"));
            cboFileType.Items.Add(new ComboBoxItem("ING MT940", "MT940ING"));
            cboFileType.Items.Add(new ComboBoxItem("ING Tekst", "TXTING"));
            cboFileType.Items.Add(new ComboBoxItem("ING Kommagescheiden Girotel", "CSVING1"));
            cboFileType.Items.Add(new ComboBoxItem("ING Kommagescheiden (jjjjmmdd)", "CSVING2"));
            cboFileType.Items.Add(new ComboBoxItem("ING Kommagescheiden (ddmmjj)", "CSVING3"));
            cboFileType.Items.Add(new ComboBoxItem("ING ASCII Girotel", "ASCING"));
            cboFileType.Items.Add(new ComboBoxItem("ING Puntkommagescheiden (dec 2020)", "CSVING4"));
            cboFileType.Items.Add(new ComboBoxItem("Rabobank ASCII", "ASCRABO"));
            cboFileType.Items.Add(new ComboBoxItem("Rabobank MT940 Structured (IBAN)", "MT940RABO"));
            cboFileType.Items.Add(new ComboBoxItem("Rabobank CSV versie 1 (IBAN)", "CSVRABO"));
            cboFileType.Items.Add(new ComboBoxItem("Rabobank CSV versie 2 (IBAN)", "CSVRABO2"));
            cboFileType.Items.Add(new ComboBoxItem("SNS en ASN CSV Kommagescheiden", "CSVSNS"));
            cboFileType.Items.Add(new ComboBoxItem("SNS en ASN CSV 2004", "CSVSNS2004"));
            cboFileType.Items.Add(new ComboBoxItem("Triodos bank Kommagescheiden", "CSVTRIODOS"));
            cboFileType.Items.Add(new ComboBoxItem("KNAB puntkommagescheiden", "CSVKNAB"));

            // A new configuration starts with the placeholder selected; FillForm moves the
            // selection when the settings name a known type.
            this.cboFileType.SelectedIndex = 0;

            // GetRekMapping and FillRekMappingForm address the panel's fields by the names rek1 to
            // rek4 and mut1 to mut4.
            this.editPanel1.PanelDef = this.GetEditDef("tbrekmapping");
            this.editPanel1.DrawPanel(this);
            this.editPanel1.AutoScroll = true;

            // These steps run only at run time; in the designer, DesignMode is true and they are
            // skipped.
            if (!DesignMode)
            {
                this.MdiParent = App.Current.MainForm;
                this.LoadState(this.Name);
                this.ApplyFormState();
            }
        }

        /// <summary>
        /// Starts a new configuration, as frmTBConfigs' "Nieuw" does.
        /// </summary>
        public override void Init()
        {
            Init(App.Current.Administratie.BankSettings.CreateEmptyItem());
        }

        public void Init(CommonTypes.Entities.BankSettings bs)
        {
            BankSettings = bs;

            // Only a stored record has a positive ID, and that ID later identifies this form's
            // entry when it closes.
            if (bs.ID > 0)
            {
                this.tempId = bs.ID;
            }

            // A record that is not yet stored has no last mutation to reset.
            if (bs.ID == 0)
            {
                cmdResetLast.Enabled = false;
            }

            FillForm();
        }

        private void FillForm()
        {
            // Every item is compared without a break, so the last match wins; if no value matches,
            // the current selection stays.
            for (int i = 0; i < this.cboFileType.Items.Count; i++)
            {
                if (((ComboBoxItem)this.cboFileType.Items[i]).Value == BankSettings.FileType)
                {
                    this.cboFileType.SelectedIndex = i;
                }
            }

            // An empty file name leaves the text box as it is.
            if (BankSettings.FileName.Length > 0)
            {
                this.txtFileName.Text = BankSettings.FileName;
            }

            // Last is an XML document with the date and name of the last imported mutation; a date
            // in 1990 or earlier counts as none recorded and clears the label.
            var d = new CommonTypes.Entities.Date(MelriNor.Conversions.FromXmlDate(BankSettings.Last.Root.GetText("datum")));

            if (d.Value.Year > 1990)
            {
                string s = d.ToString(App.Current.BusinessLayer.DataFormat);

                if (BankSettings.Last.Root.GetText("naam").Length > 0)
                {
                    s += " / " + BankSettings.Last.Root.GetText("naam");
                }

                this.lblLastMut.Text = s;
            }
            else
            {
                this.lblLastMut.Text = "";
            }

            // Shown one higher than stored: a stored Volgnr of 41 appears as 42, and
            // SaveAndCheckSettings subtracts the 1 again.
            this.txtVolgNr.Text = (BankSettings.Volgnr + 1).ToString(CultureInfo.InvariantCulture);

            this.FillRekMappingForm();

            this.txtNaam.Text = BankSettings.Name;

            // Passing true also repaints child controls, so the edit panel shows the values just
            // set.
            this.Invalidate(true);
        }

        #region logic
        private void cmdOk_Click(object sender, EventArgs e)
        {
            // Three outcomes: no active year, or a locked year, each gives a message; otherwise
            // the import starts only when saving succeeded.
            if (App.Current.Administratie.Boekjaar.ActiefBoekjaar != null)
            {
                if (App.Current.Administratie.Boekjaar.ActiefBoekjaar.Lock)
                {
                    App.Current.ShowMessage("Boekjaar " + App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar.ToString() + " is geblokkeerd!", "Telebankieren", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, this);
                }
                else
                {
                    if (SaveAndCheckSettings()) this.StartImport();
                }
            }
            else
            {
                App.Current.ShowMessage("Er is geen boekjaar actief. Activeer een boekjaar."
                    , "Telebankieren import"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Exclamation
                    , this);
            }
        }

        private bool SaveAndCheckSettings()
        {
            // The placeholder's empty value falls through to the final return false, without a
            // message and without saving.
            string ft = ((ComboBoxItem)this.cboFileType.SelectedItem).Value;

            if (ft.Length > 0)
            {
                this.BankSettings.Name = this.txtNaam.Text;
                this.BankSettings.FileName = this.txtFileName.Text;
                this.BankSettings.FileType = ft;

                // The entered number is stored minus one and clamped at zero: entering 42 stores
                // 41, and entering 1 or 0 both store 0, which shows as 1 next time.
                int vnr = MelriNor.Conversions.StringToInt(this.txtVolgNr.Text);
                vnr--;
                if (vnr < 0) vnr = 0;
                this.BankSettings.Volgnr = vnr;

                // The mapping is rebuilt from the panel first, so TestRekMapping checks what the
                // user typed, not what was stored.
                this.BankSettings.Rek = this.GetRekMapping();

                var result = this.TestRekMapping();

                if (result == RekMapTestResult.MutMissing)
                {
                    App.Current.ShowMessage("Sommige instellingen zijn niet correct.\r\nGeen rekeningkaart voor mutaties ingevuld"
                        , "Telebankieren import"
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Exclamation
                        , this);

                    return false;
                }
                else if (result == RekMapTestResult.MutNotFound)
                {
                    App.Current.ShowMessage("Sommige instellingen zijn niet correct.\r\nMutatie rekeningkaart code niet correct"
                        , "Telebankieren import"
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Exclamation
                        , this);

                    return false;
                }
                else if (result == RekMapTestResult.NoMaps)
                {
                    App.Current.ShowMessage("Sommige instellingen zijn niet correct.\r\nGeen rekeningkaart omzetting instellingen aanwezig"
                        , "Telebankieren import"
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Exclamation
                        , this);

                    return false;
                }
                else if (result == RekMapTestResult.RekMissing)
                {
                    App.Current.ShowMessage("Sommige instellingen zijn niet correct.\r\nGeen rekening nummer voor bank mutaties ingevuld"
                        , "Telebankieren import"
                        , MessageBoxButtons.OK
                        , MessageBoxIcon.Exclamation
                        , this);

                    return false;
                }
                else
                {
                    // A positive ID means the record already exists; otherwise it is inserted.
                    if (this.BankSettings.ID > 0)
                    {
                        App.Current.Administratie.BankSettings.Update(this.BankSettings);
                    }
                    else
                    {
                        App.Current.Administratie.BankSettings.Insert(this.BankSettings);
                    }

                    return true;
                }
            }
            
            // Reached only when no file type is chosen; nothing is written to BankSettings.
            return false;
        }

        /// <summary>
        /// Each result code maps to its own message in SaveAndCheckSettings. Every mapping node is
        /// checked and the first fault is returned; NoMaps only when there is no mapping node at all.
        /// </summary>
        private RekMapTestResult TestRekMapping()
        {
            var nl = this.BankSettings.Rek.Root.SelectNodes("mapping");

            foreach (CNode n in nl)
            {
                if (n.GetAttribute("rek").Length > 0)
                {
                    if (n.GetAttribute("mut").Length > 0)
                    {
                        var mut = n.GetAttribute("mut");

                        // The ledger account code is parsed as a B36, and a null from the
                        // account schema means no such account exists.
                        if (App.Current.Administratie.Rekeningschema.Select(new CommonTypes.Entities.B36(mut)) == null)
                        {
                            return RekMapTestResult.MutNotFound;
                        }
                    }
                    else
                    {
                        return RekMapTestResult.MutMissing;
                    }
                }
                else
                {
                    return RekMapTestResult.RekMissing;
                }
            }

            // If no node failed, the loop has returned nothing; an empty list skips the loop, so
            // the count alone separates OK from NoMaps.
            return nl.Count > 0 ? RekMapTestResult.OK : RekMapTestResult.NoMaps;
        }

        /// <summary>
        /// Copies mapping nodes in document order into the field pairs rek1/mut1 to rek4/mut4,
        /// stopping after the fourth. With two nodes only the first two pairs are set, and the
        /// other fields keep whatever they held.
        /// </summary>
        public void FillRekMappingForm()
        {
            var nl = this.BankSettings.Rek.Root.SelectNodes("mapping");
            int i = 1;
            foreach (CNode n in nl)
            {
                this.editPanel1.SetFieldValue("rek" + i.ToString(), n.GetAttribute("rek"));
                this.editPanel1.SetFieldValue("mut" + i.ToString(), n.GetAttribute("mut"));

                if (i == 4)
                {
                    return;
                }

                i++;
            }
        }

        public MelriNor.Xml.Document GetRekMapping()
        {
            // Builds a new document on each call. A row is skipped when its rek field is blank or
            // only whitespace, so a filled row 2 under an empty row 1 becomes the first node and
            // returns to row 1 on the next FillRekMappingForm. Values are stored untrimmed, and an
            // empty mut is still written, so TestRekMapping then reports MutMissing.
            MelriNor.Xml.Document mapping = new MelriNor.Xml.Document("<rekmapping/>");

            if (this.editPanel1.GetFieldValue("rek1").Trim().Length > 0)
            {
                mapping.Root.AppendChild(
                    "mapping"
                    , ""
                    , new string[]
                    {
                        "rek"
                        , this.editPanel1.GetFieldValue("rek1")
                        , "mut"
                        , this.editPanel1.GetFieldValue("mut1")
                    }
                );
            }

            if (this.editPanel1.GetFieldValue("rek2").Trim().Length > 0)
            {
                mapping.Root.AppendChild(
                    "mapping"
                    , ""
                    , new string[]
                    {
                        "rek"
                        , this.editPanel1.GetFieldValue("rek2")
                        , "mut"
                        , this.editPanel1.GetFieldValue("mut2")
                    }
                );
            }

            if (this.editPanel1.GetFieldValue("rek3").Trim().Length > 0)
            {
                mapping.Root.AppendChild(
                    "mapping"
                    , ""
                    , new string[]
                    {
                        "rek"
                        , this.editPanel1.GetFieldValue("rek3")
                        , "mut"
                        , this.editPanel1.GetFieldValue("mut3")
                    }
                );
            }

            if (this.editPanel1.GetFieldValue("rek4").Trim().Length > 0)
            {
                mapping.Root.AppendChild(
                    "mapping"
                    , ""
                    , new string[]
                    {
                        "rek"
                        , this.editPanel1.GetFieldValue("rek4")
                        , "mut"
                        , this.editPanel1.GetFieldValue("mut4")
                    }
                );
            }

            return mapping;
        }

        public void StartImport()
        {
            // Checks the text box, which SaveAndCheckSettings has just copied into
            // BankSettings.FileName; the settings are already saved even when the file is missing.
            if (File.Exists(txtFileName.Text))
            {
                frmImportMuts frm = new frmImportMuts();

                // Toon formulier
                //
                if (this.MdiParent != null) frm.MdiParent = this.MdiParent;
                // The settings are assigned before Init and Show on the new form.
                frm.BankSettings = BankSettings;
                frm.Init();
                frm.Show();

                // Sluit dit scherm
                //
                this.Close();
            }
            else
            {
                App.Current.ShowErrorMessage("Het gekozen bestand bestaat niet", "Telebankieren import"
                    , MessageBoxIcon.Exclamation, this);
            }
        }

        private void cmdSelFile_Click(object sender, EventArgs e)
        {
            // The filter, the flags and any initial folder are set only once, when the dialog is
            // first created.
            if (this.ofd == null)
            {
                this.ofd = new OpenFileDialog();

                // Set through reflection, so the property is set only when this runtime's
                // OpenFileDialog has it, and ignored otherwise.
                PropertyInfo prop = typeof(OpenFileDialog).GetProperty("AutoUpgradeEnabled");
                if (prop != null)
                {
                    prop.SetValue(this.ofd, true, null);
                }

                // Opens in the folder of the saved file when that folder still exists; with no
                // saved file name, no initial folder is set.
                if (BankSettings.FileName.Length > 0)
                {
                    FileInfo fi = new FileInfo(BankSettings.FileName);

                    if (fi.Directory.Exists)
                    {
                        this.ofd.InitialDirectory = fi.Directory.FullName;
                    }
                }

                this.ofd.CheckFileExists = true;
                this.ofd.CheckPathExists = true;
                this.ofd.Filter = "Alle bestanden (*.*)|*.*";
                this.ofd.FilterIndex = 0;
            }

            try
            {
                if (this.ofd.ShowDialog(this) == DialogResult.OK)
                {
                    txtFileName.Text = this.ofd.FileName;
                    // Cleared after a successful pick, so that folder is not forced on later
                    // openings.
                    this.ofd.InitialDirectory = "";
                }
            }
            catch (Exception ex)
            {
                // If showing the dialog throws, the error is logged and the dialog is tried once
                // more with no initial folder. A second failure is logged and reported in a
                // message box.
                App.Current.WriteErrorLog(ex);
                App.Current.Logs.ErrorLog.Write("Exception (1) in Telebankieren.frmImport OpenFileDialog. Exception: " + ex.Message + ", Initial file: " + BankSettings.FileName + ", initial dir: " + this.ofd.InitialDirectory);

                try
                {
                    this.ofd.InitialDirectory = "";
                    if (this.ofd.ShowDialog(this) == DialogResult.OK)
                    {
                        txtFileName.Text = this.ofd.FileName;
                    }
                }
                catch (Exception ex2)
                {
                    App.Current.WriteErrorLog(ex2);
                    App.Current.Logs.ErrorLog.Write("Exception (2) in Telebankieren.frmImport OpenFileDialog. Exception: " + ex2.Message + ", Initial file: " + BankSettings.FileName + ", initial dir: " + this.ofd.InitialDirectory);
                    MessageBox.Show("Probleem met openen bestandsselectie scherm", "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            this.ofd.Dispose();
        }

        #endregion


        private void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        private void frmImport_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The key must match the one this form is registered under: TBImport, plus the
            // settings ID as sub key when tempId is positive.
            var key = new Renterel.Forms.FormKey(Renterel.Forms.FormKeys.TBImport);

            if (this.tempId > 0)
            {
                key.SubKey = this.tempId.ToString(CultureInfo.InvariantCulture);
            }

            App.Current.MainForm.FormManager.Remove(key);
        }
        #endregion

        private void cmdResetLast_Click(object sender, EventArgs e)
        {
            // Only stored settings can be reset. Last becomes an empty document and is saved, then
            // the record is read back and FillForm redraws the form from it, so unsaved edits in
            // the other controls are replaced by the stored values.
            if (BankSettings.ID > 0)
            {
                BankSettings.Last = new MelriNor.Xml.Document("<last/>");
                App.Current.Administratie.BankSettings.Update(BankSettings);
                BankSettings = App.Current.Administratie.BankSettings.Select(BankSettings.ID);
                FillForm();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires the Click and FormClosed handlers. AcceptButton makes
        /// Enter run cmdOk_Click, and CancelButton makes Esc run cmdCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmImport));
            this.txtFileName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cboFileType = new System.Windows.Forms.ComboBox();
            this.cmdSelFile = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.editPanel1 = new Renterel.Controls.EditPanel();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.lblLastMut = new System.Windows.Forms.Label();
            this.cmdResetLast = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.txtVolgNr = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtNaam = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtFileName
            // 
            this.txtFileName.Location = new System.Drawing.Point(101, 46);
            this.txtFileName.Name = "txtFileName";
            this.txtFileName.Size = new System.Drawing.Size(276, 20);
            this.txtFileName.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Bestand type";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Bestand naam";
            // 
            // cboFileType
            // 
            this.cboFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFileType.FormattingEnabled = true;
            this.cboFileType.Location = new System.Drawing.Point(101, 22);
            this.cboFileType.Name = "cboFileType";
            this.cboFileType.Size = new System.Drawing.Size(276, 21);
            this.cboFileType.TabIndex = 0;
            // 
            // cmdSelFile
            // 
            this.cmdSelFile.Location = new System.Drawing.Point(383, 44);
            this.cmdSelFile.Name = "cmdSelFile";
            this.cmdSelFile.Size = new System.Drawing.Size(39, 23);
            this.cmdSelFile.TabIndex = 2;
            this.cmdSelFile.Text = "...";
            this.cmdSelFile.UseVisualStyleBackColor = true;
            this.cmdSelFile.Click += new System.EventHandler(this.cmdSelFile_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.editPanel1);
            this.groupBox1.Location = new System.Drawing.Point(12, 38);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(428, 152);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Rekeningkaarten";
            // 
            // editPanel1
            // 
            this.editPanel1.AutoScroll = true;
            this.editPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.editPanel1.Location = new System.Drawing.Point(6, 19);
            this.editPanel1.Name = "editPanel1";
            this.editPanel1.Size = new System.Drawing.Size(416, 127);
            this.editPanel1.TabIndex = 0;
            // 
            // cmdOk
            // 
            this.cmdOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOk.Location = new System.Drawing.Point(365, 336);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 3;
            this.cmdOk.Text = "Start import";
            this.cmdOk.UseVisualStyleBackColor = true;
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(284, 336);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Annuleren";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Laatste mutatie";
            // 
            // lblLastMut
            // 
            this.lblLastMut.AutoEllipsis = true;
            this.lblLastMut.Location = new System.Drawing.Point(98, 96);
            this.lblLastMut.Name = "lblLastMut";
            this.lblLastMut.Size = new System.Drawing.Size(221, 23);
            this.lblLastMut.TabIndex = 7;
            // 
            // cmdResetLast
            // 
            this.cmdResetLast.Location = new System.Drawing.Point(347, 91);
            this.cmdResetLast.Name = "cmdResetLast";
            this.cmdResetLast.Size = new System.Drawing.Size(75, 23);
            this.cmdResetLast.TabIndex = 4;
            this.cmdResetLast.Text = "Reset";
            this.cmdResetLast.UseVisualStyleBackColor = true;
            this.cmdResetLast.Click += new System.EventHandler(this.cmdResetLast_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.txtVolgNr);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.cboFileType);
            this.groupBox2.Controls.Add(this.cmdResetLast);
            this.groupBox2.Controls.Add(this.txtFileName);
            this.groupBox2.Controls.Add(this.lblLastMut);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.cmdSelFile);
            this.groupBox2.Location = new System.Drawing.Point(12, 196);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(428, 132);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Instellingen";
            // 
            // txtVolgNr
            // 
            this.txtVolgNr.Location = new System.Drawing.Point(101, 73);
            this.txtVolgNr.Name = "txtVolgNr";
            this.txtVolgNr.Size = new System.Drawing.Size(50, 20);
            this.txtVolgNr.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 76);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Volgnummer";
            // 
            // txtNaam
            // 
            this.txtNaam.Location = new System.Drawing.Point(113, 12);
            this.txtNaam.Name = "txtNaam";
            this.txtNaam.Size = new System.Drawing.Size(276, 20);
            this.txtNaam.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 15);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Naam";
            // 
            // frmImport
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(452, 371);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtNaam);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmImport";
            this.Text = "Telebankieren importeren";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmImport_FormClosed);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
