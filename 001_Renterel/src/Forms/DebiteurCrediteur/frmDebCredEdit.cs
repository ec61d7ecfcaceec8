/*
 * Edits a single debtor/creditor record. Init loads the stored record (or creates an empty one),
 * builds the edit panel from the "debcred" edit definition and fills it. The panel stays disabled
 * until the Shown event. OK copies the panel values back into CTE, and SaveData either updates the
 * stored record or inserts a new one after the required-field and pre-insert checks. FormClosed
 * removes this form's key from the main form's FormManager. Init has to run before the form is
 * shown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Renterel;
using Renterel.Forms;
using CommonTypes;
using MelriNor;
using Renterel.Controls;
using System.Collections.Generic;
using Renterel.BusinessLayer;
using CommonTypes.Entities;

namespace Renterel.Forms.DebiteurCrediteur
{
  public partial class frmDebCredEdit : RenterelForm
  {
    /// <summary>
    /// Chooses the free-number series, the Type written on insert, and the title and error texts.
    /// </summary>
    protected DebCredType Mode;
    /// <summary>
    /// Holds the Clone() result of the stored record, or a new empty item. Panel values are
    /// collected into this object and saved from it.
    /// </summary>
    protected DebCred CTE;
    /// <summary>
    /// Record ID captured when it is positive. It stays 0 for a record that had no positive ID at
    /// Init or Shown, and then FormClosed uses the key without a subkey.
    /// </summary>
    protected int tempId;

    /// <summary>
    /// Outside the designer the form becomes an MDI child and restores its saved layout state.
    /// </summary>
    public frmDebCredEdit() {
      InitializeComponent();
      if (!DesignMode) {
          this.MdiParent = App.Current.MainForm;
          LoadState(this.Name);
          ApplyFormState();
      }
    }

    /// <summary>
    /// Returns false only when a positive cteId cannot be loaded, after showing the matching error.
    /// The panel definition is modified before it is assigned and drawn, so the custom titles
    /// appear in the drawn panel.
    /// </summary>
    public virtual bool Init(int cteId, DebCredType dm) {
      Mode = dm;

      // paneldef addressen aanmaken
      MelriNor.Xml.Node pd = GetEditDef("debcred");
      ModifyPanelDef(pd);
      epNaw.PanelDef = pd;
      epNaw.DrawPanel(this);

      CTE = null;
      // A cteId of 0 or less skips loading and falls through to creating a new empty item below.
      if (cteId > 0) {
        DebCred loaded = App.Current.Administratie.DebCred.Select(cteId);
        CTE = loaded != null ? loaded.Clone() : null;
        if (CTE != null) {
          // assign a free number when none is set
          if (dm == DebCredType.Debiteur && CTE.Code == null) {
              CTE.Code = new B36(App.Current.Administratie.DebCred.GetFreeDebNummer());
          }

          if (dm == DebCredType.Crediteur && CTE.Code == null) {
              CTE.Code = new B36(App.Current.Administratie.DebCred.GetFreeCredNummer());
          }
        }
        else {
            if (Mode == DebCredType.Crediteur)
                App.Current.ShowErrorMessage("Kan Crediteur niet laden", "", MessageBoxIcon.Error, this);
            else if (Mode == DebCredType.Debiteur)
                App.Current.ShowErrorMessage("Kan Debiteur niet laden", "", MessageBoxIcon.Error, this);
            else
                App.Current.ShowErrorMessage("Kan Debiteur / Crediteur niet laden", "", MessageBoxIcon.Error, this);
            return false;
        }
      }

      if (CTE == null) {
          CTE = App.Current.Administratie.DebCred.CreateEmptyItem();
          if (dm == DebCredType.Debiteur) {
              CTE.Code = new B36(App.Current.Administratie.DebCred.GetFreeDebNummer());
          }
          else if (dm == DebCredType.Crediteur) {
              CTE.Code = new B36(App.Current.Administratie.DebCred.GetFreeCredNummer());
          }
      }

      // sync subtype from rekeningkaart with debcred
      Rekeningkaart rek = App.Current.Administratie.Rekeningschema.Select(CTE.Code);
      // When an account card exists with the same code, its SubType overrides the record's
      // SubType.
      if (rek != null)
        CTE.SubType = rek.SubType;

      // panel stays disabled until the form is shown
      this.epNaw.Enabled = false;
      // Leaving a field calls HandleNawLeave, which fills the search code from the name.
      this.epNaw.InputLeave += new Renterel.Controls.EditPanel.InputLeaveHandler( HandleNawLeave );

      epNaw.SetFormValues(CTE);
      epNaw.EnableEdit(CTE.ID, CTE.ParentID);
      epNaw.SetFieldFocus("naam");

      if (CTE.ID > 0)
          tempId = CTE.ID;

      // form title
      if (Mode == DebCredType.Crediteur)
          this.Text = "Crediteur bewerken";
      else if (Mode == DebCredType.Debiteur)
          this.Text = "Debiteur bewerken";
      return true;
    }

    /// <summary>
    /// When the "naam" field is left and "zoekcode" is blank after trimming, zoekcode is derived
    /// from the trimmed name. A search code that is already filled in is never overwritten.
    /// </summary>
    protected void HandleNawLeave(EditPanel.EditPanelEventArgs e) {
      if (e.Name == "naam") {
        string naam = epNaw.GetFieldValue("naam").Trim();
        if (epNaw.GetFieldValue("zoekcode").Trim().Length == 0)
          epNaw.SetFieldValue("zoekcode", StringOps.MaakZoekCode(naam));
      }
    }

    /// <summary>
    /// Loops i from 1 to 10. For example, at i=3 it looks up the fieldtitle named "extra3" and sets
    /// its title to the "debextra3" setting. Missing fields are skipped, and an empty setting keeps
    /// the title from the definition.
    /// </summary>
    protected virtual void ModifyPanelDef(MelriNor.Xml.Node def) {
      for (int i = 1; i < 11; i++) {
        var xpath = "extra" + i;
        var fieldDef = def.SelectSingleNode(".//fieldtitle[@name='" + xpath + "']");
        if (fieldDef != null) {
          var fieldTitle = App.Current.Administratie.Settings.GetSetting("debextra" + i.ToString(System.Globalization.CultureInfo.InvariantCulture));
          if (fieldTitle.Length > 0)
            fieldDef.SetAttribute("title", fieldTitle);
        }
      }
    }

    /// <summary>
    /// Writes every panel value into bg as a display string, with null written as "". A key such as
    /// "debcred.adresfactuur.templatename" is redirected to the prefix "memo/templates/debcred",
    /// built from its first segment. Always returns true.
    /// </summary>
    protected virtual bool CollectItem(DebCred bg) {
      // laden vanuit scherm
      var values = epNaw.GetFormValues();
      foreach (var kvp in values) {
        if (kvp.Key.IndexOf(".templatename") > 0) {
          var s = kvp.Key.Split('.'); //debcred.adresfactuur.templatename
          var pfx = "memo/templates/" + s[0];
          App.Current.Administratie.DebCred.FromDisplayString(bg, pfx, kvp.Value == null ? "" : kvp.Value.ToString());
          continue;
        }
        App.Current.Administratie.DebCred.FromDisplayString(bg, kvp.Key, kvp.Value == null ? "" : kvp.Value.ToString());
      }
      bg.ID = epNaw.ID;
      bg.ParentID = epNaw.ParentID;
      return true;
    }

    /// <summary>
    /// On a successful save the cursor is restored before Close and then again afterwards. On
    /// failure the form stays open.
    /// </summary>
    private void cmdOK_Click(object sender, EventArgs e) {
      CollectItem(CTE);
      var currentCursor = App.Current.SetCursor(System.Windows.Forms.Cursors.WaitCursor);
      if (SaveData()) {
        App.Current.SetCursor(currentCursor);
        Close();
      }
      App.Current.SetCursor(currentCursor);
    }

    /// <summary>
    /// For an existing ID, Code, Type and the three address IDs are taken from the stored record,
    /// so editing cannot change them. If Update fails, CTE.ID is still positive, so the insert
    /// branch is skipped and the method returns false. If the stored record is gone, the ID is
    /// reset to 0 and the record is inserted as new.
    /// </summary>
    protected virtual bool SaveData() {
      if (CTE.ID > 0) {
        DebCred currentCTE = App.Current.Administratie.DebCred.Select(CTE.ID);
        if (currentCTE != null) {
          // with edit mode debcred type does not come from interface (must be set here)
          CTE.Code = currentCTE.Code;
          CTE.Type = currentCTE.Type;
          if (currentCTE.AdresFactuur != null && CTE.AdresFactuur != null)
            CTE.AdresFactuur.ID = currentCTE.AdresFactuur.ID;
          if (currentCTE.AdresVerzend != null && CTE.AdresVerzend != null)
            CTE.AdresVerzend.ID = currentCTE.AdresVerzend.ID;
          if (currentCTE.AdresVestiging != null && CTE.AdresVestiging != null)
            CTE.AdresVestiging.ID = currentCTE.AdresVestiging.ID;

          if (App.Current.Administratie.DebCred.Update(CTE).Success)
              return true;
        }
        else {
          CTE.ID = 0; // make insert
        }
      }

      // insert
      if (CTE.ID == 0) {
        if (CheckRequired()) {
          if (Mode == DebCredType.Crediteur) {
            CTE.Type = (int)DebCredType.Crediteur;
          }
          else {
            CTE.Type = (int)DebCredType.Debiteur;
          }

          // 0 allows the insert. -1 to -4 show a duplicate-number or account-card-conflict
          // message. Any other nonzero value shows nothing and the method returns false.
          var ret = App.Current.Administratie.DebCred.PreInsertCheck(CTE);
          if (ret == 0) {
            if (App.Current.Administratie.DebCred.Insert(CTE).Success) {
              return true;
            }
          }
          else {
            switch (ret) {
              case -1:
                App.Current.ShowMessage("Debiteur nummer bestaat al", "Debiteur toevoegen", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                break;
              case -3:
                App.Current.ShowMessage("Crediteur nummer bestaat al", "Crediteur toevoegen", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                break;
              case -2:
                App.Current.ShowMessage("Debiteur nummer is in gebruik door een andere (niet-debiteur) rekeningkaart", "Debiteur toevoegen", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                break;
              case -4:
                App.Current.ShowMessage("Crediteur nummer is in gebruik door een andere (niet-crediteur) rekeningkaart", "Crediteur toevoegen", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);
                break;
            }
          }

        }
        else
          App.Current.ShowMessage("Minimaal benodigde velden (Naam en nummer) zijn niet ingevuld", "", MessageBoxButtons.OK, MessageBoxIcon.Warning, this);

      }

      // opslaan mislukt, iets terugmelden
      return false;
    }

    /// <summary>
    /// Valid only when Code is set with a nonzero Value and Naam is non-empty.
    /// </summary>
    protected bool CheckRequired() {

      if (CTE.Code == null || CTE.Code.Value == 0)
        return false;

      if (CTE.Naam.Length > 0)
        return true;

      return false;
    }

    private void cmdCancel_Click(object sender, EventArgs e) {
      Close();
    }

    /// <summary>
    /// Enables the panel that Init left disabled and moves focus back to the name field.
    /// </summary>
    protected virtual void frmDebCredEdit_Shown(object sender, EventArgs e) {
      this.epNaw.Enabled = true;
      epNaw.SetFieldFocus("naam");
      if (this.CTE != null && this.CTE.ID > 0)
          tempId = this.CTE.ID;
    }

    /// <summary>
    /// The key is FormKeys.DebCredEdit, with the record ID as an invariant-culture subkey. For
    /// example, tempId 42 gives the subkey "42".
    /// </summary>
    protected virtual void frmDebCredEdit_FormClosed(object sender, FormClosedEventArgs e) {
      var key = new FormKey(FormKeys.DebCredEdit);
      if (tempId > 0) {
        key.SubKey = tempId.ToString(System.Globalization.CultureInfo.InvariantCulture);
      }
      App.Current.MainForm.FormManager.Remove(key);
    }
  }
}
