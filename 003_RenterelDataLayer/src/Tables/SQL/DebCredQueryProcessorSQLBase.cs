/*
 * Turns the generic query terms of a search on the debcred table into SQL text. Filter terms
 * become WHERE fragments, sort terms become ORDER BY entries, and grouping terms become GROUP BY
 * entries. Each of the three overrides switches on the term's ClauseEntity and maps it to one
 * column of [debcred]. Each column is prefixed with the table name so it cannot clash with a
 * same-named column of another table in the statement. Terms it does not list go to the base
 * QueryProcessor, so this class only needs to name its own columns. The filter override returns
 * its fragment as a string, while the sort and group overrides append to lists on the shared
 * SearchCommand.
 */
using MelriNor.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    #region DebCredQueryProcessorSQLBase
    /// <summary>
    /// Abstract, so only a subclass is created; it holds no fields, and every method works only
    /// from its arguments and the SearchCommand passed in.
    /// </summary>
    internal abstract class DebCredQueryProcessorSQLBase : QueryProcessor
    {
        #region ProcessClauseEntity
        /// <summary>
        /// Builds a WhereClause from the column name, the term's match type and value, and a flag,
        /// then returns its string form. The flag is true for Naam, BTWNummer, RekeningNr,
        /// ZoekCode, Memo and Extra1 to Extra10, and false for the rest. A new column should take
        /// the flag used by columns of the same kind.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            // Created and Modified have no case here, unlike in ProcessOrderEntity, so a filter on
            // them is settled by the base class.
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    // ID is the only column written without brackets; the sort and group switches
                    // use the same form, so one entity names the same column in every clause.
                    return new WhereClause("[debcred].ID", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Code:
                    return new WhereClause("[debcred].[code]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Naam:
                    return new WhereClause("[debcred].[naam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Type:
                    return new WhereClause("[debcred].[type]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.AdresVestigingID:
                    return new WhereClause("[debcred].[adresvestigingid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.AdresFactuurID:
                    return new WhereClause("[debcred].[adresfactuurid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.AdresVerzendID:
                    return new WhereClause("[debcred].[adresverzendid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.BTWNummer:
                    return new WhereClause("[debcred].[btwnummer]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.RekeningNr:
                    return new WhereClause("[debcred].[rekeningnr]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.ZoekCode:
                    return new WhereClause("[debcred].[zoekcode]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.ParentID:
                    return new WhereClause("[debcred].[parentid]", clause.MatchType, clause.Value, false).ToString();
                // Deleted is matched like any other column, and nothing in this method adds a
                // filter on it by itself, so leaving out flagged rows takes an explicit term.
                case ClauseEntity.Deleted:
                    return new WhereClause("[debcred].[deleted]", clause.MatchType, clause.Value, false).ToString();
                // The entity name KortingPercentage maps to the column kortingspercentage, with an
                // extra s; the same spelling is used in all three switches and must stay in step.
                case ClauseEntity.KortingPercentage:
                    return new WhereClause("[debcred].[kortingspercentage]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Memo:
                    return new WhereClause("[debcred].[memo]", clause.MatchType, clause.Value, true).ToString();
                // Extra1 to Extra10 follow one pattern: each maps to the column with the same
                // number and takes the true flag.
                case ClauseEntity.Extra1:
                    return new WhereClause("[debcred].[extra1]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra2:
                    return new WhereClause("[debcred].[extra2]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra3:
                    return new WhereClause("[debcred].[extra3]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra4:
                    return new WhereClause("[debcred].[extra4]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra5:
                    return new WhereClause("[debcred].[extra5]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra6:
                    return new WhereClause("[debcred].[extra6]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra7:
                    return new WhereClause("[debcred].[extra7]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra8:
                    return new WhereClause("[debcred].[extra8]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra9:
                    return new WhereClause("[debcred].[extra9]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra10:
                    return new WhereClause("[debcred].[extra10]", clause.MatchType, clause.Value, true).ToString();
                // Any entity not listed, including ones that belong to other tables, is handed to
                // the base implementation, which decides the outcome.
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }
        #endregion

        #region ProcessOrderEntity
        /// <summary>
        /// Each call appends one ORDER BY entry to batchCmd.OrderFields, so the sort keys keep the
        /// order in which the terms are processed.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Starts empty, so an ascending sort adds no keyword and relies on SQL's default
            // ascending order. Only Direction.Descending adds " DESC" with its leading space; for
            // example, Naam descending gives "[debcred].[naam] DESC".
            string direction = "";
            if (item.SortingOrder == Direction.Descending)
                direction = " DESC";

            switch (item.Entity)
            {
                // The column text must match the filter and group switches, including the
                // unbracketed ID, so a query that filters, sorts and groups on one entity names
                // one column.
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[debcred].ID" + direction);
                    break;
                case ClauseEntity.Code:
                    batchCmd.OrderFields.Add("[debcred].[code]" + direction);
                    break;
                case ClauseEntity.Naam:
                    batchCmd.OrderFields.Add("[debcred].[naam]" + direction);
                    break;
                case ClauseEntity.Type:
                    batchCmd.OrderFields.Add("[debcred].[type]" + direction);
                    break;
                case ClauseEntity.AdresVestigingID:
                    batchCmd.OrderFields.Add("[debcred].[adresvestigingid]" + direction);
                    break;
                case ClauseEntity.AdresFactuurID:
                    batchCmd.OrderFields.Add("[debcred].[adresfactuurid]" + direction);
                    break;
                case ClauseEntity.AdresVerzendID:
                    batchCmd.OrderFields.Add("[debcred].[adresverzendid]" + direction);
                    break;
                case ClauseEntity.BTWNummer:
                    batchCmd.OrderFields.Add("[debcred].[btwnummer]" + direction);
                    break;
                case ClauseEntity.RekeningNr:
                    batchCmd.OrderFields.Add("[debcred].[rekeningnr]" + direction);
                    break;
                case ClauseEntity.ZoekCode:
                    batchCmd.OrderFields.Add("[debcred].[zoekcode]" + direction);
                    break;
                case ClauseEntity.ParentID:
                    batchCmd.OrderFields.Add("[debcred].[parentid]" + direction);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[debcred].[deleted]" + direction);
                    break;
                case ClauseEntity.KortingPercentage:
                    batchCmd.OrderFields.Add("[debcred].[kortingspercentage]" + direction);
                    break;
                case ClauseEntity.Memo:
                    batchCmd.OrderFields.Add("[debcred].[memo]" + direction);
                    break;
                case ClauseEntity.Extra1:
                    batchCmd.OrderFields.Add("[debcred].[extra1]" + direction);
                    break;
                case ClauseEntity.Extra2:
                    batchCmd.OrderFields.Add("[debcred].[extra2]" + direction);
                    break;
                case ClauseEntity.Extra3:
                    batchCmd.OrderFields.Add("[debcred].[extra3]" + direction);
                    break;
                case ClauseEntity.Extra4:
                    batchCmd.OrderFields.Add("[debcred].[extra4]" + direction);
                    break;
                case ClauseEntity.Extra5:
                    batchCmd.OrderFields.Add("[debcred].[extra5]" + direction);
                    break;
                case ClauseEntity.Extra6:
                    batchCmd.OrderFields.Add("[debcred].[extra6]" + direction);
                    break;
                case ClauseEntity.Extra7:
                    batchCmd.OrderFields.Add("[debcred].[extra7]" + direction);
                    break;
                case ClauseEntity.Extra8:
                    batchCmd.OrderFields.Add("[debcred].[extra8]" + direction);
                    break;
                case ClauseEntity.Extra9:
                    batchCmd.OrderFields.Add("[debcred].[extra9]" + direction);
                    break;
                case ClauseEntity.Extra10:
                    batchCmd.OrderFields.Add("[debcred].[extra10]" + direction);
                    break;
                // Created and Modified can be sorted on here but have no case in the filter or
                // grouping switches.
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[debcred].[created]" + direction);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[debcred].[modified]" + direction);
                    break;

                // Unknown entities go to the base class with the original item, not the direction
                // computed above, so the base works out the direction itself.
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }
        #endregion

        #region ProcessGroupByEntity
        /// <summary>
        /// Appends the column for one grouping term to batchCmd.GroupFields without any direction.
        /// The set of columns is the same as in the filter switch.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {

            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[debcred].ID");
                    break;
                case ClauseEntity.Code:
                    batchCmd.GroupFields.Add("[debcred].[code]");
                    break;
                case ClauseEntity.Naam:
                    batchCmd.GroupFields.Add("[debcred].[naam]");
                    break;
                case ClauseEntity.Type:
                    batchCmd.GroupFields.Add("[debcred].[type]");
                    break;
                case ClauseEntity.AdresVestigingID:
                    batchCmd.GroupFields.Add("[debcred].[adresvestigingid]");
                    break;
                case ClauseEntity.AdresFactuurID:
                    batchCmd.GroupFields.Add("[debcred].[adresfactuurid]");
                    break;
                case ClauseEntity.AdresVerzendID:
                    batchCmd.GroupFields.Add("[debcred].[adresverzendid]");
                    break;
                case ClauseEntity.BTWNummer:
                    batchCmd.GroupFields.Add("[debcred].[btwnummer]");
                    break;
                case ClauseEntity.RekeningNr:
                    batchCmd.GroupFields.Add("[debcred].[rekeningnr]");
                    break;
                case ClauseEntity.ZoekCode:
                    batchCmd.GroupFields.Add("[debcred].[zoekcode]");
                    break;
                case ClauseEntity.ParentID:
                    batchCmd.GroupFields.Add("[debcred].[parentid]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[debcred].[deleted]");
                    break;
                case ClauseEntity.KortingPercentage:
                    batchCmd.GroupFields.Add("[debcred].[kortingspercentage]");
                    break;
                case ClauseEntity.Memo:
                    batchCmd.GroupFields.Add("[debcred].[memo]");
                    break;
                case ClauseEntity.Extra1:
                    batchCmd.GroupFields.Add("[debcred].[extra1]");
                    break;
                case ClauseEntity.Extra2:
                    batchCmd.GroupFields.Add("[debcred].[extra2]");
                    break;
                case ClauseEntity.Extra3:
                    batchCmd.GroupFields.Add("[debcred].[extra3]");
                    break;
                case ClauseEntity.Extra4:
                    batchCmd.GroupFields.Add("[debcred].[extra4]");
                    break;
                case ClauseEntity.Extra5:
                    batchCmd.GroupFields.Add("[debcred].[extra5]");
                    break;
                case ClauseEntity.Extra6:
                    batchCmd.GroupFields.Add("[debcred].[extra6]");
                    break;
                case ClauseEntity.Extra7:
                    batchCmd.GroupFields.Add("[debcred].[extra7]");
                    break;
                case ClauseEntity.Extra8:
                    batchCmd.GroupFields.Add("[debcred].[extra8]");
                    break;
                case ClauseEntity.Extra9:
                    batchCmd.GroupFields.Add("[debcred].[extra9]");
                    break;
                case ClauseEntity.Extra10:
                    batchCmd.GroupFields.Add("[debcred].[extra10]");
                    break;
                // Created, Modified and any entity not listed are left to the base class.
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
        #endregion

    }
    #endregion
}
