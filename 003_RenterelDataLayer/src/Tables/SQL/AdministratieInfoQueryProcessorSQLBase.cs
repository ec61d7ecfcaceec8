/*
 * Translates generic query clauses about AdministratieInfo entities into SQL Server fragments for
 * the [administratieinfo] table. Each of the three overrides switches on the same nine
 * ClauseEntity values and maps each one to the same column. Any other entity falls through to the
 * QueryProcessor base. Filters come back as WHERE text. Sort and group columns are instead added
 * to the SearchCommand passed in. The table class calls GenerateSql on that command after
 * ProcessQuery has run.
 */
#region references

using CommonTypes.Clauses;

#endregion

namespace Renterel.DataLayer.Tables.SQL
{
    internal abstract class AdministratieInfoQueryProcessorSQLBase : QueryProcessor
    {
        /// <summary>
        /// Builds one filter fragment by pairing the clause's match type and value with the column
        /// for its entity. The last WhereClause argument is true for the seven text-like columns
        /// and false for ID and deleted. That split must be kept when a column is added.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    return new WhereClause("[administratieinfo].ID", clause.MatchType, clause.Value, false).ToString();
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
                // Entities that aren't columns of this table are not rejected here; QueryProcessor
                // decides what to do with them.
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Each call adds exactly one entry to batchCmd.OrderFields, built from the same column
        /// names that ProcessClauseEntity uses.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Ascending adds the bare column and relies on SQL's default ascending order; only
            // Descending gets a suffix. Example: Naam with Direction.Descending adds
            // "[administratieinfo].[naam] DESC".
            string descending = "";
            if (item.SortingOrder == Direction.Descending)
                descending = " DESC";

            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[administratieinfo].ID" + descending);
                    break;
                case ClauseEntity.Naam:
                    batchCmd.OrderFields.Add("[administratieinfo].[naam]" + descending);
                    break;
                case ClauseEntity.Type:
                    batchCmd.OrderFields.Add("[administratieinfo].[type]" + descending);
                    break;
                case ClauseEntity.DBNaam:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbnaam]" + descending);
                    break;
                case ClauseEntity.DBServer:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbserver]" + descending);
                    break;
                case ClauseEntity.UserName:
                    batchCmd.OrderFields.Add("[administratieinfo].[username]" + descending);
                    break;
                case ClauseEntity.Password:
                    batchCmd.OrderFields.Add("[administratieinfo].[password]" + descending);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[administratieinfo].[deleted]" + descending);
                    break;
                case ClauseEntity.LastFQPath:
                    batchCmd.OrderFields.Add("[administratieinfo].[lastfqpath]" + descending);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Adds the bare column to batchCmd.GroupFields, since grouping has no direction. When a
        /// result row carries a cnt column, the table's GetEntity copies it into GroupCount.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[administratieinfo].ID");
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
}
