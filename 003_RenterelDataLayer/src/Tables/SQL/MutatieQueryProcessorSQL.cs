/*
 * Extends the mutatie query translation for SQL with derived fields: absolute amounts, entry type,
 * month and week, plus account matches that take in sub-accounts. Each override answers its own
 * cases first and passes every other entity to MutatieQueryProcessorSQLBase, so a case here takes
 * precedence over the same case there. Filters come back as text, while sort and group fragments
 * and any needed join are added to the same SearchCommand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    internal class MutatieQueryProcessorSQL : MutatieQueryProcessorSQLBase
    {
        /// <summary>
        /// Sorts on the absolute value of amount or VAT, so -50 and 50 sort together. An ascending
        /// item adds no suffix and so gets the database's default ascending order.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            string sortOrder = "";
            if (item.SortingOrder == Direction.Descending)
                sortOrder = " DESC";
            switch (item.Entity)
            {
                case ClauseEntity.AbsBedrag:
                    batchCmd.OrderFields.Add("ABS([mutatie].[bedrag])" + sortOrder);
                    break;
                case ClauseEntity.AbsBtw:
                    batchCmd.OrderFields.Add("ABS([mutatie].[btw])" + sortOrder);
                    break;
                case ClauseEntity.Type:
                    batchCmd.OrderFields.Add("[mutatie].[type]" + sortOrder);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Grouping uses the same expressions as sorting, so a query that groups and orders on
        /// AbsBedrag gets matching ABS([mutatie].[bedrag]) fragments.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.Type:
                    batchCmd.GroupFields.Add("[mutatie].[type]");
                    break;
                case ClauseEntity.AbsBedrag:
                    batchCmd.GroupFields.Add("ABS([mutatie].[bedrag])");
                    break;
                case ClauseEntity.AbsBtw:
                    batchCmd.GroupFields.Add("ABS([mutatie].[btw])");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }

        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.AbsBedrag:
                    return new WhereClause("ABS([mutatie].[bedrag])", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Rek:
                    // A sub-item match joins the account link table on the entry's [rek] and
                    // filters on the parent column there. A value of "100" therefore selects
                    // entries booked on any sub-account linked to 100. The alias differs from the
                    // tgr join, so both joins can sit in one query.
                    if (clause.MatchType == ClauseMatchType.SubItemMatch)
                    {
                        batchCmd.Joins.Add("inner join rekeningkaart_subrekeningkaart [rsr] on mutatie.rek=rsr.subrek");
                        return "rsr.rek in (" + ToCodeList(clause.Value) + ")";
                    }
                    // Other match types leave the switch and reach the base class, which compares
                    // [mutatie].[rek] directly.
                    break;
                case ClauseEntity.TgrNr:
                    if (clause.MatchType == ClauseMatchType.SubItemMatch)
                    {
                        batchCmd.Joins.Add("inner join rekeningkaart_subrekeningkaart [rst] on mutatie.tgr=rst.subrek");
                        return "rst.rek in (" + ToCodeList(clause.Value) + ")";
                    }
                    break;
                case ClauseEntity.Type:
                    return new WhereClause("[mutatie].[type]", clause.MatchType, clause.Value, false).ToString();
                // Month and week filter on the [maand] and [week] columns that MutatieTableSQL
                // writes from the entry date on each insert or update.
                case ClauseEntity.Month:
                    return new WhereClause("[mutatie].[maand]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Week:
                    return new WhereClause("[mutatie].[week]", clause.MatchType, clause.Value, false).ToString();
            }
            return base.ProcessClauseEntity(clause, batchCmd);
        }

        /// <summary>
        /// Turns a comma-separated value into a list of integers for an IN clause. Empty parts are
        /// skipped, and a part that is not an integer throws FormatException. For example, " 12,
        /// ,7" becomes "12,7". A null or empty value gives NULL, so the IN list matches nothing.
        /// </summary>
        private static string ToCodeList(object value)
        {
            List<string> codes = new List<string>();
            foreach (string part in (value?.ToString() ?? string.Empty).Split(','))
            {
                string item = part.Trim();
                if (item.Length == 0)
                    continue;
                codes.Add(Int64.Parse(item, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            return codes.Count > 0 ? string.Join(",", codes) : "NULL";
        }
    }
}
