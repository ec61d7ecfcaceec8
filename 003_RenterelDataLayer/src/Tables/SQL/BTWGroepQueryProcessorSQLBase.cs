using System;
using CommonTypes.Clauses;
using MelriNor.Data;
using StringCollection = MelriNor.Data.StringCollection;

namespace Renterel.DataLayer.Tables.SQL
{
	/// <summary>
	/// Maps clause, order and group entities to btwgroep column names. Any entity not listed here
	/// is passed to the base QueryProcessor.
	/// </summary>
	internal abstract class BTWGroepQueryProcessorSQLBase : QueryProcessor
	{
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				//id, code, description, percentage, deleted, extra
				case ClauseEntity.ID:
					return new WhereClause("[btwgroep].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.CODE:
					return new WhereClause("[btwgroep].[code]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.DESCRIPTION:
					// The last argument is true only for the text columns description and extra.
					return new WhereClause("[btwgroep].[description]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.PERCENTAGE:
					return new WhereClause("[btwgroep].[percentage]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.DELETED:
					return new WhereClause("[btwgroep].[deleted]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.BTWGROEP_EXTRA:
					return new WhereClause("[btwgroep].[extra]", clause.MatchType, clause.Value, true).ToString();
			}
			return base.ProcessClauseEntity(clause, batchCmd);
		}

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{

			String dir = "";
			if (item.SortingOrder == Direction.DESCENDING)
				dir = " DESC";

			switch (item.Entity)
			{

				//id, code, description, percentage, deleted, extra
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add("[btwgroep].ID" + dir);
					break;
				case ClauseEntity.CODE:
					batchCmd.OrderFields.Add("[btwgroep].[code]" + dir);
					break;
				case ClauseEntity.DESCRIPTION:
					batchCmd.OrderFields.Add("[btwgroep].[description]" + dir);
					break;
				case ClauseEntity.PERCENTAGE:
					batchCmd.OrderFields.Add("[btwgroep].[percentage]" + dir);
					break;
				case ClauseEntity.DELETED:
					batchCmd.OrderFields.Add("[btwgroep].[deleted]" + dir);
					break;
				case ClauseEntity.BTWGROEP_EXTRA:
					batchCmd.OrderFields.Add("[btwgroep].[extra]" + dir);
					break;
					// created, modified
				case ClauseEntity.CREATED:
					batchCmd.OrderFields.Add("[btwgroep].[created]" + dir);
					break;
				case ClauseEntity.MODIFIED:
					batchCmd.OrderFields.Add("[btwgroep].[modified]" + dir);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			switch (item.Entity)
			{

				//id, code, description, percentage, deleted, extra
				case ClauseEntity.ID:
					batchCmd.GroupFields.Add("[btwgroep].ID");
					break;
				case ClauseEntity.CODE:
					batchCmd.GroupFields.Add("[btwgroep].[code]");
					break;
				case ClauseEntity.DESCRIPTION:
					batchCmd.GroupFields.Add("[btwgroep].[description]");
					break;
				case ClauseEntity.PERCENTAGE:
					batchCmd.GroupFields.Add("[btwgroep].[percentage]");
					break;
				case ClauseEntity.DELETED:
					batchCmd.GroupFields.Add("[btwgroep].[deleted]");
					break;
				case ClauseEntity.BTWGROEP_EXTRA:
					batchCmd.GroupFields.Add("[btwgroep].[extra]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}
	}
}
