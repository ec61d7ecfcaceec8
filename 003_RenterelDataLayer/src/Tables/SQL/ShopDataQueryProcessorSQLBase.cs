/*
 * Turns query clauses, sort keys and grouping keys that name a ShopData field into T-SQL on the
 * [ShopData] table. The three overrides map the same eight ClauseEntity values to the same eight
 * columns. Any other entity goes to the QueryProcessor base, so entities shared by every table
 * still resolve. A filter is returned as a string built by WhereClause. Sort and group columns are
 * instead appended to the SearchCommand's OrderFields and GroupFields lists, so they only take
 * effect when that command later generates its SQL.
 */
using System;

using MelriNor.Data;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    #region ShopDataQueryProcessorSQLBase
    abstract class ShopDataQueryProcessorSQLBase : QueryProcessor
    {
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
				case ClauseEntity.ID:
					// ID and Status pass false as the last WhereClause argument and every other
					// column passes true; these two are the columns GetEntity on the table class
					// reads back as int.
					return new WhereClause("[ShopData].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.CBoID:
					return new WhereClause("[ShopData].[cboid]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.NewCBoID:
					return new WhereClause("[ShopData].[newcboid]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.DebCode:
					return new WhereClause("[ShopData].[debcode]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Data:
					return new WhereClause("[ShopData].[data]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Status:
					return new WhereClause("[ShopData].[status]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Table:
					// The column names are bracketed because some of them, such as table, are
					// reserved words in T-SQL and would not parse bare.
					return new WhereClause("[ShopData].[table]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Date:
					return new WhereClause("[ShopData].[date]", clause.MatchType, clause.Value, true).ToString();
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // Ascending adds no suffix and leaves the column to SQL's default ascending order; for
            // Date with Descending, the field added is "[ShopData].[date] DESC".
            string direction = "";
            if (item.SortingOrder == Direction.Descending)
            {
                direction = " DESC";
            }
            switch (item.Entity)
            {
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add(String.Format("[ShopData].ID{0}", direction));
					break;
				case ClauseEntity.CBoID:
					batchCmd.OrderFields.Add(String.Format("[ShopData].[cboid]{0}", direction));
					break;
				case ClauseEntity.NewCBoID:
					batchCmd.OrderFields.Add(String.Format("[ShopData].[newcboid]{0}", direction));
					break;
				case ClauseEntity.DebCode:
					batchCmd.OrderFields.Add(String.Format("[ShopData].[debcode]{0}", direction));
					break;
				case ClauseEntity.Data:
					batchCmd.OrderFields.Add(String.Format("[ShopData].[data]{0}", direction));
					break;
				case ClauseEntity.Status:
					batchCmd.OrderFields.Add(String.Format("[ShopData].[status]{0}", direction));
					break;
				case ClauseEntity.Table:
					batchCmd.OrderFields.Add(String.Format("[ShopData].[table]{0}", direction));
					break;
				case ClauseEntity.Date:
					batchCmd.OrderFields.Add(String.Format("[ShopData].[date]{0}", direction));
					break;
                default:
                    // Unmapped sort entities are left to the base QueryProcessor, the same
                    // fallback the clause and grouping switches use.
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            // Grouping takes bare column names with no direction. When a grouped result carries a
            // cnt column, GetEntity on the table class copies it into GroupCount.
            switch (item.Entity)
            {
				case ClauseEntity.ID:
					batchCmd.GroupFields.Add("[ShopData].ID");
					break;
				case ClauseEntity.CBoID:
					batchCmd.GroupFields.Add("[ShopData].[cboid]");
					break;
				case ClauseEntity.NewCBoID:
					batchCmd.GroupFields.Add("[ShopData].[newcboid]");
					break;
				case ClauseEntity.DebCode:
					batchCmd.GroupFields.Add("[ShopData].[debcode]");
					break;
				case ClauseEntity.Data:
					batchCmd.GroupFields.Add("[ShopData].[data]");
					break;
				case ClauseEntity.Status:
					batchCmd.GroupFields.Add("[ShopData].[status]");
					break;
				case ClauseEntity.Table:
					batchCmd.GroupFields.Add("[ShopData].[table]");
					break;
				case ClauseEntity.Date:
					batchCmd.GroupFields.Add("[ShopData].[date]");
					break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;
            }
        }
    }
    #endregion
}
