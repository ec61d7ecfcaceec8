/*
 * Turns generic query clauses into SQL fragments for the btwgroep table columns.
 * ProcessClauseEntity returns a WHERE fragment as a string. ProcessOrderEntity and
 * ProcessGroupByEntity instead append column expressions to the OrderFields and GroupFields lists
 * of the SearchCommand passed in. Any entity these switches do not handle falls through to the
 * QueryProcessor base implementation.
 */
using System;
using CommonTypes.Clauses;
using MelriNor.Data;
using StringCollection = MelriNor.Data.StringCollection;

namespace Renterel.DataLayer.Tables.SQL
{
	internal abstract class BTWGroepQueryProcessorSQLBase : QueryProcessor
	{
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				//id, code, description, percentage, deleted, extra
				case ClauseEntity.ID:
					// The last WhereClause argument is true only for the description and extra
					// columns; every other column passes false.
					return new WhereClause("[btwgroep].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Code:
					return new WhereClause("[btwgroep].[code]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Description:
					return new WhereClause("[btwgroep].[description]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Percentage:
					return new WhereClause("[btwgroep].[percentage]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Deleted:
					return new WhereClause("[btwgroep].[deleted]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Extra:
					return new WhereClause("[btwgroep].[extra]", clause.MatchType, clause.Value, true).ToString();
			}
			// Entities other than the six columns above go to the base processor, including
			// Created and Modified, which only the ordering switch maps here.
			return base.ProcessClauseEntity(clause, batchCmd);
		}

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{

			// Ascending is the default, so dir stays empty unless Descending is requested; for
			// example, Code descending adds "[btwgroep].[code] DESC".
			String dir = "";
			if (item.SortingOrder == Direction.Descending)
				dir = " DESC";

			switch (item.Entity)
			{

				//id, code, description, percentage, deleted, extra
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add("[btwgroep].ID" + dir);
					break;
				case ClauseEntity.Code:
					batchCmd.OrderFields.Add("[btwgroep].[code]" + dir);
					break;
				case ClauseEntity.Description:
					batchCmd.OrderFields.Add("[btwgroep].[description]" + dir);
					break;
				case ClauseEntity.Percentage:
					batchCmd.OrderFields.Add("[btwgroep].[percentage]" + dir);
					break;
				case ClauseEntity.Deleted:
					batchCmd.OrderFields.Add("[btwgroep].[deleted]" + dir);
					break;
				case ClauseEntity.Extra:
					batchCmd.OrderFields.Add("[btwgroep].[extra]" + dir);
					break;
					// created, modified
				case ClauseEntity.Created:
					batchCmd.OrderFields.Add("[btwgroep].[created]" + dir);
					break;
				case ClauseEntity.Modified:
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
					// Group fields are bare column expressions with no direction suffix.
					batchCmd.GroupFields.Add("[btwgroep].ID");
					break;
				case ClauseEntity.Code:
					batchCmd.GroupFields.Add("[btwgroep].[code]");
					break;
				case ClauseEntity.Description:
					batchCmd.GroupFields.Add("[btwgroep].[description]");
					break;
				case ClauseEntity.Percentage:
					batchCmd.GroupFields.Add("[btwgroep].[percentage]");
					break;
				case ClauseEntity.Deleted:
					batchCmd.GroupFields.Add("[btwgroep].[deleted]");
					break;
				case ClauseEntity.Extra:
					batchCmd.GroupFields.Add("[btwgroep].[extra]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}
	}
}
