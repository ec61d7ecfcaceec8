/*
 * Adds one case to the shared rekeningschema clause mapping: an ID clause with SubItemMatch
 * becomes a subquery over Rekeningkaart_SubRekeningKaart that selects every SubRekID linked to the
 * given RekID values.
 */
using CommonTypes.Clauses;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
    internal class RekeningkaartQueryProcessorSQLite : RekeningkaartQueryProcessorSQLiteBase
    {
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    // clause.Value is inserted verbatim into RekID IN (...).
                    if (clause.MatchType == ClauseMatchType.SubItemMatch)
                        return "([rekeningschema].ID IN (SELECT SubRekID FROM Rekeningkaart_SubRekeningKaart WHERE RekID IN (" + clause.Value.ToString() + ")))";
                    break;
            }
            // Other match types for this entity fall through to the base processor.
            return base.ProcessClauseEntity(clause, batchCmd);
        }
    }
}
