/*
 * Sets the actief column of boekjaar rows with direct UPDATE statements. ClearActief resets every
 * row to 0 and SetActief sets one row to 1, so calling them in that order leaves exactly one
 * active row.
 */
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQL
{
    public class BoekjaarTableSQL : BoekjaarTableSQLBase
    {
        public override void ClearActief()
        {
            Database.ExecuteNonQuerySql("UPDATE [boekjaar] SET [actief]=0");
        }

        public override void SetActief(int id)
        {
            // Ids of zero or less are ignored, and no statement is sent.
            if (id > 0)
            {
                Database.ExecuteNonQuerySql("UPDATE [boekjaar] SET [actief]=1 WHERE id=" + id.ToString());
            }
        }

        public BoekjaarTableSQL(Administratie database)
            : base(database)
        {
        }
    }
}
