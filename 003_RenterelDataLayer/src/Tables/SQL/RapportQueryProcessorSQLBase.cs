/*
 * Translates ClauseEntity values from a query into bracketed [rapport] column names for SQL WHERE,
 * ORDER BY and GROUP BY pieces. RapportTableSQLBase creates the concrete processor and calls Init
 * and ProcessQuery on a SearchCommand. The QueryProcessor base then dispatches each clause, sort
 * item and group item to the three overrides here. Filter text is returned to the caller, while
 * sort and group columns are appended directly to the command's OrderFields and GroupFields lists.
 * Any entity not matched here falls through to the base implementation.
 */
using System;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// Has no fields; the overrides only read their arguments and write to the SearchCommand they
    /// are given.
    /// </summary>
    abstract internal class RapportQueryProcessorSQLBase : QueryProcessor
    {

        /// <summary>
        /// Builds one WHERE fragment per clause from the column name, match type and value;
        /// batchCmd is not used for mapped entities and is only passed on to the base for the rest.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    return(new WhereClause("[rapport].ID", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.Code:
                    return(new WhereClause("[rapport].[code]", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.Description:
                    // Only the two free-text columns, Description and Filters, pass true as the
                    // last WhereClause argument; every other mapped column passes false.
                    return(new WhereClause("[rapport].[description]", clause.MatchType, clause.Value, true).ToString());
                case ClauseEntity.Deleted:
                    return(new WhereClause("[rapport].[deleted]", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.System:
                    return(new WhereClause("[rapport].[system]", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.Filters:
                    return(new WhereClause("[rapport].[filters]", clause.MatchType, clause.Value, true).ToString());
                case ClauseEntity.NietTotaliseren:
                    return(new WhereClause("[rapport].[niettotaliseren]", clause.MatchType, clause.Value, false).ToString());
                default:
                    // Entities without a case here, including Created and Modified, are left to
                    // the base QueryProcessor.
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Appends one sort column per call, so the order of the calls decides the column order in
        /// the resulting ORDER BY.
        /// </summary>
        override protected void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Ascending is the SQL default, so only descending needs a suffix; for example, a
            // descending Code sort adds "[rapport].[code] DESC".
            String sort = "";

            if (item.SortingOrder == Direction.Descending)
            {
                sort = " DESC";
            }
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[rapport].ID" + sort);
                    break;
                case ClauseEntity.Code:
                    batchCmd.OrderFields.Add("[rapport].[code]" + sort);
                    break;
                case ClauseEntity.Description:
                    batchCmd.OrderFields.Add("[rapport].[description]" + sort);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[rapport].[deleted]" + sort);
                    break;
                case ClauseEntity.System:
                    batchCmd.OrderFields.Add("[rapport].[system]" + sort);
                    break;
                case ClauseEntity.Filters:
                    batchCmd.OrderFields.Add("[rapport].[filters]" + sort);
                    break;
                case ClauseEntity.NietTotaliseren:
                    batchCmd.OrderFields.Add("[rapport].[niettotaliseren]" + sort);
                    break;
                // Created and Modified can be sorted on here, but they are not mapped for
                // filtering or grouping in this class.
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[rapport].[created]" + sort);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[rapport].[modified]" + sort);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }
        /// <summary>
        /// Uses the same column mapping as filtering, without a sort suffix, and appends to
        /// GroupFields in call order.
        /// </summary>
        override protected void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[rapport].ID");
                    break;
                case ClauseEntity.Code:
                    batchCmd.GroupFields.Add("[rapport].[code]");
                    break;
                case ClauseEntity.Description:
                    batchCmd.GroupFields.Add("[rapport].[description]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[rapport].[deleted]");
                    break;
                case ClauseEntity.System:
                    batchCmd.GroupFields.Add("[rapport].[system]");
                    break;
                case ClauseEntity.Filters:
                    batchCmd.GroupFields.Add("[rapport].[filters]");
                    break;
                case ClauseEntity.NietTotaliseren:
                    batchCmd.GroupFields.Add("[rapport].[niettotaliseren]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
}
