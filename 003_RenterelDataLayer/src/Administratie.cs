/*
 * Defines an abstract base for an administration database. It owns one database connection and a
 * set of public table objects, and it leaves the actual setup, checks and upgrades to derived
 * classes. The constructor calls the abstract SetDatabase and then SetTables, always in that
 * order. The shared database field then serves the concrete helpers: index creation, purging
 * soft-deleted rows, connection control, the zip backup, feedback wiring and logging. Dispose
 * releases that database, and the finalizer deliberately leaves it alone.
 */
#region Using Directives

using System;
using MelriNor;
using MelriNor.Data;
using System.IO;
using CommonTypes;
using Renterel.DataLayer.Tables;
using CommonTypes.Log;
using CommonTypes.Interfaces;

#endregion

namespace Renterel.DataLayer
{
    /// <summary>
    /// Derived classes supply the connection, the tables and the version logic; this class only
    /// orchestrates calls over them.
    /// </summary>
    public abstract class Administratie: IDisposable
    {
        #region Variables

        /// <summary>
        /// Every instance helper here dereferences this field without a null check, except Dispose,
        /// so SetDatabase has to assign it.
        /// </summary>
        internal Database database;

        /// <summary>
        /// CleanDeleted and SimpleBackup use several of these public table fields directly, so they
        /// must be assigned before those methods are called.
        /// </summary>
        public ShopDataTable ShopData;
        public AdminSettingsTable Settings;
        public BoekjaarTable Boekjaar;
        public BTWGroepTable BTWGroep;
        public MutatieTable Mutatie;
        public RapportTable Rapport;
        public RekeningkaartTable Rekeningschema;
        public AdresTable Adres;
        public DebCredTable DebCred;
        public ArtikelTable Artikel;
        public FactuurTable Factuur;
        public FactuurRegelTable FactuurRegel;
        public Filesystem Files;
        public RenterelInstanceTable Instances;
        public DatabaseEventTable DBEvents;
        public ValutaTable Valuta;
        public ExchangeRateTable ExchangeRate;

        public CriteriaTable Criteria;
        public BankSettingsTable BankSettings;

        /// <summary>
        /// Stays NoDB until a derived class assigns another result.
        /// </summary>
        public CheckAdminInfoResult Status = CheckAdminInfoResult.NoDB;

        #endregion

        #region Database

        protected int RequiredDatabaseVersion = 1;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// These hooks are virtual calls made from the base constructor, so the derived overrides
        /// run before the derived constructor body. Any state set in that body is not yet available
        /// to them.
        /// </summary>
        protected Administratie(string connectionString, ILog log, int commandTimeout)
        {
            SetDatabase(connectionString, log, commandTimeout);
            SetTables();
        }

        /// <summary>
        /// Passing false means the finalizer never touches the managed database object, which may
        /// already have been finalized itself.
        /// </summary>
        ~Administratie()
        {
            Dispose(false);
        }

        #endregion

        #region Database SetDatabase

        /// <summary>
        /// Must assign the database field; the whole base class depends on it.
        /// </summary>
        protected abstract void SetDatabase(string connectionString, ILog log, int commandTimeout);

        #endregion

        #region Database SetTables

        /// <summary>
        /// Runs after SetDatabase, so table objects created here can use the database that was just
        /// assigned.
        /// </summary>
        protected abstract void SetTables();

        #endregion

        #region Database CheckDatabaseIntergrity()

        public abstract bool CheckDatabaseIntergrity();

        #endregion Database Check

        #region Database CheckDatabaseVersion()

        public abstract AdminVersionCheck CheckDatabaseVersion();

        #endregion CheckDatabaseVersion()

        #region Database TableExists()

        public abstract bool TableExists(string tableName);

        #endregion Database Check

        #region Database UpdateDatabase()

        /// <summary>
        /// Receives a required and a current version number and reports the outcome as an
        /// AdminVersionCheck.
        /// </summary>
        protected abstract AdminVersionCheck UpdateDatabase(int required, int current);
        #endregion

        #region Database UpdateIndexes()

