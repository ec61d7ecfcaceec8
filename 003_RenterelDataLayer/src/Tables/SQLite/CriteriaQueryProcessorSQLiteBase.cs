/*
 * Translates query clauses on the Criteria table into SQLite SQL fragments. ProcessClauseEntity
 * returns a where-condition string for one clause. ProcessOrderEntity and ProcessGroupByEntity
 * instead append column expressions to the SearchCommand's OrderFields and GroupFields lists. All
 * three methods know the same six entities: ID, Code, Criteria, Values, Rank and Volgnr. Any other
 * entity goes to the QueryProcessor base.
 */
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using Renterel.DataLayer.Tables;
using Renterel.DataLayer.Tables.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	internal abstract class CriteriaQueryProcessorSQLiteBase : QueryProcessor
	{
		#region ProcessClauseEntity

		/// <summary>
		/// Returns the condition text from WhereClause rather than adding it to batchCmd. The last
		/// WhereClause argument is true for Code, Criteria and Values, the same columns that are
		/// sorted with COLLATE NOCASE, and false for id, rank and volgnr.
		/// </summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case(ClauseEntity.ID):
					{
						return new WhereClause("[Criteria].id", clause.MatchType, clause.Value, false).ToString();
					}//end case;
				case(ClauseEntity.Code):
					{
						return new WhereClause("[Criteria].[Code]", clause.MatchType, clause.Value, true).ToString();
					}//end case;
				case(ClauseEntity.Criteria):
					{
						return new WhereClause("[Criteria].[criteria]", clause.MatchType, clause.Value, true).ToString();
					}//end case;
				case(ClauseEntity.Values):
					{
						return new WhereClause("[Criteria].[values]", clause.MatchType, clause.Value, true).ToString();
					}//end case;
				case(ClauseEntity.Rank):
					{
						return new WhereClause("[Criteria].[rank]", clause.MatchType, clause.Value, false).ToString();
					}//end case;
				case(ClauseEntity.Volgnr):
					{
						return new WhereClause("[Criteria].[volgnr]", clause.MatchType, clause.Value, false).ToString();
					}//end case;
				default:
					{
						return base.ProcessClauseEntity(clause, batchCmd);
					}//end default;
			}//end switch;
		}//end ProcessClauseEntity;
		#endregion

		
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string sortOrder = "";
			// Ascending adds nothing, which leaves SQLite's default ascending order. For example,
			// Code descending adds "[Criteria].[Code] COLLATE NOCASE desc".
			if (item.SortingOrder == Direction.Descending)
			{
				sortOrder = " desc";
			}//end if;

			switch (item.Entity)
			{
				case(ClauseEntity.ID):
					{
						batchCmd.OrderFields.Add("[Criteria].id" + sortOrder);
						break;
					}//end case;
				// Text columns get COLLATE NOCASE so that sorting ignores letter case, while id,
				// rank and volgnr are ordered by their plain value.
				case(ClauseEntity.Code):
					{
						batchCmd.OrderFields.Add("[Criteria].[Code] COLLATE NOCASE" + sortOrder);
						break;
					}//end case;
				case(ClauseEntity.Criteria):
					{
						batchCmd.OrderFields.Add("[Criteria].[criteria] COLLATE NOCASE" + sortOrder);
						break;
					}//end case;
				case(ClauseEntity.Values):
					{
						batchCmd.OrderFields.Add("[Criteria].[values] COLLATE NOCASE" + sortOrder);
						break;
					}//end case;
				case(ClauseEntity.Rank):
					{
						batchCmd.OrderFields.Add("[Criteria].[rank]" + sortOrder);
						break;
					}//end case;
				case(ClauseEntity.Volgnr):
					{
						batchCmd.OrderFields.Add("[Criteria].[volgnr]" + sortOrder);
						break;
					}//end case;
				default:
					{
						base.ProcessOrderEntity(item, batchCmd);
						break;		
					}//end default;
			}//end switch;
		}//ProcessOrderEntity

		
		/// <summary>
		/// Adds bare column names without the COLLATE NOCASE used for ordering, so grouping follows
		/// the column's own comparison rather than the case-insensitive sort.
		/// </summary>
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{

			switch (item.Entity)
			{
				case(ClauseEntity.ID):
					{
						batchCmd.GroupFields.Add("[Criteria].id");
						break;
					}//end case;
				case(ClauseEntity.Code):
					{
						batchCmd.GroupFields.Add("[Criteria].[Code]");
						break;
					}//end case;
				case(ClauseEntity.Criteria):
					{
						batchCmd.GroupFields.Add("[Criteria].[criteria]");
						break;
					}//end case;
				case(ClauseEntity.Values):
					{
						batchCmd.GroupFields.Add("[Criteria].[values]");
						break;
					}//end case;
				case(ClauseEntity.Rank):
					{
						batchCmd.GroupFields.Add("[Criteria].[rank]");
						break;
					}//end case;
				case(ClauseEntity.Volgnr):
					{
						batchCmd.GroupFields.Add("[Criteria].[volgnr]");
						break;
					}//end case;
				default:
					{
						base.ProcessGroupByEntity(item, batchCmd);
						break;		
					}//end default;
			}//end switch;
		}//ProcessGroupByEntity
	}//end class CriteriaQueryProcessorSQLiteBase
}//end namespace Renterel.DataLayer.Tables.SQLite
