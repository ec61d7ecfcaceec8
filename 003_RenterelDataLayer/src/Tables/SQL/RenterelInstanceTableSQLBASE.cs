/*
 * Reads and writes [RenterelInstance] rows on SQL Server by generating T-SQL text. The query
 * methods get a SearchCommand from Database and let a new RenterelInstanceQueryProcessorSQL fill
 * it with Init and then ProcessQuery. They run GenerateSql, execute the result and map the first
 * result table, where GetEntity turns one DataRow into an entity. The write methods only return
 * SQL strings, built from the InsertUpdateValues map or from an id list, and leave execution to
 * the caller. AllocateRows reserves a block of ids through the Keys table in one serializable
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using CommonTypes.Entities;
using Renterel.DataLayer;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using System.Globalization;

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// Data access for the RenterelInstance table. It builds select, insert, update, delete and
    /// key-allocation SQL, and it maps rows onto RenterelInstance entities.
    /// </summary>
    public abstract class RenterelInstanceTableSQLBase : RenterelInstanceTable
    {
        #region Constructors
        protected RenterelInstanceTableSQLBase(Administratie database)
            :
            base(database)
        {
        }
        #endregion

        #region public methods
        /// <summary>
        /// Passes the bare table name, without brackets, to the inherited SelectAllRaw.
        /// </summary>
        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("RenterelInstance");
        }

        /// <summary>
        /// Returns only the primary keys that match the query, each wrapped in a
        /// HierarchicalBaseEntity with no other fields loaded. The id column is put in SelectFields
        /// before the processor runs, so every result row carries an id to read; count is handed to
        /// the SearchCommand unchanged.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection tableitems = new HierarchicalBaseEntityCollection();
            //opbouw sql statement
            SearchCommand srchCommand = Database.GetSearchCommand("[RenterelInstance]", Mode.Normal, Database);
            srchCommand.Count = count;
            QueryProcessor clauseProcessor = GetClauseProcessor();
            //idd pk nodig voor lookups
            srchCommand.SelectFields.Add("[RenterelInstance].id");

            clauseProcessor.Init(srchCommand);
            clauseProcessor.ProcessQuery(srchCommand, q);

            string sql = srchCommand.GenerateSql();

            DataSet ds = Database.ExecuteSql(sql);

            // A null DataSet, or one without tables, leaves the collection empty. Only the first
            // table is read, and the DataSet is disposed once its rows are copied.
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            HierarchicalBaseEntity hestenbaseent = new HierarchicalBaseEntity(
                                Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture)
                                );

                            //add item
                            tableitems.Add(hestenbaseent);
                        }
                    }
                }
                ds.Dispose();
                ds = null;
            }

            if (tableitems.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }

            return tableitems;
        }

        /// <summary>
        /// Returns full RenterelInstance entities for the query. A null DataSet or one without tables
        /// yields an empty collection.
        /// </summary>
        public override RenterelInstanceCollection Select(Query q, int count)
        {
            RenterelInstanceCollection tableitems = new RenterelInstanceCollection();
            // Opbouw sql statement
            SearchCommand srchCommand = Database.GetSearchCommand("[RenterelInstance]", Mode.Normal, Database);
            srchCommand.Count = count;

            QueryProcessor clauseProcessor = GetClauseProcessor();
            clauseProcessor.Init(srchCommand);
            clauseProcessor.ProcessQuery(srchCommand, q);

            string sql = srchCommand.GenerateSql();

            DataSet ds = Database.ExecuteSql(sql);
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    tableitems = DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
                ds = null;
            }

            if (tableitems.Count == 0)
            {
                return new RenterelInstanceCollection();
            }
            return tableitems;

        }

        /// <summary>
        /// Loads full entities for a list of ids in one statement. An empty list returns at once,
        /// so no statement with an empty IN () list is sent.
        /// </summary>
        public override RenterelInstanceCollection Select(IntCollection ids, bool deleted)
        {
            if (ids.Count == 0)
            {
                return new RenterelInstanceCollection();
            }

            RenterelInstanceCollection tableitems = new RenterelInstanceCollection();
            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT [RenterelInstance].*\r\n");
            sql.Append("FROM [RenterelInstance]\r\n");
            sql.Append("WHERE ID IN ("+ids.ToString()+")");
            sql.Append(";\r\n");

            DataSet ds = Database.ExecuteSql(sql.ToString());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        tableitems = DataTableToCollection(ds.Tables[0]);
                    }
                }

                ds.Dispose();
                ds = null;
            }

            if (tableitems.Count == 0)
            {
                return new RenterelInstanceCollection();
            }
            return tableitems;
        }
        #endregion public methods

        #region internal methods
        internal RenterelInstanceCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            RenterelInstanceCollection tableitems = DataTableToCollection(dt1);
            //hierarchical returned dus niet gebruikt in x dtable variant
            return tableitems;
        }

        /// <summary>
        /// Removes every row with a DELETE that has no WHERE. The table's entry in Keys is not
        /// touched, so AllocateRows keeps counting from its stored LastValue afterwards.
        /// </summary>
        public override void TruncateTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [RenterelInstance]");
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Copies the columns that exist in the row onto entity, which must be a RenterelInstance
        /// or the cast fails. Columns missing from the row leave their property as it was. ID is
        /// the exception: it becomes 0 when the ID column is absent or DBNull. Example: a row
        /// holding only id and ip sets ID and IP and leaves Guid, Port and LastPoll untouched.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            RenterelInstance actualitem = (RenterelInstance)entity;

            //ID - primary key
            entity.ID = dr.Table.Columns.Contains("ID") ? dr["ID"] != System.DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

            object obj;

            if (dr.Table.Columns.Contains("guid"))
            {
                obj = dr["guid"];
                // TrimEnd strips only trailing spaces, so "abc   " becomes "abc" while leading
                // spaces stay. DBNull becomes null. The ip and port columns below follow the same
                // rule.
                actualitem.Guid = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("ip"))
            {
                obj = dr["ip"];
                actualitem.IP = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("port"))
            {
                obj = dr["port"];
                actualitem.Port = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("lastpoll"))
            {
                obj = dr["lastpoll"];
                // Unlike the string columns, a DBNull lastpoll is not mapped to null but to the
                // current UTC time at the moment of reading.
                actualitem.LastPoll = obj != DBNull.Value ? (System.DateTime)obj : System.DateTime.UtcNow;
            }


            if (dr.Table.Columns.Contains("modified"))
            {
                obj = dr["modified"];
                // The stored value is stamped as UTC without any conversion, and DBNull gives a
                // null Modified. The created column below is handled the same way.
                actualitem.Modified = obj != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)obj, DateTimeKind.Utc) : null;
            }


            if (dr.Table.Columns.Contains("created"))
            {
                obj = dr["created"];
                actualitem.Created = obj != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)obj, DateTimeKind.Utc) : null;
            }

            // group count
            if (dr.Table.Columns.Contains("cnt"))
            {
                // A cnt column, when the result carries one, fills GroupCount; rows without it
                // keep the entity's existing value.
                actualitem.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }

            return entity;
        }

        /// <summary>
        /// Column names and values come from two passes over the same dictionary with no change in
        /// between, so both lists enumerate in the same order and stay aligned. Example: ID 7 with
        /// keepCM false gives INSERT INTO [RenterelInstance]
        /// ([id],[guid],[ip],[port],[lastpoll],[created],[modified]) VALUES (7,...); with the
        /// values in that order. The id is written explicitly, so it must already be set.
        /// </summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            RenterelInstance actualItem = (RenterelInstance)item;

            sql.Append("INSERT INTO [RenterelInstance] (");
            Dictionary<string, string> data = InsertUpdateValues(actualItem, true, keepCM);

            bool first = true;
            foreach (KeyValuePair<string, string> pair in data)
            {
                if (first)
                {
                    sql.Append(pair.Key);
                    first = false;
                }
                else
                {
                    sql.Append("," + pair.Key);
                }
            }

            sql.Append(") VALUES (");

            first = true;
            foreach (KeyValuePair<string, string> pair in data)
            {
                if (first)
                {
                    sql.Append(pair.Value);
                    first = false;
                }
                else
                {
                    sql.Append("," + pair.Value);
                }
            }
            sql.Append(");");
            return sql.ToString();
        }

        /// <summary>
        /// Maps each column to a SQL literal. The id is written as an invariant integer; strings
        /// and dates go through Database.EscapeString, and dates are first formatted by
        /// Conversions.ToXmlDate. With keepCM the entity's own Created and Modified are written, or
        /// the literal null when they are unset. Without keepCM, created is stamped with the
        /// current UTC time only on insert, so an UPDATE leaves created alone, while modified is
        /// stamped on both.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(RenterelInstance actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            data.Add("[id]", ((RenterelInstance)actualItem).ID.ToString(CultureInfo.InvariantCulture));
            data.Add("[guid]", Database.EscapeString(((RenterelInstance)actualItem).Guid));
            data.Add("[ip]", Database.EscapeString(((RenterelInstance)actualItem).IP));
            data.Add("[port]", Database.EscapeString(((RenterelInstance)actualItem).Port));
            data.Add("[lastpoll]", Database.EscapeString(Conversions.ToXmlDate(((RenterelInstance)actualItem).LastPoll)));
            if (keepCM)
            {
                data.Add("[created]", ((RenterelInstance)actualItem).Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(((RenterelInstance)actualItem).Created.Value)));
                data.Add("[modified]", ((RenterelInstance)actualItem).Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(((RenterelInstance)actualItem).Modified.Value)));
            }
            else
            {
                if (insert)
                {
                    data.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
                }
                data.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }
            return data;
        }
        
        /// <summary>
        /// Builds an UPDATE that sets every column in the InsertUpdateValues map, [id] included,
        /// and matches the row on item.ID. Example: ID 7 with keepCM false gives UPDATE
        /// [RenterelInstance] SET [id] = 7,[guid] = ...,[modified] = ... WHERE ID=7;
        /// </summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            RenterelInstance actualItem = (RenterelInstance)item;
            sql.Append("UPDATE [RenterelInstance] SET ");

            Dictionary<string, string> data = InsertUpdateValues(actualItem, false, keepCM);

            bool first = true;
            foreach (KeyValuePair<string, string> pair in data)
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
            sql.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");

            return sql.ToString();
        }

        /// <summary>
        /// Returns text for a physical delete of the listed ids, whatever their deleted flag;
        /// nothing is executed here.
        /// </summary>
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("DELETE FROM [RenterelInstance] WHERE ID IN (" + ids.ToString() + ");\r\n");

            return sql.ToString();
        }

        /// <summary>
        /// Returns text that physically removes every row already flagged deleted=1.
        /// </summary>
        internal override string PurgeCommand()
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("DELETE FROM [RenterelInstance] WHERE DELETED=1;\r\n");

            return sql.ToString();
        }

        /// <summary>
        /// Soft delete that sets deleted=1 and stamps modified with the current UTC time. The AND
        /// deleted=0 condition leaves rows that are already flagged, and their modified time,
        /// unchanged.
        /// </summary>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("Update [RenterelInstance] SET deleted=1, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return sql.ToString();
        }

        /// <summary>
        /// Reverse of FlagDeleteCommand: it clears the flag and stamps modified only on rows
        /// currently flagged deleted=1.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("Update [RenterelInstance] SET deleted=0, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return sql.ToString();

        }
        #endregion protected methods

        #region Private methods

        protected override QueryProcessor GetClauseProcessor()
        {
            RenterelInstanceQueryProcessorSQL qp = new RenterelInstanceQueryProcessorSQL();
            return qp;
        }

        /// <summary>
        /// Reserves rowsToAllocate consecutive ids for tableName in one T-SQL batch and returns the
        /// first of them. The start is the LastValue stored in Keys. If any row already has an id
        /// inside the new range, the start jumps to the table's MAX(id) instead. Keys then stores
        /// start plus rows, and start plus 1 is returned. Example: LastValue 100 and 5 rows reserve
        /// 101 to 105, store 105 and return 101. If id 103 already exists and MAX(id) is 140, the
        /// block becomes 141 to 145 and 141 is returned.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            if (rowsToAllocate == 0)
                return 0;

            StringBuilder sql = new StringBuilder();
            sql.Append("SET NOCOUNT ON;\r\n");

            // MSSQL ISOLATIE 
            sql.Append("SET XACT_ABORT ON;\r\n");
            sql.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
            sql.Append("BEGIN TRANSACTION;\r\n");

            // new rows zit in rowid tabel
            sql.Append("DECLARE @NewID int;\r\n");
            // TABLOCKX inside the serializable transaction takes an exclusive lock on Keys, so a
            // second allocator waits until this one commits and then reads the updated LastValue.
            sql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Database.EscapeString(tableName) + ");\r\n");

            // rowid bestaat nog niet
            sql.Append("IF @NewID is null\r\n");
            sql.Append("    BEGIN\r\n");
            // The first use of a table name creates its Keys row with LastValue 0, so with no
            // existing rows the first block starts at id 1.
            sql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Database.EscapeString(tableName) + ", 0)\r\n");
            sql.Append("        SET @NewID = 0\r\n");
            sql.Append("    END\r\n");

            // dubbelcheck op reeds bestaande rowids
            sql.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            sql.Append("DECLARE @temp table\t(cnt int);\r\n");
            sql.Append("DECLARE @LastId\t int;\r\n");

            sql.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
            // The count runs as dynamic SQL because the table name is only known as text. The
            // range excludes @NewID and includes @LastID, so it covers exactly the ids about to be
            // handed out.
            sql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + tableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            sql.Append("INSERT INTO @temp exec(@Sql);\r\n");

            sql.Append("DECLARE @doublecheck INT;\r\n");
            sql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");

            sql.Append("IF @doublecheck > 0\r\n");
            sql.Append("    BEGIN\r\n");
            sql.Append("        DELETE FROM @temp;\r\n");
            // This branch runs only when the table has rows, so MAX(id) is not null, and the block
            // is placed after every existing id. The value lands in the cnt column of @temp
            // because that table has only that one column.
            sql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + tableName + "]';\r\n");
            sql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");

            sql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            sql.Append("    END\r\n");

            // record wegschrijven
            sql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Database.EscapeString(tableName) + ";\r\n");

            // volgende id
            sql.Append("SET @NewID = @NewID + 1\r\n");

            sql.Append("COMMIT TRANSACTION\r\n");
            // SET TRANSACTION ISOLATION LEVEL lasts for the session, so it is put back to READ
            // COMMITTED for later statements on the same connection.
            sql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");

            // resulterende id wordt teruggeven
            sql.Append("SELECT ISNULL(@NewID,1);\r\n");
            // ISNULL falls back to 1 if @NewID ends up null, and the (int) unboxing relies on this
            // scalar being an int.
            int result = (int)Database.ExecuteScalarSql(sql.ToString());
            return result;
        }
        #endregion
    }
}
