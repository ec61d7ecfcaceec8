using System;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using CommonTypes.Log;
using MelriNor;

namespace Renterel.DataLayer.SQLite
{
	public class Master: Renterel.DataLayer.Master
	{
		public Master(string connectionString, ILog log, int commandTimeout):
			base(connectionString, log, commandTimeout)
		{

		}

		#region " Macro-derived methods "
		protected override void SetDatabase(string connectionString, ILog log, int commandTimeout)
		{
			database = new Renterel.DataLayer.SQLite.Database(connectionString, log, commandTimeout);
		}

		protected override void SetTables()
		{
			AdministratieInfo = new Renterel.DataLayer.Tables.SQLite.AdministratieInfoTableSQLite(this);
			Settings = new Renterel.DataLayer.Tables.SQLite.MasterSettingsTableSQLite(this);
			// Files is built from the database field rather than from this, so database must
			// already be set when this runs.
			Files = new Renterel.DataLayer.Tables.SQLite.FilesystemSQLite(database);
			Printers = new Renterel.DataLayer.Tables.SQLite.RenterelPrinterTableSQLite(this);
		}

		public override void CheckDatabaseVersion()
		{
			int version = 0;

			// A null result means there is no dbversion row; the row is then inserted as '0' and
			// version stays 0, so every upgrade step runs.
			object o = database.ExecuteScalarSql("SELECT [value] FROM [settings] WHERE [key] = 'dbversion';");
			if(o != null)
			{
				version = Conversions.StringToInt(o.ToString());
			}
			else
			{
				database.ExecuteSql("INSERT INTO [settings] ([key],[value]) VALUES ('dbversion','0')");
			}
			UpdateDatabase(RequiredDatabaseVersion, version);
		}

		/// <summary>
		/// Steps run in ascending order, each guarded by current &lt; N. For example, current 0
		/// runs steps 2, 3 and 5 and ends at 5, while current 3 runs only step 5; there is no step
		/// 4. When a statement throws, the exception is logged and the steps after it still run.
		/// </summary>
		protected override void UpdateDatabase(int required, int current)
		{
			// Version 2
			if(current < 2)
			{
				// Here we just add the column
				try
				{
					// If this ALTER throws, current is never set to 2, so the stored version is
					// not advanced by this step.
					database.ExecuteScalarSql("ALTER TABLE [administratieinfo] ADD COLUMN [lastfqpath] VARCHAR NULL;");
					current = 2;
					database.ExecuteSql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SQLiteException ex)
				{
					WriteDBUpdateException(current, ex);
				}
			}
			// Version 3
			if(current < 3)
			{
				// Here we just add a table files
				try
				{
					// The existence check lets this step pass on a database that RebuildDB already
					// gave a files table.
					if(!TableExists("files"))
					{
						// Create the tabel
						database.ExecuteNonQuerySql("CREATE TABLE [files] ([directory] nchar(128), [filename] nchar(128), [created] datetime, [modified] datetime, [data] blob, [npart] int, [nparts] int, [length] int )");
					}
					current = 3;
					database.ExecuteSql("UPDATE [settings] SET [value] = '" + current.ToString(CultureInfo.InvariantCulture) + "' WHERE [key] = 'dbversion';");
				}
				catch (SQLiteException ex)
				{
					WriteDBUpdateException(current, ex);
				}
			}
			// Version 5
			if(current < 5)
			{
				// Here we just add the column
				try
				{
					// RebuildDB creates arproprinter with arprosettings already present; in that
					// case this step only records version 5.
					if(!ColumnExists("arproprinter", "arprosettings"))
					{
						database.ExecuteNonQuerySql("ALTER TABLE [arproprinter] ADD [arprosettings] text;");
					}
					current = 5;
					database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString() + "' WHERE [key] = 'dbversion';");
				}
				catch (SQLiteException ex)
				{
					WriteDBUpdateException(current, ex);
				}
			}
		}

		/// <summary>
		/// True only when the query returns two rows, one for each of the two table
		/// names listed in the filter.
		/// </summary>
		public override bool TestDatabase()
		{
			bool ret = false;

			DataSet ds = database.ExecuteSql("SELECT [name] FROM [sqlite_master] WHERE [type]='table' AND [name] IN ('settings','administratieinfo');");
			if(ds != null)
			{
				if(ds.Tables.Count > 0)
				{
					// Check for number of rows
					if(ds.Tables[0].Rows.Count >= 2)
					{
						ret = true;
					}
				}
				// The DataSet is disposed whatever the row count; a null DataSet leaves the result
				// false.
				ds.Dispose();
			}
			return ret;
		}

