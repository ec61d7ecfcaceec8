/*
 * Stores string settings by key in a SQL [settings] table. GetSetting reads one value, and
 * SetSetting replaces it by deleting and then inserting in one batch. Keys and values go through
 * Database.EscapeString before being concatenated into the SQL text. The inherited row commands
 * and row allocation all throw NotImplementedException, so only these two calls work on this
 * table.
 */
using System;
using System.Data;
using System.Text;

namespace Renterel.DataLayer.Tables.SQL {
    public class MasterSettingsTableSQL : MasterSettingsTable {

        public MasterSettingsTableSQL(Renterel.DataLayer.Master database)
            : base(database) {
        }

        /// <summary>
        /// Every generic row command below throws, so callers must read and write through
        /// GetSetting and SetSetting.
        /// </summary>
        internal override string UndeleteCommand(MelriNor.Data.IntCollection ids) {
            throw new NotImplementedException("Action not supported");
        }

        internal override string FlagDeleteCommand(MelriNor.Data.IntCollection ids) {
            throw new NotImplementedException("Action not supported");
        }

        internal override string PurgeCommand() {
            throw new NotImplementedException("Action not supported");
        }

        internal override string DeleteCommand(MelriNor.Data.IntCollection ids) {
            throw new NotImplementedException("Action not supported");
        }
        internal override string InsertCommand(CommonTypes.Entities.BaseEntity item, bool keepCM) {
            throw new NotImplementedException("Action not supported");
        }

        internal override string UpdateCommand(CommonTypes.Entities.BaseEntity item, bool keepCM) {
            throw new NotImplementedException("Action not supported");
        }

        internal override int AllocateRows(string tableName, int rowsToAllocate) {
            throw new NotImplementedException("Action not supported");
        }

        public override string GetSetting(string stateKey) {
            // Stays empty when the query returns null, no table or no row, so a missing key cannot
            // be told apart from an empty stored value.
            string result = "";
            System.Data.DataSet dataset = Database.ExecuteSql("SELECT [value] FROM [settings] WHERE [key] = " + Renterel.DataLayer.Database.EscapeString(stateKey));
            if (dataset != null) {
                if (dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0) {
                    // Takes the first column of the first row and trims it, so a stored "  EUR "
                    // comes back as "EUR".
                    result = dataset.Tables[0].Rows[0][0].ToString().Trim();
                }
                dataset.Dispose();
            }
            return result;
        }

        public override void SetSetting(string stateKey, string stateText) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Deleting first means the key ends with just the newly inserted row, whether or not
            // it existed before. Both statements are sent in a single ExecuteNonQuerySql call.
            sb.Append("DELETE FROM [settings] WHERE [key]=" + Renterel.DataLayer.Database.EscapeString(stateKey) + ";\r\n");
            sb.Append("INSERT INTO settings ([key],[value]) VALUES (" + Renterel.DataLayer.Database.EscapeString(stateKey) + "," + Renterel.DataLayer.Database.EscapeString(stateText) + ");\r\n");
            Database.ExecuteNonQuerySql(sb.ToString());
        }

    }
}
