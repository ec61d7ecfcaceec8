using MelriNor.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    #region DebCredQueryProcessorSQLBase
    /// <summary>
    /// Maps debtor/creditor search entities to [debcred] columns; entities not listed fall through
    /// to the base QueryProcessor.
    /// </summary>
    internal abstract class DebCredQueryProcessorSQLBase : QueryProcessor
    {
        #region ProcessClauseEntity
        /// <summary>
        /// The last WhereClause argument is true for text-like fields (name, VAT number, account
        /// number, search code, memo, extra1 to extra10) and false for IDs, code, type, deleted and
        /// discount percentage.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.DebCredId:
                    return new WhereClause("[debcred].ID", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredCode:
                    return new WhereClause("[debcred].[code]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredName:
                    return new WhereClause("[debcred].[naam]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredType:
                    return new WhereClause("[debcred].[type]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredAddressLocationID:
                    return new WhereClause("[debcred].[adresvestigingid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredAddressFacturatieID:
                    return new WhereClause("[debcred].[adresfactuurid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredAddressVerzendingID:
                    return new WhereClause("[debcred].[adresverzendid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredVatNumber:
                    return new WhereClause("[debcred].[btwnummer]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredAccountNumber:
                    return new WhereClause("[debcred].[rekeningnr]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredZoekCode:
                    return new WhereClause("[debcred].[zoekcode]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredParentID:
                    return new WhereClause("[debcred].[parentid]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredDeleted:
                    return new WhereClause("[debcred].[deleted]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredDiscountPercentage:
                    return new WhereClause("[debcred].[kortingspercentage]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.DebCredMemo:
                    return new WhereClause("[debcred].[memo]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra1:
                    return new WhereClause("[debcred].[extra1]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra2:
                    return new WhereClause("[debcred].[extra2]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra3:
                    return new WhereClause("[debcred].[extra3]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra4:
                    return new WhereClause("[debcred].[extra4]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra5:
                    return new WhereClause("[debcred].[extra5]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra6:
                    return new WhereClause("[debcred].[extra6]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra7:
                    return new WhereClause("[debcred].[extra7]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra8:
                    return new WhereClause("[debcred].[extra8]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra9:
                    return new WhereClause("[debcred].[extra9]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.DebCredExtra10:
                    return new WhereClause("[debcred].[extra10]", clause.MatchType, clause.Value, true).ToString();
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }
        #endregion

        #region ProcessOrderEntity
        /// <summary>
        /// Created and modified are sortable here but have no case in the filter and grouping
        /// switches, so those go to the base processor.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            string direction = "";
            if (item.SortingOrder == Direction.Descending)
                direction = " DESC";

            // Each OrderBy adds one sort column; earlier calls take precedence in the generated
            // ORDER BY.
            switch (item.Entity)
            {
                case ClauseEntity.DebCredId:
                    batchCmd.OrderFields.Add("[debcred].ID" + direction);
                    break;
                case ClauseEntity.DebCredCode:
                    batchCmd.OrderFields.Add("[debcred].[code]" + direction);
                    break;
                case ClauseEntity.DebCredName:
                    batchCmd.OrderFields.Add("[debcred].[naam]" + direction);
                    break;
                case ClauseEntity.DebCredType:
                    batchCmd.OrderFields.Add("[debcred].[type]" + direction);
                    break;
                case ClauseEntity.DebCredAddressLocationID:
                    batchCmd.OrderFields.Add("[debcred].[adresvestigingid]" + direction);
                    break;
                case ClauseEntity.DebCredAddressFacturatieID:
                    batchCmd.OrderFields.Add("[debcred].[adresfactuurid]" + direction);
                    break;
                case ClauseEntity.DebCredAddressVerzendingID:
                    batchCmd.OrderFields.Add("[debcred].[adresverzendid]" + direction);
                    break;
                case ClauseEntity.DebCredVatNumber:
                    batchCmd.OrderFields.Add("[debcred].[btwnummer]" + direction);
                    break;
                case ClauseEntity.DebCredAccountNumber:
                    batchCmd.OrderFields.Add("[debcred].[rekeningnr]" + direction);
                    break;
                case ClauseEntity.DebCredZoekCode:
                    batchCmd.OrderFields.Add("[debcred].[zoekcode]" + direction);
                    break;
                case ClauseEntity.DebCredParentID:
                    batchCmd.OrderFields.Add("[debcred].[parentid]" + direction);
                    break;
                case ClauseEntity.DebCredDeleted:
                    batchCmd.OrderFields.Add("[debcred].[deleted]" + direction);
                    break;
                case ClauseEntity.DebCredDiscountPercentage:
                    batchCmd.OrderFields.Add("[debcred].[kortingspercentage]" + direction);
                    break;
                case ClauseEntity.DebCredMemo:
                    batchCmd.OrderFields.Add("[debcred].[memo]" + direction);
                    break;
                case ClauseEntity.DebCredExtra1:
                    batchCmd.OrderFields.Add("[debcred].[extra1]" + direction);
                    break;
                case ClauseEntity.DebCredExtra2:
                    batchCmd.OrderFields.Add("[debcred].[extra2]" + direction);
                    break;
                case ClauseEntity.DebCredExtra3:
                    batchCmd.OrderFields.Add("[debcred].[extra3]" + direction);
                    break;
                case ClauseEntity.DebCredExtra4:
                    batchCmd.OrderFields.Add("[debcred].[extra4]" + direction);
                    break;
                case ClauseEntity.DebCredExtra5:
                    batchCmd.OrderFields.Add("[debcred].[extra5]" + direction);
                    break;
                case ClauseEntity.DebCredExtra6:
                    batchCmd.OrderFields.Add("[debcred].[extra6]" + direction);
                    break;
                case ClauseEntity.DebCredExtra7:
                    batchCmd.OrderFields.Add("[debcred].[extra7]" + direction);
                    break;
                case ClauseEntity.DebCredExtra8:
                    batchCmd.OrderFields.Add("[debcred].[extra8]" + direction);
                    break;
                case ClauseEntity.DebCredExtra9:
                    batchCmd.OrderFields.Add("[debcred].[extra9]" + direction);
                    break;
                case ClauseEntity.DebCredExtra10:
                    batchCmd.OrderFields.Add("[debcred].[extra10]" + direction);
                    break;
                case ClauseEntity.DebCredCreated:
                    batchCmd.OrderFields.Add("[debcred].[created]" + direction);
                    break;
                case ClauseEntity.DebCredModified:
                    batchCmd.OrderFields.Add("[debcred].[modified]" + direction);
                    break;

                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }
        #endregion

        #region ProcessGroupByEntity
        /// <summary>
        /// Grouping covers the same columns as filtering; created and modified are handled by the
        /// base.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {

            switch (item.Entity)
            {
                case ClauseEntity.DebCredId:
                    batchCmd.GroupFields.Add("[debcred].ID");
                    break;
                case ClauseEntity.DebCredCode:
                    batchCmd.GroupFields.Add("[debcred].[code]");
                    break;
                case ClauseEntity.DebCredName:
                    batchCmd.GroupFields.Add("[debcred].[naam]");
                    break;
                case ClauseEntity.DebCredType:
                    batchCmd.GroupFields.Add("[debcred].[type]");
                    break;
                case ClauseEntity.DebCredAddressLocationID:
                    batchCmd.GroupFields.Add("[debcred].[adresvestigingid]");
                    break;
                case ClauseEntity.DebCredAddressFacturatieID:
                    batchCmd.GroupFields.Add("[debcred].[adresfactuurid]");
                    break;
                case ClauseEntity.DebCredAddressVerzendingID:
                    batchCmd.GroupFields.Add("[debcred].[adresverzendid]");
                    break;
                case ClauseEntity.DebCredVatNumber:
                    batchCmd.GroupFields.Add("[debcred].[btwnummer]");
                    break;
                case ClauseEntity.DebCredAccountNumber:
                    batchCmd.GroupFields.Add("[debcred].[rekeningnr]");
                    break;
                case ClauseEntity.DebCredZoekCode:
                    batchCmd.GroupFields.Add("[debcred].[zoekcode]");
                    break;
                case ClauseEntity.DebCredParentID:
                    batchCmd.GroupFields.Add("[debcred].[parentid]");
                    break;
                case ClauseEntity.DebCredDeleted:
                    batchCmd.GroupFields.Add("[debcred].[deleted]");
                    break;
                case ClauseEntity.DebCredDiscountPercentage:
                    batchCmd.GroupFields.Add("[debcred].[kortingspercentage]");
                    break;
                case ClauseEntity.DebCredMemo:
                    batchCmd.GroupFields.Add("[debcred].[memo]");
                    break;
                case ClauseEntity.DebCredExtra1:
                    batchCmd.GroupFields.Add("[debcred].[extra1]");
                    break;
                case ClauseEntity.DebCredExtra2:
                    batchCmd.GroupFields.Add("[debcred].[extra2]");
                    break;
                case ClauseEntity.DebCredExtra3:
                    batchCmd.GroupFields.Add("[debcred].[extra3]");
                    break;
                case ClauseEntity.DebCredExtra4:
                    batchCmd.GroupFields.Add("[debcred].[extra4]");
                    break;
                case ClauseEntity.DebCredExtra5:
                    batchCmd.GroupFields.Add("[debcred].[extra5]");
                    break;
                case ClauseEntity.DebCredExtra6:
                    batchCmd.GroupFields.Add("[debcred].[extra6]");
                    break;
                case ClauseEntity.DebCredExtra7:
                    batchCmd.GroupFields.Add("[debcred].[extra7]");
                    break;
                case ClauseEntity.DebCredExtra8:
                    batchCmd.GroupFields.Add("[debcred].[extra8]");
                    break;
                case ClauseEntity.DebCredExtra9:
                    batchCmd.GroupFields.Add("[debcred].[extra9]");
                    break;
                case ClauseEntity.DebCredExtra10:
                    batchCmd.GroupFields.Add("[debcred].[extra10]");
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
