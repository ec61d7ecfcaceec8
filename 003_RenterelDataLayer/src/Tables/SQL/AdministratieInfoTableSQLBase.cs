/*
 * Reads and writes AdministratieInfo rows in the SQL Server [administratieinfo] table by building
 * SQL text and running it through the Master database object. Searches fill a SearchCommand
 * through AdministratieInfoQueryProcessorSQL, and the resulting DataSet is converted with
 * DataTableToCollection. GetEntity maps a single DataRow onto an entity column by column. Inserts
 * and updates share one column-to-literal dictionary from InsertUpdateValues, so both statements
 * cover the same nine columns. Rows are removed either with a hard DELETE or by setting the
 * deleted flag, which Select(ids, false) and PurgeCommand both honour. AllocateRows hands out
 * blocks of new IDs from a Keys table.
 */
#region references

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Data;

#endregion

namespace Renterel.DataLayer.Tables.SQL
{  
    public abstract class AdministratieInfoTableSQLBase : AdministratieInfoTable
    {
        protected AdministratieInfoTableSQLBase(Master database) : base(database)
        {
        }

        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("administratieinfo");
        }

        /// <summary>
        /// Runs a query that selects only the id column, so each returned entity carries nothing
        /// but its ID. Init is called on the command before ProcessQuery, in the same order as in
        /// Select.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection idList = new HierarchicalBaseEntityCollection();

            SearchCommand command = Database.GetSearchCommand("[administratieinfo]", Mode.Normal, Database);
            command.Count = count;
            QueryProcessor clauseProcessor = GetClauseProcessor();
            command.SelectFields.Add("[administratieinfo].id");
            clauseProcessor.Init(command);
            clauseProcessor.ProcessQuery(command, q);
            
            // A null DataSet, or one with no tables, leaves idList empty, and the caller gets an
            // empty collection.
            DataSet ds = Database.ExecuteSql(command.GenerateSql());

