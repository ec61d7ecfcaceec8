/*
 * Maps query entities onto [RenterelInstance] column names in three ways. Clause entities become a
 * finished WHERE fragment that is returned as a string. Order and group entities are appended as
 * text to the OrderFields and GroupFields lists of the SearchCommand passed in. The table classes
 * get an instance through GetClauseProcessor and run Init and then ProcessQuery with it against a
 * SearchCommand. Each switch handles its own set of entities and hands every other entity to the
 * QueryProcessor base, so the three methods do not cover the same columns.
 */
using CommonTypes.Clauses;
using Renterel.DataLayer;
using MelriNor;

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// Translates RenterelInstance clause, order and group entities into SQL on the [RenterelInstance]
    /// columns. Any other entity falls through to the base QueryProcessor.
    /// </summary>
    internal abstract class RenterelInstanceQueryProcessorSQLBase : QueryProcessor
    {
        /// <summary>
        /// Builds one WHERE fragment per clause from a column, a match type and a value. ID is the
        /// only case that passes false as the last WhereClause argument; guid, ip, port and
        /// lastpoll pass true. Created and Modified have no case here, so filters on them go to the
        /// base processor, while ProcessOrderEntity does handle ordering on them.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                //kolommen afkomstig van directe (recursieve) parent Table
                case ClauseEntity.ID:
                    return new WhereClause("[RenterelInstance].ID", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Guid:
                    return new WhereClause("[RenterelInstance].[guid]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.IP:
                    return new WhereClause("[RenterelInstance].[ip]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Port:
                    return new WhereClause("[RenterelInstance].[port]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.LastPoll:
                    return new WhereClause("[RenterelInstance].[lastpoll]", clause.MatchType, clause.Value, true).ToString();
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Ascending is the default, because any SortingOrder other than Descending leaves the
            // suffix empty. Example: Entity IP with Descending adds "[RenterelInstance].[ip] DESC"
            // to OrderFields, and with any other order it adds "[RenterelInstance].[ip]".
            string direction = "";
            if (item.SortingOrder == Direction.Descending)
            {
                direction = " DESC";
            }

            switch (item.Entity)
            {
                //kolommen afkomstig van directe (recursieve) parent Table
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[RenterelInstance].ID" + direction);
                    break;

                case ClauseEntity.Guid:
                    batchCmd.OrderFields.Add("[RenterelInstance].[guid]" + direction);
                    break;

                case ClauseEntity.IP:
                    batchCmd.OrderFields.Add("[RenterelInstance].[ip]" + direction);
                    break;

                case ClauseEntity.Port:
                    batchCmd.OrderFields.Add("[RenterelInstance].[port]" + direction);
                    break;

                case ClauseEntity.LastPoll:
                    batchCmd.OrderFields.Add("[RenterelInstance].[lastpoll]" + direction);
                    break;


                // Created and Modified can be ordered on here, even though ProcessClauseEntity and
                // ProcessGroupByEntity pass them to the base.
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[RenterelInstance].[created]" + direction);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[RenterelInstance].[modified]" + direction);
                    break;

                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Adds bare column names with no direction. Grouping covers ID, guid, ip, port and
        /// lastpoll only; Created, Modified and any other entity are left to the base processor.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                //kolommen afkomstig van directe (recursieve) parent Table
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[RenterelInstance].ID");
                    break;

                case ClauseEntity.Guid:
                    batchCmd.GroupFields.Add("[RenterelInstance].[guid]");
                    break;

                case ClauseEntity.IP:
                    batchCmd.GroupFields.Add("[RenterelInstance].[ip]");
                    break;

                case ClauseEntity.Port:
                    batchCmd.GroupFields.Add("[RenterelInstance].[port]");
                    break;

                case ClauseEntity.LastPoll:
                    batchCmd.GroupFields.Add("[RenterelInstance].[lastpoll]");
                    break;

                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
}
