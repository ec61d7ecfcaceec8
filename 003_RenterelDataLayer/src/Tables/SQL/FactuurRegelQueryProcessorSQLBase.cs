/*
 * Translates the ClauseEntity values of a Query into SQL fragments for the [factuurregel] table:
 * WHERE conditions are returned as strings, while ORDER BY and GROUP BY columns are appended to
 * the OrderFields and GroupFields lists of the SearchCommand. Each of the three overrides switches
 * over the same 18 entities and maps them to the same bracketed column names, passing any other
 * entity on to the QueryProcessor base. The table class gets an instance through
 * GetClauseProcessor and calls Init and then ProcessQuery on it before it generates the SQL.
 */
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
	using MelriNor;

	internal abstract class FactuurRegelQueryProcessorSQLBase : QueryProcessor
	{
		///<summary>
		///   Verzorgt het opbouwen van een WHERE clause
		///</summary>
		///<param name="clause">De Clause</param>
		///<param name="batchCmd">Het SearchCommand</param>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			// Each case builds a WhereClause from the column name plus the clause's MatchType and
			// Value and returns its string form. batchCmd is only passed on to the base in the
			// default case. Adding a column means adding the same entity here, in the two switches
			// below, and in the table class's GetEntity and InsertUpdateValues.
			switch (clause.Entity)
			{
				case ClauseEntity.ID:
					return new WhereClause("[factuurregel].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.FactuurID:
					return new WhereClause("[factuurregel].[factuurid]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Rank:
					return new WhereClause("[factuurregel].[rank]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Type:
					return new WhereClause("[factuurregel].[type]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ArtikelNummer:
					// The last WhereClause argument is true only for ArtikelNummer, Omschrijving
					// and Extra, the columns that the table class reads back as strings; every
					// other entity passes false.
					return new WhereClause("[factuurregel].[artikelnummer]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.OmzetKaartNr:
					// The column name is written in mixed case here and in the two switches below,
					// but as [omzetkaartnr] in InsertUpdateValues; both spellings have to be kept
					// in step when the column changes.
					return new WhereClause("[factuurregel].[OmzetKaartNr]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Omschrijving:
					return new WhereClause("[factuurregel].[omschrijving]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Aantal:
					return new WhereClause("[factuurregel].[aantal]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Prijs:
					return new WhereClause("[factuurregel].[prijs]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.PrijsPer:
					return new WhereClause("[factuurregel].[prijsper]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.PrijsIncBTW:
					return new WhereClause("[factuurregel].[prijsincbtw]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.BTWCode:
					return new WhereClause("[factuurregel].[btwcode]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.BTWPercentage:
					return new WhereClause("[factuurregel].[btwpercentage]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.KortingPercentage:
					return new WhereClause("[factuurregel].[kortingspercentage]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.KortingBedrag:
					return new WhereClause("[factuurregel].[kortingsbedrag]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.RegelTotaal:
					return new WhereClause("[factuurregel].[regeltotaal]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.BTWTotaal:
					return new WhereClause("[factuurregel].[btwtotaal]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Extra:
					return new WhereClause("[factuurregel].[extra]", clause.MatchType, clause.Value, true).ToString();
				default:
					// Entities that are not columns of this table, such as any the base class
					// handles, are resolved by QueryProcessor with the same clause and command.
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
			// The suffix stays empty for any direction other than Descending, so the column is
			// appended bare and the database's default ascending order applies. For example, Prijs
			// descending gives "[factuurregel].[prijs] DESC".
			string desc = "";
			if (item.SortingOrder == Direction.Descending)
			{
				desc = " DESC";
			}
			// Each recognised entity appends exactly one entry to OrderFields, so a Query with
			// several OrderBy items adds one entry per item.
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add("[factuurregel].ID" + desc);
					break;
				case ClauseEntity.FactuurID:
					batchCmd.OrderFields.Add("[factuurregel].[factuurid]" + desc);
					break;
				case ClauseEntity.Rank:
					batchCmd.OrderFields.Add("[factuurregel].[rank]" + desc);
					break;
				case ClauseEntity.Type:
					batchCmd.OrderFields.Add("[factuurregel].[type]" + desc);
					break;
				case ClauseEntity.ArtikelNummer:
					batchCmd.OrderFields.Add("[factuurregel].[artikelnummer]" + desc);
					break;
				case ClauseEntity.OmzetKaartNr:
					batchCmd.OrderFields.Add("[factuurregel].[OmzetKaartNr]" + desc);
					break;
				case ClauseEntity.Omschrijving:
					batchCmd.OrderFields.Add("[factuurregel].[omschrijving]" + desc);
					break;
				case ClauseEntity.Aantal:
					batchCmd.OrderFields.Add("[factuurregel].[aantal]" + desc);
					break;
				case ClauseEntity.Prijs:
					batchCmd.OrderFields.Add("[factuurregel].[prijs]" + desc);
					break;
				case ClauseEntity.PrijsPer:
					batchCmd.OrderFields.Add("[factuurregel].[prijsper]" + desc);
					break;
				case ClauseEntity.PrijsIncBTW:
					batchCmd.OrderFields.Add("[factuurregel].[prijsincbtw]" + desc);
					break;
				case ClauseEntity.BTWCode:
					batchCmd.OrderFields.Add("[factuurregel].[btwcode]" + desc);
					break;
				case ClauseEntity.BTWPercentage:
					batchCmd.OrderFields.Add("[factuurregel].[btwpercentage]" + desc);
					break;
				case ClauseEntity.KortingPercentage:
					batchCmd.OrderFields.Add("[factuurregel].[kortingspercentage]" + desc);
					break;
				case ClauseEntity.KortingBedrag:
					batchCmd.OrderFields.Add("[factuurregel].[kortingsbedrag]" + desc);
					break;
				case ClauseEntity.RegelTotaal:
					batchCmd.OrderFields.Add("[factuurregel].[regeltotaal]" + desc);
					break;
				case ClauseEntity.BTWTotaal:
					batchCmd.OrderFields.Add("[factuurregel].[btwtotaal]" + desc);
					break;
				case ClauseEntity.Extra:
					batchCmd.OrderFields.Add("[factuurregel].[extra]" + desc);
					break;
				default:
					// Unknown entities fall through to the base, which receives the original
					// OrderBy, so it works out the direction again itself.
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
			// Grouping takes no direction, so the column names are added bare. They must stay
			// identical to the ORDER BY and WHERE names, so that grouped and sorted output refer
			// to the same column.
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.GroupFields.Add("[factuurregel].ID");
					break;
				case ClauseEntity.FactuurID:
					batchCmd.GroupFields.Add("[factuurregel].[factuurid]");
					break;
				case ClauseEntity.Rank:
					batchCmd.GroupFields.Add("[factuurregel].[rank]");
					break;
				case ClauseEntity.Type:
					batchCmd.GroupFields.Add("[factuurregel].[type]");
					break;
				case ClauseEntity.ArtikelNummer:
					batchCmd.GroupFields.Add("[factuurregel].[artikelnummer]");
					break;
				case ClauseEntity.OmzetKaartNr:
					batchCmd.GroupFields.Add("[factuurregel].[OmzetKaartNr]");
					break;
				case ClauseEntity.Omschrijving:
					batchCmd.GroupFields.Add("[factuurregel].[omschrijving]");
					break;
				case ClauseEntity.Aantal:
					batchCmd.GroupFields.Add("[factuurregel].[aantal]");
					break;
				case ClauseEntity.Prijs:
					batchCmd.GroupFields.Add("[factuurregel].[prijs]");
					break;
				case ClauseEntity.PrijsPer:
					batchCmd.GroupFields.Add("[factuurregel].[prijsper]");
					break;
				case ClauseEntity.PrijsIncBTW:
					batchCmd.GroupFields.Add("[factuurregel].[prijsincbtw]");
					break;
				case ClauseEntity.BTWCode:
					batchCmd.GroupFields.Add("[factuurregel].[btwcode]");
					break;
				case ClauseEntity.BTWPercentage:
					batchCmd.GroupFields.Add("[factuurregel].[btwpercentage]");
					break;
				case ClauseEntity.KortingPercentage:
					batchCmd.GroupFields.Add("[factuurregel].[kortingspercentage]");
					break;
				case ClauseEntity.KortingBedrag:
					batchCmd.GroupFields.Add("[factuurregel].[kortingsbedrag]");
					break;
				case ClauseEntity.RegelTotaal:
					batchCmd.GroupFields.Add("[factuurregel].[regeltotaal]");
					break;
				case ClauseEntity.BTWTotaal:
					batchCmd.GroupFields.Add("[factuurregel].[btwtotaal]");
					break;
				case ClauseEntity.Extra:
					batchCmd.GroupFields.Add("[factuurregel].[extra]");
					break;
				default:
					// Any entity not listed here is handed to the base implementation unchanged.
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}
	}
}
