/*
 * Concrete SQLite Valuta table and query processor, both adding nothing to their base classes.
 */
using Renterel.DataLayer;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class ValutaTableSQLite : ValutaTableSQLiteBase
	{
		public ValutaTableSQLite(Administratie database) : base (database){}
		
	}

	internal class ValutaQueryProcessorSQLite: ValutaQueryProcessorSQLiteBase {}
}
