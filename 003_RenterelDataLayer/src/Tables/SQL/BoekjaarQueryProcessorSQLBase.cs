/*
 * Translates query parts on the boekjaar table into SQL fragments for a SearchCommand. WHERE
 * conditions come back as strings, while ORDER BY and GROUP BY entries are appended to the
 * command's OrderFields and GroupFields lists. Each switch maps a ClauseEntity to a bracketed
 * [boekjaar] column and defers anything unmatched to the QueryProcessor base. BoekjaarTableSQLBase
 * obtains the concrete BoekjaarQueryProcessorSQL through GetClauseProcessor. It calls Init and
 * then ProcessQuery on it before the SQL is generated.
 */
using System.Data.SqlClient;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using MelriNor.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes;

namespace Renterel.DataLayer.Tables.SQL
{
	/// <exclude />
	internal abstract class BoekjaarQueryProcessorSQLBase : QueryProcessor
	{
		///<summary>This method returns the __ClauseString of the item passed as useful for the batch procedure</summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			// The final WhereClause argument is true only for description, startdatum and
			// einddatum. The ID and jaar columns, the actief, deleted and lock columns, and the
			// three number columns all pass false.
			switch (clause.Entity)
			{
				case ClauseEntity.ID:
					return new WhereClause("[boekjaar].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Jaar:
					return new WhereClause("[boekjaar].[jaar]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Description:
					return new WhereClause("[boekjaar].[description]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Actief:
					return new WhereClause("[boekjaar].[actief]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Deleted:
					return new WhereClause("[boekjaar].[deleted]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.StartDatum:
					return new WhereClause("[boekjaar].[startdatum]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.EindDatum:
					return new WhereClause("[boekjaar].[einddatum]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.FactuurNummer:
					return new WhereClause("[boekjaar].[factuurnummer]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.BonNummer:
					return new WhereClause("[boekjaar].[bonnummer]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.OrderNummer:
					return new WhereClause("[boekjaar].[ordernummer]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Lock:
					return new WhereClause("[boekjaar].[lock]", clause.MatchType, clause.Value, false).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			// For example, Descending on Jaar adds "[boekjaar].[jaar] DESC", while Ascending adds
			// the bare column.
			string descending = "";
			if(item.SortingOrder == Direction.Descending)
			{
				descending = " DESC"; 
			}
			// Created and Modified are mapped here for ordering only. A WHERE condition or GROUP
			// BY on either of them goes through the base handlers instead.
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add("[boekjaar].ID" + descending);
					break;
				case ClauseEntity.Jaar:
					batchCmd.OrderFields.Add("[boekjaar].[jaar]" + descending);
					break;
				case ClauseEntity.Description:
					batchCmd.OrderFields.Add("[boekjaar].[description]" + descending);
					break;
				case ClauseEntity.Actief:
					batchCmd.OrderFields.Add("[boekjaar].[actief]" + descending);
					break;
				case ClauseEntity.Deleted:
					batchCmd.OrderFields.Add("[boekjaar].[deleted]" + descending);
					break;
				case ClauseEntity.StartDatum:
					batchCmd.OrderFields.Add("[boekjaar].[startdatum]" + descending);
					break;
				case ClauseEntity.EindDatum:
					batchCmd.OrderFields.Add("[boekjaar].[einddatum]" + descending);
					break;
				case ClauseEntity.FactuurNummer:
					batchCmd.OrderFields.Add("[boekjaar].[factuurnummer]" + descending);
					break;
				case ClauseEntity.BonNummer:
					batchCmd.OrderFields.Add("[boekjaar].[bonnummer]" + descending);
					break;
				case ClauseEntity.OrderNummer:
					batchCmd.OrderFields.Add("[boekjaar].[ordernummer]" + descending);
					break;
				case ClauseEntity.Lock:
					batchCmd.OrderFields.Add("[boekjaar].[lock]" + descending);
					break;
				case ClauseEntity.Created:
					batchCmd.OrderFields.Add("[boekjaar].[created]" + descending);
					break;
				case ClauseEntity.Modified:
					batchCmd.OrderFields.Add("[boekjaar].[modified]" + descending);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			// Unlike ordering, grouping has no direction and no mapping for created or modified,
			// so those two fall through to the base.
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.GroupFields.Add("[boekjaar].ID");
					break;
				case ClauseEntity.Jaar:
					batchCmd.GroupFields.Add("[boekjaar].[jaar]");
					break;
				case ClauseEntity.Description:
					batchCmd.GroupFields.Add("[boekjaar].[description]");
					break;
				case ClauseEntity.Actief:
					batchCmd.GroupFields.Add("[boekjaar].[actief]");
					break;
				case ClauseEntity.Deleted:
					batchCmd.GroupFields.Add("[boekjaar].[deleted]");
					break;
				case ClauseEntity.StartDatum:
					batchCmd.GroupFields.Add("[boekjaar].[startdatum]");
					break;
				case ClauseEntity.EindDatum:
					batchCmd.GroupFields.Add("[boekjaar].[einddatum]");
					break;
				case ClauseEntity.FactuurNummer:
					batchCmd.GroupFields.Add("[boekjaar].[factuurnummer]");
					break;
				case ClauseEntity.BonNummer:
					batchCmd.GroupFields.Add("[boekjaar].[bonnummer]");
					break;
				case ClauseEntity.OrderNummer:
					batchCmd.GroupFields.Add("[boekjaar].[ordernummer]");
					break;
				case ClauseEntity.Lock:
					batchCmd.GroupFields.Add("[boekjaar].[lock]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}			
		}

	}

	/// <summary>
	/// Concrete processor created by BoekjaarTableSQLBase.GetClauseProcessor; it adds nothing to
	/// the abstract base.
	/// </summary>
	internal class BoekjaarQueryProcessorSQL : BoekjaarQueryProcessorSQLBase
	{

	}
}
