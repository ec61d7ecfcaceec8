/*
 * Reads and writes Valuta rows in SQL Server by building T-SQL text and running it through the
 * Database object. Query-driven selects fill a SearchCommand on [Valuta] through the processor
 * from GetClauseProcessor and map the rows back, while Select by IDs writes its own statement and
 * can skip soft-deleted rows. GetEntity copies one row onto a Valuta entity, and
 * InsertUpdateValues supplies the column map used by both the insert and the update text. Deletion
 * is soft by default through the Deleted column: flag, undelete and purge act on it, and
 * AllocateRows reserves blocks of new IDs from the Keys table.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.Sql;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Globalization;

using MelriNor.Data;

using CommonTypes.Entities;
using CommonTypes.Clauses;

namespace Renterel.DataLayer.Tables.SQL
{
    #region class ValutaTableSQLBase
    public abstract class ValutaTableSQLBase : ValutaTable
    {
        #region CTOR
        /// <summary>
        /// Initializes a new instance of a ValutaTableSQLBase.
        /// </summary>
        protected ValutaTableSQLBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region SelectAllRaw
        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("Valuta");
        }
        #endregion

        #region Select functions
		#region SelectID
        /// <summary>
        /// Returns keys only; the select list is narrowed to [Valuta].id and each row becomes a
        /// bare HierarchicalBaseEntity.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();
            SearchCommand batchCmd = Database.GetSearchCommand("[Valuta]", Mode.Normal, Database);
            batchCmd.Count = count;
            QueryProcessor processor = GetClauseProcessor();
			batchCmd.SelectFields.Add("[Valuta].id");
            processor.Init(batchCmd);
            processor.ProcessQuery(batchCmd, q);
            // A null DataSet or one with no tables gives an empty collection rather than null.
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
		/// Same steps as SelectID, except that no select field is added and whole rows are mapped
		/// to Valuta entities.
		/// </summary>
		public override ValutaCollection Select(Query q, int count)
		{
			ValutaCollection items = new ValutaCollection();
			SearchCommand batchCmd = Database.GetSearchCommand("[Valuta]", Mode.Normal, Database);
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
			// An empty result comes back as a new ValutaCollection and never as null.
			if (items.Count == 0)
			{
				return new ValutaCollection();
			}
			return items;
		}
        #endregion

        #region Select(IntCollection ids)
        public override ValutaCollection Select(IntCollection ids, bool deleted)
        {
            // An empty ID list returns at once, so no statement with an empty IN list is built.
            if (ids.Count == 0)
            {
                return new ValutaCollection();
            }
            ValutaCollection items = new ValutaCollection();
            StringBuilder update = new StringBuilder();
            update.Append("SELECT [Valuta].*\r\n");
            update.Append("FROM [Valuta]\r\n");
            update.Append("WHERE ID IN (" + ids.ToString() + ")");
            // With deleted false, rows flagged Deleted=1 are left out; with true, flagged rows are
            // returned as well.
            if (!deleted)
            {
                update.Append(" AND deleted = 0");
            }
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
                return new ValutaCollection();
            }
            return items;
        }
        #endregion
        #endregion

        #region Get functions
		/// <summary>
		/// Only dt1 is mapped, and the second table is ignored.
		/// </summary>
		internal ValutaCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }
        #endregion

        #region Misc
        public override void TruncateTable()
        {
            // DELETE without a WHERE clause removes every row, flagged or not.
            Database.ExecuteNonQuerySql("DELETE FROM [Valuta]");
        }
        #endregion

        #region GetEntity
        /// <summary>
        /// A column is copied only when the result has it, so an id-only row from SelectID sets
        /// nothing but ID.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            Valuta rek = (Valuta)entity;
            // A missing ID column or a NULL ID gives ID 0.
            entity.ID = (dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0);
            object obj;

            if (dr.Table.Columns.Contains("code3"))
            {
                obj = dr["code3"];
                // Trailing spaces are trimmed and NULL becomes a null string; code1 and
                // description follow the same rule.
                rek.Code3 = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("code1"))
            {
                obj = dr["code1"];
                rek.Code1 = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("description"))
            {
				obj = dr["description"];
				rek.Description = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("deleted"))
            {
                obj = dr["deleted"];
				// Deleted is unboxed with an (int) cast, so the column has to come back as a
				// 32-bit int; a NULL reads as 0, meaning not flagged.
				rek.Deleted = obj != DBNull.Value ? (int)obj : 0;
            }
            if (dr.Table.Columns.Contains("cnt"))
            {
				// A cnt column, when present, is copied into GroupCount.
				rek.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }
            return entity;
        }
        #endregion

        #region InsertCommand
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder update = new StringBuilder();
            Valuta rek = (Valuta)item;
            update.Append("INSERT INTO [Valuta] (");
            Dictionary<string, string> values = InsertUpdateValues(rek, true, keepCM);
            // Both loops enumerate the same unchanged dictionary, so the column list and the value
            // list stay in step; first keeps the comma off the front of each list.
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
        protected override Dictionary<string, string> InsertUpdateValues(Valuta actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // The ID is written explicitly, so the caller sets the key before inserting; the
            // statement does not take one from the database.
            values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            values.Add("[code3]", Database.EscapeString(actualItem.Code3));
            values.Add("[code1]", Database.EscapeString(actualItem.Code1));
            values.Add("[description]", Database.EscapeString(actualItem.Description));
            // Deleted is written like every other column, so an update can also set or clear the
            // flag.
            values.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            return values;
        }
        #endregion

        #region UpdateCommand
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder update = new StringBuilder();
            Valuta rek = (Valuta)item;
            update.Append("UPDATE [Valuta] SET ");
            // Every column in the map is set, [id] included, on the row chosen by item.ID.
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
            // A hard delete that ignores the Deleted flag.
            update.Append("DELETE FROM [Valuta] WHERE ID IN (" + ids.ToString() + ");\r\n");
            return update.ToString();
        }
        #endregion

        #region PurgeCommand
        internal override string PurgeCommand()
        {
            StringBuilder update = new StringBuilder();
            // Purge removes only rows that were flagged earlier, so the flag-then-purge pair acts
            // as a two-step delete.
            update.Append("DELETE FROM [Valuta] WHERE DELETED=1;\r\n");
            return update.ToString();
        }
        #endregion

        #region FlagDeleteCommand
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder update = new StringBuilder();
            // The deleted=0 guard leaves rows that are already flagged untouched, so a repeat call
            // changes nothing.
            update.Append("Update [Valuta] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return update.ToString();
        }
        #endregion

        #region UndeleteCommand
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder update = new StringBuilder();
            // Undelete resets only rows that are currently flagged.
            update.Append("Update [Valuta] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return update.ToString();
        }
        #endregion

        #region GetClauseProcessor
        protected override QueryProcessor GetClauseProcessor()
        {
            return new ValutaQueryProcessorSQL();
        }
        #endregion

        /// <summary>
        /// Reserves a block of rowsToAllocate consecutive IDs for tableName and returns its first
        /// ID; asking for 0 returns 0 without a database call.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            if (rowsToAllocate == 0)
            {
                return 0;
            }

            StringBuilder cmd = new StringBuilder();

            cmd.Append("SET NOCOUNT ON;\r\n");
            cmd.Append("SET XACT_ABORT ON;\r\n");
            // SERIALIZABLE together with the TABLOCKX hint on Keys holds an exclusive lock until
            // COMMIT, so two callers cannot read the same LastValue.
            cmd.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
            cmd.Append("BEGIN TRANSACTION;\r\n");
            cmd.Append("DECLARE @NewID int;\r\n");
            cmd.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");

            // A table with no Keys row gets one at 0, so its first block starts at ID 1.
            cmd.Append("IF @NewID is null\r\n");
            cmd.Append("    BEGIN\r\n");
            cmd.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
            cmd.Append("        SET @NewID = 0\r\n");
            cmd.Append("    END\r\n");

            cmd.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            cmd.Append("DECLARE @temp table	(cnt int);\r\n");
            cmd.Append("DECLARE @LastId	 int;\r\n");
            cmd.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
            // This checks that the proposed block is still free. For LastValue 40 and 10 rows it
            // counts ids 41 to 50, with the numbers cast to text and right-trimmed to fit into the
            // dynamic statement.
            cmd.Append("SET @Sql= 'select COUNT(*) as cnt from [" + tableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            cmd.Append("INSERT INTO @temp exec(@Sql);\r\n");

            cmd.Append("DECLARE @doublecheck INT;\r\n");
            cmd.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");

            // When any ID in the block is taken, the block is moved to start after MAX(id), which
            // lands in the @temp column named cnt. With a maximum of 47 and 10 rows, Keys becomes
            // 57 and 48 is returned.
            cmd.Append("IF @doublecheck > 0\r\n");
            cmd.Append("    BEGIN\r\n");
            cmd.Append("        DELETE FROM @temp;\r\n");
            cmd.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + tableName + "]';\r\n");
            cmd.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
            cmd.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            cmd.Append("    END\r\n");

            // Keys records the end of the block, and @NewID is then moved to its first ID.
            cmd.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
            cmd.Append("SET @NewID = @NewID + 1\r\n");
            cmd.Append("COMMIT TRANSACTION\r\n");
            // The isolation level would otherwise stay SERIALIZABLE on the connection after
            // COMMIT.
            cmd.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
            cmd.Append("SELECT ISNULL(@NewID,1);\r\n");

            // The last SELECT yields an int, which is unboxed directly.
            int oldRow = (int)Database.ExecuteScalarSql(cmd.ToString());

            return oldRow;
        }
    }
    #endregion
}
