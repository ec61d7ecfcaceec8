/*
 * Translates address query clauses into SQLite SQL fragments for the [adres] table. Filter clauses
 * become WHERE text that is returned to the caller. Sort and grouping items are appended directly
 * to the SearchCommand's OrderFields and GroupFields lists. Each method maps one ClauseEntity to
 * one column and passes any entity it does not recognise to the QueryProcessor base. The concrete
 * AdresQueryProcessorSQLite adds nothing to the abstract base.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
	using CommonTypes.Clauses;

	#region Query processor
	/// <summary>
	/// Adresquery class.
	/// </summary>
	abstract class AdresQueryProcessorSQLiteBase : QueryProcessor
	{
		/// <summary>
		/// Processes the clause.
		/// </summary>
		/// <param name="clause">The clause.</param>
		/// <param name="batchCmd">The batch CMD.</param>
		/// <returns></returns>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			// Unlike the order switch, there is no filter case for Created or Modified, so those
			// entities reach the base class.
			switch (clause.Entity)
			{
					// Id 
					case ClauseEntity.ID:
						// The last WhereClause argument is false only for the id, deleted and type
						// columns and true for every other column.
						return new WhereClause("[adres].id", clause.MatchType, clause.Value, false).ToString();
					// REF1 
					case ClauseEntity.Naam1:
						return new WhereClause("[adres].[naam1]", clause.MatchType, clause.Value, true).ToString();
					// REF2 
					case ClauseEntity.Naam2:
						return new WhereClause("[adres].[naam2]", clause.MatchType, clause.Value, true).ToString();
					// REF3 
					case ClauseEntity.Adres:
						return new WhereClause("[adres].[adres]", clause.MatchType, clause.Value, true).ToString();
					// REF4 
					case ClauseEntity.Postcode:
						return new WhereClause("[adres].[postcode]", clause.MatchType, clause.Value, true).ToString();
					// REF7 
					case ClauseEntity.Plaats:
						return new WhereClause("[adres].[plaats]", clause.MatchType, clause.Value, true).ToString();
					// REF8 
					case ClauseEntity.Staat:
						return new WhereClause("[adres].[staat]", clause.MatchType, clause.Value, true).ToString();
					// REF9 
					case ClauseEntity.Land:
						return new WhereClause("[adres].[land]", clause.MatchType, clause.Value, true).ToString();
					// REF10 
					case ClauseEntity.Tel:
						return new WhereClause("[adres].[tel]", clause.MatchType, clause.Value, true).ToString();
					// REF11 
					case ClauseEntity.Fax:
						return new WhereClause("[adres].[fax]", clause.MatchType, clause.Value, true).ToString();
					// REF12 
					case ClauseEntity.Mail:
						return new WhereClause("[adres].[mail]", clause.MatchType, clause.Value, true).ToString();
					// OMSCH 
					case ClauseEntity.Format:
						return new WhereClause("[adres].[format]", clause.MatchType, clause.Value, true).ToString();
					// SYSTEM 
					case ClauseEntity.System:
						// The System entity filters on the deleted column; there is no column
						// named system.
						return new WhereClause("[adres].[deleted]", clause.MatchType, clause.Value, false).ToString();
					// SOORT 
					case ClauseEntity.Type:
						return new WhereClause("[adres].[type]", clause.MatchType, clause.Value, false).ToString();

                // Any entity without a case here, including Created and Modified, is resolved by
                // QueryProcessor.
                default:
							return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		/// <summary>
		/// Processes the order entity.
		/// </summary>
		/// <param name="item">The order by item.</param>
		/// <param name="batchCmd">The batch CMD.</param>
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			// An empty suffix leaves SQL's default ascending order; only Direction.Descending
			// appends " desc".
			string orderOpt = "";
			if (item.SortingOrder == Direction.Descending)
			{
				orderOpt = " desc";
			}

			// Each case adds exactly one entry and returns, so one OrderBy item contributes one
			// ORDER BY column. For example, Naam1 with Descending adds "[adres].[naam1] COLLATE
			// NOCASE desc".
			switch (item.Entity)
			{
					// Id 
					case ClauseEntity.ID:
						batchCmd.OrderFields.Add("[adres].id" + orderOpt);
						return;
					// REF1 
					case ClauseEntity.Naam1:
						// COLLATE NOCASE makes SQLite ignore ASCII case when sorting, so
						// "amsterdam" and "Amsterdam" sort together. The id, deleted, type,
						// created and modified entries get no collation.
						batchCmd.OrderFields.Add("[adres].[naam1] COLLATE NOCASE" + orderOpt);
						return;
					// REF2 
					case ClauseEntity.Naam2:
						batchCmd.OrderFields.Add("[adres].[naam2] COLLATE NOCASE" + orderOpt);
						return;
					// REF3 
					case ClauseEntity.Adres:
						batchCmd.OrderFields.Add("[adres].[adres] COLLATE NOCASE" + orderOpt);
						return;
					// REF4 
					case ClauseEntity.Postcode:
						batchCmd.OrderFields.Add("[adres].[postcode] COLLATE NOCASE" + orderOpt);
						return;
					// REF7 
					case ClauseEntity.Plaats:
						batchCmd.OrderFields.Add("[adres].[plaats] COLLATE NOCASE" + orderOpt);
						return;
					// REF8 
					case ClauseEntity.Staat:
						batchCmd.OrderFields.Add("[adres].[staat] COLLATE NOCASE" + orderOpt);
						return;
					// REF9 
					case ClauseEntity.Land:
						batchCmd.OrderFields.Add("[adres].[land] COLLATE NOCASE" + orderOpt);
						return;
					// REF10 
					case ClauseEntity.Tel:
						batchCmd.OrderFields.Add("[adres].[tel] COLLATE NOCASE" + orderOpt);
						return;
					// REF11 
					case ClauseEntity.Fax:
						batchCmd.OrderFields.Add("[adres].[fax] COLLATE NOCASE" + orderOpt);
						return;
					// REF12 
					case ClauseEntity.Mail:
						batchCmd.OrderFields.Add("[adres].[mail] COLLATE NOCASE" + orderOpt);
						return;
					// OMSCH 
					case ClauseEntity.Format:
						batchCmd.OrderFields.Add("[adres].[format] COLLATE NOCASE" + orderOpt);
						return;
					// SYSTEM 
					case ClauseEntity.System:
						// As in filtering, the System entity sorts by the deleted column.
						batchCmd.OrderFields.Add("[adres].[deleted]" + orderOpt);
						return;
					// SOORT 
					case ClauseEntity.Type:
						batchCmd.OrderFields.Add("[adres].[type]" + orderOpt);
						return;
					// CREATED 
					case ClauseEntity.Created:
						// Created and Modified can be sorted on here, although they have no filter
						// case or group case in this class.
						batchCmd.OrderFields.Add("[adres].[created]" + orderOpt);
						return;
					// MODIFIED 
					case ClauseEntity.Modified:
						batchCmd.OrderFields.Add("[adres].[modified]" + orderOpt);
						return;

						// The base class decides what happens to entities this switch does not
						// map.
						default:
						base.ProcessOrderEntity(item, batchCmd);
						return;
			}
		}
		
		/// <summary>
		/// Processes the group by entity.
		/// </summary>
		/// <param name="item">The group by item.</param>
		/// <param name="batchCmd">The batch CMD.</param>
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			// Grouping uses the same columns as ordering, but as bare names with no collation and
			// no direction suffix.
			switch (item.Entity)
			{
					// Id 
					case ClauseEntity.ID:
						batchCmd.GroupFields.Add("[adres].id");
						return;
					// REF1 
					case ClauseEntity.Naam1:
						batchCmd.GroupFields.Add("[adres].[naam1]");
						return;
					// REF2 
					case ClauseEntity.Naam2:
						batchCmd.GroupFields.Add("[adres].[naam2]");
						return;
					// REF3 
					case ClauseEntity.Adres:
						batchCmd.GroupFields.Add("[adres].[adres]");
						return;
					// REF4 
					case ClauseEntity.Postcode:
						batchCmd.GroupFields.Add("[adres].[postcode]");
						return;
					// REF7 
					case ClauseEntity.Plaats:
						batchCmd.GroupFields.Add("[adres].[plaats]");
						return;
					// REF8 
					case ClauseEntity.Staat:
						batchCmd.GroupFields.Add("[adres].[staat]");
						return;
					// REF9 
					case ClauseEntity.Land:
						batchCmd.GroupFields.Add("[adres].[land]");
						return;
					// REF10 
					case ClauseEntity.Tel:
						batchCmd.GroupFields.Add("[adres].[tel]");
						return;
					// REF11 
					case ClauseEntity.Fax:
						batchCmd.GroupFields.Add("[adres].[fax]");
						return;
					// REF12 
					case ClauseEntity.Mail:
						batchCmd.GroupFields.Add("[adres].[mail]");
						return;
					// OMSCH 
					case ClauseEntity.Format:
						batchCmd.GroupFields.Add("[adres].[format]");
						return;
					// SYSTEM 
					case ClauseEntity.System:
						// System groups by the deleted column, matching the filter and order
						// mappings.
						batchCmd.GroupFields.Add("[adres].[deleted]");
						return;
					// SOORT 
					case ClauseEntity.Type:
						batchCmd.GroupFields.Add("[adres].[type]");
						return;

						// Created, Modified and any other entity without a case are handled by the
						// base grouping logic.
						default:
							base.ProcessGroupByEntity(item, batchCmd);
							return;
			}
		}
	}
	
	/// <summary>
	/// Default class.
	/// </summary>
	class AdresQueryProcessorSQLite : AdresQueryProcessorSQLiteBase
	{
		/// <summary>
		/// Needs no setup; all of its behaviour comes from AdresQueryProcessorSQLiteBase.
		/// </summary>
		public AdresQueryProcessorSQLite()
		{
		}
	}
	#endregion
}
