/*
 * Creates, checks and upgrades the SQL Server database behind an administration, and supplies the
 * SQL table objects that work on it. The static methods build connection strings from an
 * AdministratieInfo. They switch to integrated security when the user name is "windows" with an
 * empty password. They report the outcome through its CheckResult and LastException fields instead
 * of throwing a SqlException. CreateEmptyAdministratie runs CreateDatabase, which creates the
 * database with fixed options and can add a login with a db_owner user; CreateTables runs the
 * table script inside an existing database. On an instance, CheckDatabaseVersion reads the
 * dbversion row from settings and hands it to UpdateDatabase, which applies numbered steps in
 * ascending order and stores the number of each step that succeeds.
 */
#region Imports

using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

using MelriNor;
using MelriNor.Data;

using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Log;

using Renterel.DataLayer.Tables;
using Renterel.DataLayer.Tables.SQL;

#endregion

namespace Renterel.DataLayer.SQL
{
	/// <summary>
	/// Summary description for Administratie.
	/// </summary>
	public class Administratie : Renterel.DataLayer.Administratie
	{
		#region Static functions

		/// <summary>
		/// Returns an instance whose connection has been opened, used and closed again; the caller
		/// owns it and must dispose it. CheckResult is set to OK when the core tables exist and to
		/// NoRenterel when they don't. On a SqlException the method returns null and CheckResult
		/// holds a code mapped from the SQL error number. Exceptions of other types are not caught
		/// here and reach the caller.
		/// </summary>
		public static Administratie CreateDL(AdministratieInfo adminInfo, ILog log)
		{
			Administratie	a = null;
			string			c = "Data Source='" + adminInfo.DBServer + "'; Initial Catalog='" + adminInfo.DBNaam + "'; User Id=" + adminInfo.UserName + "; Password=" + adminInfo.Password + ";";
			// UserName and Password must not be null, because ToLower and Length are called on
			// them. Example: UserName "Windows" with Password "" selects SSPI. UserName "windows"
			// with Password "x" keeps the SQL login string.
			if ((adminInfo.UserName.ToLower() == "windows") && ((adminInfo.Password.Length == 0)))
			{
				c = "Data Source='" + adminInfo.DBServer + "'; Initial Catalog='" + adminInfo.DBNaam + "'; Integrated Security=SSPI;";
			}

			try
			{
				// Create connection
				a = new Administratie(c, log);
				// TestDatabase sends its queries over this connection, so the connection must be
				// open first. It is closed right after the check, so the returned instance holds
				// no open connection.
				a.OpenConnection();
				bool b = a.TestDatabase();
				a.CloseConnection();

				// No Database
				if (!b)
				{
					// The server and database answered, but at least one of the mutatie, keys or
					// boekjaar tables is missing.
					adminInfo.CheckResult = CheckAdminInfoResult.NoRenterel;
				}
				else
				{
					adminInfo.CheckResult = CheckAdminInfoResult.OK;
				}

				return a;
			}
			catch (SqlException e)
			{
				// LastException is stored before classification, so the caller sees the
				// SqlException whichever branch of the switch runs.
				adminInfo.LastException = e;
				// Every branch of the switch sets a result other than OK, so the loop stops after
				// the first error. Only that error is logged and classified. Example: errors 4060
				// then 18456 give NoDB, and the second error is neither logged nor used.
				foreach (SqlError error in e.Errors)
				{
					string s = "SQL Exception. Server: " + adminInfo.DBServer + ", Database: " + adminInfo.DBNaam;
					s += "\r\nSource: " + error.Source;
					s += "\r\nServer: " + error.Server;
					s += "\r\nNumber: " + error.Number.ToString();
					s += "\r\nMessage: " + error.Message;
					log.ErrorLog.Write(s);

					// Check for errors
					switch (error.Number)
					{
						// These numbers are grouped as an unreachable server, as the comment below
						// says; the grouping comes from this switch alone.
						case 26:
						case 40:
						case 53:
						case 1326:
						case 10054:
						case 11001:
							// Invalid server
							adminInfo.CheckResult = CheckAdminInfoResult.NoServer;
							break;
						case 4060:
							// Invalid database
							adminInfo.CheckResult = CheckAdminInfoResult.NoDB;
							break;
						case 18456:
						case 18488:
							// Login failed
							adminInfo.CheckResult = CheckAdminInfoResult.NoAccess;
							break;
						// Any number not listed is written to DlLog, when a log is present, and
						// reported as NoDB.
						default:
							// Other error
							if ((log != null) && (log.DlLog != null))
							{
								log.DlLog.Write("Fout in CreateDL, " + e.Message);
							}
							adminInfo.CheckResult = CheckAdminInfoResult.NoDB;
							break;
					}

					// Stop if error occurred
					if (adminInfo.CheckResult != CheckAdminInfoResult.OK)
					{
						break;
					}
				}

				// Set result
				adminInfo.LastException = e;

				// Dispose
				if (a != null)
				{
					// The variable a is still null if the SqlException came from the constructor;
					// otherwise the half-used instance is disposed before returning null.
					a.Dispose();
				}

				return null;
			}
		}

