/*
 * Reads and writes DatabaseEvent rows on SQL Server by building SQL text and running it through
 * the Database object. The query-based selects create a SearchCommand for the table and let
 * DatabaseEventQueryProcessorSQL turn the Query's clauses, sort keys and groupings into column
 * references. Rows are mapped to entities through GetEntity. Inserts and updates take their
 * columns from InsertUpdateValues, so both always send the same five columns. The three collection
 * selects return an empty collection when there is no DataSet, no table or no row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQL
{
	/// <summary>
	/// SQL Server table access for DatabaseEvent rows: selects, row-to-entity mapping and generated
	/// DML. Ids and flag-delete come from DatabaseEventTableSQL.
	/// </summary>
	public abstract class DatabaseEventTableSQLBase : DatabaseEventTable
	{
		protected DatabaseEventTableSQLBase(Administratie database)
			: base(database) { }

		/// <summary>
		/// Returns the whole table as raw data through the inherited overload that takes a table
		/// name.
		/// </summary>
		public override RawTable SelectAllRaw()
		{
			return SelectAllRaw("DatabaseEvent");
		}

		/// <summary>
		/// Returns only ids, wrapped as HierarchicalBaseEntity; count limits the result size.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection collection = new HierarchicalBaseEntityCollection();
			SearchCommand cmd = Database.GetSearchCommand("[DatabaseEvent]", Mode.Normal, Database);
			cmd.Count = count;
			QueryProcessor processor = GetClauseProcessor();
			// Only the id column is selected, so each row is wrapped as an id-only entity below
			// instead of going through GetEntity.
			cmd.SelectFields.Add("[DatabaseEvent].id");
			// Init runs before ProcessQuery, which adds the Query's conditions, sort keys and
			// groupings to cmd using the DatabaseEvent column mapping.
			processor.Init(cmd);
			processor.ProcessQuery(cmd, q);
			// A null DataSet, or one without tables, is skipped, and the collection stays empty.
			DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow dr in ds.Tables[0].Rows)
					{
						// Each row becomes an entity that has only its id, a ParentID of 0 and no
						// parent set.
						collection.Add(new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture)));
					}
				}
				// The DataSet is disposed once its rows have been copied out.
				ds.Dispose();
			}
			return collection.Count == 0 ? new HierarchicalBaseEntityCollection() : collection;
		}

		public override DatabaseEventCollection Select(Query q, int count)
		{
			DatabaseEventCollection collection = new DatabaseEventCollection();
			SearchCommand cmd = Database.GetSearchCommand("[DatabaseEvent]", Mode.Normal, Database);
			cmd.Count = count;
			QueryProcessor processor = GetClauseProcessor();
			processor.Init(cmd);
			processor.ProcessQuery(cmd, q);
			DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					collection = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}
			return collection.Count == 0 ? new DatabaseEventCollection() : collection;
		}

		/// <summary>
		/// An empty id list returns at once, because "IN()" is not valid SQL. The table has no
		/// deleted column, so the deleted argument does not change the query.
		/// </summary>
		public override DatabaseEventCollection Select(IntCollection ids, bool deleted)
		{
			if (ids.Count == 0)
			{
				return new DatabaseEventCollection();
			}
			DatabaseEventCollection collection = new DatabaseEventCollection();
			// Selects every column of the matching rows, with no row limit.
			DataSet ds = Database.ExecuteSql("SELECT [DatabaseEvent].*\r\nFROM [DatabaseEvent]\r\nWHERE id IN(" + ids.ToString() + ");\r\n");
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					collection = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}
			return collection.Count == 0 ? new DatabaseEventCollection() : collection;
		}

		public override void TruncateTable()
		{
			// Deletes every row in one statement that runs here, while DeleteCommand only returns
			// SQL text.
			Database.ExecuteNonQuerySql("DELETE FROM [DatabaseEvent]");
		}

		/// <summary>
		/// Each field is set only when its column is in the row's table, so a select of fewer
		/// columns leaves the other fields as they were.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			DatabaseEvent actualItem = (DatabaseEvent)entity;
			// A missing id column or a NULL id gives 0.
			entity.ID = dr.Table.Columns.Contains("id") ? ((dr["id"] != DBNull.Value) ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;
			object value;
			if (dr.Table.Columns.Contains("guid"))
			{
				value = dr["guid"];
				// Text columns lose only trailing spaces, e.g. "ABC  " becomes "ABC", and NULL
				// becomes null.
				actualItem.Guid = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("timestamp"))
			{
				value = dr["timestamp"];
				// The value read is wrapped as it is, with no DateTimeKind set.
				actualItem.Timestamp = value != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)value) : null;
			}
			if (dr.Table.Columns.Contains("eventcode"))
			{
				value = dr["eventcode"];
				actualItem.EventCode = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("eventdata"))
			{
				value = dr["eventdata"];
				actualItem.EventData = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("cnt"))
			{
				// The cnt column is present for grouped queries and becomes GroupCount.
				actualItem.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}
			return entity;
		}

		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			// The Keys and Values of one dictionary enumerate in the same order, so each column
			// lines up with its value, e.g. "INSERT INTO [DatabaseEvent]
			// ([id],[guid],[timestamp],[eventcode],[eventdata]) VALUES (5,...);".
			Dictionary<string, string> values = InsertUpdateValues((DatabaseEvent)item, true, keepCM);
			return "INSERT INTO [DatabaseEvent] (" + string.Join(",", values.Keys) + ") VALUES (" + string.Join(",", values.Values) + ");";
		}

		/// <summary>
		/// The insert and keepCM arguments do not change the result.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(DatabaseEvent actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> v = new Dictionary<string, string>();
			// The id is written explicitly, so it must be assigned before the command is built.
			v.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			v.Add("[guid]", Database.EscapeString(actualItem.Guid));
			// The timestamp is the current UTC time when the command is built, not the entity's
			// Timestamp, for inserts and updates alike.
			v.Add("[timestamp]", Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
			v.Add("[eventcode]", Database.EscapeString(actualItem.EventCode));
			v.Add("[eventdata]", Database.EscapeString(actualItem.EventData));
			return v;
		}

		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder("UPDATE [DatabaseEvent] SET ");
			bool first = true;
			foreach (KeyValuePair<string, string> p in InsertUpdateValues((DatabaseEvent)item, false, keepCM))
			{
				// The first flag keeps the comma off the first pair, giving e.g. "SET [id] =
				// 7,[guid] = ...", so the id column is set to its own value.
				sb.Append((first ? "" : ",") + p.Key + " = " + p.Value);
				first = false;
			}
			sb.Append(" WHERE id=" + item.ID.ToString(CultureInfo.InvariantCulture) + ";\r\n");
			return sb.ToString();
		}

		internal override string DeleteCommand(IntCollection ids)
		{
			// The rows are removed outright, not flagged.
			return "DELETE FROM [DatabaseEvent] WHERE id IN (" + ids.ToString() + ");\r\n";
		}

		internal override string UndeleteCommand(IntCollection ids)
		{
			return "Update [DatabaseEvent] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n";
		}

		internal override string PurgeCommand()
		{
			return "DELETE FROM [DatabaseEvent] WHERE deleted=1;\r\n";
		}

		protected override QueryProcessor GetClauseProcessor()
		{
			// Each call gives both query selects a new processor instance.
			return new DatabaseEventQueryProcessorSQL();
		}
	}

	/// <summary>
	/// Maps DatabaseEvent clause, order and group entities to [DatabaseEvent] columns; other
	/// entities go to the base QueryProcessor.
	/// </summary>
	internal class DatabaseEventQueryProcessorSQL : QueryProcessor
	{
		/// <summary>
		/// Null is the signal that each Process method checks before it defers to the base
		/// QueryProcessor.
		/// </summary>
		private static string Column(ClauseEntity entity)
		{
			switch (entity)
			{
				case ClauseEntity.ID: return "[DatabaseEvent].id";
				case ClauseEntity.Guid: return "[DatabaseEvent].[guid]";
				case ClauseEntity.Timestamp: return "[DatabaseEvent].[timestamp]";
				case ClauseEntity.EventCode: return "[DatabaseEvent].[eventcode]";
				case ClauseEntity.EventData: return "[DatabaseEvent].[eventdata]";
				default: return null;
			}
		}

		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			string column = Column(clause.Entity);
			if (column == null) return base.ProcessClauseEntity(clause, batchCmd);
			// Only id is numeric; the timestamp is compared as text, like the SQLite version.
			return new WhereClause(column, clause.MatchType, clause.Value, clause.Entity != ClauseEntity.ID).ToString();
		}

		protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
		{
			string column = Column(item.Entity);
			// Descending appends DESC, and any other direction leaves the SQL default, which is
			// ascending.
			if (column == null) base.ProcessOrderEntity(item, batchCmd);
			else batchCmd.OrderFields.Add(column + (item.SortingOrder == Direction.Descending ? " DESC" : ""));
		}

		protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
		{
			string column = Column(item.Entity);
			if (column == null) base.ProcessGroupByEntity(item, batchCmd);
			else batchCmd.GroupFields.Add(column);
		}
	}
}
