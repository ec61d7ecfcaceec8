using System;
using System.Globalization;

using MelriNor.Data;

using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQL
{
	#region RekeningkaartQueryProcessorSQL
	/// <summary>
	/// Adds the sub-ledger lookup on the account ID (SubItemMatch); every other clause, and the ID
	/// with any other match type, goes to the base processor.
	/// </summary>
	class RekeningkaartQueryProcessorSQL : RekeningkaartQueryProcessorSQLBase
	{
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    // With SubItemMatch the clause matches accounts linked as sub-accounts of
                    // any of the given account IDs through Rekeningkaart_SubRekeningKaart.
                    if (clause.MatchType == ClauseMatchType.SubItemMatch)
                    {
                        return "([rekeningschema].ID IN (SELECT SubRekID FROM Rekeningkaart_SubRekeningKaart WHERE RekID IN (" + ToIdList(clause.Value) + ")))";
                    }
                    break;
            }
            return base.ProcessClauseEntity(clause, batchCmd);
        }

        /// <summary>
        /// Rebuilds a comma-separated ID list by parsing each entry as a long and writing it back
        /// in invariant culture, so only integer text reaches the SQL. Example: " 12, 7" becomes
        /// "12,7".
        /// </summary>
        private static string ToIdList(object value)
        {
            string text = value.ToString();
            // A blank value gives NULL, so the IN list matches nothing.
            if (text.Trim().Length == 0)
            {
                return "NULL";
            }
            string[] parts = text.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                // A non-integer entry throws FormatException, as does an empty entry such as the
                // middle of "1,,2"; a value beyond long's range throws OverflowException.
                parts[i] = long.Parse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            return String.Join(",", parts);
        }
	}
	#endregion
}
