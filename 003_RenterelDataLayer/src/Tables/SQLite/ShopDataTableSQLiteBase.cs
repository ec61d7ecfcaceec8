/*
 * Maps ShopData entities to and from an SQLite table named ShopData and generates the SQL text for
 * its writes. Searches obtain a SearchCommand from the database and let a
 * ShopDataQueryProcessorSQLite from GetClauseProcessor turn the Query into where, order and group
 * fields. The generated SQL is then executed, and the first result table is converted with
 * DataTableToCollection, while GetEntity fills one entity from one row. Writes go the other way:
 * InsertUpdateValues produces one column-to-literal map that both InsertCommand and UpdateCommand
 * lay out. AllocateRows hands out blocks of ids by keeping a per-table counter in a keys table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using MelriNor.Xml;
using DateTime = System.DateTime;


namespace Renterel.DataLayer.Tables.SQLite
{
	/// <summary>
	/// Abstract so a concrete subclass can replace single commands, as ShopDataTableSQLite does for
	/// FlagDeleteCommand.
	/// </summary>
	public abstract class ShopDataTableSQLiteBase : ShopDataTable
	{	
		protected ShopDataTableSQLiteBase(Administratie database): base(database){}


		
		/// <summary>
		/// Delegates to the SelectAllRaw overload that takes a table name.
		/// </summary>
		public override RawTable SelectAllRaw()
		{			
			return SelectAllRaw("ShopData");
		}		

		/// <summary>
		/// Id-only search: the command selects [ShopData].id and each row becomes a
		/// HierarchicalBaseEntity built from that id alone, so no other column is mapped; count is
		/// handed to SearchCommand.Count.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection coll = new HierarchicalBaseEntityCollection();			
			SearchCommand cmd = this.Database.GetSearchCommand("[ShopData]",Mode.Normal, this.Database);
			cmd.Count = count;
			QueryProcessor p = GetClauseProcessor();
			// The id field is added before the processor is initialised and the query applied, and
			// Init precedes ProcessQuery in each query method here.
			cmd.SelectFields.Add("[ShopData].id");
			p.Init(cmd);			
			p.ProcessQuery(cmd, q);
		
			// A null DataSet or one without tables leaves the collection empty; the DataSet is
			// disposed once its rows have been read.
			DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
			if(ds != null)
			{				
				if(ds.Tables.Count > 0 )
				{
					if( ds.Tables.Count > 0 )
					{					
						foreach(DataRow row in ds.Tables[0].Rows)
						{
							HierarchicalBaseEntity ent = new HierarchicalBaseEntity( Convert.ToInt32(row["id"],CultureInfo.InvariantCulture));																		
							coll.Add(ent);
						}
					}
				}
				ds.Dispose();
			}

			// When nothing matched, a fresh empty collection is returned instead of coll.
			if(coll.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
			}
			return coll; 
		}				

		/// <summary>
		/// Full-row search through the same pipeline as SelectID but with no explicit select field,
		/// so the first result table is converted with DataTableToCollection.
		/// </summary>
		public override ShopDataCollection Select(Query q, int count)
		{
			ShopDataCollection coll = new ShopDataCollection();
			SearchCommand cmd = this.Database.GetSearchCommand("[ShopData]",Mode.Normal, this.Database);
			cmd.Count = count;
			QueryProcessor p = GetClauseProcessor();
			p.Init(cmd);			
			p.ProcessQuery(cmd, q);			
			DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
			if(ds != null)
			{				
				if(ds.Tables.Count > 0 )
				{
					coll = DataTableToCollection(ds.Tables[0]);					
				}
				ds.Dispose();
			}

			if(coll.Count == 0)
			{
				return new ShopDataCollection();
			}
			return coll; 
		}		
		

		/// <summary>
		/// Loads rows by id; an empty list returns at once with no SQL run, which also keeps an
		/// empty "IN()" out of the statement. ids.ToString() supplies the IN list, and the deleted
		/// argument is not part of this query.
		/// </summary>
		public override ShopDataCollection Select(IntCollection ids, bool deleted)
		{
			if(ids.Count == 0)
			{
				return new ShopDataCollection();
			}
			
			ShopDataCollection coll = new ShopDataCollection();
			StringBuilder sql = new StringBuilder();

			
		{
			sql.Append("SELECT [ShopData].*\r\n");
		}
			
		{
			sql.Append("FROM [ShopData]\r\n");
		}
			
		{
			sql.Append("WHERE id IN(" + ids.ToString() + ")");
		}
			
		{
			sql.Append(";\r\n");
		}
			
			
			DataSet ds = Database.ExecuteSql(sql.ToString());
			if(ds != null)
			{				
				if(ds.Tables.Count > 0 )
				{
					if( ds.Tables.Count > 0 )
					{
						coll = DataTableToCollection(ds.Tables[0]);
					}
				}
				ds.Dispose();
			}

			if(coll.Count == 0)
			{
				return new ShopDataCollection();
			}

			return coll; 
		}

		/// <summary>
		/// The second table is not read; the result comes from the first table alone.
		/// </summary>
		internal ShopDataCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		/// <summary>
		/// SQLite has no TRUNCATE statement, so a DELETE without WHERE empties the table; the keys
		/// counter used by AllocateRows is not reset, so later allocations continue from the stored
		/// value.
		/// </summary>
		public override void TruncateTable()
		{
			Database.ExecuteNonQuerySql("DELETE FROM [ShopData]");
		}
		
		/// <summary>
		/// Fills the given ShopData from one row, checking each column with Contains so rows from a
		/// partial select, such as the id-only result of SelectID, still map without error; absent
		/// columns leave a property as it was, except ID, which falls back to 0.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			ShopData ent = (ShopData)entity; 

			// ID becomes 0 both when the column is absent and when it holds NULL.
			entity.ID = dr.Table.Columns.Contains("id") ?  dr["id"]!= System.DBNull.Value ? Convert.ToInt32(dr["id"],CultureInfo.InvariantCulture) : 0 : 0;
			
			object o;
			
			if(dr.Table.Columns.Contains("cboid"))
			{
				o = dr["cboid"];
				// Text columns lose trailing spaces, and NULL becomes null.
				ent.CBoID = (o!= System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
				
			if(dr.Table.Columns.Contains("newcboid"))
			{
				o = dr["newcboid"];
				ent.NewCBoID = (o!= System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
				
			if(dr.Table.Columns.Contains("debcode"))
			{
				o = dr["debcode"];
				ent.DebCode = (o!= System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
				
			if(dr.Table.Columns.Contains("data"))
			{
				o = dr["data"];
				// A non-NULL data value is wrapped in a new Document that also receives the
				// current Data; NULL keeps the current Data untouched.
				ent.Data = (o!= System.DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()),ent.Data) : ent.Data);
			}
				
			if(dr.Table.Columns.Contains("status"))
			{
				o = dr["status"];
				// A NULL status reads as 0.
				ent.Status = (o!= System.DBNull.Value ? Convert.ToInt32(o,CultureInfo.InvariantCulture) : 0);
			}
				
			if(dr.Table.Columns.Contains("table"))
			{
				o = dr["table"];
				ent.Table = (o!= System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
				
			if(dr.Table.Columns.Contains("date"))
			{
				o = dr["date"];
				// A NULL date is replaced by the current UTC time, so this path always leaves a
				// date set.
				ent.Date = (o!= System.DBNull.Value ? (DateTime)o : DateTime.UtcNow);
			}
			 
			// Grouped results carry a cnt column, whose value goes to GroupCount.
			if(dr .Table.Columns.Contains("cnt"))
			{	
				((BaseEntity)ent).GroupCount = Convert.ToInt32(dr["cnt"],CultureInfo.InvariantCulture);
			}
			return entity;
		}	

		/// <summary>
		/// Builds "INSERT INTO [ShopData] (cols) VALUES (vals);". Both loops enumerate the same
		/// unchanged dictionary, so the nth column name lines up with the nth value, and a comma
		/// precedes every entry but the first; keepCM only passes through to InsertUpdateValues.
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			ShopData ent = (ShopData)item; 
		
			
			sb.Append("INSERT INTO [ShopData] (");
			Dictionary<string, string> fields = InsertUpdateValues(ent, true, keepCM);
			bool first = true;
			foreach(KeyValuePair<string, string> pair in fields)
			{
				if(first)
				{
					sb.Append(pair.Key);
					first = false;
				}
				else
				{
					sb.Append("," + pair.Key);
				}
			}
			sb.Append(") VALUES (");

			first = true;
			foreach(KeyValuePair<string, string> pair in fields)
			{
				if(first)
				{
					sb.Append(pair.Value);
					first = false;
				}
				else
				{
					sb.Append("," + pair.Value);
				}
			}
			sb.Append(");");
			return sb.ToString();
		}		

		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or
		/// modified columns.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(ShopData actualItem, bool insert, bool keepCM)
		{
			// Values are ready-made SQL literals: numbers use the invariant culture and text goes
			// through Database.EscapeString. insert and keepCM are not read, so INSERT and UPDATE
			// get the same eight columns, including [id].
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[cboid]", Database.EscapeString(actualItem.CBoID));
			fields.Add("[newcboid]", Database.EscapeString(actualItem.NewCBoID));
			fields.Add("[debcode]", Database.EscapeString(actualItem.DebCode));
			// Data is stored as the document's OuterXml, so Data must not be null when a command
			// is built.
			fields.Add("[data]", Database.EscapeString(actualItem.Data.OuterXml));
			fields.Add("[status]", actualItem.Status.ToString(CultureInfo.InvariantCulture));
			fields.Add("[table]", Database.EscapeString(actualItem.Table));
			// A missing date is written as the bare literal null; otherwise the XML-format date
			// string is escaped, so [date] holds text.
			fields.Add("[date]", actualItem.Date == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Date.Value)));
			return fields;
		}

		/// <summary>
		/// Builds "UPDATE [ShopData] SET [id] = …,[cboid] = … WHERE id=&lt;ID&gt;;" from the same
		/// map as InsertCommand, so every mapped column, id included, is rewritten on the row
		/// matching the entity's current ID.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			ShopData ent = (ShopData)item; 
			
			sb.Append("UPDATE [ShopData] SET ");
			
			Dictionary<string, string> fields = InsertUpdateValues(ent, false, keepCM);
			bool first = true;
			foreach(KeyValuePair<string, string> pair in fields)
			{
				if(first)
				{
					sb.Append(pair.Key + " = " + pair.Value);
					first = false;
				}
				else
				{
					sb.Append("," + pair.Key + " = " + pair.Value);
				}
			}
			

			sb.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return sb.ToString();
		}	
		
		/// <summary>
		/// Hard delete of every listed id, whatever its flag; ids.ToString() supplies the IN list.
		/// </summary>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [ShopData] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Clears the Deleted flag only on listed rows that are currently flagged, leaving active
		/// rows untouched.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [ShopData] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Permanently removes every flagged row, regardless of id.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [ShopData] WHERE deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Soft delete: sets Deleted=1 on listed rows not yet flagged. ShopDataTableSQLite replaces
		/// this with DeleteCommand.
		/// </summary>
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [ShopData] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// A new processor is created for each call, so no clause state carries over between
		/// searches.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor()
		{
			return new ShopDataQueryProcessorSQLite();
		}		

		/// <summary>
		/// Reserves rowsToAllocate consecutive ids for tableName and returns the first. keys stores
		/// the last id handed out; a null scalar means no row exists yet, so one is inserted at 0.
		/// If existing rows already fall in the candidate range, the block restarts after MAX(id).
		/// Example: lastvalue 10 and 5 rows checks ids 11..15; with none present keys becomes 15
		/// and 11 is returned, but if the table holds ids up to 20, keys becomes 25 and 21 is
		/// returned.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// Zero rows returns 0 without reading or changing keys.
			if(rowsToAllocate == 0)
			{
				return 0;
			}

			int result = 0;
			object o = null;
			o = this.Database.ExecuteScalarSql( "SELECT lastvalue FROM [keys] WHERE [tablename]=" +  Renterel.DataLayer.Database.EscapeString(tableName) );
			if(o == null)
			{
				this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" +  Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)");
				result = 0;
			}
			else
			{
				result = Convert.ToInt32(o,CultureInfo.InvariantCulture);
			}

			int nextVal = result + rowsToAllocate;

			// Closing brackets are doubled so the name stays a single bracket-quoted identifier.
			string quotedTable = (tableName ?? string.Empty).Replace("]", "]]");
			int conflictingCount = 0;
			o = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + quotedTable + "] WHERE id>" + result + " AND id <=" + nextVal );
			if(o != null)
			{
				conflictingCount = Convert.ToInt32(o,CultureInfo.InvariantCulture);
			}

			if(conflictingCount > 0)
			{
				// conflictingCount above 0 means the table has rows, so MAX(id) is not NULL here.
				o = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + quotedTable + "]");
				if(o != null)
				{
					result = Convert.ToInt32(o,CultureInfo.InvariantCulture);
				}
			}
			// The stored value is the last id of the reserved block; result++ then turns the
			// previous last value into the first new id.
			this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (result + rowsToAllocate) + " WHERE [tablename]=" +  Renterel.DataLayer.Database.EscapeString(tableName));
			result++;
			return result;
		}		
	}

	/// <summary>
	/// Turns Query clauses, ordering and grouping on ShopData columns into SQL fragments on a
	/// SearchCommand; entities not listed fall through to QueryProcessor.
	/// </summary>
	internal abstract class ShopDataQueryProcessorSQLiteBase : QueryProcessor
	{
		
		/// <summary>
		/// Returns the where text for one clause; id and status pass false as the last WhereClause
		/// argument, the text-stored columns pass true.
		/// </summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{	
				case ClauseEntity.ID:
					return new WhereClause("[ShopData].id", clause.MatchType, clause.Value, false).ToString();
				
				case ClauseEntity.CBoID:
					return new WhereClause("[ShopData].[cboid]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.NewCBoID:
					return new WhereClause("[ShopData].[newcboid]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.DebCode:
					return new WhereClause("[ShopData].[debcode]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.Data:
					return new WhereClause("[ShopData].[data]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.Status:
					return new WhereClause("[ShopData].[status]", clause.MatchType, clause.Value, false).ToString();
				
				case ClauseEntity.Table:
					return new WhereClause("[ShopData].[table]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.Date:
					return new WhereClause("[ShopData].[date]", clause.MatchType, clause.Value, true).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
			
		}

		
		/// <summary>
		/// Adds one ORDER BY field. Text columns, [date] included, get COLLATE NOCASE, so SQLite
		/// orders them ignoring ASCII letter case, while id and status sort without it. Example:
		/// CBoID descending adds "[ShopData].[cboid] COLLATE NOCASE desc".
		/// </summary>
		protected override void ProcessOrderEntity(OrderBy item , SearchCommand batchCmd)
		{
			string orderString = "";
			if(item.SortingOrder == Direction.Descending)
			{
				orderString = " desc";
			}
			
			switch (item.Entity)
			{
				case ClauseEntity.ID:
				{
					batchCmd.OrderFields.Add("[ShopData].id" + orderString);
					break;
				}
				
				case ClauseEntity.CBoID:
				{
					batchCmd.OrderFields.Add("[ShopData].[cboid] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.NewCBoID:
				{
					batchCmd.OrderFields.Add("[ShopData].[newcboid] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.DebCode:
				{
					batchCmd.OrderFields.Add("[ShopData].[debcode] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.Data:
				{
					batchCmd.OrderFields.Add("[ShopData].[data] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.Status:
				{
					batchCmd.OrderFields.Add("[ShopData].[status]" + orderString);
					break;
				}
				
				case ClauseEntity.Table:
				{
					batchCmd.OrderFields.Add("[ShopData].[table] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.Date:
				{
					batchCmd.OrderFields.Add("[ShopData].[date] COLLATE NOCASE" + orderString);
					break;
				}
				default:
					base.ProcessOrderEntity(item, batchCmd);
				break;
			}
		}
		
		/// <summary>
		/// Adds the bare column for GROUP BY, without the COLLATE used for ordering; other entities
		/// go to the base.
		/// </summary>
		protected override void ProcessGroupByEntity(GroupBy item , SearchCommand batchCmd)
		{
			switch (item.Entity)
			{
				case ClauseEntity.ID:
				{
					batchCmd.GroupFields.Add("[ShopData].id");
					break;
				}
				
				case ClauseEntity.CBoID:
				{
					batchCmd.GroupFields.Add("[ShopData].[cboid]");
					break;
				}
				
				case ClauseEntity.NewCBoID:
				{
					batchCmd.GroupFields.Add("[ShopData].[newcboid]");
					break;
				}
				
				case ClauseEntity.DebCode:
				{
					batchCmd.GroupFields.Add("[ShopData].[debcode]");
					break;
				}
				
				case ClauseEntity.Data:
				{
					batchCmd.GroupFields.Add("[ShopData].[data]");
					break;
				}
				
				case ClauseEntity.Status:
				{
					batchCmd.GroupFields.Add("[ShopData].[status]");
					break;
				}
				
				case ClauseEntity.Table:
				{
					batchCmd.GroupFields.Add("[ShopData].[table]");
					break;
				}
				
				case ClauseEntity.Date:
				{
					batchCmd.GroupFields.Add("[ShopData].[date]");
					break;
				}
				default:
					base.ProcessGroupByEntity(item, batchCmd);
				break;
			}
		}
	}
}
