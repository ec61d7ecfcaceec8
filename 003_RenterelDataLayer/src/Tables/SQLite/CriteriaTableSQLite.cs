/*
 * Criteria rows use the plain delete command for flag deletes, and MaxRank reads the highest rank.
 */
using System;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class CriteriaTableSQLite : CriteriaTableSQLiteBase 
    {
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			return DeleteCommand(ids);
		}

		public override int MaxRank()
		{
			int retval = 0;
			object obj = Database.ExecuteScalarSql("SELECT MAX(Rank) FROM Criteria");
			// An empty table makes MAX return NULL, read as DBNull, so 0 comes back.
			if (obj != null && obj != DBNull.Value)
				retval = Convert.ToInt32(obj);

			return retval;
		}


		public CriteriaTableSQLite(Administratie database) : base(database) { }
	}
}
