#region references

using CommonTypes.Clauses;

#endregion

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// Maps the clause, order and group entities of administratieinfo onto its SQL columns; any
    /// other entity is passed to the base processor.
    /// </summary>
    internal abstract class AdministratieInfoQueryProcessorSQLBase : QueryProcessor
    {
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.Id:
                    // The last argument is false for the numeric columns ID and deleted and true
                    // for the text columns; its exact effect depends on WhereClause.
                    return new WhereClause("[administratieinfo].ID", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.AdministratieNaam:
                    return new WhereClause("[administratieinfo].[naam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieType:
                    return new WhereClause("[administratieinfo].[type]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieDBNaam:
                    return new WhereClause("[administratieinfo].[dbnaam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieDBServer:
                    return new WhereClause("[administratieinfo].[dbserver]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieUsername:
                    return new WhereClause("[administratieinfo].[username]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratiePassword:
                    return new WhereClause("[administratieinfo].[password]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AdministratieDeleted:
                    return new WhereClause("[administratieinfo].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.AdministratieLastFQPath:
                    return new WhereClause("[administratieinfo].[lastfqpath]", clause.MatchType, clause.Value, true).ToString();
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            string descending = "";
            // Ascending is the default, so only descending adds a suffix.
            if (item.SortingOrder == Direction.Descending)
                descending = " DESC";

            switch (item.Entity)
            {
                case ClauseEntity.Id:
                    batchCmd.OrderFields.Add("[administratieinfo].ID" + descending);
                    break;
                case ClauseEntity.AdministratieNaam:
                    batchCmd.OrderFields.Add("[administratieinfo].[naam]" + descending);
                    break;
                case ClauseEntity.AdministratieType:
                    batchCmd.OrderFields.Add("[administratieinfo].[type]" + descending);
                    break;
                case ClauseEntity.AdministratieDBNaam:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbnaam]" + descending);
                    break;
                case ClauseEntity.AdministratieDBServer:
                    batchCmd.OrderFields.Add("[administratieinfo].[dbserver]" + descending);
                    break;
                case ClauseEntity.AdministratieUsername:
                    batchCmd.OrderFields.Add("[administratieinfo].[username]" + descending);
                    break;
                case ClauseEntity.AdministratiePassword:
                    batchCmd.OrderFields.Add("[administratieinfo].[password]" + descending);
                    break;
                case ClauseEntity.AdministratieDeleted:
                    batchCmd.OrderFields.Add("[administratieinfo].[deleted]" + descending);
                    break;
                case ClauseEntity.AdministratieLastFQPath:
                    batchCmd.OrderFields.Add("[administratieinfo].[lastfqpath]" + descending);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.Id:
                    batchCmd.GroupFields.Add("[administratieinfo].ID");
                    break;
                case ClauseEntity.AdministratieNaam:
                    batchCmd.GroupFields.Add("[administratieinfo].[naam]");
                    break;
                case ClauseEntity.AdministratieType:
                    batchCmd.GroupFields.Add("[administratieinfo].[type]");
                    break;
                case ClauseEntity.AdministratieDBNaam:
                    batchCmd.GroupFields.Add("[administratieinfo].[dbnaam]");
                    break;
                case ClauseEntity.AdministratieDBServer:
                    batchCmd.GroupFields.Add("[administratieinfo].[dbserver]");
                    break;
                case ClauseEntity.AdministratieUsername:
                    batchCmd.GroupFields.Add("[administratieinfo].[username]");
                    break;
                case ClauseEntity.AdministratiePassword:
                    batchCmd.GroupFields.Add("[administratieinfo].[password]");
                    break;
                case ClauseEntity.AdministratieDeleted:
                    batchCmd.GroupFields.Add("[administratieinfo].[deleted]");
                    break;
                case ClauseEntity.AdministratieLastFQPath:
                    batchCmd.GroupFields.Add("[administratieinfo].[lastfqpath]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
}
