/*
 * Empty subclass that uses DatabaseEventQueryProcessorSQLiteBase's translation as it is.
 */
using Renterel.DataLayer.Tables;
using Renterel.DataLayer.Tables.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	internal class DatabaseEventQueryProcessorSQLite : DatabaseEventQueryProcessorSQLiteBase
	{
	}//end class DatabaseEventQueryProcessorSQLite
}
