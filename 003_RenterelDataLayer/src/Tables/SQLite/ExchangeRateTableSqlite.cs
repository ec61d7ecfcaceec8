/*
 * Stores and reads exchange-rate rows in a SQLite [ExchangeRate] table. The querying methods build
 * a SearchCommand, let a fresh query processor add clauses, run the generated SQL and convert the
 * first result table into entities. GetEntity fills an ExchangeRate from whatever columns a row
 * carries. The insert, update, delete, undelete, purge and flag-delete methods only return SQL
 * text for a caller to execute. They share a single column-to-literal map. AllocateRows reserves a
 * block of ids through a [keys] table. The query processor classes at the end map the From, To,
 * Xchg, Deleted and ID entities to [ExchangeRate] columns in the same way the debcred processor
 * does for its table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using Renterel.DataLayer.Tables.SQLite;

using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
    /// <summary>
    /// The ExchangeRate Class.
    /// </summary>
    public abstract class ExchangeRateTableSQLiteBase : ExchangeRateTable
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        protected ExchangeRateTableSQLiteBase(Administratie database) : base(database) { }

        /// <summary>
        /// Selects all data from the table and returns it in raw table format.
        /// </summary>
        /// <returns>A RawTable with the result.</returns>
        public override RawTable SelectAllRaw()
        {
            // Passes the physical table name to the inherited overload, which does the actual
            // select.
            return SelectAllRaw("ExchangeRate");
        }

        /// <summary>
        /// Selects all ExchangeRate id's in the ExchangeRateCollection based on the query parameters.
        /// </summary>
        /// <param name="q">A Query with a set of clauses.</param>
        /// <param name="count">The max result count the query should return.</param>
        /// <returns>A collection of entities. Eacht entity only contains the
        /// the id corresponding to the row in the table.</returns>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {

            // Entities created here carry only an id. Callers that need full rows use Select
            // instead.
            HierarchicalBaseEntityCollection items = new HierarchicalBaseEntityCollection();
            SearchCommand cmd = Database.GetSearchCommand("[ExchangeRate]", Mode.Normal, Database);
            // Count is the maximum number of rows the generated SQL should return.
            cmd.Count = count;
            // A new processor is created per call, so clause state from one query cannot leak into
            // another.
            QueryProcessor processor = GetClauseProcessor();
            // Only the id column is requested, so each returned row maps to an id-only
            // HierarchicalBaseEntity.
            cmd.SelectFields.Add("[ExchangeRate].id");
            // Init binds the processor to this command before ProcessQuery translates the query's
            // clauses into it.
            processor.Init(cmd);
            processor.ProcessQuery(cmd, q);
            // ExecuteSql may return null, and the code then treats that as an empty result rather
            // than an error.
            DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 &&
                    ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // The id is converted with the invariant culture, which suits the numeric
                        // value the database returns.
                        HierarchicalBaseEntity entity = new HierarchicalBaseEntity
                                                            (Convert.ToInt32(dr["id"],
                                                              CultureInfo.InvariantCulture));
                        items.Add(entity);
                    }
                }
                // The DataSet is disposed once its rows have been copied into entities; nothing
                // keeps a reference to it.
                ds.Dispose();
            }
            // An empty result is always returned as a new, empty collection.
            if (items.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }
            return items;
        }

        /// <summary>
        /// Selects all ExchangeRate entities in the ExchangeRate based on the query parameters.
        /// </summary>
        /// <param name="q">A Query with a set of clauses.</param>
        /// <param name="count">The max result count the query should return.</param>
        /// <returns>An ExchangeRateCollection.</returns>
        public override ExchangeRateCollection Select(Query q, int count)
        {
            ExchangeRateCollection items = new ExchangeRateCollection();
            SearchCommand cmd = Database.GetSearchCommand("[ExchangeRate]", Mode.Normal, Database);
            cmd.Count = count;
            QueryProcessor processor = GetClauseProcessor();
            processor.Init(cmd);
            processor.ProcessQuery(cmd, q);
            // Unlike SelectID, no select fields are added, so the columns come from the command's
            // own default select list.
            DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    items = DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
            }
            if (items.Count == 0)
            {
                return new ExchangeRateCollection();
            }
            return items;
        }

        /// <summary>
        /// Selects all ExchangeRate entities in the ExchangeRateCollection based on a set of ID's.
        /// </summary>
        /// <param name="ids">An IntCollection containing all the ids.</param>
        /// <param name="deleted"></param>
        /// <returns>An ExchangeRateCollection with the result.</returns>
        public override ExchangeRateCollection Select(IntCollection ids, bool deleted)
        {
            // An empty id list returns at once, without building or running any SQL.
            if (ids.Count == 0) { return new ExchangeRateCollection(); }
            ExchangeRateCollection items = new ExchangeRateCollection();
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT [ExchangeRate].*\r\n");
            sql.Append("FROM [ExchangeRate]\r\n");
            // The id list text comes from IntCollection.ToString and is placed into the IN list
            // as-is.
            sql.Append("WHERE id IN(" + ids.ToString() + ")");
            // With deleted false, rows flagged deleted = 1 are excluded. With true, flagged and
            // unflagged rows are both returned.
            if (!deleted)
            {
                sql.Append(" AND deleted = 0");
            }
            sql.Append(";\r\n");
            DataSet ds = Database.ExecuteSql(sql.ToString());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 &&
                    ds.Tables.Count > 0)
                {
                    items = DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
            }
            if (items.Count == 0)
            {
                return new ExchangeRateCollection();
            }
            return items;
        }
        internal ExchangeRateCollection DataTableToCollection(DataTable dt1,
                                                          DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }

        /// <summary>
        /// Truncates the table.
        /// </summary>
        public override void TruncateTable()
        {
            // Every row is removed, flagged or not. The [keys] entry used by AllocateRows is not
            // touched, so later allocations continue from the stored last value.
            Database.ExecuteNonQuerySql("DELETE FROM [ExchangeRate]");
        }

        #region Protected Methods

        /// <summary>
        /// Populates an ExchangeRateEntity from a DataRow.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            ExchangeRate item = (ExchangeRate)entity;
            // The id becomes 0 when the column is absent or null, so a partial row still produces
            // an entity.
            entity.ID = (dr.Table.Columns.Contains("id")) ? (dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;
            object val;
            // Each property is set only when its column exists in the row's table. Properties for
            // absent columns keep whatever the passed-in entity already held.
            if (dr.Table.Columns.Contains("from"))
            {
                val = dr["from"];
                // A null value becomes null, and trailing spaces are trimmed. For example, "EUR  "
                // is read as "EUR".
                item.From = (val != DBNull.Value) ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("to"))
            {
                val = dr["to"];
                item.To = (val != DBNull.Value) ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("xchg"))
            {
                val = dr["xchg"];
                // The direct cast requires the provider to return xchg as a boxed decimal. A
                // double or string value would throw InvalidCastException here.
                item.Xchg = (val != DBNull.Value) ? new CommonTypes.Entities.Decimal((decimal)val) : null;
            }

            if (dr.Table.Columns.Contains("deleted"))
            {
                val = dr["deleted"];
                // A null deleted value reads as 0, that is, not flagged.
                item.Deleted = (val != DBNull.Value) ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : 0;
            }

            if (dr.Table.Columns.Contains("cnt"))
            {
                // A cnt column appears only in grouped queries and fills GroupCount for the group
                // the row represents.
                item.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }
            return entity;
        }
        #endregion

        #region Insert Update Delete

        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            ExchangeRate exchangerate = ((ExchangeRate)(item));
            sql.Append("INSERT INTO [ExchangeRate] (");
            // insert is true, but the map built below contains the same columns for insert and
            // update.
            Dictionary<string, string> columns = InsertUpdateValues(exchangerate, true, keepCM);
            bool firstValue = true;
            // Both loops walk the same, unmodified dictionary, so the column list and the value
            // list come out in matching order. For example: INSERT INTO [ExchangeRate]
            // ([id],[from],[to],[xchg],[deleted]) VALUES (5,…,…,1.25,0);
            foreach (KeyValuePair<string, string> kvp in columns)
            {
                if (firstValue)
                {
                    sql.Append(kvp.Key);
                    firstValue = false;
                }
                else
                {
                    sql.Append("," + kvp.Key);
                }
            }
            sql.Append(") VALUES (");
            firstValue = true;
            foreach (KeyValuePair<string, string> kvp in columns)
            {
                if (firstValue)
                {
                    sql.Append(kvp.Value);
                    firstValue = false;
                }
                else
                {
                    sql.Append("," + kvp.Value);
                }
            }
            sql.Append(");");
            return sql.ToString();
        }

        /// <summary>
        /// Column-to-SQL-literal map shared by INSERT and UPDATE. The rate keeps all its decimals;
        /// the table has no created or modified columns.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(ExchangeRate actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> columns = new Dictionary<string, string>();
            // The id is written explicitly, so it must already be assigned, for example from
            // AllocateRows, before the INSERT is built.
            columns.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            // Text values pass through Database.EscapeString, which produces the literal text that
            // is spliced into the SQL.
            columns.Add("[from]", Database.EscapeString(actualItem.From));
            columns.Add("[to]", Database.EscapeString(actualItem.To));
            // A null rate becomes the SQL literal null. The invariant culture keeps '.' as the
            // decimal separator, so a comma-decimal locale cannot write 1,25 into the SQL.
            columns.Add("[xchg]", actualItem.Xchg == null ? "null" : actualItem.Xchg.Value.ToString("g", CultureInfo.InvariantCulture));
            // The deleted flag goes in as a plain integer, 0 or 1 as used by the flag and undelete
            // commands.
            columns.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            return columns;
        }

        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            ExchangeRate exchangerate = ((ExchangeRate)(item));
            sql.Append("UPDATE [ExchangeRate] SET ");
            // Because the map includes [id], the SET list also assigns id to its current value.
            // This has no effect on the row the WHERE selects.
            Dictionary<string, string> columns = InsertUpdateValues(exchangerate, false, keepCM);
            bool firstValue = true;
            foreach (KeyValuePair<string, string> kvp in columns)
            {
                if (firstValue)
                {
                    sql.Append(kvp.Key + " = " + kvp.Value);
                    firstValue = false;
                }
                else
                {
                    sql.Append("," + kvp.Key + " = " + kvp.Value);
                }
            }
            // The row is matched by the entity's own ID. For example, ID 5 produces "... WHERE
            // id=5;".
            sql.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
            return sql.ToString();

        }

        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // This removes rows physically. FlagDeleteCommand only marks them.
            sql.Append("DELETE FROM [ExchangeRate] WHERE id IN (" + ids.ToString() + ");\r\n");
            return sql.ToString();
        }

        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // The guard deleted=1 limits the update to rows that are currently flagged. Ids that
            // are not flagged are left unchanged.
            sql.Append("Update [ExchangeRate] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return sql.ToString();
        }

        internal override string PurgeCommand()
        {
            StringBuilder sql = new StringBuilder();
            // Purge removes every flagged row in the table, whatever its id.
            sql.Append("DELETE FROM [ExchangeRate] WHERE deleted=1;\r\n");
            return sql.ToString();
        }

        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();
            // This sets the flag only on rows that are currently unflagged. Undelete reverses it
            // and Purge removes the flagged rows.
            sql.Append("Update [ExchangeRate] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return sql.ToString();
        }

        protected override QueryProcessor GetClauseProcessor()
        {
            // Each call returns a new processor instance. SelectID and Select rely on this to
            // start from a clean processor.
            return new ExchangeRateQueryProcessorSQLite();
        }

        /// <summary>
        /// Reserves rowsToAllocate consecutive ids and returns the first one. The [keys] row for
        /// tableName holds the last id handed out.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {

            // A request for zero rows returns 0 and leaves [keys] unchanged.
            if (rowsToAllocate == 0) { return 0; }
            int retval = 0;
            object rc = null;
            // Closing brackets are doubled so the name stays valid inside [ ] quoting. A null name
            // is treated as empty.
            string quotedTableName = (tableName ?? string.Empty).Replace("]", "]]");
            rc = Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString(tableName));
            // With no [keys] row yet, one is created with lastvalue 0, and allocation starts after
            // id 0.
            if (rc == null)
            {
                Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString(tableName) + ", 0)");
                retval = 0;
            }
            else
            {
                retval = Convert.ToInt32(rc, CultureInfo.InvariantCulture);
            }
            int checkedRows = retval + rowsToAllocate;
            int existingRows = 0;
            // This checks whether any existing ids fall inside the range about to be handed out.
            // For example, with lastvalue 10 and 5 rows, it counts the ids from 11 to 15.
            rc = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + quotedTableName + "] WHERE id>" + retval.ToString() + " AND id <=" + checkedRows.ToString());
            if (rc != null)
            {
                existingRows = Convert.ToInt32(rc, CultureInfo.InvariantCulture);
            }
            if (existingRows > 0)
            {
                // If the range is occupied, allocation restarts after the highest existing id. For
                // example, with MAX(id) = 40 the new block is 41 to 45.
                rc = Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + quotedTableName + "]");
                if (rc != null)
                {
                    retval = Convert.ToInt32(rc, CultureInfo.InvariantCulture);
                }
            }
            // The stored last value moves to the end of the block: 15 in the first example, 45 in
            // the second.
            Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (retval + rowsToAllocate).ToString() + " WHERE [tablename]=" + Database.EscapeString(tableName));
            // The first free id is returned: 11 or 41 in the examples above.
            retval++;
            return retval;
        }

        #endregion
    }

    /// <summary>
    /// The ExchangeRate Class.
    /// </summary>
	public class ExchangeRateTableSQLite : ExchangeRateTableSQLiteBase
	{
		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="database"></param>
		public ExchangeRateTableSQLite( Administratie database ) : base ( database ) { }
	}


    /// <summary>
    /// Abstract SQLite query processor for [ExchangeRate]. It turns the table's clause entities
    /// into qualified column references for filters, sort keys and group keys.
    /// </summary>
    internal abstract class ExchangeRateQueryProcessorSQLiteBase : QueryProcessor
    {
        #region QueryProcessor Methods

        /// <summary>
        /// Processes a clause adding the required where phrase to the sql statement.
        /// </summary>
        /// <param name="clause"></param>
        /// <param name="batchCmd"></param>
        /// <returns></returns>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {

            // The final WhereClause argument is true only for the text columns from and to. The
            // same two columns sort with COLLATE NOCASE below.
            switch (clause.Entity)
            {

                case ClauseEntity.ID:
                    return new WhereClause("[ExchangeRate].id", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.From:
                    return new WhereClause("[ExchangeRate].[from]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.To:
                    return new WhereClause("[ExchangeRate].[to]", clause.MatchType, clause.Value, true).ToString();
                case ClauseEntity.Xchg:
                    return new WhereClause("[ExchangeRate].[xchg]", clause.MatchType, clause.Value, false).ToString();
                case ClauseEntity.Deleted:
                    return new WhereClause("[ExchangeRate].[deleted]", clause.MatchType, clause.Value, false).ToString();
                // Any other entity, including ones that belong to other tables, is passed to the
                // base QueryProcessor.
                default:
                    return base.ProcessClauseEntity(clause, batchCmd);
            }
        }

        /// <summary>
        /// Processes the order by entity.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="batchCmd"></param>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            // An empty suffix gives ascending order. Only Direction.Descending appends " desc",
            // after any collation.
            string sortingOrder = "";
            if (item.SortingOrder == Direction.Descending)
                sortingOrder = " desc";
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.OrderFields.Add("[ExchangeRate].id" + sortingOrder);
                    break;
                case ClauseEntity.From:
                    // For example, a descending From sort produces "[ExchangeRate].[from] COLLATE
                    // NOCASE desc", so currency texts compare case-insensitively.
                    batchCmd.OrderFields.Add("[ExchangeRate].[from] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.To:
                    batchCmd.OrderFields.Add("[ExchangeRate].[to] COLLATE NOCASE" + sortingOrder);
                    break;
                case ClauseEntity.Xchg:
                    // The rate sorts numerically, without a collation.
                    batchCmd.OrderFields.Add("[ExchangeRate].[xchg]" + sortingOrder);
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.OrderFields.Add("[ExchangeRate].[deleted]" + sortingOrder);
                    break;
                default:
                    base.ProcessOrderEntity(item, batchCmd);
                    break;
            }
        }

        /// <summary>
        /// Processes the groupby entity.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="batchCmd"></param>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            // Group keys use the same qualified names as the filters and carry no collation.
            // Grouping on from or to therefore follows the columns' own comparison rules.
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                    batchCmd.GroupFields.Add("[ExchangeRate].id");
                    break;
                case ClauseEntity.From:
                    batchCmd.GroupFields.Add("[ExchangeRate].[from]");
                    break;
                case ClauseEntity.To:
                    batchCmd.GroupFields.Add("[ExchangeRate].[to]");
                    break;
                case ClauseEntity.Xchg:
                    batchCmd.GroupFields.Add("[ExchangeRate].[xchg]");
                    break;
                case ClauseEntity.Deleted:
                    batchCmd.GroupFields.Add("[ExchangeRate].[deleted]");
                    break;
                default:
                    base.ProcessGroupByEntity(item, batchCmd);
                    break;

            }
        }

        #endregion
    }

    /// <summary>
    /// Implements the Query Processor.
    /// </summary>
    internal class ExchangeRateQueryProcessorSQLite : ExchangeRateQueryProcessorSQLiteBase
    {

    }
}
