/*
 * Opens, checks and creates SQLite administratie files and upgrades their schema. The static
 * CreateDL works out the file path from an AdministratieInfo, rejects missing, read-only, locked
 * or unrecognised files, test-opens the database and records the outcome in adminInfo.CheckResult.
 * CheckAdminInfo runs CreateDL only to get that result, and CreateEmptyAdministratie copies a
 * template file into place. An instance sets up a SQLite Database and one table object per entity
 * through SetDatabase and SetTables. CheckDatabaseVersion reads dbversion from the settings table
 * and has UpdateDatabase apply every numbered step above it, storing the new number after each
 * step.
 */
using System;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables.SQLite;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Exceptions;

using MelriNor;

namespace Renterel.DataLayer.SQLite
{
    /// <summary>
    /// SQLite side of the base Administratie: the base receives a connection string and log, and
    /// this class supplies the Database wrapper, the table objects and the schema steps. CreateDL
    /// is the checked way to get an instance, since it validates the file before calling the
    /// constructor.
    /// </summary>
    public class Administratie: Renterel.DataLayer.Administratie
    {
        #region static methods

		/// <summary>
		/// Every failure returns null and records the reason in adminInfo.CheckResult, so callers
		/// need to read CheckResult and not only test the return value. A non-null result can still
		/// carry NoRenterel: the file opened as SQLite but the core tables are missing. The
		/// returned instance's connection has been closed again. adminInfo also receives FullPath,
		/// LastFQPath, the SpecialPath's AdministratieDirectory and, after a SQLite error,
		/// LastException.
		/// </summary>
		public static Administratie CreateDL(AdministratieInfo adminInfo,CommonTypes.Log.ILog log)
		{
            string fullPath;
            // DBNaam goes through SpecialPath.Translate when a SpecialPath is set, and the result
            // can still be a relative path.
            fullPath = adminInfo.DBNaam;
            if (adminInfo.SpecialPath != null)
                fullPath = adminInfo.SpecialPath.Translate(fullPath);
            // A relative result is placed under SpecialPath.DataDirectory. Leading backslashes are
            // trimmed first, so a name such as \sub\a.db3 becomes sub\a.db3 before it is appended.
            // When there is no SpecialPath, a RenterelException is thrown outside any try block
            // and reaches the caller; CheckAdminInfo catches it.
            if (Misc.IsPathRelative(fullPath))
            {
                if (adminInfo.SpecialPath == null)
                    throw new RenterelException("Special path bestaat niet");
                fullPath = Misc.AddBS(adminInfo.SpecialPath.DataDirectory) + fullPath.TrimStart("\\".ToCharArray());
            }

			FileInfo file;
			// The FileInfo constructor validates the path string, so an invalid or over-long path
			// throws here and is reported as NoAccess instead of propagating. FullPath is stored
			// only once the constructor has succeeded.
			try
			{
                file = new FileInfo(fullPath);	// sometimes exception in system library
                adminInfo.FullPath = fullPath;
            }
			catch(Exception)
			{
				adminInfo.CheckResult=CheckAdminInfoResult.NoAccess;
				return null;
			}
			
			if(file==null)
			{
				adminInfo.CheckResult=CheckAdminInfoResult.NoAccess;
				return null;
			}
			// The checks stop at the first failure, and each maps to its own CheckResult: a
			// missing file gives NotFound and a set read-only attribute gives ReadOnly. Both are
			// decided before any SQLite open is attempted.
			if(!file.Exists)
			{
				adminInfo.CheckResult=CheckAdminInfoResult.NotFound;
				return null;
			}
			if(file.IsReadOnly)
			{
				adminInfo.CheckResult=CheckAdminInfoResult.ReadOnly;
				return null;
			}
			
			// IsFileLocked probes the file with read-write access and read-write sharing. A true
			// result becomes FileLocked and no connection is attempted.
			if(IsFileLocked(fullPath))
			{
				adminInfo.CheckResult=CheckAdminInfoResult.FileLocked;
				return null;
			}

            // Database.CheckMagicString examines the file before SQLite opens it. A file that
            // fails is reported as NoAccess, the same code used when the path cannot be read.
            if (!Database.CheckMagicString(fullPath))
            {
                adminInfo.CheckResult = CheckAdminInfoResult.NoAccess;
                return null;
            }

			// dl is declared outside the try so that the catch can dispose an instance that was
			// constructed but then failed to open or test.
			Administratie dl = null;
			try
			{
                // The connection string selects SQLite format 3 with UTF-16 text encoding. Paths
                // that start with two backslashes take a separate branch that builds the Data
                // Source value differently.
                if (fullPath.StartsWith(@"\\"))
                    dl = new Administratie(@"Data Source=\\" + fullPath + @"; Version=3; UseUTF16Encoding=True;", log);
                else
                    dl = new Administratie(@"Data Source=" + fullPath + @"; Version=3; UseUTF16Encoding=True;", log);

                // These adminInfo fields are written before the connection opens, so they hold the
                // resolved path even if OpenConnection or TestDatabase throws later. CheckResult
                // is set to OK here and is corrected below or in the catch.
                adminInfo.SpecialPath.AdministratieDirectory = file.DirectoryName;
                adminInfo.LastFQPath = fullPath;
				adminInfo.CheckResult=CheckAdminInfoResult.OK;
				// The connection stays open only long enough to run TestDatabase and is closed
				// before the instance is returned.
				dl.OpenConnection();
				bool status = dl.TestDatabase();
				dl.CloseConnection();
				// A false TestDatabase result marks the file NoRenterel, but the instance is still
				// returned. Each earlier failure in this method returns null instead.
				if(status == false)
				{ 
					adminInfo.CheckResult=CheckAdminInfoResult.NoRenterel;
				}
				else
				{
					adminInfo.CheckResult = CheckAdminInfoResult.OK;
				}
				return dl;
			}
			catch(SQLiteException e)
			{
				// Only SQLiteException is caught here. Other exception types from the constructor,
				// OpenConnection or TestDatabase propagate to the caller, and CheckAdminInfo is
				// the wrapper that catches them. The exception is kept in LastException.
				adminInfo.LastException=e;
				// The SQLite result code is mapped to a CheckResult. Busy, Locked and Protocol are
				// SQLite's locking-related codes and give FileLocked. ReadOnly maps to ReadOnly.
				// Every other code, listed or not, ends as NoAccess.
				switch(e.ResultCode)
				{
					case SQLiteErrorCode.Busy: 
					case SQLiteErrorCode.Locked: 
                    case SQLiteErrorCode.Protocol:
                        adminInfo.CheckResult = CheckAdminInfoResult.FileLocked;
						break; 
					case SQLiteErrorCode.ReadOnly: 
						adminInfo.CheckResult = CheckAdminInfoResult.ReadOnly;
						break; 
					case SQLiteErrorCode.Perm: 
                        adminInfo.CheckResult = CheckAdminInfoResult.NoAccess;
						break; 
					case SQLiteErrorCode.Error: 
                    case SQLiteErrorCode.Corrupt: 
                    case SQLiteErrorCode.CantOpen: 
                    case SQLiteErrorCode.NotADb:					
                        adminInfo.CheckResult = CheckAdminInfoResult.NoAccess;
						break; 
					default: 
						adminInfo.CheckResult = CheckAdminInfoResult.NoAccess;
						break; 
				}
                // The message is written only when both the log and its DlLog writer are present,
                // because either may be null.
                if (log != null && log.DlLog != null)
                    log.DlLog.Write("Fout in CreateDL, " + e.Message);
                // Disposing here releases an instance that was constructed but failed to open or
                // test, and null is returned as on the other failure paths.
                if (dl != null)
                    dl.Dispose();
                return null;
			}
		}

