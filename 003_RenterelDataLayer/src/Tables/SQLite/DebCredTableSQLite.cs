/*
 * Adds SQLite operations for the customer and supplier table, where rows are told apart by type 1
 * or 2: a parameterised popup list, parent moves for a tree of rows, and deletes by type. Its
 * query processor lets callers filter and sort on branch address fields by joining the address
 * table under the alias vestiging, and leaves other entities to the base processor.
 */
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using System.Data;
using System.Data.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public class DebCredTableSQLite : DebCredTableSQLiteBase
	{
		/// <summary>
		/// Every non-deleted customer or supplier of the requested type is returned, with only
		/// code, search code and name filled.
		/// </summary>
		public override DebCredCollection SelectForPopup(int type)
		{
			DebCredCollection coll = new DebCredCollection();

			System.Collections.Generic.List<System.Data.Common.DbParameter> prms = new System.Collections.Generic.List<System.Data.Common.DbParameter>();
			// The type travels as a parameter, while the other methods here build their SQL by
			// concatenating integers.
			prms.Add(Database.CreateParameter("@type", type));
			DataSet ds = Database.ExecuteSql("SELECT code,zoekcode,naam FROM DebCred WHERE deleted=0 AND [type]=@type ORDER BY code", prms, null);
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
					coll = DataTableToCollection(ds.Tables[0]);

				ds.Dispose();
			}

			return coll;
		}

		/// <summary>
		/// Points one row at a new parent; an id that matches no row changes nothing.
		/// </summary>
		public override void SetItemParent(int id, int newParentID)
		{
			Database.ExecuteNonQuerySql("UPDATE [debcred] SET parentid=" + newParentID.ToString() + " WHERE id=" + id.ToString() + ";");
		}

		/// <summary>
		/// Moves all children of one parent to another in one statement, e.g. every row with
		/// parentid 5 gets parentid 9.
		/// </summary>
		public override void MoveToParent(int oldParentId, int newParentID)
		{
			Database.ExecuteNonQuerySql("UPDATE [debcred] SET parentid=" + newParentID.ToString() + " WHERE parentid=" + oldParentId.ToString() + ";");
		}

		public override void DeleteDebiteur()
		{
			// Removes every row of type 1 regardless of its deleted flag, instead of setting a
			// flag.
			Database.ExecuteNonQuerySql("DELETE FROM [debcred] WHERE [type]=1");
		}

		public override void DeleteCrediteur()
		{
			// Same as DeleteDebiteur, for type 2.
			Database.ExecuteNonQuerySql("DELETE FROM [debcred] WHERE [type]=2");
		}

		public DebCredTableSQLite(Administratie database) : base(database) { }
	}

	internal class DebCredQueryProcessorSQLite : DebCredQueryProcessorSQLiteBase
	{
		/// <summary>
		/// Only the four branch address entities are handled here; the direction suffix is appended
		/// to each sort field.
		/// </summary>
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string dir = "";
			if (item.SortingOrder == Direction.Descending) dir = " DESC";

			switch (item.Entity)
			{
				case ClauseEntity.AdresVestigingPlaats:
					// LEFT JOIN keeps customers or suppliers without a matching branch address
					// in the result. Sorting and filtering on branch fields in one query both
					// add this join with the same alias.
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					batchCmd.OrderFields.Add("[vestiging].[plaats]" + dir);
					break;
				case ClauseEntity.AdresVestigingPostcode:
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					batchCmd.OrderFields.Add("[vestiging].[postcode]" + dir);
					break;
				case ClauseEntity.AdresVestigingAdres:
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					batchCmd.OrderFields.Add("[vestiging].[adres]" + dir);
					break;
				case ClauseEntity.AdresVestigingNaam1:
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					batchCmd.OrderFields.Add("[vestiging].[naam]" + dir);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		/// <summary>
		/// Each branch field filter adds the same join as sorting does and returns the WHERE
		/// fragment that WhereClause builds on the joined column. Other entities go to the base
		/// processor.
		/// </summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{
				case ClauseEntity.AdresVestigingPlaats:
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					return new WhereClause("[vestiging].plaats", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingPostcode:
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					return new WhereClause("[vestiging].postcode", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingAdres:
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					return new WhereClause("[vestiging].adres", clause.MatchType, clause.Value, true).ToString();
				case ClauseEntity.AdresVestigingNaam1:
					batchCmd.Joins.Add("LEFT JOIN [adres] AS [vestiging] on [vestiging].[id]=[debcred].[adresvestigingid]");
					return new WhereClause("[vestiging].naam", clause.MatchType, clause.Value, true).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}
	}
}
