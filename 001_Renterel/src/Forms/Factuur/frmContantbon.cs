/*
 * Cash-receipt form built on the shared invoice base. The constructor sets the type, name and
 * template and restores the saved window state. SetNummer draws the next receipt number for the
 * active year when the receipt has none. Doorboeken gets the grid data, checks the fields,
 * confirms through dlgDoorboek, checks the final number, optionally prints, and then posts with
 * ContantbonDoorboeken. Every output route, whether print, mail, PDF, preview or export, goes
 * through Output. ClosingAction asks about unsaved changes and removes the form's FormManager
 * entry.
 */
using System.Globalization;
using System.Windows.Forms;
using CommonTypes.Entities;
using CommonTypes.Exceptions;
using MelriNor;
using static Renterel.BusinessLayer.RenterelObjects.Factuur;

namespace Renterel.Forms.Factuur
{
    /// <summary>
    /// Cash receipt (contantbon): numbered per fiscal year with its own counter, posted on the cash
    /// account (setting defaultkas; ledger entries only with setting maakmutatiescont), printed with
    /// template key "contantbon" in "contprint" copies.
    /// </summary>
    public class frmContantbon : frmFactuurBase
    {
        public frmContantbon()
        {
            FactuurType = CommonTypes.FactuurType.Contantbon;
            Name = "frmContantbon";
            Text = "Contantbon";
            TemplateName = "contantbon";
            // Skipped in design mode, where App.Current is not used.
            if (!DesignMode)
            {
                MdiParent = App.Current.MainForm;
                LoadState(Name);
                ApplyFormState();
            }
        }

        public override bool Init2()
        {
            if (!base.Init2())
                return false;
            // The width handler is only attached when the base initialisation succeeds; otherwise
            // false is passed on.
            dgFactuurLines.ColumnWidthChanged += new ColumnWidthChangedEventHandler(dataGrid1_ColumnWidthChanged);
            return true;
        }

        protected override void SetNummer()
        {
            // Only a receipt without a number (0) draws one, so an existing receipt keeps its own.
            if (WerkFactuur.Nummer == 0)
            {
                WerkFactuur.Nummer = App.Current.Administratie.Facturen.GetContantbonVolgNr(App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
                epFactuurHdr.SetFieldValue("nummer", WerkFactuur.Nummer);
            }
        }

        protected override void WijzigFactuurNummer()
        {
            dlgFactuurNummer dlg = new dlgFactuurNummer();
            dlg.txtFactuurNummer.Text = epFactuurHdr.GetFieldValue("nummer");
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // A non-numeric or non-positive entry changes nothing. A positive one also sets
                // the counter of the receipt's year to that number.
                int nummer = dlg.txtFactuurNummer.Text.StringToInt();
                if (nummer > 0)
                {
                    epFactuurHdr.SetFieldValue("nummer", nummer);
                    App.Current.Administratie.Facturen.SetContantbonVolgNr(WerkFactuur.Boekjaar, nummer);
                    WerkFactuur.Nummer = nummer;
                }
            }
            dlg.Dispose();
        }

