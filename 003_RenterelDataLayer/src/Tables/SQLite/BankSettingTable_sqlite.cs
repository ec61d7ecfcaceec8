/*
 * Translates the generic clause, order and group entities of a query into SQL fragments for the
 * banksettings table. A filter clause becomes a WHERE condition string, an order item becomes an
 * ORDER BY term added to the command's OrderFields, and a group item becomes a column added to its
 * GroupFields. The same seven entities are mapped in all three methods, and any other entity is
 * passed to the QueryProcessor base. The concrete class adds nothing of its own and exists to be
 * instantiated.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
	#region Base Class BankSettingsQueryProcessorSQLiteBase

	/// <summary>
	/// QueryProcessor to be used for BankSettingTables.
	/// </summary>
	internal abstract class BankSettingsQueryProcessorSQLiteBase : QueryProcessor
	{
		/// <summary>
		/// Returns the condition as a string instead of adding it to batchCmd, so the caller does
		/// the combining. The last WhereClause argument is true for the text columns and false for
		/// id and volgnr. Those are the same two columns that are ordered below without COLLATE
		/// NOCASE.
		/// </summary>
		public override string ProcessClauseEntity(
			CommonTypes.Clauses.Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case CommonTypes.Clauses.ClauseEntity.ID:
					return new WhereClause(
						"[banksettings].id", clause.MatchType, clause.Value, false).ToString();
				case CommonTypes.Clauses.ClauseEntity.Name:
					return new WhereClause(
						"[banksettings].[name]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.FileType:
					return new WhereClause(
						"[banksettings].[filetype]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.Rek:
					return new WhereClause(
						"[banksettings].[rek]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.Last:
					return new WhereClause(
						"[banksettings].[last]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.FileName:
					return new WhereClause(
						"[banksettings].[filename]", clause.MatchType, clause.Value, true).ToString();
				case CommonTypes.Clauses.ClauseEntity.Volgnr:
					return new WhereClause(
						"[banksettings].[volgnr]", clause.MatchType, clause.Value, false).ToString();
			}
			// Entities with no banksettings column here, such as Created or Modified, reach this
			// call, and the result then depends wholly on the base implementation.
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
			// Only Descending adds a suffix; any other direction leaves the term at SQLite's
			// ascending default.
			if (item.SortingOrder == CommonTypes.Clauses.Direction.Descending)
			{
				OrderDirection = " desc";
			}

			// Text columns get COLLATE NOCASE so the sort ignores ASCII letter case. For example,
			// Name descending adds "[banksettings].[name] COLLATE NOCASE desc", while ID ascending
			// adds "[banksettings].id".
			switch (item.Entity)
			{
				case CommonTypes.Clauses.ClauseEntity.ID:
					batchCmd.OrderFields.Add("[banksettings].id" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Name:
					batchCmd.OrderFields.Add("[banksettings].[name] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.FileType:
					batchCmd.OrderFields.Add("[banksettings].[filetype] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Rek:
					batchCmd.OrderFields.Add("[banksettings].[rek] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Last:
					batchCmd.OrderFields.Add("[banksettings].[last] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.FileName:
					batchCmd.OrderFields.Add("[banksettings].[filename] COLLATE NOCASE" + OrderDirection);
					break;
				case CommonTypes.Clauses.ClauseEntity.Volgnr:
					batchCmd.OrderFields.Add("[banksettings].[volgnr]" + OrderDirection);
					break;
				// Unmapped entities add nothing here; the base decides whether anything is
				// appended and what.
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
			// No direction or COLLATE is added here. Grouping therefore compares text by the
			// column's own collation even though ordering ignores case, so values that differ only
			// in case can form separate groups.
			switch (item.Entity)
			{
				case CommonTypes.Clauses.ClauseEntity.ID:
					batchCmd.GroupFields.Add("[banksettings].id");
					break;
				case CommonTypes.Clauses.ClauseEntity.Name:
					batchCmd.GroupFields.Add("[banksettings].[name]");
					break;
				case CommonTypes.Clauses.ClauseEntity.FileType:
					batchCmd.GroupFields.Add("[banksettings].[filetype]");
					break;
				case CommonTypes.Clauses.ClauseEntity.Rek:
					batchCmd.GroupFields.Add("[banksettings].[rek]");
					break;
				case CommonTypes.Clauses.ClauseEntity.Last:
					batchCmd.GroupFields.Add("[banksettings].[last]");
					break;
				case CommonTypes.Clauses.ClauseEntity.FileName:
					batchCmd.GroupFields.Add("[banksettings].[filename]");
					break;
				case CommonTypes.Clauses.ClauseEntity.Volgnr:
					batchCmd.GroupFields.Add("[banksettings].[volgnr]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}

	}
	#endregion

	#region NSpecific Class BankSettingsQueryProcessorSQLite

	/// <summary>
	/// QueryProcessor to be used for BankSettingTables.
	/// </summary>
	internal class BankSettingsQueryProcessorSQLite : BankSettingsQueryProcessorSQLiteBase
	{
        /// <summary>
        /// Has no state of its own; every mapping comes from the abstract base.
        /// </summary>
        public BankSettingsQueryProcessorSQLite()
		{
		}
    }
    #endregion
}
