/*
 * Translates query parts on the banksettings table into SQL fragments. Each of the three overrides
 * matches a ClauseEntity to a bracketed [banksettings] column: one returns a WHERE condition
 * string, one adds an ORDER BY entry to the SearchCommand, and one adds a GROUP BY entry to it.
 * Any entity an override does not map is handed on to the QueryProcessor base. The empty
 * BankSettingsQueryProcessorSQL subclass is the concrete type, since the base class is abstract.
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
	internal abstract class BankSettingsQueryProcessorSQLBase : QueryProcessor
	{
		///<summary>This method returns the __ClauseString of the item passed as useful for the batch procedure</summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			// The last WhereClause argument is true for name, filetype, rek, last and filename,
			// and false for ID and volgnr. The match type and the value pass through unchanged.
			switch (clause.Entity)
			{
				case ClauseEntity.ID:
					return new WhereClause("[banksettings].ID", clause.MatchType, clause.Value, false).ToString();
				case ClauseEntity.Name:
					return new WhereClause("[banksettings].[name]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.FileType:
					return new WhereClause("[banksettings].[filetype]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Rek:
					return new WhereClause("[banksettings].[rek]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Last:
					return new WhereClause("[banksettings].[last]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.FileName:
					return new WhereClause("[banksettings].[filename]", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.Volgnr:
					return new WhereClause("[banksettings].[volgnr]", clause.MatchType, clause.Value, false).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			// Each ORDER BY entry is the column plus an optional " DESC". For example, Descending
			// on Name adds "[banksettings].[name] DESC", while any other direction leaves the
			// column bare.
			string descending = "";
			if(item.SortingOrder == Direction.Descending)
			{
				descending = " DESC"; 
			}
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.OrderFields.Add("[banksettings].ID" + descending);
					break;
				case ClauseEntity.Name:
					batchCmd.OrderFields.Add("[banksettings].[name]" + descending);
					break;
				case ClauseEntity.FileType:
					batchCmd.OrderFields.Add("[banksettings].[filetype]" + descending);
					break;
				case ClauseEntity.Rek:
					batchCmd.OrderFields.Add("[banksettings].[rek]" + descending);
					break;
				case ClauseEntity.Last:
					batchCmd.OrderFields.Add("[banksettings].[last]" + descending);
					break;
				case ClauseEntity.FileName:
					batchCmd.OrderFields.Add("[banksettings].[filename]" + descending);
					break;
				case ClauseEntity.Volgnr:
					batchCmd.OrderFields.Add("[banksettings].[volgnr]" + descending);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			// Grouping adds only the column name, with no direction, using the same column set as
			// ordering.
			switch (item.Entity)
			{
				case ClauseEntity.ID:
					batchCmd.GroupFields.Add("[banksettings].ID");
					break;
				case ClauseEntity.Name:
					batchCmd.GroupFields.Add("[banksettings].[name]");
					break;
				case ClauseEntity.FileType:
					batchCmd.GroupFields.Add("[banksettings].[filetype]");
					break;
				case ClauseEntity.Rek:
					batchCmd.GroupFields.Add("[banksettings].[rek]");
					break;
				case ClauseEntity.Last:
					batchCmd.GroupFields.Add("[banksettings].[last]");
					break;
				case ClauseEntity.FileName:
					batchCmd.GroupFields.Add("[banksettings].[filename]");
					break;
				case ClauseEntity.Volgnr:
					batchCmd.GroupFields.Add("[banksettings].[volgnr]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}			
		}

	}

	/// <summary>
	/// Concrete processor that adds nothing to the base; it exists because the abstract base cannot
	/// be instantiated directly.
	/// </summary>
	internal class BankSettingsQueryProcessorSQL : BankSettingsQueryProcessorSQLBase
	{

	}
}
