/*
 * Reads and writes key/value pairs in the settings table through the database object passed to the
 * base class. Every generic row command (insert, update, delete, flag delete, undelete, purge and
 * row allocation) throws NotImplementedException, so GetSetting and SetSetting are the only
 * operations that work. GetSetting returns the first stored value for a key, trimmed, or an empty
 * string. SetSetting replaces a key by deleting its rows and then inserting a new one.
 */
using System;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQL
{
    public class AdminSettingsTableSQL : AdminSettingsTable
    {
        public AdminSettingsTableSQL(Administratie database)
            : base(database)
        {
        }

       #region Protected stuff

        /// <summary>
        /// Each of these overrides throws NotImplementedException, so any base-class path that
        /// builds a generic row command for this table fails when it is called.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string FlagDeleteCommand(IntCollection ids)
        {
           throw new NotImplementedException("Action not supported");
        }

        internal override string PurgeCommand()
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string DeleteCommand(IntCollection ids)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            throw new NotImplementedException("Action not supported");
        }

        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            throw new NotImplementedException("Action not supported");
        }

       #endregion

        public override string GetSetting(string stateKey)
        {
            // The empty string is returned when the dataset is null, has no tables or has no
            // matching row. Because of this, a missing key looks the same as a key stored with an
            // empty value.
            string result = "";

            System.Data.DataSet ds = Database.ExecuteSql("SELECT [value] FROM [settings] WHERE [key] = " + Database.EscapeString(stateKey));

            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first column of the first row is read, so if a key has several rows
                    // the first one returned wins. Trim strips padding, so "abc  " becomes "abc".
                    result = ds.Tables[0].Rows[0][0].ToString().Trim();
                }

                ds.Dispose();
            }

            return result;
        }

        public override void SetSetting(string stateKey, string stateText)
        {
            // The delete runs before the insert so that the key ends up with a single row. The two
            // statements are sent as separate calls.
            Database.ExecuteNonQuerySql("DELETE FROM [settings] WHERE [key]=" + Database.EscapeString(stateKey));
            Database.ExecuteNonQuerySql("INSERT INTO settings ([key],[value]) VALUES (" + Database.EscapeString(stateKey) + "," + Database.EscapeString(stateText) + ")");
        }
    }
}
