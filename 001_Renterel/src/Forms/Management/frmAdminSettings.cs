/*
 * Dialog for editing one administration's settings. The Load handler copies values from
 * App.Current.Administratie.Settings into named fields of a generated edit panel, and
 * cmdSave_Click writes them back under the same keys before closing. Settings are read and written
 * as strings under short keys, so each key read in FillFields must match the key written on save.
 * The registration record travels separately as a Registratie object. Header buttons on the panel
 * open child dialogs, and after the extra-fields dialog returns OK the extra titles are reloaded.
 * The footer shows where the administration lives, either a path or database@server, with a button
 * to highlight SQLite files in the file explorer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Renterel;
using Renterel.Controls;
using Renterel.Forms;
using Renterel.Printing;
using Renterel.Utils;

namespace Renterel.Forms.Management
{
    /// <summary>
    /// Summary description for AdminSettingsForm.
    /// </summary>
    public class frmAdminSettings : Renterel.Controls.RenterelForm
    {

        /// <summary>
        /// Container for designer components; InitializeComponent does not assign it, so it can
        /// stay null, which is why Dispose checks it before disposing.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.Button cmdSave;
        /// <summary>
        /// Form's CancelButton with DialogResult Cancel, so Escape closes the dialog as well.
        /// </summary>
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// Hosts all settings fields; they come from the "adminsettings" panel definition and are
        /// addressed by name strings such as "txtStdDeb".
        /// </summary>
        private Renterel.Controls.EditPanel editPanel1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Read-only TextBox rather than a label, so the location text set by Init can be selected
        /// and copied; cmdOpenAdminLoc_Click also uses its Text as the path to highlight.
        /// </summary>
        private System.Windows.Forms.TextBox lblAdminLoc;
        /// <summary>
        /// Visibility is decided in the Load handler: hidden for SQL Server, shown for other
        /// database types.
        /// </summary>
        private System.Windows.Forms.Button cmdOpenAdminLoc;

        #region Constructor / Load

        /// <summary>
        /// Restores saved form state outside design mode, then builds the edit panel and hooks its
        /// header buttons; field values are filled later, in the Load handler.
        /// </summary>
        public frmAdminSettings()
        {
            //
            // Required for Windows Form Designer support
            //

            InitializeComponent();

            if ( ! DesignMode )
            {
                // State is keyed by this.Name, which InitializeComponent sets to
                // "frmAdminSettings", so InitializeComponent has to run first.
                LoadState( this.Name );  // Load persitent stuff
                ApplyFormState();
            }

            // PanelDef is assigned before DrawPanel so the panel is drawn from the "adminsettings"
            // definition.
            editPanel1.PanelDef = this.GetEditDef( "adminsettings" );
            editPanel1.DrawPanel( this );
            // Header button clicks reach HandleHdrButton, which dispatches on the button's Name.
            editPanel1.ButtonClick += new Controls.EditPanel.ButtonClickHandler( HandleHdrButton );
        }

        /// <summary>
        /// Sets the location text. File-based administrations show FullPath; otherwise database
        /// name and server are joined by "@", e.g. DBNaam "huur" on DBServer "srv01" shows
        /// "huur@srv01".
        /// </summary>
        public override void Init()
        {

            if ( App.Current.Administratie.AdministratieInfo.FileBased )
            {
                lblAdminLoc.Text = App.Current.Administratie.AdministratieInfo.FullPath;
            }
            else
            {
                lblAdminLoc.Text = App.Current.Administratie.AdministratieInfo.DBNaam + "@" + App.Current.Administratie.AdministratieInfo.DBServer;
            }
        }

        /// <summary>
        /// Fills the fields first, then sets the location button's visibility; when no
        /// administration or no administration info is loaded, the button keeps its designer
        /// visibility.
        /// </summary>
        private void frmAdminSettings_Load(object sender, System.EventArgs e)
        {
            FillFields();

            if ( App.Current.Administratie != null && App.Current.Administratie.AdministratieInfo != null )
            {
                if ( App.Current.Administratie.AdministratieInfo.Type == CommonTypes.DatabaseType.SQLServer )
                {
                    cmdOpenAdminLoc.Visible = false;
                }
                else
                {
                    cmdOpenAdminLoc.Visible = true;
                }
            }

        }

        #endregion

        #region fill / save

        /// <summary>
        /// Copies each stored setting into its panel field. Keys and field names mirror those in
        /// cmdSave_Click, SaveRegistratie, SaveDebCredExtra and SaveArtExtra, so renaming a key in
        /// one place means renaming it in the other.
        /// </summary>
        private void FillFields()
        {
            // default standaard debiteur
            editPanel1.SetFieldValue("txtStdDeb",App.Current.Administratie.Settings.GetSetting("defaultdeb"));
            // default omslagnummer
            editPanel1.SetFieldValue("txtOmslag",App.Current.Administratie.Settings.GetSetting("omslagnr"));
            // default kaart voor kas
            editPanel1.SetFieldValue("txtKasKaart",App.Current.Administratie.Settings.GetSetting("defaultkas"));

            // omschrijving bij contant en telebankieren
            editPanel1.SetFieldValue("txtContantDesc",App.Current.Administratie.Settings.GetSetting("contantdesc"));


            // Print settings are shown exactly as stored; an empty field is replaced by "1" only
            // when saving.
            editPanel1.SetFieldValue("txtFactPrint",App.Current.Administratie.Settings.GetSetting("factprint"));
            editPanel1.SetFieldValue("txtOrdPrint",App.Current.Administratie.Settings.GetSetting("ordprint"));
            editPanel1.SetFieldValue("txtContPrint",App.Current.Administratie.Settings.GetSetting("contprint"));

            editPanel1.SetFieldValue( "cboFacRegelType", App.Current.Administratie.Settings.GetSetting( "factregeltype" ) );
            editPanel1.SetFieldValue( "txtVerzamelScheiding", App.Current.Administratie.Settings.GetSetting( "verzamelscheiding" ) );

            // registratie
            CommonTypes.Entities.Registratie reg = App.Current.Administratie.Settings.GetRegistratieData();
            // Registration data comes from its own record rather than single keys, and
            // SaveRegistratie writes it back as a whole.
            this.editPanel1.SetFieldValue( "txtRegAdres", reg.Adres );
            this.editPanel1.SetFieldValue( "txtRegLand", reg.Land );
            this.editPanel1.SetFieldValue( "txtRegNaam", reg.BedrijfsNaam );
            this.editPanel1.SetFieldValue( "txtRegPlaats", reg.Plaats );
            this.editPanel1.SetFieldValue( "txtRegPostcode", reg.Postcode );
            this.editPanel1.SetFieldValue( "txtRegSerie", reg.SerieNummer );
            this.editPanel1.SetFieldValue( "txtRegBtwNr", reg.BtwNr );

            // Outside the admin office the company name and serial number are read-only;
            // SaveRegistratie matches this by sending null for both instead of reading these
            // fields.
            if ( ! App.Current.IsAdminKantoor )
            {
                this.editPanel1.SetEnabled( "txtRegNaam", false );
                this.editPanel1.SetEnabled( "txtRegSerie", false );
            }

            // extra details facuren en mutaties
            editPanel1.SetFieldValue( "chkFactuurExtra", App.Current.Administratie.Settings.GetSetting( "factshowextra") );
            editPanel1.SetFieldValue( "txtFactuurExtra", App.Current.Administratie.Settings.GetSetting( "factextratitle" ) );

            editPanel1.SetFieldValue( "chkMutatieExtra", App.Current.Administratie.Settings.GetSetting( "mutshowextra" ) );
            editPanel1.SetFieldValue( "txtMutatieExtra", App.Current.Administratie.Settings.GetSetting( "mutextratitle" ) );

            editPanel1.SetFieldValue( "chkOBNnul", App.Current.Administratie.Settings.GetSetting( "obnul" ) );
            editPanel1.SetFieldValue( "txtOBNul", App.Current.Administratie.Settings.GetSetting( "obnulkaart" ) );

            editPanel1.SetFieldValue( "chkBTWnul", App.Current.Administratie.Settings.GetSetting( "btwnul" ) );
            editPanel1.SetFieldValue( "txtBTWNul", App.Current.Administratie.Settings.GetSetting( "btwnulkaart" ) );

            // The three VAT modes are stored as strings but the combo fields take an int, so
            // BTWModeToCbo converts here and CboToBtwMode converts back on save.
            editPanel1.SetFieldValue( "cboBtwMuts", this.BTWModeToCbo( App.Current.Administratie.Settings.GetSetting( "invmutatiebtw" ) ) );
            editPanel1.SetFieldValue( "cboBtwArt", this.BTWModeToCbo( App.Current.Administratie.Settings.GetSetting( "invartbtw" ) ) );
            editPanel1.SetFieldValue( "cboBtwFak", this.BTWModeToCbo( App.Current.Administratie.Settings.GetSetting( "invfakbtw" ) ) );

            // extra debiteur en  cred/art kaart velden
            FillDebCredExtra();
            // The same two fill helpers run again from HandleHdrButton after the extra-fields
            // dialog returns OK.
            FillArtExtra();

            // An empty stored value means nothing was saved yet, and both booking checkboxes then
            // start checked: "" shows "true", while a stored "false" is shown as is.
            string maakMutaties = App.Current.Administratie.Settings.GetSetting( "maakmutatiesfact" );
            if ( maakMutaties.Length == 0)
            {
                editPanel1.SetFieldValue( "chkBoekFact", "true" );
            }
            else
            {
                editPanel1.SetFieldValue( "chkBoekFact", maakMutaties );
            }
            string maakMutaties2 = App.Current.Administratie.Settings.GetSetting( "maakmutatiescont" );
            if ( maakMutaties2.Length == 0 )
            {
                editPanel1.SetFieldValue( "chkBoekContant", "true" );
            }
            else
            {
                editPanel1.SetFieldValue( "chkBoekContant", maakMutaties2 );
            }
            // Unlike the two booking flags, this flag starts unchecked when nothing is stored.
            string refreshDeb = App.Current.Administratie.Settings.GetSetting( "refreshdebaftercopyfact");
            if (refreshDeb.Length == 0)
            {
                editPanel1.SetFieldValue( "chkRefreshDebiteur", "false" );
            }
            else
            {
                editPanel1.SetFieldValue( "chkRefreshDebiteur", refreshDeb );
            }

            editPanel1.SetFieldValue( "txtTelebankierendesc", App.Current.Administratie.Settings.GetSetting( "telebankierendesc" ) );

        }

        /// <summary>
        /// Saves all fields and closes. Each SetSetting call stands alone, so if one throws, the
        /// calls already made are not undone here; HandleDBError reports the error and the form
        /// stays open with the user's input. The wait cursor is restored in finally either way.
        /// </summary>
        private void cmdSave_Click(object sender, System.EventArgs e)
        {
            Cursor oldCursor = App.Current.SetCursor( Cursors.WaitCursor );

            try
            {
                this.SaveRegistratie();
                this.SaveDebCredExtra();
                this.SaveArtExtra();

                // Default debtor, cover number and cash card are written only when filled in, so
                // clearing one of these fields keeps the previously stored value, and that value
                // shows again the next time the dialog opens.
                if ( this.editPanel1.GetFieldValue( "txtStdDeb" ).Length > 0 )
                {
                    App.Current.Administratie.Settings.SetSetting("defaultdeb",editPanel1.GetFieldValue("txtStdDeb"));
                }

                if ( this.editPanel1.GetFieldValue( "txtOmslag" ).Length > 0 )
                {
                    App.Current.Administratie.Settings.SetSetting("omslagnr",editPanel1.GetFieldValue("txtOmslag"));
                }

                if ( this.editPanel1.GetFieldValue( "txtKasKaart" ).Length > 0 )
                {
                    App.Current.Administratie.Settings.SetSetting("defaultkas",editPanel1.GetFieldValue("txtKasKaart"));
                }

                // check op factuurprint settings
                if ( this.editPanel1.GetFieldValue( "txtFactPrint" ).Length == 0 )
                {
                    // An empty print field is stored as "1" instead of being left empty; e.g. ""
                    // saves "1", "2" saves "2".
                    App.Current.Administratie.Settings.SetSetting("factprint", "1");
                }
                else
                {
                    App.Current.Administratie.Settings.SetSetting("factprint", editPanel1.GetFieldValue("txtFactPrint"));
                }

                if ( this.editPanel1.GetFieldValue( "txtOrdPrint" ).Length == 0 )
                {
                    App.Current.Administratie.Settings.SetSetting("ordprint", "1");
                }
                else
                {
                    App.Current.Administratie.Settings.SetSetting("ordprint", editPanel1.GetFieldValue("txtOrdPrint"));
                }
                if ( this.editPanel1.GetFieldValue( "txtContPrint" ).Length == 0 )
                {
                    App.Current.Administratie.Settings.SetSetting("contprint", "1");
                }
                else
                {
                    App.Current.Administratie.Settings.SetSetting("contprint", editPanel1.GetFieldValue("txtContPrint"));
                }

                // From here on fields are written without a length check, so clearing one of them
                // stores an empty string.
                App.Current.Administratie.Settings.SetSetting( "factregeltype", editPanel1.GetFieldValue( "cboFacRegelType" ) );

                // omschrijving contant of telebankieren
                App.Current.Administratie.Settings.SetSetting("contantdesc",editPanel1.GetFieldValue("txtContantDesc"));


                // extra info bij facturen en mutaties
                App.Current.Administratie.Settings.SetSetting( "factshowextra", editPanel1.GetFieldValue( "chkFactuurExtra" ) );
                App.Current.Administratie.Settings.SetSetting( "factextratitle", editPanel1.GetFieldValue( "txtFactuurExtra") );

                App.Current.Administratie.Settings.SetSetting( "mutshowextra", editPanel1.GetFieldValue( "chkMutatieExtra" ) );
                App.Current.Administratie.Settings.SetSetting( "mutextratitle", editPanel1.GetFieldValue( "txtMutatieExtra" ) );

                App.Current.Administratie.Settings.SetSetting( "obnul", editPanel1.GetFieldValue( "chkOBNnul" ) );
                App.Current.Administratie.Settings.SetSetting( "obnulkaart", editPanel1.GetFieldValue( "txtOBNul" ) );

                App.Current.Administratie.Settings.SetSetting( "btwnul", editPanel1.GetFieldValue( "chkBTWnul" ) );
                App.Current.Administratie.Settings.SetSetting( "btwnulkaart", editPanel1.GetFieldValue( "txtBTWNul" ) );

                App.Current.Administratie.Settings.SetSetting( "invmutatiebtw", this.CboToBtwMode( editPanel1.GetFieldValue( "cboBtwMuts" ) ) );
                App.Current.Administratie.Settings.SetSetting( "invartbtw", this.CboToBtwMode( editPanel1.GetFieldValue( "cboBtwArt" ) ) );
                App.Current.Administratie.Settings.SetSetting( "invfakbtw", this.CboToBtwMode( editPanel1.GetFieldValue( "cboBtwFak" ) ) );

                App.Current.Administratie.Settings.SetSetting("verzamelscheiding",editPanel1.GetFieldValue("txtVerzamelScheiding"));

                // Checkbox values are written as the panel returns them; FillFields applies its
                // defaults only when the stored value is empty.
                App.Current.Administratie.Settings.SetSetting( "maakmutatiescont", this.editPanel1.GetFieldValue( "chkBoekContant" ) );
                App.Current.Administratie.Settings.SetSetting( "maakmutatiesfact", this.editPanel1.GetFieldValue( "chkBoekFact" ) );
                App.Current.Administratie.Settings.SetSetting( "refreshdebaftercopyfact", this.editPanel1.GetFieldValue( "chkRefreshDebiteur" ) );

                App.Current.Administratie.Settings.SetSetting( "telebankierendesc", this.editPanel1.GetFieldValue( "txtTelebankierendesc" ) );


                // Restored before Close so the normal cursor is back while the form closes;
                // finally then sets the same cursor again.
                App.Current.SetCursor( oldCursor );
                this.Close();
            }
            catch ( Exception ex )
            {
                // The form stays open after a failure so the input can be corrected and saved
                // again.
                this.HandleDBError( ex );
            }
            finally
            {
                App.Current.SetCursor( oldCursor );
            }
        }

        /// <summary>
        /// Builds a new Registratie from the panel fields instead of editing the loaded one, so
        /// every property is taken from the form before the record is handed to Settings.
        /// </summary>
        public void SaveRegistratie()
        {
            CommonTypes.Entities.Registratie reg = new CommonTypes.Entities.Registratie();
            reg.Adres = this.editPanel1.GetFieldValue( "txtRegAdres" );
            reg.Land = this.editPanel1.GetFieldValue( "txtRegLand" );
            // Name and serial number come from the form only in the admin office, where FillFields
            // left them editable; elsewhere they are set to null.
            if ( App.Current.IsAdminKantoor )
            {
                reg.BedrijfsNaam = this.editPanel1.GetFieldValue( "txtRegNaam" );
            }
            else
            {
                reg.BedrijfsNaam = null;
            }
            if ( App.Current.IsAdminKantoor )
            {
                reg.SerieNummer = this.editPanel1.GetFieldValue( "txtRegSerie" );
            }
            else
            {
                reg.SerieNummer = null;
            }
            reg.Plaats = this.editPanel1.GetFieldValue( "txtRegPlaats" );
            reg.Postcode = this.editPanel1.GetFieldValue( "txtRegPostcode" );
            reg.BtwNr = this.editPanel1.GetFieldValue( "txtRegBtwNr" );

            App.Current.Administratie.Settings.SetRegistratieData( reg );
        }

        #endregion

        /// <summary>
        /// Closes without writing any panel field back to Settings.
        /// </summary>
        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        #region HandleHdrButton


        /// <summary>
        /// Each branch opens a modal dialog owned by this form and disposes it once it closes. The
        /// checks are separate ifs, but each compares against a different literal, so at most one
        /// branch runs per click.
        /// </summary>
        protected void HandleHdrButton( EditPanel.EditPanelEventArgs e )
        {
            if ( e.Name == "cmdTemplates" )
            {
                frmPrintTemplates f = new frmPrintTemplates();
                f.ShowDialog( this );
                f.Dispose();
            }
            if ( e.Name == "cmdAutoName" )
            {
                frmAutoNameSettings f = new frmAutoNameSettings();
                f.ShowDialog( this );
                f.Dispose();
            }
            // The extra titles are re-read only after OK; on any other result the panel keeps what
            // it showed.
            if ( e.Name == "cmdDebCredArtExtrafields" )
            {
                frmDebCredExtraFields f = new frmDebCredExtraFields();
                if ( f.ShowDialog( this ) == DialogResult.OK )
                {
                    // The dialog stored the titles; show them here too, or Save would write the old ones back.
                    FillDebCredExtra();
                    FillArtExtra();
                }
                f.Dispose();
            }


            if ( e.Name == "cmdCustomCols" )
            {
                Renterel.Forms.UtilForms.frmCustomColumns f = new Renterel.Forms.UtilForms.frmCustomColumns();
                // This dialog and frmOrderStatus get Init called before ShowDialog; the other
                // dialogs are shown straight after construction.
                f.Init();
                f.ShowDialog(this);
                f.Dispose();
            }

            if ( e.Name == "cmdOrderStatus" )
            {
                Renterel.Forms.Factuur.frmOrderStatus f = new Renterel.Forms.Factuur.frmOrderStatus();
                f.Init();
                f.ShowDialog( this );
                f.Dispose();
            }

        }

        #region Save / Fill Debiteur, artikel, creditkaart extra  velden

        /// <summary>
        /// Writes the ten debtor extra-field titles under keys debextra1 to debextra10, trimmed
        /// first; e.g. "  Kleur " is stored as "Kleur".
        /// </summary>
        protected void SaveDebCredExtra()
        {
            App.Current.Administratie.Settings.SetSetting( "debextra1", this.editPanel1.GetFieldValue( "txtDebExtra1" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra2", this.editPanel1.GetFieldValue( "txtDebExtra2" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra3", this.editPanel1.GetFieldValue( "txtDebExtra3" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra4", this.editPanel1.GetFieldValue( "txtDebExtra4" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra5", this.editPanel1.GetFieldValue( "txtDebExtra5" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra6", this.editPanel1.GetFieldValue( "txtDebExtra6" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra7", this.editPanel1.GetFieldValue( "txtDebExtra7" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra8", this.editPanel1.GetFieldValue( "txtDebExtra8" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra9", this.editPanel1.GetFieldValue( "txtDebExtra9" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "debextra10", this.editPanel1.GetFieldValue( "txtDebExtra10" ).Trim() );
        }

        /// <summary>
        /// Read counterpart of SaveDebCredExtra; it trims on read too, so stored values with
        /// surrounding spaces show without them.
        /// </summary>
        protected void FillDebCredExtra()
        {
            this.editPanel1.SetFieldValue( "txtDebExtra1", App.Current.Administratie.Settings.GetSetting( "debextra1" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra2", App.Current.Administratie.Settings.GetSetting( "debextra2" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra3", App.Current.Administratie.Settings.GetSetting( "debextra3" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra4", App.Current.Administratie.Settings.GetSetting( "debextra4" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra5", App.Current.Administratie.Settings.GetSetting( "debextra5" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra6", App.Current.Administratie.Settings.GetSetting( "debextra6" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra7", App.Current.Administratie.Settings.GetSetting( "debextra7" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra8", App.Current.Administratie.Settings.GetSetting( "debextra8" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra9", App.Current.Administratie.Settings.GetSetting( "debextra9" ).Trim() );
            this.editPanel1.SetFieldValue( "txtDebExtra10", App.Current.Administratie.Settings.GetSetting( "debextra10" ).Trim() );
        }


        /// <summary>
        /// Same pattern as SaveDebCredExtra for the article keys artextra1 to artextra10.
        /// </summary>
        protected void SaveArtExtra()
        {
            App.Current.Administratie.Settings.SetSetting( "artextra1", this.editPanel1.GetFieldValue( "txtArtExtra1" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra2", this.editPanel1.GetFieldValue( "txtArtExtra2" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra3", this.editPanel1.GetFieldValue( "txtArtExtra3" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra4", this.editPanel1.GetFieldValue( "txtArtExtra4" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra5", this.editPanel1.GetFieldValue( "txtArtExtra5" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra6", this.editPanel1.GetFieldValue( "txtArtExtra6" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra7", this.editPanel1.GetFieldValue( "txtArtExtra7" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra8", this.editPanel1.GetFieldValue( "txtArtExtra8" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra9", this.editPanel1.GetFieldValue( "txtArtExtra9" ).Trim() );
            App.Current.Administratie.Settings.SetSetting( "artextra10", this.editPanel1.GetFieldValue( "txtArtExtra10" ).Trim() );
        }

        /// <summary>
        /// Read counterpart of SaveArtExtra, called from FillFields and again after the
        /// extra-fields dialog returns OK.
        /// </summary>
        protected void FillArtExtra()
        {
            this.editPanel1.SetFieldValue( "txtArtExtra1", App.Current.Administratie.Settings.GetSetting( "artextra1" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra2", App.Current.Administratie.Settings.GetSetting( "artextra2" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra3", App.Current.Administratie.Settings.GetSetting( "artextra3" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra4", App.Current.Administratie.Settings.GetSetting( "artextra4" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra5", App.Current.Administratie.Settings.GetSetting( "artextra5" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra6", App.Current.Administratie.Settings.GetSetting( "artextra6" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra7", App.Current.Administratie.Settings.GetSetting( "artextra7" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra8", App.Current.Administratie.Settings.GetSetting( "artextra8" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra9", App.Current.Administratie.Settings.GetSetting( "artextra9" ).Trim() );
            this.editPanel1.SetFieldValue( "txtArtExtra10", App.Current.Administratie.Settings.GetSetting( "artextra10" ).Trim() );
        }


        #endregion

        #endregion

        /// <summary>
        /// Acts only for SQLite administrations whose SpecialPath and its AdministratieDirectory
        /// are set; in every other case, including no loaded administration, the click does
        /// nothing. The path comes from the text box that Init filled.
        /// </summary>
        private void cmdOpenAdminLoc_Click(object sender, System.EventArgs e)
        {
            if ( App.Current.Administratie != null && App.Current.Administratie.AdministratieInfo != null && App.Current.Administratie.AdministratieInfo.Type == CommonTypes.DatabaseType.SQLite && App.Current.Administratie.AdministratieInfo.SpecialPath != null && App.Current.Administratie.AdministratieInfo.SpecialPath.AdministratieDirectory != null )
            {
                App.Current.HighlightInExplorer( this.lblAdminLoc.Text );
            }
        }

        #region BTW / CboItems


        /// <summary>
        /// Maps a combo value back to the stored VAT mode string; the mapping lives in
        /// ComboboxBtwMode, so load and save share one table.
        /// </summary>
        private string CboToBtwMode(string cboValue)
        {
            return Renterel.Controls.ComboboxBtwMode.CboToBtwMode(cboValue);
        }

        /// <summary>
        /// Inverse of CboToBtwMode, turning a stored mode string into the int value the combo field
        /// takes.
        /// </summary>
        private int BTWModeToCbo(string btwModeValue)
        {
            return Renterel.Controls.ComboboxBtwMode.BtwModeToCbo( btwModeValue );
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the designer components only on an explicit dispose, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Designer layout: the edit panel is anchored on all sides, and the buttons and location
        /// row are anchored to the bottom. The form is a fixed dialog centred on its parent and not
        /// shown in the taskbar.
        /// </summary>
        private void InitializeComponent() 
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAdminSettings));
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.editPanel1 = new Renterel.Controls.EditPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblAdminLoc = new System.Windows.Forms.TextBox();
            this.cmdOpenAdminLoc = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cmdSave
            // 
            this.cmdSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSave.Location = new System.Drawing.Point(916, 710);
            this.cmdSave.Margin = new System.Windows.Forms.Padding(4);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(100, 28);
            this.cmdSave.TabIndex = 1;
            this.cmdSave.Text = "Opslaan";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(808, 710);
            this.cmdCancel.Margin = new System.Windows.Forms.Padding(4);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(100, 28);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Annuleren";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // editPanel1
            // 
            this.editPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editPanel1.AutoScroll = true;
            this.editPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.editPanel1.Location = new System.Drawing.Point(16, 15);
            this.editPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.editPanel1.MinimumSize = new System.Drawing.Size(1044, 554);
            this.editPanel1.Name = "editPanel1";
            this.editPanel1.Size = new System.Drawing.Size(1044, 687);
            this.editPanel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Location = new System.Drawing.Point(12, 716);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(133, 28);
            this.label1.TabIndex = 4;
            this.label1.Text = "Administratie locatie";
            // 
            // lblAdminLoc
            // 
            this.lblAdminLoc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAdminLoc.Location = new System.Drawing.Point(159, 712);
            this.lblAdminLoc.Margin = new System.Windows.Forms.Padding(4);
            this.lblAdminLoc.Name = "lblAdminLoc";
            this.lblAdminLoc.ReadOnly = true;
            this.lblAdminLoc.Size = new System.Drawing.Size(579, 22);
            this.lblAdminLoc.TabIndex = 5;
            this.lblAdminLoc.TabStop = false;
            this.lblAdminLoc.Text = "label2";
            // 
            // cmdOpenAdminLoc
            // 
            this.cmdOpenAdminLoc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOpenAdminLoc.Location = new System.Drawing.Point(747, 710);
            this.cmdOpenAdminLoc.Margin = new System.Windows.Forms.Padding(4);
            this.cmdOpenAdminLoc.Name = "cmdOpenAdminLoc";
            this.cmdOpenAdminLoc.Size = new System.Drawing.Size(53, 28);
            this.cmdOpenAdminLoc.TabIndex = 6;
            this.cmdOpenAdminLoc.Text = "...";
            this.cmdOpenAdminLoc.UseVisualStyleBackColor = true;
            this.cmdOpenAdminLoc.Click += new System.EventHandler(this.cmdOpenAdminLoc_Click);
            // 
            // frmAdminSettings
            // 
            this.AcceptButton = this.cmdSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(1032, 753);
            this.Controls.Add(this.editPanel1);
            this.Controls.Add(this.cmdOpenAdminLoc);
            this.Controls.Add(this.lblAdminLoc);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAdminSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Administratie instellingen";
            this.Load += new System.EventHandler(this.frmAdminSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
