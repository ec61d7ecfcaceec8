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
			// Maps each clause kind to a column of the adres table; kinds not listed fall through
			// to the base processor.
			switch (clause.Entity)
			{
					// Id 
					case ClauseEntity.Id:
						// The last argument is false for the numeric columns id, deleted and type
						// and true for the text columns, so numbers and text are put into the
						// filter differently.
						return new WhereClause("[adres].id", clause.MatchType, clause.Value, false).ToString();
					// REF1 
					case ClauseEntity.Ref1:
						return new WhereClause("[adres].[naam1]", clause.MatchType, clause.Value, true).ToString();
					// REF2 
					case ClauseEntity.Ref2:
						return new WhereClause("[adres].[naam2]", clause.MatchType, clause.Value, true).ToString();
					// REF3 
					case ClauseEntity.Ref3:
						return new WhereClause("[adres].[adres]", clause.MatchType, clause.Value, true).ToString();
					// REF4 
					case ClauseEntity.Ref4:
						return new WhereClause("[adres].[postcode]", clause.MatchType, clause.Value, true).ToString();
					// REF7 
					case ClauseEntity.Ref7:
						return new WhereClause("[adres].[plaats]", clause.MatchType, clause.Value, true).ToString();
					// REF8 
					case ClauseEntity.Ref8:
						return new WhereClause("[adres].[staat]", clause.MatchType, clause.Value, true).ToString();
					// REF9 
					case ClauseEntity.Ref9:
						return new WhereClause("[adres].[land]", clause.MatchType, clause.Value, true).ToString();
					// REF10 
					case ClauseEntity.Ref10:
						return new WhereClause("[adres].[tel]", clause.MatchType, clause.Value, true).ToString();
					// REF11 
					case ClauseEntity.Ref11:
						return new WhereClause("[adres].[fax]", clause.MatchType, clause.Value, true).ToString();
					// REF12 
					case ClauseEntity.Ref12:
						return new WhereClause("[adres].[mail]", clause.MatchType, clause.Value, true).ToString();
					// OMSCH 
					case ClauseEntity.Oms:
						return new WhereClause("[adres].[format]", clause.MatchType, clause.Value, true).ToString();
					// SYSTEM 
					case ClauseEntity.System:
						// The System clause filters on the soft-delete flag, which is how callers
						// include or exclude deleted rows.
						return new WhereClause("[adres].[deleted]", clause.MatchType, clause.Value, false).ToString();
					// SOORT 
					case ClauseEntity.Soort:
						return new WhereClause("[adres].[type]", clause.MatchType, clause.Value, false).ToString();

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
			// An empty suffix leaves the order ascending, the SQL default.
			string orderOpt = "";
			if (item.SortingOrder == Direction.Descending)
			{
				orderOpt = " desc";
			}

			switch (item.Entity)
			{
					// Id 
					case ClauseEntity.Id:
						batchCmd.OrderFields.Add("[adres].id" + orderOpt);
						return;
					// REF1 
					case ClauseEntity.Ref1:
						// Text columns are sorted with NOCASE, so upper and lower case sort
						// together; numeric and date columns use plain comparison.
						batchCmd.OrderFields.Add("[adres].[naam1] COLLATE NOCASE" + orderOpt);
						return;
					// REF2 
					case ClauseEntity.Ref2:
						batchCmd.OrderFields.Add("[adres].[naam2] COLLATE NOCASE" + orderOpt);
						return;
					// REF3 
					case ClauseEntity.Ref3:
						batchCmd.OrderFields.Add("[adres].[adres] COLLATE NOCASE" + orderOpt);
						return;
					// REF4 
					case ClauseEntity.Ref4:
						batchCmd.OrderFields.Add("[adres].[postcode] COLLATE NOCASE" + orderOpt);
						return;
					// REF7 
					case ClauseEntity.Ref7:
						batchCmd.OrderFields.Add("[adres].[plaats] COLLATE NOCASE" + orderOpt);
						return;
					// REF8 
					case ClauseEntity.Ref8:
						batchCmd.OrderFields.Add("[adres].[staat] COLLATE NOCASE" + orderOpt);
						return;
					// REF9 
					case ClauseEntity.Ref9:
						batchCmd.OrderFields.Add("[adres].[land] COLLATE NOCASE" + orderOpt);
						return;
					// REF10 
					case ClauseEntity.Ref10:
						batchCmd.OrderFields.Add("[adres].[tel] COLLATE NOCASE" + orderOpt);
						return;
					// REF11 
					case ClauseEntity.Ref11:
						batchCmd.OrderFields.Add("[adres].[fax] COLLATE NOCASE" + orderOpt);
						return;
					// REF12 
					case ClauseEntity.Ref12:
						batchCmd.OrderFields.Add("[adres].[mail] COLLATE NOCASE" + orderOpt);
						return;
					// OMSCH 
					case ClauseEntity.Oms:
						batchCmd.OrderFields.Add("[adres].[format] COLLATE NOCASE" + orderOpt);
						return;
					// SYSTEM 
					case ClauseEntity.System:
						batchCmd.OrderFields.Add("[adres].[deleted]" + orderOpt);
						return;
					// SOORT 
					case ClauseEntity.Soort:
						batchCmd.OrderFields.Add("[adres].[type]" + orderOpt);
						return;
					// CREATED 
					case ClauseEntity.Created:
						// Created and Modified can be sorted on here, while no filter or grouping
						// for them is mapped in this class, so those requests go to the base
						// processor.
						batchCmd.OrderFields.Add("[adres].[created]" + orderOpt);
						return;
					// MODIFIED 
					case ClauseEntity.Modified:
						batchCmd.OrderFields.Add("[adres].[modified]" + orderOpt);
						return;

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
			// Groups on the bare column without a collation, so values that differ only in case
			// form separate groups even though sorting treats them as equal.
			switch (item.Entity)
			{
					// Id 
					case ClauseEntity.Id:
						batchCmd.GroupFields.Add("[adres].id");
						return;
					// REF1 
					case ClauseEntity.Ref1:
						batchCmd.GroupFields.Add("[adres].[naam1]");
						return;
					// REF2 
					case ClauseEntity.Ref2:
						batchCmd.GroupFields.Add("[adres].[naam2]");
						return;
					// REF3 
					case ClauseEntity.Ref3:
						batchCmd.GroupFields.Add("[adres].[adres]");
						return;
					// REF4 
					case ClauseEntity.Ref4:
						batchCmd.GroupFields.Add("[adres].[postcode]");
						return;
					// REF7 
					case ClauseEntity.Ref7:
						batchCmd.GroupFields.Add("[adres].[plaats]");
						return;
					// REF8 
					case ClauseEntity.Ref8:
						batchCmd.GroupFields.Add("[adres].[staat]");
						return;
					// REF9 
					case ClauseEntity.Ref9:
						batchCmd.GroupFields.Add("[adres].[land]");
						return;
					// REF10 
					case ClauseEntity.Ref10:
						batchCmd.GroupFields.Add("[adres].[tel]");
						return;
					// REF11 
					case ClauseEntity.Ref11:
						batchCmd.GroupFields.Add("[adres].[fax]");
						return;
					// REF12 
					case ClauseEntity.Ref12:
						batchCmd.GroupFields.Add("[adres].[mail]");
						return;
					// OMSCH 
					case ClauseEntity.Oms:
						batchCmd.GroupFields.Add("[adres].[format]");
						return;
					// SYSTEM 
					case ClauseEntity.System:
						batchCmd.GroupFields.Add("[adres].[deleted]");
						return;
					// SOORT 
					case ClauseEntity.Soort:
						batchCmd.GroupFields.Add("[adres].[type]");
						return;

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
		public AdresQueryProcessorSQLite()
		{
		}
	}
	#endregion
}
