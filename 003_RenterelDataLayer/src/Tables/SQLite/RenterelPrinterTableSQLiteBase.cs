/*
 * Builds and runs the SQLite statements for RenterelPrinter entities, which are stored in the
 * arproprinter table: selects by query and by id list, row mapping, insert, update, delete,
 * soft-delete flags, purge and block id allocation. Selects either fill a SearchCommand through
 * the printer query processor or build their SQL directly, then map the first result table to
 * entities. InsertCommand and UpdateCommand share the column map from InsertUpdateValues. Soft
 * deletion uses an integer deleted column. The arprosettings column holds XML that is parsed into
 * a Document on read and written back from OuterXml. AllocateRows reserves ids for each table name
 * through the [keys] table.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
    using CommonTypes.Clauses;
    using CommonTypes.Entities;
    using MelriNor;
    using MelriNor.Data;
    using MelriNor.Xml;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Object to manipulate RenterelPrinter table.
    /// </summary>
    public abstract partial class RenterelPrinterTableSQLiteBase : RenterelPrinterTable
    {
        #region Constructor
        /// <summary>
        /// Object to manipulate RenterelPrinter table.
        /// </summary>
        /// <param name="database"></param>
        protected RenterelPrinterTableSQLiteBase(Master database)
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
            // The entity is stored in arproprinter, so every statement here uses that table name.
            return this.SelectAllRaw(@"arproprinter");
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
            SearchCommand batchCmd = this.Database.GetSearchCommand("[" + "arproprinter" + "]", Mode.Normal, this.Database);
            batchCmd.Count = count;

            QueryProcessor qp = this.GetClauseProcessor();
            // Only id is selected, so each row becomes a HierarchicalBaseEntity carrying just its
            // id.
            batchCmd.SelectFields.Add("[" + "arproprinter" + "]" + ".id");
            qp.Init(batchCmd);
            // ProcessQuery runs after Init and fills the command from q through the printer query
            // processor.
            qp.ProcessQuery(batchCmd, q);

            // A null DataSet, or one with no tables, leaves the list empty.
            DataSet dataSet = this.Database.ExecuteSql(batchCmd.GenerateSql());
            if (dataSet != null)
            {
                if (dataSet.Tables.Count > 0)
                {
                    if (dataSet.Tables.Count > 0)
                    {
                        foreach (DataRow dr in dataSet.Tables[0].Rows)
                        {
                            // A NULL id in the result would make Convert.ToInt32 throw.
                            HierarchicalBaseEntity instance = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                            baseList.Add(instance);
                        }
                    }
                }
                dataSet.Dispose();
            }

            // Callers always get a collection, never null, even when ExecuteSql returns null.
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
        public override RenterelPrinterCollection Select(Query q, int count)
        {
            RenterelPrinterCollection instances = new RenterelPrinterCollection();
            SearchCommand batchCmd = this.Database.GetSearchCommand("[" + "arproprinter" + "]", Mode.Normal, this.Database);
            batchCmd.Count = count;
            // No select fields are added here, so the SearchCommand decides which columns come
            // back.
            QueryProcessor qp = this.GetClauseProcessor();
            qp.Init(batchCmd);
            qp.ProcessQuery(batchCmd, q);

            DataSet dataSet = this.Database.ExecuteSql(batchCmd.GenerateSql());
            if (dataSet != null)
            {
                if (dataSet.Tables.Count > 0)
                {
                    // Only the first result table is mapped.
                    instances = this.DataTableToCollection(dataSet.Tables[0]);
                }
                dataSet.Dispose();
            }

            if (instances.Count == 0)
            {
                return new RenterelPrinterCollection();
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
        public override RenterelPrinterCollection Select(IntCollection ids, bool deleted)
        {
            // Returns early, so no empty IN() list reaches SQLite.
            if (ids.Count == 0)
            {
                return new RenterelPrinterCollection();
            }

            RenterelPrinterCollection instances = new RenterelPrinterCollection();

            StringBuilder sql = new StringBuilder();
            sql.Append(@"SELECT [arproprinter].*" + "\r\n");
            sql.Append(@"FROM [arproprinter]" + "\r\n");
            sql.Append(@"WHERE id IN(" + ids + ")");
            // When deleted is false, rows whose deleted value is not 0 are left out. When it is
            // true, flagged and unflagged rows are returned alike.
            if (!deleted)
            {
                sql.Append(@" AND deleted = 0");
            }
            sql.Append(@";" + "\r\n");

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
                return new RenterelPrinterCollection();
            }
            else
            {
                return instances;
            }
        }
        #endregion

        #region DataTableToCollection
        internal RenterelPrinterCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            // Converts dt1 only, the same as the one-table overload.
            return this.DataTableToCollection(dt1);
        }

        #endregion
        #region TruncateTable
        public override void TruncateTable()
        {
            // Deletes every row, flagged ones included; the [keys] counter stays where it was.
            this.Database.ExecuteNonQuerySql("DELETE FROM [arproprinter]");
        }
        #endregion

        #region GetEntity
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            RenterelPrinter item = (RenterelPrinter)entity;
            // ID falls back to 0 when the id column is missing or NULL.
            entity.ID = dr.Table.Columns.Contains("id") ? (dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;

            // map all fields from DataTable to Entity
            object value;
            
            // Each column is mapped only if it is present, so a narrower result set leaves the
            // other properties unchanged.
            if (dr.Table.Columns.Contains("naam"))
            {
                value = dr["naam"];
                // Trailing spaces are trimmed, and NULL maps to null.
                item.Naam = (value != DBNull.Value) ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("windowsname"))
            {
                value = dr["windowsname"];
                item.WindowsName = (value != DBNull.Value) ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("settings"))
            {
                value = dr["settings"];
                item.Settings = (value != DBNull.Value) ? value.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("deleted"))
            {
                value = dr["deleted"];
                // A NULL deleted value maps to 0, the not-deleted value that the filters below
                // test for.
                item.Deleted = (value != DBNull.Value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
            }
            if (dr.Table.Columns.Contains("arprosettings"))
            {
                value = dr["arprosettings"];
                // The settings text is parsed into a Document built with the current
                // RenterelSettings; on NULL the existing value is kept.
                item.RenterelSettings = (value != DBNull.Value) ? new Document(value.ToString().TrimEnd(" ".ToCharArray()), item.RenterelSettings) : item.RenterelSettings;
            }

            // GroupCount is filled from a cnt column whenever the result has one.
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
            RenterelPrinter actualItem = (RenterelPrinter)item;

            sql.Append(@"INSERT INTO [arproprinter] (");
            // Both loops below enumerate this dictionary unchanged, so the column list and the
            // value list stay in the same order.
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
                    sql.Append("," + pair.Key);
                }
            }
            // For example, pairs [id]=3 and [naam]=x give "INSERT INTO [arproprinter]
            // ([id],[naam]) VALUES (3,x);", with x as produced by EscapeString.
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
        /// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or
        /// modified columns.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(RenterelPrinter actualItem, bool insert, bool keepCM)
        {
            // insert and keepCM do not change the result, so insert and update write the same six
            // columns.
            Dictionary<string, string> insertValues = new Dictionary<string, string>();
            insertValues.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            insertValues.Add("[naam]", Database.EscapeString(actualItem.Naam));
            insertValues.Add("[windowsname]", Database.EscapeString(actualItem.WindowsName));
            insertValues.Add("[settings]", Database.EscapeString(actualItem.Settings));
            // deleted is written as a plain integer, with no escaping.
            insertValues.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            // The settings Document is stored as its full XML text; a null RenterelSettings would
            // throw here.
            insertValues.Add("[arprosettings]", Database.EscapeString(actualItem.RenterelSettings.OuterXml));
            return insertValues;
        }
        #endregion

        #region UpdateCommand
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            RenterelPrinter actualItem = (RenterelPrinter)item;
            sql.Append(@"UPDATE [arproprinter] SET ");
            // The update uses the same six columns, so deleted and id are also rewritten from the
            // entity.
            Dictionary<string, string> insertValues = this.InsertUpdateValues(actualItem, false, keepCM);
            bool first = true;
            foreach (KeyValuePair<string, string> pair in insertValues)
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
            // Only the row with the entity's id is updated.
            sql.Append(" WHERE id=" + item.ID.ToString() + ";" + "\r\n");
            return sql.ToString();
        }
        #endregion
        #region DeleteCommand
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // Deletes the listed ids outright, whether flagged or not.
            sql.Append(@"DELETE FROM [arproprinter] WHERE id IN (" + ids + ");" + "\r\n");
            return sql.ToString();
        }
        #endregion

        #region UndeleteCommand
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // Only the Deleted flag changes, and the AND deleted=1 filter skips rows that are
            // already active.
            sql.Append(@"Update [arproprinter] SET Deleted=0 WHERE ID IN (" + ids + ") AND deleted=1;" + "\r\n");
            return sql.ToString();
        }
        #endregion
        #region PurgeCommand
        internal override string PurgeCommand()
        {
            StringBuilder sql = new StringBuilder();
            // Removes all flagged rows and keeps rows with deleted=0.
            sql.Append(@"DELETE FROM [arproprinter] WHERE deleted=1;" + "\r\n");
            return sql.ToString();
        }
        #endregion
        #region FlagDeleteCommand
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // Flags the listed rows that are still active and leaves rows already flagged
            // untouched.
            sql.Append(@"Update [arproprinter] SET Deleted=1 WHERE ID IN (" + ids + ") AND deleted=0;" + "\r\n");
            return sql.ToString();
        }
        #endregion

        #region GetClauseProcessor
        protected override QueryProcessor GetClauseProcessor()
        {
            // Each call returns a new processor for this table.
            return new RenterelPrinterQueryProcessorSQLite();
        }
        #endregion

        #region AllocateRows
        /// <summary>
        /// Hands out rowsToAllocate ids for tableName and returns the first one; afterwards the
        /// [keys] row for tableName holds the block's last id.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            if (rowsToAllocate == 0)
            {
                // A request for zero rows returns 0 without touching the database.
                return 0;
            }
            int nextId = 0;
            object result = null;
            result = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString(tableName));
            if (result == null)
            {
                // The first use of a table name adds a [keys] row at 0, so the first block begins
                // at 1.
                this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString(tableName) + ", 0)");
                nextId = 0;
            }
            else
            {
                nextId = Convert.ToInt32(result, CultureInfo.InvariantCulture);
            }

            int maxId = nextId + rowsToAllocate;

            int rowCount = 0;
            // For example, lastvalue 40 with 10 rows checks ids 41 to 50.
            result = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + nextId.ToString() + @" AND id <=" + maxId.ToString());
            if (result != null)
            {
                rowCount = Convert.ToInt32(result, CultureInfo.InvariantCulture);
            }

            // if 0, the nextid and rowstoallocate is ok, can go ahead.
            // if not, bump the nextid to the max id logged.
            if (rowCount > 0)
            {
                // A taken id moves the block above MAX(id). With MAX 60 and 10 rows, lastvalue
                // becomes 70 and the method returns 61.
                result = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
                if (result != null)
                {
                    nextId = Convert.ToInt32(result, CultureInfo.InvariantCulture);
                }
            }

            // lastvalue is saved before the increment, so it records the end of the block, not its
            // start.
            this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (nextId + rowsToAllocate).ToString() + " WHERE [tablename]=" + Database.EscapeString(tableName));
            nextId++;
            // When no id in the block is taken, the earlier example returns 41, and ids 41 to 50
            // belong to the caller.
            return nextId;
        }
        #endregion
    }
}
