/*
 * Bank settings table for SQL. FlagDeleteCommand returns the plain DeleteCommand, so asking to
 * flag rows as deleted removes them outright.
 */
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	public class BankSettingsTableSQL : BankSettingsTableSQLBase
	{
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            return this.DeleteCommand(ids);
        }

        public BankSettingsTableSQL(Administratie database)
            : base(database)
        {
        }
	}
}
