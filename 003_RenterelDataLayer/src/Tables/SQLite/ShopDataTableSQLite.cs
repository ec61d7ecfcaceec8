/*
 * SQLite ShopData table and query processor used as inherited, except FlagDeleteCommand, which
 * returns the hard DeleteCommand, so flag-deleting ShopData rows removes them.
 */
using Renterel.DataLayer;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class ShopDataTableSQLite : ShopDataTableSQLiteBase
	{
		public ShopDataTableSQLite(Administratie database) : base (database){}

		internal override string FlagDeleteCommand(IntCollection ids)
		{
			return DeleteCommand(ids);	
		}

	}

	internal class ShopDataQueryProcessorSQLite: ShopDataQueryProcessorSQLiteBase {}
}
