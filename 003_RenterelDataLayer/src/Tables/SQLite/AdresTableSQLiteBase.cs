namespace Renterel.DataLayer.Tables.SQLite
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Text;
	using System.Globalization;
	
	using CommonTypes.Clauses;
	using CommonTypes.Entities;
	
	using MelriNor;
	using MelriNor.Data;

	/// <summary>
	/// Description of the table adres.
	/// </summary>
	public abstract class AdresTableSQLiteBase : AdresTable
	{
		#region Init

		/// <summary>
		/// Initializes a new instance of the <see cref="AdresTableSQLiteBase" /> class.
		/// </summary>
        /// <param name="database">The administratie.</param>
		protected AdresTableSQLiteBase(Administratie database) :
			base(database)
		{
		}

		#endregion
		
		#region Db read functions

		/// <summary>
		/// Return the whole adres table with all properties as a <see cref="RawTable" />.
		/// </summary>
		/// <returns></returns>
		public override RawTable SelectAllRaw()
		{
			// Passes the literal table name to the shared raw reader, so every column of every
			// row, soft-deleted ones included, comes back.
			return SelectAllRaw("adres");
		}
		
		/// <summary>
		/// Get A list of objects (including its children) , matching the query.
		/// </summary>
		/// <param name="q">The query that filters the rows to retrieve.</param>
		/// <param name="count">The number of rows to retrieve.</param>
		/// <returns>A list of matching rows.</returns>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection tempCollection = new HierarchicalBaseEntityCollection();
			
			// Only the id column is added to the select list before the processor runs, so each
			// result row carries just enough to build a bare entity.
			SearchCommand batchCmd = this.Database.GetSearchCommand("[adres]", Mode.Normal, this.Database);
			// The processor may add filters, order, group fields and a count column on top of this
			// limit; the limit is applied by the search command itself.
			batchCmd.Count = count;
			
			QueryProcessor processor = this.GetClauseProcessor();
			batchCmd.SelectFields.Add("[adres].id");
			processor.Init(batchCmd);
			
			processor.ProcessQuery(batchCmd, q);
			
			DataSet ds = this.Database.ExecuteSql(batchCmd.GenerateSql());
			
			if (ds != null)
			{
				// Fill the entity with the data in the data table
				if (ds.Tables.Count > 0)
				{
					if (ds.Tables.Count > 0)
					{
						for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
						{
							DataRow dr = ds.Tables[0].Rows[i];
							// The id is converted with the invariant culture, so the row value
							// must be numeric; a null id would throw here rather than be skipped.
							HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
							tempCollection.Add(entity);
						}
					}
					
				}
				ds.Dispose();
			}
			
			// An empty result is returned as a fresh collection, so callers get an empty
			// collection and never null, even when the query failed and returned no data set.
			if (tempCollection.Count == 0)
			{
				return new HierarchicalBaseEntityCollection();
				
			}
			return tempCollection;
		}

		/// <summary>
		/// Get A list of objects (including its children) , matching the query.
		/// </summary>
		/// <param name="q">The query that filters the rows to retrieve.</param>
		/// <param name="count">The number of rows to retrieve.</param>
		/// <returns>A list of matching rows.</returns>
		public override AdresCollection Select(Query q, int count)
		{
			AdresCollection tempCollection = new AdresCollection();
			
			SearchCommand batchCmd = this.Database.GetSearchCommand("[adres]", Mode.Normal, this.Database);
			batchCmd.Count = count;
			
			QueryProcessor processor = this.GetClauseProcessor();
			
			processor.Init(batchCmd);
			
			processor.ProcessQuery(batchCmd, q);
			
			DataSet ds = this.Database.ExecuteSql(batchCmd.GenerateSql());
			
			if (ds != null)
			{
				// Fill the entity with the data in the data table
				if (ds.Tables.Count > 0)
				{
					// The whole first table is mapped at once; any further tables in the data set
					// are ignored.
					tempCollection = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}
			
			if (tempCollection.Count == 0)
			{
				return new AdresCollection();
				
			}
			return tempCollection;
		}
		
		/// <summary>
		/// Select adrees for specified identifiers.
		/// </summary>
		/// <param name="ids">The ids.</param>
		/// <param name="deleted">Whether rows marked as deleted are included.</param>
		/// <returns>The adres</returns>
		public override AdresCollection Select(IntCollection ids, bool deleted)
		{
			// Returns early for an empty id list, because "IN()" with nothing inside is not valid
			// SQL in SQLite.
			if (ids.Count == 0)
			{
				return new AdresCollection();
			}
			
			AdresCollection tempCollection = new AdresCollection();
			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT [adres].*\r\n");
			sql.Append("FROM [adres]\r\n");
			// The id list is written straight into the statement text, so it relies on the
			// collection's string form being a comma-separated list of integers.
			sql.Append("WHERE id IN(" + ids.ToString() + ")");
			if (!deleted)
			{
				// Without this filter soft-deleted rows, those with deleted = 1, are returned as
				// well.
				sql.Append(" AND deleted = 0");
			}
			sql.Append(";\r\n");
			
			DataSet ds = this.Database.ExecuteSql(sql.ToString());
			
			if (ds != null)
			{
				// Fill the entity with the data in the data table
				if (ds.Tables.Count > 0)
				{
					if (ds.Tables.Count > 0)
					{
						tempCollection = DataTableToCollection(ds.Tables[0]);
					}
				}
				ds.Dispose();
			}
			
			if (tempCollection.Count == 0)
			{
				return new AdresCollection();
				
			}
			return tempCollection;
		}

		internal AdresCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			// The second table is not read; only the first one is mapped to addresses.
			return this.DataTableToCollection(dt1);
		}

		#endregion
		
		#region Db write functions
		
		/// <summary>
		/// Delete all rows in table.
		/// </summary>
		public override void TruncateTable()
		{
			// Removes every row, soft-deleted or not, and leaves the keys table alone, so ids
			// handed out later continue from the last allocated value.
			this.Database.ExecuteNonQuerySql("DELETE FROM [adres]");
		}
		
		#endregion

		#region Commands

		/// <summary>
		/// Converts dataRow into adres entity of type BaseEntity.
		/// </summary>
		/// <param name="dr">The DataRow.</param>
		/// <param name="entity">The adres entity.</param>
		/// <returns>The BaseEntity.</returns>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			Adres adres = (Adres)entity;
			
			// A missing column or a null value both give id 0, so a partial row still produces an
			// entity instead of throwing.
			entity.ID = dr.Table.Columns.Contains("id") ? dr["id"] != System.DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture): 0 : 0;
			if (dr.Table.Columns.Contains("naam1"))
			{
				object value = dr["naam1"];
				// Only trailing spaces are trimmed, so values padded to a fixed width read back
				// without padding; a null column stays null rather than becoming an empty string.
				adres.Naam1 = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("naam2"))
			{
				object value = dr["naam2"];
				adres.Naam2 = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("adres"))
			{
				object value = dr["adres"];
				adres.Adres = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("postcode"))
			{
				object value = dr["postcode"];
				adres.Postcode = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("plaats"))
			{
				object value = dr["plaats"];
				adres.Plaats = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("staat"))
			{
				object value = dr["staat"];
				adres.Staat = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("land"))
			{
				object value = dr["land"];
				adres.Land = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("tel"))
			{
				object value = dr["tel"];
				adres.Tel = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("fax"))
			{
				object value = dr["fax"];
				adres.Fax = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("mail"))
			{
				object value = dr["mail"];
				adres.Mail = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("format"))
			{
				object value = dr["format"];
				adres.Format = value != DBNull.Value ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("deleted"))
			{
				object value = dr["deleted"];
				// Null maps to 0, so a row without a flag reads as not deleted.
				adres.Deleted = value != DBNull.Value ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
			}
			if (dr.Table.Columns.Contains("type"))
			{
				object value = dr["type"];
				adres.Type = value != DBNull.Value ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
			}
			if (dr.Table.Columns.Contains("modified"))
			{
				object value = dr["modified"];
				// The stored value is taken to be UTC; the cast throws if the provider hands back
				// anything other than a DateTime, such as a string.
				adres.Modified = value != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)value, System.DateTimeKind.Utc) : null;
			}
			if (dr.Table.Columns.Contains("created"))
			{
				object value = dr["created"];
				adres.Created = value != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)value, System.DateTimeKind.Utc) : null;
			}
			
			// The cnt column is present only in grouped queries and holds the number of rows in
			// each group.
			if (dr.Table.Columns.Contains("cnt"))
			{
				adres.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}
			
			return entity;
		}
		
		/// <summary>
		/// Generates an SQL statement for inserting an item.
		/// </summary>
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();
			Adres entity = (Adres)item;
			
			sql.Append("INSERT INTO [adres] (");
			
			// Both loops walk the same dictionary, so columns and values line up as long as it is
			// not changed in between.
			Dictionary<string, string> fieldValuePairs = this.InsertUpdateValues(entity, true, keepCM);
			bool firstpair = true;
			foreach (KeyValuePair<string, string> ss in fieldValuePairs)
			{
				if (firstpair)
				{
					sql.Append(ss.Key);
					firstpair = false;
				}
				else
				{
					sql.Append("," + ss.Key);
				}
			}
			
			sql.Append(") VALUES (");
			
			
			firstpair = true;
			foreach (KeyValuePair<string, string> ss in fieldValuePairs)
			{
				if (firstpair)
				{
					sql.Append(ss.Value);
					firstpair = false;
				}
				else
				{
					sql.Append("," + ss.Value);
				}
			}
			
			sql.Append(");");
			return sql.ToString();
		}
		
		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE. Created is written only on insert
		/// unless keepCM keeps the entity's own stamps.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(Adres actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			values.Add("[naam1]", Database.EscapeString(actualItem.Naam1));
			values.Add("[naam2]", Database.EscapeString(actualItem.Naam2));
			values.Add("[adres]", Database.EscapeString(actualItem.Adres));
			values.Add("[postcode]", Database.EscapeString(actualItem.Postcode));
			values.Add("[plaats]", Database.EscapeString(actualItem.Plaats));
			values.Add("[staat]", Database.EscapeString(actualItem.Staat));
			values.Add("[land]", Database.EscapeString(actualItem.Land));
			values.Add("[tel]", Database.EscapeString(actualItem.Tel));
			values.Add("[fax]", Database.EscapeString(actualItem.Fax));
			values.Add("[mail]", Database.EscapeString(actualItem.Mail));
			values.Add("[format]", Database.EscapeString(actualItem.Format));
			values.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			values.Add("[type]", actualItem.Type.ToString(CultureInfo.InvariantCulture));
			if (keepCM)
			{
				values.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
				values.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{
				if (insert)
				{
					values.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				values.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return values;
		}
		
		/// <summary>
		/// Generates an SQL statement used for updating an item.
		/// </summary>
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();
			Adres entity = (Adres)item;			
			sql.Append("UPDATE [adres] SET ");
			
			Dictionary<string, string> fieldValuePairs = this.InsertUpdateValues(entity, false, keepCM);
			bool firstpair = true;
			foreach (KeyValuePair<string, string> ss in fieldValuePairs)
			{
				if (firstpair)
				{
					sql.Append(ss.Key + " = " + ss.Value);
					firstpair = false;
				}
				else
				{
					sql.Append("," + ss.Key + " = " + ss.Value);
				}
			}
			
			// The row is matched by id alone and soft-deleted rows are updated too; an id that
			// matches nothing changes no rows and raises no error.
			sql.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
			return sql.ToString();
		}
		/// <summary>
		/// Generate delete sql for ids.
		/// </summary>
		/// <param name="ids">The ids</param>
		/// <returns></returns>
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// Removes the rows for good, whatever their deleted flag; an empty id collection
			// yields "IN ()", which SQLite rejects.
			sql.Append("DELETE FROM [adres] WHERE id IN (" + ids.ToString() + ");\r\n");
			return sql.ToString();
		}
		
		/// <summary>
		/// Generates an SQL statement for undeleting the specified rows marked as deleted.
		/// </summary>
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// "deleted=1" limits the change to flagged rows, so ids already live keep their
			// modified stamp.
			sql.Append("Update [adres] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
			return sql.ToString();
		}
		
		/// <summary>
		/// Generates an SQL statement for erasing all rows marked as deleted.
		/// </summary>
		internal override string PurgeCommand()
		{
			StringBuilder sql = new StringBuilder();
			// Removes for good every row flagged deleted, across the whole table and not only the
			// ids of this session.
			sql.Append("DELETE FROM [adres] WHERE deleted=1;\r\n");
			return sql.ToString();
		}

		/// <summary>
		/// Generates an SQL statement for marking an item as deleted.
		/// </summary>
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// "deleted=0" keeps already flagged rows from getting a new modified time.
			sql.Append("Update [adres] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
			return sql.ToString();
		}
		#endregion
		
		/// <summary>
		/// Creates the clause query processor for SQLite databases.
		/// </summary>
		/// <returns></returns>
		protected override QueryProcessor GetClauseProcessor()
		{
			return new AdresQueryProcessorSQLite();
		}
		/// <summary>
		/// Allocates a specified number of entities in the administratie database for inserting rows into the given table.
		/// </summary>
		/// <param name="tableName">The name of the table for which the key is registered.</param>
		/// <param name="rowsToAllocate">The number of rows to allocate.</param>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// A zero request returns 0 and leaves the keys table untouched.
			if (rowsToAllocate == 0)
			{
				return 0;
			}
			
			// Brackets inside the name are doubled so the quoted identifier stays in one piece; a
			// null name becomes "[]".
			string quotedTableName = "[" + (tableName ?? string.Empty).Replace("]", "]]") + "]";
			int lastAllocated = 0;
			object lastValueFromDb = null;
			
			lastValueFromDb = Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
			
			// The first allocation for a table inserts its key row starting at 0.
			if (lastValueFromDb == null)
			{
				Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)");
				lastAllocated = 0;
			}
			else
			{
				lastAllocated = Convert.ToInt32(lastValueFromDb, CultureInfo.InvariantCulture);
			}

			int lastToAllocate = lastAllocated + rowsToAllocate;
			
			int recordsCount = 0;
			// Looks for rows already inside the range about to be handed out, which can happen
			// when rows were inserted with explicit ids. Example: lastvalue 10 and 5 rows checks
			// ids 11 to 15.
			lastValueFromDb = Database.ExecuteScalarSql("SELECT COUNT(*) FROM " + quotedTableName + " WHERE id>" + lastAllocated.ToString() + " AND id <=" + lastToAllocate.ToString());
			if (lastValueFromDb != null)
			{
				recordsCount = Convert.ToInt32(lastValueFromDb, CultureInfo.InvariantCulture);
			}

			if (recordsCount > 0)
			{
				// On a collision the range starts after the highest id present. Example: MAX(id)
				// 40 and 5 rows gives ids 41 to 45 and stores 45.
				lastValueFromDb = Database.ExecuteScalarSql("SELECT MAX(id) FROM " + quotedTableName);
				if (lastValueFromDb != null)
				{
					lastAllocated = Convert.ToInt32(lastValueFromDb, CultureInfo.InvariantCulture);
				}
			}
			
			// The stored value is the last id of the new block, so the next call starts just after
			// it.
			Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (lastAllocated + rowsToAllocate).ToString() + " WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
			
			lastAllocated++;
			// Returns the first id of the block; the caller owns the range from this value to this
			// value plus rowsToAllocate minus 1.
			return lastAllocated;
		}

	}
}