            if (ds != null)                                 
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            HierarchicalBaseEntity item = new HierarchicalBaseEntity(
                                Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                            idList.Add(item);
                        }
                    }
                }

                ds.Dispose();
            }

            // Callers always receive a collection and never null, even when no row matched.
            return idList.Count == 0 ? new HierarchicalBaseEntityCollection() : idList;
        }

        /// <summary>
        /// Unlike SelectID, this method adds no select field, so the column list is whatever the
        /// SearchCommand produces. GetEntity still copes when columns are missing, because it
        /// checks for each column before reading it.
        /// </summary>
        public override AdministratieInfoCollection Select(Query q, int count)
        {
            AdministratieInfoCollection administratieInfoList = new AdministratieInfoCollection();

            SearchCommand command = Database.GetSearchCommand("[administratieinfo]", Mode.Normal, Database);

            command.Count = count;

            QueryProcessor clauseProcessor = GetClauseProcessor();
            clauseProcessor.Init(command);
            clauseProcessor.ProcessQuery(command, q);


            DataSet ds = Database.ExecuteSql(command.GenerateSql());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    administratieInfoList = DataTableToCollection(ds.Tables[0]);
                }

                ds.Dispose();
            }

            return administratieInfoList.Count == 0 ? new AdministratieInfoCollection() : administratieInfoList;
        }

        public override AdministratieInfoCollection Select(IntCollection ids, bool deleted)
        {
            // An empty list returns early. Otherwise the statement below would contain "IN ()",
            // which is not valid SQL.
            if (ids.Count == 0)
            {
                return new AdministratieInfoCollection();
            }

            AdministratieInfoCollection administratieInfoList = new AdministratieInfoCollection();

            StringBuilder selectCmd = new StringBuilder();

            selectCmd.Append("SELECT [administratieinfo].*\r\n");
            selectCmd.Append("FROM [administratieinfo]\r\n");

            selectCmd.Append("WHERE ID IN (" + ids.ToString() + ")");

            // When deleted is false, rows flagged deleted=1 are filtered out. When it is true,
            // flagged and unflagged rows are both returned.
            if (!deleted)
            {
                selectCmd.Append(" AND deleted = 0");
            }

            selectCmd.Append(";\r\n");
            DataSet ds = Database.ExecuteSql(selectCmd.ToString());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        administratieInfoList = DataTableToCollection(ds.Tables[0]);
                    }
                }

                ds.Dispose();
            }

            return administratieInfoList.Count == 0 ? new AdministratieInfoCollection() : administratieInfoList;
        }

        /// <summary>
        /// dt2 is ignored; only the first table is converted.
        /// </summary>
        internal AdministratieInfoCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }

        /// <summary>
        /// Removes every row with a plain DELETE. The table's entry in Keys is left alone, so
        /// AllocateRows continues from its stored value.
        /// </summary>
        public override void TruncateTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [administratieinfo]");
        }

        /// <summary>
        /// Each column is read only if the result contains it, so partial selections such as an
        /// id-only query still map. A missing column leaves that property as it was on the entity
        /// passed in. A missing or NULL ID becomes 0.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            AdministratieInfo administratieInfoBase = (AdministratieInfo) entity;

            entity.ID= dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

            object tempItem;

            if (dr.Table.Columns.Contains("naam"))
            {
                tempItem = dr["naam"];
                // TrimEnd strips trailing padding from fixed-width text. NULL becomes null.
                administratieInfoBase.Naam = tempItem != DBNull.Value ? tempItem.ToString().TrimEnd() : null;
            }

            if (dr.Table.Columns.Contains("type"))
            {
                tempItem = dr["type"];
                // A NULL type maps to enum value 0.
                administratieInfoBase.Type = tempItem != DBNull.Value ? (DatabaseType) tempItem : 0;
            }

            if (dr.Table.Columns.Contains("dbnaam"))
            {
                tempItem = dr["dbnaam"];
                administratieInfoBase.DBNaam = tempItem != DBNull.Value ? tempItem.ToString().TrimEnd() : null;
            }

            if (dr.Table.Columns.Contains("dbserver"))
            {
                tempItem = dr["dbserver"];
                administratieInfoBase.DBServer = tempItem != DBNull.Value ? tempItem.ToString().TrimEnd() : null;
            }

            if (dr.Table.Columns.Contains("username"))
            {
                tempItem = dr["username"];
                administratieInfoBase.UserName = tempItem != DBNull.Value ? tempItem.ToString().TrimEnd() : null;
            }

            if (dr.Table.Columns.Contains("password"))
            {
                tempItem = dr["password"];
                administratieInfoBase.Password = tempItem != DBNull.Value ? tempItem.ToString().TrimEnd() : null;
            }

            if (dr.Table.Columns.Contains("deleted"))
            {
                tempItem = dr["deleted"];
                // A NULL deleted flag reads as 0, meaning not deleted.
                administratieInfoBase.Deleted = tempItem != DBNull.Value ? (int) tempItem : 0;
            }

            if (dr.Table.Columns.Contains("lastfqpath"))
            {
                tempItem = dr["lastfqpath"];
                administratieInfoBase.LastFQPath = tempItem != DBNull.Value ? tempItem.ToString().TrimEnd() : null;
            }

            // cnt is present only when the query produced a count column, as grouped queries do.
            // It is copied into GroupCount.
            if (dr.Table.Columns.Contains("cnt"))
            {
                entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }


            return entity;
        }

        /// <summary>
        /// Enumerates the same unchanged dictionary twice, once for the column names and once for
        /// the values, so the two lists line up. Example: "INSERT INTO [administratieinfo]
        /// ([id],[naam],...) VALUES (5,...);". [id] is written from the entity, so the entity must
        /// already have its ID when this runs.
        /// </summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder cmd = new StringBuilder();
            AdministratieInfo administratieInfoBase = (AdministratieInfo) item;

            cmd.Append("INSERT INTO [administratieinfo] (");

            Dictionary<string, string> columns = InsertUpdateValues(administratieInfoBase, true, keepCM);

            // Because this is IB, we can determine the query needed at runtime
            bool firstItem = true;
            foreach (KeyValuePair<string, string> pair in columns)
            {
                if (firstItem)
                {
                    cmd.Append(pair.Key);
                    firstItem = false;
                }
                else
                {
                    cmd.Append("," + pair.Key);
                }
            }
            cmd.Append(") VALUES (");

            firstItem = true;
            foreach (KeyValuePair<string, string> pair in columns)
            {
                if (firstItem)
                {
                    cmd.Append(pair.Value);
                    firstItem = false;
                }
                else
                {
                    cmd.Append("," + pair.Value);
                }
            }

            cmd.Append(");");

            return cmd.ToString();
        }

        /// <summary>
        /// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or
        /// modified columns.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(AdministratieInfo actualItem, bool insert, bool keepCM)
        {
            // Numbers use the invariant culture so they stay plain SQL digits. The type is stored
            // as its integer enum value. Every text column passes through Database.EscapeString.
            // The insert and keepCM arguments don't change the result, so INSERT and UPDATE get
            // identical pairs.
            Dictionary<string, string> columns = new Dictionary<string, string>();
            columns.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            columns.Add("[naam]", Database.EscapeString(actualItem.Naam));
            columns.Add("[type]", ((int)actualItem.Type).ToString(CultureInfo.InvariantCulture));
            columns.Add("[dbnaam]", Database.EscapeString(actualItem.DBNaam));
            columns.Add("[dbserver]", Database.EscapeString(actualItem.DBServer));
            columns.Add("[username]", Database.EscapeString(actualItem.UserName));
            columns.Add("[password]", Database.EscapeString(actualItem.Password));
            columns.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            columns.Add("[lastfqpath]", Database.EscapeString(actualItem.LastFQPath));
            return columns;
        }

        /// <summary>
        /// Sets all nine columns, [id] included, to the entity's current values, then restricts the
        /// statement to the row whose ID equals item.ID. Example: an entity with ID 5 gives "UPDATE
        /// [administratieinfo] SET [id] = 5,[naam] = ... WHERE ID=5;".
        /// </summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder cmd = new StringBuilder();
            AdministratieInfo administratieInfoBase = (AdministratieInfo) item;

            cmd.Append("UPDATE [administratieinfo] SET ");

            Dictionary<string, string> columns = InsertUpdateValues(administratieInfoBase, false, keepCM);

            // Because this is IB, we can determine the query needed at runtime
            bool firstItem = true;
            foreach (KeyValuePair<string, string> pair in columns)
            {
                if (firstItem)
                {
                    cmd.Append(pair.Key + " = " + pair.Value + "");
                    firstItem = false;
                }
                else
                {
                    cmd.Append("," + pair.Key + " = " + pair.Value + "");
                }
            }

            // we need to have an ID for an update
            cmd.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");

            return cmd.ToString();
        }


        /// <summary>
        /// Hard delete: the listed rows are removed whatever their deleted flag.
        /// </summary>
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder cmd = new StringBuilder();

            cmd.Append("DELETE FROM [administratieinfo] WHERE ID IN (" + ids.ToString() + ");\r\n");

            return cmd.ToString();
        }

        /// <summary>
        /// Physically removes only the rows already flagged deleted=1, for example those flagged by
        /// FlagDeleteCommand.
        /// </summary>
        internal override string PurgeCommand()
        {
            StringBuilder cmd = new StringBuilder();

            cmd.Append("DELETE FROM [administratieinfo] WHERE DELETED=1;\r\n");

            return cmd.ToString();
        }

        /// <summary>
        /// The extra "deleted=0" condition skips rows that are already flagged, so they aren't
        /// rewritten or counted as affected.
        /// </summary>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder cmd = new StringBuilder();

            cmd.Append("Update [administratieinfo] SET Deleted=1 " +
                       "WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
                       
            return cmd.ToString();
        }

        /// <summary>
        /// Mirrors FlagDeleteCommand: only rows currently flagged deleted=1 are reset to 0.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder cmd = new StringBuilder();

            cmd.Append("Update [administratieinfo] SET Deleted=0 " +
                       "WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
                       
            return cmd.ToString();
        }

        /// <summary>
        /// Connects this table to the column mappings in AdministratieInfoQueryProcessorSQL.
        /// </summary>
        protected override QueryProcessor GetClauseProcessor()
        {
            return new AdministratieInfoQueryProcessorSQL();
        }

        /// <summary>
        /// Reserves rowsToAllocate consecutive IDs for tableName and returns the first one. Asking
        /// for zero rows returns 0 without touching Keys.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            if (rowsToAllocate == 0)
            {
                return 0;
            }

            // Table name as a bracketed identifier inside a dynamic SQL string literal
            string quotedTableName = (tableName ?? "").Replace("]", "]]").Replace("'", "''");

            StringBuilder sql = new StringBuilder();

            // NOCOUNT suppresses row-count messages from the intermediate statements. XACT_ABORT
            // rolls back the whole transaction on a runtime error, so Keys is never left
            // half-updated.
            sql.Append("SET NOCOUNT ON;\r\n");
            sql.Append("SET XACT_ABORT ON;\r\n");
            // SERIALIZABLE together with the TABLOCKX hint below keeps Keys exclusively locked
            // until COMMIT. Two callers therefore can't read the same LastValue.
            sql.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");

            sql.Append("BEGIN TRANSACTION;\r\n");

            sql.Append("DECLARE @NewID int;\r\n");
            sql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" +
                       Database.EscapeString(tableName) + ");\r\n");
            // The first allocation for a table creates its Keys entry with LastValue 0.
            sql.Append("IF @NewID is null\r\n");
            sql.Append("    BEGIN\r\n");
            sql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Database.EscapeString(tableName) +
                       ", 0)\r\n");
            sql.Append("        SET @NewID = 0\r\n");
            sql.Append("    END\r\n");

            sql.Append("DECLARE @Sql nvarchar(MAX);\r\n");

            sql.Append("DECLARE @temp table\t(cnt int);\r\n");
            sql.Append("DECLARE @LastId\t int;\r\n");

            // The candidate block is (@NewID, @LastID]. Example: LastValue 100 and 5 rows gives
            // IDs 101 to 105.
            sql.Append("SET @LastID = @NewID + " + rowsToAllocate + ";\r\n");

            // See whether there are already rows in the table having ID's that we want to add
            sql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedTableName + "] (READCOMMITTED) where id > '+ " +
                       "RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + " + "rtrim(cast(@LastID as nchar(20)));\r\n");

            // The dynamic count is run into @temp because EXEC's result can only be captured by
            // INSERT ... EXEC. The READCOMMITTED hint in it overrides the SERIALIZABLE level for
            // the scanned table.
            sql.Append("INSERT INTO @temp exec(@Sql);\r\n");

            sql.Append("DECLARE @doublecheck INT;\r\n");
            sql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");

            // If any existing row already uses an ID in the candidate block, Keys is treated as
            // stale and the allocation restarts after the table's current maximum ID.
            sql.Append("IF @doublecheck > 0\r\n");
            sql.Append("    BEGIN\r\n");
            sql.Append("        DELETE FROM @temp;\r\n");

            // MAX(id) is stored in @temp's cnt column. Example: id 103 exists and MAX(id) is 250,
            // so @NewID becomes 250 and the block becomes 251 to 255.
            sql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedTableName + "]';\r\n");
            sql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
            sql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            sql.Append("    END\r\n");

            // Keys records the last ID of the block just reserved: 105 in the plain example, 255
            // in the stale one.
            sql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate + " where TableName=" +
                       Database.EscapeString(tableName) + ";\r\n");

            // LastValue is the last ID already used, so the first ID handed out is one past it.
            sql.Append("SET @NewID = @NewID + 1\r\n");
            sql.Append("COMMIT TRANSACTION\r\n");

            // The isolation level is a session setting in SQL Server. It is reset here so that
            // later statements on the connection run at READ COMMITTED again.
            sql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");

            sql.Append("SELECT ISNULL(@NewID,1);\r\n");

            // The final SELECT is the only result set the batch returns, so its int is the scalar
            // cast here.
            return (int) Database.ExecuteScalarSql(sql.ToString());
        }
    }
}
