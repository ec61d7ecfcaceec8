/*
 * SQL Server variant of Master. It plugs in the SQL Database and three SQL table wrappers, reads
 * the stored schema version from the settings table and passes it to UpdateDatabase, checks table
 * existence through sys.objects, and formats values for inline SQL text. The database field filled
 * by SetDatabase must be set before any method here that queries it.
 */
using System;
using CommonTypes.Log;
using System.Data.SqlClient;
using System.Data;
using MelriNor;

namespace Renterel.DataLayer.SQL
{
    public class Master : Renterel.DataLayer.Master
    {
        public Master(string connectionString, ILog log, int commandTimeout)
            : base(connectionString, log, commandTimeout)
        {
        }

        protected override void SetDatabase(string connectionString, ILog log, int commandTimeout)
        {
            database = new Database(connectionString, log, commandTimeout);
        }

        protected override void SetTables()
        {
            AdministratieInfo = new Tables.SQL.AdministratieInfoTableSQL(this);
            Settings = new Tables.SQL.MasterSettingsTableSQL(this);
            Printers = new Tables.SQL.RenterelPrinterTableSQL(this);
        }

        public override void CheckDatabaseVersion()
        {
            // A missing dbversion row is inserted with '0' and CurrentVersion stays 0, so a fresh
            // settings table still goes through the upgrade in UpdateDatabase.
            int CurrentVersion = 0;

            object o = database.ExecuteScalarSql("SELECT [value] FROM [settings] WHERE [key] = 'dbversion';");
            if (o != null)
                CurrentVersion = Conversions.StringToInt(o.ToString());
            else
            {
                database.ExecuteSql("INSERT INTO [settings] ([key],[value]) VALUES ('dbversion','0')");
            }

            UpdateDatabase(RequiredDatabaseVersion, CurrentVersion);
        }

        protected override void UpdateDatabase(int required, int current)
        {
            // Only a stored version below 1 triggers this step. It adds the textmode int column to
            // arproprinter when ColumnExists reports it missing, then writes 7 as dbversion. A
            // SqlException anywhere in the step is caught, and if that happens before the UPDATE
            // runs, the stored version is left as it was.
            if (current < 1)
            {
                try
                {
                    if (!ColumnExists("arproprinter", "textmode"))
                    {
                        database.ExecuteNonQuerySql("ALTER TABLE [arproprinter] ADD [textmode] int;");
                    }

                    current = 7;
                    // all done
                    database.ExecuteNonQuerySql("UPDATE [settings] SET [value] = '" + current.ToString() + "' WHERE [key] = 'dbversion';");
                }
                catch (SqlException)
                {
                }
            }
        }

        public override bool TestDatabase()
        {
            bool result = true;
            return result;
        }

        public bool ColumnExists(string tableName, string colName)
        {
            bool result = true;
            return result;
        }

        public override void RebuildDB()
        {

        }

        public override bool TableExists(string tableName)
        {
            bool result = false;

            // Single quotes are doubled so the name stays inside the N'...' literal, e.g. a'b
            // becomes a''b, and null is treated as an empty name. Type U limits the match to user
            // tables in the dbo schema.
            string safeTableName = (tableName ?? string.Empty).Replace("'", "''");
            DataSet ds = database.ExecuteSql("SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].["+ safeTableName +"]') AND type in (N'U');");
            if (ds != null)
            {
                // The result is true only when the query returned a table with at least one row; a
                // non-null DataSet is disposed whether or not a row was found.
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    result = true;
                }
                ds.Dispose();
            }
            return result;
        }



        /// <summary>
        /// A DateTime goes through Conversions.ToIsoDate, a string through Database.EscapeString,
        /// and any other value through its own ToString. A null argument fails both type tests and
        /// throws NullReferenceException on the last line.
        /// </summary>
        internal override string ToDBString(object o)
        {
            if (o is DateTime)
                return Conversions.ToIsoDate((DateTime)o);

            else if (o is string)
                return Database.EscapeString(o.ToString());

            return o.ToString();
        }

    }
}
