/*
 * Translates invoice search criteria into SQLite fragments over the [factuur] table. Each filter,
 * sort key or grouping key that names an invoice column becomes a reference to that column, and
 * any other entity is passed on to the base QueryProcessor. ProcessClauseEntity returns a WHERE
 * condition as text. ProcessOrderEntity and ProcessGroupByEntity instead append to the OrderFields
 * and GroupFields lists of the shared SearchCommand, which collects these pieces until it
 * generates its SQL.
 */
using Renterel.DataLayer;
using CommonTypes.Clauses;
using CommonTypes.Entities;
namespace Renterel.DataLayer.Tables.SQLite
{
	/// <summary>
	/// Abstract, so only a subclass is ever instantiated; the table class creates
	/// FactuurQueryProcessorSQLite for its searches.
	/// </summary>
	internal abstract class FactuurQueryProcessorSQLiteBase : QueryProcessor
	{
		#region Protected Methods

		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			// Each case builds a WhereClause from the column name plus the clause's match type and
			// value, and returns its text. Only Datum and DebXml pass true as the last argument.
			// Created and Modified have no case here, so filters on them go to the base class.
			switch (clause.Entity)
			{
				case ClauseEntity.FactuurID:
					return new WhereClause("[factuur].id", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.FactuurNummer:
					return new WhereClause("[factuur].[nummer]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Datum:
					return new WhereClause("[factuur].[datum]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Lock:
					return new WhereClause("[factuur].[lock]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Deleted:
					return new WhereClause("[factuur].[deleted]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Doorgeboekt:
					return new WhereClause("[factuur].[doorgeboekt]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Boekjaar:
					return new WhereClause("[factuur].[boekjaar]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Type:
					return new WhereClause("[factuur].[type]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.ExtNummer:
					return new WhereClause("[factuur].[extnummer]", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.DebXml:
					return new WhereClause("[factuur].[debxml]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.SubType:
					return new WhereClause("[factuur].[subtype]", clause.MatchType, clause.Value, false).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			// Stays empty for ascending, so the column is added without a direction keyword. For
			// example, Boekjaar descending yields "[factuur].[boekjaar] desc".
			string directionValue = "";
			if (item.SortingOrder == Direction.Descending)
			{
				directionValue = " desc";
			}
			switch (item.Entity)
			{
				case ClauseEntity.FactuurID:
					batchCmd.OrderFields.Add("[factuur].id" + directionValue);
					break;
				case ClauseEntity.FactuurNummer:
					batchCmd.OrderFields.Add("[factuur].[nummer]" + directionValue);
					break;
				case ClauseEntity.Datum:
					// Datum and DebXml sort with COLLATE NOCASE placed before the direction,
					// giving e.g. "[factuur].[datum] COLLATE NOCASE desc". The other columns use
					// the default collation.
					batchCmd.OrderFields.Add("[factuur].[datum] COLLATE NOCASE" + directionValue);
					break;
				case ClauseEntity.Lock:
					batchCmd.OrderFields.Add("[factuur].[lock]" + directionValue);
					break;
				case ClauseEntity.Deleted:
					batchCmd.OrderFields.Add("[factuur].[deleted]" + directionValue);
					break;
				case ClauseEntity.Doorgeboekt:
					batchCmd.OrderFields.Add("[factuur].[doorgeboekt]" + directionValue);
					break;
				case ClauseEntity.Boekjaar:
					batchCmd.OrderFields.Add("[factuur].[boekjaar]" + directionValue);
					break;
				case ClauseEntity.Type:
					batchCmd.OrderFields.Add("[factuur].[type]" + directionValue);
					break;
				case ClauseEntity.ExtNummer:
					batchCmd.OrderFields.Add("[factuur].[extnummer]" + directionValue);
					break;
				case ClauseEntity.DebXml:
					batchCmd.OrderFields.Add("[factuur].[debxml] COLLATE NOCASE" + directionValue);
					break;
				case ClauseEntity.SubType:
					batchCmd.OrderFields.Add("[factuur].[subtype]" + directionValue);
					break;
				// Created and Modified can be sorted on here, unlike in the filter and grouping
				// switches, which leave them to the base class.
				case ClauseEntity.Created:
					batchCmd.OrderFields.Add("[factuur].[created]" + directionValue);
					break;
				case ClauseEntity.Modified:
					batchCmd.OrderFields.Add("[factuur].[modified]" + directionValue);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		/// <summary>
		/// Adds plain column names with no collation or direction. The handled columns match the
		/// filter switch, so Created and Modified again fall through to the base.
		/// </summary>
		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			switch (item.Entity)
			{
				case ClauseEntity.FactuurID:
					batchCmd.GroupFields.Add("[factuur].id");
					break;
				case ClauseEntity.FactuurNummer:
					batchCmd.GroupFields.Add("[factuur].[nummer]");
					break;
				case ClauseEntity.Datum:
					batchCmd.GroupFields.Add("[factuur].[datum]");
					break;
				case ClauseEntity.Lock:
					batchCmd.GroupFields.Add("[factuur].[lock]");
					break;
				case ClauseEntity.Deleted:
					batchCmd.GroupFields.Add("[factuur].[deleted]");
					break;
				case ClauseEntity.Doorgeboekt:
					batchCmd.GroupFields.Add("[factuur].[doorgeboekt]");
					break;
				case ClauseEntity.Boekjaar:
					batchCmd.GroupFields.Add("[factuur].[boekjaar]");
					break;
				case ClauseEntity.Type:
					batchCmd.GroupFields.Add("[factuur].[type]");
					break;
				case ClauseEntity.ExtNummer:
					batchCmd.GroupFields.Add("[factuur].[extnummer]");
					break;
				case ClauseEntity.DebXml:
					batchCmd.GroupFields.Add("[factuur].[debxml]");
					break;
				case ClauseEntity.SubType:
					batchCmd.GroupFields.Add("[factuur].[subtype]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}

		#endregion
	}
}
