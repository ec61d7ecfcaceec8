/*
 * Provides SQL Server persistence for the btwgroep table by mapping rows into BTWGroep entities
 * and building the INSERT, UPDATE, DELETE and soft-delete statements, which it returns as strings.
 * Query-based selects create a SearchCommand, let the processor from GetClauseProcessor add
 * clauses, ordering and grouping, run the generated SQL and map the first result table.
 * InsertCommand and UpdateCommand both draw on InsertUpdateValues, so columns and literal
 * formatting match between them. AllocateRows reserves a contiguous block of ids through the Keys
 * table inside a serializable transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Renterel.DataLayer.Tables;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using MelriNor.Xml;
using Convert=System.Convert;
using StringCollection = MelriNor.Data.StringCollection;
using Document=MelriNor.Xml.Document;

namespace Renterel.DataLayer.Tables.SQL
{
	public abstract class BTWGroepTableSQLBase : BTWGroepTable
	{
		protected BTWGroepTableSQLBase(Administratie database) : base(database)
		{
		}

		// select everything
		public override RawTable SelectAllRaw()
		{
			return SelectAllRaw("btwgroep");
		}

		// select collections
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();
			SearchCommand batchCmd = Database.GetSearchCommand("[btwgroep]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor qp = GetClauseProcessor();
			// Only the id column is selected, so each row becomes a bare HierarchicalBaseEntity
			// that carries just its ID.
			batchCmd.SelectFields.Add("[btwgroep].id");    
			qp.Init(batchCmd);
			qp.ProcessQuery(batchCmd, q);
			DataSet set = Database.ExecuteSql(batchCmd.GenerateSql());
			// A null DataSet or one with no tables leaves the collection empty rather than
			// throwing.
			if (set != null)
			{
				if (set.Tables.Count > 0 && set.Tables.Count > 0)
				{
					foreach (DataRow r in set.Tables[0].Rows)
					{
						// The id is converted with the invariant culture, so the value does not
						// depend on the locale.
						HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(r["id"], CultureInfo.InvariantCulture));
						items.Add(entity);
					}
				}
				set.Dispose();
			}
			return items.Count == 0 ? new HierarchicalBaseEntityCollection() : items;
		}

		public override BTWGroepCollection Select(Query q, int count)
		{
			BTWGroepCollection items = new BTWGroepCollection();
			SearchCommand batchCmd = Database.GetSearchCommand("[btwgroep]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor qp = GetClauseProcessor();
			qp.Init(batchCmd);
			qp.ProcessQuery(batchCmd, q);
			DataSet set = Database.ExecuteSql(batchCmd.GenerateSql());
			if (set != null)
			{
				if (set.Tables.Count > 0)
				{
					items = DataTableToCollection(set.Tables[0]);
				}
				set.Dispose();
			}
			return items.Count == 0 ? new BTWGroepCollection() : items;
		}

		public override BTWGroepCollection Select(IntCollection ids, Boolean deleted)
		{
			// An empty id list returns at once, which avoids producing "IN ()", a form SQL Server
			// rejects.
			if (ids.Count == 0)
			{
				return new BTWGroepCollection();
			}

			BTWGroepCollection collection = new BTWGroepCollection();

			StringBuilder sb = new StringBuilder();

			sb.Append("SELECT [btwgroep].*\r\n");
			sb.Append("FROM [btwgroep]\r\n");
			// The ids are spliced in through their string form, so the statement only parses if
			// that form is a comma-separated list of integers.
			sb.Append("WHERE ID IN (" + ids + ")");
			// With deleted false, rows flagged deleted are filtered out; with true, rows are
			// returned whatever their flag.
			if (!deleted) sb.Append(" AND deleted = 0");
			sb.Append(";\r\n");

			DataSet ds = Database.ExecuteSql(sb.ToString());
			if (ds != null)
			{
				if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
				{
					collection = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}
			return collection.Count == 0 ? new BTWGroepCollection() : collection;
		}

		// transform DataTable into collection
		internal BTWGroepCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			// Only dt1 is mapped; the second table is ignored.
			return DataTableToCollection(dt1);
		}

		//truncate table
		public override void TruncateTable()
		{
			Database.ExecuteNonQuerySql("DELETE FROM [btwgroep]");
		}

		// transform DataRow into object
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			BTWGroep BTWGroep = (BTWGroep) entity;

			// deserialize data row
			entity.ID = dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;
			if (dr.Table.Columns.Contains("code"))
			{
				Object o = dr["code"];
				if (o!=DBNull.Value)
				{
					// The code column is unboxed as Int64 before wrapping, so a column of any
					// other type throws InvalidCastException here.
					BTWGroep.Code = new B36((Int64)o);
				}
				else
				{
					BTWGroep.Code = null;
				}
			}
			if (dr.Table.Columns.Contains("description"))
			{
				Object o = dr["description"];
				// Trailing spaces are stripped, so "Low   " comes back as "Low".
				BTWGroep.Description = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("percentage"))
			{
				Object o = dr["percentage"];
				BTWGroep.Percentage = o != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)o) : null;
			}
			if (dr.Table.Columns.Contains("deleted"))
			{
				Object o = dr["deleted"];
				// A NULL deleted value is read as 0.
				BTWGroep.Deleted = o != DBNull.Value ? (int)o : 0;
			}
			if (dr.Table.Columns.Contains("extra"))
			{
				Object o = dr["extra"];
				// A NULL extra keeps the entity's current Document; otherwise a new Document is
				// built from the text, with the current one passed in.
				BTWGroep.Extra = o != DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()),BTWGroep.Extra) : BTWGroep.Extra;
			}
			if (dr.Table.Columns.Contains("modified"))
			{
				Object o = dr["modified"];
				// Stored timestamps are tagged as UTC, which matches the UtcNow values that
				// InsertUpdateValues writes.
				BTWGroep.Modified = o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null;
			}
			if (dr.Table.Columns.Contains("created"))
			{
				Object o = dr["created"];
				BTWGroep.Created = o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null;
			}
			// When a cnt column is present, its value fills GroupCount.
			if (dr.Table.Columns.Contains("cnt")) entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			return entity;
		}

		// create new item SQL code
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			BTWGroep o = (BTWGroep) item;

			sb.Append("INSERT INTO [btwgroep] (");

			// Passing insert=true makes InsertUpdateValues stamp created as well as modified,
			// unless keepCM is set.
			Dictionary<string, string> fields = InsertUpdateValues(o, true, keepCM);

			// fieldlist
			Boolean first = true;
			// The same unmodified dictionary is enumerated twice, once for names and once for
			// values; both passes see the same order, so each value lines up with its column.
			foreach (KeyValuePair<string, string> pair in fields)
			{
				if (first)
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
			// valuelist
			foreach (KeyValuePair<string, string> pair in fields)
			{
				if (first)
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

		// column-to-SQL-literal map for insert and update; created only on insert unless keepCM
		protected override Dictionary<string, string> InsertUpdateValues(BTWGroep actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			// The id is written into the statement rather than generated by the database, so the
			// entity must already carry one.
			fields.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			// A null Code becomes the SQL literal null; otherwise its integer Value is written.
			fields.Add("[code]", actualItem.Code == null ? "null" : actualItem.Code.Value.ToString(CultureInfo.InvariantCulture));
			fields.Add("[description]", Database.EscapeString(actualItem.Description));
			// The "g" format with the invariant culture keeps a dot as the separator, so 21.00m is
			// written as 21.00 whatever the locale.
			fields.Add("[percentage]", actualItem.Percentage == null ? "null" : actualItem.Percentage.Value.ToString("g", CultureInfo.InvariantCulture));
			fields.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			fields.Add("[extra]", Database.EscapeString(actualItem.Extra.OuterXml));
			// With keepCM, the entity's own created and modified values are copied, including
			// nulls. Without it, modified gets the current UTC time and created is set only on
			// insert, so an UPDATE leaves the stored created value as it was.
			if (keepCM)
			{
				fields.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Created.Value)));
				fields.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{
				if (insert)
				{
					fields.Add("[created]", Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				fields.Add("[modified]", Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return fields;
		}

		// update row
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();

			BTWGroep o = (BTWGroep) item;
			sb.Append("UPDATE [btwgroep] SET ");

			Dictionary<string, string> fields = InsertUpdateValues(o, false, keepCM);
			Boolean first = true;

			foreach (KeyValuePair<string, string> pair in fields)
			{
				if (first)
				{
					sb.Append(pair.Key + " = " + pair.Value);
					first = false;
				}
				else
				{
					sb.Append("," + pair.Key + " = " + pair.Value);
				}
			}

			// The UPDATE sets every column in the map, id included, and finds the row by the
			// entity's ID.
			sb.Append(" WHERE ID=" + item.ID + ";\r\n");
			return sb.ToString();
		}

		// Delete SQL code
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			// This removes rows outright, whereas FlagDeleteCommand only sets the deleted flag.
			sb.Append("DELETE FROM [btwgroep] WHERE ID IN (" + ids + ");\r\n");
			return sb.ToString();
		}

		// Purge SQL code
		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			// Purge removes only rows that were already flagged deleted.
			sb.Append("DELETE FROM [btwgroep] WHERE DELETED=1;\r\n");
			return sb.ToString();
		}

		// flag delete SQL code
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			// The deleted=0 condition means only active rows change, so flagging a row a second
			// time does not refresh its modified stamp.
			sb.Append("Update [btwgroep] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids + ") AND deleted=0;\r\n");
			return sb.ToString();
		}

		//undelete
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			// This mirrors flag delete: only flagged rows are restored, and they get a fresh
			// modified time.
			sb.Append("Update [btwgroep] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids + ") AND deleted=1;\r\n");
			return sb.ToString();
		}

		//create BTWGroepQueryProcessorSQL
		protected override QueryProcessor GetClauseProcessor()
		{
			return new BTWGroepQueryProcessorSQL();
		}

		// rows to allocate
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// A request for zero rows returns 0 without touching the database.
			if (rowsToAllocate == 0)
			{
				return 0;
			}
			// Doubling ] and ' lets the name sit inside the bracketed identifier that is itself
			// inside the dynamic SQL string literal.
			string quotedTableName = tableName == null ? null : tableName.Replace("]", "]]").Replace("'", "''");
			StringBuilder sb = new StringBuilder();
			sb.Append("SET NOCOUNT ON;\r\n");
			sb.Append("SET XACT_ABORT ON;\r\n");
			// SERIALIZABLE together with TABLOCKX on Keys makes concurrent allocators wait for
			// each other, and XACT_ABORT rolls the whole transaction back on any runtime error.
			sb.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
			sb.Append("BEGIN TRANSACTION;\r\n");
			sb.Append("DECLARE @NewID int;\r\n");
			sb.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");
			// A table that has no Keys row yet gets one starting at 0.
			sb.Append("IF @NewID is null\r\n");
			sb.Append("    BEGIN\r\n");
			sb.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
			sb.Append("        SET @NewID = 0\r\n");
			sb.Append("    END\r\n");
			sb.Append("DECLARE @Sql nvarchar(MAX);\r\n");
			sb.Append("DECLARE @temp table\t(cnt int);\r\n");
			sb.Append("DECLARE @LastId\t int;\r\n");
			// For example, with LastValue 100 and rowsToAllocate 10, the check below counts
			// existing ids from 101 to 110.
			sb.Append("SET @LastID = @NewID + " + rowsToAllocate + ";\r\n");
			sb.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			sb.Append("INSERT INTO @temp exec(@Sql);\r\n");
			sb.Append("DECLARE @doublecheck INT;\r\n");
			sb.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
			// If any of those ids already exist, the counter is reset to MAX(id) of the table;
			// that maximum is stored in the cnt column of @temp.
			sb.Append("IF @doublecheck > 0\r\n");
			sb.Append("    BEGIN\r\n");
			sb.Append("        DELETE FROM @temp;\r\n");
			sb.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedTableName + "]';\r\n");
			sb.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			sb.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sb.Append("    END\r\n");
			// Keys then records the end of the block, and the first reserved id is returned: 101
			// in the example, or 151 if a collision moved @NewID to a MAX(id) of 150.
			sb.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
			sb.Append("SET @NewID = @NewID + 1\r\n");
			sb.Append("COMMIT TRANSACTION\r\n");
			// The isolation level is reset because SET TRANSACTION ISOLATION LEVEL stays in effect
			// for the rest of the connection's session.
			sb.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
			sb.Append("SELECT ISNULL(@NewID,1);\r\n");

			return (int) Database.ExecuteScalarSql(sb.ToString());
		}
	}
}
