/*
 * Translates query clauses on printer records into SQL for the [arproprinter] table.
 * ProcessClauseEntity returns a WHERE fragment as text, while the order and group methods append
 * column expressions to the SearchCommand's OrderFields and GroupFields lists. The same six clause
 * entities are handled in all three methods. Any other entity falls through to the base
 * QueryProcessor. The empty derived class RenterelPrinterQueryProcessorSQL is the concrete type,
 * since this base is abstract.
 */
using System;
using Renterel.DataLayer.Tables;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    internal abstract class RenterelPrinterQueryProcessorSQLBase : QueryProcessor
    {
        /// <summary>
        /// Gets the sql where clause for entity.
        /// </summary>
        /// <param name="clause">The clause.</param>
        /// <param name="batchCmd">The db command.</param>
        /// <returns>returns the sql for entity.</returns>
        public override String ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            // The fourth WhereClause argument is false for the ID and deleted columns and true for
            // the four other columns. RenterelSettings maps to the column [arprosettings], not one
            // of the same name.
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    return new WhereClause("[arproprinter].ID", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Naam:
                    return new WhereClause("[arproprinter].[naam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.WindowsName:
                    return new WhereClause("[arproprinter].[windowsname]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Settings:
                    return new WhereClause("[arproprinter].[settings]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Deleted:
                    return new WhereClause("[arproprinter].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.RenterelSettings:
                    return new WhereClause("[arproprinter].[arprosettings]", clause.MatchType, clause.Value, true).ToString();
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        protected override void ProcessOrderEntity(CommonTypes.Clauses.OrderBy item, SearchCommand batchCmd)
        {
            // Any direction other than Descending adds no suffix, leaving SQL's ascending default.
            // For example, Naam descending adds "[arproprinter].[naam] DESC".
            string sortingorder = "";
            if (item.SortingOrder == Direction.Descending)
            {
                sortingorder = " DESC";
            }
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[arproprinter].ID" + sortingorder);
                    return;
                case ClauseEntity.Naam:
                    batchCmd.OrderFields.Add("[arproprinter].[naam]" + sortingorder);
                    return;
                case ClauseEntity.WindowsName:
                    batchCmd.OrderFields.Add("[arproprinter].[windowsname]" + sortingorder);
                    return;
                case ClauseEntity.Settings:
                    batchCmd.OrderFields.Add("[arproprinter].[settings]" + sortingorder);
                    return;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[arproprinter].[deleted]" + sortingorder);
                    return;
                case ClauseEntity.RenterelSettings:
                    batchCmd.OrderFields.Add("[arproprinter].[arprosettings]" + sortingorder);
                    return;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    return;
            }
        }

        /// <summary>
        /// Grouping uses the same column mapping as ordering but never adds a direction suffix.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[arproprinter].ID");
                    return;
                case ClauseEntity.Naam:
                    batchCmd.GroupFields.Add("[arproprinter].[naam]");
                    return;
                case ClauseEntity.WindowsName:
                    batchCmd.GroupFields.Add("[arproprinter].[windowsname]");
                    return;
                case ClauseEntity.Settings:
                    batchCmd.GroupFields.Add("[arproprinter].[settings]");
                    return;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[arproprinter].[deleted]");
                    return;
                case ClauseEntity.RenterelSettings:
                    batchCmd.GroupFields.Add("[arproprinter].[arprosettings]");
                    return;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    return;
            }
        }

    }


    /// <summary>
    /// Summary description for the Query processor SQL
    /// </summary>
    internal class RenterelPrinterQueryProcessorSQL : RenterelPrinterQueryProcessorSQLBase
    {
    }

    

}
