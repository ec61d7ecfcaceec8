/*
 * Turns generic filter, sort and grouping requests on article entities into SQL that names columns
 * of the [artikel] table. Each of the three overrides switches on the requested ClauseEntity and
 * maps it to a bracketed column. The filter override returns a WHERE fragment, while the sort and
 * grouping overrides append to the OrderFields or GroupFields list of the shared SearchCommand.
 * Entities they do not recognise go to the QueryProcessor base. When a column is added, the three
 * switches must be changed together; ordering also maps Created and Modified, while filtering and
 * grouping hand those to the base.
 */
using System.Data.SqlClient;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables.SQL;
using CommonTypes.Entities;
using MelriNor.Xml;
using CommonTypes.Clauses;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	/// <summary>
	/// Abstract; it overrides three per-entity hooks of QueryProcessor and leaves all other query
	/// handling to the base class.
	/// </summary>
	internal abstract class ArtikelQueryProcessorSQLBase
		: QueryProcessor
	{
		/// <summary>
		/// Returns the SQL condition for one clause by wrapping the mapped column, the clause's
		/// MatchType and its Value in a WhereClause and taking its string form. For example, an
		/// Omschrijving clause yields the WhereClause text built for [artikel].[omschrijving] with
		/// that clause's own match type and value. batchCmd is only used when the entity is passed
		/// on to the base.
		/// </summary>
		public override string ProcessClauseEntity( CommonTypes.Clauses.Clause clause, SearchCommand batchCmd )
		{
			switch ( clause.Entity )
			{
				// ID is the one column written without brackets ([artikel].ID); SQL Server accepts
				// both forms.
				case ( ClauseEntity.ID ):
					return new WhereClause( "[artikel].ID", clause.MatchType, clause.Value, false ).ToString();
				// The last WhereClause argument is true for nummer, sortnumeriek, omschrijving,
				// eenheid, leverancier, zoekcode, memo and extra1 to extra10. It is false for ID,
				// verkoopprijs, korting, omzetkaart, btwinclusief, voorraad, inkoopprijs,
				// minvoorraad, bestelaantal and deleted. A new column has to choose this flag in
				// the same way.
				case ( ClauseEntity.Nummer ): 
					return new WhereClause( "[artikel].[nummer]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.SortNumeriek ): 
					return new WhereClause( "[artikel].[sortnumeriek]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Omschrijving ): 
					return new WhereClause( "[artikel].[omschrijving]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.VerkoopPrijs ): 
					return new WhereClause( "[artikel].[verkoopprijs]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.Korting ): 
					return new WhereClause( "[artikel].[korting]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.Eenheid ): 
					return new WhereClause( "[artikel].[eenheid]", clause.MatchType, clause.Value, true ).ToString();
				// The entity name OmzetKaartNr maps to a column named omzetkaart, without the Nr
				// suffix.
				case ( ClauseEntity.OmzetKaartNr ): 
					return new WhereClause( "[artikel].[omzetkaart]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.BTWInclusief ): 
					return new WhereClause( "[artikel].[btwinclusief]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.Voorraad ): 
					return new WhereClause( "[artikel].[voorraad]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.InkoopPrijs ): 
					return new WhereClause( "[artikel].[inkoopprijs]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.MinVoorraad ): 
					return new WhereClause( "[artikel].[minvoorraad]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.BestelAantal ): 
					return new WhereClause( "[artikel].[bestelaantal]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.Leverancier ): 
					return new WhereClause( "[artikel].[leverancier]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.ZoekCode ): 
					return new WhereClause( "[artikel].[zoekcode]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Deleted ): 
					return new WhereClause( "[artikel].[deleted]", clause.MatchType, clause.Value, false ).ToString();
				case ( ClauseEntity.Memo ): 
					return new WhereClause( "[artikel].[memo]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra1 ): 
					return new WhereClause( "[artikel].[extra1]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra2 ): 
					return new WhereClause( "[artikel].[extra2]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra3 ): 
					return new WhereClause( "[artikel].[extra3]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra4 ): 
					return new WhereClause( "[artikel].[extra4]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra5 ): 
					return new WhereClause( "[artikel].[extra5]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra6 ): 
					return new WhereClause( "[artikel].[extra6]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra7 ): 
					return new WhereClause( "[artikel].[extra7]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra8 ): 
					return new WhereClause( "[artikel].[extra8]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra9 ): 
					return new WhereClause( "[artikel].[extra9]", clause.MatchType, clause.Value, true ).ToString();
				case ( ClauseEntity.Extra10 ): 
					return new WhereClause( "[artikel].[extra10]", clause.MatchType, clause.Value, true ).ToString();

				// Created, Modified and any entity not listed fall through to the base
				// implementation, and its result is returned unchanged.
				default:
					return base.ProcessClauseEntity( clause, batchCmd );
			}
		}

		/// <summary>
		/// Appends exactly one ORDER BY term per call to the end of OrderFields, so terms keep the
		/// order in which items are processed.
		/// </summary>
		protected override void ProcessOrderEntity( OrderBy item, SearchCommand batchCmd )
		{
			string order = "";
			// Only Direction.Descending adds the " DESC" suffix; any other direction sorts ascending.
			if ( item.SortingOrder == Direction.Descending )
			{
				order = " DESC";
			}
			// Example: Descending on VerkoopPrijs adds "[artikel].[verkoopprijs] DESC"; any other
			// direction adds "[artikel].[verkoopprijs]" with no suffix.
			switch ( item.Entity )
			{
				case ( ClauseEntity.ID ):
					batchCmd.OrderFields.Add( "[artikel].ID" + order );
					break;
				case ( ClauseEntity.Nummer ):
					batchCmd.OrderFields.Add( "[artikel].[nummer]" + order );
					break;
				case ( ClauseEntity.SortNumeriek ):
					batchCmd.OrderFields.Add( "[artikel].[sortnumeriek]" + order );
					break;
				case ( ClauseEntity.Omschrijving ):
					batchCmd.OrderFields.Add( "[artikel].[omschrijving]" + order );
					break;
				case ( ClauseEntity.VerkoopPrijs ):
					batchCmd.OrderFields.Add( "[artikel].[verkoopprijs]" + order );
					break;
				case ( ClauseEntity.Korting ):
					batchCmd.OrderFields.Add( "[artikel].[korting]" + order );
					break;
				case ( ClauseEntity.Eenheid ):
					batchCmd.OrderFields.Add( "[artikel].[eenheid]" + order );
					break;
				case ( ClauseEntity.OmzetKaartNr ):
					batchCmd.OrderFields.Add( "[artikel].[omzetkaart]" + order );
					break;
				case ( ClauseEntity.BTWInclusief ):
					batchCmd.OrderFields.Add( "[artikel].[btwinclusief]" + order );
					break;
				case ( ClauseEntity.Voorraad ):
					batchCmd.OrderFields.Add( "[artikel].[voorraad]" + order );
					break;
				case ( ClauseEntity.InkoopPrijs ):
					batchCmd.OrderFields.Add( "[artikel].[inkoopprijs]" + order );
					break;
				case ( ClauseEntity.MinVoorraad ):
					batchCmd.OrderFields.Add( "[artikel].[minvoorraad]" + order );
					break;
				case ( ClauseEntity.BestelAantal ):
					batchCmd.OrderFields.Add( "[artikel].[bestelaantal]" + order );
					break;
				case ( ClauseEntity.Leverancier ):
					batchCmd.OrderFields.Add( "[artikel].[leverancier]" + order );
					break;
				case ( ClauseEntity.ZoekCode ):
					batchCmd.OrderFields.Add( "[artikel].[zoekcode]" + order );
					break;
				case ( ClauseEntity.Deleted ):
					batchCmd.OrderFields.Add( "[artikel].[deleted]" + order );
					break;
				case ( ClauseEntity.Memo ):
					batchCmd.OrderFields.Add( "[artikel].[memo]" + order );
					break;
				case ( ClauseEntity.Extra1 ):
					batchCmd.OrderFields.Add( "[artikel].[extra1]" + order );
					break;
				case ( ClauseEntity.Extra2 ):
					batchCmd.OrderFields.Add( "[artikel].[extra2]" + order );
					break;
				case ( ClauseEntity.Extra3 ):
					batchCmd.OrderFields.Add( "[artikel].[extra3]" + order );
					break;
				case ( ClauseEntity.Extra4 ):
					batchCmd.OrderFields.Add( "[artikel].[extra4]" + order );
					break;
				case ( ClauseEntity.Extra5 ):
					batchCmd.OrderFields.Add( "[artikel].[extra5]" + order );
					break;
				case ( ClauseEntity.Extra6 ):
					batchCmd.OrderFields.Add( "[artikel].[extra6]" + order );
					break;
				case ( ClauseEntity.Extra7 ):
					batchCmd.OrderFields.Add( "[artikel].[extra7]" + order );
					break;
				case ( ClauseEntity.Extra8 ):
					batchCmd.OrderFields.Add( "[artikel].[extra8]" + order );
					break;
				case ( ClauseEntity.Extra9 ):
					batchCmd.OrderFields.Add( "[artikel].[extra9]" + order );
					break;
				case ( ClauseEntity.Extra10 ):
					batchCmd.OrderFields.Add( "[artikel].[extra10]" + order );
					break;
				// Created and Modified can be sorted on here, although ProcessClauseEntity and
				// ProcessGroupByEntity do not map them.
				case ( ClauseEntity.Created ):
					batchCmd.OrderFields.Add( "[artikel].[created]" + order );
					break;
				case ( ClauseEntity.Modified ):
					batchCmd.OrderFields.Add( "[artikel].[modified]" + order );
					break;
				// Unmapped entities go to the base with the same item and command, and the base
				// decides whether anything is added.
				default:
					base.ProcessOrderEntity( item, batchCmd );
					break;
			}
		}

		/// <summary>
		/// Adds the mapped column to GroupFields with no direction suffix, one field per call and
		/// in the order of the calls.
		/// </summary>
		protected override void ProcessGroupByEntity( GroupBy item, SearchCommand batchCmd )
		{
			// The column list matches ProcessClauseEntity one for one, so every column that can be
			// filtered here can also be grouped.
			switch ( item.Entity )
			{
				case ( ClauseEntity.ID ):
					batchCmd.GroupFields.Add( "[artikel].ID" );
					break;
				case ( ClauseEntity.Nummer ):
					batchCmd.GroupFields.Add( "[artikel].[nummer]" );
					break;
				case ( ClauseEntity.SortNumeriek ):
					batchCmd.GroupFields.Add( "[artikel].[sortnumeriek]" );
					break;
				case ( ClauseEntity.Omschrijving ):
					batchCmd.GroupFields.Add( "[artikel].[omschrijving]" );
					break;
				case ( ClauseEntity.VerkoopPrijs ):
					batchCmd.GroupFields.Add( "[artikel].[verkoopprijs]" );
					break;
				case ( ClauseEntity.Korting ):
					batchCmd.GroupFields.Add( "[artikel].[korting]" );
					break;
				case ( ClauseEntity.Eenheid ):
					batchCmd.GroupFields.Add( "[artikel].[eenheid]" );
					break;
				case ( ClauseEntity.OmzetKaartNr ):
					batchCmd.GroupFields.Add( "[artikel].[omzetkaart]" );
					break;
				case ( ClauseEntity.BTWInclusief ):
					batchCmd.GroupFields.Add( "[artikel].[btwinclusief]" );
					break;
				case ( ClauseEntity.Voorraad ):
					batchCmd.GroupFields.Add( "[artikel].[voorraad]" );
					break;
				case ( ClauseEntity.InkoopPrijs ):
					batchCmd.GroupFields.Add( "[artikel].[inkoopprijs]" );
					break;
				case ( ClauseEntity.MinVoorraad ):
					batchCmd.GroupFields.Add( "[artikel].[minvoorraad]" );
					break;
				case ( ClauseEntity.BestelAantal ):
					batchCmd.GroupFields.Add( "[artikel].[bestelaantal]" );
					break;
				case ( ClauseEntity.Leverancier ):
					batchCmd.GroupFields.Add( "[artikel].[leverancier]" );
					break;
				case ( ClauseEntity.ZoekCode ):
					batchCmd.GroupFields.Add( "[artikel].[zoekcode]" );
					break;
				case ( ClauseEntity.Deleted ):
					batchCmd.GroupFields.Add( "[artikel].[deleted]" );
					break;
				case ( ClauseEntity.Memo ):
					batchCmd.GroupFields.Add( "[artikel].[memo]" );
					break;
				case ( ClauseEntity.Extra1 ):
					batchCmd.GroupFields.Add( "[artikel].[extra1]" );
					break;
				case ( ClauseEntity.Extra2 ):
					batchCmd.GroupFields.Add( "[artikel].[extra2]" );
					break;
				case ( ClauseEntity.Extra3 ):
					batchCmd.GroupFields.Add( "[artikel].[extra3]" );
					break;
				case ( ClauseEntity.Extra4 ):
					batchCmd.GroupFields.Add( "[artikel].[extra4]" );
					break;
				case ( ClauseEntity.Extra5 ):
					batchCmd.GroupFields.Add( "[artikel].[extra5]" );
					break;
				case ( ClauseEntity.Extra6 ):
					batchCmd.GroupFields.Add( "[artikel].[extra6]" );
					break;
				case ( ClauseEntity.Extra7 ):
					batchCmd.GroupFields.Add( "[artikel].[extra7]" );
					break;
				case ( ClauseEntity.Extra8 ):
					batchCmd.GroupFields.Add( "[artikel].[extra8]" );
					break;
				case ( ClauseEntity.Extra9 ):
					batchCmd.GroupFields.Add( "[artikel].[extra9]" );
					break;
				case ( ClauseEntity.Extra10 ):
					batchCmd.GroupFields.Add( "[artikel].[extra10]" );
					break;
				// Unlisted entities, including Created and Modified, are left to the base
				// implementation.
				default:
					base.ProcessGroupByEntity( item, batchCmd );
					break;
			}
		}
	}
}
