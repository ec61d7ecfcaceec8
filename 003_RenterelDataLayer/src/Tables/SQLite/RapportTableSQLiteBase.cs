/*
 * Maps the rapport table between SQLite rows and Rapport entities. Reads go through a search
 * command filled by a clause processor, or through a plain id list, and GetEntity copies the
 * columns present in a row onto a Rapport. Writes are SQL text built from one column-to-literal
 * map, so insert and update always list the same columns. The deleted flag drives the flag-delete,
 * undelete and purge statements. AllocateRows reserves blocks of ids through a keys table that
 * stores the last value per table, and the query processor class turns clause, order and group-by
 * entities into rapport column expressions.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
    #region Using directives

    using Renterel.DataLayer;
    using Renterel.DataLayer.Tables;

    using CommonTypes;
    using CommonTypes.Clauses;
    using CommonTypes.Data;
    using CommonTypes.Entities;

    using MelriNor;
    using MelriNor.Data;

    using System;
    using System.Data;
    using System.Globalization;
    using System.Text;

    #endregion

    public abstract class RapportTableSQLiteBase : RapportTable
    {
        #region Constructors o√† destructors

        protected RapportTableSQLiteBase(Administratie database) : base(database) {}

        #endregion

        #region Methods

        public override RawTable SelectAllRaw()
        {
            return this.SelectAllRaw("rapport");
        }

        /// <summary>
        /// Builds a search command on rapport limited to count rows, selecting the id column. The
        /// processor is initialised and adds the filters from q, and each returned id is wrapped in
        /// a bare HierarchicalBaseEntity.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            var list = new HierarchicalBaseEntityCollection();

            var cmd = this.Database.GetSearchCommand("[rapport]", Mode.Normal, this.Database);
            cmd.Count = count;
            var qp = this.GetClauseProcessor();
            cmd.SelectFields.Add(@"[rapport].id");
            qp.Init(cmd);
            qp.ProcessQuery(cmd, q);

            var ds = this.Database.ExecuteSql(cmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        var entity1 = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                        list.Add(entity1);
                    }
                }

                ds.Dispose();
            }

            return list.Count == 0 ? new HierarchicalBaseEntityCollection() : list;
        }

        /// <summary>
        /// Uses the same command pipeline as SelectID but keeps the command's default select
        /// fields. The first result table is turned into Rapport entities.
        /// </summary>
        public override RapportCollection Select(Query q, int count)
        {
            var list = new RapportCollection();

            var cmd = this.Database.GetSearchCommand("[rapport]", Mode.Normal, this.Database);
            cmd.Count = count;
            var qp = this.GetClauseProcessor();
            qp.Init(cmd);
            qp.ProcessQuery(cmd, q);

             var ds = this.Database.ExecuteSql(cmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    list = DataTableToCollection(ds.Tables[0]);
                }

                ds.Dispose();
            }

            return list.Count == 0 ? new RapportCollection() : list;
        }

        /// <summary>
        /// Loads rapports by id. An empty id list returns at once without querying. The text of ids
        /// is placed inside IN(...) as it is, so ids 3 and 7 with deleted false give "WHERE id
        /// IN(3,7) AND deleted = 0;".
        /// </summary>
        public override RapportCollection Select(IntCollection ids, bool deleted)
        {
            if (ids.Count == 0)
            {
                return new RapportCollection();
            }

            var list = new RapportCollection();

             var sb = new StringBuilder();

            sb.Append("SELECT [rapport].*\r\n");
            sb.Append("FROM [rapport]\r\n");
            sb.Append("WHERE id IN(" + ids + ")");
            // With deleted false only rows whose flag is 0 come back; with true, flagged rows are
            // included as well.
            if (!deleted)
            {
                sb.Append(" AND deleted = 0");
            }
            sb.Append(";\r\n");

            var ds = this.Database.ExecuteSql(sb.ToString());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                {
                    list = this.DataTableToCollection(ds.Tables[0]);
                }

                ds.Dispose();
            }

            return list.Count == 0 ? new RapportCollection() : list;
        }

        internal RapportCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            return this.DataTableToCollection(dt1);
        }

        public override void TruncateTable()
        {
            // Removes only rapport rows; the derived table clears rapportlink before it calls
            // this.
            this.Database.ExecuteNonQuerySql("DELETE FROM [rapport]");
        }

        /// <summary>
        /// Fills a Rapport from a row and reads each column only if the row's table has it, so a
        /// partial select leaves the other properties untouched. A missing or null id gives 0 and a
        /// null code sets Code to null. Text columns lose trailing spaces, null deleted and
        /// niettotaliseren give 0, and null system gives false. The entity passed in must be a
        /// Rapport, or the cast throws.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            var item = (Rapport) entity;

            entity.ID = dr.Table.Columns.Contains("id") ? dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

            object o;
            if (dr.Table.Columns.Contains("code"))
            {
                o = dr["code"];
                if (o != DBNull.Value)
                {
                    item.Code = new B36((long) o);
                }
                else
                {
                    item.Code = null;
                }
            }

            if (dr.Table.Columns.Contains("description"))
            {
                o = dr["description"];
                item.Description = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("deleted"))
            {
                o = dr["deleted"];
                item.Deleted = o != DBNull.Value ? Convert.ToInt32(o, CultureInfo.InvariantCulture) : 0;
            }

            if (dr.Table.Columns.Contains("system"))
            {
                o = dr["system"];
                // The system value is unboxed directly to bool, so the provider must return it as
                // Boolean.
                item.System = o != DBNull.Value ? (bool) o : false;
            }

            if (dr.Table.Columns.Contains("filters"))
            {
                o = dr["filters"];
                item.Filters = o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("niettotaliseren"))
            {
                o = dr["niettotaliseren"];
                item.NietTotaliseren = o != DBNull.Value ? Convert.ToInt32(o, CultureInfo.InvariantCulture) : 0;
            }

            if (dr.Table.Columns.Contains("modified"))
            {
                o = dr["modified"];
                // The stored System.DateTime is wrapped with DateTimeKind.Utc; null timestamps
                // become null, not a default date.
                item.Modified = o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime) o, DateTimeKind.Utc) : (CommonTypes.Entities.DateTime) null;
            }

            if (dr.Table.Columns.Contains("created"))
            {
                o = dr["created"];
                item.Created = o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime) o, DateTimeKind.Utc) : (CommonTypes.Entities.DateTime) null;
            }

            // A cnt column appears only in grouped results and fills GroupCount.
            if (dr.Table.Columns.Contains("cnt"))
            {
                entity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }

            return entity;
        }

        /// <summary>
        /// Writes the column names and then the values by enumerating the same unchanged dictionary
        /// twice, so both lists come out in the same order. For example, id 5 with no code gives
        /// "INSERT INTO [rapport] ([id],[code],...) VALUES (5,null,...);".
        /// </summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            var sb = new StringBuilder();
            var rapport = (Rapport) item;
            sb.Append("INSERT INTO [rapport] (");

            var d = this.InsertUpdateValues(rapport, true, keepCM);
            var first = true;
            foreach (var kvp in d)
            {
                if (first)
                {
                    sb.Append(kvp.Key);
                    first = false;
                }
                else
                {
                    sb.Append("," + kvp.Key);
                }
            }

            sb.Append(") VALUES (");
            first = true;
            foreach (var kvp in d)
            {
                if (first)
                {
                    sb.Append(kvp.Value);
                    first = false;
                }
                else
                {
                    sb.Append("," + kvp.Value);
                }
            }

            sb.Append(");");
            return sb.ToString();
        }

        /// <summary>
        /// Column-to-SQL-literal map shared by INSERT and UPDATE. Created is written only on insert
        /// unless keepCM keeps the entity's own stamps.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, string> InsertUpdateValues(Rapport actualItem, bool insert, bool keepCM)
        {
            // Every value is already an SQL literal: numbers in invariant culture, text and dates
            // passed through EscapeString, a missing code or stamp as the bare word null, and
            // system as 1 or 0.
            var d = new System.Collections.Generic.Dictionary<string, string>();
            d.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            d.Add("[code]", actualItem.Code == null ? "null" : actualItem.Code.Value.ToString(CultureInfo.InvariantCulture));
            d.Add("[description]", Database.EscapeString(actualItem.Description));
            d.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            d.Add("[system]", actualItem.System ? "1" : "0");
            d.Add("[filters]", Database.EscapeString(actualItem.Filters));
            d.Add("[niettotaliseren]", actualItem.NietTotaliseren.ToString(CultureInfo.InvariantCulture));
            if (keepCM)
            {
                d.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
                d.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
            }
            else
            {
                // Without keepCM an update has no created key, so the column keeps its stored
                // value, while modified is set to the current UTC time on both insert and update.
                if (insert)
                {
                    d.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
                }
                d.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }
            return d;
        }

        /// <summary>
        /// Turns each map entry into a "key = value" pair joined by commas, limited to the row with
        /// item.ID. It reuses the insert map with insert false, so created is written only when
        /// keepCM is set.
        /// </summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            var sb = new StringBuilder();
            var rapport = (Rapport) item;

            sb.Append("UPDATE [rapport] SET ");
            var d = this.InsertUpdateValues(rapport, false, keepCM);
            var first = true;
            foreach (var kvp in d)
            {
                if (first)
                {
                    sb.Append(kvp.Key + " = " + kvp.Value);
                    first = false;
                }
                else
                {
                    sb.Append("," + kvp.Key + " = " + kvp.Value);
                }
            }

            sb.Append(" WHERE id=" + item.ID + ";\r\n");
            return sb.ToString();
        }

        internal override string DeleteCommand(IntCollection ids)
        {
            var sb = new StringBuilder();
            // Physically deletes the listed rows whatever their deleted flag, unlike
            // FlagDeleteCommand, which only sets the flag.
            sb.Append("DELETE FROM [rapport] WHERE id IN (" + ids + ");\r\n");
            return sb.ToString();
        }

        internal override string UndeleteCommand(IntCollection ids)
        {
            var sb = new StringBuilder();
            // Clears the flag only on rows that are flagged now, so rows that are already active
            // keep their old modified stamp.
            sb.Append("Update [rapport] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids + ") AND deleted=1;\r\n");
            return sb.ToString();
        }

        internal override string PurgeCommand()
        {
            var sb = new StringBuilder();
            // Removes every row flagged as deleted, whatever its id.
            sb.Append("DELETE FROM [rapport] WHERE deleted=1;\r\n");
            return sb.ToString();
        }

        internal override string FlagDeleteCommand(IntCollection ids)
        {
            var sb = new StringBuilder();
            // Sets the flag only where it is 0, so a row flagged earlier keeps the modified time
            // of its first flag-delete.
            sb.Append("Update [rapport] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids + ") AND deleted=0;\r\n");
            return sb.ToString();
        }

        protected override QueryProcessor GetClauseProcessor()
        {
            // Each call returns a new processor, so no state is carried from one search to the
            // next.
            return new RapportQueryProcessorSQLite();
        }

        /// <summary>
        /// Reserves rowsToAllocate consecutive ids for tableName and returns the first one; a
        /// request for 0 returns 0 without touching the database. The keys row holds the last id
        /// handed out, and a missing row is created with 0.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            if (rowsToAllocate == 0)
            {
                return 0;
            }

            var nextId = 0;
            object o = null;
            o = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
            if (o == null)
            {
                this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)");
                nextId = 0;
            }
            else
            {
                nextId = Convert.ToInt32(o, CultureInfo.InvariantCulture);
            }

            // For example, a lastvalue of 10 and a request for 5 rows give 15 here, so ids 11
            // through 15 are checked next.
            var maxNewId = nextId + rowsToAllocate;

            // nu mogelijk dat rows aangewezen door lasvalue al aangemaakt zijn
            // check dit eerst
            var nRows = 0;
            o = this.Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + nextId + " AND id <=" + maxNewId);
            if (o != null)
            {
                nRows = Convert.ToInt32(o, CultureInfo.InvariantCulture);
            }

            // When any id in that range already exists, the stored value is not trusted and the
            // table's current maximum id becomes the starting point. With a lastvalue of 10, a
            // taken id 12 and a MAX(id) of 40, lastvalue becomes 45 and 41 is returned.
            if (nRows > 0)
            {
                // there are rows against the last-value that are already created
                // determine max current key value to start from
                o = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
                if (o != null)
                {
                    nextId = Convert.ToInt32(o, CultureInfo.InvariantCulture);
                }
            }

            // Stores the last reserved id, then returns one past the starting point. Without a
            // collision, a lastvalue of 10 and 5 rows store 15 and return 11, so the caller owns
            // ids 11 through 15.
            this.Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (nextId + rowsToAllocate) + " WHERE [tablename]=" + Renterel.DataLayer.Database.EscapeString(tableName));
            nextId++;
            return nextId;
        }


        #endregion
    }

    /// <summary>
    /// Translates rapport clause entities into column expressions for WHERE, ORDER BY and GROUP BY.
    /// Any entity not handled here falls through to QueryProcessor.
    /// </summary>
    internal abstract class RapportQueryProcessorSQLiteBase : QueryProcessor
    {
        #region Constructors o√† destructors

        protected RapportQueryProcessorSQLiteBase() {}

        #endregion

        #region Methods

        /// <summary>
        /// Returns a WHERE fragment for seven rapport columns. The last WhereClause argument is
        /// true only for the text columns description and filters.
        /// </summary>
        public override string ProcessClauseEntity(Clause clause, SearchCommand batchCmd)
        {
            switch (clause.Entity)
            {
                case ClauseEntity.ID:
                    {
                        var wc = new WhereClause("[rapport].id", clause.MatchType, clause.Value, false);
                        return wc.ToString();
                    }


                case ClauseEntity.Code:
                    {
                        var wc = new WhereClause("[rapport].[code]", clause.MatchType, clause.Value, false);
                        return wc.ToString();
                    }


                case ClauseEntity.Description:
                    {
                        var wc = new WhereClause("[rapport].[description]", clause.MatchType, clause.Value, true);
                        return wc.ToString();
                    }


                case ClauseEntity.Deleted:
                    {
                        var wc = new WhereClause("[rapport].[deleted]", clause.MatchType, clause.Value, false);
                        return wc.ToString();
                    }


                case ClauseEntity.System:
                    {
                        var wc = new WhereClause("[rapport].[system]", clause.MatchType, clause.Value, false);
                        return wc.ToString();
                    }


                case ClauseEntity.Filters:
                    {
                        var wc = new WhereClause("[rapport].[filters]", clause.MatchType, clause.Value, true);
                        return wc.ToString();
                    }


                case ClauseEntity.NietTotaliseren:
                    {
                        var wc = new WhereClause("[rapport].[niettotaliseren]", clause.MatchType, clause.Value, false);
                        return wc.ToString();
                    }


            }

            return base.ProcessClauseEntity(clause, batchCmd);
        }

        /// <summary>
        /// Appends " desc" only for descending order. Description and filters sort with COLLATE
        /// NOCASE, so ASCII letter case is ignored. Created and modified are accepted here even
        /// though the WHERE and GROUP BY mappings pass them on to the base.
        /// </summary>
        protected override void ProcessOrderEntity(OrderBy item, SearchCommand batchCmd)
        {
            var direction = "";
            if (item.SortingOrder == Direction.Descending)
            {
                direction = " desc";
            }
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                {
                    batchCmd.OrderFields.Add(@"[rapport].id" + direction);
                    return;
                }

                case ClauseEntity.Code:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[code]" + direction);
                    return;
                }

                case ClauseEntity.Description:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[description] COLLATE NOCASE" + direction);
                    return;
                }

                case ClauseEntity.Deleted:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[deleted]" + direction);
                    return;
                }

                case ClauseEntity.System:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[system]" + direction);
                    return;
                }

                case ClauseEntity.Filters:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[filters] COLLATE NOCASE" + direction);
                    return;
                }

                case ClauseEntity.NietTotaliseren:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[niettotaliseren]" + direction);
                    return;
                }

                case ClauseEntity.Created:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[created]" + direction);
                    return;
                }

                case ClauseEntity.Modified:
                {
                    batchCmd.OrderFields.Add(@"[rapport].[modified]" + direction);
                    return;
                }

            }
            base.ProcessOrderEntity(item, batchCmd);
        }

        /// <summary>
        /// Groups on the bare column with no collation for the same seven entities that WHERE
        /// handles; all other entities go to the base.
        /// </summary>
        protected override void ProcessGroupByEntity(GroupBy item, SearchCommand batchCmd)
        {
            switch (item.Entity)
            {
                case ClauseEntity.ID:
                {
                    batchCmd.GroupFields.Add(@"[rapport].id");
                    return;
                }

                case ClauseEntity.Code:
                {
                    batchCmd.GroupFields.Add(@"[rapport].[code]");
                    return;
                }

                case ClauseEntity.Description:
                {
                    batchCmd.GroupFields.Add(@"[rapport].[description]");
                    return;
                }

                case ClauseEntity.Deleted:
                {
                    batchCmd.GroupFields.Add(@"[rapport].[deleted]");
                    return;
                }

                case ClauseEntity.System:
                {
                    batchCmd.GroupFields.Add(@"[rapport].[system]");
                    return;
                }

                case ClauseEntity.Filters:
                {
                    batchCmd.GroupFields.Add(@"[rapport].[filters]");
                    return;
                }

                case ClauseEntity.NietTotaliseren:
                {
                    batchCmd.GroupFields.Add(@"[rapport].[niettotaliseren]");
                    return;
                }

            }
            base.ProcessGroupByEntity(item, batchCmd);
        }

        #endregion
    }
}
