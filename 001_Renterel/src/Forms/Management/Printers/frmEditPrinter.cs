/*
 * Lets the user pick an installed Windows printer and store it as a named application printer
 * record, with serialized print settings and a text mode. Step one lists the installed printers;
 * Next builds a record from the chosen printer and moves to step two, where the name, driver
 * settings, page settings and text mode are edited. Init picks the starting step, and an existing
 * record opens directly in step two. The PrinterSettings field is the shared working copy:
 * FillFormFields loads it from the record, both settings buttons edit it, and CollectValues
 * serializes it back before SaveItem inserts or updates.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Drawing.Printing;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.Forms.Management.Printers
{
    public class frmEditPrinter : RenterelForm
    {

        /// <summary>
        /// Must be set before Init runs: a value above zero loads that record and opens in settings
        /// mode, and zero or less starts a new record in printer selection mode. cmdNext_Click also
        /// copies it onto the freshly built record.
        /// </summary>
        public int ItemID;
        public RenterelPrinter CurrentRenterelPrinter;

        private IContainer components;
        private Label label1;
        private TextBox txtName;
        private Label label2;
        private Button cmdOK;
        private Button cmdCancel;
        private PageSetupDialog psdPageSetup;
        private Button cmdChangePrinterSettings;
        private Button cmdPageSettings;
        private ListBox lbWinPrinters;
        private Panel pnlStap1;
        private Panel pnlStap2;
        private Button cmdNext;
        private Label label3;
        private Label lblWinPrinter;
        private Button cmdPrev;
        private RadioButton rdoTextmode_gen;
        private RadioButton rdoTextmode_raw;
        private RadioButton rdoTextmode_def;

        /// <summary>
        /// Working print settings that the driver dialog and the page setup dialog edit in place.
        /// FillFormFields replaces this object when the record carries stored settings.
        /// </summary>
        protected PrinterSettings PrinterSettings = new PrinterSettings();

        public frmEditPrinter()
        {
            InitializeComponent();
        }

        #region Overrides

        public override void Init()
        {
            //  Vul de list met windows printers:
            //  bij een nieuwe record halen uit windows
            //  bij wijzgen record heen en weer schuiven met windows printers
            foreach (String strPrinterName in PrinterSettings.InstalledPrinters)
                lbWinPrinters.Items.Add(strPrinterName);

            //  Vul het form:
            //  bij een nieuwe record eerst de printer bepalen
            //  bij wijzigen record direct evt verdere settings
            if (ItemID > 0)
            {
                //  record was aangeklikt briebij wijzigen, data uit Business clas halen
                //  en daarna eerste zicht tonen
                CurrentRenterelPrinter = App.Current.BusinessLayer.Master.Printers.Select(ItemID);
                SettingsMode(); 
            }
            else
            {
                //  Een nieuwe record is aangemaakt
                SelPrinterMode();
            }

            // Ensures FillFormFields always has an object to read, even when Select returned
            // nothing for the given ItemID.
            if (CurrentRenterelPrinter == null)
                CurrentRenterelPrinter = App.Current.BusinessLayer.Master.Printers.CreateEmptyItem();
 
            FillFormFields();
        }
 
        #endregion

        #region Hulpfuncties
        /// <summary>
        /// Switches the form to settings-mode.
        /// </summary>
        protected void SettingsMode()
        {
            // Both panels and both button pairs occupy the same spots on the form, so exactly one
            // of each pair must be visible to avoid overlapping controls.
            pnlStap1.Visible = false;
            pnlStap2.Visible = true;

            cmdNext.Visible = false;
            cmdPrev.Visible = true;
            cmdCancel.Visible = false;
            cmdOK.Visible = true;  
        }

        /// <summary>
        /// Switches the form to 'printer selection'-mode.
        /// </summary>
        void SelPrinterMode()
        {
            pnlStap1.Visible = true;
            pnlStap2.Visible = false;

            cmdNext.Visible = true;
            cmdOK.Visible = false;
            cmdCancel.Visible = true;
            cmdPrev.Visible = false;
        }

        /// <summary>
        /// Vullen van de velden op het form
        /// </summary>
        private void FillFormFields()
        {
            txtName.Text = CurrentRenterelPrinter.Naam;
            lblWinPrinter.Text = CurrentRenterelPrinter.WindowsName;
            // Selecting by value highlights the matching list entry only when the stored Windows
            // name is still installed; otherwise the list has no selection, and cmdNext_Click then
            // does nothing.
            lbWinPrinters.SelectedItem = CurrentRenterelPrinter.WindowsName;

            // An empty string counts as "no stored settings", which is what CollectValues writes
            // when serialization fails. In that case the current PrinterSettings object is only
            // re-pointed at the record's Windows printer, keeping its other values.
            if (CurrentRenterelPrinter.Settings != null && CurrentRenterelPrinter.Settings.Length > 0)
            {
                PrinterSettings = App.Current.GetPrinterSettings(CurrentRenterelPrinter.Settings);
            }
            else
            {
                if (PrinterSettings == null)
                    PrinterSettings = new PrinterSettings();

                PrinterSettings.PrinterName = CurrentRenterelPrinter.WindowsName;
            }

            // Maps the stored value to one radio button: "true" selects RAW, "generic" selects
            // generic text, and any other value, including "false" or a missing key, selects the
            // default mode. CollectValues writes the same three strings back.
            switch (CurrentRenterelPrinter.RenterelSettings.Root.GetText("textmode"))
            {
                case "true":
                    rdoTextmode_def.Checked = false;
                    rdoTextmode_raw.Checked = true;
                    rdoTextmode_gen.Checked = false;
                    break;
                case "generic":
                    rdoTextmode_def.Checked = false;
                    rdoTextmode_raw.Checked = false;
                    rdoTextmode_gen.Checked = true;
                    break;
                default:
                    rdoTextmode_def.Checked = true;
                    rdoTextmode_raw.Checked = false;
                    rdoTextmode_gen.Checked = false;
                    break;
            }
        }  
        #endregion

        #region Events
        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            SaveItem();
        }

        /// <summary>
        /// Verzamel de waardes uit de velden
        /// </summary>
        protected void CollectValues()
        {
            if (CurrentRenterelPrinter == null)
                CurrentRenterelPrinter = App.Current.BusinessLayer.Master.Printers.CreateEmptyItem();

            CurrentRenterelPrinter.Naam = txtName.Text;

            //  serialiseren van de printersettings en ze in string omzetten
            MemoryStream ms = new MemoryStream();
            // PrinterSettings is binary-serialized into the memory stream, and the stream is then
            // turned into Base64 text so it fits in the record's string Settings property.
            BinaryFormatter bf = new BinaryFormatter();
            String strPrinterSettings = "";
            try
            {
                bf.Serialize(ms, PrinterSettings);
                strPrinterSettings = Base64.Base64EncodeStream(ms);
            }
            catch (SerializationException)
            {
                // Mono's PrinterSettings can't be serialized; without stored settings the print
                // engine takes the Windows printer with its own defaults.
            }
            ms.Dispose();
            // After a SerializationException this stores "", so the next FillFormFields takes the
            // branch that rebuilds settings from the Windows name alone.
            CurrentRenterelPrinter.Settings = strPrinterSettings;

            //  Haal de instelling van de RAW mode from scherm
            if (rdoTextmode_raw.Checked)
                CurrentRenterelPrinter.RenterelSettings.Root.SetText("textmode", "true");
            else if (rdoTextmode_gen.Checked)
                CurrentRenterelPrinter.RenterelSettings.Root.SetText("textmode", "generic");
            else
                CurrentRenterelPrinter.RenterelSettings.Root.SetText("textmode", "false");
        }

        /// <summary>
        /// Sla op de databse of maak een nieuw record aan
        /// </summary>
        protected void SaveItem()
        {
            // Copies the form values into CurrentRenterelPrinter first, so the duplicate check and
            // the save both see what the user typed.
            CollectValues();

            try
            {
                // ID 0 means the record is not yet stored, so it is inserted; otherwise it is
                // updated. In both branches the form closes only after a successful write. On a
                // duplicate name, or when the write throws, it stays open so the user can correct
                // the entry.
                if (CurrentRenterelPrinter.ID == 0)
                {
                    //  If printer exists in database -> show error
                    //  If printer does not exist-> save and close
                    if (!App.Current.BusinessLayer.Master.Printers.IsDuplicate(CurrentRenterelPrinter))
                    {
                        App.Current.BusinessLayer.Master.Printers.Insert(CurrentRenterelPrinter);
                        Close();
                    }
                    else
                        App.Current.ShowMessage("Er bestaal al een printer met deze naam", "Printer toevoegen", MessageBoxButtons.OK, MessageBoxIcon.Error, this);
                }
                else
                {
                    if (App.Current.BusinessLayer.Master.Printers.IsDuplicate(CurrentRenterelPrinter))
                        App.Current.ShowMessage("Er bestaal al een printer met deze naam", "Printer toevoegen", MessageBoxButtons.OK, MessageBoxIcon.Error, this);
                    else
                    {
                        App.Current.BusinessLayer.Master.Printers.Update(CurrentRenterelPrinter);
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                HandleDBError(ex);
            }
        }
        #endregion

        #region Printer settings aanroepen voor aanpassing

        /// <summary>
        /// Win32 DocumentProperties mode flags. Combined they make 2|4|8 = 14: read the input
        /// DEVMODE, show the driver's dialog, and write the result to the output buffer.
        /// </summary>
        private const int DM_OUT_BUFFER = 2;
        private const int DM_PROMPT = 4;
        private const int DM_IN_BUFFER = 8;

        /// <summary>
        /// The Windows calls behind the printer driver's own settings dialog (Windows only: Mono
        /// has no GetHdevmode and no winspool).
        /// </summary>
        private static class Win32
        {
            [DllImport("kernel32.dll")]
            public static extern IntPtr GlobalLock(IntPtr hMem);
            [DllImport("kernel32.dll")]
            public static extern bool GlobalUnlock(IntPtr hMem);
            [DllImport("kernel32.dll")]
            public static extern IntPtr GlobalFree(IntPtr hMem);
            [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW", CharSet = CharSet.Unicode)]
            public static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);
        }

        protected DialogResult ShowPrinterProperties(PrinterSettings settings)
        {
            // GetHdevmode returns a global memory handle to a DEVMODE copy of the current
            // settings. This method owns that handle and frees it further down.
            IntPtr prt_handle = (IntPtr) settings.GetHdevmode(settings.DefaultPageSettings);
            IntPtr pDevmode = (IntPtr)Win32.GlobalLock(prt_handle);
            // The first DocumentProperties call with mode 0 returns the byte size the driver needs
            // for its DEVMODE, and the output buffer is allocated at that size.
            IntPtr ptrNewDevmode = Marshal.AllocHGlobal(
                Win32.DocumentProperties(this.Handle, (IntPtr) 0, settings.PrinterName, (IntPtr) 0, pDevmode, 0));

            int DocumentProperties_return;
            DocumentProperties_return = Win32.DocumentProperties(this.Handle, (IntPtr) 0, settings.PrinterName,
                ptrNewDevmode, pDevmode, DM_IN_BUFFER | DM_PROMPT | DM_OUT_BUFFER);

            Win32.GlobalUnlock(prt_handle);
            // DocumentProperties returns IDOK (1) when the user confirms, which has the same value
            // as DialogResult.OK. Only then is the edited DEVMODE copied into both the printer
            // settings and their default page settings.
            if ((DialogResult) (DocumentProperties_return) == DialogResult.OK)
            {
                settings.SetHdevmode(ptrNewDevmode);
                settings.DefaultPageSettings.SetHdevmode(ptrNewDevmode);
            }

            // Both buffers are released whether the user confirmed or cancelled. SetHdevmode
            // copied the data, so ptrNewDevmode is no longer needed.
            Win32.GlobalFree(prt_handle);
            Marshal.FreeHGlobal(ptrNewDevmode);

            return (DialogResult) (DocumentProperties_return);
        }
        #endregion

        #region Window formfunctions
        private void cmdChangePrinterSettings_Click(object sender, EventArgs e)
        {
            // The working settings may still name the printer from earlier stored settings, so
            // they are pointed at the record's current Windows printer before validation.
            if (PrinterSettings.PrinterName != CurrentRenterelPrinter.WindowsName)
                PrinterSettings.PrinterName = CurrentRenterelPrinter.WindowsName;

            // IsValid is false when that printer is not installed on this machine, and then the
            // user gets an error message instead of the driver dialog.
            if (PrinterSettings.IsValid)
            {
                ShowPrinterProperties(PrinterSettings);
                return;
            }
            App.Current.ShowMessage("De printer '" + PrinterSettings.PrinterName + "' bestaat niet, instellingen kunnen niet gewijzigd worden.", "Printer instellen", MessageBoxButtons.OK, MessageBoxIcon.Error, this);
            return; 
        }

        private void cmdPageSettings_Click(object sender, EventArgs e)
        {
            //  If changed -> update printersettings with changed windows printer
            if (PrinterSettings.PrinterName != CurrentRenterelPrinter.WindowsName)
                PrinterSettings.PrinterName = CurrentRenterelPrinter.WindowsName;

            if (PrinterSettings.IsValid)
            {
                // The page setup dialog edits DefaultPageSettings of the shared PrinterSettings
                // object in place, so confirmed changes are serialized on the next save.
                psdPageSetup.PrinterSettings = PrinterSettings;
                psdPageSetup.PageSettings = PrinterSettings.DefaultPageSettings;
                psdPageSetup.ShowDialog(this);
                psdPageSetup.Dispose();
                return;
            }
            App.Current.ShowMessage("De printer '" + PrinterSettings.PrinterName + "' bestaat niet, instellingen kunnen niet gewijzigd worden.", "Printer instellen", MessageBoxButtons.OK, MessageBoxIcon.Error, this);
        }

        #endregion

        private void cmdNext_Click(object sender, EventArgs e)
        {

            // Nothing happens without a selected list entry; the user stays on step one.
            if (lbWinPrinters.SelectedIndices.Count > 0)
            {
                // The name typed so far is saved first, because FillFormFields overwrites txtName
                // with the name of the newly built record.
                String settingsName = txtName.Text;

                CurrentRenterelPrinter = App.Current.BusinessLayer.Master.Printers.CreateFromSystem(lbWinPrinters.SelectedItem.ToString());

                if (CurrentRenterelPrinter != null)
                {
                    if (ItemID > 0)
                    {
                        // When editing, the new record keeps the existing ID, so SaveItem updates
                        // the stored row instead of inserting a second one.
                        CurrentRenterelPrinter.ID = ItemID;
                    }

                    FillFormFields();

                    // An empty typed name leaves in place the name that FillFormFields took from
                    // the new record.
                    if (settingsName.Length > 0)
                        txtName.Text = settingsName;

                    SettingsMode();
                }
            }

        }

        private void cmdPrev_Click(object sender, EventArgs e)
        {
            SelPrinterMode();
        }

        private void frmEditPrinter_Shown(object sender, EventArgs e)
        {//  Check of windows printers geïnstalleerd zijn.
            // Runs after the form appears. It warns when no printers are installed at all, and
            // otherwise, for a stored record, warns when its Windows printer is no longer
            // installed. The form stays usable in both cases.
            if (PrinterSettings.InstalledPrinters.Count == 0)
            {
                App.Current.ShowMessage("Er zijn geen printers op de computer aanwezig. Installeer een printer om deze te kunnen gebruiken", "Printer instellen", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
            }
            else
            {
                if ((CurrentRenterelPrinter != null) && (CurrentRenterelPrinter.ID > 0))
                {
                    //  De printer is geselecteerd, heeft een id en komt het systeem voor?
                    if (!App.Current.PrinterExists(CurrentRenterelPrinter.WindowsName))
                        App.Current.ShowMessage("De printer '" + CurrentRenterelPrinter.WindowsName + "' is niet op het systeem geinstalleerd", "Printer instellen", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                }
            }

        }

        protected override void Dispose(bool disposing)
        {
            // components is only non-null when the designer created components that need disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. pnlStap1 and pnlStap2 share the same location and size, as do
        /// cmdNext/cmdOK and cmdPrev/cmdCancel, which is why SettingsMode and SelPrinterMode toggle
        /// them in pairs.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmEditPrinter));
            this.label1 = new Label();
            this.txtName = new TextBox();
            this.label2 = new Label();
            this.cmdPageSettings = new Button();
            this.cmdChangePrinterSettings = new Button();
            this.cmdOK = new Button();
            this.cmdCancel = new Button();
            this.psdPageSetup = new PageSetupDialog();
            this.lbWinPrinters = new ListBox();
            this.pnlStap1 = new Panel();
            this.label3 = new Label();
            this.pnlStap2 = new Panel();
            this.rdoTextmode_gen = new RadioButton();
            this.rdoTextmode_raw = new RadioButton();
            this.rdoTextmode_def = new RadioButton();
            this.lblWinPrinter = new Label();
            this.cmdNext = new Button();
            this.cmdPrev = new Button();
            this.pnlStap1.SuspendLayout();
            this.pnlStap2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 32);
            this.label1.Name = "label1";
            this.label1.Size = new Size(35, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Naam";
            // 
            // txtName
            // 
            this.txtName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtName.Location = new Point(51, 29);
            this.txtName.Name = "txtName";
            this.txtName.Size = new Size(318, 20);
            this.txtName.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 5);
            this.label2.Name = "label2";
            this.label2.Size = new Size(37, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Printer";
            // 
            // cmdPageSettings
            // 
            this.cmdPageSettings.Location = new Point(133, 145);
            this.cmdPageSettings.Name = "cmdPageSettings";
            this.cmdPageSettings.Size = new Size(116, 23);
            this.cmdPageSettings.TabIndex = 8;
            this.cmdPageSettings.Text = "Pagina instellingen";
            this.cmdPageSettings.UseVisualStyleBackColor = true;
            this.cmdPageSettings.Click += new EventHandler(this.cmdPageSettings_Click);
            // 
            // cmdChangePrinterSettings
            // 
            this.cmdChangePrinterSettings.Location = new Point(11, 145);
            this.cmdChangePrinterSettings.Name = "cmdChangePrinterSettings";
            this.cmdChangePrinterSettings.Size = new Size(116, 23);
            this.cmdChangePrinterSettings.TabIndex = 7;
            this.cmdChangePrinterSettings.Text = "Printer Instellingen";
            this.cmdChangePrinterSettings.UseVisualStyleBackColor = true;
            this.cmdChangePrinterSettings.Click += new EventHandler(this.cmdChangePrinterSettings_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdOK.Location = new Point(306, 203);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new Size(75, 23);
            this.cmdOK.TabIndex = 6;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new Point(225, 203);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 23);
            this.cmdCancel.TabIndex = 7;
            this.cmdCancel.Text = "Annuleren";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            // 
            // psdPageSetup
            // 
            this.psdPageSetup.AllowPrinter = false;
            // 
            // lbWinPrinters
            // 
            this.lbWinPrinters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbWinPrinters.FormattingEnabled = true;
            this.lbWinPrinters.Location = new Point(0, 21);
            this.lbWinPrinters.Name = "lbWinPrinters";
            this.lbWinPrinters.Size = new Size(366, 134);
            this.lbWinPrinters.TabIndex = 0;
            // 
            // pnlStap1
            // 
            this.pnlStap1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlStap1.Controls.Add(this.label3);
            this.pnlStap1.Controls.Add(this.lbWinPrinters);
            this.pnlStap1.Location = new Point(12, 12);
            this.pnlStap1.Name = "pnlStap1";
            this.pnlStap1.Size = new Size(372, 180);
            this.pnlStap1.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(3, 5);
            this.label3.Name = "label3";
            this.label3.Size = new Size(80, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Kies een printer";
            // 
            // pnlStap2
            // 
            this.pnlStap2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlStap2.Controls.Add(this.rdoTextmode_gen);
            this.pnlStap2.Controls.Add(this.rdoTextmode_raw);
            this.pnlStap2.Controls.Add(this.rdoTextmode_def);
            this.pnlStap2.Controls.Add(this.lblWinPrinter);
            this.pnlStap2.Controls.Add(this.cmdPageSettings);
            this.pnlStap2.Controls.Add(this.label2);
            this.pnlStap2.Controls.Add(this.label1);
            this.pnlStap2.Controls.Add(this.txtName);
            this.pnlStap2.Controls.Add(this.cmdChangePrinterSettings);
            this.pnlStap2.Location = new Point(12, 12);
            this.pnlStap2.Name = "pnlStap2";
            this.pnlStap2.Size = new Size(372, 180);
            this.pnlStap2.TabIndex = 10;
            // 
            // rdoTextmode_gen
            // 
            this.rdoTextmode_gen.AutoSize = true;
            this.rdoTextmode_gen.Location = new Point(73, 100);
            this.rdoTextmode_gen.Name = "rdoTextmode_gen";
            this.rdoTextmode_gen.Size = new Size(160, 17);
            this.rdoTextmode_gen.TabIndex = 6;
            this.rdoTextmode_gen.TabStop = true;
            this.rdoTextmode_gen.Text = "Algemeen/alleen tekst mode";
            this.rdoTextmode_gen.UseVisualStyleBackColor = true;
            // 
            // rdoTextmode_raw
            // 
            this.rdoTextmode_raw.AutoSize = true;
            this.rdoTextmode_raw.Location = new Point(73, 78);
            this.rdoTextmode_raw.Name = "rdoTextmode_raw";
            this.rdoTextmode_raw.Size = new Size(80, 17);
            this.rdoTextmode_raw.TabIndex = 5;
            this.rdoTextmode_raw.TabStop = true;
            this.rdoTextmode_raw.Text = "RAW mode";
            this.rdoTextmode_raw.UseVisualStyleBackColor = true;
            // 
            // rdoTextmode_def
            // 
            this.rdoTextmode_def.AutoSize = true;
            this.rdoTextmode_def.Location = new Point(73, 55);
            this.rdoTextmode_def.Name = "rdoTextmode_def";
            this.rdoTextmode_def.Size = new Size(103, 17);
            this.rdoTextmode_def.TabIndex = 4;
            this.rdoTextmode_def.TabStop = true;
            this.rdoTextmode_def.Text = "Standaard mode";
            this.rdoTextmode_def.UseVisualStyleBackColor = true;
            // 
            // lblWinPrinter
            // 
            this.lblWinPrinter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblWinPrinter.Location = new Point(51, 5);
            this.lblWinPrinter.Name = "lblWinPrinter";
            this.lblWinPrinter.Size = new Size(314, 23);
            this.lblWinPrinter.TabIndex = 1;
            // 
            // cmdNext
            // 
            this.cmdNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdNext.Location = new Point(306, 203);
            this.cmdNext.Name = "cmdNext";
            this.cmdNext.Size = new Size(75, 23);
            this.cmdNext.TabIndex = 11;
            this.cmdNext.Text = "Volgende";
            this.cmdNext.UseVisualStyleBackColor = true;
            this.cmdNext.Click += new EventHandler(this.cmdNext_Click);
            // 
            // cmdPrev
            // 
            this.cmdPrev.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdPrev.Location = new Point(225, 203);
            this.cmdPrev.Name = "cmdPrev";
            this.cmdPrev.Size = new Size(75, 23);
            this.cmdPrev.TabIndex = 12;
            this.cmdPrev.Text = "Vorige";
            this.cmdPrev.UseVisualStyleBackColor = true;
            this.cmdPrev.Click += new EventHandler(this.cmdPrev_Click);
            // 
            // frmEditPrinter
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(393, 238);
            this.Controls.Add(this.cmdPrev);
            this.Controls.Add(this.cmdNext);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.pnlStap2);
            this.Controls.Add(this.pnlStap1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "frmEditPrinter";
            this.Text = "Printer eigenschappen";
            this.Shown += new EventHandler(this.frmEditPrinter_Shown);
            this.pnlStap1.ResumeLayout(false);
            this.pnlStap1.PerformLayout();
            this.pnlStap2.ResumeLayout(false);
            this.pnlStap2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
