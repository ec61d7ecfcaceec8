/*
 * Turns the abstract ClauseEntity values of a query into SQL text for the administratieinfo table:
 * where-conditions, ORDER BY terms and GROUP BY columns. Each of the three overrides switches on
 * the entity, maps it to a fully qualified column, and hands any entity it has no case for to the
 * base QueryProcessor. ProcessClauseEntity returns its condition as a string. The order and group
 * overrides instead append to the OrderFields and GroupFields lists of the SearchCommand they
 * receive, which the table class later renders with GenerateSql. The empty concrete subclass is
 * the type the table's GetClauseProcessor creates.
 */
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQLite
{
    internal abstract class AdministratieInfoQueryProcessorSQLiteBase : QueryProcessor
    {
        /// <summary>
        /// Builds one WHERE condition from the clause's match type and value through WhereClause.
        /// The last WhereClause argument is false only for id and deleted, and true for the other
        /// seven columns, type included, so a new column case must choose that flag explicitly.
        /// </summary>
        public override string ProcessClauseEntity(CommonTypes.Clauses.Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    return new WhereClause("[administratieinfo].id", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Naam:
                    return new WhereClause("[administratieinfo].[naam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Type:
                    return new WhereClause("[administratieinfo].[type]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DBNaam:
                    return new WhereClause("[administratieinfo].[dbnaam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DBServer:
                    return new WhereClause("[administratieinfo].[dbserver]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.UserName:
                    return new WhereClause("[administratieinfo].[username]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Password:
                    return new WhereClause("[administratieinfo].[password]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Deleted:
                    return new WhereClause("[administratieinfo].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.LastFQPath:
                    return new WhereClause("[administratieinfo].[lastfqpath]", clause.MatchType, clause.Value, true).ToString();
                // Entities that have no administratieinfo column mapped here go to the base
                // implementation unchanged.
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Appends one ORDER BY term per call. The direction suffix is built first and appended
        /// after any collation, so a descending sort on naam yields "[administratieinfo].[naam]
        /// COLLATE NOCASE desc". An ascending sort adds no suffix and relies on SQL's default
        /// ascending order.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            string desc = "";
            if (item.SortingOrder == Direction.Descending)
            {
                desc = " desc";
            }

            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[administratieinfo].id" + desc);
                    break;
                case ClauseEntity.Naam:
                    // COLLATE NOCASE makes SQLite sort these columns without regard to letter
                    // case, while id and deleted are sorted with no collation added.
                    batchCmd.OrderFields.Add("[administratieinfo].[naam] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.Type:
                    batchCmd.OrderFields.Add("[administratieinfo].[type] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.DBNaam:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbnaam] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.DBServer:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbserver] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.UserName:
                    batchCmd.OrderFields.Add("[administratieinfo].[username] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.Password:
                    batchCmd.OrderFields.Add("[administratieinfo].[password] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[administratieinfo].[deleted]" + desc);
                    break;
                case ClauseEntity.LastFQPath:
                    batchCmd.OrderFields.Add("[administratieinfo].[lastfqpath] COLLATE NOCASE" + desc);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Adds the bare column name to GROUP BY with no collation, unlike the ORDER BY mapping, so
        /// grouping uses the column's own comparison rules.
        /// </summary>
        protected override void ProcessGroupByEntity(CommonTypes.Clauses.GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[administratieinfo].id");
                    break;
                case ClauseEntity.Naam:
                    batchCmd.GroupFields.Add("[administratieinfo].[naam]");
                    break;
                case ClauseEntity.Type:
                    batchCmd.GroupFields.Add("[administratieinfo].[type]");
                    break;
                case ClauseEntity.DBNaam:
                    batchCmd.GroupFields.Add("[administratieinfo].[dbnaam]");
                    break;
                case ClauseEntity.DBServer:
                    batchCmd.GroupFields.Add("[administratieinfo].[dbserver]");
                    break;
                case ClauseEntity.UserName:
                    batchCmd.GroupFields.Add("[administratieinfo].[username]");
                    break;
                case ClauseEntity.Password:
                    batchCmd.GroupFields.Add("[administratieinfo].[password]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[administratieinfo].[deleted]");
                    break;
                case ClauseEntity.LastFQPath:
                    batchCmd.GroupFields.Add("[administratieinfo].[lastfqpath]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }

    /// <summary>
    /// Adds nothing to the base class; it is the concrete type that
    /// AdministratieInfoTableSQLiteBase.GetClauseProcessor instantiates for each query.
    /// </summary>
    internal class AdministratieInfoQueryProcessorSQLite : AdministratieInfoQueryProcessorSQLiteBase
    {
    }
}
