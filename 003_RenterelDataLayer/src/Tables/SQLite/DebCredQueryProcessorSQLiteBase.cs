/*
 * Translates abstract query items into SQL fragments for the [debcred] table on SQLite. There are
 * three kinds of item: filter clauses, sort keys and group keys. Each override switches on the
 * item's ClauseEntity and maps it to a fully qualified column reference, so joins against other
 * tables stay unambiguous. Filters come back as the text of a WhereClause, while sort and group
 * keys are appended to the SearchCommand's OrderFields or GroupFields lists. Any entity not listed
 * is handed to the QueryProcessor base implementation unchanged. The three switches must be kept
 * in step when a column is added, or that column falls through to the base class in some of them.
 */
using System;
using System.Data.SqlTypes;
using Renterel.DataLayer.Tables.SQLite;

using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
    /// <summary>
    /// Abstract SQLite query processor for the [debcred] table; a concrete subclass supplies the
    /// instance that a table class hands out when it builds a SearchCommand.
    /// </summary>
    internal abstract class DebCredQueryProcessorSQLiteBase : QueryProcessor
    {
        #region QueryProcessor Methods

        /// <summary>
        /// Processes a clause adding the required where phrase to the sql statement.
        /// </summary>
        /// <param name="clause"></param>
        /// <param name="batchCmd"></param>
        /// <returns></returns>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {

            // The returned string is the condition for one clause; it does not touch batchCmd
            // except in the fallback.
            switch (clause.Entity)
            {

                // Every column reference here is written as [debcred].column, so the same fragment
                // stays valid when the generated SELECT joins other tables that also have an id or
                // a code.
                case ClauseEntity.ID:
                    // The final WhereClause argument is false for id, numeric and flag columns and
                    // true for the free-text columns. Those true columns are exactly the ones that
                    // ProcessOrderEntity sorts with COLLATE NOCASE, so a new text column should
                    // get both.
                    return new WhereClause("[debcred].id", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Code:
                    return new WhereClause("[debcred].[code]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Naam:
                    // Naam is a text column, so it passes true. The same column is sorted
                    // case-insensitively further down.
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
                case ClauseEntity.Deleted:
                    return new WhereClause("[debcred].[deleted]", clause.MatchType, clause.Value, false).ToString();
                // The entity is KortingPercentage but the physical column is spelled
                // kortingspercentage; the string, not the enum name, must match the schema.
                case ClauseEntity.KortingPercentage:
                    return new WhereClause("[debcred].[kortingspercentage]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Memo:
                    return new WhereClause("[debcred].[memo]", clause.MatchType, clause.Value, true).ToString();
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
                // Entities with no [debcred] column here, including Created and Modified, go to
                // the base QueryProcessor. Ordering handles those two directly, but filtering does
                // not.
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Processes the order by entity.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="batchCmd"></param>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // An empty suffix leaves the SQL default ascending order. Only Direction.Descending
            // adds " desc"; any other direction value sorts ascending.
            string sortingOrder = "";
            if (item.SortingOrder == Direction.Descending)
                sortingOrder = " desc";
            // Each case appends exactly one entry, so the order in which OrderBy items are
            // processed becomes the priority of the sort keys in the final ORDER BY.
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    // For example, an ascending ID sort adds "[debcred].id", and a descending one
                    // adds "[debcred].id desc".
                    batchCmd.OrderFields.Add("[debcred].id" + sortingOrder);
                    break;
                case ClauseEntity.Code:
                    batchCmd.OrderFields.Add("[debcred].[code]" + sortingOrder);
                    break;
                case ClauseEntity.Naam:
                    // COLLATE NOCASE must stand before the direction in SQLite's ORDER BY term. A
                    // descending Naam sort therefore yields "[debcred].[naam] COLLATE NOCASE
                    // desc", not "... desc COLLATE NOCASE".
                    batchCmd.OrderFields.Add("[debcred].[naam] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Type:
                    batchCmd.OrderFields.Add("[debcred].[type]" + sortingOrder);
                    break;
                case ClauseEntity.AdresVestigingID:
                    batchCmd.OrderFields.Add("[debcred].[adresvestigingid]" + sortingOrder);
                    break;
                case ClauseEntity.AdresFactuurID:
                    batchCmd.OrderFields.Add("[debcred].[adresfactuurid]" + sortingOrder);
                    break;
                case ClauseEntity.AdresVerzendID:
                    batchCmd.OrderFields.Add("[debcred].[adresverzendid]" + sortingOrder);
                    break;
                case ClauseEntity.BTWNummer:
                    // Text columns sort case-insensitively through NOCASE, so "abc" and "ABC" sort
                    // together. Numeric and id columns keep their natural ordering without a
                    // collation.
                    batchCmd.OrderFields.Add("[debcred].[btwnummer] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.RekeningNr:
                    batchCmd.OrderFields.Add("[debcred].[rekeningnr] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.ZoekCode:
                    batchCmd.OrderFields.Add("[debcred].[zoekcode] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.ParentID:
                    batchCmd.OrderFields.Add("[debcred].[parentid]" + sortingOrder);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[debcred].[deleted]" + sortingOrder);
                    break;
                case ClauseEntity.KortingPercentage:
                    batchCmd.OrderFields.Add("[debcred].[kortingspercentage]" + sortingOrder);
                    break;
                case ClauseEntity.Memo:
                    batchCmd.OrderFields.Add("[debcred].[memo] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra1:
                    batchCmd.OrderFields.Add("[debcred].[extra1] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra2:
                    batchCmd.OrderFields.Add("[debcred].[extra2] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra3:
                    batchCmd.OrderFields.Add("[debcred].[extra3] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra4:
                    batchCmd.OrderFields.Add("[debcred].[extra4] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra5:
                    batchCmd.OrderFields.Add("[debcred].[extra5] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra6:
                    batchCmd.OrderFields.Add("[debcred].[extra6] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra7:
                    batchCmd.OrderFields.Add("[debcred].[extra7] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra8:
                    batchCmd.OrderFields.Add("[debcred].[extra8] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra9:
                    batchCmd.OrderFields.Add("[debcred].[extra9] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Extra10:
                    batchCmd.OrderFields.Add("[debcred].[extra10] COLLATE NOCASE" + sortingOrder);
                    break;
                // Created and Modified are sortable here even though ProcessClauseEntity and
                // ProcessGroupByEntity pass them to the base class.
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[debcred].[created]" + sortingOrder);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[debcred].[modified]" + sortingOrder);
                    break;
                // Anything not matched, for example an entity belonging to another table, is left
                // to the base QueryProcessor. Nothing is appended here in that case.
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Processes the groupby entity.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="batchCmd"></param>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            // Group keys get no collation and no direction. Grouping on a text column therefore
            // uses the column's own comparison, unlike the NOCASE sort order for the same column.
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    // The group key must match the expression used in the select list for SQLite
                    // to group as intended. That is why the same qualified names as in filtering
                    // are used.
                    batchCmd.GroupFields.Add("[debcred].id");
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
                // Created, Modified and any unknown entity reach the base class here. Only the
                // listed [debcred] columns are turned into GROUP BY entries by this method.
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;

            }
        }

        #endregion
    }

}
