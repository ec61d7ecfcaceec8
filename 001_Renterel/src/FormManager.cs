/*
 * Tracks the application's windows by FormKey so that most screens open once and are brought
 * forward when requested again. OpenForm first moves itself onto the main form's thread, then
 * switches on fk.Key. Most cases look the key up in the Forms dictionary and bring an existing
 * window to the front. Otherwise they build the window, parent it to the main form, call Init,
 * register it with Add and show it, all under a wait cursor. Some cases first require an active
 * financial year through BoekjaarGekozen and return null when the chooser is cancelled. ShowOnce
 * offers the same find-or-create step with a factory supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Renterel.Forms.Management.ImportExport;
using Renterel.Forms.Management.Templates;
using Renterel.Forms.Management.Filesystem;
using Renterel.Forms.Rekeningschema;
using Renterel.Forms.Boekjaar;
using Renterel.Forms.Mutaties;
using Renterel.Forms.DebiteurCrediteur;
using Renterel.Forms.BTWGroep;
using Renterel.Forms.Rapport;
using Renterel.Forms.Artikel;
using Renterel.Forms.Factuur;
using Renterel.Forms.Saldilijst;
using Renterel.Forms.Telebankieren;
using Renterel.Forms.Webshop;


namespace Renterel
{
    /// <summary>
    /// Registry and launcher for windows. Each instance holds its own dictionary, so two
    /// FormManager objects do not see each other's windows. Callers reach a window in one of two
    /// ways. OpenForm knows how to build each screen for a key. ShowOnce takes the builder as an
    /// argument. Both read and update the same Forms dictionary through Find and Add.
    /// </summary>
    public class FormManager
    {
        /// <summary>
        /// Signature matching the three-argument OpenForm, so that overload can be wrapped and
        /// passed to Control.Invoke when OpenForm is called from a thread other than the main
        /// form's.
        /// </summary>
        private delegate System.Windows.Forms.Form OpenFormHandler(FormKey fk, string initialValue, bool modal);

        /// <summary>
        /// Maps each FormKey to the window opened for it, using the key's own equality and hash
        /// code. Nothing in this class deletes an entry when its window closes. An entry stays
        /// until Remove is called, and until then Find keeps returning that window.
        /// </summary>
        protected Dictionary<FormKey, System.Windows.Forms.Form> Forms = new Dictionary<FormKey, System.Windows.Forms.Form>();

        /// <summary>
        /// Returns the window registered under fk, or null when the key is absent.
        /// </summary>
        public System.Windows.Forms.Form Find(FormKey fk)
        {
            // A key stored with a null window also ends up returning null here, so a caller cannot
            // tell that case from a missing key.
            if (this.Forms.ContainsKey(fk))
            { return this.Forms[fk]; }
            return null;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when fk is already present, so callers check
        /// with Find first. OpenForm and ShowOnce only reach Add after Find returned null.
        /// </summary>
        public void Add(FormKey fk, System.Windows.Forms.Form f)
        {
            this.Forms.Add(fk, f);
        }

        /// <summary>
        /// A missing key is ignored rather than reported.
        /// </summary>
        public void Remove(FormKey fk)
        {
            if (this.Forms.ContainsKey(fk))
            {
                // Only the entry is dropped; the window itself is not closed or disposed here. The
                // next OpenForm or ShowOnce for the key therefore builds a fresh window, even if
                // the old one is still on screen.
                this.Forms.Remove(fk);                
            }
        }

        /// <summary>
        /// Brings the screen registered under fk to the front, or registers and shows the one that
        /// create makes; create returns null when its screen can't open.
        /// </summary>
        public void ShowOnce(FormKey fk, Func<Form> create)
        {
            // A registered window wins over create. In that case create is never called, so any
            // setup it performs is skipped for a window that is already open.
            Form form = Find(fk);
            if (form != null)
            {
                form.BringToFront();
                return;
            }
            // create runs only when nothing usable is registered under fk.
            form = create();
            if (form == null)
                return;
            // The key is registered before Show, so it is already taken while the window's own
            // load code runs during Show.
            Add(fk, form);
            form.Show();
        }

        /// <summary>
        /// Shows the year chooser modally when no financial year is active; false when it was
        /// cancelled. Any other dialog result counts as chosen, ActiefBoekjaar is not checked again.
        /// </summary>
        private bool BoekjaarGekozen()
        {
            // An active year skips the chooser entirely, so the dialog appears only while
            // ActiefBoekjaar is null.
            if (App.Current.Administratie.Boekjaar.ActiefBoekjaar != null)
                return true;
            // Niemand heeft een boekjaar actief, toon setActief-venster
            Renterel.Forms.Boekjaar.frmSetActief frmSetActief = new Renterel.Forms.Boekjaar.frmSetActief();
            // Init runs before ShowDialog, the same Init-then-show order that the OpenForm cases
            // use for their windows.
            frmSetActief.Init();
            DialogResult result = frmSetActief.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes. It is disposed here
            // once its result has been read into result.
            frmSetActief.Dispose();
            return result != DialogResult.Cancel;
        }

        /// <summary>
        /// Shorthand with no initial value and a non-modal window. Only the TemplateHelp case reads
        /// initialValue or modal, so for every other key this gives the same result as the full
        /// overload.
        /// </summary>
        public Form OpenForm(FormKey fk)
        {
            return OpenForm(fk, null, false);
        }

        /// <summary>
        /// Opens or focuses the window for fk and returns it. For most keys the result is the
        /// registered window. It is null for a key without a case, a cancelled year choice, a modal
        /// TemplateHelp, and a newly opened ShopConfig or ShopSync window. For a new About dialog
        /// the result is a disposed form, and for a failed Inkoop Init it is a closed one.
        /// </summary>
        public Form OpenForm(FormKey fk, String initialValue, bool modal)
        {
            // WinForms windows are created and shown on the thread that owns the main form. Invoke
            // runs this same overload on that thread and blocks the caller until it finishes.
            // Invoke hands back an object, which is cast so the caller still receives the Form.
            if (App.Current.MainForm.InvokeRequired)
            {
                // make sure the form is opened in the main thread
                return (Form) App.Current.MainForm.Invoke(new OpenFormHandler(this.OpenForm), fk, initialValue, modal);
            }

            // Stays null for any key without a case, since the switch has no default branch. That
            // null is what OpenForm returns for such a key.
            System.Windows.Forms.Form form = null;
            // The case is chosen by fk.Key, while Find and Add inside each case use the fk value
            // itself as the dictionary key.
            switch (fk.Key)
            {
                // AuditExport shows the general pattern the other cases repeat: reuse the
                // registered window if there is one, otherwise build, parent, Init, register and
                // show. The wait cursor covers both branches.
                case FormKeys.AuditExport:
                    // The always-true block only gives this case its own scope. All sections of a
                    // C# switch share one declaration space, so without it each case's local
                    // oldcursor would clash with the same name declared in the other cases.
                    if (true)
                    {
                        // SetCursor's return value is held as the cursor to put back, and it is
                        // passed to SetCursor again when the case finishes.
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        // Looking up first means repeated requests focus the open window instead
                        // of stacking duplicates.
                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            // Only the window order changes here. Init is not run again, so the
                            // window's contents stay as the user left them.
                            form.BringToFront();
                        }
                        else
                        {
                            // New window: MdiParent is set before Show so it opens inside the main
                            // form as a child window.
                            form = new frmAuditfile();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmAuditfile)form).Init();
                            // Registered only after Init has returned, so an exception from Init
                            // leaves nothing in the dictionary for this key.
                            this.Add(fk, form);
                            // Show returns at once for a non-modal window. The window stays open
                            // after OpenForm returns, and it is reachable later through Find.
                            form.Show();
                        }
                        // Puts back the cursor captured on entry to this case, on both the reuse
                        // and the build branch.
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // Same reuse-or-build sequence as AuditExport, for frmMaakEtiket. No active
                // financial year is required.
                case FormKeys.ArtikelEtiket:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmMaakEtiket();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmMaakEtiket)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                
                case FormKeys.InvoerenMutaties:
                    // Journal entry screens need an active financial year. When none is set, the
                    // year chooser is shown modally first. Only Cancel stops here, before the wait
                    // cursor is set; any other dialog result continues.
                    if (!BoekjaarGekozen())
                        return null;

                    // Reached only once the chooser was skipped or closed with something other
                    // than Cancel.
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // frmInvoerenMutatie is built only after the year check, so it is
                            // never constructed when the chooser is cancelled.
                            form = new frmInvoerenMutatie();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmInvoerenMutatie)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                
                // Also gated by BoekjaarGekozen. On Cancel, OpenForm returns null immediately,
                // before any cursor change or dictionary lookup.
                case FormKeys.RestoreMutatie:
                    if (!BoekjaarGekozen())
                        return null;

                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRestoreMutatie();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmRestoreMutatie)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }

                    break;
                // frmRapporten opens without a year check.
                case FormKeys.Rapporten:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRapporten();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmRapporten)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // TemplateHelp is the only case that reads initialValue and modal. A modal request
                // gets a throwaway dialog that bypasses the dictionary. A non-modal request uses
                // the registered window, as the other cases do.
                case FormKeys.TemplateHelp:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        // The modal path builds a new frmTemplateHelp every time, even if a
                        // non-modal one is registered under fk. The two windows do not affect each
                        // other.
                        if (modal)
                        {
                            frmTemplateHelp f = new frmTemplateHelp();
                            // Only a non-null initialValue is passed to RestrictListToCode; null
                            // leaves the list as the dialog builds it.
                            if (initialValue != null) 
                                f.RestrictListToCode(initialValue);
                            // Init is not called on the modal dialog, unlike the non-modal path
                            // below. form stays null here, so OpenForm returns null after the
                            // dialog closes and has been disposed.
                            f.ShowDialog();
                            f.Dispose();
                        }
                        else
                        {
                            // Non-modal requests share one registered window per fk, like the
                            // other cases.
                            form = this.Find(fk);
                            if (form != null)
                            {
                                // An open window is restricted again to the new code before it is
                                // brought forward. Each call with a value can therefore point the
                                // same window at a different code, while a null value leaves its
                                // current list alone.
                                if (initialValue != null)
                                    ((frmTemplateHelp)form).RestrictListToCode(initialValue);
                                form.BringToFront();
                            }
                            else
                            {
                                // On a new window, MdiParent is assigned without the null check
                                // used by the other cases. The restriction is applied before Init
                                // runs.
                                form = new frmTemplateHelp();
                                form.MdiParent = App.Current.MainForm;
                                if (initialValue != null)
                                    ((frmTemplateHelp)form).RestrictListToCode(initialValue);
                                ((frmTemplateHelp)form).Init();
                                // Registration and Show come last, after both RestrictListToCode
                                // and Init, matching the standard order.
                                this.Add(fk, form);
                                form.Show();
                            }
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // Both keys build frmSaldoControle. They differ only in AutoClose, which is set
                // below.
                case FormKeys.SaldoControleAuto:
                case FormKeys.SaldoControle:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // Init runs before AutoClose is assigned, so Init sees the window's
                            // AutoClose as constructed, for either key.
                            form = new frmSaldoControle();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmSaldoControle)form).Init();
                            this.Add(fk, form);
                            // AutoClose is set only on a newly built window and only for
                            // SaldoControleAuto, after registration and before Show. A window that
                            // was already registered keeps whatever AutoClose it had, even if it
                            // is now requested through the other key.
                            if (fk.Key == FormKeys.SaldoControleAuto)
                                ((frmSaldoControle)form).AutoClose = true;
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // frmFileManager follows the standard sequence.
                case FormKeys.DBFiles:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // The constructor argument is fixed at false for this key.
                            form = new frmFileManager(false);
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmFileManager)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // About is handled without a wait cursor. When no window is registered for it, a
                // modal dialog is shown that is never added to the dictionary.
                case FormKeys.About:
                    // About is never registered in this case, so this lookup only finds a window
                    // that some caller registered under this key with Add or ShowOnce.
                    form = this.Find(fk);
                    if (form != null)
                    {
                        // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                        if (form.MdiParent == null)
                            form.MdiParent = App.Current.MainForm;
                        form.BringToFront();
                    }
                    else
                    {
                        form = new frmAbout();
                        // ShowDialog blocks OpenForm until the dialog closes, so the about dialog
                        // is modal even when modal is false.
                        form.ShowDialog();
                        // After Dispose, form still refers to this disposed instance, and that is
                        // the value OpenForm returns.
                        form.Dispose();
                    }
                    break;
                // frmDebiteur follows the standard reuse-or-build sequence with no year check.
                case FormKeys.Debiteuren:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmDebiteur();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmDebiteur)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                
                  // Standard sequence for frmRestoreDebiteur, with its own case and form class.
                  case FormKeys.RestoreDebiteur:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRestoreDebiteur();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmRestoreDebiteur)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
               
                // Mirrors the Debiteuren case with frmCrediteur.
                case FormKeys.Crediteuren:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmCrediteur();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmCrediteur)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;

                // Mirrors RestoreDebiteur with frmRestoreCrediteur.
                case FormKeys.RestoreCrediteur:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRestoreCrediteur();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmRestoreCrediteur)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // frmBTWGroepen: standard sequence, opened without a year check.
                case FormKeys.BTWGroepen:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmBTWGroepen();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmBTWGroepen)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // The key RestoreBTWGroep builds frmRestoreBTW. The key name and the class name
                // differ, so search for each by its own name.
                case FormKeys.RestoreBTWGroep:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRestoreBTW();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmRestoreBTW)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;

                // Valuta differs from the standard sequence in one step: Init is not called on
                // frmValuta before it is shown.
                case FormKeys.Valuta:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // Built, parented, registered and shown with no Init call in between.
                            form = new Renterel.Forms.Management.Valuta.frmValuta();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // ValutaBeheer builds frmValutaManagement and, unlike Valuta, calls Init before
                // registering it.
                case FormKeys.ValutaBeheer:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new Renterel.Forms.Management.Valuta.frmValutaManagement();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Management.Valuta.frmValutaManagement)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // frmRekeningSchema: standard sequence without a year check.
                case FormKeys.RekeningSchema:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRekeningSchema();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmRekeningSchema)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;

                // The key RestoreRekeningkaart builds frmRestoreRekeningSchema.
                case FormKeys.RestoreRekeningkaart:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRestoreRekeningSchema();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmRestoreRekeningSchema)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // Artikelen: standard sequence with frmArtikel.
                case FormKeys.Artikelen:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmArtikel();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Artikel.frmArtikel)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // RestoreArtikel: standard sequence with frmRestoreArtikel.
                case FormKeys.RestoreArtikel:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmRestoreArtikel();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Artikel.frmRestoreArtikel)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;

                // The key TemplateLijst builds frmPrintTemplateOverzicht.
                case FormKeys.TemplateLijst:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmPrintTemplateOverzicht();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmPrintTemplateOverzicht)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;

                // Factuur requires an active financial year before frmFactuur is looked up or
                // built. Cancel returns null without touching the cursor.
                case FormKeys.Factuur:
                    if (!BoekjaarGekozen())
                        return null;
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmFactuur();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmFactuur)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // FactuurLijst opens frmFactuurOverzicht without a year check, unlike Factuur
                // itself.
                case FormKeys.FactuurLijst:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmFactuurOverzicht();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmFactuurOverzicht)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // Order is year-gated like Factuur, while OrderLijst below is not.
                case FormKeys.Order:
                    if (!BoekjaarGekozen())
                        return null;
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new Renterel.Forms.Factuur.frmOrder();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Factuur.frmOrder)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // frmOrderOverzicht: standard sequence.
                case FormKeys.OrderLijst:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new Renterel.Forms.Factuur.frmOrderOverzicht();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Factuur.frmOrderOverzicht)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // Inkoop is year-gated, and it is the only case in which Init reports success or
                // failure.
                case FormKeys.Inkoop:
                    if (!BoekjaarGekozen())
                        return null;
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new Renterel.Forms.Factuur.frmInkoop();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            // Init's bool result decides the outcome. True registers and shows the
                            // window. False closes it without registering it, so the next request
                            // builds and initialises a new one. In the false case form is still
                            // non-null, and OpenForm returns that closed window.
                            if (((Renterel.Forms.Factuur.frmInkoop)form).Init() == true)
                            {
                                this.Add(fk, form);
                                form.Show();
                            }
                            else
                                form.Close();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // Bon is year-gated and builds frmContantbon.
                case FormKeys.Bon:
                    if (!BoekjaarGekozen())
                        return null;
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmContantbon();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Factuur.frmContantbon)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // BonLijst opens frmContantbonOverzicht without a year check.
                case FormKeys.BonLijst:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new frmContantbonOverzicht();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmContantbonOverzicht)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // BoekjaarLijst opens frmSetActief as a regular registered window. BoekjaarGekozen
                // shows the same class as a modal dialog. This case needs no active year itself.
                case FormKeys.BoekjaarLijst:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // This instance is separate from the one BoekjaarGekozen creates and
                            // disposes, and only this one is kept in the dictionary.
                            form = new frmSetActief();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((frmSetActief)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;


                // frmPrintersOverview: standard sequence.
                case FormKeys.Printers:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new Renterel.Forms.Management.Printers.frmPrintersOverview();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Management.Printers.frmPrintersOverview)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }

                    break;
                // TBImport builds frmImport with no year check, while TBConfigs below requires
                // one.
                case FormKeys.TBImport:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new Renterel.Forms.Telebankieren.frmImport();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Telebankieren.frmImport)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // TBConfigs is year-gated and builds frmTBConfigs.
                case FormKeys.TBConfigs:
                    if (!BoekjaarGekozen())
                        return null;

                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // Built only after the year check has passed.
                            form = new Renterel.Forms.Telebankieren.frmTBConfigs();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Telebankieren.frmTBConfigs)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // TBCriteria builds frmCriteria with the standard sequence and no year check.
                case FormKeys.TBCriteria:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            form = new Renterel.Forms.Telebankieren.frmCriteria();
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            ((Renterel.Forms.Telebankieren.frmCriteria)form).Init();
                            this.Add(fk, form);
                            form.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // ShopConfig looks up a registered window, but it builds a new one into a local
                // variable. That window is never added, gets no MdiParent and is not assigned to
                // form.
                case FormKeys.ShopConfig:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // Find therefore never sees this window. Each call made while nothing
                            // is registered opens another frmWebShopConfig as a separate top-level
                            // window, and OpenForm returns null.
                            frmWebShopConfig configForm = new frmWebShopConfig();
                            configForm.Init();
                            configForm.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
                // ShopSync follows the same local-variable path as ShopConfig, for frmWebShopSync.
                case FormKeys.ShopSync:
                    if (true)
                    {
                        Cursor oldcursor = App.Current.SetCursor(Cursors.WaitCursor);

                        form = this.Find(fk);
                        if (form != null)
                        {
                            // Only assign the MdiParent ONCE, this prevents a "Only assign once warning" being shown
                            if (form.MdiParent == null)
                                form.MdiParent = App.Current.MainForm;
                            form.BringToFront();
                        }
                        else
                        {
                            // As with ShopConfig, the new window stays out of the dictionary and
                            // outside the main form, and form stays null.
                            frmWebShopSync configForm = new frmWebShopSync();
                            configForm.Init();
                            configForm.Show();
                        }
                        App.Current.SetCursor(oldcursor);
                    }
                    break;
            }

            // form is whatever the chosen case left: the found or new window, a dialog already
            // closed or disposed, or null.
            return form;
        }
    }
}