        /// <summary>
        /// Issues one CreateIndex call per table and column pair, in a fixed list. Derived classes
        /// can override this to add or change indexes.
        /// </summary>
        public virtual void UpdateIndexes(bool fixDB)
        {
            this.database.CreateIndex("adres", "deleted");
            this.database.CreateIndex("adres", "id");

            this.database.CreateIndex("arproinstance", "guid");
            this.database.CreateIndex("arproinstance", "id");

            this.database.CreateIndex("artikel", "deleted");
            this.database.CreateIndex("artikel", "id");
            this.database.CreateIndex("artikel", "nummer");
            this.database.CreateIndex("artikel", "zoekcode");

            this.database.CreateIndex("boekjaar", "deleted");
            this.database.CreateIndex("boekjaar", "jaar");

            this.database.CreateIndex("btwgroep", "code");
            this.database.CreateIndex("btwgroep", "deleted");

            this.database.CreateIndex("debcred", "code");
            this.database.CreateIndex("debcred", "deleted");
            this.database.CreateIndex("debcred", "id");
            this.database.CreateIndex("debcred", "type");
            this.database.CreateIndex("debcred", "zoekcode");

            this.database.CreateIndex("factuur", "deleted");
            this.database.CreateIndex("factuur", "id");
            this.database.CreateIndex("factuur", "type");
            this.database.CreateIndex("factuur", "nummer");

            this.database.CreateIndex("factuurregel", "factuurid");
            this.database.CreateIndex("factuurregel", "id");
            this.database.CreateIndex("factuurregel", "rank");

            this.database.CreateIndex("files", "directory");
            this.database.CreateIndex("files", "filename");
            this.database.CreateIndex("files", "npart");

            this.database.CreateIndex("mutatie", "boekjaar");
            this.database.CreateIndex("mutatie", "boeknr");
            this.database.CreateIndex("mutatie", "btw");
            this.database.CreateIndex("mutatie", "datum");
            this.database.CreateIndex("mutatie", "deleted");
            this.database.CreateIndex("mutatie", "guid");
            this.database.CreateIndex("mutatie", "maand");
            this.database.CreateIndex("mutatie", "openingsbalans");
            this.database.CreateIndex("mutatie", "parentid");
            this.database.CreateIndex("mutatie", "rek");
            this.database.CreateIndex("mutatie", "tgr");
            this.database.CreateIndex("mutatie", "type");
            this.database.CreateIndex("mutatie", "week");
            this.database.CreateIndex("mutatie", "parentid");
            this.database.CreateIndex("mutatie", "created");
            this.database.CreateIndex("mutatie", "btwcode");

            this.database.CreateIndex("rapport", "code");
            this.database.CreateIndex("rapport", "deleted");

            this.database.CreateIndex("rapportlink", "code");
            this.database.CreateIndex("rapportlink", "rapportid");
            this.database.CreateIndex("rapportlink", "type");

            this.database.CreateIndex("rekeningkaart_subrekeningkaart", "rekid");
            this.database.CreateIndex("rekeningkaart_subrekeningkaart", "subrekid");

            this.database.CreateIndex("rekeningschema", "code");
            this.database.CreateIndex("rekeningschema", "deleted");
            this.database.CreateIndex("rekeningschema", "id");
            this.database.CreateIndex("rekeningschema", "parentid");
            this.database.CreateIndex("rekeningschema", "type");
            this.database.CreateIndex("rekeningschema", "btwcode");

            this.database.CreateIndex("databaseevent", "id");
            this.database.CreateIndex("databaseevent", "guid");

            this.database.CreateIndex("shopdata", "id");
            this.database.CreateIndex("shopdata", "cboid");
            this.database.CreateIndex("shopdata", "status");
            this.database.CreateIndex("shopdata", "debcode");

            // In this class CompactDatabase is empty, so fixDB only has an effect when a derived
            // class overrides that method.
            if (fixDB)
            {
                CompactDatabase();
            }
        }

        #endregion

        #region Database DatabaseTester()

        public abstract bool TestDatabase();

        #endregion

        #region Database Tables()

        public abstract StringCollection Tables();

        #endregion

        #region Database Clean()

        /// <summary>
        /// Purges eleven of the table objects and then compacts the database. FactuurRegel,
        /// ShopData, Files, Instances, DBEvents, Criteria and BankSettings are not purged here.
        /// </summary>
        public void CleanDeleted()
        {
            this.Boekjaar.Purge();
            this.BTWGroep.Purge();
            this.Mutatie.Purge();
            this.Rapport.Purge();
            this.Rekeningschema.Purge();
            this.Adres.Purge();
            this.DebCred.Purge();
            this.Artikel.Purge();
            this.Factuur.Purge();
            this.Valuta.Purge();
            this.ExchangeRate.Purge();

            // Compacting runs after all the purges, so it sees the database with the deleted rows
            // already gone.
            this.CompactDatabase();
        }

