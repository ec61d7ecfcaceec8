/*
 * Translates the generic filter, sort and grouping entities of a query into column references on
 * the [rekeningschema] table for a SQL search command. ProcessClauseEntity returns a WHERE
 * fragment as text. ProcessOrderEntity and ProcessGroupByEntity instead append to the command's
 * OrderFields and GroupFields lists. Each method maps its own set of entities and passes anything
 * else to the QueryProcessor base, so when a column is added, all three switches must be updated
 * by hand to stay in step.
 */
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// Holds no state of its own, only the column mapping; Init, ProcessQuery and every entity not
    /// listed here are left to the QueryProcessor base.
    /// </summary>
    internal abstract class RekeningkaartQueryProcessorSQLBase : QueryProcessor
    {
        #region Query
        /// <summary>
        /// Builds one WHERE fragment by passing the column name, match type and value to
        /// WhereClause and returning its text; batchCmd is used only when handing an unmapped
        /// entity to the base.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    // ID is the only column written without square brackets. The fourth
                    // WhereClause argument is false here and for code, btwcode, parentid, deleted
                    // and defaulttgr, and true for description, type, subtype, defaultdesc,
                    // balansvw and extra. When adding a column, copy the flag of a comparable one.
                    return (new WhereClause("[rekeningschema].ID", clause.MatchType, clause.Value, false)).ToString();
                case ClauseEntity.Code:
                    return (new WhereClause("[rekeningschema].[code]", clause.MatchType, clause.Value, false)).ToString();
                case ClauseEntity.Description:
                    return (new WhereClause("[rekeningschema].[description]", clause.MatchType, clause.Value, true)).ToString();
                case ClauseEntity.RekType:
                    return (new WhereClause("[rekeningschema].[type]", clause.MatchType, clause.Value, true)).ToString();
                case ClauseEntity.SubType:
                    return (new WhereClause("[rekeningschema].[subtype]", clause.MatchType, clause.Value, true)).ToString();
                case ClauseEntity.BTWCode:
                    return (new WhereClause("[rekeningschema].[btwcode]", clause.MatchType, clause.Value, false)).ToString();
                case ClauseEntity.DefaultDesc:
                    return (new WhereClause("[rekeningschema].[defaultdesc]", clause.MatchType, clause.Value, true)).ToString();
                case ClauseEntity.BalansVW:
                    return (new WhereClause("[rekeningschema].[balansvw]", clause.MatchType, clause.Value, true)).ToString();
                case ClauseEntity.ParentID:
                    return (new WhereClause("[rekeningschema].[parentid]", clause.MatchType, clause.Value, false)).ToString();
                case ClauseEntity.Deleted:
                    return (new WhereClause("[rekeningschema].[deleted]", clause.MatchType, clause.Value, false)).ToString();
                case ClauseEntity.DefaultTgr:
                    return (new WhereClause("[rekeningschema].[defaulttgr]", clause.MatchType, clause.Value, false)).ToString();
                case ClauseEntity.Extra:
                    return (new WhereClause("[rekeningschema].[extra]", clause.MatchType, clause.Value, true)).ToString();
                // Created and Modified have no case here, unlike in ProcessOrderEntity, so
                // filtering on them rests entirely on what the base does with those entities.
                default:
                    return (base.ProcessClauseEntity(clause, batchCmd));
            }
        }
        #endregion

        #region Order By
        /// <summary>
        /// Each call appends exactly one ORDER BY term to batchCmd.OrderFields and returns nothing;
        /// unmapped entities are left for the base to append or ignore.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Ascending leaves the suffix empty and so falls back on the SQL default of ascending
            // order; for example, Code with Descending yields "[rekeningschema].[code] DESC".
            string applyDesc = "";
            if (item.SortingOrder == Direction.Descending)
                applyDesc = " DESC";
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[rekeningschema].ID" + applyDesc);
                    break;
                case ClauseEntity.Code:
                    batchCmd.OrderFields.Add("[rekeningschema].[code]" + applyDesc);
                    break;
                case ClauseEntity.Description:
                    batchCmd.OrderFields.Add("[rekeningschema].[description]" + applyDesc);
                    break;
                case ClauseEntity.RekType:
                    batchCmd.OrderFields.Add("[rekeningschema].[type]" + applyDesc);
                    break;
                case ClauseEntity.SubType:
                    batchCmd.OrderFields.Add("[rekeningschema].[subtype]" + applyDesc);
                    break;
                case ClauseEntity.BTWCode:
                    batchCmd.OrderFields.Add("[rekeningschema].[btwcode]" + applyDesc);
                    break;
                case ClauseEntity.DefaultDesc:
                    batchCmd.OrderFields.Add("[rekeningschema].[defaultdesc]" + applyDesc);
                    break;
                case ClauseEntity.BalansVW:
                    batchCmd.OrderFields.Add("[rekeningschema].[balansvw]" + applyDesc);
                    break;
                case ClauseEntity.ParentID:
                    batchCmd.OrderFields.Add("[rekeningschema].[parentid]" + applyDesc);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[rekeningschema].[deleted]" + applyDesc);
                    break;
                case ClauseEntity.DefaultTgr:
                    batchCmd.OrderFields.Add("[rekeningschema].[defaulttgr]" + applyDesc);
                    break;
                case ClauseEntity.Extra:
                    batchCmd.OrderFields.Add("[rekeningschema].[extra]" + applyDesc);
                    break;
                // Created and Modified are sortable here although neither the WHERE mapping nor
                // the GROUP BY mapping has a case for them.
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[rekeningschema].[created]" + applyDesc);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[rekeningschema].[modified]" + applyDesc);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }
        #endregion

        #region GroupBy
        /// <summary>
        /// Adds the bare column name, with no direction, to batchCmd.GroupFields; it maps the same
        /// twelve entities as the WHERE switch and leaves Created, Modified and all others to the
        /// base.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[rekeningschema].ID");
                    break;
                case ClauseEntity.Code:
                    batchCmd.GroupFields.Add("[rekeningschema].[code]");
                    break;
                case ClauseEntity.Description:
                    batchCmd.GroupFields.Add("[rekeningschema].[description]");
                    break;
                case ClauseEntity.RekType:
                    batchCmd.GroupFields.Add("[rekeningschema].[type]");
                    break;
                case ClauseEntity.SubType:
                    batchCmd.GroupFields.Add("[rekeningschema].[subtype]");
                    break;
                case ClauseEntity.BTWCode:
                    batchCmd.GroupFields.Add("[rekeningschema].[btwcode]");
                    break;
                case ClauseEntity.DefaultDesc:
                    batchCmd.GroupFields.Add("[rekeningschema].[defaultdesc]");
                    break;
                case ClauseEntity.BalansVW:
                    batchCmd.GroupFields.Add("[rekeningschema].[balansvw]");
                    break;
                case ClauseEntity.ParentID:
                    batchCmd.GroupFields.Add("[rekeningschema].[parentid]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[rekeningschema].[deleted]");
                    break;
                case ClauseEntity.DefaultTgr:
                    batchCmd.GroupFields.Add("[rekeningschema].[defaulttgr]");
                    break;
                case ClauseEntity.Extra:
                    batchCmd.GroupFields.Add("[rekeningschema].[extra]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
        #endregion
    }
}
