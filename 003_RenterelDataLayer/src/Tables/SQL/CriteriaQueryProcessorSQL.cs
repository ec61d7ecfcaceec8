using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
	/// <summary>
	/// Maps Criteria clause, order and group entities to [Criteria] columns (the Code column holds
	/// the entity's Name); other entities go to the base QueryProcessor.
	/// </summary>
	internal class CriteriaQueryProcessorSQL : QueryProcessor
	{
		private static string Column(ClauseEntity entity)
		{
			switch (entity)
			{
				case ClauseEntity.ID: return "[Criteria].id";
				case ClauseEntity.Code: return "[Criteria].[Code]";
				case ClauseEntity.Criteria: return "[Criteria].[criteria]";
				case ClauseEntity.Values: return "[Criteria].[values]";
				case ClauseEntity.Rank: return "[Criteria].[rank]";
				case ClauseEntity.Volgnr: return "[Criteria].[volgnr]";
				default: return null;
			}
		}

		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			string column = Column(clause.Entity);
			if (column == null) return base.ProcessClauseEntity(clause, batchCmd);
			// id, rank and volgnr are numeric, the other columns text.
			bool isString = clause.Entity != ClauseEntity.ID && clause.Entity != ClauseEntity.Rank && clause.Entity != ClauseEntity.Volgnr;
			return new WhereClause(column, clause.MatchType, clause.Value, isString).ToString();
		}

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string column = Column(item.Entity);
			if (column == null) base.ProcessOrderEntity(item, batchCmd);
			else batchCmd.OrderFields.Add(column + (item.SortingOrder == Direction.Descending ? " DESC" : ""));
		}

		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			string column = Column(item.Entity);
			if (column == null) base.ProcessGroupByEntity(item, batchCmd);
			else batchCmd.GroupFields.Add(column);
		}
	}
}
