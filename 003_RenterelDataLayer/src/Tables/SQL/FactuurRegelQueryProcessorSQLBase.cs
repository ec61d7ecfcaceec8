using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
	using MelriNor;

	/// <summary>
	/// Maps clause entities to columns of the factuurregel table; entities that are not listed here
	/// go to the base QueryProcessor.
	/// </summary>
	internal abstract class FactuurRegelQueryProcessorSQLBase : QueryProcessor
	{
		///<summary>
		///   Verzorgt het opbouwen van een WHERE clause
		///</summary>
		///<param name="clause">De Clause</param>
		///<param name="batchCmd">Het SearchCommand</param>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case ClauseEntity.ClauseId:
					// The last argument is true only for text columns (artikelnummer,
					// omschrijving, extra), which tells WhereClause to treat the value as text.
					return new WhereClause("[factuurregel].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseFactuurID:
					return new WhereClause("[factuurregel].[factuurid]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseRank:
					return new WhereClause("[factuurregel].[rank]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseType:
					return new WhereClause("[factuurregel].[type]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseArtikelNummer:
					return new WhereClause("[factuurregel].[artikelnummer]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.ClauseOmzetKaartNr:
					return new WhereClause("[factuurregel].[OmzetKaartNr]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseOmschrijving:
					return new WhereClause("[factuurregel].[omschrijving]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.ClauseAantal:
					return new WhereClause("[factuurregel].[aantal]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClausePrijs:
					return new WhereClause("[factuurregel].[prijs]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClausePrijsPer:
					return new WhereClause("[factuurregel].[prijsper]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClausePrijsIncBTW:
					return new WhereClause("[factuurregel].[prijsincbtw]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseBTWCode:
					return new WhereClause("[factuurregel].[btwcode]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseBTWPercentage:
					return new WhereClause("[factuurregel].[btwpercentage]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseKortingsPercentage:
					return new WhereClause("[factuurregel].[kortingspercentage]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseKortingsBedrag:
					return new WhereClause("[factuurregel].[kortingsbedrag]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseRegelTotaal:
					return new WhereClause("[factuurregel].[regeltotaal]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseBTWTotaal:
					return new WhereClause("[factuurregel].[btwtotaal]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ClauseExtra:
					return new WhereClause("[factuurregel].[extra]", clause.MatchType, clause.Value, true).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		///<summary>
		///   Zet de OrderBy in het SearchCommand aan de hand van de opgegeven OrderBy
		///</summary>
		///<param name="item">Het OrderBy object</param>
		///<param name="batchCmd">Het SearchCommand</param>
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			// The leading space is needed because " DESC" is appended directly after the column
			// name.
			string desc = "";
			if (item.SortingOrder == Direction.DescendingOrder)
			{
				desc = " DESC";
			}
			switch (item.Entity)
			{
				case ClauseEntity.ClauseId:
					batchCmd.OrderFields.Add("[factuurregel].ID" + desc);
					break;
				case ClauseEntity.ClauseFactuurID:
					batchCmd.OrderFields.Add("[factuurregel].[factuurid]" + desc);
					break;
				case ClauseEntity.ClauseRank:
					batchCmd.OrderFields.Add("[factuurregel].[rank]" + desc);
					break;
				case ClauseEntity.ClauseType:
					batchCmd.OrderFields.Add("[factuurregel].[type]" + desc);
					break;
				case ClauseEntity.ClauseArtikelNummer:
					batchCmd.OrderFields.Add("[factuurregel].[artikelnummer]" + desc);
					break;
				case ClauseEntity.ClauseOmzetKaartNr:
					batchCmd.OrderFields.Add("[factuurregel].[OmzetKaartNr]" + desc);
					break;
				case ClauseEntity.ClauseOmschrijving:
					batchCmd.OrderFields.Add("[factuurregel].[omschrijving]" + desc);
					break;
				case ClauseEntity.ClauseAantal:
					batchCmd.OrderFields.Add("[factuurregel].[aantal]" + desc);
					break;
				case ClauseEntity.ClausePrijs:
					batchCmd.OrderFields.Add("[factuurregel].[prijs]" + desc);
					break;
				case ClauseEntity.ClausePrijsPer:
					batchCmd.OrderFields.Add("[factuurregel].[prijsper]" + desc);
					break;
				case ClauseEntity.ClausePrijsIncBTW:
					batchCmd.OrderFields.Add("[factuurregel].[prijsincbtw]" + desc);
					break;
				case ClauseEntity.ClauseBTWCode:
					batchCmd.OrderFields.Add("[factuurregel].[btwcode]" + desc);
					break;
				case ClauseEntity.ClauseBTWPercentage:
					batchCmd.OrderFields.Add("[factuurregel].[btwpercentage]" + desc);
					break;
				case ClauseEntity.ClauseKortingsPercentage:
					batchCmd.OrderFields.Add("[factuurregel].[kortingspercentage]" + desc);
					break;
				case ClauseEntity.ClauseKortingsBedrag:
					batchCmd.OrderFields.Add("[factuurregel].[kortingsbedrag]" + desc);
					break;
				case ClauseEntity.ClauseRegelTotaal:
					batchCmd.OrderFields.Add("[factuurregel].[regeltotaal]" + desc);
					break;
				case ClauseEntity.ClauseBTWTotaal:
					batchCmd.OrderFields.Add("[factuurregel].[btwtotaal]" + desc);
					break;
				case ClauseEntity.ClauseExtra:
					batchCmd.OrderFields.Add("[factuurregel].[extra]" + desc);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		///<summary>
		///   Zet de GroupBy in het SearchCommand aan de hand van de opgegeven GroupBy
		///</summary>
		///<param name="item">Het GroupBy object</param>
		///<param name="batchCmd">Het SearchCommand</param>
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			// Grouped queries can return the cnt column that GetEntity reads into GroupCount.
			switch (item.Entity)
			{
				case ClauseEntity.ClauseId:
					batchCmd.GroupFields.Add("[factuurregel].ID");
					break;
				case ClauseEntity.ClauseFactuurID:
					batchCmd.GroupFields.Add("[factuurregel].[factuurid]");
					break;
				case ClauseEntity.ClauseRank:
					batchCmd.GroupFields.Add("[factuurregel].[rank]");
					break;
				case ClauseEntity.ClauseType:
					batchCmd.GroupFields.Add("[factuurregel].[type]");
					break;
				case ClauseEntity.ClauseArtikelNummer:
					batchCmd.GroupFields.Add("[factuurregel].[artikelnummer]");
					break;
				case ClauseEntity.ClauseOmzetKaartNr:
					batchCmd.GroupFields.Add("[factuurregel].[OmzetKaartNr]");
					break;
				case ClauseEntity.ClauseOmschrijving:
					batchCmd.GroupFields.Add("[factuurregel].[omschrijving]");
					break;
				case ClauseEntity.ClauseAantal:
					batchCmd.GroupFields.Add("[factuurregel].[aantal]");
					break;
				case ClauseEntity.ClausePrijs:
					batchCmd.GroupFields.Add("[factuurregel].[prijs]");
					break;
				case ClauseEntity.ClausePrijsPer:
					batchCmd.GroupFields.Add("[factuurregel].[prijsper]");
					break;
				case ClauseEntity.ClausePrijsIncBTW:
					batchCmd.GroupFields.Add("[factuurregel].[prijsincbtw]");
					break;
				case ClauseEntity.ClauseBTWCode:
					batchCmd.GroupFields.Add("[factuurregel].[btwcode]");
					break;
				case ClauseEntity.ClauseBTWPercentage:
					batchCmd.GroupFields.Add("[factuurregel].[btwpercentage]");
					break;
				case ClauseEntity.ClauseKortingsPercentage:
					batchCmd.GroupFields.Add("[factuurregel].[kortingspercentage]");
					break;
				case ClauseEntity.ClauseKortingsBedrag:
					batchCmd.GroupFields.Add("[factuurregel].[kortingsbedrag]");
					break;
				case ClauseEntity.ClauseRegelTotaal:
					batchCmd.GroupFields.Add("[factuurregel].[regeltotaal]");
					break;
				case ClauseEntity.ClauseBTWTotaal:
					batchCmd.GroupFields.Add("[factuurregel].[btwtotaal]");
					break;
				case ClauseEntity.ClauseExtra:
					batchCmd.GroupFields.Add("[factuurregel].[extra]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}
	}
}
