/*
 * Drives one invoice edit window: it assigns and validates invoice numbers, asks before closing
 * with unsaved changes, posts the invoice and produces its output. Posting (Doorboeken) runs in a
 * fixed order: read grid edits into WerkFactuur, validate fields, confirm in a dialog, fix the
 * booking year, check the number, save the dialog choices as settings, optionally print or mail,
 * and only then post and refresh. Every output method shares one path: PrepareFormForPrint, then
 * PrepareForPrinting on the invoice, then Print or CreateAndSendEmail with a FactuurCollection
 * built around WerkFactuur. Any number change is written both to WerkFactuur and to the header's
 * "nummer" field so the two stay in step.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using CommonTypes.Entities;
using CommonTypes.Exceptions;
using MelriNor;
using Renterel.BusinessLayer.RenterelObjects;
using static Renterel.BusinessLayer.RenterelObjects.Factuur;


namespace Renterel.Forms.Factuur
{
  public class frmFactuur : frmFactuurBase
  {
    /// <summary>
    /// Runs the base initialisation first and wires the column-width handler only when it succeeds,
    /// so a failed base init returns false with no handler attached.
    /// </summary>
    public override bool Init2()
    {
      //init base form. Stop if false
      if (!base.Init2())
      {
        return false;
      }
      dgFactuurLines.ColumnWidthChanged += new ColumnWidthChangedEventHandler(this.dataGrid1_ColumnWidthChanged);
      return true;
    }

    /// <summary>
    /// Outside the designer, the form attaches as an MDI child of the main form and restores saved
    /// window state; Name is set first because LoadState is keyed by it.
    /// </summary>
    public frmFactuur()
      : base()
    {
      Name = "frmFactuur";
      if (!this.DesignMode)
      {
        this.MdiParent = (Form)App.Current.MainForm;
        LoadState(Name);
        ApplyFormState();
      }
    }

    /// <summary>
    /// Only an invoice still numbered 0 draws the next sequence number for the active booking year,
    /// so an existing number is never replaced here.
    /// </summary>
    protected override void SetNummer()
    {
      if (WerkFactuur.Nummer == 0)
      {
        WerkFactuur.Nummer = App.Current.Administratie.Facturen.GetFactuurVolgNr(App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
        epFactuurHdr.SetFieldValue("nummer", WerkFactuur.Nummer);
      }
    }

    /// <summary>
    /// The dialog opens with the header's current number text; on OK, only a parsed value above
    /// zero is applied, and it also resets the number sequence of the invoice's own booking year.
    /// </summary>
    protected override void WijzigFactuurNummer()
    {
      dlgFactuurNummer dlg = new dlgFactuurNummer();
      dlg.txtFactuurNummer.Text = epFactuurHdr.GetFieldValue("nummer");
      if (dlg.ShowDialog(this)==DialogResult.OK)
      {
        int factuurNummer = dlg.txtFactuurNummer.Text.StringToInt();
        if (factuurNummer > 0)
        {
          epFactuurHdr.SetFieldValue("nummer", dlg.txtFactuurNummer.Text);
          App.Current.Administratie.Facturen.SetFactuurVolgNr(WerkFactuur.Boekjaar, factuurNummer);
          WerkFactuur.Nummer = factuurNummer;
        }
      }
      // The dialog is disposed whether it was confirmed or cancelled.
      dlg.Dispose();
    }

    /// <summary>
    /// Returns false only for an already posted invoice whose number clashes; otherwise it returns
    /// true, renumbering a concept invoice if needed. Example: a concept numbered 105 where the
    /// lookup gives 107 shows a message and becomes 107.
    /// </summary>
    protected override bool CheckFactuurNummer(FactuurNummerMode fnm, bool final)
    {
      bool checkConcept = App.Current.BusinessLayer.Master.Settings.GetSetting("bewerkdoorgeboekt").StringToBool();
      bool check = true;
      //existing invoices
      if (WerkFactuur.Doorgeboekt == 1)
      {
         // With the "bewerkdoorgeboekt" setting on and a final check, a posted invoice whose
         // number still equals the stored record's number skips the check, so posting it again
         // does not report its own number as taken.
         if ((checkConcept) && (final))
        {
          //check if same number as the database. Then no check
          if (((CommonTypes.Entities.FactuurBase)App.Current.Administratie.Facturen.Select(WerkFactuur.ID)).Nummer == WerkFactuur.Nummer)
          {
            check = false;
          }
        }
      }
      if (check)
      {
        int value = 0;
        if (final)
        {
          // Final checks ask for the definitive number; non-final checks only test the current one
          // without claiming it.
          value = App.Current.Administratie.Facturen.GetDefinitiefFactuurVolgNr(WerkFactuur, fnm);
        }
        else
        {
          value = App.Current.Administratie.Facturen.CheckFactuurNr(WerkFactuur, fnm, false);
        }
        if (value != WerkFactuur.Nummer)
        {
          //Nummer is gewijzigd
          //may be different when doorgeboekt
          if (WerkFactuur.Doorgeboekt == 1)
          {
            App.Current.ShowMessage("Factuurnummer " + WerkFactuur.Nummer.ToString() + " bestaat al. Doorboeken niet mogelijk.", "Factuur nummer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, this);
            return false;
          }
          else
          {
            App.Current.ShowMessage("Factuurnummer " + WerkFactuur.Nummer.ToString() + " bestaat al. Gewijzigd naar " + value.ToString() + ".", "Factuur nummer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, this);
            WerkFactuur.Nummer = value;
            epFactuurHdr.SetFieldValue("nummer", value) ;
          }
        }
      }
      return true;
    }

    protected override void ClosingAction(System.Windows.Forms.FormClosingEventArgs e)
    {
      if (WerkFactuur != null)
      {
        // Asks before closing whenever there are unsaved changes; answering No cancels the close
        // and returns early, so the form is not removed from the form manager.
        if ((WerkFactuur.ID == 0 && Dirty) || Dirty)
        {
          if (App.Current.ShowMessage("Factuur is nog niet opgeslagen. Scherm sluiten?", "Factuur", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2, this) == DialogResult.No)
          {
            e.Cancel = true;
            return;
          }
        }
      }
      // Saved invoices are keyed by their ID as an invariant-culture subkey; an invoice with ID 0
      // uses the bare Factuur key.
      FormKey myKey = new FormKey(FormKeys.Factuur);
      if (FactuurID > 0)
      {
        myKey.SubKey = FactuurID.ToString(CultureInfo.InvariantCulture);
      }
      App.Current.MainForm.FormManager.Remove(myKey);
    }

    protected override void Doorboeken()
    {
      // Grid edits are copied into WerkFactuur first, so the checks below see the lines as shown
      // on screen.
      GetEditgridData();
      WerkFactuur.Type = FactuurType;
      if (!CheckFactuurVelden())
      {
        return;
      }
      bool doorgaan = true;
      dlgDoorboek doorboekConfirm = new dlgDoorboek();
      doorboekConfirm.Doorgeboekt = WerkFactuur.Doorgeboekt;
      // A posted invoice shows its own booking year; an unposted one shows the active year and
      // warns if that is not the latest year.
      if (doorboekConfirm.Doorgeboekt > 0)
      {
        doorboekConfirm.Boekjaar = "Boekjaar " + WerkFactuur.Boekjaar.ToString();
      }
      else
      {
        doorboekConfirm.Boekjaar = App.Current.Administratie.Boekjaar.ActiefBoekjaar.Description;
        doorboekConfirm.BoekjaarWarning = !App.Current.Administratie.Boekjaar.IsLatest;
      }
      doorboekConfirm.Init();
      if (doorboekConfirm.ShowDialog(this) != DialogResult.Yes)
      {
        doorboekConfirm.Dispose();
        return;
      }
      if (WerkFactuur.Datum == null)
      {
        App.Current.ShowMessage("Geen factuur datum ingevoerd", "Doorboeken", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, this);
        return;
      }
      Cursor oldCursor = App.Current.SetCursor(Cursors.WaitCursor);
      if (doorgaan)
      {
        try
        {
          // The booking year is set to the active year before the number check, so the NummerJaar
          // check uses the year the invoice will be posted in.
          WerkFactuur.Boekjaar = App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar;
          if (CheckFactuurNummer(FactuurNummerMode.NummerJaar, true))
          {
            // The dialog choices are stored as settings; the mail choice is stored only in
            // beta-test mode.
            App.Current.BusinessLayer.Master.Settings.SetSetting("doorboekmetdefault", (doorboekConfirm.chkStandard.Checked ? "true" : "false"));
            App.Current.BusinessLayer.Master.Settings.SetSetting("doorboekmetprint", (doorboekConfirm.chkPrint.Checked ? "true" : "false"));
            if (App.Current.Betatest)
            {
              App.Current.BusinessLayer.Master.Settings.SetSetting("doorboekmetmail", (doorboekConfirm.chkEMail.Checked ? "true" : "false"));
            }
            bool failed = false;
            if (doorboekConfirm.chkPrint.Checked)
            {
              failed = !PrintFactuur(doorboekConfirm.chkStandard.Checked);
            }
            if (App.Current.Betatest && doorboekConfirm.chkEMail.Checked)
            {
              failed = !MailFactuur(doorboekConfirm.chkStandard.Checked);
            }
            // When printing or mailing fails, the invoice is not posted and the year's sequence is
            // set back one below this invoice's number. Example: Nummer 42 leaves the sequence at
            // 41.
            if (failed)
            {
              //restore nummer
              App.Current.Administratie.Facturen.SetFactuurVolgNr(WerkFactuur.Boekjaar, WerkFactuur.Nummer - 1);
              App.Current.SetCursor(oldCursor);
              doorboekConfirm.Dispose();
              return;
            }
            // After posting, the form is marked clean and its fields are reloaded, with focus back
            // on the debtor code for the next entry.
            App.Current.Administratie.Facturen.FactuurDoorboeken(WerkFactuur, App.Current.Administratie.Boekjaar.ActiefBoekjaar.Jaar);
            Dirty = false;
            FillFields(true);
            epFactuurHdr.SetFieldFocus("debiteur.code");
          }
        }
        catch (RenterelException ex)
        {
           App.Current.WriteErrorLog(ex);
          App.Current.ShowMessage(ex.Message, "Doorboeken", this);
        }
      }
      App.Current.SetCursor(oldCursor);
      doorboekConfirm.Dispose();
    }

    /// <summary>
    /// Checks the demo date range, the debtor and the line count, in that order, and stops at the
    /// first failure.
    /// </summary>
    protected override bool CheckFactuurVelden()
    {
      if (App.Current.DemoMode)
      {
        if (!App.Current.CheckDemoDatum(WerkFactuur.Datum.Value))
        {
          string meld = "Dit is een demoversie. Alleen datums tussen " + App.Current.DemoDatumStart.ToString("dd-MM-yyyy") + " en " + App.Current.DemoDatumEnd.ToString("dd-MM-yyyy") + " zijn toegestaan.";
          App.Current.ShowErrorMessage(meld, "Demoversie", MessageBoxIcon.Asterisk,this);
          return false;
        }
      }
      // A debtor code missing from the chart of accounts is accepted only when the parsed
      // "defaultdeb" setting is non-zero.
      if (App.Current.Administratie.Rekeningschema.Select(WerkFactuur.Debiteur.Code) == null)
      {
        if (new B36(App.Current.Administratie.Settings.GetSetting("defaultdeb")).Value == 0L)
        {
          App.Current.ShowMessage("Debiteur nummer bestaat niet en geen standaard debiteur ingesteld", "Doorboeken", MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
          return false;
        }
      }
      if (WerkFactuur.Regels.Count > 0)
      {
        return true;
      }
      else
      {
        App.Current.ShowMessage("Factuur heeft geen regels.", "Doorboeken", MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
        return false;
      }
    }

    /// <summary>
    /// Returns true whenever form preparation succeeds; the result of sending is not read.
    /// </summary>
    protected override bool MailFactuur(bool useDefaults)
    {
      if (PrepareFormForPrint())
      {
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        CreateAndSendEmail("factuur", (new FactuurCollection(WerkFactuur)), "factuur", useDefaults, false);
        return true;
      }
      return false;
    }

    protected override bool PrintFactuur(bool useDefaults)
    {
      if (PrepareFormForPrint())
      {
        // A "factprint" copy count of 0 falls back to a single copy.
        int copies = App.Current.Administratie.Settings.GetSetting("factprint").StringToInt();
        if (copies == 0)
        {
          copies = 1;
        }
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        // Passes on the Print result, which Doorboeken uses to decide whether to post.
        return Print(RenterelForm.PrinterSelection.Printer, "factuur", (new FactuurCollection(WerkFactuur)), "factuur", copies, useDefaults, false, this.getPreferredTemplate());
      }
      return false;
    }

    /// <summary>
    /// Uses the same copy count as printing, but always with useDefaults false and the result
    /// ignored.
    /// </summary>
    protected override void GeneratePdf()
    {
      if (PrepareFormForPrint())
      {
        int copies = App.Current.Administratie.Settings.GetSetting("factprint").StringToInt();
        if (copies == 0)
        {
          copies = 1;
        }
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        Print(RenterelForm.PrinterSelection.Pdf, "factuur", (new FactuurCollection(WerkFactuur)), "factuur", copies, false, false, this.getPreferredTemplate());
      }
    }

    protected override void GenerateEmail()
    {
      if (PrepareFormForPrint())
      {
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        CreateAndSendEmail("factuur", (new FactuurCollection(WerkFactuur)), "factuur", false, false);
      }
    }

    protected override void PreviewFactuur(bool devMode)
    {
      if (PrepareFormForPrint())
      {
        // copies starts at 0, so the "factprint" setting is always read; devMode picks the
        // developer preview target instead of the normal preview.
        int copies = 0;
        if (copies == 0)
        {
          copies = App.Current.Administratie.Settings.GetSetting("factprint").StringToInt();
        }
        if (copies == 0)
        {
          copies = 1;
        }
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        if (devMode)
        {
          Print(RenterelForm.PrinterSelection.PreviewDev, "factuur", (new FactuurCollection(WerkFactuur)), "factuur", copies, false, false, this.getPreferredTemplate());
        }
        else
        {
          Print(RenterelForm.PrinterSelection.Preview, "factuur", (new FactuurCollection(WerkFactuur)), "factuur", copies, false, false, this.getPreferredTemplate());
        }
      }
    }

    protected override void GenerateCsv()
    {
      if (PrepareFormForPrint())
      {
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        // File exports always produce one copy and pass no preferred template.
        Print(RenterelForm.PrinterSelection.Csv, "factuur", (new FactuurCollection(WerkFactuur)), "factuur", 1, false, false);
      }
    }

    protected override void GenerateExcel()
    {
      if (PrepareFormForPrint())
      {
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        Print(RenterelForm.PrinterSelection.Excel, "factuur", (new FactuurCollection(WerkFactuur)), "factuur", 1, false, false);
      }
    }

    protected override void SaveText()
    {
      if (PrepareFormForPrint())
      {
        App.Current.Administratie.Facturen.PrepareForPrinting(WerkFactuur);
        Print(RenterelForm.PrinterSelection.Text, "factuur", (new FactuurCollection(WerkFactuur)), "factuur", 1, false, false);
      }
    }

    /// <summary>
    /// Folder and naming code for automatic file names come directly from the administration's
    /// settings.
    /// </summary>
    protected override string AutoFileNamePath
    {
      get
      {
        return App.Current.Administratie.Settings.GetSetting("autonamefactdir");
      }
    }

    protected override String AutoFileNameCode
    {
      get
      {
        return App.Current.Administratie.Settings.GetSetting("autonamefactcode");
      }
    }
  }
}