		public override bool TableExists(string tableName)
		{
			bool ret = false;
			// EscapeString's output is placed directly after '=', so it has to yield a complete
			// quoted SQL literal.
			DataSet ds = database.ExecuteSql("SELECT [name] FROM [sqlite_master] WHERE [type]='table' AND [name] = " + Renterel.DataLayer.Database.EscapeString(tableName) + ";");
			if(ds != null)
			{
				if(ds.Tables.Count > 0)
				{
					if(ds.Tables[0].Rows.Count > 0)
					{
						ret = true;
					}
				}
				ds.Dispose();
			}
			return ret;
		}
		/// <summary>
		/// Scans every table_info row and compares its name column with colName in invariant upper
		/// case, so 'ARPROSETTINGS' matches 'arprosettings'; a table with no rows returned gives
		/// false.
		/// </summary>
		public bool ColumnExists(string tableName, string colName)
		{
			bool ret = false;
			DataSet ds = database.ExecuteSql("pragma table_info(" + Renterel.DataLayer.Database.EscapeString(tableName) + ")");
			if(ds != null)
			{
				if(ds.Tables.Count > 0)
				{
					foreach(DataRow r in ds.Tables[0].Rows)
					{
						if(r["name"].ToString().ToUpper(CultureInfo.InvariantCulture) == colName.ToUpper(CultureInfo.InvariantCulture))
						{
							ret = true;
						}
					}
				}
				ds.Dispose();
			}
			return ret;
		}

		/// <summary>
		/// Each table is created only when missing, so existing tables and their data are left
		/// untouched.
		/// </summary>
		public override void RebuildDB()
		{
			if(!TableExists("keys"))
			{
				// Create the tabel
				database.ExecuteNonQuerySql("CREATE TABLE [keys] ([tablename] TEXT, [lastvalue] INTEGER)");
			}
			if(!TableExists("settings"))
			{
				// Create the tabel
				database.ExecuteNonQuerySql("CREATE TABLE [settings] ([key] TEXT, [value] TEXT)");
			}
			if(!TableExists("administratieinfo"))
			{
				// Create the tabel
				database.ExecuteNonQuerySql("CREATE TABLE [administratieinfo] ([id] int, [naam] nchar(128), [type] int, [dbnaam] nchar(128), [username] nchar(128), [password] nchar(128), [dbserver] nchar(128),[deleted] int)");
			}
			if(!TableExists("files"))
			{
				// Create the tabel
				database.ExecuteNonQuerySql("CREATE TABLE [files] ([directory] nchar(128), [filename] nchar(128), [created] datetime, [modified] datetime, [data] blob, [npart] int, [nparts] int, [length] int )");
			}
			if(!TableExists("arproprinter"))
			{
				// Create the tabel
				database.ExecuteNonQuerySql("CREATE TABLE [arproprinter] ([ID] int, [deleted] int, [naam] nchar(128), [windowsname] nchar(128), [settings] text, [arprosettings] text)");
			}
		}

		/// <summary>
		/// DateTime becomes ISO text through Conversions.ToIsoDate, and strings go through
		/// EscapeString; anything else uses ToString, so a null o throws NullReferenceException.
		/// </summary>
		internal override string ToDBString(object o)
		{
			if(o is DateTime)
				return Conversions.ToIsoDate((DateTime)o);
			if(o is string)
				return Renterel.DataLayer.Database.EscapeString(o.ToString());

			return o.ToString();
		}
		#endregion
		
		#region " Error handling "
		/// <summary>
		/// Logs only when database.logs is set; the version in the message is the one reached
		/// before the failing statement.
		/// </summary>
		protected void WriteDBUpdateException(int currentVersion, Exception ex)
		{
			if(database.logs != null)
				WriteErrorLog(database.logs, "DB Update error. Version: " + currentVersion.ToString() + ", Message: " + ex.Message);		
		}

		/// <summary>
		/// A null log or a null ErrorLog makes this a no-op.
		/// </summary>
		public static void WriteErrorLog(ILog log, string line)
		{
			if(log != null && log.ErrorLog != null)
				log.ErrorLog.Write(line);		
		}
		#endregion
	}
}
