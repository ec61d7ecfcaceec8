/*
 * Instance rows need no SQLite-specific behaviour beyond building their flag-delete command from
 * the plain DeleteCommand.
 */
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class RenterelInstanceTableSQLite : RenterelInstanceTableSQLiteBase
	{
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			return DeleteCommand(ids);
		}

		public RenterelInstanceTableSQLite(Administratie database) : base(database) { }
	}
}