        protected override bool CheckFactuurNummer(FactuurNummerMode fnm, bool final)
        {
            // The final check and the concept check use different lookups. A result that differs
            // from the current number means that number is taken. Example: receipt 12 when 12
            // exists and 13 comes back; a concept shows "Bonnummer 12 bestaat al. Gewijzigd naar
            // 13." and becomes 13.
            int value = final ? App.Current.Administratie.Facturen.GetDefinitiefContantVolgNr(WerkFactuur, fnm)
                : App.Current.Administratie.Facturen.CheckContantbonNr(WerkFactuur, fnm, false);
            if (value != WerkFactuur.Nummer)
            {
                // A posted receipt keeps its number; a concept takes the free one.
                if (WerkFactuur.Doorgeboekt == 1)
                {
                    App.Current.ShowMessage("Bonnummer " + WerkFactuur.Nummer + " bestaat al. Doorboeken niet mogelijk.", "Contantbon nummer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, this);
                    return false;
                }
                App.Current.ShowMessage("Bonnummer " + WerkFactuur.Nummer + " bestaat al. Gewijzigd naar " + value + ".", "Contantbon nummer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, this);
                WerkFactuur.Nummer = value;
                epFactuurHdr.SetFieldValue("nummer", value);
            }
            return true;
        }

        protected override void ClosingAction(FormClosingEventArgs e)
        {
            // Only a loaded receipt with unsaved changes triggers the question; No cancels the
            // close and keeps the FormManager entry.
            if (WerkFactuur != null && Dirty)
            {
                if (App.Current.ShowMessage("Contantbon is nog niet opgeslagen. Scherm sluiten?", "Contantbon", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, this) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // The entry is keyed Bon, with the receipt id as SubKey once FactuurID is above 0.
            FormKey key = new FormKey(FormKeys.Bon);
            if (FactuurID > 0)
                key.SubKey = FactuurID.ToString(CultureInfo.InvariantCulture);
            App.Current.MainForm.FormManager.Remove(key);
        }

        protected override bool CheckFactuurVelden()
        {
            if (!base.CheckFactuurVelden())
                return false;
            // On top of the base checks, posting needs a date and at least one line.
            if (WerkFactuur.Datum == null)
            {
                App.Current.ShowMessage("Geen datum ingevoerd", "Doorboeken", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
                return false;
            }
            if (WerkFactuur.Regels.Count == 0)
            {
                App.Current.ShowMessage("Contantbon heeft geen regels.", "Doorboeken", MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
                return false;
            }
            return true;
        }

        protected override void Doorboeken()
        {
            // Grid edits are copied into WerkFactuur and the type is set before the checks read
            // them.
            GetEditgridData();
            WerkFactuur.Type = FactuurType;
            if (!CheckFactuurVelden())
                return;
            dlgDoorboek dlg = new dlgDoorboek();
            dlg.Doorgeboekt = WerkFactuur.Doorgeboekt;
            // For an already posted receipt the question names its own year. A new one names the
            // active year's description and warns when that year is not the latest.
            if (dlg.Doorgeboekt > 0)
                dlg.Boekjaar = "Boekjaar " + WerkFactuur.Boekjaar;
            else
            {
                dlg.Boekjaar = App.Current.Administratie.Boekjaar.ActiefBoekjaar.Description;
                dlg.BoekjaarWarning = !App.Current.Administratie.Boekjaar.IsLatest;
            }
            dlg.Init();
            // Anything but Ja disposes the dialog and leaves the receipt unchanged.
            if (dlg.ShowDialog(this) != DialogResult.Yes)
            {
                dlg.Dispose();
                return;
            }
            Cursor oldCursor = App.Current.SetCursor(Cursors.WaitCursor);
            try
            {
                // The year is set before the number check because numbers are counted per year.
                WerkFactuur.Boekjaar = App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar;
                if (CheckFactuurNummer(FactuurNummerMode.NummerJaar, true))
                {
                    // The check-box choices are stored only after the number check passes, before
                    // any printing.
                    App.Current.BusinessLayer.Master.Settings.SetSetting("doorboekmetdefault", dlg.chkStandard.Checked ? "true" : "false");
                    App.Current.BusinessLayer.Master.Settings.SetSetting("doorboekmetprint", dlg.chkPrint.Checked ? "true" : "false");
                    // Like invoices: a failed print gives the number back and posts nothing.
                    if (dlg.chkPrint.Checked && !PrintFactuur(dlg.chkStandard.Checked))
                        App.Current.Administratie.Facturen.SetContantbonVolgNr(WerkFactuur.Boekjaar, WerkFactuur.Nummer - 1);
                    else
                    {
                        // Reached when printing was not requested or succeeded.
                        FactuurCheckResult res = App.Current.Administratie.Facturen.ContantbonDoorboeken(WerkFactuur, WerkFactuur.Boekjaar);
                        if (res == FactuurCheckResult.OK)
                        {
                            Dirty = false;
                            FillFields(true);
                        }
                        else
                            App.Current.ShowMessage(res == FactuurCheckResult.RegelKaarten ? "Niet alle omzetrekeningen van de regels bestaan." : "Debiteur nummer bestaat niet en geen standaard debiteur ingesteld", "Doorboeken", MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
                    }
                }
            }
            catch (RenterelException ex)
            {
                // Only RenterelException is caught here; it is logged and its message shown.
                App.Current.WriteErrorLog(ex);
                App.Current.ShowMessage(ex.Message, "Doorboeken", this);
            }
            // Restores the cursor and disposes the dialog after success, a cancelled number check,
            // or a caught error.
            App.Current.SetCursor(oldCursor);
            dlg.Dispose();
        }

        /// <summary>
        /// Output of the receipt; printer output takes the "contprint" copies (at least 1).
        /// </summary>
        private bool Output(PrinterSelection output, bool useDefaults)
        {
            // If the form cannot be prepared, nothing is output and false is returned.
            if (!PrepareFormForPrint())
                return false;
            // Printer and PDF output use the "contprint" setting as the copy count, and all other
            // outputs use 1. A setting of "3" prints three copies, while a result of 0 is raised
            // to 1 below.
            int copies = output == PrinterSelection.Printer || output == PrinterSelection.Pdf ? App.Current.Administratie.Settings.GetSetting("contprint").StringToInt() : 1;
            App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
            if (output == PrinterSelection.EMail)
            {
                CreateAndSendEmail("factuur", new FactuurCollection(WerkFactuur), "contantbon", useDefaults, false);
                // E-mail output always reports false to its caller.
                return false;
            }
            return Print(output, "factuur", new FactuurCollection(WerkFactuur), "contantbon", copies == 0 ? 1 : copies, useDefaults, false, getPreferredTemplate());
        }

        /// <summary>
        /// PrintFactuur is the only wrapper whose result Doorboeken uses: false there skips posting
        /// and lowers the year's counter to one below this receipt's number.
        /// </summary>
        protected override bool PrintFactuur(bool useDefaults)
        {
            return Output(PrinterSelection.Printer, useDefaults);
        }

        protected override bool MailFactuur(bool useDefaults)
        {
            return Output(PrinterSelection.EMail, useDefaults);
        }

        protected override void GeneratePdf()
        {
            Output(PrinterSelection.Pdf, false);
        }

        protected override void GenerateEmail()
        {
            Output(PrinterSelection.EMail, false);
        }

        protected override void PreviewFactuur(bool devMode)
        {
            // devMode selects the developer variant of the preview.
            Output(devMode ? PrinterSelection.PreviewDev : PrinterSelection.Preview, false);
        }

        protected override void GenerateCsv()
        {
            Output(PrinterSelection.Csv, false);
        }

        protected override void GenerateExcel()
        {
            Output(PrinterSelection.Excel, false);
        }

        protected override void SaveText()
        {
            Output(PrinterSelection.Text, false);
        }
    }
}
