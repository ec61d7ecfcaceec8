using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQLite
{
    /// <summary>
    /// Turns query clauses for AdministratieInfo into SQLite WHERE, ORDER BY and GROUP BY parts.
    /// Entities it does not know are passed to the base processor.
    /// </summary>
    internal abstract class AdministratieInfoQueryProcessorSQLiteBase : QueryProcessor
    {
        public override string ProcessClauseEntity(CommonTypes.Clauses.Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.AdministratieInfoID:
                    // The last argument is false for the numeric columns id and deleted and true
                    // for the text columns; this flag is passed on to WhereClause.
                    return new WhereClause("[administratieinfo].id", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.AdministratieInfoNaam:
                    return new WhereClause("[administratieinfo].[naam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieInfoType:
                    return new WhereClause("[administratieinfo].[type]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieInfoDBNaam:
                    return new WhereClause("[administratieinfo].[dbnaam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieInfoDBServer:
                    return new WhereClause("[administratieinfo].[dbserver]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieInfoUserName:
                    return new WhereClause("[administratieinfo].[username]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieInfoPassword:
                    return new WhereClause("[administratieinfo].[password]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieInfoDeleted:
                    return new WhereClause("[administratieinfo].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.AdministratieInfoLastFQPath:
                    return new WhereClause("[administratieinfo].[lastfqpath]", clause.MatchType, clause.Value, true).ToString();
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Ordering on text columns uses COLLATE NOCASE so that sorting ignores case, like the
        /// UPPER() used for files. The numeric columns sort as stored.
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
                case ClauseEntity.AdministratieInfoID:
                    batchCmd.OrderFields.Add("[administratieinfo].id" + desc);
                    break;
                case ClauseEntity.AdministratieInfoNaam:
                    batchCmd.OrderFields.Add("[administratieinfo].[naam] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.AdministratieInfoType:
                    batchCmd.OrderFields.Add("[administratieinfo].[type] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.AdministratieInfoDBNaam:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbnaam] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.AdministratieInfoDBServer:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbserver] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.AdministratieInfoUserName:
                    batchCmd.OrderFields.Add("[administratieinfo].[username] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.AdministratieInfoPassword:
                    batchCmd.OrderFields.Add("[administratieinfo].[password] COLLATE NOCASE" + desc);
                    break;
                case ClauseEntity.AdministratieInfoDeleted:
                    batchCmd.OrderFields.Add("[administratieinfo].[deleted]" + desc);
                    break;
                case ClauseEntity.AdministratieInfoLastFQPath:
                    batchCmd.OrderFields.Add("[administratieinfo].[lastfqpath] COLLATE NOCASE" + desc);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Groups on the plain column names with no collation, so values that differ only in case
        /// fall into different groups.
        /// </summary>
        protected override void ProcessGroupByEntity(CommonTypes.Clauses.GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.AdministratieInfoID:
                    batchCmd.GroupFields.Add("[administratieinfo].id");
                    break;
                case ClauseEntity.AdministratieInfoNaam:
                    batchCmd.GroupFields.Add("[administratieinfo].[naam]");
                    break;
                case ClauseEntity.AdministratieInfoType:
                    batchCmd.GroupFields.Add("[administratieinfo].[type]");
                    break;
                case ClauseEntity.AdministratieInfoDBNaam:
                    batchCmd.GroupFields.Add("[administratieinfo].[dbnaam]");
                    break;
                case ClauseEntity.AdministratieInfoDBServer:
                    batchCmd.GroupFields.Add("[administratieinfo].[dbserver]");
                    break;
                case ClauseEntity.AdministratieInfoUserName:
                    batchCmd.GroupFields.Add("[administratieinfo].[username]");
                    break;
                case ClauseEntity.AdministratieInfoPassword:
                    batchCmd.GroupFields.Add("[administratieinfo].[password]");
                    break;
                case ClauseEntity.AdministratieInfoDeleted:
                    batchCmd.GroupFields.Add("[administratieinfo].[deleted]");
                    break;
                case ClauseEntity.AdministratieInfoLastFQPath:
                    batchCmd.GroupFields.Add("[administratieinfo].[lastfqpath]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }

    /// <summary>
    /// Concrete processor that GetClauseProcessor creates; all its behaviour comes from the base
    /// class.
    /// </summary>
    internal class AdministratieInfoQueryProcessorSQLite : AdministratieInfoQueryProcessorSQLiteBase
    {
    }
}
