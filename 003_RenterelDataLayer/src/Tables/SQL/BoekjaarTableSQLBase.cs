/*
 * Reads and writes the boekjaar table on SQL Server for Boekjaar entities. Queries go through a
 * SearchCommand filled by BoekjaarQueryProcessorSQL (Init, then ProcessQuery, then GenerateSql),
 * and the resulting DataSet is turned into entities. GetEntity copies one row's columns onto a
 * Boekjaar. The insert, update, delete, purge, flag-delete and undelete methods only build SQL
 * text; INSERT and UPDATE share the column-to-literal map from InsertUpdateValues. AllocateRows
 * reserves a block of ids through the Keys table inside a serializable transaction and returns the
 * first id of that block.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using MelriNor.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes;
using System.Text;
using System.Globalization;
using System.Collections.Generic;

namespace Renterel.DataLayer.Tables.SQL
{
	public abstract class BoekjaarTableSQLBase : BoekjaarTable
	{
		protected BoekjaarTableSQLBase(Administratie database) : base (database)
		{
		}

		public override RawTable SelectAllRaw()
		{
			// Delegates to the base overload, passing the table name.
			return SelectAllRaw("boekjaar");
		}

		/// <summary>
		/// Returns only ids. The command selects just [boekjaar].id, and each row becomes a
		/// HierarchicalBaseEntity holding that id, added one per row as a single-element array.
		/// </summary>
		public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection entities = new HierarchicalBaseEntityCollection();

			SearchCommand batchCmd  = Database.GetSearchCommand("[boekjaar]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor clauseEng = GetClauseProcessor();
			batchCmd.SelectFields.Add("[boekjaar].id");
			// Init is called on the command before ProcessQuery adds the query's clauses, order
			// and grouping to it. GenerateSql then turns the filled command into the statement
			// that is executed.
			clauseEng.Init(batchCmd);
			clauseEng.ProcessQuery(batchCmd, q);

			DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());

			if (ds != null)
			{

				if(ds.Tables.Count > 0)
				{
					if(ds.Tables.Count > 0)
					{
						foreach (DataRow dr in ds.Tables[0].Rows)
						{
							// Convert.ToInt32 with the invariant culture accepts any numeric
							// column type for id, not only int.
							HierarchicalBaseEntity item = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], System.Globalization.CultureInfo.InvariantCulture));
							entities.Add(new HierarchicalBaseEntity[] { item });
						}
					}
				}
				ds.Dispose();
			}

			// An empty result returns a fresh empty collection.
			if (entities.Count == 0)
				return new HierarchicalBaseEntityCollection();
			else
				return entities;
		}

		/// <summary>
		/// Same pipeline as SelectID, but no select fields are added, so the command's default
		/// selection applies and the rows are mapped into Boekjaar entities by
		/// DataTableToCollection.
		/// </summary>
		public override BoekjaarCollection Select(Query q, int count)
		{
			BoekjaarCollection entities = new BoekjaarCollection();

			SearchCommand batchCmd  = Database.GetSearchCommand("[boekjaar]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor clauseEng = GetClauseProcessor();
			clauseEng.Init(batchCmd);
			clauseEng.ProcessQuery(batchCmd, q);

			DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());

			if (ds != null)
			{
				if(ds.Tables.Count > 0)
				{
					entities = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}

			if (entities.Count == 0)
				return new BoekjaarCollection();
			else
				return entities;
		}

		public override BoekjaarCollection Select (IntCollection ids, bool deleted)
		{
			// An empty id list returns at once, which also keeps an empty IN () list out of the
			// SQL.
			if(ids.Count == 0)
				return new BoekjaarCollection();

			BoekjaarCollection entities = new BoekjaarCollection();

			StringBuilder sb = new StringBuilder();
			sb.Append("SELECT [boekjaar].*\r\n");
			sb.Append("FROM [boekjaar]\r\n");
			       
			// The text of ids.ToString() is placed as is inside IN (...). When deleted is false,
			// the extra condition drops every row whose deleted value is not 0.
			sb.Append("WHERE ID IN (" + ids + ")");
			if(!deleted)
				sb.Append(" AND deleted = 0");
			sb.Append(";\r\n");

			DataSet ds = Database.ExecuteSql(sb.ToString());

			if (ds != null)
			{
				if(ds.Tables.Count > 0)
				{
					if(ds.Tables.Count > 0)
					{
						entities = DataTableToCollection(ds.Tables[0]);
					}
				}
				ds.Dispose();
			}

			if (entities.Count == 0)
				return new BoekjaarCollection();
			else
				return entities;
		}

		/// <summary>
		/// The second table is ignored; only dt1 is mapped.
		/// </summary>
		internal BoekjaarCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			return DataTableToCollection(dt1);
		}

		public override void TruncateTable()
		{
			// Removes every row, whether flagged deleted or not, with a plain DELETE.
			Database.ExecuteNonQuerySql("DELETE FROM [boekjaar]");
		}

		/// <summary>
		/// Fills the given entity from one row. Each column is read only when the row's table has
		/// it, so partial results such as SelectID's id-only rows still map. Properties whose
		/// column is missing keep their previous values.
		/// </summary>
		protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
		{
			Boekjaar item = (Boekjaar)entity;
			
            // ID goes through Convert.ToInt32, while the other int and bool columns are unboxed
            // with direct casts, so those columns must already arrive as int and bit. DBNull
            // becomes 0 or false.
            entity.ID = (dr.Table.Columns.Contains("ID")) ? (dr["ID"] != System.DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;
			object o;
            if(dr.Table.Columns.Contains("jaar"))
            {
                o = dr["jaar"];
                item.Jaar = (o != System.DBNull.Value) ? (int)o : 0;
            }
            if(dr.Table.Columns.Contains("description"))
            {
                o = dr["description"];
                // Trailing spaces are trimmed, so "abc   " reads as "abc", while a NULL stays
                // null.
                item.Description = (o != System.DBNull.Value) ? o.ToString().TrimEnd(((string)" ").ToCharArray()) : null;
            }
            if(dr.Table.Columns.Contains("actief"))
            {
                o = dr["actief"];
                item.Actief = (o != System.DBNull.Value) ? (bool)o : false;
            }
            if(dr.Table.Columns.Contains("deleted"))
            {
                o = dr["deleted"];
                item.Deleted = (o != System.DBNull.Value) ? (int)o : 0;
            }
            if(dr.Table.Columns.Contains("startdatum"))
            {
                o = dr["startdatum"];
                // Dates become Date wrappers, and DBNull becomes null rather than a default date.
                item.StartDatum = (o != System.DBNull.Value) ? new Date((System.DateTime)o) : null;
            }
            if(dr.Table.Columns.Contains("einddatum"))
            {
                o = dr["einddatum"];
                item.EindDatum = (o != System.DBNull.Value) ? new Date((System.DateTime)o) : null;
            }
            if(dr.Table.Columns.Contains("factuurnummer"))
            {
                o = dr["factuurnummer"];
                item.FactuurNummer = (o != System.DBNull.Value) ? (int)o : 0;
            }
            if(dr.Table.Columns.Contains("bonnummer"))
            {
                o = dr["bonnummer"];
                item.BonNummer = (o != System.DBNull.Value) ? (int)o : 0;
            }
            if(dr.Table.Columns.Contains("ordernummer"))
            {
                o = dr["ordernummer"];
                item.OrderNummer = (o != System.DBNull.Value) ? (int)o : 0;
            }
            if(dr.Table.Columns.Contains("lock"))
            {
                o = dr["lock"];
                item.Lock = (o != System.DBNull.Value) ? (bool)o : false;
            }
            if(dr.Table.Columns.Contains("modified"))
            {
                o = dr["modified"];
                // modified and created are marked DateTimeKind.Utc, matching the UtcNow values
                // that InsertUpdateValues writes.
                item.Modified = (o != System.DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null;
            }
            if(dr.Table.Columns.Contains("created"))
            {
                o = dr["created"];
                item.Created = (o != System.DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null;
            }

			// When the result carries a cnt column, its value becomes GroupCount.
			if(dr.Table.Columns.Contains("cnt"))
			{
				item.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
			}
			return item; 
 		}

		/// <summary>
		/// Builds the INSERT from InsertUpdateValues with insert set to true. The column list and
		/// the value list come from two passes over the same unchanged dictionary, so their order
		/// matches, e.g. "INSERT INTO [boekjaar] ([id],[jaar],...) VALUES (5,7,...);". The first
		/// flag places commas only between items.
		/// </summary>
		internal override string InsertCommand (BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Boekjaar entity = (Boekjaar)item;

			sb.Append("INSERT INTO [boekjaar] (");
			Dictionary<string, string> iuv = InsertUpdateValues (entity, true, keepCM);
			bool first = true;
			foreach(KeyValuePair<string, string> kvp in iuv)
			{
				if(first)
				{
					sb.Append(kvp.Key);
					first = false;
				}
				else
					sb.Append("," + kvp.Key);
			}
			sb.Append(") VALUES (");
			first = true;
			foreach(KeyValuePair<string, string> kvp in iuv)
			{
				if(first)
				{
					sb.Append(kvp.Value);
					first = false;
				}
				else
					sb.Append("," + kvp.Value);
			}
			sb.Append(");");

			return sb.ToString();
		}

		/// <summary>
		/// Column-to-SQL-literal map shared by INSERT and UPDATE. The dates keep only their
		/// year-month-day part; created is written only on insert unless keepCM is set.
		/// </summary>
		protected override Dictionary<string, string> InsertUpdateValues (Boekjaar actualItem, bool insert, bool keepCM)
		{
			Dictionary<string, string> iuv = new Dictionary<string, string>();
			// [id] is part of both maps, so an INSERT writes the entity's own ID value and an
			// UPDATE sets id to the same value it is matched on.
			iuv.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
			iuv.Add("[jaar]", actualItem.Jaar.ToString(CultureInfo.InvariantCulture));
			// Text and date values go through Database.EscapeString, numbers use invariant
			// formatting, and bools become 1 or 0.
			iuv.Add("[description]", Database.EscapeString(actualItem.Description));
			iuv.Add("[actief]", actualItem.Actief ? "1" : "0");
			iuv.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
			iuv.Add("[startdatum]", actualItem.StartDatum == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.StartDatum.Value).Substring(0, 10)));
			iuv.Add("[einddatum]", actualItem.EindDatum == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.EindDatum.Value).Substring(0, 10)));
			iuv.Add("[factuurnummer]", actualItem.FactuurNummer.ToString(CultureInfo.InvariantCulture));
			iuv.Add("[bonnummer]", actualItem.BonNummer.ToString(CultureInfo.InvariantCulture));
			iuv.Add("[ordernummer]", actualItem.OrderNummer.ToString(CultureInfo.InvariantCulture));
			iuv.Add("[lock]", actualItem.Lock ? "1" : "0");
			// With keepCM, the entity's own created and modified values are written, or SQL null
			// when they are missing. Otherwise created is stamped with UtcNow on insert only, and
			// modified is stamped on every call.
			if (keepCM)
			{
				iuv.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Created.Value)));
				iuv.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Modified.Value)));
			}
			else
			{
				if (insert)
				{
					iuv.Add("[created]", Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
				}
				iuv.Add("[modified]", Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
			}
			return iuv;
		}

		/// <summary>
		/// Builds "UPDATE [boekjaar] SET [id] = 5,[jaar] = 7,... WHERE ID=5;" from the same map
		/// with insert set to false, so created is left unchanged unless keepCM is set.
		/// </summary>
		internal override string UpdateCommand (BaseEntity item, bool keepCM)
		{
			StringBuilder sb = new StringBuilder();
			Boekjaar entity = (Boekjaar)item;

			sb.Append("UPDATE [boekjaar] SET ");
			Dictionary<string, string> iuv = InsertUpdateValues (entity, false, keepCM);
			bool first = true;
			foreach(KeyValuePair<string, string> kvp in iuv)
			{
				if(first)
				{
					sb.Append(kvp.Key + " = " + kvp.Value);
					first = false;
				}
				else
					sb.Append("," + kvp.Key + " = " + kvp.Value);
			}
			sb.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");

			return sb.ToString();
		}

		internal override string DeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();

			// Removes the rows outright, unlike FlagDeleteCommand, which only marks them.
			sb.Append("DELETE FROM [boekjaar] WHERE ID IN (" + ids.ToString() + ");\r\n");
			
			return sb.ToString();
		}

		internal override string PurgeCommand()
		{
			StringBuilder sb = new StringBuilder();

			// Permanently removes every row already flagged with deleted = 1.
			sb.Append("DELETE FROM [boekjaar] WHERE DELETED=1;\r\n");
			
			return sb.ToString();
		}

		internal override string FlagDeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();

			// The deleted=0 condition touches only rows not yet flagged, so repeating the call
			// leaves modified unchanged on rows that are already deleted.
			sb.Append("Update [boekjaar] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");

			return sb.ToString();
		}

		internal override string UndeleteCommand(IntCollection ids)
		{
			StringBuilder sb = new StringBuilder();

			// Mirror of FlagDeleteCommand: only rows currently flagged are restored, and only
			// those get a new modified stamp.
			sb.Append("Update [boekjaar] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");

			return sb.ToString();
		}

		protected override QueryProcessor GetClauseProcessor()
		{
			// Supplies the boekjaar column mapping used by Select and SelectID.
			return new BoekjaarQueryProcessorSQL();
		}

		/// <summary>
		/// Reserves rowsToAllocate consecutive ids for tableName and returns the first one.
		/// Example: Keys holds LastValue 100 and 5 rows are requested; if no ids in 101..105 are
		/// taken, Keys becomes 105 and 101 is returned. If ids in that range already exist and
		/// MAX(id) is 120, counting restarts from 120, Keys becomes 125 and 121 is returned.
		/// </summary>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
		{
			if(rowsToAllocate == 0) // Nothing to do... (we don't want to raise an exception for the Sql server)
			{
				return 0;
			}

			// The name is embedded in a bracketed identifier inside a quoted dynamic SQL string. ]
			// is doubled for the identifier and ' is doubled for the string literal.
			string safeTableName = (tableName ?? string.Empty).Replace("]", "]]").Replace("'", "''");

			StringBuilder sb = new StringBuilder();
			sb.Append("SET NOCOUNT ON;\r\n");	// to prevent the sql server to raise an exception when the stored procedure doesn't return a resultset with (with the default settings, 
			sb.Append("SET XACT_ABORT ON;\r\n");	// Rollback the transaction on error
			// Serializable isolation with a TABLOCKX hint on Keys holds the lock on Keys until
			// COMMIT, so two allocations run one after the other.
			sb.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
			sb.Append("BEGIN TRANSACTION;\r\n");
			sb.Append("DECLARE @NewID int;\r\n");
			sb.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");
			// A table without a Keys row gets one starting at 0, so its first block starts at id
			// 1.
			sb.Append("IF @NewID is null\r\n");
			sb.Append("    BEGIN\r\n");
			sb.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
			sb.Append("        SET @NewID = 0\r\n");
			sb.Append("    END\r\n");
			sb.Append("DECLARE @Sql nvarchar(MAX);\r\n");
			sb.Append("DECLARE @temp table\t(cnt int);\r\n");
			sb.Append("DECLARE @LastId\t int;\r\n");
			sb.Append("SET @LastID = @NewID + " + rowsToAllocate + ";\r\n");

			// We check if there's any id within the allocated range (above the newid and below or equal to the lastid)
			// that's already in use. This can happen if another server on which the 
			// max value of the id is higher than the @newid has generated new id's which we didn't know yet.
			
			sb.Append("SET @Sql= 'select COUNT(*) as cnt from [" + safeTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
			// The dynamic query's count is captured through INSERT ... EXEC into the one-column
			// table variable @temp.
			sb.Append("INSERT INTO @temp exec(@Sql);\r\n");
			sb.Append("DECLARE @doublecheck INT;\r\n");
			sb.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");

			sb.Append("IF @doublecheck > 0\r\n");
			sb.Append("    BEGIN\r\n");
			sb.Append("        DELETE FROM @temp;\r\n");
			sb.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + safeTableName + "]';\r\n");
			sb.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
			// The MAX(id) result is stored in @temp's cnt column, so @NewID moves to the highest
			// existing id before the block is reserved.
			sb.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
			sb.Append("    END\r\n");
			
			// Keys stores the last reserved id, and @NewID is then raised by one to give the first
			// id of the block.
			sb.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
			sb.Append("SET @NewID = @NewID + 1\r\n");
			sb.Append("COMMIT TRANSACTION\r\n");
			// Resets the isolation level after the commit, so later statements on this connection
			// do not keep running serializable.
			sb.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
			sb.Append("SELECT ISNULL(@NewID,1);\r\n");	// prevent this line to return null. In that case there
														// are still no rows in the Keys table. So add the first 
														// value 1 to prevent errors.

			return (int)Database.ExecuteScalarSql(sb.ToString());
		}
		
	}
}