		/// <summary>
		/// Wraps CreateDatabase with a log line at the start and one at the end. Any exception, not
		/// only a SqlException, becomes a false result, with the exception stored in LastException.
		/// No tables are created here; that is CreateTables' job, run against the database this
		/// call made. The createUser flag is passed through and decides whether a login and user
		/// are added.
		/// </summary>
		public static bool CreateEmptyAdministratie(AdministratieInfo adminInfo, string saUserName, string saPassword, bool winSecurity, ILog log, bool createUser)
		{
			try
			{
				if ((log != null) && (log.DlLog != null))
				{
					log.DlLog.Write("Start Maken administratie DB");
				}

				// On a false result, CreateDatabase has already logged its SqlException and stored
				// it in LastException.
				if (Administratie.CreateDatabase(adminInfo, saUserName, saPassword, winSecurity, log, createUser))
				{
					if ((log != null) && (log.DlLog != null))
					{
						log.DlLog.Write("Administratie DB gemaakt");
					}

					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception e)
			{
				adminInfo.LastException = e;
				return false;
			}
		}

		/// <summary>
		/// Only the side effects of CreateDL matter here: the instance is disposed at once and the
		/// CheckResult that CreateDL set is returned. If CreateDL throws something other than a
		/// SqlException, it is logged here, and the returned CheckResult keeps whatever value it
		/// had before this call.
		/// </summary>
		public static CheckAdminInfoResult CheckAdminInfo(AdministratieInfo adminInfo, ILog log)
		{
			Administratie a = null;
			try
			{
				a = Administratie.CreateDL(adminInfo, log);
				if (a != null)
				{
					a.Dispose();
				}
			}
			catch (Exception e)
			{
				// Check Info
				adminInfo.LastException = e;

				if ((log != null) && (log.DlLog != null))
				{
					log.DlLog.Write("Fout in CheckAdminInfo, " + e.Message);
				}
			}

			return adminInfo.CheckResult;
		}

		/// <summary>
		/// Connects to the server without an Initial Catalog, using the same "windows" and
		/// empty-password rule as CreateDL. It then runs the RenterelSQL.CreateTables script behind
		/// a USE of the administration database. Returns true on success. On a SqlException it
		/// writes to the error log, stores the exception and returns false; other exception types
		/// reach the caller.
		/// </summary>
		public static bool CreateTables(AdministratieInfo ai, ILog log)
		{
			// Cleared first, so a true result always leaves LastException null rather than holding
			// an earlier error.
			ai.LastException = null;

			SqlConnection conn = null;
			try
			{
				// Create Database Connection
				string c = "Data Source='" + ai.DBServer + "'; User Id=" + ai.UserName + "; Password=" + ai.Password + ";";
				if ((ai.UserName.ToLower() == "windows") && (ai.Password.Length == 0))
				{
					c = "Data Source='" + ai.DBServer + "'; Integrated Security=SSPI;";
				}
				conn = new SqlConnection(c);
				conn.Open();

				// Create Tables
				StringBuilder sb = new StringBuilder();
				// The USE prefix makes the script run in the target database instead of the
				// login's default database. EscapeIdentifier doubles each ], so a database named
				// a]b is written as [a]]b].
				sb.Append("USE [" + EscapeIdentifier(ai.DBNaam) + "]\r\n");
				sb.Append(RenterelSQL.CreateTables);
				SqlCommand cmd = new SqlCommand(sb.ToString(), conn);
				cmd.ExecuteNonQuery();

				if ((log != null) && (log.DlLog != null))
				{
					log.DlLog.Write("Create Tables OK");
				}

				cmd.Dispose();

				// Close Db Connection
				conn.Close();
				conn.Dispose();
				return true;
			}
			catch (SqlException te)
			{
				if ((log != null) && (log.DlLog != null))
				{
					log.ErrorLog.Write("Fout bij Create Tables, " + te.Message);
				}
				ai.LastException = te;
				return false;
			}
		}

		/// <summary>
		/// Connects either with integrated security or with the administrator login passed in; the
		/// login in ai is not used for this connection. It sends two batches. The first creates the
		/// database from master and sets its options. The second switches to the new database and,
		/// when createUser is true, adds a login, a user and db_owner membership for ai.UserName.
		/// On a SqlException it logs, stores the exception and returns false.
		/// </summary>
		private static bool CreateDatabase(AdministratieInfo ai, string saUserName, string saPassword, bool winSecurity, ILog log, bool createUser)
		{
			ai.LastException = null;

			SqlConnection conn = null;
			try
			{
				// Create Database Connection
				if (winSecurity)
				{
					conn = new SqlConnection("Data Source=" + ai.DBServer + "; Integrated Security=SSPI;");
				}
				else
				{
					conn = new SqlConnection("Data Source='" + ai.DBServer + "'; User Id=" + saUserName + "; Password=" + saPassword + ";");
				}
				conn.Open();

				// Create Database
				StringBuilder sb = new StringBuilder();
				// CREATE DATABASE runs from master because the target database doesn't exist yet.
				// Every ALTER DATABASE option goes to the server in the same single command.
				sb.Append("USE [master]\r\n");
				sb.Append("CREATE DATABASE [" + EscapeIdentifier(ai.DBNaam) + "]\r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET ANSI_NULL_DEFAULT OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET ANSI_NULLS OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET ANSI_PADDING OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET ANSI_WARNINGS OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET ARITHABORT OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET AUTO_CLOSE OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET AUTO_CREATE_STATISTICS ON \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET AUTO_SHRINK OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET AUTO_UPDATE_STATISTICS ON \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET CURSOR_CLOSE_ON_COMMIT OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET CURSOR_DEFAULT  GLOBAL \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET CONCAT_NULL_YIELDS_NULL OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET NUMERIC_ROUNDABORT OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET QUOTED_IDENTIFIER OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET RECURSIVE_TRIGGERS OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET  DISABLE_BROKER \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET AUTO_UPDATE_STATISTICS_ASYNC OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET DATE_CORRELATION_OPTIMIZATION OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET ALLOW_SNAPSHOT_ISOLATION OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET PARAMETERIZATION SIMPLE \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET READ_COMMITTED_SNAPSHOT OFF \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET  READ_WRITE \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET RECOVERY FULL \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET  MULTI_USER \r\n");
				sb.Append("ALTER DATABASE [" + EscapeIdentifier(ai.DBNaam) + "] SET PAGE_VERIFY CHECKSUM;  \r\n");
				SqlCommand cmd = new SqlCommand(sb.ToString(), conn);
				cmd.ExecuteNonQuery();

				if ((log != null) && (log.DlLog != null))
				{
					log.DlLog.Write("Create Database OK");
				}

				// A fresh batch starts with USE of the new database, so CREATE USER makes the user
				// there and not in master. When createUser is false, this batch holds only the USE
				// statement.
				sb = new StringBuilder();
				sb.Append("USE [" + EscapeIdentifier(ai.DBNaam) + "]\r\n");
				if (createUser)
				{
					// Create user and grant permissions
					sb.Append("IF NOT EXISTS(SELECT loginname FROM master.dbo.syslogins where name=" + Database.EscapeString(ai.UserName) + ")");
					sb.Append("    CREATE LOGIN [" + EscapeIdentifier(ai.UserName) + "] WITH PASSWORD=" + Database.EscapeString(ai.Password) + "\r\n");
					sb.Append("CREATE USER [" + EscapeIdentifier(ai.UserName) + "] FOR LOGIN [" + EscapeIdentifier(ai.UserName) + "] WITH DEFAULT_SCHEMA=[dbo]\r\n");
					sb.Append("EXEC sp_addrolemember 'db_owner', [" + EscapeIdentifier(ai.UserName) + "]\r\n");
				}
				cmd = new SqlCommand(sb.ToString(), conn);
				cmd.ExecuteNonQuery();
				if ((log != null) && (log.DlLog != null))
				{
					log.DlLog.Write("Create User OK");
				}
				cmd.Dispose();

				// Close Db Connection
				conn.Close();
				conn.Dispose();
				return true;
			}
			catch (SqlException de)
			{
				if ((log != null) && (log.DlLog != null))
				{
					log.DlLog.Write("Fout bij Create Database, " + de.Message);
				}
				ai.LastException = de;
				return false;
			}
		}

		/// <summary>
		/// Escapes a name for use between square brackets.
		/// </summary>
		private static string EscapeIdentifier(string name)
		{
			// A null name is returned as is. Example: "my]db" becomes "my]]db", which SQL Server
			// reads back as my]db between square brackets.
			if (name == null)
			{
				return name;
			}
			return name.Replace("]", "]]");
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="log"></param>
		public Administratie(string connectionString, ILog log)
			: base(connectionString, log, 60)
		{
		}

		#endregion

		#region AdminDS Implementation

		#region Setup database

		/// <summary>
		/// Creates the Database helper that every query in this class goes through via
		/// this.database.
		/// </summary>
		protected override void SetDatabase(string connectionString, CommonTypes.Log.ILog log, int commandTimeout)
		{
			this.database = new Database(connectionString, log, commandTimeout);
		}

		/// <summary>
		/// Set all table classes.
		/// </summary>
		protected override void SetTables()
		{
			// Each table object receives this instance, except Files, which receives this.database
			// directly. So this.database must already be set when SetTables runs, or Files gets
			// null.
			Boekjaar = new Renterel.DataLayer.Tables.SQL.BoekjaarTableSQL(this);
			BTWGroep = new Renterel.DataLayer.Tables.SQL.BTWGroepTableSQL(this);
			Mutatie = new Renterel.DataLayer.Tables.SQL.MutatieTableSQL(this);
			Rapport = new Renterel.DataLayer.Tables.SQL.RapportTableSQL(this);
			Rekeningschema = new Renterel.DataLayer.Tables.SQL.RekeningkaartTableSQL(this);
			DebCred = new Renterel.DataLayer.Tables.SQL.DebCredTableSQL(this);
			Adres = new Renterel.DataLayer.Tables.SQL.AdresTableSQL(this);
			Artikel = new Renterel.DataLayer.Tables.SQL.ArtikelTableSQL(this);
			Factuur = new Renterel.DataLayer.Tables.SQL.FactuurTableSQL(this);
			FactuurRegel = new Renterel.DataLayer.Tables.SQL.FactuurRegelTableSQL(this);
			Settings = new Renterel.DataLayer.Tables.SQL.AdminSettingsTableSQL(this);
			Files = new Renterel.DataLayer.Tables.SQL.FilesystemSQL(this.database);
			Instances = new Renterel.DataLayer.Tables.SQL.RenterelInstanceTableSQL(this);
			DBEvents = new Renterel.DataLayer.Tables.SQL.DatabaseEventTableSQL(this);
			Valuta = new Renterel.DataLayer.Tables.SQL.ValutaTableSQL(this);
			ExchangeRate = new Renterel.DataLayer.Tables.SQL.ExchangeRateTableSQL(this);
			Criteria = new Renterel.DataLayer.Tables.SQL.CriteriaTableSQL(this);
			BankSettings = new Renterel.DataLayer.Tables.SQL.BankSettingsTableSQL(this);
			ShopData = new Renterel.DataLayer.Tables.SQL.ShopDataTableSQL(this);
		}

		#endregion

		#region Database Functions

		/// <summary>
		/// Checks if the database is set.
		/// </summary>
		/// <returns>True if database is there, false if not.</returns>
		public override bool TestDatabase()
		{
			// The database counts as set up only when all three tables exist; the && stops at the
			// first missing one, so later tables are not queried.
			if (this.TableExists("mutatie") && this.TableExists("keys") && this.TableExists("boekjaar"))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Checks the version of the database.
		/// </summary>
		/// <returns>1 if up to date, 2 if updated, 0 if update failed</returns>
		public override AdminVersionCheck CheckDatabaseVersion()
		{
			// Reads the version stored in the settings row keyed dbversion and passes it to
			// UpdateDatabase, whose result is returned unchanged.
			AdminVersionCheck result = AdminVersionCheck.OK;

			this.RequiredDatabaseVersion = 1;
			int nDBVersion = 0;

			object scalarValue = this.database.ExecuteScalarSql("SELECT [value] FROM [settings] WHERE [key] = 'dbversion';");

			if (scalarValue != null)
			{
				// The stored text is parsed to an int. Example: "23" makes UpdateDatabase start at
				// the step guarded by current < 24.
				nDBVersion = Conversions.StringToInt(scalarValue.ToString());
				result = this.UpdateDatabase(this.RequiredDatabaseVersion, nDBVersion);
			}
			else
			{
				// Without this row, every later UPDATE of dbversion would match no rows, and no
				// step could record its progress. Inserting '0' first gives those updates a row to
				// change.
				this.database.ExecuteNonQuerySql("INSERT INTO [settings] ([key],[value]) VALUES ('dbversion', '0');");
				result = this.UpdateDatabase(this.RequiredDatabaseVersion, 0);
			}

			return result;
		}

		/// <summary>
		/// True if table exists.
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public override bool TableExists(string tableName)
		{
			bool exists = false;

			// The ] characters are doubled for the bracketed name. Then every quote is doubled,
			// because the whole name sits inside an N'...' literal. Example: table O'x gives
			// N'[dbo].[O''x]'.
			string objectName = ("[dbo].[" + EscapeIdentifier(tableName) + "]").Replace("'", "''");
			// Only user tables (type U) in the dbo schema count, and name matching follows the
			// database collation.
			DataSet ds = this.database.ExecuteSql("SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'" + objectName + "') AND type in (N'U');");

			if (ds != null)
			{
				// A null DataSet, a DataSet with no tables and a table with zero rows all give
				// false; only a returned row means the table exists.
				if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
				{
					exists = true;
				}
				ds.Dispose();
			}

			return exists;
		}

		/// <summary>
		/// True if column exists.
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public bool ColumnExists(string tableName, string colName)
		{
			bool exists = false;

			// Looks up a column by table name through OBJECT_NAME and by column name, with both
			// values passed through Database.EscapeString. A table of that name in any schema
			// matches.
			DataSet ds = this.database.ExecuteSql("SELECT OBJECT_NAME(c.OBJECT_ID) TableName, c.name ColumnName FROM sys.columns AS c JOIN sys.types AS t ON c.user_type_id=t.user_type_id where OBJECT_NAME(c.OBJECT_ID)=" + Database.EscapeString(tableName) + " AND c.Name=" + Database.EscapeString(colName) + ";");

			if (ds != null)
			{
				if ((ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
				{
					exists = true;
				}
				ds.Dispose();
			}

			return exists;
		}

		/// <summary>
		/// Gives each mutatie row whose guid is null, or matches the LIKE pattern, its own new GUID
		/// with one UPDATE per row. Statements collect in a StringBuilder, which is sent and
		/// replaced once its text passes 100000 characters. The remainder goes in one final call,
		/// so a large table needs a few round trips, not one per row.
		/// </summary>
		protected void UpdateMutatieGuids()
		{
			DataSet ds = this.database.ExecuteSql("SELECT ID FROM [mutatie] WHERE [guid] IS NULL OR [guid] LIKE '00000000-%'");
			if (ds != null)
			{
				StringBuilder sb = new StringBuilder();
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow row in ds.Tables[0].Rows)
					{
						// The id in column 0 is cast to int, so it must hold an int value. Each
						// statement runs to roughly 85 characters, so one batch carries on the
						// order of 1,200 updates.
						sb.Append("UPDATE [mutatie] SET [guid]=" + Database.EscapeString(Guid.NewGuid().ToString()) + " WHERE [id]=" + ((int)row[0]).ToString() + ";\r\n");
						if (sb.Length > 100000)
						{
							this.database.ExecuteNonQuerySql(sb.ToString());
							sb = new StringBuilder();
						}
					}
					if (sb.Length > 0)
					{
						this.database.ExecuteNonQuerySql(sb.ToString());
					}
				}
				ds.Dispose();
			}
		}

		/// <summary>
		/// Steps run in ascending order, each guarded by current &lt; N. A database at version 23
		/// runs every step from 24 on, and one above 45 runs none. A step with no number of its
		/// own, such as 4 or 11, is covered by the next guard. A failed step logs through
		/// WriteDBUpdateException and sets result to No, but later steps still run. A later success
		/// also raises current and stores its own number.
		/// </summary>
		protected override AdminVersionCheck UpdateDatabase(int required, int current)
		{
			AdminVersionCheck result = AdminVersionCheck.OK;

			if (current < 2)
			{
				try
				{
					// Before the last lines result is only ever OK or No, so this test always
					// passes and result becomes OK. A No from an earlier failed step is thereby
					// cleared. The steps at 14, 15, 16, 21, 31, 42, 43, 44 and 45 have no such
					// line.
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					// create RenterelInstance table, if not yet there
					if (!this.TableExists("RenterelInstance"))
					{
						// Each step checks for its table or column first, so running a step again
						// on a partly upgraded database doesn't fail on an object that already
						// exists.
						this.database.ExecuteNonQuerySql("CREATE TABLE [RenterelInstance]([id] int,[guid] nchar(48), [ip] nchar(48), [port] nchar(6), [lastpoll] datetime)");
					}

					// create DatabaseEvent table, if not yet there
					if (!this.TableExists("DatabaseEvent"))
					{
						this.database.ExecuteNonQuerySql("CREATE TABLE [DatabaseEvent]([id] int,[guid] nchar(48), [timestamp] datetime, [eventcode] nchar(32), [eventdata] nvarchar(max))");
					}

					// Current is raised before the write, so the UPDATE stores the new number.
					// InvariantCulture keeps the digits in plain form whatever the thread culture
					// is.
					current = 2;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 3)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("RenterelInstance", "created"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [RenterelInstance] ADD [created] datetime;");
					}

					current = 3;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			// No step is guarded by 4, so a database at 3 or 4 comes straight here and ends at 5.
			if (current < 5)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("RenterelInstance", "modified"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [RenterelInstance] ADD  [modified] datetime;");
					}

					current = 5;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 6)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("debcred", "extra6"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra6] nvarchar(max);");
					}
					if (!this.ColumnExists("debcred", "extra7"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra7] nvarchar(max);");
					}
					if (!this.ColumnExists("debcred", "extra8"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra8] nvarchar(max);");
					}
					if (!this.ColumnExists("debcred", "extra9"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra9] nvarchar(max);");
					}
					if (!this.ColumnExists("debcred", "extra10"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [extra10] nvarchar(max);");
					}
					if (!this.ColumnExists("debcred", "code"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD  [code] bigint;");
					}
					// This ALTER COLUMN has no existence check and runs whenever this step runs.
					this.database.ExecuteNonQuerySql("ALTER TABLE [adres] ALTER COLUMN  [format] nvarchar(max);");

					current = 6;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 7)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("debcred", "type"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD [type] int;");
					}

					current = 7;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 8)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					// Fills the code column, added at 6, from debcode first and then from credcode
					// for rows still without one. A row with both codes therefore keeps its
					// debcode.
					this.database.ExecuteNonQuerySql("update debcred set code=debcode where debcode is not null and code is null");
					this.database.ExecuteNonQuerySql("update debcred set code=credcode where credcode is not null and code is null");

					current = 8;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 9)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					// The type is set to 1 for rows with a debcode and to 2 for rows with a
					// credcode. The second update only touches rows where type is still null, so a
					// row with both codes gets 1.
					this.database.ExecuteNonQuerySql("update debcred set [type]=1 where debcode is not null and type is null");
					this.database.ExecuteNonQuerySql("update debcred set [type]=2 where credcode is not null and type is null");

					current = 9;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 10)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("artikel", "extra1"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra1] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra2"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra2] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra3"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra3] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra4"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra4] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra5"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra5] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra6"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra6] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra7"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra7] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra8"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra8] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra9"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra9] nvarchar(max);");
					}
					if (!this.ColumnExists("artikel", "extra10"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD  [extra10] nvarchar(max);");
					}

					current = 10;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 12)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("mutatie", "week"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD  [week] int;");
					}

					current = 12;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 13)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("mutatie", "maand"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD  [maand] int;");
					}

					current = 13;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}


			if (current < 14)
			{
				try
				{
					if (!this.TableExists("Valuta"))
					{
						this.database.ExecuteNonQuerySql("CREATE TABLE [Valuta]([id] int,[code3] nchar(4), [code1] nchar(3), [description] nchar(60), [deleted] int)");
					}
					if (!this.TableExists("ExchangeRate"))
					{
						this.database.ExecuteNonQuerySql("CREATE TABLE [ExchangeRate]([id] int,[from] nchar(4), [to] nchar(4), [xchg] money, [deleted] int)");
					}
					current = 14;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 15)
			{
				try
				{
					if (!this.ColumnExists("mutatie", "originalbtw"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD [originalbtw] money;");
					}
					current = 15;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 16)
			{
				try
				{
					StringBuilder sb = new StringBuilder();
					// Rows without originalvaluta get originalbedrag and originalbtw copied from
					// bedrag and btw and the currency set to EUR. The currency is set last because
					// the two copies before it select rows by originalvaluta being null.
					sb.Append("update mutatie set originalbedrag=bedrag where originalvaluta is null;\r\n");
					sb.Append("update mutatie set originalbtw=btw where originalvaluta is null;\r\n");
					sb.Append("update mutatie set originalvaluta='EUR' where originalvaluta is null;\r\n");
					this.database.ExecuteNonQuerySql(sb.ToString());

					current = 16;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 17)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("rekeningkaart_subrekeningkaart", "rek"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [rekeningkaart_subrekeningkaart] ADD  [rek] int;");
					}
					if (!this.ColumnExists("rekeningkaart_subrekeningkaart", "subrek"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [rekeningkaart_subrekeningkaart] ADD  [subrek] int;");
					}
					// Fills rek and subrek with the code of the rekeningschema row whose id equals
					// rekid or subrekid. A row with no match gets null.
					this.database.ExecuteNonQuerySql("update rekeningkaart_subrekeningkaart set rek=(select code from rekeningschema where rekeningschema.id=rekid);");
					this.database.ExecuteNonQuerySql("update rekeningkaart_subrekeningkaart set subrek=(select code from rekeningschema where rekeningschema.id=subrekid);");

					current = 17;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 18)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					this.database.ExecuteNonQuerySql("update rekeningschema set balansvw=4 where type=99;");

					current = 18;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 21)
			{
				try
				{
					if (!this.ColumnExists("debcred", "kortingspercentage"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [debcred] ADD [kortingspercentage] money;");
					}

					current = 21;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 22)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}
					if (!this.ColumnExists("mutatie", "btwcode"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE mutatie ADD [btwcode] bigint;");
					}
					// Checked again because the ALTER just above may have added the column. The
					// first update takes btwcode from the account in rek. The second fills rows
					// still null or 0 from the account in tgr.
					if (this.ColumnExists("mutatie", "btwcode"))
					{
						this.database.ExecuteNonQuerySql("update mutatie set btwcode=(select btwcode from rekeningschema where rekeningschema.code=mutatie.rek);");
						this.database.ExecuteNonQuerySql("update mutatie set btwcode=(select btwcode from rekeningschema where rekeningschema.code=mutatie.tgr) where btwcode is null or btwcode=0;");
					}

					current = 22;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 23)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("artikel", "valuta"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD [valuta] nchar(3);");
					}
					if (!this.ColumnExists("artikel", "ivaluta"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD [ivaluta] nchar(3);");
					}


					current = 23;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 24)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					// Handles rows whose originalvaluta is an empty string rather than null, which
					// the step at 16 does not select.
					this.database.ExecuteNonQuerySql("UPDATE mutatie SET originalbedrag=bedrag,originalbtw=btw,originalvaluta='EUR' WHERE originalvaluta='';\r\n");

					current = 24;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 25)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("artikel", "sortnumeriek"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [artikel] ADD [SortNumeriek] nchar(32);");
					}
					current = 25;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 26)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}
					// Left-pads nummer with zeros to 32 characters, so sorting sortnumeriek as
					// text follows numeric order. Example: nummer 123 becomes 29 zeros followed by
					// 123. Rows already filled are skipped.
					this.database.ExecuteNonQuerySql("update artikel set sortnumeriek=replicate('0',(32-len(nummer)))+nummer where sortnumeriek is null");

					current = 26;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 27)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					this.database.ExecuteNonQuerySql("CREATE TABLE [Criteria]([id] int,[code] nchar(48), [criteria] nvarchar(max), [values] nvarchar(max))");

					current = 27;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 28)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					// Works through the Mutatie table object, passing an empty B36Collection.
					// Mutatie is assigned in SetTables, which must therefore have run before this
					// step.
					this.Mutatie.ResetBTWCodes(new B36Collection());

					current = 28;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 29)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("criteria", "rank"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [criteria] ADD [rank] int;");
					}
					if (!this.ColumnExists("criteria", "volgnr"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [criteria] ADD [volgnr] int;");
					}

					// The lookup uses banksettings while the table is created as BankSettings.
					// OBJECT_ID matches names according to the database collation.
					if (!this.TableExists("banksettings"))
					{
						this.database.ExecuteNonQuerySql("CREATE TABLE [BankSettings]([ID] int, [Name] nchar(100), [FileType] nchar(10), [Rek] nvarchar(max), [Last] nvarchar(max), [FileName] nchar(512), [Volgnr] int)");
					}
					current = 29;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 30)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}
					// Strips leading spaces from stored file names and directories.
					this.database.ExecuteNonQuerySql("update files set filename=ltrim(filename), directory=ltrim(directory);");
					current = 30;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 31)
			{
				try
				{
					if (!this.ColumnExists("mutatie", "mutatiefiles"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD [mutatiefiles] nvarchar(max);");
					}
					current = 31;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 32)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("mutatie", "rektype"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD [rektype] int;");
					}

					if (!this.ColumnExists("mutatie", "tgrtype"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD [tgrtype] int;");
					}

					// Called again now that the rektype and tgrtype columns exist.
					this.Mutatie.ResetBTWCodes(new B36Collection());

					current = 32;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 33)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("boekjaar", "lock"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [boekjaar] ADD [lock] bit;");
						// Existing boekjaar rows get lock 0 only in the branch that adds the
						// column, so this fill happens once.
						this.database.ExecuteNonQuerySql("update boekjaar set lock=0 where lock is null;");
					}

					current = 33;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 34)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("mutatie", "extra"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD [extra] nvarchar(max);");
						this.database.ExecuteNonQuerySql("update [mutatie] set [extra]='' where [extra] is null;");
					}

					current = 34;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 35)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("rekeningschema", "defaulttgr"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [rekeningschema] ADD [defaulttgr] bigint;");
					}

					current = 35;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 36)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					// Same check as the step at 34; when that step already added the column, this
					// one only records version 36.
					if (!this.ColumnExists("mutatie", "extra"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [mutatie] ADD [extra] nvarchar(max);");
						this.database.ExecuteNonQuerySql("update [mutatie] set [extra]='' where [extra] is null;");
					}

					current = 36;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 39)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.TableExists("ShopData"))
					{
						this.database.ExecuteNonQuerySql("CREATE TABLE [ShopData] ([id] int, [cboid] nchar(128),[newcboid] nchar(128), [data] nvarchar(max),[status] int,[table] nchar(128))");
					}
					current = 39;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}
			if (current < 40)
			{
				try
				{
					if (result != AdminVersionCheck.Check)
					{
						result = AdminVersionCheck.OK;
					}

					if (!this.ColumnExists("ShopData", "debcode"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE ShopData ADD [debcode] nchar(128);");
					}

					if (!this.ColumnExists("ShopData", "date"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE ShopData ADD [date] datetime;");
					}
					current = 40;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 42)
			{
				try
				{
					if (!this.ColumnExists("factuur", "subtype"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [factuur] ADD [subtype] int;");
						// Existing invoices get subtype 0 when the column is first added.
						this.database.ExecuteNonQuerySql("UPDATE [factuur] SET [subtype]=0");
					}
					current = 42;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}
			if (current < 43)
			{
				try
				{
					if (!this.ColumnExists("rekeningschema", "extra"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [rekeningschema] ADD  [extra] nvarchar(max);");
					}
					if (!this.ColumnExists("btwgroep", "extra"))
					{
						this.database.ExecuteNonQuerySql("ALTER TABLE [btwgroep] ADD  [extra] nvarchar(max);");
					}
					current = 43;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}

			if (current < 44)
			{
				try
				{
					// No existence check precedes this constraint. If the statement raises a
					// SqlException, result becomes No and current stays at its previous value.
					this.database.ExecuteNonQuerySql("ALTER TABLE factuur ADD CONSTRAINT [DF_Factuur_subtype] DEFAULT ((0)) FOR [subtype];");
					current = 44;
					this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SqlException se)
				{
					this.WriteDBUpdateException(current, se);
					result = AdminVersionCheck.No;
				}
			}
			if (current < 45)
			{
				// This step has no try block. An exception from UpdateIndexes or from the version
				// write leaves UpdateDatabase and reaches the caller.
				this.UpdateIndexes(false);
				current = 45;
				this.database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");

			}

			// Check is returned only when the stored version was already above 45 and no step ran.
			// For 45 or below, the step at 45 ends with current at 45 at most. Example: stored 47
			// gives Check, stored 44 gives OK.
			if (current > 45 && result== AdminVersionCheck.OK) result = AdminVersionCheck.Check;
			return result;
		}

		#endregion

		/// <summary>
		/// Builds a new collection on each call, with lower-case names. Banksettings and criteria
		/// are each added twice, so there are 23 entries for 21 distinct names.
		/// </summary>
		public override StringCollection Tables()
		{
			StringCollection sc = new StringCollection();
			sc.Add("adres");
			sc.Add("arproinstance");
			sc.Add("artikel");
			sc.Add("banksettings");
			sc.Add("boekjaar");
			sc.Add("btwgroep");
			sc.Add("criteria");
			sc.Add("databaseevent");
			sc.Add("debcred");
			sc.Add("exchangerate");
			sc.Add("factuur");
			sc.Add("factuurregel");
			sc.Add("files");
			sc.Add("keys");
			sc.Add("mutatie");
			sc.Add("rapport");
			sc.Add("rapportlink");
			sc.Add("rekeningkaart_subrekeningkaart");
			sc.Add("rekeningschema");
			sc.Add("settings");
			sc.Add("valuta");
			sc.Add("banksettings");
			sc.Add("criteria");
			return sc;
		}

		#endregion

		#region RenterelSQL Implementation

		#region Administration

		/// <summary>
		/// Performs no check and always returns true.
		/// </summary>
		public override bool CheckDatabaseIntergrity()
		{
			return true;
		}

		#endregion
		#endregion
	}
}
