/*
 * Maps Rekeningkaart entities to and from the [rekeningschema] SQL table. Query-based reads build
 * a SearchCommand that the processor from GetClauseProcessor fills in, run it as a DataSet, and
 * turn the rows into entities through GetEntity, which accepts any subset of columns. Writes are
 * plain SQL strings: InsertCommand and UpdateCommand draw column and literal pairs from
 * InsertUpdateValues, the delete variants build ID IN lists, and the command builders return the
 * text without running it. AllocateRows reserves a block of ids through a Keys table inside one
 * serializable transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Renterel.DataLayer;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using System.Text;

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// Adds no fields of its own and works entirely through the inherited Database and the base
    /// table contract.
    /// </summary>
    public abstract class RekeningkaartTableSQLBase : RekeningkaartTable
    {
        protected RekeningkaartTableSQLBase(Administratie database) : base(database) { }

        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("rekeningschema");
        }

        /// <summary>
        /// Reads only id and parentid for the rows matching q, capped by count, into light
        /// hierarchy entities. GetEntity is not used here, so the two columns are converted
        /// directly.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection cC = new HierarchicalBaseEntityCollection();
            SearchCommand sC = Database.GetSearchCommand("[rekeningschema]", Mode.Normal, Database);
            sC.Count = count;
            QueryProcessor db = this.GetClauseProcessor();
            sC.SelectFields.Add("[rekeningschema].id");
            sC.SelectFields.Add("[rekeningschema].parentid");
            db.Init(sC);
            db.ProcessQuery(sC, q);
            DataSet ds = Database.ExecuteSql(sC.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        HierarchicalBaseEntity ent;
                        ent = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                        // Requires a non-NULL integer parentid in every matched row, because a
                        // DBNull value cannot be unboxed to int.
                        ent.ParentID = (int)dr["parentid"];
                        cC.Add(ent);
                    }
                ds.Dispose();
            }
            // An empty result gives a fresh empty collection, so callers get a collection and not
            // null whenever ExecuteSql returns nothing.
            if (cC.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }
            return cC;
        }

        /// <summary>
        /// Full-row read: the processor turns q into SQL on a command capped by count, and only the
        /// first result table is converted through DataTableToCollection.
        /// </summary>
        public override RekeningkaartCollection Select(Query q, int count)
        {
            RekeningkaartCollection cC = new RekeningkaartCollection();
            SearchCommand sC = Database.GetSearchCommand("[rekeningschema]", Mode.Normal, Database);
            sC.Count = count;
            QueryProcessor db = this.GetClauseProcessor();
            db.Init(sC);
            db.ProcessQuery(sC, q);
            DataSet ds = Database.ExecuteSql(sC.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                    cC = DataTableToCollection(ds.Tables[0]);

                ds.Dispose();
            }
            if (cC.Count == 0)
            {
                return new RekeningkaartCollection();
            }
            return cC;
        }

        /// <summary>
        /// Fetches rows by id with a hand-built statement instead of the query processor; an empty
        /// id list returns straight away without touching the database.
        /// </summary>
        public override RekeningkaartCollection Select(IntCollection ids, bool deleted)
        {
            if (ids.Count == 0)
            {
                return new RekeningkaartCollection();
            }
            RekeningkaartCollection cC = new RekeningkaartCollection();
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT [rekeningschema].*\r\n");
            sb.Append("FROM [rekeningschema]\r\n");
            // The text of ids.ToString() is placed inside the IN list unchanged.
            sb.Append("WHERE ID IN (" + ids.ToString() + ")");
            // With deleted false, only rows with deleted = 0 are returned; with true, flagged and
            // unflagged rows alike come back.
            if (!deleted)
                sb.Append(" AND deleted = 0");
            sb.Append(";\r\n");
            DataSet ds = Database.ExecuteSql(sb.ToString());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                    cC = DataTableToCollection(ds.Tables[0]);
                ds.Dispose();
            }
            if (cC.Count == 0)
            {
                return new RekeningkaartCollection();
            }
            return cC;
        }

        /// <summary>
        /// Delegates to the one-table overload using dt1.
        /// </summary>
        internal RekeningkaartCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }

        #region Modify table
        /// <summary>Delete all rows in table</summary>
        public override void TruncateTable()
        {
            // Removes every row of [rekeningschema] and nothing else; RekeningkaartTableSQL
            // overrides this to clear the type 1 report links as well.
            string sql;
            sql = "DELETE FROM [rekeningschema]";
            Database.ExecuteNonQuerySql(sql);
        }
        #endregion

        #region protected functions
        /// <summary>Convert DataRow to Entity</summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            // Fills the entity that is passed in from one row and returns that same instance. Each
            // column is read only if the row's table has it, so partial selects leave the other
            // properties as they were. NULL handling differs per column: code and defaulttgr
            // become null, btwcode becomes B36(0), the text fields become null, parentid and
            // deleted become 0, and balansvw becomes Anders.
            Rekeningkaart actualEntity;
            object val;
            actualEntity = (Rekeningkaart)entity;
            // A missing or NULL ID column gives ID 0.
            entity.ID = dr.Table.Columns.Contains("ID") ? (dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;
            if (dr.Table.Columns.Contains("code"))
            {
                val = dr["code"];
                // The stored value must be a boxed long for this cast to work; B36 wraps that
                // number.
                if (val != DBNull.Value)
                    actualEntity.Code = new B36((long)val);
                else
                    actualEntity.Code = null;

            }
            if (dr.Table.Columns.Contains("description"))
            {
                val = dr["description"];
                // Only trailing spaces are trimmed; leading spaces are kept.
                actualEntity.Description = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("type"))
            {
                val = dr["type"];
                // A null type falls back to Grootboek, and a null subtype falls back to
                // Binnenland.
                actualEntity.Type = (RekeningkaartType)(val != DBNull.Value ? (int)((RekeningkaartType)val) : (int)RekeningkaartType.Grootboek);
            }
            if (dr.Table.Columns.Contains("subtype"))
            {
                val = dr["subtype"];
                actualEntity.SubType = (RekeningkaartSubtype)(val != DBNull.Value ? (int)((RekeningkaartSubtype)val) : (int)RekeningkaartSubtype.Binnenland);
            }
            if (dr.Table.Columns.Contains("btwcode"))
            {
                val = dr["btwcode"];
                // A NULL btwcode gives B36(0) rather than the null used for code and defaulttgr.
                if (val != DBNull.Value)
                    actualEntity.BTWCode = new B36((long)val);
                else
                    actualEntity.BTWCode = new B36(0);
            }
            if (dr.Table.Columns.Contains("defaultdesc"))
            {
                val = dr["defaultdesc"];
                actualEntity.DefaultDesc = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("balansvw"))
            {
                val = dr["balansvw"];
                // A NULL balansvw falls back to BalansVW.Anders.
                actualEntity.BalansVW = (BalansVW)(val != DBNull.Value ? (int)((BalansVW)val) : (int)BalansVW.Anders);
            }
            if (dr.Table.Columns.Contains("parentid"))
            {
                val = dr["parentid"];
                actualEntity.ParentID = val != DBNull.Value ? (int)val : 0;
            }
            if (dr.Table.Columns.Contains("deleted"))
            {
                val = dr["deleted"];
                actualEntity.Deleted = val != DBNull.Value ? (int)val : 0;
            }

            if (dr.Table.Columns.Contains("defaulttgr"))
            {
                val = dr["defaulttgr"];
                if (val != DBNull.Value)
                    actualEntity.DefaultTgr = new B36((long)val);
                else
                    actualEntity.DefaultTgr = null;

            }
            if (dr.Table.Columns.Contains("extra"))
            {
                val = dr["extra"];
                // The stored text is passed together with the entity's current Extra to build a
                // new Document; a NULL column leaves Extra unchanged.
                actualEntity.Extra = val != DBNull.Value ? new Document(val.ToString().TrimEnd(" ".ToCharArray()), actualEntity.Extra) : actualEntity.Extra;
            }
            if (dr.Table.Columns.Contains("modified"))
            {
                val = dr["modified"];
                // Stored timestamps are read as UTC; a NULL gives a null Modified or Created.
                actualEntity.Modified = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("created"))
            {
                val = dr["created"];
                actualEntity.Created = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("parentid"))
                actualEntity.ParentID = dr["ParentID"] != DBNull.Value ? (int)dr["ParentID"] : 0;
            // The cnt column appears only in grouped results, where it feeds GroupCount.
            if (dr.Table.Columns.Contains("cnt"))
                actualEntity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            return entity;
        }

        /// <summary>create an insert string for this entity</summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            // Column names and values are written in two loops over the same dictionary; because
            // it is not changed between the loops, both enumerate in the same order and each value
            // lines up with its column. For example, pairs [id]=5 and [code]=null give "INSERT
            // INTO [rekeningschema] ([id],[code]) VALUES (5,null);".
            StringBuilder sb = new StringBuilder();
            Rekeningkaart actualItem = (Rekeningkaart)item;
            sb.Append("INSERT INTO [rekeningschema] (");
            Dictionary<string, string> keyValues = InsertUpdateValues(actualItem, true, keepCM);
            bool firstField = true;
            foreach (KeyValuePair<string, string> pair in keyValues)
            {
                if (firstField)
                {
                    sb.Append(pair.Key);
                    firstField = false;
                }
                else
                    sb.Append("," + pair.Key);
            }
            sb.Append(") VALUES (");
            firstField = true;

            foreach (KeyValuePair<string, string> pair in keyValues)
            {
                if (firstField)
                {
                    sb.Append(pair.Value);
                    firstField = false;
                }
                else
                    sb.Append("," + pair.Value);
            }
            sb.Append(");");
            return sb.ToString();
        }
        /// <summary>
        /// Returns column names mapped to finished SQL literals: numbers in invariant culture,
        /// strings and dates passed through EscapeString, and missing B36 values as the word null.
        /// Insert and update use the same set, so an UPDATE also writes [id].
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(Rekeningkaart actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[code]", actualItem.Code == null ? "null" : actualItem.Code.Value.ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[description]", Renterel.DataLayer.Database.EscapeString(actualItem.Description));
            keyValues.Add("[type]", ((int)actualItem.Type).ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[subtype]", ((int)actualItem.SubType).ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[btwcode]", actualItem.BTWCode == null ? "null" : actualItem.BTWCode.Value.ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[defaultdesc]", Renterel.DataLayer.Database.EscapeString(actualItem.DefaultDesc));
            keyValues.Add("[balansvw]", ((int)actualItem.BalansVW).ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            keyValues.Add("[defaulttgr]", actualItem.DefaultTgr == null ? "null" : actualItem.DefaultTgr.Value.ToString(CultureInfo.InvariantCulture));
            // Extra is read without a null check, so it must be set on the entity before any
            // insert or update.
            keyValues.Add("[extra]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra.OuterXml));
            if (!keyValues.ContainsKey("[parentid]"))
                keyValues.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
            // With keepCM the entity's own Created and Modified are written (null when missing);
            // without it, the current UTC time is stamped.
            if (keepCM)
            {
                keyValues.Add("[created]", actualItem.Created == null ? "null" : Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
                keyValues.Add("[modified]", actualItem.Modified == null ? "null" : Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
            }
            else
            {
                // Created is stamped only on insert, so an update with keepCM false leaves the
                // stored created value alone and refreshes only modified.
                if (insert)
                {
                    keyValues.Add("[created]", Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
                }
                keyValues.Add("[modified]", Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }
            return keyValues;
        }

        /// <summary>create an update string for this entity</summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            // Turns each pair into "column = value", joins them with commas, and limits the update
            // to the entity's own ID.
            StringBuilder sb = new StringBuilder();
            Rekeningkaart actualItem = (Rekeningkaart)item;
            sb.Append("UPDATE [rekeningschema] SET ");
            bool firstField = true;
            Dictionary<string, string> keyValues = InsertUpdateValues(actualItem, false, keepCM);

            foreach (KeyValuePair<string, string> pair in keyValues)
            {
                if (firstField)
                {
                    sb.Append(pair.Key + " = " + pair.Value);
                    firstField = false;
                }
                else
                    sb.Append("," + pair.Key + " = " + pair.Value);
            }
            sb.Append(" WHERE ID=" + item.ID + ";\r\n");
            return sb.ToString();
        }

        /// <summary>create a delete string for the ids</summary>
        internal override string DeleteCommand(IntCollection ids)
        {
            // Hard-deletes the listed ids, whereas FlagDeleteCommand only sets the flag.
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM [rekeningschema] WHERE ID IN (" + ids.ToString() + ");\r\n");
            return sb.ToString();
        }

        internal override string PurgeCommand()
        {
            StringBuilder sb = new StringBuilder();
            // Permanently removes the rows that were flagged earlier with deleted=1.
            sb.Append("DELETE FROM [rekeningschema] WHERE DELETED=1;\r\n");
            return sb.ToString();
        }

        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();
            // The deleted=0 condition skips rows that are already flagged, so their modified time
            // is not moved; UndeleteCommand mirrors this with deleted=1.
            sb.Append("Update [rekeningschema] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return sb.ToString();
        }

        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Update [rekeningschema] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return sb.ToString();
        }

        protected override QueryProcessor GetClauseProcessor()
        {
            // Supplies the processor that both query-based reads use to turn a Query into SQL; a
            // new instance is made on each call.
            return new RekeningkaartQueryProcessorSQL();
        }
        #endregion

        #region IDAllocation
        /// <summary>
        /// Reserves rowsToAllocate consecutive ids for tableName and returns the first of them;
        /// asking for 0 returns 0 without any database call.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            if (rowsToAllocate == 0)
                return 0;
            // The name goes inside brackets within a dynamic SQL string literal, so ] is doubled
            // for the identifier and ' for the literal; a null name becomes empty here.
            string quotedTableName = (tableName ?? string.Empty).Replace("]", "]]").Replace("'", "''");
            StringBuilder sb;
            sb = new StringBuilder();
            sb.Append("SET NOCOUNT ON;\r\n");
            // XACT_ABORT rolls back the whole transaction on a runtime error. SERIALIZABLE
            // together with the TABLOCKX hint on Keys holds an exclusive lock until commit, so two
            // callers cannot read the same LastValue.
            sb.Append("SET XACT_ABORT ON;\r\n");
            sb.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
            sb.Append("BEGIN TRANSACTION;\r\n");
            sb.Append("DECLARE @NewID int;\r\n");
            sb.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");
            // The first allocation for a table creates its Keys row, with the counter starting at
            // 0.
            sb.Append("IF @NewID is null\r\n");
            sb.Append("    BEGIN\r\n");
            sb.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
            sb.Append("        SET @NewID = 0\r\n");
            sb.Append("    END\r\n");
            sb.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            sb.Append("DECLARE @temp table\t(cnt int);\r\n");
            sb.Append("DECLARE @LastId\t int;\r\n");
            sb.Append("SET @LastID = @NewID + " + rowsToAllocate + ";\r\n");
            // Counts the rows whose ids already fall in the proposed block (NewID, NewID +
            // rowsToAllocate]; a count above zero means the counter is behind the table.
            sb.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            sb.Append("INSERT INTO @temp exec(@Sql);\r\n");
            sb.Append("DECLARE @doublecheck INT;\r\n");
            sb.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
            sb.Append("IF @doublecheck > 0\r\n");
            sb.Append("    BEGIN\r\n");
            sb.Append("        DELETE FROM @temp;\r\n");
            // On a collision the block restarts after the table's current maximum id, with the cnt
            // column of @temp reused to hold that maximum. Example with LastValue 100 and 5 rows
            // requested: if id 103 exists and MAX(id) is 240, LastValue becomes 245 and 241 is
            // returned. Without a collision, LastValue becomes 105 and 101 is returned.
            sb.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedTableName + "]';\r\n");
            sb.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
            sb.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            sb.Append("    END\r\n");
            sb.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");
            sb.Append("SET @NewID = @NewID + 1\r\n");
            sb.Append("COMMIT TRANSACTION\r\n");
            // The isolation level stays set on the session, so it is put back to READ COMMITTED
            // after the commit.
            sb.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
            // Returns 1 if @NewID ended up NULL.
            sb.Append("SELECT ISNULL(@NewID,1);\r\n");
            return (int)Database.ExecuteScalarSql(sb.ToString());
        }
        #endregion
    }
}
