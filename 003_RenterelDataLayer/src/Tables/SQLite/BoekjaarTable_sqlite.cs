/*
 * Maps the generic clause, order and group entities onto columns of the boekjaar table as SQL
 * fragments: a WHERE condition string per filter clause, ORDER BY terms added to OrderFields, and
 * GROUP BY columns added to GroupFields. BoekjaarTableSQLiteBase.GetClauseProcessor creates a new
 * BoekjaarQueryProcessorSQLite on each call. Select and SelectID then call Init and ProcessQuery
 * on their SearchCommand before GenerateSql, so the overrides here shape the SQL those methods
 * run. Entities not listed fall through to the QueryProcessor base.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
	#region Base Class BoekjaarQueryProcessorSQLiteBase

	/// <summary>
	/// QueryProcessor to be used for BoekjaarTables.
	/// </summary>
	internal abstract class BoekjaarQueryProcessorSQLiteBase : QueryProcessor
	{
		/// <summary>
		/// Returns the condition text instead of adding it to batchCmd. The last WhereClause
		/// argument is true for description, startdatum and einddatum, which InsertUpdateValues
		/// writes through Database.EscapeString. It is false for the numeric and flag columns,
		/// which are written as bare numbers or "1"/"0".
		/// </summary>
		public override string ProcessClauseEntity(
			CommonTypes.Clauses.Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case CommonTypes.Clauses.ClauseEntity.ID:
					return new WhereClause(
						"[boekjaar].id", clause.MatchType, clause.Value, false).ToString();
				case CommonTypes.Clauses.ClauseEntity.Jaar:
					return new WhereClause(
						"[boekjaar].[jaar]", clause.MatchType, clause.Value, false).ToString();
				case CommonTypes.Clauses.ClauseEntity.Description:
					return new WhereClause(
						"[boekjaar].[description]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.Actief:
					return new WhereClause(
						"[boekjaar].[actief]", clause.MatchType, clause.Value, false).ToString();
				case CommonTypes.Clauses.ClauseEntity.Deleted:
					return new WhereClause(
						"[boekjaar].[deleted]", clause.MatchType, clause.Value, false).ToString();
				// InsertUpdateValues stores these dates as the first ten characters of
				// Conversions.ToXmlDate, so the comparison here is made against that stored text.
				case CommonTypes.Clauses.ClauseEntity.StartDatum:
					return new WhereClause(
						"[boekjaar].[startdatum]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.EindDatum:
					return new WhereClause(
						"[boekjaar].[einddatum]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.FactuurNummer:
					return new WhereClause(
						"[boekjaar].[factuurnummer]", clause.MatchType, clause.Value, false).ToString();
				case CommonTypes.Clauses.ClauseEntity.BonNummer:
					return new WhereClause(
						"[boekjaar].[bonnummer]", clause.MatchType, clause.Value, false).ToString();
				case CommonTypes.Clauses.ClauseEntity.OrderNummer:
					return new WhereClause(
						"[boekjaar].[ordernummer]", clause.MatchType, clause.Value, false).ToString();
				case CommonTypes.Clauses.ClauseEntity.Lock:
					return new WhereClause(
						"[boekjaar].[lock]", clause.MatchType, clause.Value, false).ToString();
			}
			// Created and Modified have no case above, so filtering on them depends on the base;
			// ordering on them is handled below.
			return base.ProcessClauseEntity(clause, batchCmd);
		}

		/// <summary>
		/// Processes the order by entity.
		/// </summary>
		/// <param name="item">The order by clause.</param>
		/// <param name="batchCmd">The current search command.</param>
		protected override void ProcessOrderEntity(CommonTypes.Clauses.OrderBy item, SearchCommand batchCmd)
		{
			// Asc or Desc?
			string OrderDirection = "";
			// Only Descending adds a suffix; other directions leave SQLite's ascending default.
			if (item.SortingOrder == CommonTypes.Clauses.Direction.Descending)
			{
				OrderDirection = " desc";
			}

			// Text-valued columns get COLLATE NOCASE, so they sort without regard to ASCII case.
			// For example, EindDatum descending adds "[boekjaar].[einddatum] COLLATE NOCASE desc",
			// while Jaar ascending adds "[boekjaar].[jaar]".
			switch (item.Entity)
			{
				case CommonTypes.Clauses.ClauseEntity.ID:
					batchCmd.OrderFields.Add("[boekjaar].id" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Jaar:
					batchCmd.OrderFields.Add("[boekjaar].[jaar]" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Description:
					batchCmd.OrderFields.Add("[boekjaar].[description] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Actief:
					batchCmd.OrderFields.Add("[boekjaar].[actief]" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Deleted:
					batchCmd.OrderFields.Add("[boekjaar].[deleted]" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.StartDatum:
					batchCmd.OrderFields.Add("[boekjaar].[startdatum] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.EindDatum:
					batchCmd.OrderFields.Add("[boekjaar].[einddatum] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.FactuurNummer:
					batchCmd.OrderFields.Add("[boekjaar].[factuurnummer]" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.BonNummer:
					batchCmd.OrderFields.Add("[boekjaar].[bonnummer]" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.OrderNummer:
					batchCmd.OrderFields.Add("[boekjaar].[ordernummer]" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Lock:
					batchCmd.OrderFields.Add("[boekjaar].[lock]" + OrderDirection);
					break;
				// Created and Modified are mapped for ordering only, not for WHERE or GROUP BY,
				// and they sort without COLLATE.
				case CommonTypes.Clauses.ClauseEntity.Created:
					batchCmd.OrderFields.Add("[boekjaar].[created]" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Modified:
					batchCmd.OrderFields.Add("[boekjaar].[modified]" + OrderDirection);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		/// <summary>
		/// Called when proccessing group by.
		/// </summary>
		/// <param name="item">The group by clause.</param>
		/// <param name="batchCmd">The current search command.</param>
		protected override void ProcessGroupByEntity(CommonTypes.Clauses.GroupBy item, SearchCommand batchCmd)
		{
			// Group columns carry no direction or COLLATE, so grouping on description uses the
			// column's own collation even though ordering on it ignores case. Created and Modified
			// are not mapped here and go to the base.
			switch (item.Entity)
			{
				case CommonTypes.Clauses.ClauseEntity.ID:
					batchCmd.GroupFields.Add("[boekjaar].id");
					break;
				case CommonTypes.Clauses.ClauseEntity.Jaar:
					batchCmd.GroupFields.Add("[boekjaar].[jaar]");
					break;
				case CommonTypes.Clauses.ClauseEntity.Description:
					batchCmd.GroupFields.Add("[boekjaar].[description]");
					break;
				case CommonTypes.Clauses.ClauseEntity.Actief:
					batchCmd.GroupFields.Add("[boekjaar].[actief]");
					break;
				case CommonTypes.Clauses.ClauseEntity.Deleted:
					batchCmd.GroupFields.Add("[boekjaar].[deleted]");
					break;
				case CommonTypes.Clauses.ClauseEntity.StartDatum:
					batchCmd.GroupFields.Add("[boekjaar].[startdatum]");
					break;
				case CommonTypes.Clauses.ClauseEntity.EindDatum:
					batchCmd.GroupFields.Add("[boekjaar].[einddatum]");
					break;
				case CommonTypes.Clauses.ClauseEntity.FactuurNummer:
					batchCmd.GroupFields.Add("[boekjaar].[factuurnummer]");
					break;
				case CommonTypes.Clauses.ClauseEntity.BonNummer:
					batchCmd.GroupFields.Add("[boekjaar].[bonnummer]");
					break;
				case CommonTypes.Clauses.ClauseEntity.OrderNummer:
					batchCmd.GroupFields.Add("[boekjaar].[ordernummer]");
					break;
				case CommonTypes.Clauses.ClauseEntity.Lock:
					batchCmd.GroupFields.Add("[boekjaar].[lock]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}

	}
	#endregion

	#region NSpecific Class BoekjaarQueryProcessorSQLite

	/// <summary>
	/// QueryProcessor to be used for BoekjaarTables.
	/// </summary>
	internal class BoekjaarQueryProcessorSQLite : BoekjaarQueryProcessorSQLiteBase
	{
        /// <summary>
        /// Holds no state; all mappings come from the abstract base, and GetClauseProcessor creates
        /// a fresh instance on every call.
        /// </summary>
        public BoekjaarQueryProcessorSQLite()
		{
		}
    }
    #endregion
}
