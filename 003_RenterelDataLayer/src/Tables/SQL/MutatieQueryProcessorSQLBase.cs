/*
 * Translates generic search clauses for mutatie entries into SQL fragments by mapping each
 * ClauseEntity to its column in the [mutatie] table. Filters are returned as where-clause text,
 * while sort and group items are appended to the OrderFields and GroupFields lists of the
 * SearchCommand passed in. Entities with no case fall through to QueryProcessor.
 * MutatieQueryProcessorSQL sits on top and answers its own cases before calling down here, so this
 * class sees only what that subclass passes on.
 */
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// The three switches list overlapping but not identical entity sets. A field added to the
    /// table must be added to each switch where it should be usable.
    /// </summary>
    internal abstract class MutatieQueryProcessorSQLBase : QueryProcessor
    {
        /// <summary>
        /// Builds a WhereClause from column, match type and value and returns its text without
        /// touching batchCmd, unlike the subclass, which may add a join. The fourth argument is
        /// true for the description, date, currency, status, guid, files, extra and account-type
        /// columns and false for the rest.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                // The ID column is written without brackets here and in the sort and group
                // switches alike, so all three produce the same text.
                case ClauseEntity.ID:
                    return new WhereClause("[mutatie].ID", clause.MatchType, clause.Value, false).ToString();
                // Rek and TgrNr reach this plain column match only when the subclass did not
                // handle them as a sub-item match.
                case ClauseEntity.Rek:
                    return new WhereClause("[mutatie].[rek]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.TgrNr:
                    return new WhereClause("[mutatie].[tgr]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.BoekNr:
                    return new WhereClause("[mutatie].[boeknr]", clause.MatchType, clause.Value, false).ToString();
                // Bedrag and Btw compare the signed stored values; the subclass's AbsBedrag and
                // AbsBtw wrap these same columns in ABS.
                case ClauseEntity.Bedrag:
                    return new WhereClause("[mutatie].[bedrag]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Btw:
                    return new WhereClause("[mutatie].[btw]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.OriginalBtw:
                    return new WhereClause("[mutatie].[originalbtw]", clause.MatchType, clause.Value, false).ToString();
                // ParentID matches the column that MoveToParent and SetStatus in MutatieTableSQL
                // use to find child entries.
                case ClauseEntity.ParentID:
                    return new WhereClause("[mutatie].[parentid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Description:
                    return new WhereClause("[mutatie].[description]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Datum:
                    return new WhereClause("[mutatie].[datum]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.AfschriftNr:
                    return new WhereClause("[mutatie].[afschriftnr]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.OriginalBedrag:
                    return new WhereClause("[mutatie].[originalbedrag]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.OriginalValuta:
                    return new WhereClause("[mutatie].[originalvaluta]", clause.MatchType, clause.Value, true).ToString();
                // Boekjaar and Periode filter the year and period columns that MutatieTableSQL
                // also uses for its per-year counts and deletes.
                case ClauseEntity.Boekjaar:
                    return new WhereClause("[mutatie].[boekjaar]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Periode:
                    return new WhereClause("[mutatie].[periode]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Status:
                    return new WhereClause("[mutatie].[status]", clause.MatchType, clause.Value, true).ToString();
                // Nothing in this class adds a deleted filter by itself; the SQL in
                // MutatieTableSQL writes [deleted]=0 where it wants live rows.
                case ClauseEntity.Deleted:
                    return new WhereClause("[mutatie].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Openingsbalans:
                    return new WhereClause("[mutatie].[openingsbalans]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Guid:
                    return new WhereClause("[mutatie].[guid]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.BTWCode:
                    return new WhereClause("[mutatie].[btwcode]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.MutatieFiles:
                    return new WhereClause("[mutatie].[mutatiefiles]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Extra:
                    return new WhereClause("[mutatie].[extra]", clause.MatchType, clause.Value, true).ToString();
                // RekType and TgrType hold the account type that ResetBTWCodes copies from
                // rekeningschema, so filtering on them needs no join with that table.
                case ClauseEntity.RekType:
                    return new WhereClause("[mutatie].[rektype]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.TgrType:
                    return new WhereClause("[mutatie].[tgrtype]", clause.MatchType, clause.Value, true).ToString();
            }
            // Created and Modified have no filter case here and so go to QueryProcessor, even
            // though they can be sorted on below.
            return base.ProcessClauseEntity(clause, batchCmd);
        }

        /// <summary>
        /// Appends the column, with " DESC" for a descending item and nothing otherwise. Each call
        /// appends to OrderFields, so the order in which items are processed decides sort
        /// precedence.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            string sortOrder = "";
            if (item.SortingOrder == Direction.Descending)
                sortOrder = " DESC";
            switch (item.Entity)
            {
                // Sort fields use the same column text as the filter cases, so a sorted and
                // filtered query names each column the same way.
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[mutatie].ID" + sortOrder);
                    break;
                case ClauseEntity.Rek:
                    batchCmd.OrderFields.Add("[mutatie].[rek]" + sortOrder);
                    break;
                case ClauseEntity.TgrNr:
                    batchCmd.OrderFields.Add("[mutatie].[tgr]" + sortOrder);
                    break;
                case ClauseEntity.BoekNr:
                    batchCmd.OrderFields.Add("[mutatie].[boeknr]" + sortOrder);
                    break;
                // Bedrag sorts by signed value, so -50 comes before 10; the subclass's AbsBedrag
                // sorts by size instead.
                case ClauseEntity.Bedrag:
                    batchCmd.OrderFields.Add("[mutatie].[bedrag]" + sortOrder);
                    break;
                case ClauseEntity.Btw:
                    batchCmd.OrderFields.Add("[mutatie].[btw]" + sortOrder);
                    break;
                case ClauseEntity.OriginalBtw:
                    batchCmd.OrderFields.Add("[mutatie].[originalbtw]" + sortOrder);
                    break;
                case ClauseEntity.ParentID:
                    batchCmd.OrderFields.Add("[mutatie].[parentid]" + sortOrder);
                    break;
                case ClauseEntity.Description:
                    batchCmd.OrderFields.Add("[mutatie].[description]" + sortOrder);
                    break;
                case ClauseEntity.Datum:
                    batchCmd.OrderFields.Add("[mutatie].[datum]" + sortOrder);
                    break;
                case ClauseEntity.AfschriftNr:
                    batchCmd.OrderFields.Add("[mutatie].[afschriftnr]" + sortOrder);
                    break;
                case ClauseEntity.OriginalBedrag:
                    batchCmd.OrderFields.Add("[mutatie].[originalbedrag]" + sortOrder);
                    break;
                case ClauseEntity.OriginalValuta:
                    batchCmd.OrderFields.Add("[mutatie].[originalvaluta]" + sortOrder);
                    break;
                case ClauseEntity.Boekjaar:
                    batchCmd.OrderFields.Add("[mutatie].[boekjaar]" + sortOrder);
                    break;
                case ClauseEntity.Periode:
                    batchCmd.OrderFields.Add("[mutatie].[periode]" + sortOrder);
                    break;
                case ClauseEntity.Status:
                    batchCmd.OrderFields.Add("[mutatie].[status]" + sortOrder);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[mutatie].[deleted]" + sortOrder);
                    break;
                case ClauseEntity.Openingsbalans:
                    batchCmd.OrderFields.Add("[mutatie].[openingsbalans]" + sortOrder);
                    break;
                case ClauseEntity.Guid:
                    batchCmd.OrderFields.Add("[mutatie].[guid]" + sortOrder);
                    break;
                case ClauseEntity.BTWCode:
                    batchCmd.OrderFields.Add("[mutatie].[btwcode]" + sortOrder);
                    break;
                case ClauseEntity.MutatieFiles:
                    batchCmd.OrderFields.Add("[mutatie].[mutatiefiles]" + sortOrder);
                    break;
                case ClauseEntity.Extra:
                    batchCmd.OrderFields.Add("[mutatie].[extra]" + sortOrder);
                    break;
                case ClauseEntity.RekType:
                    batchCmd.OrderFields.Add("[mutatie].[rektype]" + sortOrder);
                    break;
                case ClauseEntity.TgrType:
                    batchCmd.OrderFields.Add("[mutatie].[tgrtype]" + sortOrder);
                    break;
                // Created and Modified can be sorted on, but they have no case in the filter or
                // group switches of this class.
                case ClauseEntity.Created:
                    batchCmd.OrderFields.Add("[mutatie].[created]" + sortOrder);
                    break;
                case ClauseEntity.Modified:
                    batchCmd.OrderFields.Add("[mutatie].[modified]" + sortOrder);
                    break;
                // The subclass's absolute-value and type cases never reach this switch, because it
                // answers them first.
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Grouping mirrors the sort columns without a direction. Created and Modified are absent,
        /// so grouping on them goes to QueryProcessor.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[mutatie].ID");
                    break;
                case ClauseEntity.Rek:
                    batchCmd.GroupFields.Add("[mutatie].[rek]");
                    break;
                case ClauseEntity.TgrNr:
                    batchCmd.GroupFields.Add("[mutatie].[tgr]");
                    break;
                case ClauseEntity.BoekNr:
                    batchCmd.GroupFields.Add("[mutatie].[boeknr]");
                    break;
                case ClauseEntity.Bedrag:
                    batchCmd.GroupFields.Add("[mutatie].[bedrag]");
                    break;
                case ClauseEntity.Btw:
                    batchCmd.GroupFields.Add("[mutatie].[btw]");
                    break;
                case ClauseEntity.OriginalBtw:
                    batchCmd.GroupFields.Add("[mutatie].[originalbtw]");
                    break;
                case ClauseEntity.ParentID:
                    batchCmd.GroupFields.Add("[mutatie].[parentid]");
                    break;
                case ClauseEntity.Description:
                    batchCmd.GroupFields.Add("[mutatie].[description]");
                    break;
                case ClauseEntity.Datum:
                    batchCmd.GroupFields.Add("[mutatie].[datum]");
                    break;
                case ClauseEntity.AfschriftNr:
                    batchCmd.GroupFields.Add("[mutatie].[afschriftnr]");
                    break;
                case ClauseEntity.OriginalBedrag:
                    batchCmd.GroupFields.Add("[mutatie].[originalbedrag]");
                    break;
                case ClauseEntity.OriginalValuta:
                    batchCmd.GroupFields.Add("[mutatie].[originalvaluta]");
                    break;
                case ClauseEntity.Boekjaar:
                    batchCmd.GroupFields.Add("[mutatie].[boekjaar]");
                    break;
                case ClauseEntity.Periode:
                    batchCmd.GroupFields.Add("[mutatie].[periode]");
                    break;
                case ClauseEntity.Status:
                    batchCmd.GroupFields.Add("[mutatie].[status]");
                    break;
                // Grouping on Deleted splits live and removed rows into separate groups of one
                // result.
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[mutatie].[deleted]");
                    break;
                case ClauseEntity.Openingsbalans:
                    batchCmd.GroupFields.Add("[mutatie].[openingsbalans]");
                    break;
                case ClauseEntity.Guid:
                    batchCmd.GroupFields.Add("[mutatie].[guid]");
                    break;
                case ClauseEntity.BTWCode:
                    batchCmd.GroupFields.Add("[mutatie].[btwcode]");
                    break;
                case ClauseEntity.MutatieFiles:
                    batchCmd.GroupFields.Add("[mutatie].[mutatiefiles]");
                    break;
                case ClauseEntity.Extra:
                    batchCmd.GroupFields.Add("[mutatie].[extra]");
                    break;
                case ClauseEntity.RekType:
                    batchCmd.GroupFields.Add("[mutatie].[rektype]");
                    break;
                case ClauseEntity.TgrType:
                    batchCmd.GroupFields.Add("[mutatie].[tgrtype]");
                    break;
                // Entities not listed go to QueryProcessor with the same item and command.
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
}