        /// <summary>
        /// Creates a new administratie by copying a template database file to the resolved path.
        /// Returns true on success. Returns false when the target is an existing directory, has no
        /// parent directory, or when any step throws; a thrown exception is logged and stored in
        /// adminInfo.LastException. The path is resolved as in CreateDL, except that a relative
        /// path with no SpecialPath throws ArgumentException, which is outside the try and reaches
        /// the caller.
        /// </summary>
        public static bool CreateEmptyAdministratie(AdministratieInfo adminInfo, CommonTypes.Log.ILog log)
		{	// create new administratie file
            string fullPath;
            fullPath = adminInfo.DBNaam;
            if (adminInfo.SpecialPath != null)
                fullPath = adminInfo.SpecialPath.Translate(fullPath);
            if (Misc.IsPathRelative(fullPath))
            {
                if (adminInfo.SpecialPath == null)
                    throw new ArgumentException("Special path bestaat niet");
                fullPath = Misc.AddBS(adminInfo.SpecialPath.DataDirectory) + fullPath.TrimStart("\\".ToCharArray());
            }

            try
            {
                // A directory already at the target path makes the copy impossible, so false is
                // returned before anything on disk is changed.
                DirectoryInfo di = new DirectoryInfo(fullPath);
                if (di.Exists)
                    return false;

                FileInfo fi = new FileInfo(fullPath);
                // Directory is null when the path has no parent, as for a root path.
                // DirectoryInfo.Create builds any missing intermediate folders as well as the
                // final one.
                DirectoryInfo destDir = fi.Directory;
                if (destDir==null)
                    return false;
                if (!destDir.Exists)
                {
                    destDir.Create();
                }

                // The template is at RenterelDirectory\\EmptyStructures\\Renterel.db3.
                System.IO.File.Copy(Misc.AddBS(Misc.AddBS(adminInfo.SpecialPath.RenterelDirectory) + "EmptyStructures") + "Renterel.db3", fullPath, true);
                // reset read only flag.
                FileInfo fi1 = new FileInfo(fullPath);
                // File.Copy carries the template's attributes over, so a read-only template would
                // produce a read-only administratie that CreateDL then rejects as ReadOnly.
                // Clearing the flag on the copy prevents that. The copy used overwrite set to
                // true, so an existing file at the target path is replaced.
                fi1.IsReadOnly = false;
                return true;
            }
            catch (Exception e)
            {
                // Any failure ends here and returns false, including a missing template, a folder
                // that cannot be created or a target that cannot be written.
                if (log != null && log.DlLog != null)
                    log.DlLog.Write("Fout in CreateEmptyAdministratie, " + e.Message);

                //error logging 
                adminInfo.LastException = e;
				return false;
			}
		}

