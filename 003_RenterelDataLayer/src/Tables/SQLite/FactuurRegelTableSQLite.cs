/*
 * Keeps invoice lines in step with invoices. It removes lines whose invoice is gone, or all lines
 * of one invoice, reorders lines by rank, and uses the plain delete command for flag deletes.
 */
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class FactuurRegelTableSQLite : FactuurRegelTableSQLiteBase
	{
		public override void CleanupRegels()
		{
			Database.ExecuteNonQuerySql("DELETE FROM [factuurregel] WHERE [factuurid] NOT IN (SELECT [id] FROM [factuur])");
		}

		public override void DeleteLinkAndItem(int factuurId)
		{
			Database.ExecuteSql("DELETE FROM [factuurregel] WHERE [factuurid]=" + factuurId.ToString() + ";\r\n");
		}

		public override void UpdateRank(int id, int rank)
		{
			// Ids of zero or less are ignored; any rank value is written as given.
			if (id > 0)
			{
				Database.ExecuteNonQuerySql("UPDATE [factuurregel] SET [rank]=" + rank.ToString()+ " WHERE [id]="+id.ToString());
			}
		}

		internal override string FlagDeleteCommand(IntCollection ids)
		{
			return DeleteCommand(ids);
		}

		public FactuurRegelTableSQLite(Administratie database) : base(database) { }
	}
}
