/*
 * Translates generic query clauses into SQL for the rekeningschema table. ProcessClauseEntity
 * returns a WHERE fragment built by WhereClause, while ProcessOrderEntity and ProcessGroupByEntity
 * append column expressions to the SearchCommand's OrderFields and GroupFields lists. Each method
 * maps a ClauseEntity to one column and passes any entity it does not list to the QueryProcessor
 * base. The sets differ: ordering also maps Created and Modified, which the filter and group-by
 * switches leave to the base. RekeningkaartQueryProcessorSQLite derives from this class to add
 * hierarchy matching.
 */
using CommonTypes.Clauses;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
    /// <summary>
    /// Abstract so that the concrete SQLite processor can override ProcessClauseEntity for special
    /// match types and still reuse this column mapping through base calls.
    /// </summary>
    internal abstract class RekeningkaartQueryProcessorSQLiteBase : QueryProcessor
    {
        /// <summary>
        /// Returns the fragment as text: WhereClause combines the column, the clause's match type
        /// and value, and ToString renders it. The last constructor argument is true for
        /// description, type, subtype, defaultdesc, balansvw and extra and false for the other
        /// columns; the same set is sorted with COLLATE NOCASE in ProcessOrderEntity, so a new
        /// column should go in the same group in all three switches.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    // The id column is written without brackets here and in the order and group
                    // switches; SQLite accepts both forms for this name.
                    return new WhereClause("[rekeningschema].id", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Code:
                    return new WhereClause("[rekeningschema].[code]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Description:
                    return new WhereClause("[rekeningschema].[description]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.RekType:
                    return new WhereClause("[rekeningschema].[type]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.SubType:
                    return new WhereClause("[rekeningschema].[subtype]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.BTWCode:
                    return new WhereClause("[rekeningschema].[btwcode]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DefaultDesc:
                    return new WhereClause("[rekeningschema].[defaultdesc]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.BalansVW:
                    return new WhereClause("[rekeningschema].[balansvw]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.ParentID:
                    return new WhereClause("[rekeningschema].[parentid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Deleted:
                    return new WhereClause("[rekeningschema].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DefaultTgr:
                    return new WhereClause("[rekeningschema].[defaulttgr]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Extra:
                    return new WhereClause("[rekeningschema].[extra]", clause.MatchType, clause.Value, true).ToString();

                default:
                    // Entities without a rekeningschema column here, such as Created or Modified,
                    // are passed on to QueryProcessor unchanged.
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Apply an order by-clause
        /// </summary>
        /// <param name="item">OrderBy clause</param>
        /// <param name="batchCmd">Current search command</param>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Any direction other than Descending leaves dir empty, so SQLite's default ascending
            // order applies; a descending Code sort adds "[rekeningschema].[code] desc".
            string dir = "";
            if (item.SortingOrder == Direction.Descending)
                dir = " desc";
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[rekeningschema].id" + dir);
                    break; 
                case ClauseEntity.Code:
                    batchCmd.OrderFields.Add("[rekeningschema].[code]" + dir);
                    break; 
                case ClauseEntity.Description:
                    // The collation goes before the direction, as SQLite's ORDER BY syntax needs,
                    // giving "[rekeningschema].[description] COLLATE NOCASE desc" for a descending
                    // sort, which orders values case-insensitively.
                    batchCmd.OrderFields.Add("[rekeningschema].[description] COLLATE NOCASE" + dir);
                    break; 
                case ClauseEntity.RekType:
                    batchCmd.OrderFields.Add("[rekeningschema].[type] COLLATE NOCASE" + dir);
                    break; 
                case ClauseEntity.SubType:
                    batchCmd.OrderFields.Add("[rekeningschema].[subtype] COLLATE NOCASE" + dir);
                    break; 
                case ClauseEntity.BTWCode:
                    batchCmd.OrderFields.Add("[rekeningschema].[btwcode]" + dir);
                    break; 
                case ClauseEntity.DefaultDesc:
                    batchCmd.OrderFields.Add("[rekeningschema].[defaultdesc] COLLATE NOCASE" + dir);
                    break;
                case ClauseEntity.BalansVW:
                    batchCmd.OrderFields.Add("[rekeningschema].[balansvw] COLLATE NOCASE" + dir);
                    break; 
                case ClauseEntity.ParentID:
                    batchCmd.OrderFields.Add("[rekeningschema].[parentid]" + dir);
                    break; 
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[rekeningschema].[deleted]" + dir);
                    break; 
                case ClauseEntity.DefaultTgr:
                    batchCmd.OrderFields.Add("[rekeningschema].[defaulttgr]" + dir);
                    break; 
                case ClauseEntity.Extra:
                    batchCmd.OrderFields.Add("[rekeningschema].[extra] COLLATE NOCASE" + dir);
                    break;
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[rekeningschema].[created]" + dir);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[rekeningschema].[modified]" + dir);
                    break;
                default:
                    // Unlisted entities are delegated to QueryProcessor with the same command.
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Apply an group by-clause
        /// </summary>
        /// <param name="item">GroupBy clause</param>
        /// <param name="batchCmd">Current search command</param>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            // Group fields carry no direction and no COLLATE suffix; the bare column names are
            // added in the order the GroupBy items are processed.
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[rekeningschema].id");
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
                    // GroupBy on Created or Modified ends up here, as neither is listed above.
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
}
