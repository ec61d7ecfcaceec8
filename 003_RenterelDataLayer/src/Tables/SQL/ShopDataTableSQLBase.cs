/*
 * Reads and writes ShopData rows in SQL Server by building T-SQL text and running it through the
 * Database object. Query-driven selects start with a SearchCommand on [ShopData], let the
 * processor from GetClauseProcessor fill it from the Query, execute the generated SQL, and map the
 * rows. GetEntity copies one row's columns onto a ShopData entity. Insert and update text both
 * come from the single column map in InsertUpdateValues, while the delete, purge, flag and
 * undelete methods only return command strings for a caller to execute. AllocateRows hands out
 * blocks of new IDs from the shared Keys table inside a locked transaction.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Globalization;

using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes.Entities;
using CommonTypes.Clauses;
using DateTime = System.DateTime;

namespace Renterel.DataLayer.Tables.SQL
{
    #region class ShopDataTableSQLBase
    public abstract class ShopDataTableSQLBase : ShopDataTable
    {
        #region CTOR
        /// <summary>
        /// Initializes a new instance of a ShopDataTableSQLBase.
        /// </summary>
        protected ShopDataTableSQLBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region SelectAllRaw
        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("ShopData");
        }
        #endregion

        #region Select functions
		#region SelectID
        /// <summary>
        /// Returns keys only: each result row becomes a bare HierarchicalBaseEntity that holds
        /// nothing but its ID.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();
            SearchCommand batchCmd = Database.GetSearchCommand("[ShopData]", Mode.Normal, Database);
            batchCmd.Count = count;
            QueryProcessor processor = GetClauseProcessor();
			// Only the id column is added to the select list, so the rows read below carry just
			// the key.
			batchCmd.SelectFields.Add("[ShopData].id");
            processor.Init(batchCmd);
            processor.ProcessQuery(batchCmd, q);
            // A null DataSet or one with no tables leaves the list empty, and the method then
            // returns an empty collection rather than null.
            DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // A NULL id would make Convert.ToInt32 throw InvalidCastException, so
                            // every returned row must have an id.
                            HierarchicalBaseEntity rec = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                            items.Add(rec);
                        }
                    }
                }
                ds.Dispose();
            }
            if (items.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }
            return items;
        }
		#endregion

		#region Select(Query q, int count)
		/// <summary>
		/// Follows the same steps as SelectID but adds no select field and maps whole rows to
		/// ShopData through DataTableToCollection.
		/// </summary>
		public override ShopDataCollection Select(Query q, int count)
		{
			ShopDataCollection items = new ShopDataCollection();
			SearchCommand batchCmd = Database.GetSearchCommand("[ShopData]", Mode.Normal, Database);
			batchCmd.Count = count;
			QueryProcessor processor = GetClauseProcessor();
			processor.Init(batchCmd);
			processor.ProcessQuery(batchCmd, q);
			DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					items = DataTableToCollection(ds.Tables[0]);
				}
				ds.Dispose();
			}
			// An empty result is returned as a fresh collection, so callers get an empty
			// ShopDataCollection and never null.
			if (items.Count == 0)
			{
				return new ShopDataCollection();
			}
			return items;
		}
        #endregion

        #region Select(IntCollection ids)
        public override ShopDataCollection Select(IntCollection ids, bool deleted)
        {
            // An empty ID list returns at once without querying the database, so no statement with
            // an empty IN list is ever built.
            if (ids.Count == 0)
            {
                return new ShopDataCollection();
            }
            ShopDataCollection items = new ShopDataCollection();
            StringBuilder update = new StringBuilder();
            update.Append("SELECT [ShopData].*\r\n");
            update.Append("FROM [ShopData]\r\n");
            update.Append("WHERE ID IN (" + ids.ToString() + ")");
            update.Append(";\r\n");
            DataSet ds = Database.ExecuteSql(update.ToString());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        items = DataTableToCollection(ds.Tables[0]);
                    }
                }
                ds.Dispose();
            }
            if (items.Count == 0)
            {
                return new ShopDataCollection();
            }
            return items;
        }
        #endregion
        #endregion

        #region Get functions
		/// <summary>
		/// The second table is ignored, and the entities come from dt1 alone.
		/// </summary>
		internal ShopDataCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }
        #endregion

        #region Misc
        public override void TruncateTable()
        {
            // DELETE without a WHERE clause removes every row from the table.
            Database.ExecuteNonQuerySql("DELETE FROM [ShopData]");
        }
        #endregion

        #region GetEntity
        /// <summary>
        /// Each column is copied only when the row's table has it, so a partial result such as the
        /// id-only one from SelectID leaves the other properties as they were.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            ShopData rek = (ShopData)entity;
            // A missing ID column or a NULL ID gives ID 0.
            entity.ID = (dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0);
            object obj;

            if (dr.Table.Columns.Contains("cboid"))
            {
                obj = dr["cboid"];
                // Trailing spaces are trimmed and NULL becomes a null string; newcboid, debcode
                // and table follow the same rule.
                rek.CBoID = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("newcboid"))
            {
                obj = dr["newcboid"];
                rek.NewCBoID = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("debcode"))
            {
				obj = dr["debcode"];
				rek.DebCode = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("data"))
            {
                obj = dr["data"];
				// For a NULL data column the existing Document is kept; otherwise a new Document
				// is built from the trimmed text together with the current one.
				rek.Data = obj != DBNull.Value ? new Document(obj.ToString().TrimEnd(" ".ToCharArray()), rek.Data) : rek.Data;
            }
            if (dr.Table.Columns.Contains("status"))
            {
                obj = dr["status"];
				// The (int) cast unboxes, so the column has to come back as a 32-bit int; any
				// other type throws InvalidCastException.
				rek.Status = obj != DBNull.Value ? (int)obj : 0;
            }
            if (dr.Table.Columns.Contains("table"))
            {
				obj = dr["table"];
				rek.Table = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("date"))
            {
                obj = dr["date"];
				// A NULL date is replaced by the current UTC time rather than left empty.
				rek.Date = obj != DBNull.Value ? (DateTime)obj : DateTime.UtcNow;
            }
            if (dr.Table.Columns.Contains("cnt"))
            {
				// A cnt column, when the result has one, is copied into GroupCount.
				rek.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }
            return entity;
        }
        #endregion

        #region InsertCommand
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder update = new StringBuilder();
            ShopData rek = (ShopData)item;
            update.Append("INSERT INTO [ShopData] (");
            Dictionary<string, string> values = InsertUpdateValues(rek, true, keepCM);
            // Both loops walk the same unchanged dictionary, so the n-th column name lines up with
            // the n-th value. The first flag keeps the leading comma off, so N entries give N-1
            // separators.
            bool first = true;
            foreach (KeyValuePair<string, string> kvp in values)
            {
                if (first)
                {
                    update.Append(kvp.Key);
                    first = false;
                }
                else
                {
                    update.Append("," + kvp.Key);
                }
            }
            update.Append(") VALUES (");
            first = true;
            foreach (KeyValuePair<string, string> kvp in values)
            {
                if (first)
                {
                    update.Append(kvp.Value);
                    first = false;
                }
                else
                {
                    update.Append("," + kvp.Value);
                }
            }
            update.Append(");");
            return update.ToString();
        }
        #endregion

        #region InsertUpdateValues
        /// <summary>
        /// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or
        /// modified columns.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(ShopData actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // The ID is written explicitly, so the statement supplies the key itself and the
            // caller must have set it before inserting.
            values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            values.Add("[cboid]", Database.EscapeString(actualItem.CBoID));
            values.Add("[newcboid]", Database.EscapeString(actualItem.NewCBoID));
            values.Add("[debcode]", Database.EscapeString(actualItem.DebCode));
            // Data is written as its OuterXml, so a null Data throws NullReferenceException here.
            values.Add("[data]", Database.EscapeString(actualItem.Data.OuterXml));
            values.Add("[status]", actualItem.Status.ToString(CultureInfo.InvariantCulture));
            values.Add("[table]", Database.EscapeString(actualItem.Table));
            // A null Date is written as the SQL literal null; any other value is converted with
            // ToXmlDate and then escaped as a string.
            values.Add("[date]", actualItem.Date == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Date.Value)));
            return values;
        }
        #endregion

        #region UpdateCommand
        /// <summary>
        /// Every mapped column is set, [id] included, so the row found by item.ID keeps that same
        /// ID after the update.
        /// </summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder update = new StringBuilder();
            ShopData rek = (ShopData)item;
            update.Append("UPDATE [ShopData] SET ");
            Dictionary<string, string> values = InsertUpdateValues(rek, false, keepCM);
            bool first = true;
            foreach (KeyValuePair<string, string> kvp in values)
            {
                if (first)
                {
                    update.Append(kvp.Key + " = " + kvp.Value);
                    first = false;
                }
                else
                {
                    update.Append("," + kvp.Key + " = " + kvp.Value);
                }
            }
            update.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");
            return update.ToString();
        }
        #endregion

        #region DeleteCommand
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder update = new StringBuilder();
            update.Append("DELETE FROM [ShopData] WHERE ID IN (" + ids.ToString() + ");\r\n");
            return update.ToString();
        }
        #endregion

        #region PurgeCommand
        internal override string PurgeCommand()
        {
            StringBuilder update = new StringBuilder();
            // Purge removes, in one statement, every row already marked Deleted=1.
            update.Append("DELETE FROM [ShopData] WHERE DELETED=1;\r\n");
            return update.ToString();
        }
        #endregion

        #region FlagDeleteCommand
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder update = new StringBuilder();
            // The deleted=0 guard means a repeat call changes nothing for rows that are already
            // flagged.
            update.Append("Update [ShopData] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return update.ToString();
        }
        #endregion

        #region UndeleteCommand
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder update = new StringBuilder();
            // Only rows that are currently flagged are reset to 0.
            update.Append("Update [ShopData] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return update.ToString();
        }
        #endregion

        #region GetClauseProcessor
        protected override QueryProcessor GetClauseProcessor()
        {
            return new ShopDataQueryProcessorSQL();
        }
        #endregion

        /// <summary>
        /// Reserves rowsToAllocate consecutive IDs for tableName and returns the first of them; a
        /// request for 0 returns 0 without touching the database. Keys keeps the last handed-out
        /// value for each table.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            if (rowsToAllocate == 0)
            {
                return 0;
            }

            StringBuilder cmd = new StringBuilder();

            cmd.Append("SET NOCOUNT ON;\r\n");
            // XACT_ABORT rolls the whole transaction back on any runtime error, including an int
            // overflow in the additions below.
            cmd.Append("SET XACT_ABORT ON;\r\n");
            cmd.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
            cmd.Append("BEGIN TRANSACTION;\r\n");
            cmd.Append("DECLARE @NewID int;\r\n");
            // SERIALIZABLE plus the TABLOCKX hint hold an exclusive lock on Keys until COMMIT, so
            // concurrent callers for any table take their ranges one after another.
            cmd.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");

            // The first call for a table adds a Keys row at 0, so its first range starts at 1.
            cmd.Append("IF @NewID is null\r\n");
            cmd.Append("    BEGIN\r\n");
            cmd.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
            cmd.Append("        SET @NewID = 0\r\n");
            cmd.Append("    END\r\n");

            cmd.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            cmd.Append("DECLARE @temp table	(cnt int);\r\n");
            cmd.Append("DECLARE @LastId	 int;\r\n");
            cmd.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
            // The candidate range is checked with dynamic SQL so the table name can vary. For
            // LastValue 100 and 5 rows it counts ids 101 to 105; RTRIM strips the padding that the
            // NCHAR(20) cast adds.
            cmd.Append("SET @Sql= 'select COUNT(*) as cnt from [" + tableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            cmd.Append("INSERT INTO @temp exec(@Sql);\r\n");

            cmd.Append("DECLARE @doublecheck INT;\r\n");
            cmd.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");

            // If any ID in the range already exists, the range restarts above the table's MAX(id),
            // which is stored in the @temp column named cnt. With a maximum of 230 and 5 rows,
            // Keys becomes 235 and 231 is returned.
            cmd.Append("IF @doublecheck > 0\r\n");
            cmd.Append("    BEGIN\r\n");
            cmd.Append("        DELETE FROM @temp;\r\n");
            cmd.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + tableName + "]';\r\n");
            cmd.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
            cmd.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            cmd.Append("    END\r\n");

            cmd.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
            cmd.Append("SET @NewID = @NewID + 1\r\n");
            cmd.Append("COMMIT TRANSACTION\r\n");
            // The isolation level set above stays on the connection after COMMIT, so it is put
            // back to READ COMMITTED.
            cmd.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
            cmd.Append("SELECT ISNULL(@NewID,1);\r\n");

            // The scalar is unboxed straight to int, matching the int @NewID selected last, which
            // is the first ID of the reserved block.
            int oldRow = (int)Database.ExecuteScalarSql(cmd.ToString());

            return oldRow;
        }
    }
    #endregion
}
