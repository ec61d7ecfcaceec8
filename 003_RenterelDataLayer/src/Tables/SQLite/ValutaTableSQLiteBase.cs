/*
 * Maps Valuta entities to an SQLite table named Valuta with code3, code1, description and a
 * numeric deleted flag. Searches obtain a SearchCommand and let ValutaQueryProcessorSQLite turn
 * the Query into where, order and group fields. The SQL is then run and the first result table is
 * converted to a collection. InsertUpdateValues gives one column-to-literal map laid out by both
 * InsertCommand and UpdateCommand, and deletion is split into flag, unflag, purge and hard-delete
 * commands on the deleted column. AllocateRows reserves id blocks through a per-table counter in
 * the keys table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using CommonTypes;

namespace Renterel.DataLayer.Tables.SQLite
{
	public abstract class ValutaTableSQLiteBase : ValutaTable
	{	
		protected ValutaTableSQLiteBase(Administratie database): base(database){}


		
		public override RawTable SelectAllRaw()
		{			
			return SelectAllRaw("Valuta");
		}		

		/// <summary>
		/// Id-only search: each row becomes a HierarchicalBaseEntity holding just its id, and count
		/// is handed to SearchCommand.Count.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection coll = new HierarchicalBaseEntityCollection();			
			SearchCommand cmd = this.Database.GetSearchCommand("[Valuta]",Mode.Normal, this.Database);
			cmd.Count = count;
			QueryProcessor p = GetClauseProcessor();
			cmd.SelectFields.Add("[Valuta].id");
			p.Init(cmd);			
			p.ProcessQuery(cmd, q);
		
			// A null DataSet or one without tables leaves the collection empty; the DataSet is
			// disposed once read.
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

			if(coll.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
			}
			return coll; 
		}				

		/// <summary>
		/// Full-row search with Init before ProcessQuery, as in SelectID; an empty result returns a
		/// fresh empty collection.
		/// </summary>
		public override ValutaCollection Select(Query q, int count)
		{
			ValutaCollection coll = new ValutaCollection();
			SearchCommand cmd = this.Database.GetSearchCommand("[Valuta]",Mode.Normal, this.Database);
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
				return new ValutaCollection();
			}
			return coll; 
		}		
		

		/// <summary>
		/// Loads rows by id, returning at once on an empty list so no empty "IN()" is generated.
		/// </summary>
		public override ValutaCollection Select(IntCollection ids, bool deleted)
		{
			if(ids.Count == 0)
			{
				return new ValutaCollection();
			}
			
			ValutaCollection coll = new ValutaCollection();
			StringBuilder sql = new StringBuilder();

			
		{
			sql.Append("SELECT [Valuta].*\r\n");
		}
			
		{
			sql.Append("FROM [Valuta]\r\n");
		}
			
		{
			sql.Append("WHERE id IN(" + ids.ToString() + ")");
		}
			
		// With deleted false only unflagged rows come back. Example: the statement ends "WHERE id
		// IN(<ids>) AND deleted = 0;". With deleted true, flagged rows are included as well.
		if(!deleted)
		{
			sql.Append(" AND deleted = 0");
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
				return new ValutaCollection();
			}

			return coll; 
		}

		/// <summary>
		/// dt2 is not read; only the first table is converted.
		/// </summary>
		internal ValutaCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		/// <summary>
		/// SQLite has no TRUNCATE, so DELETE empties the table; the keys counter keeps its value
		/// for AllocateRows.
		/// </summary>
		public override void TruncateTable()
		{
			Database.ExecuteNonQuerySql("DELETE FROM [Valuta]");
		}
		
		/// <summary>
		/// Fills a Valuta from one row, mapping only the columns the row contains so id-only or
		/// grouped results can be read; absent columns keep the entity's current values, while ID
		/// falls back to 0.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			Valuta ent = (Valuta)entity; 

			entity.ID = dr.Table.Columns.Contains("id") ?  dr["id"]!= System.DBNull.Value ? Convert.ToInt32(dr["id"],CultureInfo.InvariantCulture) : 0 : 0;
			
			object o;
			
			if(dr.Table.Columns.Contains("code3"))
			{
				o = dr["code3"];
				// Trailing spaces are trimmed, and NULL becomes null.
				ent.Code3 = (o!= System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
				
			if(dr.Table.Columns.Contains("code1"))
			{
				o = dr["code1"];
				ent.Code1 = (o!= System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
				
			if(dr.Table.Columns.Contains("description"))
			{
				o = dr["description"];
				ent.Description = (o!= System.DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
			}
				
			if(dr.Table.Columns.Contains("deleted"))
			{
				o = dr["deleted"];
				// A NULL deleted value reads as 0, the value the flag commands treat as not
				// deleted.
				ent.Deleted = (o!= System.DBNull.Value ? Convert.ToInt32(o,CultureInfo.InvariantCulture) : 0);
			}
			
			// Grouped results carry a cnt column, copied to GroupCount.
			if(dr .Table.Columns.Contains("cnt"))
			{	
				((BaseEntity)ent).GroupCount = Convert.ToInt32(dr["cnt"],CultureInfo.InvariantCulture);
			}
			return entity;
		}	

		/// <summary>
		/// Builds the INSERT; both loops enumerate the same unchanged dictionary, so column n pairs
		/// with value n.
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Valuta ent = (Valuta)item; 
		
			
			sb.Append("INSERT INTO [Valuta] (");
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
		protected override Dictionary<string, string> InsertUpdateValues(Valuta actualItem, bool insert, bool keepCM)
		{
			// Five columns, id and deleted included; text goes through Database.EscapeString,
			// numbers use the invariant culture, and insert and keepCM are not read.
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[code3]", Database.EscapeString(actualItem.Code3));
			fields.Add("[code1]", Database.EscapeString(actualItem.Code1));
			fields.Add("[description]", Database.EscapeString(actualItem.Description));
			fields.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			return fields;
		}

		/// <summary>
		/// Rewrites every mapped column, id and deleted included, on the row whose id equals the
		/// entity's ID.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Valuta ent = (Valuta)item; 
			
			sb.Append("UPDATE [Valuta] SET ");
			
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
		/// Hard delete of the listed ids regardless of their flag.
		/// </summary>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [Valuta] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Clears the flag only on listed rows that are flagged.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [Valuta] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Permanently removes all flagged rows, whatever their id.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [Valuta] WHERE deleted=1;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// Sets the flag on listed rows not yet flagged; ValutaTableSQLite keeps this soft delete.
		/// </summary>
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Update [Valuta] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// A new processor for each call keeps searches independent.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor()
		{
			return new ValutaQueryProcessorSQLite();
		}		

		/// <summary>
		/// Reserves a block of ids and returns its first. Example: no keys row, 3 rows requested
		/// and an empty table inserts keys at 0, finds nothing in 1..3, stores 3 and returns 1. If
		/// the table already held id 2, MAX gives 2, keys becomes 5 and 3 is returned for the block
		/// 3..5.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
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

			// Closing brackets are doubled to keep the table name one quoted identifier.
			string quotedTable = (tableName ?? string.Empty).Replace("]", "]]");
			int conflictingCount = 0;
			o = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + quotedTable + "] WHERE id>" + result + " AND id <=" + nextVal );
			if(o != null)
			{
				conflictingCount = Convert.ToInt32(o,CultureInfo.InvariantCulture);
			}

			if(conflictingCount > 0)
			{
				o = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + quotedTable + "]");
				if(o != null)
				{
					result = Convert.ToInt32(o,CultureInfo.InvariantCulture);
				}
			}
			// keys stores the last id of the block; the increment turns the old last value into
			// the first new id.
			this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (result + rowsToAllocate) + " WHERE [tablename]=" +  Renterel.DataLayer.Database.EscapeString(tableName));
			result++;
			return result;
		}		
	}

	/// <summary>
	/// Query processor for Valuta; entities it does not list go to QueryProcessor.
	/// </summary>
	internal abstract class ValutaQueryProcessorSQLiteBase : QueryProcessor
	{
		
		/// <summary>
		/// id and deleted pass false as the last WhereClause argument, the code and description
		/// columns pass true.
		/// </summary>
		public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
		{
			switch (clause.Entity)
			{	
				case ClauseEntity.ID:
					return new WhereClause("[Valuta].id", clause.MatchType, clause.Value, false).ToString();
				
				case ClauseEntity.Code3:
					return new WhereClause("[Valuta].[code3]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.Code1:
					return new WhereClause("[Valuta].[code1]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.Description:
					return new WhereClause("[Valuta].[description]", clause.MatchType, clause.Value, true).ToString();
				
				case ClauseEntity.Deleted:
					return new WhereClause("[Valuta].[deleted]", clause.MatchType, clause.Value, false).ToString();
				default:
					return base.ProcessClauseEntity(clause, batchCmd);
			}
			
		}

		
		/// <summary>
		/// Code and description columns order with COLLATE NOCASE, while id and deleted do not.
		/// Example: Description ascending adds "[Valuta].[description] COLLATE NOCASE".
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
					batchCmd.OrderFields.Add("[Valuta].id" + orderString);
					break;
				}
				
				case ClauseEntity.Code3:
				{
					batchCmd.OrderFields.Add("[Valuta].[code3] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.Code1:
				{
					batchCmd.OrderFields.Add("[Valuta].[code1] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.Description:
				{
					batchCmd.OrderFields.Add("[Valuta].[description] COLLATE NOCASE" + orderString);
					break;
				}
				
				case ClauseEntity.Deleted:
				{
					batchCmd.OrderFields.Add("[Valuta].[deleted]" + orderString);
					break;
				}
				default:
					base.ProcessOrderEntity(item, batchCmd);
				break;
			}
		}
		
		/// <summary>
		/// Group fields are the bare columns, without ordering's collation.
		/// </summary>
		protected override void ProcessGroupByEntity(GroupBy item , SearchCommand batchCmd)
		{
			switch (item.Entity)
			{
				case ClauseEntity.ID:
				{
					batchCmd.GroupFields.Add("[Valuta].id");
					break;
				}
				
				case ClauseEntity.Code3:
				{
					batchCmd.GroupFields.Add("[Valuta].[code3]");
					break;
				}
				
				case ClauseEntity.Code1:
				{
					batchCmd.GroupFields.Add("[Valuta].[code1]");
					break;
				}
				
				case ClauseEntity.Description:
				{
					batchCmd.GroupFields.Add("[Valuta].[description]");
					break;
				}
				
				case ClauseEntity.Deleted:
				{
					batchCmd.GroupFields.Add("[Valuta].[deleted]");
					break;
				}
				default:
					base.ProcessGroupByEntity(item, batchCmd);
				break;
			}
		}
	}
}
