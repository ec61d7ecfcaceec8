/*
 * Bank settings rows get a flag-delete command identical to their plain DeleteCommand; nothing
 * else is overridden.
 */
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class BankSettingsTableSQLite : BankSettingsTableSQLiteBase 
    {
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			return DeleteCommand(ids);
		}

		public BankSettingsTableSQLite(Administratie database) : base(database) { }
	}
}
