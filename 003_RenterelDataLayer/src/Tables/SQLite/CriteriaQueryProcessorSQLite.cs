/*
 * Empty subclass of CriteriaQueryProcessorSQLiteBase that inherits all its query translation
 * unchanged.
 */
using Renterel.DataLayer.Tables;
using Renterel.DataLayer.Tables.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	internal class CriteriaQueryProcessorSQLite : CriteriaQueryProcessorSQLiteBase
	{
	}//end class CriteriaQueryProcessorSQLite
}
