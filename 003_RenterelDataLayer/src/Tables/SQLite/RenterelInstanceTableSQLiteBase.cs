/*
 * Builds and runs the SQLite statements for the RenterelInstance table: selects driven by a query
 * or by an id list, row-to-entity mapping, insert, update, delete, soft-delete flags, purge and
 * block id allocation. Query selects fill a SearchCommand through the table's QueryProcessor, and
 * the first DataTable of the result is turned into entities. InsertCommand and UpdateCommand share
 * one column-to-literal dictionary from InsertUpdateValues, so a column added there appears in
 * both statements. The command methods only return SQL text and leave running it to the caller.
 * AllocateRows reserves id ranges through a [keys] table that holds the last value handed out for
 * each table name.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
    using CommonTypes.Clauses;
    using CommonTypes.Entities;
    using MelriNor;
    using MelriNor.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Text;
    using DateTime = System.DateTime;

    /// <summary>
    /// Object to manipulate RenterelInstance table.
    /// </summary>
    public abstract class RenterelInstanceTableSQLiteBase : RenterelInstanceTable
    {
        #region Constructor
        /// <summary>
        /// Object to manipulate RenterelInstance table.
        /// </summary>
        /// <param name="database"></param>
        protected RenterelInstanceTableSQLiteBase(Administratie database)
            : base(database)
        {
        }
        #endregion

        #region SelectRaw
        /// <summary>
        /// Select all from table
        /// </summary>
        public override RawTable SelectAllRaw()
        {
            // Reads every row and column of the RenterelInstance table without query processing.
            return this.SelectAllRaw(@"RenterelInstance");
        }
        #endregion

        #region Select
        /// <summary>
        /// Selects a subset of Instances that meet the conditions specified.
        /// </summary>
        /// <remarks>
        /// Multiple entities and multiple criteria can be specified.
        /// For example:
        /// get all the Instances where the first name starts with 'S' or the 
        /// last name starts with 'S' would be
        /// Query q = new 
        /// Query();
        /// q.Criteria.Add(
        /// ClauseEntity.InstanceFirstname,
        /// MatchType.StartsWith,
        /// "S");
        /// q.Conditions.Add(
        /// ConditionOp.OR);
        /// q.Criteria.Add(
        /// ClauseEntity.InstanceLastname,
        /// MatchType.StartsWith,
        /// "S");
        /// </remarks>
        /// <param name="q">The Query parameter to use specifying the criteria.</param>
        /// <param name="count">the maximum number of instances returned.</param>
        /// <returns>List of Instance instances.</returns>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection baseList = new HierarchicalBaseEntityCollection();
            // The table name is bracketed so SQLite reads it as a quoted identifier.
            SearchCommand batchCmd = this.Database.GetSearchCommand("[" + "RenterelInstance" + "]", Mode.Normal, this.Database);
            // Caps the number of rows returned; the value is handed to the SearchCommand as given.
            batchCmd.Count = count;

            QueryProcessor qp = this.GetClauseProcessor();
            // Only the id column is requested, so each result row becomes a bare
            // HierarchicalBaseEntity that holds just its id.
            batchCmd.SelectFields.Add("[" + "RenterelInstance" + "]" + ".id");
            // Init runs on the command before ProcessQuery applies q to it.
            qp.Init(batchCmd);
            qp.ProcessQuery(batchCmd, q);

            // GenerateSql renders the filled command into one statement. If ExecuteSql returns
            // null, the list stays empty.
            DataSet dataSet = this.Database.ExecuteSql(batchCmd.GenerateSql());
            if (dataSet != null)
            {
                if (dataSet.Tables.Count > 0)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        foreach (DataRow dr in dataSet.Tables[0].Rows)
                        {
                            // The id is read with the invariant culture; a NULL id here would make
                            // Convert.ToInt32 throw.
                            HierarchicalBaseEntity instance = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                            baseList.Add(instance);
                        }
                    }
                }
                // The DataSet is released once its rows have been copied into entities.
                dataSet.Dispose();
            }

            // An empty result gives a new empty collection rather than null, so callers can always
            // test Count.
            if (baseList.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }
            else
            {
                return baseList;
            }
        }

        /// <summary>
        /// Selects a subset of Instances that meet the conditions specified.
        /// </summary>
        /// <remarks>
        /// Multiple entities and multiple criteria can be specified.
        /// For example:
        /// get all the Instances where the first name starts with 'S' or the 
        /// last name starts with 'S' would be
        /// Query q = new 
        /// Query();
        /// q.Criteria.Add(
        /// ClauseEntity.InstanceFirstname,
        /// MatchType.StartsWith,
        /// "S");
        /// q.Conditions.Add(
        /// ConditionOp.OR);
        /// q.Criteria.Add(
        /// ClauseEntity.InstanceLastname,
        /// MatchType.StartsWith,
        /// "S");
        /// </remarks>
        /// <param name="q">The Query parameter to use specifying the criteria.</param>
        /// <param name="count">the maximum number of instances returned.</param>
        /// <returns>List of Instance instances.</returns>
        public override RenterelInstanceCollection Select(Query q, int count)
        {
            RenterelInstanceCollection instances = new RenterelInstanceCollection();
            SearchCommand batchCmd = this.Database.GetSearchCommand("[" + "RenterelInstance" + "]", Mode.Normal, this.Database);
            batchCmd.Count = count;
            // Unlike SelectID, this method adds no select fields before the query is applied.
            QueryProcessor qp = this.GetClauseProcessor();
            qp.Init(batchCmd);
            qp.ProcessQuery(batchCmd, q);

            DataSet dataSet = this.Database.ExecuteSql(batchCmd.GenerateSql());
            if (dataSet != null)
            {
                if (dataSet.Tables.Count > 0)
                {
                    // Only the first result table is converted; any later tables are not read.
                    instances = this.DataTableToCollection(dataSet.Tables[0]);
                }
                dataSet.Dispose();
            }

            if (instances.Count == 0)
            {
                return new RenterelInstanceCollection();
            }
            else
            {
                return instances;
            }
        }



        /// <summary>
        /// Selects a subset of Instances that meet the conditions specified.
        /// </summary>
        /// <returns>List of Instance instances.</returns>
        /// <param name="ids"></param>
        /// <param name="deleted"></param>
        public override RenterelInstanceCollection Select(IntCollection ids, bool deleted)
        {
            // Returns early on an empty list, so no statement with an empty IN() is sent.
            if (ids.Count == 0)
            {
                return new RenterelInstanceCollection();
            }

            RenterelInstanceCollection instances = new RenterelInstanceCollection();

            StringBuilder sql = new StringBuilder();
            sql.Append(@"SELECT [RenterelInstance].*" + "\r\n");
            sql.Append(@"FROM [RenterelInstance]" + "\r\n");
            // ids goes between the parentheses of IN through its string form.
            sql.Append(@"WHERE id IN(" + ids + ")");
            sql.Append(@";" + "\r\n");

            // Runs the text directly, with no SearchCommand or query processor involved.
            DataSet dataSet = this.Database.ExecuteSql(sql.ToString());
            if (dataSet != null)
            {
                if (dataSet.Tables.Count > 0)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        instances = this.DataTableToCollection(dataSet.Tables[0]);
                    }
                }
                dataSet.Dispose();
            }

            if (instances.Count == 0)
            {
                return new RenterelInstanceCollection();
            }
            else
            {
                return instances;
            }
        }
        #endregion

        #region DataTableToCollection
        internal RenterelInstanceCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            // Converts dt1 only, giving the same result as the one-table overload.
            return this.DataTableToCollection(dt1);
        }

        #endregion
        #region TruncateTable
        public override void TruncateTable()
        {
            // Removes every row. The [keys] entry used by AllocateRows is not reset, so new ids
            // keep counting up from the old range.
            this.Database.ExecuteNonQuerySql("DELETE FROM [RenterelInstance]");
        }
        #endregion

        #region GetEntity
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            RenterelInstance item = (RenterelInstance)entity;
            // ID becomes 0 when the id column is missing or NULL.
            entity.ID = dr.Table.Columns.Contains("id") ? (dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;

            // map all fields from DataTable to Entity
            object value;
            
            // Each column is checked with Contains first, so a result set with fewer columns maps
            // only what it has and leaves the other properties as they were.
            if (dr.Table.Columns.Contains("guid"))
            {
                value = dr["guid"];
                // TrimEnd strips trailing spaces only, and a stored NULL becomes null.
                item.Guid = (value != DBNull.Value) ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("ip"))
            {
                value = dr["ip"];
                item.IP = (value != DBNull.Value) ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("port"))
            {
                value = dr["port"];
                item.Port = (value != DBNull.Value) ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("lastpoll"))
            {
                value = dr["lastpoll"];
                // A NULL lastpoll is replaced by the current UTC time, so LastPoll always gets a
                // value when the column is present.
                item.LastPoll = (value != DBNull.Value) ? (DateTime)value : DateTime.UtcNow;
            }
            if (dr.Table.Columns.Contains("modified"))
            {
                value = dr["modified"];
                // Modified and Created are marked as UTC and wrapped in the entity DateTime type;
                // a NULL gives null.
                item.Modified = (value != DBNull.Value) ? new CommonTypes.Entities.DateTime((DateTime)value, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("created"))
            {
                value = dr["created"];
                item.Created = (value != DBNull.Value) ? new CommonTypes.Entities.DateTime((DateTime)value, DateTimeKind.Utc) : null;
            }

            // If the result has a cnt column, it fills GroupCount.
            if (dr.Table.Columns.Contains("cnt"))
            {
                entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }

            return entity;
        }
        #endregion

        #region InsertCommand
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            RenterelInstance actualItem = (RenterelInstance)item;

            sql.Append(@"INSERT INTO [RenterelInstance] (");
            // Both loops below enumerate this dictionary without changing it, so the n-th column
            // lines up with the n-th value.
            Dictionary<string, string> insertValues = this.InsertUpdateValues(actualItem, true, keepCM);

            bool first = true;
            foreach (KeyValuePair<string, string> pair in insertValues)
            {
                if (first)
                {
                    sql.Append(pair.Key);
                    first = false;
                }
                else
                {
                    // The first flag keeps a comma from leading the list, so two pairs give
                    // "[id],[guid]".
                    sql.Append("," + pair.Key);
                }
            }
            sql.Append(") VALUES (");
            first = true;
            foreach (KeyValuePair<string, string> pair in insertValues)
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
        #endregion
        #region InsertUpdateValues
        /// <summary>
        /// Builds the column-to-literal pairs for one RenterelInstance; insert and keepCM decide
        /// how created and modified are filled.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(RenterelInstance actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> insertValues = new Dictionary<string, string>();
            // The id is written explicitly, so an insert stores the id already on the entity.
            insertValues.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            insertValues.Add("[guid]", Database.EscapeString(actualItem.Guid));
            insertValues.Add("[ip]", Database.EscapeString(actualItem.IP));
            insertValues.Add("[port]", Database.EscapeString(actualItem.Port));
            // LastPoll is stored as an XML date string and escaped like the text columns.
            insertValues.Add("[lastpoll]", Database.EscapeString(actualItem.LastPoll.ToXmlDate()));
            // With keepCM the entity's own created and modified values are kept, and a missing one
            // is written as SQL null.
            if (keepCM)
            {
                insertValues.Add("[created]", (actualItem.Created == null) ? "null" : Database.EscapeString(actualItem.Created.Value.ToXmlDate()));
                insertValues.Add("[modified]", (actualItem.Modified == null) ? "null" : Database.EscapeString(actualItem.Modified.Value.ToXmlDate()));
            }
            else
            {
                // Without keepCM, an insert stamps created with the current UTC time. An update
                // leaves created out, so the stored value is not changed.
                if (insert)
                {
                    insertValues.Add("[created]", Database.EscapeString(DateTime.UtcNow.ToXmlDate()));
                }
                // Unless keepCM is set, modified is stamped with the current UTC time on every
                // insert and update.
                insertValues.Add("[modified]", Database.EscapeString(DateTime.UtcNow.ToXmlDate()));
            }
            return insertValues;
        }

        #endregion
        #region UpdateCommand
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            RenterelInstance actualItem = (RenterelInstance)item;
            sql.Append(@"UPDATE [RenterelInstance] SET ");
            // insert is false here, so created is written only when keepCM is true.
            Dictionary<string, string> insertValues = this.InsertUpdateValues(actualItem, false, keepCM);
            bool first = true;
            foreach (KeyValuePair<string, string> pair in insertValues)
            {
                if (first)
                {
                    // Each pair becomes "column = value"; the [id] pair sets id to its own value.
                    sql.Append(pair.Key + " = " + pair.Value);
                    first = false;
                }
                else
                {
                    sql.Append("," + pair.Key + " = " + pair.Value);
                }
            }
            // The WHERE limits the update to the row with the entity's id.
            sql.Append(" WHERE id=" + item.ID.ToString() + ";" + "\r\n");
            return sql.ToString();
        }
        #endregion
        #region DeleteCommand
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // Removes the listed rows outright, whether or not they are flagged as deleted.
            sql.Append(@"DELETE FROM [RenterelInstance] WHERE id IN (" + ids + ");" + "\r\n");
            return sql.ToString();
        }
        #endregion

        #region UndeleteCommand
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // The deleted=1 filter limits the change, and the new modified stamp, to rows that are
            // flagged at present.
            sql.Append(@"Update [RenterelInstance] SET deleted=0, [modified]=" + Database.EscapeString(DateTime.UtcNow.ToXmlDate()) + " WHERE id IN (" + ids + ") AND deleted=1;" + "\r\n");
            return sql.ToString();
        }
        #endregion
        #region PurgeCommand
        internal override string PurgeCommand()
        {
            StringBuilder sql = new StringBuilder();
            // Removes every flagged row in one statement.
            sql.Append(@"DELETE FROM [RenterelInstance] WHERE deleted=1;" + "\r\n");
            return sql.ToString();
        }
        #endregion
        #region FlagDeleteCommand
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // Only rows not yet flagged are changed, so rows already flagged keep their modified
            // time.
            sql.Append(@"Update [RenterelInstance] SET deleted=1, [modified]=" + Database.EscapeString(DateTime.UtcNow.ToXmlDate()) + " WHERE id IN (" + ids + ") AND deleted=0;" + "\r\n");
            return sql.ToString();
        }
        #endregion

        #region GetClauseProcessor
        protected override QueryProcessor GetClauseProcessor()
        {
            // Each call creates a new processor, so SelectID and Select each use their own
            // instance.
            return new RenterelInstanceQueryProcessorSQLite();
        }
        #endregion

        #region AllocateRows
        /// <summary>
        /// Reserves rowsToAllocate consecutive ids for tableName and returns the first one. For
        /// example, with lastvalue 10, 5 rows and no existing rows in ids 11 to 15, lastvalue
        /// becomes 15 and the method returns 11, which gives ids 11 to 15.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            // A request for zero rows returns 0 and leaves [keys] untouched.
            if (rowsToAllocate == 0)
            {
                return 0;
            }
            int nextId = 0;
            object result = null;
            result = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString(tableName));
            // When there is no [keys] row yet, one is created at 0, so the first block starts at
            // id 1.
            if (result == null)
            {
                this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString(tableName) + ", 0)");
                nextId = 0;
            }
            else
            {
                nextId = Convert.ToInt32(result, CultureInfo.InvariantCulture);
            }

            int maxId = nextId + rowsToAllocate;

            int rowCount = 0;
            // Counts the rows that already sit in the candidate block above nextId and up to
            // maxId, such as ids 11 to 15.
            result = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + nextId.ToString() + @" AND id <=" + maxId.ToString());
            if (result != null)
            {
                rowCount = Convert.ToInt32(result, CultureInfo.InvariantCulture);
            }

            // if 0, the nextid and rowstoallocate is ok, can go ahead.
            // if not, bump the nextid to the max id logged.
            if (rowCount > 0)
            {
                // If any id in the block is taken, the block restarts above the table's highest
                // id. With MAX(id) 20 and 5 rows, lastvalue becomes 25 and the method returns 21.
                result = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
                if (result != null)
                {
                    nextId = Convert.ToInt32(result, CultureInfo.InvariantCulture);
                }
            }

            // The stored lastvalue is the last id of the block, so the next call starts after it.
            this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (nextId + rowsToAllocate).ToString() + " WHERE [tablename]=" + Database.EscapeString(tableName));
            // nextId held the last used value, so adding one gives the first id of the reserved
            // block.
            nextId++;
            return nextId;
        }
        #endregion
    }
}
