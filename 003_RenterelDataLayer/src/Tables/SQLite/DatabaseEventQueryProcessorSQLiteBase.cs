/*
 * Translates query clauses on the DatabaseEvent table into SQLite SQL fragments. A clause becomes
 * a returned where-condition string, while order and group items are appended to the
 * SearchCommand's OrderFields and GroupFields lists. All three methods handle the same five
 * entities: ID, Guid, Timestamp, EventCode and EventData. Any other entity is passed to the
 * QueryProcessor base, so shared entities are translated there.
 */
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using Renterel.DataLayer.Tables;
using Renterel.DataLayer.Tables.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	internal abstract class DatabaseEventQueryProcessorSQLiteBase : QueryProcessor
	{
		#region ProcessClauseEntity

		/// <summary>
		/// Only the id condition passes false as the last WhereClause argument; the guid,
		/// timestamp, eventcode and eventdata conditions pass true.
		/// </summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case(ClauseEntity.ID):
					{
						return new WhereClause("[DatabaseEvent].id", clause.MatchType, clause.Value, false).ToString();
					}//end case;
				case(ClauseEntity.Guid):
					{
						return new WhereClause("[DatabaseEvent].[guid]", clause.MatchType, clause.Value, true).ToString();
					}//end case;
				case(ClauseEntity.Timestamp):
					{
						return new WhereClause("[DatabaseEvent].[timestamp]", clause.MatchType, clause.Value, true).ToString();
					}//end case;
				case(ClauseEntity.EventCode):
					{
						return new WhereClause("[DatabaseEvent].[eventcode]", clause.MatchType, clause.Value, true).ToString();
					}//end case;
				case(ClauseEntity.EventData):
					{
						return new WhereClause("[DatabaseEvent].[eventdata]", clause.MatchType, clause.Value, true).ToString();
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
			// Stays empty for ascending, so SQLite's default order applies; descending gives, for
			// example, "[DatabaseEvent].id desc".
			string sortOrder = "";
			if (item.SortingOrder == Direction.Descending)
			{
				sortOrder = " desc";
			}//end if;

			switch (item.Entity)
			{
				case(ClauseEntity.ID):
					{
						batchCmd.OrderFields.Add("[DatabaseEvent].id" + sortOrder);
						break;
					}//end case;
				case(ClauseEntity.Guid):
					{
						batchCmd.OrderFields.Add("[DatabaseEvent].[guid] COLLATE NOCASE" + sortOrder);
						break;
					}//end case;
				// Timestamp is sorted with COLLATE NOCASE like the text columns, so it is compared
				// as text rather than as a number.
				case(ClauseEntity.Timestamp):
					{
						batchCmd.OrderFields.Add("[DatabaseEvent].[timestamp] COLLATE NOCASE" + sortOrder);
						break;
					}//end case;
				case(ClauseEntity.EventCode):
					{
						batchCmd.OrderFields.Add("[DatabaseEvent].[eventcode] COLLATE NOCASE" + sortOrder);
						break;
					}//end case;
				case(ClauseEntity.EventData):
					{
						batchCmd.OrderFields.Add("[DatabaseEvent].[eventdata] COLLATE NOCASE" + sortOrder);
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
		/// Group columns carry no COLLATE clause, unlike the matching order expressions above.
		/// </summary>
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{

			switch (item.Entity)
			{
				case(ClauseEntity.ID):
					{
						batchCmd.GroupFields.Add("[DatabaseEvent].id");
						break;
					}//end case;
				case(ClauseEntity.Guid):
					{
						batchCmd.GroupFields.Add("[DatabaseEvent].[guid]");
						break;
					}//end case;
				case(ClauseEntity.Timestamp):
					{
						batchCmd.GroupFields.Add("[DatabaseEvent].[timestamp]");
						break;
					}//end case;
				case(ClauseEntity.EventCode):
					{
						batchCmd.GroupFields.Add("[DatabaseEvent].[eventcode]");
						break;
					}//end case;
				case(ClauseEntity.EventData):
					{
						batchCmd.GroupFields.Add("[DatabaseEvent].[eventdata]");
						break;
					}//end case;
				default:
					{
						base.ProcessGroupByEntity(item, batchCmd);
						break;		
					}//end default;
			}//end switch;
		}//ProcessGroupByEntity
	}//end class DatabaseEventQueryProcessorSQLiteBase
}//end namespace Renterel.DataLayer.Tables.SQLite
