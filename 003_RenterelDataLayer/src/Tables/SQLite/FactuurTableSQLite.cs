/*
 * Adds invoice-specific SQLite reading, writing and querying. Customer code, name, VAT number and
 * invoice address id are stored on each invoice row. GetEntity rebuilds a partial customer from
 * them and InsertUpdateValues writes them back, so invoices can be listed and filtered without
 * joining the customer table. The query processor sorts, groups and filters on those copied
 * columns, and it reaches address and line fields through left joins. Status updates are sent as
 * large multi-statement scripts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelriNor.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using System.Data;
using Renterel.DataLayer;
using System.Globalization;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class FactuurTableSQLite : FactuurTableSQLiteBase
	{
		/// <summary>
		/// Marks each listed invoice as posted into the given booking year; an empty list sends
		/// nothing.
		/// </summary>
		public override void UpdateStatus(System.Collections.Generic.List<CommonTypes.Entities.FactUpdate> data)
		{
			if (data.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				foreach (FactUpdate update in data)
				{
					sb.Append("UPDATE [factuur] SET [doorgeboekt]=1, [boekjaar]=" + update.Boekjaar.ToString() + " WHERE [id]=" + update.FacID.ToString() + ";\r\n");
					// Once the script passes 100000 characters it is sent and a new one is
					// started, so a long list becomes several commands instead of one huge one.
					// The remainder is sent after the loop.
					if (sb.Length > 100000)
					{
						Database.ExecuteNonQuerySql(sb.ToString());
						sb = new StringBuilder();
					}
				}
				if (sb.Length > 0)
				{
					Database.ExecuteNonQuerySql(sb.ToString());
				}
			}
		}

		protected override CommonTypes.Entities.BaseEntity GetEntity(DataRow dr, CommonTypes.Entities.BaseEntity entity)
		{
			// The base fills the invoice fields first. The customer built below holds only the
			// copied columns: AdresFactuur is an empty Adres, and only AdresFactuurID carries the
			// stored id.
			Factuur retval = (Factuur)base.GetEntity(dr, entity);
			retval.Debiteur = new DebCred();
			object obj = dr["debcode"];
			// debcode is stored as a 64-bit integer and wrapped in B36; a NULL column gives a null
			// code.
			retval.Debiteur.Code = (obj != DBNull.Value) ? new B36(Convert.ToInt64(obj, CultureInfo.InvariantCulture)) : null;

			obj = dr["btwnummer"];
			retval.Debiteur.BTWNummer = (obj != DBNull.Value) ? obj.ToString().Trim() : null;
			obj = dr["naam"];
			retval.Debiteur.Naam = (obj != DBNull.Value) ? obj.ToString().Trim() : null;

			retval.Debiteur.AdresFactuur = new Adres();
			obj = dr["adresid"];
			retval.Debiteur.AdresFactuurID = (obj != DBNull.Value) ? Convert.ToInt32(obj, CultureInfo.InvariantCulture) : 0;

			// Total, VAT total and currency are read only when the result set has those columns,
			// so queries that select fewer columns still map.
			if (dr.Table.Columns.Contains("totaal"))
			{
				obj = dr["totaal"];
				retval.DBTotaal = obj != DBNull.Value ? new Money((decimal)obj) : null;
			}

			if (dr.Table.Columns.Contains("totaalbtw"))
			{
				obj = dr["totaalbtw"];
				retval.DBBtw = obj != DBNull.Value ? new Money((decimal)obj) : null;
			}

			if (dr.Table.Columns.Contains("valuta"))
			{
				obj = dr["valuta"];
				retval.Valuta = obj != DBNull.Value ? new Valuta(obj.ToString()) : null;
			}
			return retval;
		}

		protected override Dictionary<string, string> InsertUpdateValues(Factuur actualItem, bool insert, bool keepCM)
		{
			// Values are SQL literal text: numbers unquoted, strings passed through EscapeString,
			// and an absent value as the bare word null.
			Dictionary<string, string> colVals = base.InsertUpdateValues(actualItem, insert, keepCM);

			colVals.Add("totaal", actualItem.Totaal == null ? "null" : MelriNor.Conversions.DecimalToString(actualItem.Totaal.Value));
			colVals.Add("totaalbtw", actualItem.TotaalBtw == null ? "null" : MelriNor.Conversions.DecimalToString(actualItem.TotaalBtw.Value));
			colVals.Add("valuta", actualItem.Valuta == null ? "null" : Database.EscapeString(actualItem.Valuta.Code3));
			if (actualItem.Debiteur != null)
			{
				// A customer with a null code stores debcode 0, the same value SelectMaxFactNr
				// takes to mean no customer filter.
				colVals.Add("debcode", actualItem.Debiteur.Code != null ? actualItem.Debiteur.Code.Value.ToString(CultureInfo.InvariantCulture) : "0");
				colVals.Add("naam", Database.EscapeString(actualItem.Debiteur.Naam != null ? actualItem.Debiteur.Naam : ""));
				colVals.Add("adresid", actualItem.Debiteur.AdresFactuurID.ToString(CultureInfo.InvariantCulture));
				colVals.Add("btwnummer", Database.EscapeString(actualItem.Debiteur.BTWNummer != null ? actualItem.Debiteur.BTWNummer : ""));
			}
			else
			{
				// Without a customer, the same defaults are written as for a customer with a null
				// code and empty fields.
				colVals.Add("debcode", "0");
				colVals.Add("naam", Database.EscapeString(""));
				colVals.Add("adresid", "0");
				colVals.Add("btwnummer", Database.EscapeString(""));
			}
			return colVals;
		}

		public override void TruncateTable()
		{
			// Emptying invoices also empties every invoice line, after the base TruncateTable
			// call.
			base.TruncateTable();
			Database.ExecuteNonQuerySql("DELETE FROM [factuurregel];");
		}

		/// <summary>
		/// Returns the highest non-deleted invoice number of one type in a booking year, optionally
		/// for one customer code; no matching rows give 0. Example: numbers 3 and 7 in the matching
		/// year and type give 7.
		/// </summary>
		public override int SelectMaxFactNr(int boekjaar, long debNrVal, int type)
		{
			int retval = 0;
			object obj;

			// A code of 0 searches across all customers.
			if (debNrVal == 0)
				obj = Database.ExecuteScalarSql("SELECT MAX([nummer]) FROM [factuur] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [type]=" + type.ToString() + " AND [deleted]=0;");
			else
				obj = Database.ExecuteScalarSql("SELECT MAX([nummer]) FROM [factuur] WHERE [boekjaar]=" + boekjaar.ToString() + " AND [debcode]=" + debNrVal.ToString() + " AND [type]=" + type.ToString() + " AND [deleted]=0;");

			if (obj != null && obj != DBNull.Value)
				retval = Convert.ToInt32(obj, CultureInfo.InvariantCulture);
			return retval;
		}

		public FactuurTableSQLite(Administratie database) : base(database) { }
	}

	/// <summary>
	/// Maps invoice sort, group and filter entities onto SQLite columns and joins, and passes any
	/// other entity to the base processor.
	/// </summary>
	internal class FactuurQueryProcessorSQLite : FactuurQueryProcessorSQLiteBase
	{
		/// <summary>
		/// Name, customer code and total are sorted by the columns copied onto the invoice row, not
		/// by joined tables.
		/// </summary>
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string dir = "";
			if (item.SortingOrder == Direction.Descending) dir = " DESC";
			switch (item.Entity)
			{
				case ClauseEntity.Naam:
					batchCmd.OrderFields.Add("[factuur].[naam]" + dir);
					break;
				case ClauseEntity.DebCode:
					batchCmd.OrderFields.Add("[factuur].[debcode]" + dir);
					break;
				case ClauseEntity.Totaal:
					batchCmd.OrderFields.Add("[factuur].[totaal]" + dir);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			// Grouping uses the same three copied columns as sorting.
			switch (item.Entity)
			{
				case ClauseEntity.Naam:
					batchCmd.GroupFields.Add("[factuur].[naam]");
					break;
				case ClauseEntity.DebCode:
					batchCmd.GroupFields.Add("[factuur].[debcode]");
					break;
				case ClauseEntity.Totaal:
					batchCmd.GroupFields.Add("[factuur].[totaal]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}

		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			// Address filters join the address table through the invoice's adresid, with deleted=0
			// in the join condition so only non-deleted addresses match. Line filters join invoice
			// lines, which gives one joined row per line of each invoice. Name, customer code and
			// VAT number filter the invoice row directly.
			switch (clause.Entity)
			{
				case ClauseEntity.AdresVestigingNaam1:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[naam1]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingNaam2:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[naam2]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingAdres:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[adres]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingPostcode:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[postcode]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingPlaats:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[plaats]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingStaat:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[staat]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingLand:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[land]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Tel:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[tel]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Fax:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[fax]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Mail:
					batchCmd.Joins.Add("LEFT JOIN [adres] ON [factuur].[adresid]=[adres].[id] and [adres].[deleted]=0");
					return new WhereClause("[adres].[mail]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.DebCode:
					return new WhereClause("[factuur].[debcode]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Naam:
					return new WhereClause("[factuur].[naam]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.BTWNummer:
					return new WhereClause("[factuur].[btwnummer]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Aantal:
					batchCmd.Joins.Add("LEFT JOIN [factuurregel] ON [factuurregel].[factuurid]=[factuur].[id]");
					return new WhereClause("[factuurregel].[aantal]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ArtikelNummer:
					batchCmd.Joins.Add("LEFT JOIN [factuurregel] ON [factuurregel].[factuurid]=[factuur].[id]");
					return new WhereClause("[factuurregel].[artikelnummer]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Omschrijving:
					batchCmd.Joins.Add("LEFT JOIN [factuurregel] ON [factuurregel].[factuurid]=[factuur].[id]");
					return new WhereClause("[factuurregel].[omschrijving]", clause.MatchType, clause.Value, true).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}
	}
}
