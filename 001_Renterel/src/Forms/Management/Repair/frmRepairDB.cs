/*
 * Shows a fixed dialog of maintenance buttons that run bulk repair or refresh jobs on the
 * administration currently held in App.Current. Each action handler first checks that
 * App.Current.Administratie is set and otherwise calls ShowNoAdminWarning. It then asks a Yes/No
 * question through App.Current.ShowMessage, passing this form as the last argument. On Yes it sets
 * the wait cursor, in most cases opens a progress window, and calls one or two methods on the
 * administration or one of its collections. Afterwards it closes the progress window and restores
 * the cursor it was given, and some handlers end with a confirmation message while others return
 * silently.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Renterel.Forms.Management.Repair
{
    /// <summary>
    /// The layout comes entirely from InitializeComponent, and all behaviour lives in the Click
    /// handlers wired there; the form keeps no state of its own beyond its controls.
    /// </summary>
    public class frmRepairDB : Form
    {
        /// <summary>
        /// Dispose checks this container and releases it, skipping it when it is null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Lower group, titled "Administratie bijwerken", holding cmdCleanup, cmdUpdateIndexes and
        /// cmdCleanDeleted; it is anchored bottom, left and right so it follows the dialog's lower
        /// edge.
        /// </summary>
        private GroupBox groupBox1;
        private Button cmdCleanup;
        /// <summary>
        /// Upper group, titled "Tabellen bijwerken", holding the nine table-refresh buttons from
        /// cmdRepairSchema down to cmdRefreshArtikel.
        /// </summary>
        private GroupBox groupBox2;
        private Button cmdSetFactuurStatus;
        private Button cmdSetMutatieStatus;
        private Button cmdRepairSchema;
        /// <summary>
        /// Also set as the form's CancelButton with DialogResult.Cancel, so pressing Escape closes
        /// the dialog just as a click does.
        /// </summary>
        private Button cmdCancel;
        private Button cmdUpdateWeeknum;
        private Button cmdUpdateIndexes;
        private Button cmdCleanDeleted;
        private Button cmdUpdateMutatieType;
        private Button cmdResetValuta;
        private Button cmdResetBtw;
        private Button cmdRefreshArtikel;
        private Button cmdMutHierarchy;

        public frmRepairDB()
        {
            // Creates and positions every control and wires each button's Click event; without
            // this call none of the handlers below would ever run.
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the account schema hierarchy table, and shows the full sequence that the other
        /// progress-showing handlers repeat.
        /// </summary>
        private void cmdRepairSchema_Click(object sender, EventArgs e)
        {
            // With no administration selected every action is refused with the same warning, so
            // the calls below never run against a null Administratie.
            if (App.Current.Administratie != null)
            {
                // Nothing changes unless the user answers Yes; any other result simply returns.
                if (
                    (App.Current.ShowMessage("Rekeningschema hierarchie opnieuw bouwen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    // The progress window is opened before the wait cursor is set and before the
                    // long call starts, and every handler that opens one passes true the same way.
                    App.Current.OpenProgressFeedback("Rekeningschema Hierarchie herbouwen", true);
                    // The cursor returned by SetCursor is kept here and passed back to SetCursor
                    // after the work, so the pointer goes back to what this call handed out rather
                    // than to a fixed default.
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Rekeningschema.RebuildRekeningkaartSubRekeningkaartTable();
                    // Progress is closed before the cursor is restored and before the completion
                    // message, so the message appears only after the progress window is gone.
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                    // The OK button and Asterisk icon make this a purely informational
                    // confirmation, shown once the rebuild call has returned.
                    App.Current.ShowMessage("Rekeningschema Hierarchie herbouwd", "Database beheer", MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk, this);
                }
            }
            else
            {
                // Shows the refusal message and performs no database work.
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Same sequence as cmdRepairSchema_Click, but the work is FullUpdateFactuurMutaties on the
        /// Mutatie collection.
        /// </summary>
        private void cmdSetMutatieStatus_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Mutatie betaling status bijwerken?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Mutatie betaling status bijwerken", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Mutatie.FullUpdateFactuurMutaties();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                    App.Current.ShowMessage("Mutatie betaling status bijgewerkt", "Database beheer", MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk, this);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Same sequence, running UpdateDoorgeboektStatus on the Facturen collection.
        /// </summary>
        private void cmdSetFactuurStatus_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Factuur boeking status bijwerken?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Factuur boeking status bijwerken", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Facturen.UpdateDoorgeboektStatus();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                    App.Current.ShowMessage("Factuur boeking status bijgewerkt", "Database beheer", MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk, this);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Unlike most handlers, this one opens no progress window before the work; only the wait
        /// cursor is set around Cleanup.
        /// </summary>
        private void cmdCleanup_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Losse items opschonen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Cleanup();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                    App.Current.ShowMessage("Losse items opgeschoond", "Database beheer", MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk, this);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Closes the dialog without touching the administration.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs two passes in order, SetWeeknummer first and then SetMaandnummer, under a single
        /// progress window and one wait cursor.
        /// </summary>
        private void cmdUpdateWeeknum_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Week en maand nummers verversen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Week en maand nummers bijwerken...", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Mutatie.SetWeeknummer();
                    App.Current.Administratie.Mutatie.SetMaandnummer();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                    App.Current.ShowMessage("Week en maand nummers bijgewerkt", "Database beheer", MessageBoxButtons.OK,
                                            MessageBoxIcon.Asterisk, this);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Its button is labelled "Database Repareren"; it runs UpdateIndexes with only the wait
        /// cursor, without a progress window or a completion message, so the user gets no
        /// confirmation when it returns.
        /// </summary>
        private void cmdUpdateIndexes_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Database herstellen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.UpdateIndexes();
                    App.Current.SetCursor(cursWait);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Same pattern as cmdUpdateIndexes_Click: wait cursor only, then CleanDeleted, with no
        /// progress window or closing message.
        /// </summary>
        private void cmdCleanDeleted_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Verwijderde items opschonen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.CleanDeleted();
                    App.Current.SetCursor(cursWait);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Shows progress while FullUpdateMutatieType runs but, like the four handlers after it,
        /// ends without a completion message.
        /// </summary>
        private void cmdUpdateMutatieType_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Mutatie type verversen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question, this) ==
                     DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Mutatie type verversen", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Mutatie.FullUpdateMutatieType();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// The question uses the Warning icon and states the effect: original-currency details on
        /// individual entry lines are removed while the normal (VAT) amounts stay intact. On Yes it
        /// runs ResetValuta on Mutatie under a progress window.
        /// </summary>
        private void cmdResetValuta_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage(
                        "Deze functie verwijdert alle informatie over de originele valuta in de individuele mutatieregels. De normale (btw-)bedragen blijven intact. Wilt u de functie nu uitvoeren?",
                        "Database beheer", MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                        this) == DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Mutatie valuta verversen", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Mutatie.ResetValuta();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Confirms with a Warning icon and on Yes runs ResetBTWCodes on the Mutatie collection
        /// under a progress window.
        /// </summary>
        private void cmdResetBtw_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Mutatie BTW codes verversen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning, this) == DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Mutatie BTW code verversen", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Mutatie.ResetBTWCodes();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Refreshes article data through Artikelen.RefreshDb, using the same warning-style
        /// confirmation and progress window as cmdResetBtw_Click.
        /// </summary>
        private void cmdRefreshArtikel_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Artikel informatie verversen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning, this) == DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Artikel informatie verversen", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Artikelen.RefreshDb();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Same confirmation and progress pattern as cmdResetBtw_Click, calling
        /// RebuildMutatieHierarchy on Mutatie.
        /// </summary>
        private void cmdMutHierarchy_Click(object sender, EventArgs e)
        {
            if (App.Current.Administratie != null)
            {
                if (
                    (App.Current.ShowMessage("Mutatie hierarchie verversen?", "Database beheer",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Warning, this) == DialogResult.Yes))
                {
                    App.Current.OpenProgressFeedback("Mutatie hierarchie verversen", true);
                    Cursor cursWait = App.Current.SetCursor(Cursors.WaitCursor);
                    App.Current.Administratie.Mutatie.RebuildMutatieHierarchy();
                    App.Current.CloseProgressFeedback();
                    App.Current.SetCursor(cursWait);
                }
            }
            else
            {
                ShowNoAdminWarning();
            }
        }

        /// <summary>
        /// Every action handler calls this when no administration is selected; like the other
        /// messages it passes this form as the last ShowMessage argument and uses the Hand icon.
        /// </summary>
        private void ShowNoAdminWarning()
        {
            App.Current.ShowMessage("De geselecteerde actie kan niet uitgevoerd worden. Geen administratie gekozen.",
                                    "Database beheer", MessageBoxButtons.OK, MessageBoxIcon.Hand, this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Follows the standard dispose pattern: the components container is released only on
            // an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            // The base form is always called so it can release its own window and child controls,
            // whatever the value of disposing.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support -- do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof (frmRepairDB));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cmdCleanDeleted = new System.Windows.Forms.Button();
            this.cmdUpdateIndexes = new System.Windows.Forms.Button();
            this.cmdCleanup = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cmdMutHierarchy = new System.Windows.Forms.Button();
            this.cmdRefreshArtikel = new System.Windows.Forms.Button();
            this.cmdResetBtw = new System.Windows.Forms.Button();
            this.cmdResetValuta = new System.Windows.Forms.Button();
            this.cmdUpdateMutatieType = new System.Windows.Forms.Button();
            this.cmdUpdateWeeknum = new System.Windows.Forms.Button();
            this.cmdSetFactuurStatus = new System.Windows.Forms.Button();
            this.cmdSetMutatieStatus = new System.Windows.Forms.Button();
            this.cmdRepairSchema = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Bottom |
                                                                              System.Windows.Forms.AnchorStyles.Left)
                                                                             | System.Windows.Forms.AnchorStyles.Right)
                                                                            )));
            this.groupBox1.Controls.Add(this.cmdCleanDeleted);
            this.groupBox1.Controls.Add(this.cmdUpdateIndexes);
            this.groupBox1.Controls.Add(this.cmdCleanup);
            this.groupBox1.Location = new System.Drawing.Point(12, 309);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(248, 112);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Administratie bijwerken";
            // 
            // cmdCleanDeleted
            // 
            this.cmdCleanDeleted.Location = new System.Drawing.Point(18, 78);
            this.cmdCleanDeleted.Name = "cmdCleanDeleted";
            this.cmdCleanDeleted.Size = new System.Drawing.Size(214, 23);
            this.cmdCleanDeleted.TabIndex = 2;
            this.cmdCleanDeleted.Text = "Verwijderde items opschonen";
            this.cmdCleanDeleted.UseVisualStyleBackColor = true;
            this.cmdCleanDeleted.Click += new System.EventHandler(this.cmdCleanDeleted_Click);
            // 
            // cmdUpdateIndexes
            // 
            this.cmdUpdateIndexes.Location = new System.Drawing.Point(18, 49);
            this.cmdUpdateIndexes.Name = "cmdUpdateIndexes";
            this.cmdUpdateIndexes.Size = new System.Drawing.Size(214, 23);
            this.cmdUpdateIndexes.TabIndex = 1;
            this.cmdUpdateIndexes.Text = "Database Repareren";
            this.cmdUpdateIndexes.UseVisualStyleBackColor = true;
            this.cmdUpdateIndexes.Click += new System.EventHandler(this.cmdUpdateIndexes_Click);
            // 
            // cmdCleanup
            // 
            this.cmdCleanup.Location = new System.Drawing.Point(18, 19);
            this.cmdCleanup.Name = "cmdCleanup";
            this.cmdCleanup.Size = new System.Drawing.Size(215, 23);
            this.cmdCleanup.TabIndex = 0;
            this.cmdCleanup.Text = "Losse items opschonen";
            this.cmdCleanup.UseVisualStyleBackColor = true;
            this.cmdCleanup.Click += new System.EventHandler(this.cmdCleanup_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cmdMutHierarchy);
            this.groupBox2.Controls.Add(this.cmdRefreshArtikel);
            this.groupBox2.Controls.Add(this.cmdResetBtw);
            this.groupBox2.Controls.Add(this.cmdResetValuta);
            this.groupBox2.Controls.Add(this.cmdUpdateMutatieType);
            this.groupBox2.Controls.Add(this.cmdUpdateWeeknum);
            this.groupBox2.Controls.Add(this.cmdSetFactuurStatus);
            this.groupBox2.Controls.Add(this.cmdSetMutatieStatus);
            this.groupBox2.Controls.Add(this.cmdRepairSchema);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(248, 287);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tabellen bijwerken";
            // 
            // cmdMutHierarchy
            // 
            this.cmdMutHierarchy.Location = new System.Drawing.Point(19, 225);
            this.cmdMutHierarchy.Name = "cmdMutHierarchy";
            this.cmdMutHierarchy.Size = new System.Drawing.Size(212, 23);
            this.cmdMutHierarchy.TabIndex = 8;
            this.cmdMutHierarchy.Text = "Ververs mutatie hierarchie";
            this.cmdMutHierarchy.UseVisualStyleBackColor = true;
            this.cmdMutHierarchy.Click += new System.EventHandler(this.cmdMutHierarchy_Click);
            // 
            // cmdRefreshArtikel
            // 
            this.cmdRefreshArtikel.Location = new System.Drawing.Point(17, 254);
            this.cmdRefreshArtikel.Name = "cmdRefreshArtikel";
            this.cmdRefreshArtikel.Size = new System.Drawing.Size(214, 23);
            this.cmdRefreshArtikel.TabIndex = 7;
            this.cmdRefreshArtikel.Text = "Ververs Artikelen";
            this.cmdRefreshArtikel.UseVisualStyleBackColor = true;
            this.cmdRefreshArtikel.Click += new System.EventHandler(this.cmdRefreshArtikel_Click);
            // 
            // cmdResetBtw
            // 
            this.cmdResetBtw.Location = new System.Drawing.Point(18, 196);
            this.cmdResetBtw.Name = "cmdResetBtw";
            this.cmdResetBtw.Size = new System.Drawing.Size(214, 23);
            this.cmdResetBtw.TabIndex = 6;
            this.cmdResetBtw.Text = "Reset mutatie BTW code";
            this.cmdResetBtw.UseVisualStyleBackColor = true;
            this.cmdResetBtw.Click += new System.EventHandler(this.cmdResetBtw_Click);
            // 
            // cmdResetValuta
            // 
            this.cmdResetValuta.Location = new System.Drawing.Point(17, 166);
            this.cmdResetValuta.Name = "cmdResetValuta";
            this.cmdResetValuta.Size = new System.Drawing.Size(215, 23);
            this.cmdResetValuta.TabIndex = 5;
            this.cmdResetValuta.Text = "Reset mutatie valuta\'s";
            this.cmdResetValuta.UseVisualStyleBackColor = true;
            this.cmdResetValuta.Click += new System.EventHandler(this.cmdResetValuta_Click);
            // 
            // cmdUpdateMutatieType
            // 
            this.cmdUpdateMutatieType.Location = new System.Drawing.Point(18, 136);
            this.cmdUpdateMutatieType.Name = "cmdUpdateMutatieType";
            this.cmdUpdateMutatieType.Size = new System.Drawing.Size(214, 23);
            this.cmdUpdateMutatieType.TabIndex = 4;
            this.cmdUpdateMutatieType.Text = "Ververs Mutatie Type";
            this.cmdUpdateMutatieType.UseVisualStyleBackColor = true;
            this.cmdUpdateMutatieType.Click += new System.EventHandler(this.cmdUpdateMutatieType_Click);
            // 
            // cmdUpdateWeeknum
            // 
            this.cmdUpdateWeeknum.Location = new System.Drawing.Point(18, 106);
            this.cmdUpdateWeeknum.Name = "cmdUpdateWeeknum";
            this.cmdUpdateWeeknum.Size = new System.Drawing.Size(214, 23);
            this.cmdUpdateWeeknum.TabIndex = 3;
            this.cmdUpdateWeeknum.Text = "Ververs week / maand nummers";
            this.cmdUpdateWeeknum.UseVisualStyleBackColor = true;
            this.cmdUpdateWeeknum.Click += new System.EventHandler(this.cmdUpdateWeeknum_Click);
            // 
            // cmdSetFactuurStatus
            // 
            this.cmdSetFactuurStatus.Location = new System.Drawing.Point(17, 77);
            this.cmdSetFactuurStatus.Name = "cmdSetFactuurStatus";
            this.cmdSetFactuurStatus.Size = new System.Drawing.Size(215, 23);
            this.cmdSetFactuurStatus.TabIndex = 2;
            this.cmdSetFactuurStatus.Text = "Update Factuur doorgeboekt status";
            this.cmdSetFactuurStatus.UseVisualStyleBackColor = true;
            this.cmdSetFactuurStatus.Click += new System.EventHandler(this.cmdSetFactuurStatus_Click);
            // 
            // cmdSetMutatieStatus
            // 
            this.cmdSetMutatieStatus.Location = new System.Drawing.Point(18, 48);
            this.cmdSetMutatieStatus.Name = "cmdSetMutatieStatus";
            this.cmdSetMutatieStatus.Size = new System.Drawing.Size(215, 23);
            this.cmdSetMutatieStatus.TabIndex = 1;
            this.cmdSetMutatieStatus.Text = "Ververs Mutatie betaald status";
            this.cmdSetMutatieStatus.UseVisualStyleBackColor = true;
            this.cmdSetMutatieStatus.Click += new System.EventHandler(this.cmdSetMutatieStatus_Click);
            // 
            // cmdRepairSchema
            // 
            this.cmdRepairSchema.Location = new System.Drawing.Point(17, 19);
            this.cmdRepairSchema.Name = "cmdRepairSchema";
            this.cmdRepairSchema.Size = new System.Drawing.Size(215, 23);
            this.cmdRepairSchema.TabIndex = 0;
            this.cmdRepairSchema.Text = "Herbouw rekeningschema Hierarchie";
            this.cmdRepairSchema.UseVisualStyleBackColor = true;
            this.cmdRepairSchema.Click += new System.EventHandler(this.cmdRepairSchema_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom |
                                                                            System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(185, 427);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Sluiten";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // frmRepairDB
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(270, 456);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRepairDB";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Administratie DB beheer";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
