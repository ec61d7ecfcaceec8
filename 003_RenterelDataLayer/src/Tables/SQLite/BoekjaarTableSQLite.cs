/*
 * Manages which booking year is active: ClearActief resets the flag on every row, and SetActief
 * flags one id, ignoring ids of zero or less.
 */
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class BoekjaarTableSQLite : BoekjaarTableSQLiteBase
	{
		public override void ClearActief()
		{
			Database.ExecuteNonQuerySql("UPDATE [boekjaar] SET [actief]=0");
		}

		public override void SetActief(int id)
		{
			if (id > 0)
			{
				Database.ExecuteNonQuerySql("UPDATE [boekjaar] SET [actief]=1 WHERE id=" + id.ToString());
			}
		}


		public BoekjaarTableSQLite(Administratie database) : base(database) { }
	}
}
