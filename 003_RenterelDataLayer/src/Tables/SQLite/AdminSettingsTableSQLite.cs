/*
 * Stores settings on SQLite as rows of key and value in a settings table. A read returns the
 * trimmed value of the first matching row, or an empty string. A write replaces a key by deleting
 * its rows and then inserting one new row. The generic row commands that the Table base requires
 * all throw NotImplementedException, so the base's insert, update, delete, purge and ID allocation
 * cannot be used here.
 */
using System;
using System.Data;
using MelriNor.Data;
using MelriNor;
using CommonTypes;
using CommonTypes.Entities;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class AdminSettingsTableSQLite : AdminSettingsTable
	{
		public AdminSettingsTableSQLite(Administratie database): base(database) { }

		internal override string UndeleteCommand(IntCollection ids)
		{
			throw new NotImplementedException("Action not supported");
		}
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			throw new NotImplementedException("Action not supported");
		}
		internal override String PurgeCommand()
		{
			throw new NotImplementedException("Action not supported");
		}
		internal override String DeleteCommand(IntCollection ids)
		{
			throw new NotImplementedException("Action not supported");
		}
		internal override String InsertCommand(BaseEntity item, bool keepCM)
		{
			throw new NotImplementedException("Action not supported");
		}
		internal override String UpdateCommand(BaseEntity item, bool keepCM)
		{
			throw new NotImplementedException("Action not supported");
		}
		internal override int AllocateRows(String tableName, int rowsToAllocate)
		{
			throw new NotImplementedException("Action not supported");
		}
		public override string GetSetting(string stateKey)
		{
			string stateText = "";
			DataSet ds = this.Database.ExecuteSql("SELECT [value] FROM [settings] WHERE [key] = " + Renterel.DataLayer.Database.EscapeString(stateKey));
			if (ds != null)
			{
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					// Reads column 0 of row 0 only; a missing key and a stored empty value both
					// give "", and surrounding whitespace is dropped.
					stateText = ds.Tables[0].Rows[0][0].ToString().Trim();
				}
				ds.Dispose();
			}
			return stateText;
		}
		public override void SetSetting(string stateKey, string stateText)
		{
			// Delete-then-insert leaves at most one row per key however many existed before; the
			// two statements run separately, so if the insert fails the key is absent.
			this.Database.ExecuteNonQuerySql("DELETE FROM [settings] WHERE [key]=" + Renterel.DataLayer.Database.EscapeString(stateKey));
			this.Database.ExecuteNonQuerySql("INSERT INTO settings ([key],[value]) VALUES (" + Renterel.DataLayer.Database.EscapeString(stateKey) + "," + Renterel.DataLayer.Database.EscapeString(stateText) + ")");
		}
	}
}//end namespace
