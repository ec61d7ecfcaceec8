/*
 * Serves the database event table: flag deletes use the plain delete command, and two MAX(id)
 * scalars give the next id and the last id for polling.
 */
using System;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;
using System.Globalization;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class DatabaseEventTableSQLite : DatabaseEventTableSQLiteBase
	{
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			return DeleteCommand(ids);
		}

		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			object res = Database.ExecuteScalarSql("SELECT ifnull(MAX([id]),1) FROM [DatabaseEvent]");
			if (res == null)
				return 1;
			// Returns one past the highest id, e.g. a highest id of 41 gives 42.
			return Convert.ToInt32(res, CultureInfo.InvariantCulture) + 1;
		}

		public override int LastPollId()
		{
			object res = Database.ExecuteScalarSql("SELECT ifnull(MAX([id]),0) FROM [DatabaseEvent]");
			if (res == null)
				return 0;
			return Convert.ToInt32(res, CultureInfo.InvariantCulture);
		}

		public DatabaseEventTableSQLite(Administratie database) : base(database) { }
	}
}
