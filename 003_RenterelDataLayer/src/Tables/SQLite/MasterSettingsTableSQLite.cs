/*
 * Key/value settings store for the SQLite master database. Every generic row command throws
 * NotImplementedException, leaving GetSetting and SetSetting as the only working operations.
 * GetSetting returns the first stored value for a key, trimmed, or an empty string. SetSetting
 * replaces the key with one command that deletes and then inserts.
 */
using System;
using System.Text;
using System.Data;
using CommonTypes;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQLite
{
    public class MasterSettingsTableSQLite : MasterSettingsTable
    {
        public MasterSettingsTableSQLite(Master database)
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
            // matching row, so a missing key looks like an empty value.
            string result = "";

            DataSet ds = Database.ExecuteSql("SELECT [value] FROM [settings] WHERE [key] = " + Database.EscapeString(stateKey));

            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first column of the first row is read, and Trim strips padding, so
                    // "abc  " becomes "abc".
                    result = ds.Tables[0].Rows[0][0].ToString().Trim();
                }

                ds.Dispose();
            }

            return result;
        }

        public override void SetSetting(string stateKey, string stateText)
        {
            StringBuilder sql = new StringBuilder();

            // The delete and the insert are joined with semicolons and sent in a single
            // ExecuteNonQuerySql call. The delete comes first so the key is left with a single
            // row.
            sql.Append("DELETE FROM [settings] WHERE [key]=" + Database.EscapeString(stateKey) + ";\r\n");
            sql.Append("INSERT INTO settings ([key],[value]) VALUES (" + Database.EscapeString(stateKey) + "," + Database.EscapeString(stateText) + ");\r\n");

            Database.ExecuteNonQuerySql(sql.ToString());
        }
    }
}
