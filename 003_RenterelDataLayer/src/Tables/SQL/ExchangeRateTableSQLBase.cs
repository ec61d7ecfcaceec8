/*
 * Stores and loads ExchangeRate rows by building T-SQL text and running it through the
 * Administratie database object. SelectID and Select(Query, int) let an
 * ExchangeRateQueryProcessorSQL turn a Query into a SearchCommand, while Select(IntCollection,
 * bool) writes its own IN query. Result tables go through DataTableToCollection, and GetEntity
 * fills one entity from one row, reading only the columns present. The insert and update commands
 * share the column map from InsertUpdateValues, and the delete-style commands only return SQL
 * strings for the caller to run. AllocateRows reserves a block of consecutive ids in the Keys
 * table inside a serializable transaction.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.Globalization;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Data;
using Convert = System.Convert;
using System.Collections.Generic;

namespace Renterel.DataLayer.Tables.SQL
{
	#region ExchangeRateTableSQLBase
	public abstract class ExchangeRateTableSQLBase : ExchangeRateTable
	{

		#region Constructors
		protected ExchangeRateTableSQLBase(Administratie database) : base(database) { }
		#endregion

		#region SelectAllRaw
		public override RawTable SelectAllRaw()
		{
			return SelectAllRaw("ExchangeRate");
		}
		#endregion

		#region Select
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection batch = new HierarchicalBaseEntityCollection();

			SearchCommand batchCmd = Database.GetSearchCommand("[ExchangeRate]", Mode.Normal, Database);

			batchCmd.Count = count;

			// Init runs before ProcessQuery, and both run before GenerateSql, so the generated SQL
			// holds the query's terms and the row limit set in Count.
			QueryProcessor p = GetClauseProcessor();
			// Only the id column is requested, which is enough because each result row becomes a
			// HierarchicalBaseEntity holding just its id.
			batchCmd.SelectFields.Add("[ExchangeRate].id");
			p.Init(batchCmd);
			p.ProcessQuery(batchCmd, q);

			DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
					if (ds.Tables.Count > 0)
						foreach (DataRow row in ds.Tables[0].Rows)
							batch.Add(new HierarchicalBaseEntity(Convert.ToInt32(row["id"], CultureInfo.InvariantCulture)));
				ds.Dispose();
			}
			// A null DataSet or one with no tables leads to an empty collection, never null.
			if (batch.Count == 0)
				return new HierarchicalBaseEntityCollection();
			else
				return batch;
		}

		public override ExchangeRateCollection Select(Query q, int count)
		{
			ExchangeRateCollection batch = new ExchangeRateCollection();

			SearchCommand batchCmd = Database.GetSearchCommand("[ExchangeRate]", Mode.Normal, Database);

			batchCmd.Count = count;

			// Unlike SelectID, no select field is added here, so the columns come from the search
			// command itself; GetEntity copes with whichever columns arrive.
			QueryProcessor p = GetClauseProcessor();

			p.Init(batchCmd);
			p.ProcessQuery(batchCmd, q);

			DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
					batch = DataTableToCollection(ds.Tables[0]);
				ds.Dispose();
			}
			if (batch.Count == 0)
				return new ExchangeRateCollection();
			else
				return batch;
		}

		#endregion

		#region Select (ID, bool)
		public override ExchangeRateCollection Select(IntCollection ids, bool deleted)
		{
			// Returning early avoids sending "ID IN ()", which SQL Server rejects as a syntax
			// error.
			if (ids.Count == 0)
			{
				return new ExchangeRateCollection();
			}

			ExchangeRateCollection batch = new ExchangeRateCollection();

			StringBuilder sql = new StringBuilder();
			sql.Append("SELECT [ExchangeRate].*\r\n");
			sql.Append("FROM [ExchangeRate]\r\n");
			// The ids are written into the statement through the string form of IntCollection.
			sql.Append("WHERE ID IN (" + ids + ")");
			// When deleted is false, only rows with deleted = 0 come back; when true, flagged and
			// unflagged rows both come back.
			if (!deleted)
			{
				sql.Append(" AND deleted = 0");
			}
			sql.Append(";\r\n");

			DataSet ds = Database.ExecuteSql(sql.ToString());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
					if (ds.Tables.Count > 0)
						batch = DataTableToCollection(ds.Tables[0]);
				ds.Dispose();
			}
			if (batch.Count == 0)
			{
				return new ExchangeRateCollection();
			}
			else
			{
				return batch;
			}
		}
		#endregion
	
		#region DataTableToCollection
		internal ExchangeRateCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			ExchangeRateCollection batch = DataTableToCollection(dt1);
			return batch;
		}
		#endregion

		#region TruncateTable
		public override void TruncateTable()
		{
			// Removes every row with DELETE; the Keys entry for the table is not touched, so later
			// allocations continue from the old counter.
			Database.ExecuteNonQuerySql("DELETE FROM [ExchangeRate]");
		}
		#endregion

		#region GetEntity
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			ExchangeRate batch = ((ExchangeRate)entity);

			// ID becomes 0 when the column is missing or null, so an entity built from a partial
			// row still has a defined ID.
			entity.ID = dr.Table.Columns.Contains("ID") ?
				(dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;

			Object obj;

				// Trailing spaces are trimmed from from and to, and a database null becomes a C#
				// null.
				if (dr.Table.Columns.Contains("from")) {
					obj = dr["from"];
					batch.From = (obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null); }
				if (dr.Table.Columns.Contains("to")) {
					obj = dr["to"];
					batch.To = (obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null); }
				if (dr.Table.Columns.Contains("xchg")) {
					obj = dr["xchg"];
					// The value is unboxed directly as decimal, so the column must arrive as a
					// decimal type or the cast throws; null stays null rather than becoming zero.
					batch.Xchg = (obj != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)obj) : null); }
				if (dr.Table.Columns.Contains("deleted")) {
					obj = dr["deleted"];
					// deleted is unboxed as Int32, and a null becomes 0.
					batch.Deleted = (obj != DBNull.Value ? (Int32)obj : 0); }

			// When a cnt column is present, as in grouped results, its value is copied into
			// GroupCount.
			if (dr.Table.Columns.Contains("cnt")) {
				entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture); }

			return entity;
		}
		#endregion

		#region InsertCommand
		internal override string InsertCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sqlCommand = new StringBuilder();
			ExchangeRate ExchangeRate = (ExchangeRate)item;

			sqlCommand.Append("INSERT INTO [ExchangeRate] (");

			// Both loops walk the same unchanged dictionary, so names and values come out in
			// matching order, e.g. INSERT INTO [ExchangeRate] ([id],[from],[to],[xchg],[deleted])
			// VALUES (5,…,…,1.25,0);. The id is taken from the entity, not generated by this
			// statement.
			Dictionary<string, string> values = InsertUpdateValues(ExchangeRate, true, keepCM);

			bool first = true;
			foreach (KeyValuePair<string, string> pair in values)
			{
				if (first)
				{
					sqlCommand.Append(pair.Key);
					first = false;
				}
				else
				{
					sqlCommand.Append("," + pair.Key);
				}
			}

			sqlCommand.Append(") VALUES (");

			first = true;
			foreach (KeyValuePair<string, string> pair in values)
			{
				if (first)
				{
					sqlCommand.Append(pair.Value);
					first = false;
				}
				else
				{
					sqlCommand.Append("," + pair.Value);
				}
			}

			sqlCommand.Append(");");
			return sqlCommand.ToString();
		}
		#endregion

		#region InsertUpdateValues
		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE. The rate keeps all its decimals;
		/// the table has no created or modified columns.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues(ExchangeRate actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			// The id is part of the map, so UPDATE also writes [id] = its own value.
			values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			values.Add("[from]", Database.EscapeString(actualItem.From));
			values.Add("[to]", Database.EscapeString(actualItem.To));
			// The invariant culture always writes a dot as the decimal separator, e.g. 1.25 stays
			// 1.25 under any locale; a missing rate becomes the SQL literal null.
			values.Add("[xchg]", actualItem.Xchg == null ? "null" : actualItem.Xchg.Value.ToString("g", CultureInfo.InvariantCulture));
			values.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			return values;
		}
		#endregion

		#region UpdateCommand
		internal override string UpdateCommand(BaseEntity item, bool keepCM)
		{
			StringBuilder sql = new StringBuilder();
			ExchangeRate ExchangeRate = (ExchangeRate)item;

			sql.Append("UPDATE [ExchangeRate] SET ");

			Dictionary<string, string> values = InsertUpdateValues(ExchangeRate, false, keepCM);

			bool first = true;
			foreach (KeyValuePair<string, string> pair in values)
			{
				if (first)
				{
					sql.Append(pair.Key + " = " + pair.Value);
					first = false;
				}
				else
				{
					sql.Append("," + pair.Key + " = " + pair.Value);
				}
			}
			// The row is picked by the entity's current ID, e.g. UPDATE [ExchangeRate] SET [id] =
			// 7,… WHERE ID=7;.
			sql.Append(" WHERE ID=" + item.ID + ";\r\n");
			return sql.ToString();
		}
		#endregion

		#region DeleteCommand
		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// Removes the rows outright, unlike FlagDeleteCommand, which only sets the deleted
			// flag.
			sql.Append("DELETE FROM [ExchangeRate] WHERE ID IN (" + ids + ");\r\n");
			return sql.ToString();
		}
		#endregion

		#region PurgeCommand
		internal override string PurgeCommand()
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("DELETE FROM [ExchangeRate] WHERE DELETED=1;\r\n");
			return sql.ToString();
		}
		#endregion
		
		#region FlagDeleteCommand
		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			// The deleted=0 condition leaves already flagged rows alone, so the affected-row count
			// covers only rows that actually change; UndeleteCommand is the mirror case.
			sql.Append("Update [ExchangeRate] SET Deleted=1 WHERE ID IN (" + ids + ") AND deleted=0;\r\n");
			return sql.ToString();
		}
		#endregion
	
		#region UndeleteCommand
		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sql = new StringBuilder();
			sql.Append("Update [ExchangeRate] SET Deleted=0 WHERE ID IN (" + ids + ") AND deleted=1;\r\n");
			return sql.ToString();
		}
		#endregion

		#region GetClauseProcessor
		/// <summary>
		/// A new processor is created for each call, so nothing carries over from one query to the
		/// next.
		/// </summary>
		protected override QueryProcessor GetClauseProcessor() { return new ExchangeRateQueryProcessorSQL(); }
		#endregion

		#region AllocateRows
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			// Zero rows returns 0 without touching the database; otherwise the result is the first
			// id of the reserved block.
			if (rowsToAllocate == 0) return 0;
			StringBuilder sql = new StringBuilder();
			// ] is doubled for the bracketed name, and ' is doubled because the name sits inside a
			// quoted string of the dynamic SQL.
			string quotedName = tableName == null ? null : tableName.Replace("]", "]]").Replace("'", "''");

			sql.Append("SET NOCOUNT ON;\r\n");
			sql.Append("SET XACT_ABORT ON;\r\n");
			// SERIALIZABLE together with TABLOCKX on Keys makes two allocations for the same table
			// run one after the other. XACT_ABORT rolls the whole transaction back on any error.
			sql.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
			sql.Append("BEGIN TRANSACTION;\r\n");

			sql.Append("DECLARE @NewID int;\r\n");
			sql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");
			// A table without a Keys row starts from 0, so its first block begins at 1.
			sql.Append("IF @NewID is null\r\n");
			sql.Append("    BEGIN\r\n");
			sql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
			sql.Append("        SET @NewID = 0\r\n");
			sql.Append("    END\r\n");

			sql.Append("DECLARE @Sql nvarchar(MAX);\r\n");
			sql.Append("DECLARE @temp table	(cnt int);\r\n");
			sql.Append("DECLARE @LastId	 int;\r\n");
			sql.Append("SET @LastID = @NewID + " + rowsToAllocate + ";\r\n");
			// Counts existing rows whose id falls inside the proposed block; e.g. with LastValue
			// 10 and 5 rows to allocate, it counts ids 11 to 15.
			sql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			sql.Append("INSERT INTO @temp exec(@Sql);\r\n");
			sql.Append("DECLARE @doublecheck INT;\r\n");
			sql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
			// If any id is taken, the block restarts after the table's MAX(id), which is read back
			// through the cnt column of @temp; e.g. a row 12 and a maximum of 40 move the block to
			// 41–45.
			sql.Append("IF @doublecheck > 0\r\n");
			sql.Append("    BEGIN\r\n");
			sql.Append("        DELETE FROM @temp;\r\n");
			sql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedName + "]';\r\n");
			sql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			sql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sql.Append("    END\r\n");
			// Keys keeps the last id handed out, and the result is the first id after the old
			// value, e.g. LastValue 10 with 5 rows gives Keys 15 and a result of 11.
			sql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
			sql.Append("SET @NewID = @NewID + 1\r\n");
			sql.Append("COMMIT TRANSACTION\r\n");
			// The isolation level is a session setting, so it is set back to READ COMMITTED for
			// later statements on the same connection.
			sql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");

			// ISNULL returns 1 if @NewID ended up null.
			sql.Append("SELECT ISNULL(@NewID,1);\r\n");
			return (int)Database.ExecuteScalarSql(sql.ToString());
		}
		#endregion

	}
	#endregion
}
