/*
 * Translates the invoice fields of a generic query into column references on the [factuur] table.
 * There are three translations: filters become WHERE fragments, sort keys go into the
 * SearchCommand's OrderFields, and grouping keys go into its GroupFields. Each override maps a
 * ClauseEntity to a bracketed column in a switch. Any entity it does not match is handed to the
 * QueryProcessor base, so entities from other tables keep their default handling. The class is
 * abstract, so only a subclass is ever instantiated.
 */
using System;
using CommonTypes.Clauses;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQL
{
    #region Class FactuurQueryProcessorSQLBase

    internal abstract class FactuurQueryProcessorSQLBase : QueryProcessor
    {
        /// <summary>
        /// Returns the WHERE fragment as a string instead of adding it to batchCmd; batchCmd is
        /// only passed on to the base for unmatched entities. Created and Modified have no case
        /// here, so filters on them go to the base, while ProcessOrderEntity does map both.
        /// </summary>
        public override String ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            // Switch for tables.
            switch (clause.Entity)
            {
                case ClauseEntity.FactuurID:
                    return new WhereClause("[factuur].ID", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.FactuurNummer:
                    return new WhereClause("[factuur].[nummer]", clause.MatchType, clause.Value, false).ToString();
                // The fourth WhereClause argument is true only for datum and debxml. Those are the
                // two columns that InsertUpdateValues writes as escaped string literals; every
                // other column here is written as a plain number or 0/1, and passes false.
                case ClauseEntity.Datum:
                    return new WhereClause("[factuur].[datum]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Lock:
                    return new WhereClause("[factuur].[lock]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Deleted:
                    return new WhereClause("[factuur].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Doorgeboekt:
                    return new WhereClause("[factuur].[doorgeboekt]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Boekjaar:
                    return new WhereClause("[factuur].[boekjaar]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Type:
                    return new WhereClause("[factuur].[type]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.ExtNummer:
                    return new WhereClause("[factuur].[extnummer]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebXml:
                    return new WhereClause("[factuur].[debxml]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.SubType:
                    return new WhereClause("[factuur].[subtype]", clause.MatchType, clause.Value, false).ToString();
                // Falling through to the base, not returning an empty string, lets entities
                // outside this table still produce a fragment.
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        #region Methods


        /// <summary>
        /// Each call appends one ORDER BY term, so earlier items sit ahead of later ones in
        /// OrderFields. Example: Datum descending, then FactuurNummer ascending, gives
        /// "[factuur].[datum] DESC" followed by "[factuur].[nummer]".
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Any direction other than Descending adds nothing, which leaves SQL's default
            // ascending sort.
            String direction = "";
            if (item.SortingOrder == Direction.Descending)
                direction = " DESC";

            switch (item.Entity)
            {
                case ClauseEntity.FactuurID:
                    batchCmd.OrderFields.Add("[factuur].ID" + direction);
                    break;
                case ClauseEntity.FactuurNummer:
                    batchCmd.OrderFields.Add("[factuur].[nummer]" + direction);
                    break;
                case ClauseEntity.Datum:
                    batchCmd.OrderFields.Add("[factuur].[datum]" + direction);
                    break;
                case ClauseEntity.Lock:
                    batchCmd.OrderFields.Add("[factuur].[lock]" + direction);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[factuur].[deleted]" + direction);
                    break;
                case ClauseEntity.Doorgeboekt:
                    batchCmd.OrderFields.Add("[factuur].[doorgeboekt]" + direction);
                    break;
                case ClauseEntity.Boekjaar:
                    batchCmd.OrderFields.Add("[factuur].[boekjaar]" + direction);
                    break;
                case ClauseEntity.Type:
                    batchCmd.OrderFields.Add("[factuur].[type]" + direction);
                    break;
                case ClauseEntity.ExtNummer:
                    batchCmd.OrderFields.Add("[factuur].[extnummer]" + direction);
                    break;
                case ClauseEntity.DebXml:
                    batchCmd.OrderFields.Add("[factuur].[debxml]" + direction);
                    break;
                case ClauseEntity.SubType:
                    batchCmd.OrderFields.Add("[factuur].[subtype]" + direction);
                    break;
                // Created and Modified can be sorted on but are not mapped for filtering or
                // grouping in this class.
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[factuur].[created]" + direction);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[factuur].[modified]" + direction);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Adds bare column names with no direction suffix; Created and Modified fall through to
        /// the base. GetEntity copies a cnt column into GroupCount when a grouped result carries
        /// one.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.FactuurID:
                    batchCmd.GroupFields.Add("[factuur].ID");
                    break;
                case ClauseEntity.FactuurNummer:
                    batchCmd.GroupFields.Add("[factuur].[nummer]");
                    break;
                case ClauseEntity.Datum:
                    batchCmd.GroupFields.Add("[factuur].[datum]");
                    break;
                case ClauseEntity.Lock:
                    batchCmd.GroupFields.Add("[factuur].[lock]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[factuur].[deleted]");
                    break;
                case ClauseEntity.Doorgeboekt:
                    batchCmd.GroupFields.Add("[factuur].[doorgeboekt]");
                    break;
                case ClauseEntity.Boekjaar:
                    batchCmd.GroupFields.Add("[factuur].[boekjaar]");
                    break;
                case ClauseEntity.Type:
                    batchCmd.GroupFields.Add("[factuur].[type]");
                    break;
                case ClauseEntity.ExtNummer:
                    batchCmd.GroupFields.Add("[factuur].[extnummer]");
                    break;
                case ClauseEntity.DebXml:
                    batchCmd.GroupFields.Add("[factuur].[debxml]");
                    break;
                case ClauseEntity.SubType:
                    batchCmd.GroupFields.Add("[factuur].[subtype]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }

        #endregion
    }

    #endregion
}
