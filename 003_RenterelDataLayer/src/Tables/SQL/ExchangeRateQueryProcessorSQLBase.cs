/*
 * Turns filter, sort and grouping terms for the ExchangeRate table into SQL text. Each override
 * switches on the term's ClauseEntity and maps ID, From, To, Xchg and Deleted to columns of
 * [ExchangeRate]. Any other entity goes to the base QueryProcessor. Filter terms come back as a
 * WhereClause string, while sort and group terms are appended to the OrderFields and GroupFields
 * lists of the shared SearchCommand. Only From and To are built with the WhereClause flag set to
 * true. The from and to columns are bracketed in every switch, which SQL requires because FROM and
 * TO are reserved words.
 */
using MelriNor.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
	#region ExchangeRateQueryProcessorSQLBase
	internal abstract class ExchangeRateQueryProcessorSQLBase : QueryProcessor
	{
		#region ProcessClauseEntity
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case ClauseEntity.ID:
					return new WhereClause("[ExchangeRate].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.From:
					return new WhereClause("[ExchangeRate].[from]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.To:
					return new WhereClause("[ExchangeRate].[to]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Xchg:
					return new WhereClause("[ExchangeRate].[xchg]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Deleted:
					return new WhereClause("[ExchangeRate].[deleted]", clause.MatchType, clause.Value, false).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}
		#endregion

		#region ProcessOrderEntity
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string direction = "";
			// An ascending sort adds nothing; descending appends " DESC", so Xchg descending
			// becomes "[ExchangeRate].[xchg] DESC".
			if (item.SortingOrder == Direction.Descending)
				direction = " DESC";

			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add("[ExchangeRate].ID" + direction);
					break;
				case ClauseEntity.From:
					batchCmd.OrderFields.Add("[ExchangeRate].[from]" + direction);
					break;
				case ClauseEntity.To:
					batchCmd.OrderFields.Add("[ExchangeRate].[to]" + direction);
					break;
				case ClauseEntity.Xchg:
					batchCmd.OrderFields.Add("[ExchangeRate].[xchg]" + direction);
					break;
				case ClauseEntity.Deleted:
					batchCmd.OrderFields.Add("[ExchangeRate].[deleted]" + direction);
					break;

				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}
		#endregion

		#region ProcessGroupByEntity
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{

			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.GroupFields.Add("[ExchangeRate].ID");
					break;
				case ClauseEntity.From:
					batchCmd.GroupFields.Add("[ExchangeRate].[from]");
					break;
				case ClauseEntity.To:
					batchCmd.GroupFields.Add("[ExchangeRate].[to]");
					break;
				case ClauseEntity.Xchg:
					batchCmd.GroupFields.Add("[ExchangeRate].[xchg]");
					break;
				case ClauseEntity.Deleted:
					batchCmd.GroupFields.Add("[ExchangeRate].[deleted]");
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
