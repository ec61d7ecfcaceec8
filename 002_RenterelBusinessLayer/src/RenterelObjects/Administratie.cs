/*
 * Business-layer view of one bookkeeping administration. Init wraps a data-layer administration
 * and builds one business object per entity table, sharing this instance as their parent. The
 * expected call order is constructor, Init, then Refresh and Enlist, PollAdministratie repeatedly
 * to apply database events written by other instances, and finally Close and Dispose. File
 * operations take a name whose prefix before "://" selects the store. db.admin and db.master go to
 * database file tables, repo. goes to a repository web service created lazily in Ws, and anything
 * else goes to the file system. State shared across calls is LastPollID, the lazily created Ws and
 * the cached currency codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Xml = MelriNor.Xml;
using System.Web.Services.Protocols;

using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using CommonTypes;
using CommonTypes.Interfaces;
using Entities=CommonTypes.Entities;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Summary description for Administratie.
	/// </summary>
	public class Administratie : BLBase, IDisposable
	{
		#region Members

		/// <summary>
		/// Webshop connector; Init creates it only after the registration data has been loaded into
		/// AdministratieInfo.
		/// </summary>
		public IO.Webshop.Webshop Webshop;

		public bool ImportExport;

		/// <summary>
		/// Business wrapper over the data layer's shop data table; Init creates it last.
		/// </summary>
		public ShopData ShopData;

		/// <summary>
		/// Settings wrapper; Init creates it first because registration data, Pins and the currency
		/// properties all read from it.
		/// </summary>
		public AdminSettings Settings;

		public bool DisableInternalEvents;
        /// <summary>
        /// When true, AddEvent drops events instead of storing them; SendReloadEvent writes
        /// directly to DBEvents and is not affected.
        /// </summary>
        public bool DisableDatabaseEvents;

        internal Renterel.DataLayer.Administratie dlAdmin;

        public Containers.Telebankieren Telebankieren;

        /// <summary>
        /// Owning layer; supplies the feedback handler, error log, master data layer, instance
        /// guid, data directory and data format used throughout.
        /// </summary>
        internal IxviVio BusinessLayer;

        /// <summary>
        /// Entity business objects, each wrapping the matching data-layer table. They stay null
        /// until Init runs with a non-null data layer, and Refresh, PollAdministratie and Cleanup
        /// call into them without null checks.
        /// </summary>
        public Boekjaar Boekjaar;
        public BTWGroep BTWGroep;
        public Mutatie Mutatie;
        public Rapport Rapport;
        public Rekeningkaart Rekeningschema;
        public Adres Adres;
        public DebCred DebCred;
        public Artikel Artikelen;
        public Factuur Facturen;
        public FactuurRegel FactuurRegels;
        public Containers.Templates Templates;

        public Saldilijst Saldilijst;

        public RenterelInstance Instances;
        public DatabaseEvent DBEvents;

        public Entities.AdministratieInfo AdministratieInfo;

        public Valuta Valuta;
        public ExchangeRate ExchangeRate;
        public AdminFiles AdminFiles;

        /// <summary>
        /// Database version state, OK until something else assigns it.
        /// </summary>
        public AdminVersionCheck State = AdminVersionCheck.OK;

        /// <summary>
        /// When true, PollAdministratie returns at once without reading or handling any events.
        /// </summary>
        public bool DisableDatabaseEventHandler;

        public Criteria Criteria;

        public BankSettings BankSettings;

        /// <summary>
        /// ID of the newest database event this instance has already handled. Enlist and Refresh
        /// set it from the database; PollAdministratie advances it to the highest ID it processes.
        /// </summary>
        protected int LastPollID;
        #endregion

        #region Private variables

        /// <summary>
        /// Cache backing AdminValuta, ArtikelValuta and FactuurValuta; an empty value means the
        /// setting has not been read yet.
        /// </summary>
        protected string _adminValuta = "";
        protected string _artValuta = "";
        protected string _fakValuta = "";
        #endregion

        #region Constructor/Destructor
		/// <summary>
		/// Only stores the owning layer and the info entity; no data-layer objects exist until Init
		/// is called.
		/// </summary>
		public Administratie(IxviVio bl, Entities.AdministratieInfo adminInfo)
		{
			this.BusinessLayer = bl;
            this.AdministratieInfo=adminInfo;
		}

        /// <summary>
        /// Destructor
        /// </summary>
        ~Administratie()
        {
            // Finalizer path passes false, so neither dlAdmin nor Ws is disposed here; they are
            // released only through the public Dispose.
            Dispose(false);
        }
        #endregion

        #region Initialisatie functies
        /// <summary>
        /// Opens the data-layer connection and builds every entity wrapper around its table. With a
        /// null data layer the fields simply stay null and nothing is opened.
        /// </summary>
        public void Init(Renterel.DataLayer.Administratie dlAdmin)
		{
            this.dlAdmin = dlAdmin;
            if (dlAdmin != null)
            {
                dlAdmin.SetFeedbackHandler(this.BusinessLayer.FeedbackHandler);
                dlAdmin.OpenConnection();

                // Created before the other wrappers because the registration lookup further down
                // goes through Settings.
                this.Settings = new AdminSettings(this, dlAdmin.Settings);
                this.Boekjaar = new Boekjaar(this, dlAdmin.Boekjaar);
                this.BTWGroep = new BTWGroep(this, dlAdmin.BTWGroep);
                this.Mutatie = new Mutatie(this, dlAdmin.Mutatie);
                this.Rapport = new Rapport(this, dlAdmin.Rapport);
                this.Rekeningschema = new Rekeningkaart(this, dlAdmin.Rekeningschema);
                this.DebCred = new DebCred(this, dlAdmin.DebCred);
                this.Adres = new Adres(this, dlAdmin.Adres);
                this.Artikelen = new Artikel(this, dlAdmin.Artikel);
                this.Facturen = new Factuur(this, dlAdmin.Factuur);
                this.FactuurRegels = new FactuurRegel(this, dlAdmin.FactuurRegel);
                this.Saldilijst = new Saldilijst(this);
                this.Templates = new Containers.PrintTemplates(this);
                this.Instances = new RenterelInstance(this, dlAdmin.Instances);
                this.DBEvents = new DatabaseEvent(this, dlAdmin.DBEvents);
                this.AdminFiles = new AdminFiles(this, dlAdmin.Files);
                this.Criteria = new Criteria(this, dlAdmin.Criteria);
                this.Valuta = new Valuta(this, dlAdmin.Valuta);
                this.ExchangeRate = new ExchangeRate(this, dlAdmin.ExchangeRate);

                // Copies the registration data into the shared info entity so the indexer's
                // "info." keys and the Telebankieren and Webshop objects built next see it.
                this.AdministratieInfo.Registratie = this.Settings.GetRegistratieData();

                this.Telebankieren = new Containers.Telebankieren(this);
                this.Webshop = new IO.Webshop.Webshop(this);

                this.BankSettings = new BankSettings(this, dlAdmin.BankSettings);

                this.ShopData = new ShopData(this, dlAdmin.ShopData);
            }
        }

        /// <summary>
        /// Full resync after another instance signalled a reload. Each member is initialised, then
        /// reloaded, and then LastPollID jumps to the database's latest event, because a reload
        /// already reflects all older events.
        /// </summary>
        public void Refresh()
        {
            this.InitMembers();
            this.ReloadMembers();
            LastPollID = DBEvents.LastPollId();
        }

        /// <summary>
        /// Runs Init on every member. Saldilijst, Criteria and the Telebankieren importer appear
        /// here but not in ReloadMembers.
        /// </summary>
        internal void InitMembers()
        {
            this.Boekjaar.Init();
            this.BTWGroep.Init();
            this.Mutatie.Init();
            this.Rapport.Init();
            this.Rekeningschema.Init();
            this.DebCred.Init();
            this.Adres.Init();
            this.Artikelen.Init();
            this.Facturen.Init();
            this.FactuurRegels.Init();
            this.Saldilijst.Init();
            this.Instances.Init();
            this.DBEvents.Init();
            this.Valuta.Init();
            this.ExchangeRate.Init();
            this.Criteria.Init();
            this.Telebankieren.Import.Init();
        }

        /// <summary>
        /// Reloads data for the table-backed members after InitMembers; ExchangeRate is reloaded
        /// before Valuta.
        /// </summary>
        internal void ReloadMembers()
		{
            this.Boekjaar.Reload();
            this.BTWGroep.Reload();
            this.Mutatie.Reload();
            this.Rapport.Reload();
            this.Rekeningschema.Reload();
            this.DebCred.Reload();
            this.Adres.Reload();
            this.Artikelen.Reload();
            this.Facturen.Reload();
            this.FactuurRegels.Reload();
            this.Instances.Reload();
            this.DBEvents.Reload();
            this.ExchangeRate.Reload();
            this.Valuta.Reload();
        }

        /// <summary>
        /// Pass-through to the data layer, which decides the returned version state.
        /// </summary>
        internal AdminVersionCheck CheckDatabaseVersion()
        {
            return this.dlAdmin.CheckDatabaseVersion();
        }

        /// <summary>
        /// Controleer de integriteit van alle tabellen
        /// </summary>
        /// <returns></returns>
        public bool CheckIntegrity()
        {
            // Delegates to the data layer's integrity check; the result is returned unchanged.
            return this.dlAdmin.CheckDatabaseIntergrity();
        }

        /// <summary>
        /// Voert updates uit op de structuur van de database
        /// </summary>
        public void UpdateIndexes()
        {
            // Asks the data layer to update its indexes, passing true to that call.
            this.dlAdmin.UpdateIndexes(true);
        }

        #endregion

        #region Enlisting
        /// <summary>
        /// Registers this running instance in the instances table. LastPollID is set to the current
        /// last event so events written before enlisting are not replayed, and expired instance
        /// rows are then removed.
        /// </summary>
        internal void Enlist()
        {
            if (this.BusinessLayer.InstanceGuid != null)
            {
                this.Instances.Enlist(this.BusinessLayer.InstanceGuid);
                LastPollID = DBEvents.LastPollId();
                this.Instances.DeleteExpired();
            }
        }
        #endregion

        #region Paths
        protected void UpdateSpecialPaths()
        {
        }
        #endregion

        #region Close
        /// <summary>
        /// Unregisters this instance and cleans up its events. Any exception is written to the
        /// error log instead of propagating, and the finally block closes the connection whether or
        /// not unregistering failed.
        /// </summary>
        public void Close()
        {
            try
            {
             
                this.Instances.Remove(this.BusinessLayer.InstanceGuid);
                this.Instances.EventCleanup();
            }
            catch (Exception ex)
            {
                
                if (this.BusinessLayer != null)
                {
                    this.BusinessLayer.WriteErrorLog(ex);
                }
            }
            finally
            {
                // Runs even after a logged failure. dlAdmin is not disposed here; that is left to
                // Dispose.
                if (this.dlAdmin != null)
                {
                    this.dlAdmin.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Controleren of dit wel een geldige administratie is.
        /// </summary>
        /// <returns></returns>
        public bool TestValid()
        {
            // An administration with no data layer (Init not called, or called with null) is
            // reported as invalid without touching any database.
            if (this.dlAdmin == null)
                return false;

            return this.dlAdmin.TestDatabase();
        }

        /// <summary>
        /// De administratie wordt opgeschoond.
        /// </summary>
        public void Cleanup()
        {
            // Each listed member runs its own cleanup in this order; the other members are not
            // touched.
            this.Rapport.Cleanup();
            this.Facturen.Cleanup();
            this.FactuurRegels.Cleanup();
            this.Adres.Cleanup();
            this.ExchangeRate.Cleanup();
        }

        public int GetPeriode()
        {
            return 3; 
        }

        #endregion
        #region Implementation of IDisposable
        /// <summary>
        /// Releases dlAdmin and Ws, then removes the object from the finalizer queue so the
        /// finalizer's Dispose(false) does not run later.
        /// </summary>
        public void Dispose()
        {
            this.Dispose (true);
            //This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed members are released only on the explicit path, since the finalizer passes
            // false.
            if (disposing) 
            {
			
                if (this.dlAdmin!=null)
                    this.dlAdmin.Dispose();

                if (this.Ws != null)
                    this.Ws.Dispose();
            }
        }

        #endregion

        #region Database events
        /// <summary>
        /// Records an event for other instances to pick up in their PollAdministratie, unless
        /// DisableDatabaseEvents is set.
        /// </summary>
        internal void AddEvent(string eventCode, string eventData)
        {
            if (this.DisableDatabaseEvents)
                return;

            this.DBEvents.AddEvent(eventCode, eventData);            
        }

        public void SendReloadEvent()
        {

            // Writes an event whose code splits into "administratie" and "refresh", so
            // ProcessEvent in every polling instance runs Refresh. It goes straight to DBEvents
            // and ignores DisableDatabaseEvents.
            DBEvents.AddEvent("administratie_refresh", "");
        }
        #region Poll
        /// <summary>
        /// Pulls the events that follow LastPollID and hands each one to ProcessEvent, then moves
        /// LastPollID forward. For example, events with IDs 41, 42 and 45 leave LastPollID at 45.
        /// An empty batch leaves it unchanged.
        /// </summary>
        public void PollAdministratie()
        {
            if (this.DisableDatabaseEventHandler)
                return;
            Entities.DatabaseEventCollection col = this.DBEvents.GetEvents(LastPollID);
            // Marks this instance as having polled before any events are handled.
            Instances.SetLastPoll();
             
            // Starts at zero; every handled ID replaces it only when larger. When a refresh event
            // triggers Refresh inside the loop, this final assignment still replaces the
            // LastPollID set by Refresh.
            int maxID = 0;
            foreach (Entities.DatabaseEvent de in col)
            {
                this.ProcessEvent(de);
                maxID = Math.Max(maxID, de.ID);
            }

            if (col.Count > 0)
                LastPollID = maxID;
        }

        private void ProcessEvent(Entities.DatabaseEvent de)
        {
            // The part before the first underscore picks the handler. For example, "factuur_x"
            // goes to Facturen. Codes with an unknown prefix are ignored, and "administratie" only
            // acts when its second part is "refresh".
            String[] array = de.EventCode.Split("_".ToCharArray());
            String str = array[0];
            switch (str)
            {
                case "administratie":
                    if (array.Length > 1 && array[1] == "refresh")
                    {
                        this.Refresh();
                    }
                    break;
                case "boekjaar":
                    this.Boekjaar.HandleDBEvent(de);
                    break;
                case "btwgroep":
                    this.BTWGroep.HandleDBEvent(de);
                    break;
                case "mutatie":
                    this.Mutatie.HandleDBEvent(de);
                    break;
                case "rapport":
                    this.Rapport.HandleDBEvent(de);
                    break;
                case "rekeningkaart":
                    this.Rekeningschema.HandleDBEvent(de);
                    break;
                case "debcred":
                    this.DebCred.HandleDBEvent(de);
                    break;
                case "adres":
                    this.Adres.HandleDBEvent(de);
                    break;
                case "artikel":
                    this.Artikelen.HandleDBEvent(de);
                    break;
                case "factuur":
                    this.Facturen.HandleDBEvent(de);
                    break;
                case "factuurregel":
                    this.FactuurRegels.HandleDBEvent(de);
                    break;
            }
            return;
        }
        #endregion
        #endregion

        #region BusinessClasses
        /// <summary>
        /// Creates a new generator per call, bound to this administration and the given feedback
        /// sink.
        /// </summary>
        public Report.ReportGenerator CreateReportGenerator(IFeedback feedback)
        {
            return new Report.ReportGenerator(this, feedback);
        }
        #endregion

        #region Indexer
        /// <summary>
        /// Read-only lookup of display values by key. Prefixed keys are resolved first, then the
        /// plain keys "boekjaar" and "printname"; any key that resolves to nothing gives null.
        /// </summary>
        public object this[string entityName]
        {
            get
            {

                // "info." keys are matched case-insensitively and forwarded with the
                // five-character prefix removed. For example, "info.naam" looks up "naam". With a
                // null AdministratieInfo the lookup falls through to the checks below.
                if (entityName.StartsWith("info.",System.StringComparison.OrdinalIgnoreCase))
                {
                    if (this.AdministratieInfo != null)
                    {
                        // Before a registration field is read, empty or missing registration data
                        // is reloaded from Settings so the returned value is current. The Contains
                        // check is case-sensitive.
                        if (entityName.Contains("registratie"))
                        {
                            if (this.AdministratieInfo.Registratie == null || this.AdministratieInfo.Registratie.IsEmpty)
                            {
                                this.AdministratieInfo.Registratie = this.Settings.GetRegistratieData();
                            }

                        }
                        return this.AdministratieInfo[entityName.Substring(5)];
                    }
                }
                // "valuta." keys read a field of the administration's own currency, with seven
                // characters removed. For example, "valuta.code" looks up "code". When that
                // currency is not found, the key falls through and yields null.
                if (entityName.StartsWith("valuta.", System.StringComparison.OrdinalIgnoreCase) && this.Valuta != null)
                {
                    Entities.Valuta valuta = this.Valuta.SmartSelect(this.AdminValuta);
                    if (valuta != null)
                    {
                        return valuta[entityName.Substring(7)];
                    }
                }

                switch (entityName)
                {
                    case "boekjaar":
                        // Returns the year of the active financial year, or null when none is
                        // active.
                        if (this.Boekjaar.ActiefBoekjaar != null)
                        {
                            return this.Boekjaar.ActiefBoekjaar.Jaar;
                        }
                        break;
                    // Builds a display name from the master registration's company name and the
                    // administration's names. Each part is added only when it differs, ignoring
                    // case, from the part before it, joined by " - ".
                    case "printname":
                        {
                            Entities.Registratie masterReg = this.BusinessLayer.Master.Settings.GetRegistratieData();
                            Entities.Registratie adminReg = this.Settings.GetRegistratieData();
                            String companyName = masterReg.BedrijfsNaam.Trim();
                            // Reuses this indexer, so the "info." branch above supplies the
                            // administration's own name.
                            String adminName = this["info.naam"].ToString().Trim();
                            // With the Kantoor module, the administration's registered company
                            // name sits between the two. For example, master "Alfa",
                            // administration registration "Beta" and name "Beta" give "Alfa -
                            // Beta". If the administration name were "Gamma", the result is "Alfa
                            // - Beta - Gamma".
                            if (masterReg.HasModule(CommonTypes.Module.Kantoor))
                            {
                                String admName = adminReg.BedrijfsNaam.Trim();
                                String name = companyName;

                                if (companyName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) != admName.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    name += " - " + admName;
                                }
                                if (admName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) != adminName.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    name += " - " + adminName;
                                }
                                return name; 
                            }
                            else
                            {
                                // Without that module only two parts are compared. For example,
                                // master "Alfa" and administration name "alfa" give "Alfa",
                                // because the comparison ignores case.
                                String name = companyName;

                                if (companyName.ToUpper(System.Globalization.CultureInfo.InvariantCulture) != adminName.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
                                {
                                    name += " - " + adminName;
                                }
                                return name;
                            }
                        }
                }
                return null;
            }
        }
        #endregion

        #region LoadFile
        /// <summary>
        /// Laad een tekst bestand afhankelijk van de opgegeven sheme
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string LoadFileAsText(string fileName)
        {
            int pos = fileName.IndexOf("://", System.StringComparison.OrdinalIgnoreCase);
            string sheme = "file://";

            if (pos >= 0)
            {
                sheme = fileName.Substring(0, pos);
            }

            if (sheme.StartsWith("db.", System.StringComparison.OrdinalIgnoreCase))
            {
                return this.LoadFileAsTextDB(fileName);
            }
            // Repository names are only used when the repository is online. RepoOnline returns
            // Disabled, so repo. names reach the branch below and are read from the path after
            // "://".
            if (sheme.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline()==RepoStatus.Online)
            {
                return this.LoadFileAsTextRepo(fileName);
            }
            else if (pos >= 0)
            {
                return this.LoadFileAsTextFS(fileName.Substring(pos + 3));
            }
            else
            {
                return this.LoadFileAsTextFS(fileName);
            }            
        }

        /// <summary>
        /// Laad een bestand afhankelijk van de opgegeven sheme
        /// </summary>
        /// <param name="fileSource"></param>
        /// <returns></returns>
        public byte[] LoadFile(string fileSource)
        {
            // Same scheme routing as LoadFileAsText, except the repository check matches any
            // scheme starting with "repo", with or without a dot.
            int pos = fileSource.IndexOf("://", System.StringComparison.OrdinalIgnoreCase);
            string sheme = "file://";

            if (pos >= 0)
            {
                sheme = fileSource.Substring(0, pos);
            }

            if (sheme.StartsWith("db.", System.StringComparison.OrdinalIgnoreCase))
            {
                return this.LoadFileDB(fileSource);
            }
            if (sheme.StartsWith("repo", System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline()==RepoStatus.Online)
            {
                return this.LoadFileRepo(fileSource);
            }
            else if (pos >= 0)
            {
                return this.LoadFileFS(fileSource.Substring(pos + 3));
            }
            else
            {
                return this.LoadFileFS(fileSource);
            }
        }

        /// <summary>
        /// Load file as TEXT from file system
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string LoadFileAsTextFS(string fileName)
        {
            // Reads the whole file with StreamReader's default encoding detection. Any failure,
            // such as a missing file or an access error, is logged and returned as null instead of
            // thrown.
            string text = null;
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    text = sr.ReadToEnd();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
               
                if (this.BusinessLayer != null)
                {
                    this.BusinessLayer.WriteErrorLog(ex);
                }
                return null;
            }
            return text;
        }
        /// <summary>
        /// Downloads the bytes through LoadFileRepo and decodes them. A null download gives a null
        /// result.
        /// </summary>
        private string LoadFileAsTextRepo(String fileName)
        {
            String text = null;
            Byte[] file = this.LoadFileRepo(fileName);

            if (file == null)
            {
                return null;
            }
            MemoryStream stream = new MemoryStream(file);
            // UTF-8 is the default, but detectEncodingFromByteOrderMarks is true, so a UTF-16 or
            // UTF-32 byte order mark overrides it.
            using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8,true))
            {
                text = sr.ReadToEnd();
                sr.Close();
            }
            stream.Dispose();
            return text;
        }

        /// <summary>
        /// Load file from the administratie database
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string LoadFileAsTextDB(string fileName)
        {
            // Loads the raw bytes from the database file table and decodes them the same way as
            // the repository variant; a missing file gives null.
            string text = null;
            byte[] file = this.LoadFileDB(fileName);

            if (file == null)
            {
                return null;
            }
            MemoryStream stream = new MemoryStream(file);
            using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8, true))
            {
                text = sr.ReadToEnd();
                sr.Close();
            }
            stream.Dispose();
            return text;
        }

        /// <summary>
        /// Loads bytes by scheme through LoadFile and decodes them as an image. Load or decode
        /// failures give null, with decode errors logged.
        /// </summary>
        public System.Drawing.Image LoadFileAsImage(string fileName)
        {
            System.Drawing.Image image = null;
            byte[] file = this.LoadFile(fileName);

            if (file == null)
            {
                return null;
            }
            MemoryStream stream = new MemoryStream(file);            
            try
            {
                // The stream is not disposed when decoding succeeds, because an image created with
                // Image.FromStream needs its stream to stay open for the image's lifetime.
                image = System.Drawing.Image.FromStream(stream);
            }
            catch (Exception ex)
            {                
                if (this.BusinessLayer != null)
                {
                    this.BusinessLayer.WriteErrorLog(ex);
                }
            }
            // Only a failed decode releases the stream here.
            if (image == null)
            {
                stream.Dispose();
            }
            return image;
        }

        #endregion

        #region SaveFile

        /// <summary>
        /// Bewaar text bestand afhankelijk van de opgegeven sheme
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="text"></param>
        /// <param name="modified"></param>
        /// <returns></returns>
        public bool SaveFileAsText(string fileName, string text, DateTime modified, string metadata)
        {
            // Routes by the same scheme rules as LoadFileAsText. DB saves ignore metadata,
            // repository saves ignore nothing, and file-system saves use only the name and text.
            int pos = fileName.IndexOf("://", System.StringComparison.OrdinalIgnoreCase);
            string sheme = "file://";
  
            if (pos>=0)
            {
                sheme = fileName.Substring(0, pos);
            }

            if (sheme.StartsWith("db.", System.StringComparison.OrdinalIgnoreCase))
            {
                return this.SaveFileAsTextDB(fileName, text, modified);
            }
            else if (sheme.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline()==RepoStatus.Online)
            {
                return this.SaveFileAsTextRepo(fileName, text, modified, metadata);
            }
            else if (pos >= 0)
            {
                return this.SaveFileAsTextFS(fileName.Substring(pos+3), text);
            }
            else
            {
                return this.SaveFileAsTextFS(fileName, text);
            }
        }

        /// <summary>
        /// Bewaar bestand afhankelijk van de opgegeven sheme
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <param name="modified"></param>
        /// <returns></returns>
        public bool SaveFile(string fileName, byte[] data, DateTime modified, string metadata)
        {
            // Byte-array counterpart of SaveFileAsText with identical routing; the return value is
            // whatever the chosen store method reports.
            int pos = fileName.IndexOf("://", System.StringComparison.OrdinalIgnoreCase);
            string sheme = "file://";

            if (pos >= 0)
            {
                sheme = fileName.Substring(0, pos);
            }

            if (sheme.StartsWith("db.",System.StringComparison.OrdinalIgnoreCase))
            {
                return this.SaveFileDB(fileName, data, modified);
            }
            else if (sheme.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline()==RepoStatus.Online)
            {
                return this.SaveFileRepo(fileName, data, modified,metadata);
            }
            else if (pos >= 0)
            {
                return this.SaveFileFS(fileName.Substring(pos + 3), data);
            }
            else
            {
                return this.SaveFileFS(fileName, data);
            }
        }
        /// <summary>
        /// Bewaar text als bestand op het file systeem
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool SaveFileAsTextFS(string fileName, string text)
        {
            bool result = false;            string fn = this.GetFileName(fileName);
            if (fn.Length > 0)
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(fn))
                    {
                        sw.Write(text);
                        sw.Close();
                    }
                    result = true;
                }
                catch (IOException ex)
                {                    
                    // Only IOException is turned into a logged false; other exceptions, such as an
                    // access violation, propagate to the caller.
                    if (this.BusinessLayer != null)
                    {
                        this.BusinessLayer.WriteErrorLog(ex);
                    }
                    result = false;
                }               
            }
            return result;
        }

        /// <summary>
        /// Bewaar tekst bestand in de administratie database
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="text"></param>
        /// <param name="modified"></param>
        /// <returns></returns>
        private bool SaveFileAsTextDB(string fileName, string text, DateTime modified)
        {
            // Text is stored as UTF-8 bytes without a byte order mark, which the DB text reader
            // decodes again as UTF-8.
            return this.SaveFileDB(fileName, Encoding.UTF8.GetBytes(text), modified);
        }
        /// <summary>
        /// Encodes the text as UTF-8 and uploads it through SaveFileRepo with the caller's
        /// metadata.
        /// </summary>
        private bool SaveFileAsTextRepo(String fileName, String text, DateTime modified, String metadata)
        {
            return this.SaveFileRepo(fileName, Encoding.UTF8.GetBytes(text), modified, metadata);
        }

        /// <summary>
        /// Bewaar bestand in bestandssysteem
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool SaveFileFS(string fileName, byte[] data)
        {
            // Writes the bytes with FileMode.Create, so an existing file is overwritten and
            // truncated. An empty translated name returns false without writing.
            bool result = false;
            string fn = this.GetFileName(fileName);
            if (fn.Length > 0)
            {
                try
                {
                    using (FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(data, 0, data.Length);
                        fs.Close();
                    }
                    result = true;
                }
                catch (IOException ex)
                {                    
                    if (this.BusinessLayer != null)
                    {
                        this.BusinessLayer.WriteErrorLog(ex);
                    }
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Bewaar bestand in de repository
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <param name="modified"></param>
        /// <returns></returns>
        protected bool SaveFileRepo(string fileName, byte[] data, DateTime modified, string metadata)
        {
            // The web service client is created on first use and kept in Ws, where Dispose
            // releases it.
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();

            // Names under "repo.common" are refused and return false; other names upload only
            // while the repository is online.
            if (!fileName.StartsWith("repo.common", System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline() == RepoStatus.Online)
            {
                fileName = fileName.Replace("repo.files://", "");
                return this.Ws.UploadFile(this.Pins, this.RenterelID, fileName, data, metadata);
            }
            return false;
        }

        /// <summary>
        /// Bewaar bestand in de administratie database
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <param name="modified"></param>
        /// <returns></returns>
        private bool SaveFileDB(string fileName, byte[] data, DateTime modified)
        {
            // The name comes from ExtractFileName, which removes the db prefix. Both prefixes are
            // checked independently, and a result of true only means a save call was issued, not
            // that the store confirmed it.
            bool result = false;
            string name = this.ExtractFileName(fileName);
            if (fileName.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase) && name.Length > 0)
            {
                this.dlAdmin.Files.Save(name, data, modified);
                result = true;
            }
            if (fileName.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase) && name.Length > 0)
            {
                this.BusinessLayer.dlMaster.Files.Save(name, data, modified);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Bestand verwijderen op de plek
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool DeleteFile(string fileName)
        {
            // Only database and online repository files can be deleted. File-system names, and any
            // name while the repository is not online, return false without deleting anything.
            int pos = fileName.IndexOf("://", System.StringComparison.OrdinalIgnoreCase);
            string sheme = "file://";

            if (pos >= 0)
            {
                sheme = fileName.Substring(0, pos);
            }

            if (sheme.StartsWith("db.", System.StringComparison.OrdinalIgnoreCase))
            {
                return DeleteFileDB(fileName);
            }
            else if (sheme.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline()==RepoStatus.Online)
            {
                return DeleteFileRepo(fileName);
            }            
            return false;
        }
        /// <summary>
        /// Strips the repository prefix and asks the service to delete. Network failures surface as
        /// a false result instead of an exception.
        /// </summary>
        private bool DeleteFileRepo(string fileName)
        {
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();

            try
            {
                fileName = fileName.Replace("repo.files://", "");
                return this.Ws.DeleteFile(this.Pins, this.RenterelID, fileName);
            }
            catch (WebException)
            {
                return false;
            }
        }

        private bool DeleteFileDB(string fileName)
        {
            // Mirrors SaveFileDB: the db prefix is removed and the matching store deletes by name.
            // An empty name or an unknown prefix returns false.
            bool result = false;
            string name = this.ExtractFileName(fileName);
            if (fileName.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase) && name.Length > 0)
            {
                this.dlAdmin.Files.Delete(name);
                result = true;
            }
            if (fileName.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase) && name.Length > 0)
            {
                this.BusinessLayer.dlMaster.Files.Delete(name);
                result = true;
            }
            return result;
        }
        #endregion

        #region Get Filename
        /// <summary>
        /// Laad het bestand in de administratie directory
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private byte[] LoadFileFS(string fileName)
        {
            // Reads from the translated path. A missing file returns null instead of throwing.
            string fn = this.GetFileName(fileName);
            if (System.IO.File.Exists(fn))
            {
                byte[] data;
                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    data = new byte[fs.Length];
                    // The buffer is sized to the file length and filled with one Read call.
                    fs.Read(data, 0, data.Length);
                    fs.Close();
                }
                return data;
            }
            return null;
        }

        /// <summary>
        /// Returns RepoStatus.Disabled, which every repository branch in this class compares
        /// against before using the web service.
        /// </summary>
        public RepoStatus RepoOnline()
        {
            return RepoStatus.Disabled;
        }

        /// <summary>
        /// Strips the repository prefix and downloads through the service with the pins and
        /// installation ID; the service's result, including null, is returned as is.
        /// </summary>
        private byte[] LoadFileRepo(string fileName)
        {
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();

            fileName = fileName.Replace("repo.files://", "");
            return this.Ws.DownloadFile(this.Pins, this.RenterelID, fileName);
        }

        /// <summary>
        /// Laad het bestand in de administratie database
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private byte[] LoadFileDB(string fileName)
        {
            // Builds a file entity only to hold the extracted name. A name with neither db prefix
            // returns null.
            Entities.File f = new Entities.File();
            f.Directory = "";
            f.Name = this.ExtractFileName(fileName);
            if (fileName.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
            {
                return this.dlAdmin.Files.Load(f.Name);
            }
            if (fileName.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase))
            {
                return this.BusinessLayer.dlMaster.Files.Load(f.Name);
            }
            return null;
        }

        /// <summary>
        /// Haal de filenaam uit de source string
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public string GetFileName(string source)
        {
            string fileName = source;
            if (AdministratieInfo != null)
            {
                if (this.AdministratieInfo.SpecialPath != null)
                {
                    if (this.AdministratieInfo.SpecialPath.AdministratieDirectory != null)
                    {
                        fileName = this.AdministratieInfo.SpecialPath.Translate(source);
                    }
                }
            }
            if (fileName.StartsWith("file://", System.StringComparison.OrdinalIgnoreCase))
            {
                fileName = fileName.Substring(7);
            }
            return fileName;
        }

        /// <summary>
        /// Geef een lijst van bestanden terug
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public Entities.FileCollection GetFiles(string directory, string pattern, bool ownOnly)
        {
            // Lists files from the store chosen by the directory prefix. A prefix that matches
            // none of them gives an empty collection.
            Entities.FileCollection col = new Entities.FileCollection();
            bool repo = false;

            if (directory.EndsWith("\\", System.StringComparison.OrdinalIgnoreCase))
            {
                directory = directory.TrimEnd("\\".ToCharArray());
            }

            if (directory.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
            {
                string dn = directory.Replace("DB.admin://", "");
                col = this.dlAdmin.Files.GetFiles(dn);
            }
            else if (directory.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase))
            {
                string dn = directory.Replace("DB.master://", "");
                col = this.BusinessLayer.dlMaster.Files.GetFiles(dn);
            }
            else if (directory.StartsWith("admin://", System.StringComparison.OrdinalIgnoreCase))
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(this.AdministratieInfo.SpecialPath.AdministratieDirectory);
                foreach (System.IO.FileInfo fi in di.GetFiles())
                {
                    Entities.File file = new Entities.File();
                    file.Created = new Entities.DateTime(fi.CreationTimeUtc);
                    file.Directory = "";
                    file.Length = 0;
                    file.Modified = new Entities.DateTime(fi.LastWriteTimeUtc);
                    file.Name = fi.Name;
                    col.Add(file);
                }
            }
            else if (directory.StartsWith("data://", System.StringComparison.OrdinalIgnoreCase))
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(this.BusinessLayer.DataDirectory);
                foreach (System.IO.FileInfo fi in di.GetFiles())
                {
                    Entities.File file = new Entities.File();
                    file.Created = new Entities.DateTime(fi.CreationTimeUtc);
                    file.Directory = "";
                    file.Length = 0;
                    file.Modified = new Entities.DateTime(fi.LastWriteTimeUtc);
                    file.Name = fi.Name;
                    col.Add(file);
                }
            }
            else if (directory.StartsWith("repo.files://", System.StringComparison.OrdinalIgnoreCase))
            {
                // Repository files come from the XML tree and are filtered by IsType on their type
                // attribute instead of by name.
                Xml.Document xd = this.GetFileSystemTree("repo.files://", ownOnly);
                NodeList nl = xd.SelectNodes("//file");
                foreach (Node node in nl)
                {
                    if (IsType(node, pattern))
                    {
                        Entities.File file = new Entities.File();
                        file.Created = new Entities.DateTime(Conversions.FromXmlDate(node.GetText("@date")));
                        file.Directory = node.GetText("@dir");
                        file.Length = 0;
                        file.Modified = new Entities.DateTime(Conversions.FromXmlDate(node.GetText("@date")));
                        file.Name = node.GetAttribute("name");
                        // The display name falls back to the name attribute when no dispname
                        // attribute is present.
                        file.DispName = node.GetText("@dispname", node.GetAttribute("name"));
                        col.Add(file);
                    }
                }
                repo = true;
            }

            // Repository entries were already filtered by IsType and are copied as is. Every other
            // entry must match the wildcard pattern by name.
            Entities.FileCollection fc = new Entities.FileCollection();
            foreach (Entities.File file in col)
            {
                if (repo)
                {
                    fc.Add(file);
                }
                else
                {
                    if (MelriNor.Misc.WildMatch(file.Name, pattern))
                    {
                        fc.Add(file);
                    }
                }
            }
            return fc;

        }

        /// <summary>
        /// Matches a repository node to a file pattern by type, not by name. "*" matches every
        /// node, a pattern containing "xml" matches template nodes, and one containing "db3"
        /// matches administratie nodes. For example, "*.xml" accepts only templates.
        /// </summary>
        protected static bool IsType(Node nf, string pattern)
        {
            if (pattern == "*")
            {
                return true;
            }

            if ((pattern.Contains("xml")) && nf.GetAttribute("type") == "template")
            {
                return true;
            }

            if ((pattern.Contains("db3")) && nf.GetAttribute("type") == "administratie")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Geef een lijst van bestanden terug
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public Entities.FileCollection GetAllFiles(string directory, string pattern)
        {
            // Lists every file in the chosen database store regardless of directory, since null is
            // passed as the directory, and then filters by wildcard. Other prefixes give an empty
            // result.
            Entities.FileCollection col = new Entities.FileCollection();

            if (directory.EndsWith("\\",StringComparison.OrdinalIgnoreCase))
            {
                directory = directory.TrimEnd("\\".ToCharArray());
            }

            if (directory.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
            {                
                col = this.dlAdmin.Files.GetFiles(null);
            }
            if (directory.StartsWith("db.master://", StringComparison.OrdinalIgnoreCase))
            {                
                col = this.BusinessLayer.dlMaster.Files.GetFiles(null);
            }

            Entities.FileCollection fc = new Entities.FileCollection();
            foreach (Entities.File file in col)
            {
                if (MelriNor.Misc.WildMatch(file.Name, pattern))
                    fc.Add(file);
            }
            return fc;
        }

        public StringCollection GetDirectories(string directory)
        {
            StringCollection col = new StringCollection();
            if (directory.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
            {
                col = this.dlAdmin.Files.GetDirectories();
            }
            else if (directory.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase))
            {
                col = this.BusinessLayer.dlMaster.Files.GetDirectories();
            }
            else if (directory.StartsWith("admin://", System.StringComparison.OrdinalIgnoreCase))
            {
                col = new StringCollection();
            }
            else if (directory.StartsWith("data://", System.StringComparison.OrdinalIgnoreCase))
            {
                col = new StringCollection();
            }
            else if (directory.StartsWith("backup://", System.StringComparison.OrdinalIgnoreCase))
            {
                col = new StringCollection();
            }
            return col;
        }
        #endregion

        #region Rename File
        /// <summary>
        /// Verplaats een bestand
        /// </summary>
        /// <param name="oldName">De oude locatie en bestandsnaam</param>
        /// <param name="newName">De nieuwe locatie en bestandsnaam</param>
        public void RenameFile(string oldName, string newName)
        {
            // A rename happens only when both names use the same database store. Mixed stores or
            // file-system names are silently ignored.
            if (oldName.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase
                ) && newName.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
            {
                this.dlAdmin.Files.Rename(oldName.Replace("DB.admin://", ""), newName.Replace("DB.admin://", ""));
            }
            if (oldName.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase
                ) && newName.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase))
            {
                this.BusinessLayer.dlMaster.Files.Rename(oldName.Replace("DB.master://", ""), newName.Replace("DB.master://", ""));
            }
        }
        #endregion

        #region Webservices
        /// <summary>
        /// Repository web service client, created lazily by the first repository call and disposed
        /// in Dispose.
        /// </summary>
        private RenterelRepository.WebService Ws;
        #region Repo
        /// <summary>
        /// Strips the repository prefix from the folder path and asks the service to rename within
        /// it; the service's boolean is returned.
        /// </summary>
        public bool RenameRepoFile(string path, string oldName, string newName)
        {
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();
            path = path.Replace("repo.files://", "");
            return this.Ws.RenameFile(this.Pins, this.RenterelID, path, oldName, newName);
        }
        #endregion
        #endregion

        #region Tree
        /// <summary>
        /// Builds an XML tree for a file browser: one dir node for the root, a child dir node per
        /// subdirectory with its files, then the root's own files.
        /// </summary>
        public Xml.Document GetFileSystemTree(string directory, bool ownOnly)
        {

            Xml.Document xd = new Xml.Document("<filesystem/>");

            // For repository names the tree comes from the service when online. Otherwise a single
            // read-only dir node explains that the repository is disabled or unreachable, and no
            // file nodes follow.
            if ((directory.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase)))
            {
                if (this.RepoOnline() == RepoStatus.Online)
                {
                    try
                    {
                        if (this.Ws == null)
                            this.Ws = new RenterelRepository.WebService();
                        return new Xml.Document(this.Ws.GetFilesAndFolders(this.Pins, this.RenterelID, ownOnly));
                    }
                    catch (System.Net.WebException)
                    {
                        // A network failure while fetching the tree is reported the same way as an
                        // offline repository.
                        Node nf2 = xd.Root.AppendChild("dir", "", "dispname", "Repository niet bereikbaar", "access", "r");
                        return xd;
                    }
                }
                else if (this.RepoOnline() == RepoStatus.Disabled)
                {
                    Node nf2 = xd.Root.AppendChild("dir", "", "dispname", "Repository uitgeschakeld", "access", "r");
                    return xd;
                }
                else if (this.RepoOnline() == RepoStatus.Offline)
                {
                    Node nf2 = xd.Root.AppendChild("dir", "", "dispname", "Repository niet bereikbaar", "access", "r");
                    return xd;
                }
            }

            Node nf;

            // Known roots get a descriptive name; any other directory gets an empty name. Each
            // root is marked read-write.
            if (directory == "admin://")
            {
                nf = xd.Root.AppendChild("dir", "", "name", "Administratie directory", "access", "rw");
            }
            else if (directory == "data://")
            {
                nf = xd.Root.AppendChild("dir", "", "name", "Data directory", "access", "rw");
            }
            else if (directory == "backup://")
            {
                nf = xd.Root.AppendChild("dir", "", "name", "Backup directory", "access", "rw");
            }
            else
            {
                nf = xd.Root.AppendChild("dir", "", "name", "", "access", "rw");
            }
            StringCollection directories = this.GetDirectories(directory);
            foreach (string dir in directories)
            {
                Node n = nf.AppendChild("dir", "", "name", dir, "access", "rw");
                // Each subdirectory's files are listed by appending the subdirectory name to the
                // root, with no separator added, and an empty pattern.
                foreach (Entities.File f in this.GetFiles(directory + dir, "", ownOnly))
                {
                    // Size is shown in whole kilobytes, with anything between 1 and 1023 bytes
                    // rounded up to 1. For example, 500 bytes shows 1, 2048 shows 2 and 0 shows 0.
                    int i = f.Length / 1024;
                    if ((i == 0) && (f.Length > 0))
                    {
                        i = 1;
                    }
                    n.AppendChild("file", "", "name", f.Name, "type", "", "size", i.ToString(System.Globalization.CultureInfo.InvariantCulture), "date", f.Modified.ToString(BusinessLayer.DataFormat), "dir", dir, "access", "rw");
                }
            }
            // Root-level files get the same size rule, but without the "dir" attribute that
            // subdirectory files carry.
            foreach (Entities.File f in this.GetFiles(directory, "", ownOnly))
            {
                int i = f.Length / 1024;
                if ((i == 0) && (f.Length > 0))
                {
                    i = 1;
                }
                nf.AppendChild("file", "", "name", f.Name, "type", "", "size", i.ToString(System.Globalization.CultureInfo.InvariantCulture), "date", f.Modified.ToString(BusinessLayer.DataFormat), "access", "rw");
            }

            return xd;
        }
        #endregion

        #region FileExists
        /// <summary>
        /// Controleren of een bestand bestaat
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool FileExists(string fileName)
        {
            string dn = this.ExtractFileName(fileName);
            if (fileName.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
            {
                return this.dlAdmin.Files.FileExists(dn);
            }
            if (fileName.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase))
            {
                return this.BusinessLayer.dlMaster.Files.FileExists(dn);
            }
            if (fileName.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline() == RepoStatus.Online)
            {
                return this.FileExistsRepo(fileName);
            }
            System.IO.FileInfo fi = new System.IO.FileInfo(fileName.Replace("file://", ""));
            return fi.Exists;
        }
        /// <summary>
        /// Strips the repository prefix and asks the service, passing only the pins. A network
        /// failure counts as not existing.
        /// </summary>
        private bool FileExistsRepo(string fileName)
        {
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();

            try
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                fileName = fileName.Replace("repo.files://", "");
                return this.Ws.FileExists(this.Pins, fileName);
            }
            catch (WebException)
            {
                return false;
            }
        }
        #endregion

        #region CopyFile
        /// <summary>
        /// Copies with the source's metadata as returned by GetMetadata.
        /// </summary>
        public bool CopyFile(string source, string dest)        
        {
            return this.CopyFile(source, dest, GetMetadata(source));
        }
        /// <summary>
        /// Loads the source by scheme and saves it to the destination by scheme, carrying over the
        /// source's modification time. It returns false when the source cannot be loaded.
        /// </summary>
        public bool CopyFile(string source, string dest, string metadata)
        {
            // Starts at the current UTC time; both branches below overwrite it for their kind of
            // source.
            DateTime modified = DateTime.UtcNow; 
            
            int pos = source.IndexOf("://", System.StringComparison.OrdinalIgnoreCase);
            string sheme = "file://";

            if (pos >= 0)
            {
                sheme = source.Substring(0, pos);
            }

            // Database sources take their stored modification time from the store matching their
            // prefix.
            if (sheme.StartsWith("db.", System.StringComparison.OrdinalIgnoreCase))
            {
                string fileName = this.ExtractFileName(source);
                if (source.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
                {
                    modified = this.dlAdmin.Files.GetModified(fileName);
                }
                if (source.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase))
                {
                    modified = this.BusinessLayer.dlMaster.Files.GetModified(fileName);
                }
            }
            else
            {
                // Every other source, including repo. names, is treated as a file-system path
                // after "://", and its last write time in UTC is used.
                string sourceName = "";
                if (pos >= 0)
                {
                    sourceName = source.Substring(pos + 3);
                }
                else
                {
                    sourceName = source;
                }

                System.IO.FileInfo fi = new System.IO.FileInfo(sourceName);			
                modified = fi.LastWriteTimeUtc;
            }

            byte[] data = this.LoadFile(source);
            if (data != null)
            {
                return this.SaveFile(dest, data, modified, metadata);
            }
            return false;
        }

        /// <summary>
        /// Repository sources get their metadata from the service. Other sources get a generated
        /// metadata XML with dispname, type "file" and desc set to the source string.
        /// </summary>
        public string GetMetadata(string source)
        {
            Xml.Document xd = new Xml.Document("<metadata/>");
            if (source.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase))
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                source = source.Replace("repo.files://", "");
                return this.Ws.GetMetadata(this.Pins, this.RenterelID, source);
            }
            else
            {
                if (source.Length > 0)
                {
                    // The display name is the bare file name when the translated path exists,
                    // otherwise the translated path itself.
                    string dispName = this.GetFileName(source);
                    if (System.IO.File.Exists(dispName))
                    {
                        dispName = new System.IO.FileInfo(dispName).Name;
                    }
                    xd.Root.AppendChild("dispname", dispName);
                }
                else
                {
                    xd.Root.AppendChild("dispname", source);
                }
                xd.Root.AppendChild("type", "file");
                xd.Root.AppendChild("desc", source);
                return xd.OuterXml;                
            }
        }

        /// <summary>
        /// Only repository files carry metadata; the prefix is stripped and the service's result
        /// returned. Other names return false.
        /// </summary>
        public bool SetMetadata(string fileName, string metadata)
        {
            if (fileName.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase))
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                fileName = fileName.Replace("repo.files://", "");
                return this.Ws.SetMetadata(this.Pins, this.RenterelID, fileName, metadata);
            }
            return false;
        }

        #endregion

        #region CleanDeleted

        /// <summary>
        /// Delegates to the data layer's CleanDeleted with no extra handling.
        /// </summary>
        public void CleanDeleted()
        {
            this.dlAdmin.CleanDeleted();
        }
        #endregion

        #region Test
        /// <summary>
        /// Passes the SQL text straight to the data layer and returns its string result.
        /// </summary>
        public string Test(string sql)
        {
            return this.dlAdmin.Test(sql);
        }
        #endregion

        #region Valuta functies
        /// <summary>
        /// Administration currency code, read once from the "valuta" setting and cached. An empty
        /// setting gives "EUR". Setting it to an empty string makes the next read consult the
        /// setting again.
        /// </summary>
        public string AdminValuta
        {
            get
            {
                if (!String.IsNullOrEmpty(this._adminValuta))
                    return this._adminValuta;

                string valuta = this.Settings.GetSetting("valuta");
                if (valuta != "")
                {
                    this._adminValuta = valuta;
                }
                else
                {
                    this._adminValuta = "EUR";
                }

                return this._adminValuta;
            }
            set
            {
                this._adminValuta = value;
            }
        }

        /// <summary>
        /// Article currency from the "valutaart" setting, with the same caching and "EUR" fallback
        /// as AdminValuta.
        /// </summary>
        public string ArtikelValuta
        {
            get
            {
                if (!String.IsNullOrEmpty(this._artValuta))
                    return this._artValuta;

                string valuta = this.Settings.GetSetting("valutaart");
                if (valuta != "")
                {
                    this._artValuta = valuta;
                }
                else
                {
                    this._artValuta = "EUR";
                }
                return this._artValuta;
            }
            set
            {
                this._artValuta = value;
            }
        }

        /// <summary>
        /// Invoice currency from the "valutafak" setting, with the same caching and "EUR" fallback
        /// as AdminValuta.
        /// </summary>
        public string FactuurValuta
        {
            get
            {
                if (!String.IsNullOrEmpty(this._fakValuta))
                    return this._fakValuta;

                string valuta = this.Settings.GetSetting("valutafak");
                if (valuta != "")
                {
                    this._fakValuta = valuta;
                }
                else
                {
                    this._fakValuta = "EUR";
                }
                return this._fakValuta;
            }
            set
            {
                this._fakValuta = value;
            }
        }

        /// <summary>
        /// Parses text such as "EUR 12,50" into an amount and a currency. The amount comes from
        /// StripValuta, and the currency text is what remains after removing the number, or
        /// defaultValuta when nothing remains.
        /// </summary>
        public Entities.Money StringToMoney(string input, string defaultValuta)
        {
            Entities.Money m = new Entities.Money((decimal)this.StripValuta(input), "");
            string cur = Administratie.StripValue(input, true, defaultValuta);

            // Only a currency that Valuta.SmartSelect recognises sets the code; otherwise the
            // Money keeps the empty code it was created with.
            Entities.Valuta v = Valuta.SmartSelect(cur);
            if (v!=null)
                m.Code = v.Code3;

            return m;
        }
        /// <summary>
        /// Converts text to a decimal using the data format's decimal separator.
        /// </summary>
        public Entities.Decimal StripValuta(string value)
        {
            decimal d = Conversions.StringToDecimal(value, this.BusinessLayer.DataFormat.DecimalSeparator);

            
            //Als het toch Nul werd, dan wordt het probleem wel aan de achterzijde opgelost
            if (d == 0.0M)
            {
                // When direct conversion yields zero, the first run of digits, commas and dots is
                // converted instead. For example, "EUR 12,50" retries with "12,50". Text with no
                // digits gives 0.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"([\d,.]+)");
                System.Text.RegularExpressions.Match m = r.Match(value);
                if (m.Success)
                    return new Entities.Decimal(Conversions.StringToDecimal(m.Groups[1].Value, this.BusinessLayer.DataFormat.DecimalSeparator));
                return 0.0M;
            }
            return d;
        }

        /// <summary>
        /// Returns the input with its first numeric run removed. For example, "12,50 EUR" gives "
        /// EUR", keeping the leading space.
        /// </summary>
        public static string StripValue(string value, bool useDefault, string defaultValuta)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"([\d,.]+)");
            System.Text.RegularExpressions.Match m = r.Match(value);
            if (m.Success)
            {
                string valuta = m.Groups[1].Value;
                value = value.Replace(valuta, "");
            }
            // Text that was only a number leaves nothing, so "100" gives defaultValuta when
            // useDefault is true, otherwise "".
            if (value.Length > 0)
            {
                return value;
            }
            else
            {
                if (useDefault)
                {
                    return defaultValuta;
                }
                else
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// Converts using the stored exchange rate.
        /// </summary>
        public Entities.Money ConvertValuta(Entities.Money src, string destCode)
		{
            return ConvertValuta(src, destCode, true);
        }
		/// <summary>
		/// Changes and returns the same Money instance rather than a new one, and null stays null.
		/// With calculate false only the code is relabelled and the amount is left untouched.
		/// </summary>
		public Entities.Money ConvertValuta(Entities.Money src, string destCode, bool calculate)
        {
			if (calculate && src!=null)
			{
				Entities.ExchangeRate exc = this.ExchangeRate.Select(src.Code, destCode);
                if (exc == null)
                {
                    // Without a stored rate between the two codes, a rate is built from the two
                    // codes with 1 as its third argument and applied to the amount.
                    exc = new Entities.ExchangeRate(src.Code, destCode, 1);
                }
				exc.Calculate(src);
			}
            // The code is switched to the destination after any calculation, so Calculate still
            // sees the source code.
            if (src != null)
            {
                src.Code = destCode;
            }
			return src;
		}
        #endregion

        #region AorligAuditFile
        /// <summary>
        /// Picks an exporter by exact, case-sensitive output type: "XAF" or "XBRL". Any other type
        /// returns false without writing.
        /// </summary>
        public bool MaakAuditFile(string fileName, int boekjaar, string outputType)
        {
            IO.Export.AuditFileBase bfi = null;
            switch (outputType)
            {
                case "XAF":
                    bfi = new IO.Export.XAF(this.BusinessLayer, this);
                    break;
                case "XBRL":
                    bfi = new IO.Export.XBRLGL(this.BusinessLayer, this);
                    break;
            }
            if (bfi != null)
                return bfi.MaakAuditFile(fileName, boekjaar);
            return false;
        }
        /// <summary>
        /// Creates a report for one financial year.
        /// </summary>
        public bool MaakRapportage(string fileName, int boekjaar, string outputType)
        {
            IO.Export.NT.NTBase bfi = null;
            // An NT8 exporter is used for financial years up to and including the limit in these
            // checks. Later years have no exporter and return false.
            if (boekjaar == 2014)
            {
                bfi = new IO.Export.NT.NT8(this.BusinessLayer,this);
            }
            else if (boekjaar < 2014)
            {
                bfi = new IO.Export.NT.NT8(this.BusinessLayer, this);
            }
            // Only output type "OB" produces output, through the Omzetbelasting export.
            if (outputType == "OB" && bfi != null)
                return bfi.Omzetbelasting(fileName, boekjaar,false,null,null);
            return false;
        }
        /// <summary>
        /// True when either the account or the counter account of the mutation is of type KBG.
        /// </summary>
        private bool CheckAdd(Entities.Mutatie m)
        {
            if (m.Rek.Type == RekeningkaartType.KBG)
                return true;
            if (m.Tgr.Type == RekeningkaartType.KBG)
                return true;
            return false;
        }
        #endregion

        #region Backup
        /// <summary>
        /// Returns the data layer's table names, which callers can pick from for SimpleBackup.
        /// </summary>
        public StringCollection Tables()
        {
            return this.dlAdmin.Tables();
        }
        /// <summary>
        /// Writes the given fields to a backup file through the data layer.
        /// </summary>
        public void SimpleBackup(string fileName, StringCollection fields)
        {
            this.dlAdmin.SimpleBackup(fileName, fields);
        }
        #endregion

        #region Repo
        /// <summary>
        /// Asks the repository service for its accounts; a network failure yields an empty accounts
        /// document.
        /// </summary>
        public Xml.Document GetAccountsXml()
        {
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();
            try
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                return new Xml.Document(this.Ws.GetAccounts());
            }
            catch (WebException)
            {
                return new Xml.Document("<accounts/>");
            }
        }



        /// <summary>
        /// Verleen toegang tot een folder voor een pincode.
        /// </summary>
        /// <param name="dirName"></param>
        /// <param name="volgNr"></param>
        /// <param name="pin"></param>
        /// <param name="access"></param>
        /// <returns></returns>
        public bool SetFolderAccess(string dirName, string volgNr, string pin, string access)
        {
            // Grants a pin access to a repository folder after stripping the prefix. Unlike file
            // calls, it sends no pins, only the installation ID. A network failure returns false.
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();
            try
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                dirName = dirName.Replace("repo.files://","");
               return this.Ws.SetPermissions(this.RenterelID, dirName, volgNr, pin, access);
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Verwijder toegang tot een folder voor een of meerdere pincodes.
        /// </summary>
        /// <param name="dirName"></param>
        /// <param name="volgNrs"></param>
        /// <returns></returns>
        public bool RemoveFolderAccess(string dirName, StringCollection volgNrs)
        {
            // Revokes access for each listed sequence number in one service call; a network
            // failure returns false.
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();
            try
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                dirName = dirName.Replace("repo.files://", "");
                return this.Ws.RemovePermissions(this.RenterelID, dirName, volgNrs.ToArray());
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the pins with access to a repository folder; a network failure yields an empty
        /// pins document.
        /// </summary>
        public Xml.Document GetPins(string dirName)
        {
            if (this.Ws == null)
                this.Ws = new RenterelRepository.WebService();
            try
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                dirName = dirName.Replace("repo.files://", "");
                return new Xml.Document(this.Ws.GetPins(this.RenterelID, dirName));
            }
            catch (WebException)
            {
                return new Xml.Document("<pins/>");
            }
        }
        /// <summary>
        /// Installation ID sent to the repository service, taken from the master layer's AppVolgNr
        /// as text.
        /// </summary>
        public string RenterelID
        {
            get
            {
                return BusinessLayer.Master.AppVolgNr().ToString();
            }
        }
        /// <summary>
        /// Een string met de bekende pincodes. Scheidingsteken |, key/value gescheiden door /
        /// </summary>
        public string Pins
        {
            get
            {
                // een tekst met de bekende pincodes. Scheidingsteken |,
                // key/value
                Xml.Document xd = new Xml.Document();


                // The "pins" setting holds XML; unparsable XML is treated as having no pins,
                // giving an empty string.
                try
                {
                    xd.LoadXml(this.Settings.GetSetting("pins"));
                }
                catch (System.Xml.XmlException)
                {
                    xd = new Xml.Document("<pins/>");
                }

                
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Each pin node adds "volgnr/pin|". For example, two nodes give "1/A|2/B" once the
                // trailing bar is trimmed.
                NodeList nl = xd.Root.SelectNodes("pin");
                if (nl.Count > 0)
                {
                    foreach (Node n in nl)
                    {
                        string volgnr = n.GetText("volgnr");
                        string pin = n.GetText("pin");
                        sb.Append(volgnr);
                        sb.Append("/");
                        sb.Append(pin);
                        sb.Append("|");
                    }
                }

                return sb.ToString().TrimEnd("|".ToCharArray());
            }
        }
        #endregion

        #region Image
        /// <param name="fn">An image filename that can contain relative paths</param>
        /// <param name="t"></param>
        /// <returns></returns>
        public string GetImageFileName(string fn, Entities.Template t)
        {
            return this.GetImageFileName(fn, t, false);
        }

        /// <param name="fn">An image filename that can contain relative paths</param>
        /// <param name="t"></param>
        /// <param name="addID"></param>
        /// <returns></returns>
        public string GetImageFileName(string fn, Entities.Template t,bool addID)
        {
            // Resolves a relative image name against the template's location. Absolute names are
            // returned unchanged.
            string rfn = fn;
            if (MelriNor.Misc.IsPathRelative(fn))
            {
                string source = t.Source;
                
                string tfn = this.GetFileName(source);				
				if (tfn.StartsWith("DB.",System.StringComparison.OrdinalIgnoreCase))
				{
					int pos = tfn.LastIndexOf("\\",System.StringComparison.OrdinalIgnoreCase);
					if (pos>0)
					{
						tfn = tfn.Substring(0,pos+1);
					}
					else
					{
                        pos = tfn.IndexOf("://", System.StringComparison.OrdinalIgnoreCase);
						if (pos>0)
						{
							tfn = tfn.Substring(0,pos + 3);
						}
					}
					return tfn + fn;
				}
				else
				{
					// File templates look next to the template first, then in the administration
					// directory, then in the data directory. Each fallback is tried only when the
					// previous candidate does not exist, and the last is returned without
					// checking.
					System.IO.FileInfo ft = new System.IO.FileInfo(tfn.Replace("file://",""));
					rfn = MelriNor.Misc.AddBS(ft.Directory.FullName) + fn;
					if (!System.IO.File.Exists(rfn))
					{
						if (this.AdministratieInfo.SpecialPath.AdministratieDirectory!=null)
							rfn = MelriNor.Misc.AddBS(this.AdministratieInfo.SpecialPath.AdministratieDirectory) + fn;
						if (!System.IO.File.Exists(rfn))
							rfn = MelriNor.Misc.AddBS(BusinessLayer.DataDirectory) + fn;
					}
					if (addID)
						rfn = "file://" + rfn;
				}
            }
            return rfn;
        }

        #region Mutaties
        public void StartServiceImport(string fileName, bool truncate)
        {
            // The table name is the file name without ".txt". For example, "C:\imp\files.txt"
            // gives "files", which goes to the file table; any other name goes to the mutation
            // layer under that name.
            string shortName = new System.IO.FileInfo(fileName).Name.Replace(".txt", "");
            RawTable table = CreateRawTable(fileName);
            if (shortName == "files")
            {
                this.dlAdmin.Files.InsertAllRaw(table, shortName, truncate);                
            }
            else
            {
                this.dlAdmin.Mutatie.InsertAllRaw(table, shortName, truncate);                
            }
            
        }

        /// <summary>
        /// Lees een tab-gescheiden bestand: de eerste regel bevat de veldnamen,
        /// de tweede regel de veldtypes en de overige regels de waarden.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected RawTable CreateRawTable(string fileName)
        {
            // Every line is split on tabs. The first line holds the field names, the second the
            // field types, and each later line one row of values.
            RawTable table = new RawTable();
            List<List<object>> rows = new List<List<object>>();
            table.Rows = rows;
            using (StreamReader sr = new StreamReader(fileName))
            {
                int lineNr = 0;
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    if (lineNr == 0)
                    {
                        table.FieldNames = new List<string>();
                        foreach (string fieldName in line.Split("\t".ToCharArray()))
                        {
                            table.FieldNames.Add(fieldName);
                        }
                    }
                    else if (lineNr == 1)
                    {
                        table.FieldTypes = new List<string>();
                        foreach (string fieldType in line.Split("\t".ToCharArray()))
                        {
                            table.FieldTypes.Add(fieldType);
                        }
                    }
                    else
                    {
                        List<object> row = new List<object>();
                        int column = 0;
                        foreach (string value in line.Split("\t".ToCharArray()))
                        {
                            // Values are matched to types by position, so a data line with more
                            // values than the type line throws when its extra column is reached.
                            string fieldType = table.FieldTypes[column].ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            // String and byte[] values lose surrounding double quotes but keep
                            // other whitespace; every other type is trimmed of whitespace instead.
                            if (fieldType == "string" || fieldType == "byte[]")
                            {
                                row.Add(value.TrimStart("\"".ToCharArray()).TrimEnd("\"".ToCharArray()));
                            }
                            else
                            {
                                row.Add(value.Trim());
                            }
                            column++;
                        }
                        rows.Add(row);
                    }
                    lineNr++;
                }
            }
            return table;
        }
        #endregion

        /// <summary>
        /// Maak een copie van de administratie database op een andere plek
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="ai"></param>
        /// <returns></returns>
        public bool CopyAdministratie(string filePath, Entities.AdministratieInfo ai)
        {
            string name = this.ExtractFileName(filePath);

            string dest = "repo.files://" + this.RenterelID + @"\" + name;


            // Metadata marks the copy as type "administratie", which IsType later matches for
            // "db3" patterns. Its display name and description carry the current local time, so
            // repeated backups can be told apart.
            Xml.Document d=new Xml.Document("<metadata/>");
            if (ai.Naam.Length>0)
            {
                d.Root.AppendChild("dispname",ai.Naam + " (" + System.DateTime.Now.ToString() + ")");
            }
            else
            {
                d.Root.AppendChild("dispname",name + " (" + System.DateTime.Now.ToString() + ")");
            }
            d.Root.AppendChild("type","administratie");
            d.Root.AppendChild("desc","Back-up van " + ai.Naam + " (" + System.DateTime.Now.ToString() + ")");

            return this.CopyFile(filePath, dest, d.OuterXml);
        }

        /// <summary>
        /// Maak een kopie van een template om op een andere plek te 
        /// zetten. 
        /// </summary>
        /// <param name="targetPath"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool CopyTemplate(string filePath, string targetPath, Entities.Template t)
        {
            // Copies a template file to the target, tagged as type "template" so IsType matches it
            // for "xml" patterns. The display name falls back to the file name when the template
            // has no name.
            string name = this.ExtractFileName(filePath);
            Xml.Document d=new Xml.Document("<metadata/>");
            if (t.Naam.Length>0)
            {
                d.Root.AppendChild("dispname", t.Naam);
            }
            else
            {
                d.Root.AppendChild("dispname",name);
            }
            
            
            d.Root.AppendChild("type","template");
            d.Root.AppendChild("desc", t.Naam);

            return this.CopyFile(filePath, targetPath, d.OuterXml);
        }
        /// <summary>
        /// Extraheer de bestandsnaam uit het bestandspad
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string ExtractFileName(string filePath)
        {
            if (filePath.StartsWith("file://", System.StringComparison.OrdinalIgnoreCase))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath.Replace("file://", ""));
                if (fi.Exists)
                {
                    return fi.Name;
                }
            }
            else if (filePath.StartsWith("db.", System.StringComparison.OrdinalIgnoreCase))
            {
                if (filePath.StartsWith("db.admin://", System.StringComparison.OrdinalIgnoreCase))
                {
                    return filePath.Replace("DB.admin://", "");
                }
                if (filePath.StartsWith("db.master://", System.StringComparison.OrdinalIgnoreCase))
                {
                    return filePath.Replace("DB.master://", "");
                }
            }
            // Any other form is returned as given.
            return filePath;
        }

        /// <summary>
        /// Checks write access to a folder. Non-repository folders always report true. Repository
        /// folders report false for "repo.common" or when the repository is not online; otherwise
        /// the service is asked about "rw" access for the folder without its prefix and trailing
        /// backslash.
        /// </summary>
        public bool GetPermission(string folder)
        {
            
            if (folder.StartsWith("repo.", System.StringComparison.OrdinalIgnoreCase))
            {
                if (this.Ws == null)
                    this.Ws = new RenterelRepository.WebService();
                if (!folder.StartsWith("repo.common",System.StringComparison.OrdinalIgnoreCase) && this.RepoOnline() == RepoStatus.Online)
                {
                    folder = folder.Replace("repo.files://", "");
                    if (folder.EndsWith("\\", System.StringComparison.OrdinalIgnoreCase))
                    {
                        folder = folder.TrimEnd("\\".ToCharArray());
                    }
                    return this.Ws.TestAccess(this.Pins, this.RenterelID, "rw", folder);
                }
                return false;
            }
            return true;
        }
        #endregion
    }
}
