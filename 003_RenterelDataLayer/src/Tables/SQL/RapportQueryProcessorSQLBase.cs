using System;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using MelriNor.DataAccessComponents;
using MelriNor.Search;

namespace Renterel.DataLayer.Tables.SQL
{
    abstract internal class RapportQueryProcessorSQLBase : QueryProcessor
    {

        /// <summary>
        /// Maps report clause entities to column filters; the last WhereClause argument is true
        /// only for the text columns description and filters.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.RapportID:
                    return(new WhereClause("[rapport].ID", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.RapportCode:
                    return(new WhereClause("[rapport].[code]", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.RapportDescription:
                    return(new WhereClause("[rapport].[description]", clause.MatchType, clause.Value, true).ToString());
                case ClauseEntity.RapportDeleted:
                    return(new WhereClause("[rapport].[deleted]", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.RapportSystem:
                    return(new WhereClause("[rapport].[system]", clause.MatchType, clause.Value, false).ToString());
                case ClauseEntity.RapportFilters:
                    return(new WhereClause("[rapport].[filters]", clause.MatchType, clause.Value, true).ToString());
                case ClauseEntity.RapportNietTotaliseren:
                    return(new WhereClause("[rapport].[niettotaliseren]", clause.MatchType, clause.Value, false).ToString());
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Appends DESC only for descending order; unknown entities go to the base processor.
        /// </summary>
        override protected void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            String sort = "";

            if (item.SortingOrder == Direction.Descending)
            {
                sort = " DESC";
            }
            switch (item.Entity)
            {
                case ClauseEntity.RapportID:
                    batchCmd.OrderFields.Add("[rapport].ID" + sort);
                    break;
                case ClauseEntity.RapportCode:
                    batchCmd.OrderFields.Add("[rapport].[code]" + sort);
                    break;
                case ClauseEntity.RapportDescription:
                    batchCmd.OrderFields.Add("[rapport].[description]" + sort);
                    break;
                case ClauseEntity.RapportDeleted:
                    batchCmd.OrderFields.Add("[rapport].[deleted]" + sort);
                    break;
                case ClauseEntity.RapportSystem:
                    batchCmd.OrderFields.Add("[rapport].[system]" + sort);
                    break;
                case ClauseEntity.RapportFilters:
                    batchCmd.OrderFields.Add("[rapport].[filters]" + sort);
                    break;
                case ClauseEntity.RapportNietTotaliseren:
                    batchCmd.OrderFields.Add("[rapport].[niettotaliseren]" + sort);
                    break;
                // Created and modified can be sorted on but are not offered as filter or group
                // fields.
                case ClauseEntity.CreatedDate:
                    batchCmd.OrderFields.Add("[rapport].[created]" + sort);
                    break;
                case ClauseEntity.ModifiedDate:
                    batchCmd.OrderFields.Add("[rapport].[modified]" + sort);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }
        /// <summary>
        /// Group fields match the filter fields and carry no direction.
        /// </summary>
        override protected void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.RapportID:
                    batchCmd.GroupFields.Add("[rapport].ID");
                    break;
                case ClauseEntity.RapportCode:
                    batchCmd.GroupFields.Add("[rapport].[code]");
                    break;
                case ClauseEntity.RapportDescription:
                    batchCmd.GroupFields.Add("[rapport].[description]");
                    break;
                case ClauseEntity.RapportDeleted:
                    batchCmd.GroupFields.Add("[rapport].[deleted]");
                    break;
                case ClauseEntity.RapportSystem:
                    batchCmd.GroupFields.Add("[rapport].[system]");
                    break;
                case ClauseEntity.RapportFilters:
                    batchCmd.GroupFields.Add("[rapport].[filters]");
                    break;
                case ClauseEntity.RapportNietTotaliseren:
                    batchCmd.GroupFields.Add("[rapport].[niettotaliseren]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
}
