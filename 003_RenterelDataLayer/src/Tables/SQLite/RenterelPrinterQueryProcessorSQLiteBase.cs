using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
    #region SQLite

    /// <summary>Base class for the ClauseProcessor that generates the where clause for the queries on the [arproprinter] table.</summary>
    /// <remarks>This class is based on the ClauseProcessor class, which is responsible for converting
    /// Select class of a clause to a where statement.</remarks>
    abstract internal class RenterelPrinterQueryProcessorSQLiteBase : QueryProcessor
    {
        #region Methods

        /// <summary>Process the clause based on its entity.</summary>
        /// <param name="clause">Clause represents a select part of a clause.</param>
        /// <param name="batchCmd">SeachCommand object stores all the conditions about the sql query.</param>
        /// <returns>The where clause for the given entity.</returns>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            // Each case maps one entity to its column in the [arproprinter] table. The last
            // WhereClause argument is true for the text columns and false for id and deleted, so a
            // new column should follow the same split.
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    return new WhereClause("[arproprinter].id", clause.MatchType, clause.Value, false).ToString();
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
                // Any entity not listed here is passed to the base processor, so an unknown entity
                // gets whatever generic handling QueryProcessor gives it.
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Process the orderby statement.  This is done on a per entity basis.
        /// </summary>
        /// <param name="item">The orderby element.</param>
        /// <param name="batchCmd">The SearchCommand.</param>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // The direction is empty for ascending, because that is the SQL default. Only
            // Descending appends " desc", so a field sorted by naam comes out as
            // "[arproprinter].[naam] COLLATE NOCASE desc".
            string direction = "";
            if (item.SortingOrder == Direction.Descending)
            {
                direction = " desc";
            }

            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[arproprinter].id" + direction);
                    break;
                case ClauseEntity.Naam:
                    // COLLATE NOCASE sorts the text columns without regard to case. The numeric id
                    // and deleted columns leave it off, so they keep plain ordering.
                    batchCmd.OrderFields.Add("[arproprinter].[naam] COLLATE NOCASE" + direction);
                    break;
                case ClauseEntity.WindowsName:
                    batchCmd.OrderFields.Add("[arproprinter].[windowsname] COLLATE NOCASE" + direction);
                    break;
                case ClauseEntity.Settings:
                    batchCmd.OrderFields.Add("[arproprinter].[settings] COLLATE NOCASE" + direction);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[arproprinter].[deleted]" + direction);
                    break;
                case ClauseEntity.RenterelSettings:
                    batchCmd.OrderFields.Add("[arproprinter].[arprosettings] COLLATE NOCASE" + direction);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Process the GroupBy statement.  This is done on a per entity basis.
        /// </summary>
        /// <param name="item">The GroupBy element.</param>
        /// <param name="batchCmd">The SearchCommand.</param>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            // Group fields carry no COLLATE, so grouping on a text column is case-sensitive even
            // though sorting on it is not.
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[arproprinter].id");
                    break;
                case ClauseEntity.Naam:
                    batchCmd.GroupFields.Add("[arproprinter].[naam]");
                    break;
                case ClauseEntity.WindowsName:
                    batchCmd.GroupFields.Add("[arproprinter].[windowsname]");
                    break;
                case ClauseEntity.Settings:
                    batchCmd.GroupFields.Add("[arproprinter].[settings]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[arproprinter].[deleted]");
                    break;
                case ClauseEntity.RenterelSettings:
                    batchCmd.GroupFields.Add("[arproprinter].[arprosettings]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
        #endregion Methods
    }

    /// <summary>ClauseProcessor used in generating the where clause for queries of the [arproprinter] table.</summary>
    /// <remarks>This class is based on the ClauseProcessor class, which is responsible for converting
    /// Select class of a clause to a where statement.</remarks>
    internal class RenterelPrinterQueryProcessorSQLite : RenterelPrinterQueryProcessorSQLiteBase
    {

    }
    #endregion SQLite
}