		/// <summary>
		/// Validates an administratie by running the full CreateDL sequence and discarding the
		/// instance, so the returned value is exactly the CheckResult that CreateDL recorded.
		/// Exceptions CreateDL does not handle itself, such as the RenterelException for a relative
		/// path without a SpecialPath, are logged and stored in LastException. CheckResult then
		/// keeps whatever value it held before this call, which may come from an earlier check.
		/// </summary>
		public static CheckAdminInfoResult CheckAdminInfo(AdministratieInfo adminInfo,CommonTypes.Log.ILog log)
		{
			Administratie dl = null;
			try
			{
				dl = Administratie.CreateDL(adminInfo,log);
				// Even a successful check yields a live instance, so it is disposed straight away.
				if(dl!=null)
					dl.Dispose();
			}
			catch(Exception e)
			{
				// error logging
				adminInfo.LastException = e;
                if (log != null && log.DlLog != null)
                    log.DlLog.Write("Fout in CheckAdminInfo, " + e.Message);
            }
			return adminInfo.CheckResult;
		}

		/// <summary>
		/// Asks the shared IO helper about the file using ReadWrite access and ReadWrite sharing,
		/// and CreateDL treats a true answer as FileLocked. The answer reflects only the moment of
		/// the call. A lock taken afterwards surfaces as a SQLite Busy or Locked error, which
		/// CreateDL's catch also maps to FileLocked.
		/// </summary>
		public static bool IsFileLocked(string fileName)
		{
			return MelriNor.IO.IsFileLocked(fileName, FileAccess.ReadWrite, FileShare.ReadWrite);
		}

        #endregion
        #region ctors

        /// <summary>
        /// The base constructor receives the connection string, the log and the value 10 as its
        /// third argument. SetDatabase below takes the same three values, with the third named
        /// commandTimeout.
        /// </summary>
        public Administratie(string connectionString,CommonTypes.Log.ILog log):base(connectionString,log, 10)
        {
        }
        #endregion

        #region private virtual methods


        /// <summary>
        /// Builds the SQLite Database wrapper held in the database field. TableExists, ColumnExists
        /// and every upgrade step run their SQL through it, so it must be set before any of them is
        /// called.
        /// </summary>
        protected override void SetDatabase(string connectionString,CommonTypes.Log.ILog log, int commandTimeout)
        {
            this.database = new Database(connectionString, log,commandTimeout);
        }

        /// <summary>
        /// Creates one SQLite table object per entity, each given this administratie so it can
        /// reach the shared database. Files is the exception: it is handed the database field
        /// itself, so database must already be assigned when this runs, or it receives null.
        /// </summary>
        protected override void SetTables()
        {
            Boekjaar = new BoekjaarTableSQLite(this);

            BTWGroep = new BTWGroepTableSQLite(this);

            Mutatie = new MutatieTableSQLite(this);

            Rapport = new RapportTableSQLite(this);

            Rekeningschema = new RekeningkaartTableSQLite(this);

            DebCred = new DebCredTableSQLite(this);

            Adres = new AdresTableSQLite(this);

            Artikel = new ArtikelTableSQLite(this);

            Factuur = new FactuurTableSQLite(this);

            FactuurRegel = new FactuurRegelTableSQLite(this);

            Settings = new AdminSettingsTableSQLite(this);

            Files = new FilesystemSQLite(database);

			Instances = new RenterelInstanceTableSQLite(this);

			DBEvents = new DatabaseEventTableSQLite(this);

            Valuta = new ValutaTableSQLite(this);

            ExchangeRate = new ExchangeRateTableSQLite(this);

            Criteria = new CriteriaTableSQLite(this);

            BankSettings = new BankSettingsTableSQLite(this);

            ShopData = new ShopDataTableSQLite(this);
        }

        /// <summary>
        /// A file counts as an administratie only when the mutatie, keys and boekjaar tables all
        /// exist. The &amp;&amp; chain stops at the first missing table. TableExists matches
        /// case-insensitively, so a table named Mutatie also passes.
        /// </summary>
        public override bool TestDatabase()
        {
            if (TableExists("mutatie") && TableExists("keys") && TableExists("boekjaar"))
                return true;
            return false;
        }

        /// <summary>
        /// Reads the stored schema version from the settings row with key dbversion, brings the
        /// schema up to date through UpdateDatabase, and refreshes indexes unless the result is No.
        /// When the row is absent it is first inserted with '0', so each upgrade step's UPDATE of
        /// dbversion has a row to change and every step runs. Example: a stored value of '45' skips
        /// every step up to the one guarded by current &lt; 45 and runs from current &lt; 46
        /// onward.
        /// </summary>
        public override CommonTypes.AdminVersionCheck CheckDatabaseVersion()
        {
            CommonTypes.AdminVersionCheck status = CommonTypes.AdminVersionCheck.Check;
            // RequiredDatabaseVersion is set on the base before it is passed to UpdateDatabase as
            // the required argument.
            RequiredDatabaseVersion = 1;
            int ver = 0;
            object o = database.ExecuteScalarSql("SELECT [value] FROM [settings] WHERE [key] = 'dbversion';");
            if (o != null)
            {
                ver = Conversions.StringToInt(o.ToString());

                status = UpdateDatabase(RequiredDatabaseVersion, ver);
                if (status != CommonTypes.AdminVersionCheck.No)
                {
                    // Indexes are refreshed after any outcome other than No, and that includes
                    // Check.
                    UpdateIndexes(false);
                }
            }
            else
            {
                database.ExecuteNonQuerySql("INSERT INTO [settings] ([key],[value]) VALUES ('dbversion', '0');");
                ver = 0;
                status = UpdateDatabase(RequiredDatabaseVersion,ver);
                if (status != CommonTypes.AdminVersionCheck.No)
                {
                    UpdateIndexes(false);
                }
            }
            return status;
        }

