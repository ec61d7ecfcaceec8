/*
 * Invoice line table for SQL. It removes orphaned lines, deletes all lines of one invoice, updates
 * a line's rank, and turns flag deletes into hard deletes.
 */
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	public class FactuurRegelTableSQL : FactuurRegelTableSQLBase
	{
        public override void CleanupRegels()
        {
            // Removes lines whose factuurid matches no factuur row. Lines of invoices that are
            // only flagged deleted are kept, because those rows still exist.
            Database.ExecuteNonQuerySql("DELETE FROM [factuurregel] WHERE [factuurid] NOT IN (SELECT [id] FROM [factuur])");
        }

        public override void DeleteLinkAndItem(int factuurId)
        {
            // Sent through ExecuteSql, the call that returns a dataset, unlike the other
            // statements in this class.
            Database.ExecuteSql("DELETE FROM [factuurregel] WHERE [factuurid]=" + factuurId.ToString() + ";\r\n");
        }

        public override void UpdateRank(int id, int rank)
        {
            // Ids of zero or less are ignored, and no statement is sent.
            if (id > 0)
            {
                Database.ExecuteNonQuerySql("UPDATE [factuurregel] SET [rank]=" + rank.ToString() + " WHERE [id]=" + id.ToString());
            }
        }

        internal override string FlagDeleteCommand(IntCollection ids)
        {
            return this.DeleteCommand(ids);
        }

        public FactuurRegelTableSQL(Administratie database)
            : base(database)
        {
        }
	}
}