        #endregion

        #region Database OpenConnection/CloseConnection

        /// <summary>
        /// Both connection methods pass straight through to the database object, with no state kept
        /// here.
        /// </summary>
        public void OpenConnection()
        {
            this.database.OpenConnection();
        }

        public void CloseConnection()
        {
            this.database.CloseConnection();
        }

        #endregion

        #region Database CompactDatabase()

        /// <summary>
        /// Default does nothing; derived classes override it to shrink the database when
        /// CleanDeleted runs or UpdateIndexes is called with fixDB set.
        /// </summary>
        protected virtual void CompactDatabase()
        {
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the database once and suppresses finalization, so the finalizer will not run
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The database is released only on the explicit Dispose path, and only if SetDatabase
            // actually assigned it.
            if (disposing && this.database != null)
            {
                this.database.Dispose();
            }
        }

        #endregion

        #region Database DBLog()

        /// <summary>
        /// Writes nothing when the log or its DlLog writer is null, so callers can pass a null log.
        /// </summary>
        public static void WriteDBLog(ILog log, string line)
        {
            if (log != null)
            {
                if (log.DlLog != null)
                {
                    log.DlLog.Write(line);
                }
            }
        }

        #endregion Database DBLog()

        #region Database DBErrorLog()

        /// <summary>
        /// Same null handling as WriteDBLog, but writes to the ErrorLog writer.
        /// </summary>
        public static void WriteErrorLog(ILog log, string line)
        {
            if (log != null)
            {
                if (log.ErrorLog != null)
                {
                    log.ErrorLog.Write(line);
                }
            }
        }

        #endregion Database DBErrorLog()

        #region Test

        /// <summary>
        /// Measures the wall-clock time around one raw SQL execution. For example, 1.5 seconds
        /// becomes "time: 1.5s", and the decimal separator follows the current culture. An
        /// exception from ExecRaw propagates before any time is returned.
        /// </summary>
        public string Test(string sql)
        {
            DateTime t1 = DateTime.Now;
            this.database.ExecRaw(sql);

            TimeSpan ts = DateTime.Now - t1;
            return "time: " + ts.TotalSeconds.ToString() + "s";
        }

        #endregion

        #region SimpleBackup

        public void SimpleBackup(string outputFileName, StringCollection tables)
        {
            // A random name under the system temp path gives each backup its own working
            // directory.
            string tempPath = Path.GetRandomFileName();
            string tempDir = Misc.AddBS(Path.GetTempPath()) + tempPath;
            Directory.CreateDirectory(tempDir);

            StringCollection files = new StringCollection();
            // Writes one text file per requested table. For example, table "adres" becomes
            // tempDir\adres.txt. An empty collection produces a zip with no files.
            foreach (string table in tables)
            {
                // Prevent timeouts when exporting large tables
                this.database.SetProgressFeedbackAction(99999, "Tabel: " + table);

                string fileName = Misc.AddBS(tempDir) + table + ".txt";
                // The Mutatie table object is used only for its SelectAllRaw helper, which takes
                // the table name, so any table name can be exported this way.
                this.Mutatie.SelectAllRaw(table).WriteToFile(fileName);
                files.Add(fileName);
            }

            // FileMode.Create overwrites an existing file with the same output name.
            using (FileStream fs = new FileStream(outputFileName, FileMode.Create, FileAccess.Write))
            {
                Compression.ZipTo(files, fs);
            }

            // Deletes the temp files and directory recursively. If anything above throws, this
            // step is skipped and the temp directory stays on disk.
            Directory.Delete(tempDir, true);
        }
        #endregion

        #region SetFeedbackHandler

        /// <summary>
        /// Forwards the handler to the database, which also receives the per-table progress
        /// messages during SimpleBackup.
        /// </summary>
        public void SetFeedbackHandler(IFeedback iFeedback)
        {
            this.database.SetFeedbackHandler(iFeedback);
        }

        #endregion

        #region Database UpdateDatabase

        /// <summary>
        /// Logs only when the database carries a log object. For example, version 3 gives "DB
        /// Update error. Version: 3, Message: ..." followed by the exception message.
        /// </summary>
        protected void WriteDBUpdateException(int currentVersion, Exception ex)
        {
            if (this.database.logs != null)
            {
                WriteErrorLog(this.database.logs, "DB Update error. Version: " + currentVersion + ", Message: " + ex.Message);
            }
        }

        #endregion
    }
}
