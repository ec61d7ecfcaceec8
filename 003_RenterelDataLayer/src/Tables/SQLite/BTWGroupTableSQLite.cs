/*
 * Maps the btwgroep table of a SQLite database to BTWGroep entities and back. Reads build a
 * SearchCommand, let the btwgroep query processor fill it from a Query, run the generated SQL and
 * turn each row into an entity through GetEntity. The read by id list writes its SQL by hand
 * instead. Writes are returned as SQL text, not executed: INSERT and UPDATE both take their
 * column-to-literal pairs from InsertUpdateValues, and separate builders cover hard delete, soft
 * delete, undelete and purge. AllocateRows reserves a block of ids through a shared keys table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Globalization;
using System.Text;

using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQLite
{
	/// <summary>
	/// Holds all btwgroep SQL; BTWGroepTableSQLite further down is the concrete subclass that
	/// callers instantiate.
	/// </summary>
	public abstract class BTWGroepTableSQLiteBase : BTWGroepTable
	{
		protected BTWGroepTableSQLiteBase(Administratie database) : base(database)
		{
		}

		public override RawTable SelectAllRaw()
		{
			return this.SelectAllRaw("btwgroep");
		}

		/// <summary>
		/// Returns only ids. Adding "[btwgroep].id" to SelectFields before Init and ProcessQuery
		/// makes the generated SELECT carry just that column, and each row becomes a
		/// HierarchicalBaseEntity holding only its id.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection entities = new HierarchicalBaseEntityCollection();

			SearchCommand cmd = this.Database.GetSearchCommand("[btwgroep]", Mode.Normal, this.Database);
			cmd.Count = count;

			// GetClauseProcessor returns the btwgroep-specific processor defined below, whose
			// overrides supply the qualified btwgroep column names.
			QueryProcessor p = this.GetClauseProcessor();
			cmd.SelectFields.Add("[btwgroep].id");

			p.Init(cmd);
			p.ProcessQuery(cmd, q);

			// ExecuteSql can return null, which is handled below. The DataSet is disposed once its
			// rows have been copied into entities.
			DataSet ds = this.Database.ExecuteSql(cmd.GenerateSql());

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow dr in ds.Tables[0].Rows)
					{
						HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
						entities.Add(entity);
					}
				}
				ds.Dispose();
			}

			// Whether or not rows matched, the caller gets a non-null collection, never null.
			if (entities.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
			}
			else
			{
				return entities;
			}
		}

		/// <summary>
		/// Same flow as SelectID, but no select fields are added, so the command's own field list
		/// is used. Whole rows are converted by the inherited single-table DataTableToCollection.
		/// </summary>
		public override BTWGroepCollection Select(Query q, int count)
		{
			BTWGroepCollection entities = new BTWGroepCollection();

			SearchCommand cmd = this.Database.GetSearchCommand("[btwgroep]", Mode.Normal, this.Database);
			cmd.Count = count;

			QueryProcessor p = this.GetClauseProcessor();

			p.Init(cmd);
			p.ProcessQuery(cmd, q);

			DataSet ds = this.Database.ExecuteSql(cmd.GenerateSql());

			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					entities = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (entities.Count == 0)
			{
				return new BTWGroepCollection();
			}
			else
			{
				return entities;
			}
		}

		/// <summary>
		/// An empty id list returns at once, without any query.
		/// </summary>
		public override BTWGroepCollection Select(IntCollection ids, bool deleted)
		{
			if (ids.Count == 0)
			{
				return new BTWGroepCollection();
			}

			BTWGroepCollection entities = new BTWGroepCollection();

			StringBuilder sb = new StringBuilder();

			sb.Append("SELECT [btwgroep].*\r\n");
			sb.Append("FROM [btwgroep]\r\n");
			// ids.ToString() is inserted verbatim between the IN parentheses.
			sb.Append("WHERE id IN(" + ids.ToString() + ")");

			// With deleted false, only rows whose deleted flag is 0 are returned. With true, no
			// filter is added, so soft-deleted and live rows both come back.
			if (!deleted)
			{
				sb.Append(" AND deleted = 0");
			}

			sb.Append(";\r\n");

			DataSet ds = this.Database.ExecuteSql(sb.ToString());

			if (ds != null)
			{
				if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
				{
					entities = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (entities.Count == 0)
			{
				return new BTWGroepCollection();
			}
			else
			{
				return entities;
			}
		}

		/// <summary>
		/// The second table is ignored; only dt1 is converted.
		/// </summary>
		internal BTWGroepCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		/// <summary>
		/// Removes every row. The keys entry is left alone, so AllocateRows keeps counting from the
		/// stored lastvalue.
		/// </summary>
		public override void TruncateTable()
		{
			this.Database.ExecuteNonQuerySql("DELETE FROM [btwgroep]");
		}

		/// <summary>
		/// Each column is read only if the row's table has it, so a narrower result such as
		/// SelectID's leaves the other properties as they were. ID becomes 0 when the column is
		/// missing or NULL.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			BTWGroep e = (BTWGroep)entity;
			entity.ID = (dr.Table.Columns.Contains("id") ? (dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0);
			object o;
			if (dr.Table.Columns.Contains("code"))
			{
				o = dr["code"];
				if (o != DBNull.Value)
				{
					// The value is unboxed straight to long, so the provider must return an Int64
					// here. Any other boxed numeric type throws InvalidCastException.
					e.Code = new B36((long)o);
				}
				else
				{
					e.Code = null;
				}
			}
			if (dr.Table.Columns.Contains("description"))
			{
				o = dr["description"];
				e.Description = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("percentage"))
			{
				o = dr["percentage"];
				// Unboxed directly as decimal, which needs the provider to return a boxed decimal
				// for this column.
				e.Percentage = o != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)o) : null;
			}
			if (dr.Table.Columns.Contains("deleted"))
			{
				o = dr["deleted"];
				e.Deleted = o != DBNull.Value ? Convert.ToInt32(o, CultureInfo.InvariantCulture) : 0;
			}
			if (dr.Table.Columns.Contains("extra"))
			{
				o = dr["extra"];
				// A NULL extra keeps the entity's existing Document. Otherwise a new Document is
				// built from the trimmed text, with the existing one passed in.
				e.Extra = o != DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()), e.Extra) : e.Extra;
			}
			if (dr.Table.Columns.Contains("modified"))
			{
				o = dr["modified"];
				// Stored timestamps are tagged as UTC, matching the UtcNow values that the write
				// paths use.
				e.Modified = o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null;
			}
			if (dr.Table.Columns.Contains("created"))
			{
				o = dr["created"];
				e.Created = o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null;
			}
			if (dr.Table.Columns.Contains("cnt"))
			{
				e.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}

			return (BaseEntity)entity;
		}

		/// <summary>
		/// Walks the same dictionary twice, first for the column list and then for the value list.
		/// Nothing changes it in between, so the nth column lines up with the nth value. Example:
		/// {[id]=5, [code]=null} gives "INSERT INTO [btwgroep] ([id],[code]) VALUES (5,null);".
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			BTWGroep entity = (BTWGroep)item;
			sb.Append("INSERT INTO [btwgroep] (");
			Dictionary<string, string> dic = this.InsertUpdateValues(entity, true, keepCM);
			// The first flag keeps a comma from coming before the first item.
			bool first = true;
			foreach (KeyValuePair<string, string> kvp in dic)
			{
				if (first)
				{
					sb.Append(kvp.Key);
					first = false;
				}
				else
				{
					sb.Append("," + kvp.Key);
				}
			}
			sb.Append(") VALUES (");
			first = true;
			foreach (KeyValuePair<string, string> kvp in dic)
			{
				if (first)
				{
					sb.Append(kvp.Value);
					first = false;
				}
				else
				{
					sb.Append("," + kvp.Value);
				}
			}
			sb.Append(");");
			return sb.ToString();
		}

		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE. Created is written only on insert
		/// unless keepCM keeps the entity's own stamps.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(BTWGroep actualItem, bool insert, bool keepCM)
		{
			// Each value is already a finished SQL literal: numbers use the invariant culture,
			// text goes through EscapeString, and a missing value is the bare word null.
			Dictionary<string, string> dic = new Dictionary<string, string>();
			dic.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			dic.Add("[code]", actualItem.Code == null ? "null" : actualItem.Code.Value.ToString(CultureInfo.InvariantCulture));
			dic.Add("[description]", Database.EscapeString(actualItem.Description));
			// The invariant culture keeps the decimal separator a dot on any machine locale, so a
			// value of 21.5 is written as 21.5 and not 21,5.
			dic.Add("[percentage]", actualItem.Percentage == null ? "null" : actualItem.Percentage.Value.ToString("g", CultureInfo.InvariantCulture));
			dic.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			dic.Add("[extra]", Database.EscapeString(actualItem.Extra.OuterXml));
			if (keepCM)
			{
				dic.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
				dic.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{
				// On an update without keepCM, [created] is left out of the dictionary, so the
				// UPDATE keeps the stored creation time and only [modified] gets the current UTC
				// time.
				if (insert)
				{
					dic.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				dic.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return dic;
		}

		/// <summary>
		/// Builds "key = value" pairs from the same dictionary with insert false. [id] is among the
		/// pairs, so the SET clause rewrites id to the same value that the WHERE matches.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			BTWGroep entity = (BTWGroep)item;
			sb.Append("UPDATE [btwgroep] SET ");
			Dictionary<string, string> dic = this.InsertUpdateValues(entity, false, keepCM);
			bool first = true;
			foreach (KeyValuePair<string, string> kvp in dic)
			{
				if (first)
				{
					sb.Append(kvp.Key + " = " + kvp.Value);
					first = false;
				}
				else
				{
					sb.Append("," + kvp.Key + " = " + kvp.Value);
				}
			}
			sb.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Hard delete: the rows are removed outright. FlagDeleteCommand is the soft alternative.
		/// </summary>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [btwgroep] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Only rows now flagged deleted=1 change, so live rows keep their modified stamp. Restored
		/// rows get the current UTC time.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [btwgroep] SET deleted=0, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Permanently removes every soft-deleted row.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [btwgroep] WHERE deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Soft delete: sets the flag and stamps modified, touching only rows not already flagged.
		/// </summary>
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [btwgroep] SET deleted=1, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sb.ToString();
		}

		protected override QueryProcessor GetClauseProcessor()
		{
			return (QueryProcessor)new BTWGroepQueryProcessorSQLite();
		}


		/// <summary>
		/// Reserves rowsToAllocate consecutive ids and returns the first one. Example: lastvalue
		/// 10, 5 rows: ids 11–15 are checked. If none exist, lastvalue becomes 15 and 11 is
		/// returned. If id 13 exists and MAX(id) is 40, lastvalue becomes 45 and 41 is returned. A
		/// request for 0 rows returns 0 and leaves keys untouched.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			if (rowsToAllocate == 0)
			{
				return 0;
			}
			int id = 0;

			object o = null;
			o = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString(tableName));

			// When the table has no keys row yet, one is created with lastvalue 0, so allocation
			// starts at 1.
			if (o == null)
			{
				this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString(tableName) + ", 0)");
				id = 0;
			}
			else
			{
				id = Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture);
			}
			int maxId = id + rowsToAllocate;

			int recordsInRange = 0;

			// Only rows inside the candidate range (id, id+n] count. Rows above the range do not
			// trigger the jump.
			o = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + id.ToString() + " AND id <=" + maxId.ToString());
			if (o != null)
			{
				recordsInRange = Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture);
			}

			if (recordsInRange > 0)
			{
				// MAX is taken over the whole table, so the new block starts after the highest id
				// in use.
				o = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
				if (o != null)
				{
					id = Convert.ToInt32(o, System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (id + rowsToAllocate).ToString() + " WHERE [tablename]=" + Database.EscapeString(tableName));

			// lastvalue now holds the last reserved id; the returned value is the first one.
			id++;
			return id;
		}

	}

	/// <summary>
	/// Turns generic clause entities into btwgroep column references. Any entity not listed goes to
	/// the base QueryProcessor.
	/// </summary>
	abstract class BTWGroepQueryProcessorSQLiteBase : QueryProcessor
	{
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch(clause.Entity)
			{
				case (ClauseEntity.ID):
					// The last WhereClause argument is true only for the two text columns,
					// description and extra.
					return new WhereClause("[btwgroep].id", clause.MatchType, clause.Value, false).ToString();
				case (ClauseEntity.Code):
					return new WhereClause("[btwgroep].[code]", clause.MatchType, clause.Value, false).ToString();
				case (ClauseEntity.Description):
					return new WhereClause("[btwgroep].[description]", clause.MatchType, clause.Value, true).ToString();
				case (ClauseEntity.Percentage):
					return new WhereClause("[btwgroep].[percentage]", clause.MatchType, clause.Value, false).ToString();
				case (ClauseEntity.Deleted):
					return new WhereClause("[btwgroep].[deleted]", clause.MatchType, clause.Value, false).ToString();
				case (ClauseEntity.Extra):
					return new WhereClause("[btwgroep].[extra]", clause.MatchType, clause.Value, true).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
		}

		/// <summary>
		/// Description and extra sort with COLLATE NOCASE, so ASCII case is ignored. The direction
		/// comes after the collation, e.g. "[btwgroep].[description] COLLATE NOCASE desc".
		/// </summary>
		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string direction = "";
			if (item.SortingOrder == Direction.Descending)
			{
				direction = " desc";
			}
			switch(item.Entity)
			{
				case (ClauseEntity.ID):
					batchCmd.OrderFields.Add("[btwgroep].id" + direction);
					break;
				case (ClauseEntity.Code):
					batchCmd.OrderFields.Add("[btwgroep].[code]" + direction);
					break;
				case (ClauseEntity.Description):
					batchCmd.OrderFields.Add("[btwgroep].[description] COLLATE NOCASE" + direction);
					break;
				case (ClauseEntity.Percentage):
					batchCmd.OrderFields.Add("[btwgroep].[percentage]" + direction);
					break;
				case (ClauseEntity.Deleted):
					batchCmd.OrderFields.Add("[btwgroep].[deleted]" + direction);
					break;
				case (ClauseEntity.Extra):
					batchCmd.OrderFields.Add("[btwgroep].[extra] COLLATE NOCASE" + direction);
					break;
				// Created and modified are handled here for ordering only. Filtering and grouping
				// on them fall through to the base processor.
				case (ClauseEntity.Created):
					batchCmd.OrderFields.Add("[btwgroep].[created]" + direction);
					break;
				case (ClauseEntity.Modified):
					batchCmd.OrderFields.Add("[btwgroep].[modified]" + direction);
					break;
				default:
					base.ProcessOrderEntity(item, batchCmd);
					break;
			}
		}

		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			switch(item.Entity)
			{
				case (ClauseEntity.ID):
					batchCmd.GroupFields.Add("[btwgroep].id");
					break;
				case (ClauseEntity.Code):
					batchCmd.GroupFields.Add("[btwgroep].[code]");
					break;
				case (ClauseEntity.Description):
					batchCmd.GroupFields.Add("[btwgroep].[description]");
					break;
				case (ClauseEntity.Percentage):
					batchCmd.GroupFields.Add("[btwgroep].[percentage]");
					break;
				case (ClauseEntity.Deleted):
					batchCmd.GroupFields.Add("[btwgroep].[deleted]");
					break;
				case (ClauseEntity.Extra):
					batchCmd.GroupFields.Add("[btwgroep].[extra]");
					break;
				default:
					base.ProcessGroupByEntity(item, batchCmd);
					break;
			}
		}

		protected BTWGroepQueryProcessorSQLiteBase()
		{
		}
	}

	/// <summary>
	/// Adds nothing to its base. This is the type that gets instantiated for btwgroep.
	/// </summary>
	public class BTWGroepTableSQLite : BTWGroepTableSQLiteBase
	{
		public BTWGroepTableSQLite(Administratie database) : base(database)
		{
		}
	}

	/// <summary>
	/// Concrete processor returned by GetClauseProcessor; all behaviour comes from its base.
	/// </summary>
	class BTWGroepQueryProcessorSQLite : BTWGroepQueryProcessorSQLiteBase
	{
		public BTWGroepQueryProcessorSQLite() : base()
		{
		}
	}
}
