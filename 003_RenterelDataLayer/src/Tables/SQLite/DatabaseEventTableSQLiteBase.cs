/*
 * Maps the DatabaseEvent table between SQLite rows and DatabaseEvent entities. Query-based selects
 * build a SearchCommand and let a fresh DatabaseEventQueryProcessorSQLite add the where, order and
 * group parts. They then run the generated SQL and turn the first result table into entities.
 * Id-list selects and the write commands are assembled as SQL text directly, with insert and
 * update sharing one column-to-value dictionary from InsertUpdateValues. AllocateRows reserves
 * blocks of ids through a counter row per table in [keys], checking the target table for ids
 * already inside that range.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections.Generic;
using System.Data;

using MelriNor;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

using Renterel.DataLayer.Tables.SQLite;

namespace Renterel.DataLayer.Tables.SQLite
{
	public abstract class DatabaseEventTableSQLiteBase : DatabaseEventTable
	{
		protected DatabaseEventTableSQLiteBase(Administratie database)
			: base(database) { }

		#region SelectAllRaw
		public override RawTable SelectAllRaw()
		{
			return SelectAllRaw("DatabaseEvent");
		}
		#endregion

		#region Select
		/// <summary>
		/// Selects only the id column, so each returned entity carries just its ID; a null DataSet
		/// or no rows gives an empty collection.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection collection = new HierarchicalBaseEntityCollection();
			
			SearchCommand cmd = Database.GetSearchCommand("[DatabaseEvent]", Mode.Normal, Database);
			
			cmd.Count = count;

			QueryProcessor processor = GetClauseProcessor();
			cmd.SelectFields.Add("[DatabaseEvent].id");

			// Init runs on the command before ProcessQuery applies the query, the same order used
			// in the full Select below.
			processor.Init(cmd);
			processor.ProcessQuery(cmd, q);

			DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
			if(ds != null)
			{
				if((ds.Tables.Count > 0) && (ds.Tables.Count > 0))
				{
					foreach(DataRow dr in ds.Tables[0].Rows)
					{
						HierarchicalBaseEntity hbe = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
						collection.Add(hbe);
					}//end foreach;
				}//end if;

				ds.Dispose();
			}//end if;

			if(collection.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
			}
			else
			{
				return collection;
			}//end if;
		}//end Select;

		
		/// <summary>
		/// No select fields are added here, so the columns come from whatever GenerateSql produces
		/// by default.
		/// </summary>
		public override DatabaseEventCollection Select(Query q, int count)
		{
			DatabaseEventCollection collection = new DatabaseEventCollection();
			
			SearchCommand cmd = Database.GetSearchCommand("[DatabaseEvent]", Mode.Normal, Database);
			
			cmd.Count = count;
			
			QueryProcessor processor = GetClauseProcessor();
			
			processor.Init(cmd);
			processor.ProcessQuery(cmd, q);

			DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
			if(ds != null)
			{
				if(ds.Tables.Count > 0)
				{
					collection = DataTableToCollection(ds.Tables[0]);
				}//end if;

				ds.Dispose();
			}//end if;

			if(collection.Count == 0)
			{
				return new DatabaseEventCollection();
			}
			else
			{
				return collection;
			}//end if;
		}//end Select;

		
		public override DatabaseEventCollection Select(IntCollection ids, bool deleted)
		{
			// An empty id list returns at once without running any SQL.
			if(ids.Count == 0)
			{
				return new DatabaseEventCollection();
			}//end if;

			DatabaseEventCollection collection = new DatabaseEventCollection();
			
			StringBuilder cmd = new StringBuilder();
			cmd.Append("SELECT [DatabaseEvent].*\r\n");
			cmd.Append("FROM [DatabaseEvent]\r\n");
			// The text of ids.ToString() is placed directly inside the IN list.
			cmd.Append("WHERE id IN(" + ids.ToString() + ")");

			cmd.Append(";\r\n");

			DataSet ds = Database.ExecuteSql(cmd.ToString());
			if(ds != null)
			{
				if((ds.Tables.Count > 0) && (ds.Tables.Count > 0))
				{
					collection = DataTableToCollection(ds.Tables[0]);
				}//end if;

				ds.Dispose();
			}//end if;

			if(collection.Count == 0)
			{
				return new DatabaseEventCollection();
			}
			else
			{
				return collection;
			}//end if;
		}//end Select;
	
		/// <summary>
		/// Converts only dt1, through the single-table overload.
		/// </summary>
		internal DatabaseEventCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}//end DataTableToCollection;
		#endregion

		#region Delete
		/// <summary>
		/// Removes every DatabaseEvent row but leaves its [keys] counter, so AllocateRows keeps
		/// handing out ids above the last allocated value.
		/// </summary>
		public override void TruncateTable()
		{
			Database.ExecuteNonQuerySql("DELETE FROM [DatabaseEvent]");
		}//end TruncateTable;
		#endregion

		#region Entity
		/// <summary>
		/// Each column is read only if the result contains it, so partial selects such as
		/// SelectID's id-only result fill just the fields present. DBNull gives 0 for the ID and
		/// null for the other fields, and strings lose trailing spaces.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			DatabaseEvent actualItem = (DatabaseEvent)entity;
			entity.ID = dr.Table.Columns.Contains("id") ? ((dr["id"] != DBNull.Value) ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;

			object value;
			
			if(dr.Table.Columns.Contains("guid"))
			{
				value = dr["guid"];
				actualItem.Guid = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}//end if;
			
			if(dr.Table.Columns.Contains("timestamp"))
			{
				value = dr["timestamp"];
				// The cast requires the column value to already be a System.DateTime.
				actualItem.Timestamp = value != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)value) : null;
			}//end if;
			
			if(dr.Table.Columns.Contains("eventcode"))
			{
				value = dr["eventcode"];
				actualItem.EventCode = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}//end if;
			
			if(dr.Table.Columns.Contains("eventdata"))
			{
				value = dr["eventdata"];
				actualItem.EventData = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}//end if;

			// cnt is present only in grouped results and fills GroupCount.
			if(dr.Table.Columns.Contains("cnt"))
			{
				actualItem.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}//end if;
			
			return entity;
		}//end GetEntity;
		#endregion

		#region InsertCommand

		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			DatabaseEvent actualItem = (DatabaseEvent)item;
			sb.Append("INSERT INTO [DatabaseEvent] (");
			
			// Both passes below walk the same unmodified dictionary, so column names and values
			// line up by position, for example "INSERT INTO [DatabaseEvent]
			// ([id],[guid],[timestamp],[eventcode],[eventdata]) VALUES (...)".
			Dictionary<string, string> iuValues = InsertUpdateValues(actualItem, true, keepCM);
	
			bool first = true;
			foreach(KeyValuePair<string, string> p in iuValues)
			{
				if(first)
				{
					sb.Append(p.Key);
					first = false;
				}
				else
				{
					sb.Append("," + p.Key);
				}//end if;
			}//end foreach;
		
			sb.Append(") VALUES (");

			first = true;
			foreach(KeyValuePair<string, string> p in iuValues)
			{
				if(first)
				{
					sb.Append(p.Value);
					first = false;
				}
				else
				{
					sb.Append("," + p.Value);
				}//end if;
			}//end foreach;


			sb.Append(");");
			
			return sb.ToString();
		}//end InsertCommand;

			
		protected override Dictionary<string, string> InsertUpdateValues(DatabaseEvent actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> v = new Dictionary<string, string>();
			
			// The id is written too, so an update sets [id] to its own value.
			v.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			v.Add("[guid]", Renterel.DataLayer.Database.EscapeString(actualItem.Guid));
			// The stored timestamp is the current UTC time when the command is built, not the
			// entity's Timestamp, so every update replaces the earlier time.
			v.Add("[timestamp]", Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
			v.Add("[eventcode]", Renterel.DataLayer.Database.EscapeString(actualItem.EventCode));
			v.Add("[eventdata]", Renterel.DataLayer.Database.EscapeString(actualItem.EventData));


			return v;
		}//end InsertUpdateValues;
		#endregion

		#region Update

		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			DatabaseEvent actualItem = (DatabaseEvent)item;
			
			sb.Append("UPDATE [DatabaseEvent] SET ");

			Dictionary<string, string> iuValues = InsertUpdateValues(actualItem, false, keepCM);

			bool first = true;
			foreach(KeyValuePair<string, string> p in iuValues)
			{
				if(first)
				{
					sb.Append(p.Key + " = " + p.Value);
					first = false;
				}
				else
				{
					sb.Append("," + p.Key + " = " + p.Value);
				}//end if;
			}//end foreach;


			sb.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			
			return sb.ToString();
		}//end UpdateCommand;

		#endregion

		#region Remove

		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [DatabaseEvent] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sb.ToString();
		}//end DeleteCommand;

		
		/// <summary>
		/// The deleted=1 condition makes a repeated undelete change no rows; FlagDeleteCommand
		/// mirrors this with deleted=0.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [DatabaseEvent] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sb.ToString();
		}//end UndeleteCommand;

		
		/// <summary>
		/// Permanently removes the rows that FlagDeleteCommand marked, unlike DeleteCommand, which
		/// removes rows by id immediately.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [DatabaseEvent] WHERE deleted=1;\r\n");
			return sb.ToString();
		}//end PurgeCommand;

		
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [DatabaseEvent] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sb.ToString();
		}//end FlagDeleteCommand;

		#endregion

		#region Query
		/// <summary>
		/// A new processor is created on each call, so no processor state carries over between
		/// queries.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor()
		{
			return new DatabaseEventQueryProcessorSQLite();
		}//end GetClauseProcessor;
		#endregion

		#region AllocateRows
		/// <summary>
		/// Returns the first id of a block of rowsToAllocate consecutive ids, or 0 when none are
		/// asked for. For example, with lastvalue 10 and a request for 3, ids 11 to 13 are checked;
		/// if they are free, lastvalue becomes 13 and the method returns 11.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			if(rowsToAllocate == 0)
			{
				return 0;
			}//end if;
			int currentValue = 0;
			object value = null;
			// Brackets the table name with any "]" doubled, so the name stays one identifier; null
			// becomes "[]".
			string quotedTableName = "[" + (tableName ?? "").Replace("]", "]]") + "]";

			value = Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
			if(value == null)
			{
				//Key not found, add a new one
				Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)");
				currentValue = 0;
			}
			else
			{
				currentValue = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}//end if;
			
			int newValue = currentValue + rowsToAllocate;

			int check = 0;

			// Counts existing rows whose id falls in the range about to be handed out, from
			// currentValue+1 to newValue.
			value = Database.ExecuteScalarSql("SELECT COUNT(*) FROM " + quotedTableName + " WHERE id>" + currentValue.ToString() + " AND id <=" + newValue.ToString());
			if(value != null)
			{
				check = Convert.ToInt32(value, CultureInfo.InvariantCulture);
			}//end if;

			// When the range is taken, allocation restarts above the highest id. For example, if
			// id 12 exists and MAX(id) is 40, lastvalue becomes 43 and 41 is returned.
			if(check > 0)
			{
				//Verwarring, zet currentvalue naar max id in tabel
				value = Database.ExecuteScalarSql("SELECT MAX(id) FROM " + quotedTableName);
				if(value != null)
				{
					currentValue = Convert.ToInt32(value, CultureInfo.InvariantCulture);
				}//end if;
			}//end if;

			// This uses the possibly raised currentValue rather than newValue, so the stored
			// counter covers the block actually returned.
			Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (currentValue + rowsToAllocate).ToString() + " WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));

			currentValue++;

			return currentValue;
		}//end AllocateRows;
		#endregion
	}//end class DatabaseEventTableSQLiteBase
}//end namespace Renterel.DataLayer.Tables.SQLite
