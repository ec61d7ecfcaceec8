/*
 * Binds the printer table to the Master database instead of an Administratie, with no
 * SQLite-specific overrides.
 */
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class RenterelPrinterTableSQLite : RenterelPrinterTableSQLiteBase 
    {
		public RenterelPrinterTableSQLite(Master database) : base(database) { }
	}
}