        /// <summary>
        /// Looks the name up in sqlite_master, which lists the file's tables. UPPER on both sides
        /// makes the match case-insensitive, so TableExists("banksettings") finds a table created
        /// as BankSettings. SQLite's built-in UPPER folds only ASCII letters. The name passes
        /// through Database.EscapeString before it is placed in the SQL.
        /// </summary>
        public override bool TableExists(string tableName)
        {
            bool result = false;
            DataSet ds = database.ExecuteSql("SELECT [name] FROM [sqlite_master] WHERE [type]='table' AND UPPER([name]) = UPPER("
                + Database.EscapeString(tableName) + ");");
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    result = true;
                // When the query returns no DataSet the result stays false. The DataSet is
                // disposed once its rows have been counted.
                ds.Dispose();
            }
            return result;
        }

        public bool ColumnExists(string tableName, string colName)
        {
            bool result = false;
            DataSet ds = database.ExecuteSql("pragma table_info(" + Database.EscapeString(tableName) + ")");
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    // The loop keeps scanning after a match. result can only change from false to
                    // true, so later rows cannot undo a hit.
                    foreach (DataRow r in ds.Tables[0].Rows)
                    {
                        if (r["name"].ToString().ToUpper(CultureInfo.InvariantCulture) ==
                            colName.ToUpper(CultureInfo.InvariantCulture))
                            result = true;
                    }
                }
                ds.Dispose();
            }
            return result;
        }

        /// <summary>
        /// Gives each mutatie row a newly generated GUID when its guid is NULL or starts with eight
        /// zero digits and a dash. The UPDATE statements are gathered into one script and sent in
        /// batches; any remainder is sent after the loop. An empty result executes nothing. Upgrade
        /// step 19 calls this method once step 18 has added the column.
        /// </summary>
        protected void UpdateMutatieGuids()
        {
            DataSet ds = database.ExecuteSql("SELECT ID FROM [mutatie] WHERE [guid] IS NULL OR [guid] LIKE '00000000-%'");
            if (ds != null)
            {
                StringBuilder sql = new StringBuilder();
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // Each statement ends with a semicolon and a line break, so a whole batch
                        // runs as one script through ExecuteNonQuerySql. Every row is keyed on its
                        // id and gets its own Guid.NewGuid value.
                        sql.Append("UPDATE [mutatie] SET [guid]=" + Database.EscapeString(Guid.NewGuid().ToString()) + " WHERE [id]=" + ((int)row[0]).ToString() + ";\r\n");
                        // Flushing once the buffer passes 100000 characters keeps each script
                        // bounded however many rows need a GUID. A batch can exceed the limit by
                        // at most the length of the last statement added.
                        if (sql.Length > 100000)
                        {
                            database.ExecuteNonQuerySql(sql.ToString());
                            sql = new StringBuilder();
                        }
                    }
                    if (sql.Length > 0)
                        database.ExecuteNonQuerySql(sql.ToString());
                }
                ds.Dispose();
            }
        }

        /// <summary>
        /// Applies numbered schema steps in ascending order. Each step runs only when current is
        /// below its number; it makes its change, sets current to that number and writes it to the
        /// dbversion row straight away, so an interrupted run resumes after the last step that
        /// completed. Most steps check ColumnExists or TableExists first, so repeating one does no
        /// harm. A SQLiteException in a step is logged and sets status to No; current keeps its
        /// previous value, the later steps still run, and status stays No. Example: current 60 runs
        /// only the steps for 61 and 62.
        /// </summary>
        protected override CommonTypes.AdminVersionCheck UpdateDatabase(int required,int current)
        {
            // Within this method status is only ever Check or No. The guard at the start of each
            // step leaves a No from an earlier failure in place.
            CommonTypes.AdminVersionCheck status = CommonTypes.AdminVersionCheck.Check;
            if (current < 2)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // The ColumnExists guard skips a column that already exists. SQLite refuses to
                    // add a column twice, and the resulting SQLiteException would mark the whole
                    // upgrade No.
                    if (!ColumnExists("rapportlink", "code"))
                        database.ExecuteNonQuerySql("ALTER TABLE rapportlink ADD COLUMN [code] bigint;");
                    current = 2;
                    // The dbversion write is the last statement in the same try, so the stored
                    // version advances only when the step's earlier statements succeeded.
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    // current still holds the previous step's number here, unless the failure came
                    // from the dbversion write itself, in which case it already holds the new one.
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 3)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("rapport", "filters"))
                        database.ExecuteNonQuerySql("ALTER TABLE [rapport] ADD COLUMN [filters] VARCHAR NULL;");
                    if (!ColumnExists("rapport", "niettotaliseren"))
                        database.ExecuteNonQuerySql("ALTER TABLE [rapport] ADD COLUMN [niettotaliseren] int NULL;");
                    current = 3;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 4)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // The extra columns are checked one at a time, so a table that already has
                    // some of them receives only the missing ones. Step 28 continues the series up
                    // to extra10 and adds code.
                    if (!ColumnExists("debcred", "extra1"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD COLUMN [extra1] VARCHAR NULL;");
                    if (!ColumnExists("debcred", "extra2"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD COLUMN [extra2] VARCHAR NULL;");
                    if (!ColumnExists("debcred", "extra3"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD COLUMN [extra3] VARCHAR NULL;");
                    if (!ColumnExists("debcred", "extra4"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD COLUMN [extra4] VARCHAR NULL;");
                    if (!ColumnExists("debcred", "extra5"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD COLUMN [extra5] VARCHAR NULL;");
                    current = 4;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 5)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("factuur", "btwnummer"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [btwnummer] nchar(50) NULL;");
                    current = 5;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 6)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // SQLite does not enforce the length in nchar(3); the declared type only gives
                    // the column text affinity.
                    if (!ColumnExists("factuur", "valuta"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [valuta] nchar(3) NULL;");
                    current = 6;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 7)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("factuur", "totaalbtw"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [totaalbtw] money;");
                    if (!ColumnExists("factuur", "totaal"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [totaal] money;");
                    if (!ColumnExists("factuurregel", "regeltotaal"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuurregel] ADD COLUMN [regeltotaal] money");
                    if (!ColumnExists("factuurregel", "btwtotaal"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuurregel] ADD COLUMN [btwtotaal] money;");
                    if (!ColumnExists("factuurregel", "btwcode"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuurregel] ADD COLUMN [btwcode] bigint;");
                    current = 7;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 8)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("factuurregel", "btw"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuurregel] ADD COLUMN [btw] money;");
                    current = 8;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 9)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("factuurregel", "factuurid"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuurregel] ADD COLUMN [factuurid] int;");
                    current = 9;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 10)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("adres", "type"))
                        database.ExecuteNonQuerySql("ALTER TABLE [adres] ADD COLUMN [type] int;");
                    current = 10;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 11)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("factuur", "type"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [type] int;");
                    current = 11;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 12)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // Existing rapportlink rows get rank 0 only when the column has just been
                    // added, so repeating the step does not reset ranks set afterwards.
                    if (!ColumnExists("rapportlink", "rank"))
                    {
                        database.ExecuteNonQuerySql("ALTER TABLE [rapportlink] ADD COLUMN [rank] int;");
                        database.ExecuteNonQuerySql("UPDATE [rapportlink] SET [rank]=0;");
                    }
                    current = 12;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 13)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // doorgeboekt starts as a copy of factuurgeboekt for each existing factuur
                    // row, and the copy is made only when the column is first added.
                    if (!ColumnExists("factuur", "doorgeboekt"))
                    {
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [doorgeboekt] int;");
                        database.ExecuteNonQuerySql("UPDATE [factuur] SET [doorgeboekt] = [factuurgeboekt];");
                    }
                    current = 13;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 14)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("factuur", "extnummer"))
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [extnummer] int;");
                    current = 14;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // Step numbers are not contiguous: after 14 the next guard is current < 17, so a
            // database stored at 14, 15 or 16 runs this step next. The files table is created only
            // when it is absent.
            if (current < 17)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
					if(!TableExists("files"))
						database.ExecuteNonQuerySql("CREATE TABLE [files] ([directory] nchar(128), [filename] nchar(128), [created] datetime, [modified] datetime, [data] blob, [npart] int, [nparts] int, [length] int )");
                    current = 17;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 18)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
                    // guid is added as nchar(48), which has room for the 36-character text form
                    // that Guid.ToString produces. The next step fills it.
                    if (!ColumnExists("mutatie", "guid"))
						database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD COLUMN [guid] nchar(48);");
                    current = 18;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // The column is filled in its own step after the one that adds it, so the column is
            // sure to exist before rows are updated, and dbversion records the two stages
            // separately.
            if (current < 19)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
                	this.UpdateMutatieGuids();
                    current = 19;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // Both tables are created only when absent. Step 22 repeats these checks with created
            // included in the RenterelInstance definition, for databases where a table is still
            // missing at that point.
            if (current < 20)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
					if(!TableExists("RenterelInstance"))
						database.ExecuteNonQuerySql("CREATE TABLE [RenterelInstance]([id] int,[guid] nchar(48), [ip] nchar(48), [port] nchar(6), [lastpoll] datetime)");
					if(!TableExists("DatabaseEvent"))
						database.ExecuteNonQuerySql("CREATE TABLE [DatabaseEvent]([id] int,[guid] nchar(48), [timestamp] datetime, [eventcode] nchar(32), [eventdata] VARCHAR)");
                    current = 20;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 21)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("RenterelInstance", "created"))
                    	database.ExecuteNonQuerySql("ALTER TABLE [RenterelInstance] ADD COLUMN [created] datetime;");
                    current = 21;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 22)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
                	// different database structures, have to make sure both exist
					if(!TableExists("RenterelInstance"))
						database.ExecuteNonQuerySql("CREATE TABLE [RenterelInstance]([id] int,[guid] nchar(48), [ip] nchar(48), [port] nchar(6), [lastpoll] datetime,[created] datetime)");
					if(!TableExists("DatabaseEvent"))
						database.ExecuteNonQuerySql("CREATE TABLE [DatabaseEvent]([id] int,[guid] nchar(48), [timestamp] datetime, [eventcode] nchar(32), [eventdata] VARCHAR )");
                    current = 22;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // The guard jumps from 22 to 26, so databases stored at 23, 24 or 25 run this step
            // next.
            if (current < 26)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
                	if (!ColumnExists("factuur", "debxml"))
						database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD COLUMN [debxml] varchar;");
                    current = 26;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 27)
            {
                try
                {
                	if (status != CommonTypes.AdminVersionCheck.No)
                		status = CommonTypes.AdminVersionCheck.Check;
                    if(!ColumnExists("RenterelInstance","modified"))
                    	database.ExecuteNonQuerySql("ALTER TABLE [RenterelInstance] ADD COLUMN [modified] datetime;");
                    current = 27;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // These ALTER statements use ADD without the COLUMN keyword, which SQLite accepts as
            // the same statement.
            if (current < 28)
            {
				try
				{
					if (status != CommonTypes.AdminVersionCheck.No)
						status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("debcred", "extra6"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra6] varchar;");
                    if (!ColumnExists("debcred", "extra7"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra7] varchar;");
                    if (!ColumnExists("debcred", "extra8"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra8] varchar;");
                    if (!ColumnExists("debcred", "extra9"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra9] varchar;");
                    if (!ColumnExists("debcred", "extra10"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra10] varchar;");
                    if (!ColumnExists("debcred", "code"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [code] bigint;");
                    current = 28;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 29)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // type is added here and filled in the next step from debcode and credcode.
                    if (!ColumnExists("debcred", "type"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD [type] int;");
                    current = 29;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 30)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // The order of the four statements decides conflicts. A row with both debcode
                    // and credcode set gets type 1 and its code from debcode, because the credcode
                    // statements touch only rows where type or code is still null. A row with
                    // neither keeps type and code null.
                    database.ExecuteNonQuerySql("update debcred set [type]=1 where debcode is not null and type is null");
                    database.ExecuteNonQuerySql("update debcred set [type]=2 where credcode is not null and type is null");
                    database.ExecuteNonQuerySql("update debcred set code=debcode where debcode is not null and code is null");
                    database.ExecuteNonQuerySql("update debcred set code=credcode where credcode is not null and code is null");
                    current = 30;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 31)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // Same column-by-column pattern as debcred in steps 4 and 28, giving artikel
                    // ten extra text columns.
                    if (!ColumnExists("artikel", "extra1"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra1] varchar;");
                    if (!ColumnExists("artikel", "extra2"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra2] varchar;");
                    if (!ColumnExists("artikel", "extra3"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra3] varchar;");
                    if (!ColumnExists("artikel", "extra4"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra4] varchar;");
                    if (!ColumnExists("artikel", "extra5"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra5] varchar;");
                    if (!ColumnExists("artikel", "extra6"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra6] varchar;");
                    if (!ColumnExists("artikel", "extra7"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra7] varchar;");
                    if (!ColumnExists("artikel", "extra8"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra8] varchar;");
                    if (!ColumnExists("artikel", "extra9"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra9] varchar;");
                    if (!ColumnExists("artikel", "extra10"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra10] varchar;");
                    current = 31;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 33)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // mutatie gains week here and maand in the next step. Both are int columns
                    // left NULL for existing rows, because ALTER TABLE ADD without a default
                    // stores NULL.
                    if (!ColumnExists("mutatie", "week"))
                        database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD  [week] int;");
                    current = 33;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 34)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("mutatie", "maand"))
                        database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD  [maand] int;");
                    current = 34;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // This step changes no schema; it only moves the stored version to 35.
            if (current < 35)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    current = 35;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // This step and several later ones skip the status guard. Nothing changes as a result,
            // because status can only be Check or No here and a failure still sets No.
            if (current < 36)
            {
                // create empty table (to delete later)
                try
                {
                    if (!TableExists("Valuta"))
                        database.ExecuteNonQuerySql("CREATE TABLE [Valuta]([id] int,[code3] nchar(4), [code1] nchar(3), [description] nchar(60), [deleted] int )");
                    if (!TableExists("ExchangeRate"))
                        database.ExecuteNonQuerySql("CREATE TABLE [ExchangeRate]([id] int,[from] nchar(4), [to] nchar(4), [xchg] money, [deleted] int)");
                    current = 36;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 37)
            {
                try
                {
                    // originalbtw is added one step before step 38 fills it from btw.
                    if (!ColumnExists("mutatie", "originalbtw"))
                        database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD [originalbtw] money;");
                    current = 37;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // The three statements run as one script, and originalvaluta is set last because the
            // first two select on originalvaluta being null. Setting it first would leave
            // originalbedrag and originalbtw unfilled.
            if (current < 38)
            {
                try
                {
                    StringBuilder sql = new StringBuilder();
                    sql.Append("update mutatie set originalbedrag=bedrag where originalvaluta is null;\r\n");
                    sql.Append("update mutatie set originalbtw=btw where originalvaluta is null;\r\n");
                    sql.Append("update mutatie set originalvaluta='EUR' where originalvaluta is null;\r\n");
                    database.ExecuteNonQuerySql(sql.ToString());
                    current = 38;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 39)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;

                    // add ref columns
                    if (!ColumnExists("rekeningkaart_subrekeningkaart", "rek"))
                        database.ExecuteNonQuerySql("ALTER TABLE [rekeningkaart_subrekeningkaart] ADD COLUMN [rek] int;");
                    if (!ColumnExists("rekeningkaart_subrekeningkaart", "subrek"))
                        database.ExecuteNonQuerySql("ALTER TABLE [rekeningkaart_subrekeningkaart] ADD COLUMN [subrek] int;");
                    // rek and subrek take rekeningschema.code looked up through the existing rekid
                    // and subrekid. A row whose id has no match gets NULL, because a scalar
                    // subquery that finds no row yields NULL. These updates run whenever this step
                    // runs, not only when the columns were just added.
                    database.ExecuteNonQuerySql("update rekeningkaart_subrekeningkaart set rek=(select code from rekeningschema where rekeningschema.id=rekid);");
                    database.ExecuteNonQuerySql("update rekeningkaart_subrekeningkaart set subrek=(select code from rekeningschema where rekeningschema.id=subrekid);");

                    current = 39;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 40)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;

                    // resultaat
                    database.ExecuteNonQuerySql("update rekeningschema set balansvw=4 where type=99;");

                    current = 40;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 41)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // add fields
                    if (!ColumnExists("artikel", "valuta"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD COLUMN [valuta] nchar(3);");
                    current = 41;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }

            if (current < 42)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;

                    // add fields
                    if (!ColumnExists("artikel", "ivaluta"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD COLUMN [ivaluta] nchar(3);");
                    // Unlike step 38, this UPDATE has no WHERE clause. Every mutatie row has
                    // originalbedrag and originalbtw copied from bedrag and btw and originalvaluta
                    // set to 'EUR', whatever those columns held before.
                    database.ExecuteNonQuerySql("UPDATE mutatie SET originalbedrag=bedrag,originalbtw=btw,originalvaluta='EUR';\r\n");

                    current = 42;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 43)
            {
                try
                {
                    // money is not a SQLite type name, so the column gets numeric affinity and the
                    // declared type sets no precision.
                    if (!ColumnExists("debcred", "kortingspercentage"))
                        database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD [kortingspercentage] money;");

                    current = 43;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 44)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // add colum
                    if (!ColumnExists("mutatie", "btwcode"))
                        database.ExecuteNonQuerySql("ALTER TABLE mutatie ADD COLUMN [btwcode] bigint;");
                    // The column is checked again after the ALTER, so the backfill runs only when
                    // the column exists. Each mutatie first takes the btwcode of the
                    // rekeningschema row whose code equals its rek. Rows left null or 0 then take
                    // the btwcode of the row matching tgr. Example: the rek account has btwcode 0
                    // and the tgr account has 3, so the row ends with 3.
                    if (ColumnExists("mutatie", "btwcode"))
                    {
                        database.ExecuteNonQuerySql("update mutatie set btwcode=(select btwcode from rekeningschema where rekeningschema.code=mutatie.rek);");
                        database.ExecuteNonQuerySql("update mutatie set btwcode=(select btwcode from rekeningschema where rekeningschema.code=mutatie.tgr) where btwcode is null or btwcode=0;");
                    }
                    current = 44;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // The column is created as SortNumeriek while the check asks for sortnumeriek.
            // ColumnExists compares case-insensitively, so a repeated run still finds it.
            if (current < 45)
            {
                try
                {

                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // add fields
                    if (!ColumnExists("artikel", "sortnumeriek"))
                        database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD COLUMN [SortNumeriek] nchar(32);");

                    current = 45;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 46)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // Left-pads nummer with zeros to 32 characters: 32 zeros are prepended, and
                    // substr with start -32 keeps the last 32 characters. Example: nummer 123
                    // becomes 29 zeros followed by 123, so text order of sortnumeriek follows
                    // numeric order for plain digit strings. Rows that already have a value are
                    // left alone.
                    database.ExecuteNonQuerySql("update artikel set sortnumeriek=substr('00000000000000000000000000000000'||nummer,-32,32) where sortnumeriek is null");

                    current = 46;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 47)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;

                    database.ExecuteNonQuerySql("CREATE TABLE [Criteria]([id] int,[code] nchar(48), [criteria] VARCHAR, [values] VARCHAR)");

                    current = 47;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 48)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // ResetBTWCodes is called here only when mutatie already has rektype. For
                    // databases without it, step 52 adds rektype and tgrtype and then calls it
                    // unconditionally.
                    if (ColumnExists("mutatie", "rektype"))
                        Mutatie.ResetBTWCodes(new CommonTypes.Entities.B36Collection());

                    current = 48;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            // The criteria table created in step 47 has no rank or volgnr, so both are added here
            // and stay NULL for existing rows.
            if (current < 49)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // add fields
                    if (!ColumnExists("criteria", "rank"))
                        database.ExecuteNonQuerySql("ALTER TABLE [criteria] ADD [rank] int;");
                    if (!ColumnExists("criteria", "volgnr"))
                        database.ExecuteNonQuerySql("ALTER TABLE [criteria] ADD [volgnr] int;");
                    // TableExists is case-insensitive, so this lower-case check matches the
                    // BankSettings table that the statement below creates.
                    if(!TableExists("banksettings"))
                        database.ExecuteNonQuerySql("CREATE TABLE [BankSettings]([ID] int, [Name] nchar(100), [FileType] nchar(10), [Rek] varchar, [Last] varchar, [FileName] nchar(512), [Volgnr] int)");


                    current = 49;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 50)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // ltrim with one argument removes only leading spaces from the stored file and
                    // directory names and keeps trailing characters.
                    database.ExecuteNonQuerySql("update files set filename=ltrim(filename), directory=ltrim(directory);");

                    current = 50;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 51)
            {
                try
                {
                    // add fields
                    if (!ColumnExists("mutatie", "mutatiefiles"))
                        database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD COLUMN [mutatiefiles] VARCHAR NULL;");

                    current = 51;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 52)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // add fields
                    if (!ColumnExists("mutatie", "rektype"))
                        database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD COLUMN [rektype] int;");
                    if (!ColumnExists("mutatie", "tgrtype"))
                        database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD COLUMN [tgrtype] int;");
                    Mutatie.ResetBTWCodes(new CommonTypes.Entities.B36Collection());

                    current = 52;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 53)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // add fields
                    if (!ColumnExists("boekjaar", "lock"))
                    {
                        database.ExecuteNonQuerySql("ALTER TABLE [boekjaar] ADD [lock] bit;");
                        // Existing boekjaar rows get lock 0 only when the column is first added.
                        database.ExecuteNonQuerySql("update boekjaar set lock=0 where lock is null;");
                    }

                    current = 53;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 54)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    // add fields
                    if (!ColumnExists("mutatie", "extra"))
                    {
                        database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD COLUMN [extra] VARCHAR NULL;");
                        // Existing mutatie rows get an empty string in extra instead of NULL, and
                        // only when the column has just been added.
                        database.ExecuteNonQuerySql("update [mutatie] set [extra]='' where [extra] is null;");
                    }

                    current = 54;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if (current < 55)
            {
                try
                {
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
                    if (!ColumnExists("rekeningschema", "defaulttgr"))
                        database.ExecuteNonQuerySql("ALTER TABLE [rekeningschema] ADD  [defaulttgr] bigint;");

                    current = 55;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }
            if( current < 58)
			{
				try 
				{
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
					// The square brackets let a column be named table, which is otherwise an SQL
					// keyword.
					if(!TableExists("ShopData"))
						database.ExecuteNonQuerySql("CREATE TABLE [ShopData] ([id] int, [cboid] nchar(128),[newcboid] nchar(128), [data] TEXT,[status] int,[table] nchar(128))");

					current = 58;
					database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch(SQLiteException e)
				{
					WriteDBUpdateException(current,e);
					status=CommonTypes.AdminVersionCheck.No;
				}
			}
			if( current < 59)
			{
				try 
				{
                    if (status != CommonTypes.AdminVersionCheck.No)
                        status = CommonTypes.AdminVersionCheck.Check;
					if(!ColumnExists("ShopData","debcode"))
						database.ExecuteNonQuerySql("ALTER TABLE ShopData ADD COLUMN [debcode] nchar(128);");
					if(!ColumnExists("ShopData","date"))
						database.ExecuteNonQuerySql("ALTER TABLE ShopData ADD COLUMN [date] datetime;");

					current = 59;
					database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch(SQLiteException e)
				{
					WriteDBUpdateException(current,e);
                    status = CommonTypes.AdminVersionCheck.No;
				}
			}
            if (current < 61)
            {
                try
                {
                    if (!ColumnExists("factuur", "subtype"))
                    {
                        // The column is declared with DEFAULT 0, and the UPDATE then also writes 0
                        // explicitly into every existing factuur row.
                        database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD [subtype] int DEFAULT 0;");
                        database.ExecuteNonQuerySql("UPDATE [factuur] SET [subtype]=0");
                    }

                    current = 61;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }

            if (current < 62)
            {
                try
                {
                    // rekeningschema and btwgroep are checked separately, so an existing extra
                    // column in one table does not stop the other from being added.
                    if (!ColumnExists("rekeningschema", "extra"))
                        database.ExecuteNonQuerySql("ALTER TABLE [rekeningschema] ADD COLUMN [extra] VARCHAR NULL;");
                    if(!ColumnExists("btwgroep","extra"))
                    	database.ExecuteNonQuerySql("ALTER TABLE [btwgroep] ADD COLUMN [extra] VARCHAR NULL;");

                    current = 62;
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
                }
                catch (SQLiteException e)
                {
                    WriteDBUpdateException(current, e);
                    status = CommonTypes.AdminVersionCheck.No;
                }
            }

            // Status becomes OK only when no step failed and current is above 62. Otherwise the
            // Check or No left by the steps is returned.
            if (current > 62 && status == CommonTypes.AdminVersionCheck.Check)
                status = CommonTypes.AdminVersionCheck.OK;
            return status;
        }

        /// <summary>
        /// Runs SQLite's VACUUM on the live connection, which rebuilds the database file and drops
        /// unused pages. It returns quietly when the Database holds no connection object. The
        /// command goes straight to the SQLiteConnection instead of through the database wrapper.
        /// SQLite refuses VACUUM inside an open transaction, so it has to run outside one.
        /// </summary>
        protected override void CompactDatabase()
        {
            if (database.DataAccess.Connection == null)
                return;
            SQLiteConnection dbconn = (SQLiteConnection)database.DataAccess.Connection;
            //https://www.sqlite.org/lang_vacuum.html
            new SQLiteCommand("vacuum", dbconn).ExecuteNonQuery();
        }

        /// <summary>
        /// Returns a list of table names fixed in code; nothing is read from the file. A table
        /// added by an upgrade step appears here only if its name is also added to this list.
        /// </summary>
        public override MelriNor.Data.StringCollection Tables()
        {
            MelriNor.Data.StringCollection tables = new MelriNor.Data.StringCollection();
            tables.Add("adres");
            tables.Add("arproinstance");
            tables.Add("artikel");
            tables.Add("banksettings");
            tables.Add("boekjaar");
            tables.Add("btwgroep");
            tables.Add("criteria");
            tables.Add("databaseevent");
            tables.Add("debcred");
            tables.Add("exchangerate");
            tables.Add("factuur");
            tables.Add("factuurregel");
            tables.Add("files");
            tables.Add("keys");
            tables.Add("mutatie");
            tables.Add("rapport");
            tables.Add("rapportlink");
            tables.Add("rekeningkaart_subrekeningkaart");
            tables.Add("rekeningschema");
            tables.Add("settings");
            tables.Add("valuta");
            tables.Add("banksettings");
            tables.Add("criteria");
            return tables;
        }

        public override bool CheckDatabaseIntergrity()
        {
            object o = database.ExecuteScalarSql("PRAGMA integrity_check");
            if (o != null)
            {
                if (o.ToString().Trim().ToUpper() == "OK")
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
        #endregion
    }
}
