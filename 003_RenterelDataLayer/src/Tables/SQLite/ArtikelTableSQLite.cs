/*
 * Adds SQLite queries for articles: a light popup list, a stock decrease by article number, and
 * numeric or textual ordering on article number. The table hands its SortMode to the query
 * processor each time one is fetched, so Select and the popup order rows the same way.
 */
using System;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class ArtikelTableSQLite : ArtikelTableSQLiteBase
	{
		/// <summary>
		/// Only number and description are read, for non-deleted rows; an empty or failed result
		/// returns the empty collection.
		/// </summary>
		public override ArtikelCollection SelectForPopup()
		{
			ArtikelCollection coll = new ArtikelCollection();

			string sql = "";
			if (SortMode == SortMode.Numeriek)
			{
				sql = "SELECT nummer,omschrijving FROM Artikel WHERE deleted=0 ORDER BY sortnumeriek";
			}
			else
			{
				sql = "SELECT nummer,omschrijving FROM Artikel WHERE deleted=0 ORDER BY nummer";
			}
			DataSet ds = Database.ExecuteSql(sql);
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
					coll = DataTableToCollection(ds.Tables[0]);
				ds.Dispose();
			}

			return coll;
		}

		/// <summary>
		/// Subtracts an invoiced quantity from the stock of the first non-deleted article with this
		/// number. Nothing happens for an empty number, an unknown article or a null stock.
		/// Example: stock 10 with 3 invoiced writes 7.
		/// </summary>
		public override void UpdateVoorraad(string artikelnummer, CommonTypes.Entities.Decimal opFactuur)
		{
			if (artikelnummer.Length > 0)
			{
				Query query = new Query();
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ArtikelNummer, artikelnummer, ClauseMatchType.Equals));
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals)); //Alleen ongedelete artikelen
				ArtikelCollection coll = Select(query, 1);
				if (coll.Count > 0)
				{
					Artikel art = coll[0];
					if (art.Voorraad != null)
					{
						CommonTypes.Entities.Decimal nieuweVoorraad = art.Voorraad - opFactuur;
						Database.ExecuteNonQuerySql("UPDATE [artikel] SET [voorraad]=" + MelriNor.Conversions.ToXmlDecimal(nieuweVoorraad.Value) + " WHERE [nummer]=" + Database.EscapeString(artikelnummer));
					}
				}
			}
		}

		protected override QueryProcessor GetClauseProcessor()
		{
			// The cast holds only while the base returns this SQLite processor type.
			ArtikelQueryProcessorSQLite proc = (ArtikelQueryProcessorSQLite)base.GetClauseProcessor();
			proc.SortMode = SortMode;

			return proc;
		}
		
		public ArtikelTableSQLite(Administratie database) : base(database) { }
	}

	internal class ArtikelQueryProcessorSQLite : ArtikelQueryProcessorSQLiteBase
	{
		public SortMode SortMode;

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string dir = "";
			if (item.SortingOrder == Direction.Descending) dir = " desc";

			switch (item.Entity)
			{
				case ClauseEntity.ArtikelNummer:
					if (SortMode == SortMode.Numeriek)
						batchCmd.OrderFields.Add("[artikel].[sortnumeriek]"+dir);
					else
						batchCmd.OrderFields.Add("[artikel].[nummer]" + dir);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}
	}
}
