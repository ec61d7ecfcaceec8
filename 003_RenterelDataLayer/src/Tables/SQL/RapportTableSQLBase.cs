/*
 * Implements SQL storage of rapport rows for the RapportTable contract. It reads rows into Rapport
 * entities and returns INSERT, UPDATE, DELETE, purge, soft-delete and undelete statements as
 * strings. Query-based selects go through a SearchCommand filled by the processor from
 * GetClauseProcessor, while selects by id build their SQL directly. GetEntity maps a DataRow to a
 * Rapport and tolerates missing columns, so partial and grouped results load as well.
 * InsertCommand and UpdateCommand share one column-to-literal map, and AllocateRows reserves
 * blocks of new ids from a Keys table inside a single serializable transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQL
{
    public abstract class RapportTableSQLBase : RapportTable
    {
        protected RapportTableSQLBase(Administratie database) : base(database) {}

        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("rapport");
        }

        /// <summary>
        /// Selects only [rapport].id for the query and wraps each id in a HierarchicalBaseEntity;
        /// no data gives a new empty collection.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, Int32 count)
        {
            HierarchicalBaseEntityCollection work = new HierarchicalBaseEntityCollection();

            SearchCommand cmd = Database.GetSearchCommand("[rapport]", Renterel.DataLayer.Mode.Normal, Database);
            cmd.Count = count;

            QueryProcessor clausePro = this.GetClauseProcessor();
            cmd.SelectFields.Add("[rapport].id");
            clausePro.Init(cmd);
            clausePro.ProcessQuery(cmd, q);

            DataSet ds = Database.ExecuteSql(cmd.GenerateSql());

            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Convert.ToInt32 with the invariant culture accepts the id whichever
                        // numeric type the provider returns.
                        HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                        work.Add(entity);
                    }
                }
                ds.Dispose();
            }
            if (work.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }
            return(work);
        }
        
        /// <summary>
        /// Runs a clause-processed query and maps the first result table through
        /// DataTableToCollection; when there is no data the result is a new empty collection.
        /// </summary>
        public override RapportCollection Select(Query q, Int32 count)
        {
            RapportCollection work = new RapportCollection();

            SearchCommand cmd = Database.GetSearchCommand("[rapport]", Renterel.DataLayer.Mode.Normal, Database);
            cmd.Count = count;

            QueryProcessor clausePro = this.GetClauseProcessor();
            clausePro.Init(cmd);
            clausePro.ProcessQuery(cmd, q);

            DataSet ds = Database.ExecuteSql(cmd.GenerateSql());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    work = DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
            }
            if (work.Count == 0)
            {
                return new RapportCollection();
            }
            return(work);
        }

        /// <summary>
        /// An empty id list returns at once without touching the database; deleted rows are
        /// excluded unless deleted is true.
        /// </summary>
        public override RapportCollection Select(IntCollection ids, bool deleted)
        {
            if (ids.Count == 0)
            {
                return new RapportCollection(); 
            }

            RapportCollection work = new RapportCollection();

            StringBuilder queryCmd = new StringBuilder();

            queryCmd.Append("SELECT [rapport].*\r\n");
            queryCmd.Append("FROM [rapport]\r\n");
            queryCmd.Append("WHERE ID IN (" + ids.ToString() + ")");
            if (!deleted)
            {
                queryCmd.Append(" AND deleted = 0");
            }
            queryCmd.Append(";\r\n");

            DataSet ds1 = Database.ExecuteSql(queryCmd.ToString());

            if (ds1 != null)
            {
                if (ds1.Tables.Count > 0 && ds1.Tables.Count > 0)
                {
                    work = DataTableToCollection(ds1.Tables[0]);
                }
                ds1.Dispose();
            }
            if (work.Count == 0)
            {
                return new RapportCollection(); 
            }
            return (work);
        }

        internal RapportCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }

        /// <summary>
        /// Clears only [rapport]; RapportTableSQL clears the link table before calling this.
        /// </summary>
        public override void TruncateTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [rapport]");              
        }

        /// <summary>
        /// Fills the given Rapport only from columns present in the row's table, so a narrow select
        /// leaves the other properties as they were, except ID, which becomes 0 when its column is
        /// absent or null.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            Rapport item = (Rapport) entity;

            item.ID = dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;
            Object val;
            if (dr.Table.Columns.Contains("code"))
            {
                val = dr["code"];
                if (val != DBNull.Value) item.Code = new B36((Int64)val); else item.Code = null;
            }
            if (dr.Table.Columns.Contains("description"))
            {
                val = dr["description"];
                // Trailing spaces are removed, so "abc  " loads as "abc"; a database null stays
                // null.
                item.Description = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("deleted"))
            {
                val = dr["deleted"];
                item.Deleted = val != DBNull.Value ? (Int32) val : 0;
            }
            if (dr.Table.Columns.Contains("system"))
            {
                val = dr["system"];
                item.System = val != DBNull.Value ? (Boolean)val : false;
            }
            if (dr.Table.Columns.Contains("filters"))
            {
                val = dr["filters"];
                item.Filters = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("niettotaliseren"))
            {
                val = dr["niettotaliseren"];
                item.NietTotaliseren = val != DBNull.Value ? (Int32) val : 0;
            }
            if (dr.Table.Columns.Contains("modified"))
            {
                val = dr["modified"];
                // Stored times are read as UTC, matching the UtcNow stamps written by
                // InsertUpdateValues.
                item.Modified = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("created"))
            {
                val = dr["created"];
                item.Created = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
            // When the result has a cnt column, its value goes into GroupCount.
            if (dr.Table.Columns.Contains("cnt"))
            {
                item.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }
            return(entity);
        }

        /// <summary>
        /// Builds INSERT INTO [rapport] (columns) VALUES (values) from the shared map; both loops
        /// walk the same unchanged dictionary, so each value lines up with its column.
        /// </summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder insertCmd = new StringBuilder();

            Rapport queryItem = (Rapport) item;

            insertCmd.Append("INSERT INTO [rapport] (");

            Dictionary<string, string> insertUpdateValues = InsertUpdateValues(queryItem, true, keepCM);
            Boolean first = true;
            foreach (KeyValuePair<string, string> item1 in insertUpdateValues)
            {
                if (first)
                {
                    insertCmd.Append(item1.Key);
                    first = false;
                }
                else
                {
                    insertCmd.Append("," + item1.Key);
                }
            }

            insertCmd.Append(") VALUES (");
            first = true;
            foreach (KeyValuePair<string, string> item1 in insertUpdateValues)
            {
                if (first)
                {
                    insertCmd.Append(item1.Value);
                    first = false;
                }
                else
                {
                    insertCmd.Append("," + item1.Value);
                }
            }

            insertCmd.Append(");");

            return insertCmd.ToString();
        }

        /// <summary>
        /// Column-to-SQL-literal map shared by INSERT and UPDATE. Created is written only on insert
        /// unless keepCM keeps the entity's own stamps.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(Rapport actualItem, bool insert, bool keepCM)
        {
            // [id] is in the map, so the caller supplies ids (see AllocateRows), and an UPDATE
            // rewrites id with the same value it filters on; without keepCM an UPDATE leaves the
            // stored created value unchanged, while modified always becomes the current UTC time.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            // A null Code becomes the SQL literal null rather than a quoted string.
            values.Add("[code]", actualItem.Code == null ? "null" : actualItem.Code.Value.ToString(CultureInfo.InvariantCulture));
            values.Add("[description]", Database.EscapeString(actualItem.Description));
            values.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            values.Add("[system]", actualItem.System ? "1" : "0");
            values.Add("[filters]", Database.EscapeString(actualItem.Filters));
            values.Add("[niettotaliseren]", actualItem.NietTotaliseren.ToString(CultureInfo.InvariantCulture));
            if (keepCM)
            {
                values.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Created.Value)));
                values.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(MelriNor.Conversions.ToXmlDate(actualItem.Modified.Value)));
            }
            else
            {
                if (insert)
                {
                    values.Add("[created]", Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
                }
                values.Add("[modified]", Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }
            return values;
        }

        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder updateCmd = new StringBuilder();
            Rapport queryItem = (Rapport) item;

            updateCmd.Append("UPDATE [rapport] SET ");

            Dictionary<string, string> insertUpdateValues = InsertUpdateValues(queryItem, false, keepCM);

            Boolean first = true;
            foreach (KeyValuePair<string, string> item1 in insertUpdateValues)
            {
                if (first)
                {
                    updateCmd.Append(item1.Key + " = " + item1.Value);
                    first = false;
                }
                else
                {
                    updateCmd.Append("," + item1.Key + " = " + item1.Value);
                }
            }

            // Targets the single row with the entity's ID; the trailing line break lets several
            // statements be joined into one batch.
            updateCmd.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");

            return updateCmd.ToString();
        }
        /// <summary>
        /// Hard-deletes the listed ids whether or not they are flagged deleted.
        /// </summary>
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder deleteCmd = new StringBuilder();

            deleteCmd.Append("DELETE FROM [rapport] WHERE ID IN ("
                 + ids.ToString() + ");\r\n");

            return deleteCmd.ToString();
        }

        /// <summary>
        /// Removes every soft-deleted row in one statement.
        /// </summary>
        internal override string PurgeCommand()
        {
            StringBuilder deleteCmd = new StringBuilder();

            deleteCmd.Append("DELETE FROM [rapport] WHERE DELETED=1;\r\n");

            return deleteCmd.ToString();
        }

        /// <summary>
        /// Only rows still at deleted=0 change, so rows that are already flagged keep their earlier
        /// modified time.
        /// </summary>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder deleteCmd = new StringBuilder();

            deleteCmd.Append("Update [rapport] SET deleted=1, [modified]="
                + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow))
                + " WHERE id IN ("
                 + ids.ToString() + ") AND deleted=0;\r\n");

            return deleteCmd.ToString();
        }

        /// <summary>
        /// Only rows at deleted=1 are restored and stamped with a new modified time.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder deleteCmd = new StringBuilder();

            deleteCmd.Append("Update [rapport] SET deleted=0, [modified]="
                + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow))
                + " WHERE id IN ("
                 + ids.ToString() + ") AND deleted=1;\r\n");

            return deleteCmd.ToString();
        }

        protected override QueryProcessor GetClauseProcessor()
        {
            return new RapportQueryProcessorSQL();
        }


        /// <summary>
        /// Reserves rowsToAllocate consecutive ids for tableName and returns the first one; a
        /// request for zero returns 0 without touching the database.
        /// </summary>
        internal override Int32 AllocateRows(String tableName, Int32 rowsToAllocate)
        {
            if (rowsToAllocate == 0)
            {
                return(0);
            }
            // Doubles ] and ' because the name is placed inside brackets within a quoted string
            // that is then run through exec.
            String safeTableName = (tableName ?? "").Replace("]", "]]").Replace("'", "''");
            StringBuilder selCmd = new StringBuilder();
            selCmd.Append("SET NOCOUNT ON;\r\n");
            selCmd.Append("SET XACT_ABORT ON;\r\n");
            // SERIALIZABLE together with TABLOCKX on Keys makes concurrent allocations for the
            // table wait, so two callers cannot get the same range; XACT_ABORT rolls back the
            // whole transaction on any error.
            selCmd.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
            selCmd.Append("BEGIN TRANSACTION;\r\n");
            selCmd.Append("DECLARE @NewID int;\r\n");
            selCmd.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");
            // The first allocation for a table creates its Keys row, starting at 0.
            selCmd.Append("IF @NewID is null\r\n");
            selCmd.Append("    BEGIN\r\n");
            selCmd.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
            selCmd.Append("        SET @NewID = 0\r\n");
            selCmd.Append("    END\r\n");
            selCmd.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            selCmd.Append("DECLARE @temp table	(cnt int);\r\n");
            selCmd.Append("DECLARE @LastId	 int;\r\n");
            selCmd.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
            // Counts existing rows inside the range about to be handed out; for example, LastValue
            // 100 with 5 rows checks ids 101 to 105.
            selCmd.Append("SET @Sql= 'select COUNT(*) as cnt from [" + safeTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            selCmd.Append("INSERT INTO @temp exec(@Sql);\r\n");
            selCmd.Append("DECLARE @doublecheck INT;\r\n");
            selCmd.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
            // If any id in that range is taken, the block restarts after the table's highest id;
            // for example, MAX(id) 230 gives ids 231 to 235 and stores LastValue 235.
            selCmd.Append("IF @doublecheck > 0\r\n");
            selCmd.Append("    BEGIN\r\n");
            selCmd.Append("        DELETE FROM @temp;\r\n");
            selCmd.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + safeTableName + "]';\r\n");
            selCmd.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
            selCmd.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            selCmd.Append("    END\r\n");
            selCmd.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
            // Turns the last used value into the first id of the new block; without collisions the
            // earlier example stores 105 and returns 101.
            selCmd.Append("SET @NewID = @NewID + 1\r\n");
            selCmd.Append("COMMIT TRANSACTION\r\n");
            // Restores the default isolation level so later statements on the same connection do
            // not stay serializable.
            selCmd.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
            // Falls back to 1 if @NewID ends up null.
            selCmd.Append("SELECT ISNULL(@NewID,1);\r\n");
            return (Int32)Database.ExecuteScalarSql(selCmd.ToString());
        }
    }
}
