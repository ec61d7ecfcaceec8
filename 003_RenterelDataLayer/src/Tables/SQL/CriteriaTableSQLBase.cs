/*
 * Provides SQL Server persistence for the Criteria table along the same lines as btwgroep. Query
 * selects go through a SearchCommand filled by CriteriaQueryProcessorSQL, rows are mapped into
 * Criteria entities, and insert, update and delete statements are returned as strings. The
 * entity's Name is stored in the code column, and the criteria and values columns hold XML
 * Documents. No created or modified columns are written, so the soft-delete commands change only
 * the deleted flag, and InsertUpdateValues ignores its insert and keepCM arguments.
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
	public abstract class CriteriaTableSQLBase : CriteriaTable
	{
		protected CriteriaTableSQLBase(Administratie database) : base(database)
		{
		}

		// select everything
		public override RawTable SelectAllRaw()
		{
			return SelectAllRaw("Criteria");
		}

		// select collections
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();
			SearchCommand batchCmd = Database.GetSearchCommand("[Criteria]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor qp = GetClauseProcessor();
			// Only the id column is selected, so each row becomes a bare HierarchicalBaseEntity
			// that carries just its ID.
			batchCmd.SelectFields.Add("[Criteria].id");    
			qp.Init(batchCmd);
			qp.ProcessQuery(batchCmd, q);
			DataSet set = Database.ExecuteSql(batchCmd.GenerateSql());
			// A null DataSet or one with no tables leaves the collection empty.
			if (set != null)
			{
				if (set.Tables.Count > 0 && set.Tables.Count > 0)
				{
					foreach (DataRow r in set.Tables[0].Rows)
					{
						HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(r["id"], CultureInfo.InvariantCulture));
						items.Add(entity);
					}
				}
				set.Dispose();
			}
			return items.Count == 0 ? new HierarchicalBaseEntityCollection() : items;
		}

		public override CriteriaCollection Select(Query q, int count)
		{
			CriteriaCollection items = new CriteriaCollection();
			SearchCommand batchCmd = Database.GetSearchCommand("[Criteria]", Mode.Normal, Database);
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
			return items.Count == 0 ? new CriteriaCollection() : items;
		}

		public override CriteriaCollection Select(IntCollection ids, Boolean deleted)
		{
			// An empty id list returns at once, which avoids an "IN ()" clause that SQL Server
			// rejects.
			if (ids.Count == 0)
			{
				return new CriteriaCollection();
			}

			CriteriaCollection collection = new CriteriaCollection();

			StringBuilder sb = new StringBuilder();

			sb.Append("SELECT [Criteria].*\r\n");
			sb.Append("FROM [Criteria]\r\n");
			// The deleted argument adds no filter here, so rows come back whatever their deleted
			// value; the ids are spliced in through their string form.
			sb.Append("WHERE ID IN (" + ids + ")");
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
			return collection.Count == 0 ? new CriteriaCollection() : collection;
		}

		// transform DataTable into collection
		internal CriteriaCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			// Only dt1 is mapped; the second table is ignored.
			return DataTableToCollection(dt1);
		}

		//truncate table
		public override void TruncateTable()
		{
			Database.ExecuteNonQuerySql("DELETE FROM [Criteria]");
		}

		// transform DataRow into object
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			Criteria Criteria = (Criteria) entity;

			// deserialize data row
			entity.ID = dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;
			// The code column fills the Name property, and InsertUpdateValues writes Name back to
			// [code].
			if (dr.Table.Columns.Contains("Code"))
			{
				Object o = dr["Code"];
				Criteria.Name = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
			}
			if (dr.Table.Columns.Contains("criteria"))
			{
				Object o = dr["criteria"];
				// A NULL criteria or values column keeps the entity's current Document; otherwise
				// a new Document is built from the trimmed text, with the current one passed in.
				Criteria.Criteria = o != DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()),Criteria.Criteria) : Criteria.Criteria;
			}
			if (dr.Table.Columns.Contains("values"))
			{
				Object o = dr["values"];
				Criteria.Values = o != DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()),Criteria.Values) : Criteria.Values;
			}
			if (dr.Table.Columns.Contains("rank"))
			{
				Object o = dr["rank"];
				// A NULL rank or volgnr is read as 0, and a non-int column type would throw on
				// this cast.
				Criteria.Rank = o != DBNull.Value ? (int)o : 0;
			}
			if (dr.Table.Columns.Contains("volgnr"))
			{
				Object o = dr["volgnr"];
				Criteria.Volgnr = o != DBNull.Value ? (int)o : 0;
			}
			// When a cnt column is present, its value fills GroupCount.
			if (dr.Table.Columns.Contains("cnt")) entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			return entity;
		}

		// create new item SQL code
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Criteria o = (Criteria) item;

			sb.Append("INSERT INTO [Criteria] (");

			Dictionary<string, string> fields = InsertUpdateValues(o, true, keepCM);

			// fieldlist
			Boolean first = true;
			// The dictionary is enumerated twice without being changed in between, so the column
			// list and the value list come out in the same order.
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

		// column-to-SQL-literal map for insert and update; Name goes to the code column
		protected override Dictionary<string, string> InsertUpdateValues(Criteria actualItem, bool insert, bool keepCM)
		{
			// The insert and keepCM arguments are not used, so INSERT and UPDATE both write the
			// same six columns.
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			fields.Add("[code]", Database.EscapeString(actualItem.Name));
			// Criteria and Values are dereferenced directly, so both Documents must be non-null
			// before saving.
			fields.Add("[criteria]", Database.EscapeString(actualItem.Criteria.OuterXml));
			fields.Add("[values]", Database.EscapeString(actualItem.Values.OuterXml));
			fields.Add("[rank]", actualItem.Rank.ToString(CultureInfo.InvariantCulture));
			fields.Add("[volgnr]", actualItem.Volgnr.ToString(CultureInfo.InvariantCulture));
			return fields;
		}

		// update row
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();

			Criteria o = (Criteria) item;
			sb.Append("UPDATE [Criteria] SET ");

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

			// The UPDATE sets all six columns, id included, and finds the row by the entity's ID.
			sb.Append(" WHERE ID=" + item.ID + ";\r\n");
			return sb.ToString();
		}

		// Delete SQL code
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [Criteria] WHERE ID IN (" + ids + ");\r\n");
			return sb.ToString();
		}

		// Purge SQL code
		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("DELETE FROM [Criteria] WHERE DELETED=1;\r\n");
			// Purge removes only rows that were already flagged deleted.
			return sb.ToString();
		}

		// flag delete SQL code
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			// Only the flag changes, and rows that are already flagged are skipped because of the
			// deleted=0 condition.
			sb.Append("Update [Criteria] SET Deleted=1 WHERE ID IN (" + ids + ") AND deleted=0;\r\n");
			return sb.ToString();
		}

		//undelete
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();
			// Undelete touches only rows that are currently flagged.
			sb.Append("Update [Criteria] SET Deleted=0 WHERE ID IN (" + ids + ") AND deleted=1;\r\n");
			return sb.ToString();
		}

		//create CriteriaQueryProcessorSQL
		protected override QueryProcessor GetClauseProcessor()
		{
			return new CriteriaQueryProcessorSQL();
		}

		// rows to allocate
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// A request for zero rows returns 0 without touching the database.
			if (rowsToAllocate == 0)
			{
				return 0;
			}
			// Doubling ] and ' lets the name sit inside a bracketed identifier within the dynamic
			// SQL string literal.
			string quotedTableName = tableName == null ? null : tableName.Replace("]", "]]").Replace("'", "''");
			StringBuilder sb = new StringBuilder();
			sb.Append("SET NOCOUNT ON;\r\n");
			sb.Append("SET XACT_ABORT ON;\r\n");
			// SERIALIZABLE together with TABLOCKX on Keys makes concurrent allocators wait for
			// each other, and XACT_ABORT rolls back the whole transaction on error.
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
			// For example, with LastValue 40 and rowsToAllocate 5, the ids from 41 to 45 are
			// checked in the Criteria table.
			sb.Append("SET @LastID = @NewID + " + rowsToAllocate + ";\r\n");
			sb.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			sb.Append("INSERT INTO @temp exec(@Sql);\r\n");
			sb.Append("DECLARE @doublecheck INT;\r\n");
			sb.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
			// If any of those ids already exist, @NewID is reset to MAX(id), which is read back
			// through the cnt column of @temp.
			sb.Append("IF @doublecheck > 0\r\n");
			sb.Append("    BEGIN\r\n");
			sb.Append("        DELETE FROM @temp;\r\n");
			sb.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedTableName + "]';\r\n");
			sb.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			sb.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sb.Append("    END\r\n");
			// Keys records the end of the block, and the first reserved id is returned: 41 in the
			// example, or 61 if MAX(id) was 60.
			sb.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
			sb.Append("SET @NewID = @NewID + 1\r\n");
			sb.Append("COMMIT TRANSACTION\r\n");
			// The isolation level is restored because the SERIALIZABLE setting would otherwise
			// stay in effect for the session.
			sb.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
			sb.Append("SELECT ISNULL(@NewID,1);\r\n");

			return (int) Database.ExecuteScalarSql(sb.ToString());
		}
	}
}
