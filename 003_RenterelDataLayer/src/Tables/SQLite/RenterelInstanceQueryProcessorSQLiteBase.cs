/*
 * Turns clause entities from a query into SQL pieces for the RenterelInstance table. WHERE
 * conditions come back as strings, while ORDER BY and GROUP BY columns are appended to the
 * SearchCommand's lists. Each method maps id, guid, ip, port and lastpoll, and ordering also maps
 * created and modified. Any other entity goes to the base QueryProcessor, so this class only adds
 * the table's own columns on top of the shared handling.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
    using CommonTypes.Clauses;

    /// <summary>
    /// Maps clause entities to RenterelInstance columns for WHERE, ORDER BY and GROUP BY; any
    /// entity not listed falls through to the base QueryProcessor.
    /// </summary>
    internal abstract class RenterelInstanceQueryProcessorSQLiteBase : QueryProcessor
    {
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    // The id column is the only one here built with false as the last WhereClause
                    // argument; the other columns below pass true.
                    return new WhereClause("[RenterelInstance].id", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Guid:
                    return new WhereClause("[RenterelInstance].[guid]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.IP:
                    return new WhereClause("[RenterelInstance].[ip]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Port:
                    return new WhereClause("[RenterelInstance].[port]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.LastPoll:
                    return new WhereClause("[RenterelInstance].[lastpoll]", clause.MatchType, clause.Value, true).ToString();
            }

            // Entities not matched above, including Created and Modified, are resolved by the base
            // processor.
            return base.ProcessClauseEntity(clause, batchCmd);
        }

        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Stays empty for an ascending sort, so only the column is added, such as
            // "[RenterelInstance].id", while a descending sort adds "[RenterelInstance].id desc".
            string dir = "";
            if (item.SortingOrder == Direction.Descending)
            {
                dir = " desc";
            }

            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add(@"[RenterelInstance].id" + dir);
                    break;
                case ClauseEntity.Guid:
                    // COLLATE NOCASE makes SQLite compare these columns case-insensitively when
                    // sorting; id, created and modified sort by their stored values.
                    batchCmd.OrderFields.Add(@"[RenterelInstance].[guid] COLLATE NOCASE" + dir);
                    break;
                case ClauseEntity.IP:
                    batchCmd.OrderFields.Add(@"[RenterelInstance].[ip] COLLATE NOCASE" + dir);
                    break;
                case ClauseEntity.Port:
                    batchCmd.OrderFields.Add(@"[RenterelInstance].[port] COLLATE NOCASE" + dir);
                    break;
                case ClauseEntity.LastPoll:
                    batchCmd.OrderFields.Add(@"[RenterelInstance].[lastpoll] COLLATE NOCASE" + dir);
                    break;
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add(@"[RenterelInstance].[created]" + dir);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add(@"[RenterelInstance].[modified]" + dir);
                    break;

                // Any other entity is passed unchanged to the base implementation.
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                // Group columns are added without a collation, so grouping uses SQLite's default
                // comparison even where sorting on the same column ignores case.
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add(@"[RenterelInstance].id");
                    break;
                case ClauseEntity.Guid:
                    batchCmd.GroupFields.Add(@"[RenterelInstance].[guid]");
                    break;
                case ClauseEntity.IP:
                    batchCmd.GroupFields.Add(@"[RenterelInstance].[ip]");
                    break;
                case ClauseEntity.Port:
                    batchCmd.GroupFields.Add(@"[RenterelInstance].[port]");
                    break;
                case ClauseEntity.LastPoll:
                    batchCmd.GroupFields.Add(@"[RenterelInstance].[lastpoll]");
                    break;

                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
}
