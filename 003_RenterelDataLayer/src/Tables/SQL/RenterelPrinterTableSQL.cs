/*
 * Printer table for SQL, built on the Master database and adding nothing to its base class.
 */
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	public class RenterelPrinterTableSQL : RenterelPrinterTableSQLBase
	{
		public RenterelPrinterTableSQL(Master database) : base(database)
		{
		}
	}
}
