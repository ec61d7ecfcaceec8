/*
 * Reads and writes invoice rows in the SQL Server [factuur] table. Reads go through a
 * SearchCommand filled by the processor from GetClauseProcessor, or through a hand-built IN list,
 * and DataTableToCollection maps each row to a Factuur via GetEntity. Writes are only built as SQL
 * text here: InsertCommand and UpdateCommand both take their column/value pairs from
 * InsertUpdateValues, and the delete, purge and undelete builders work on the deleted flag.
 * AllocateRows reserves a block of ids through a Keys table inside a single serializable
 * transaction.
 */
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using Renterel.DataLayer;
using MelriNor;
using MelriNor.Data;
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace Renterel.DataLayer.Tables.SQL
{
    #region Class FactuurTableSQLBase

    public abstract class FactuurTableSQLBase : FactuurTable
    {
        #region Constructors

        protected FactuurTableSQLBase(Administratie database)
            : base(database)
        {}

        #endregion

        #region Public methods

        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("factuur");
        }

        /// <summary>
        /// Returns entities carrying only their ID, for callers that need matching keys without
        /// loading the invoices.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, Int32 count)
        {
            HierarchicalBaseEntityCollection retval = new HierarchicalBaseEntityCollection();
            SearchCommand search = Database.GetSearchCommand("[factuur]", Mode.Normal, Database);
            search.Count = count;

            QueryProcessor qproc = GetClauseProcessor();
            // Only id is requested, so each row gives an entity with nothing but its ID set.
            search.SelectFields.Add("[factuur].id");
            // Init runs on the search before ProcessQuery here and in the other Select overload.
            qproc.Init(search);
            qproc.ProcessQuery(search, q);

            DataSet ds = Database.ExecuteSql(search.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // Convert with InvariantCulture accepts whatever numeric type the provider
                        // returns for id.
                        HierarchicalBaseEntity ent = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                        retval.Add(new HierarchicalBaseEntity[] { ent });
                    }
                }

                ds.Dispose();
            }

            // The result is never null; a query with no rows yields a fresh empty collection.
            if(retval.Count == 0)
                return new HierarchicalBaseEntityCollection();

            return retval;
        }

        /// <summary>
        /// No select fields are added here, so which columns come back is up to the search command.
        /// GetEntity fills only the properties whose columns are present.
        /// </summary>
        public override FactuurCollection Select(Query q, Int32 count)
        {
            FactuurCollection retval = new FactuurCollection();
            SearchCommand search = Database.GetSearchCommand("[factuur]", Mode.Normal, Database);
            search.Count = count;

            QueryProcessor qproc = GetClauseProcessor();
            qproc.Init(search);
            qproc.ProcessQuery(search, q);

            DataSet ds = Database.ExecuteSql(search.GenerateSql());
            if (ds != null)
            {
                if(ds.Tables.Count > 0)
                    retval = DataTableToCollection(ds.Tables[0]);

                ds.Dispose();
            }
    
            if (retval.Count == 0)
                return new FactuurCollection();

            return retval;
        }

        public override FactuurCollection Select(IntCollection ids, Boolean deleted)
        {
            // An empty IN () list is invalid SQL, so empty input returns before any query is
            // built.
            if (ids.Count == 0)
                return new FactuurCollection();

            FactuurCollection retval = new FactuurCollection();
            StringBuilder commands = new StringBuilder();

            //
            // base selectstatement
            // 
            commands.Append("SELECT [factuur].*\r\n");
            commands.Append("FROM [factuur]\r\n");
            commands.Append("WHERE ID IN (" + ids.ToString() + ")");
            // With deleted true no flag filter is added, so flagged rows are returned too.
            if (deleted == false)
                commands.Append(" AND deleted = 0");
            commands.Append(";\r\n");

            //
            // Fetch data
            // 
            DataSet dset = Database.ExecuteSql(commands.ToString());
            if (dset != null)
            {
                if (dset.Tables.Count > 0 && dset.Tables.Count > 0)
                    retval = DataTableToCollection(dset.Tables[0]);

                dset.Dispose();
            }

            if(retval.Count == 0)
                return new FactuurCollection();

            return retval;
        }

        /// <summary>
        /// Delegates to the single-table overload with dt1.
        /// </summary>
        internal FactuurCollection DataTableToCollection(DataTable dt1,  DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }

        /// <summary>
        /// Removes every row, whatever its deleted flag, with a plain DELETE.
        /// </summary>
        public override void TruncateTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [factuur]");
        }

        #endregion

        #region Protected methods


        /// <summary>
        /// Fills the entity passed in and returns that same object. Properties whose column is
        /// absent keep their existing values, which is how partial selects such as SelectID stay
        /// usable. The (int) and (bool) casts need the column's CLR type to match exactly, or they
        /// throw InvalidCastException.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            Factuur retval = (Factuur)entity;

            // ID becomes 0 when the column is missing or NULL.
            entity.ID = dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;
            Object item;

            if (dr.Table.Columns.Contains("nummer"))
            {
                item = dr["nummer"];
                retval.Nummer = item != DBNull.Value ? (int)item : 0;
            }
            if (dr.Table.Columns.Contains("datum"))
            {
                item = dr["datum"];
                retval.Datum = item != DBNull.Value ? new CommonTypes.Entities.Date((System.DateTime)item) : null;
            }
            if (dr.Table.Columns.Contains("lock"))
            {
                item = dr["lock"];
                retval.Lock = item != DBNull.Value ? (bool)item : false;
            }
            if (dr.Table.Columns.Contains("deleted"))
            {
                item = dr["deleted"];
                retval.Deleted = item != DBNull.Value ? (int)item : 0;
            }
            if (dr.Table.Columns.Contains("doorgeboekt"))
            {
                item = dr["doorgeboekt"];
                retval.Doorgeboekt = item != DBNull.Value ? (int)item : 0;
            }
            if (dr.Table.Columns.Contains("boekjaar"))
            {
                item = dr["boekjaar"];
                retval.Boekjaar = item != DBNull.Value ? (int)item : 0;
            }
            if (dr.Table.Columns.Contains("type"))
            {
                item = dr["type"];
                retval.Type = item != DBNull.Value ? (int)item : 0;
            }
            if (dr.Table.Columns.Contains("extnummer"))
            {
                item = dr["extnummer"];
                retval.ExtNummer = item != DBNull.Value ? (int)item : 0;
            }
            if (dr.Table.Columns.Contains("debxml"))
            {
                item = dr["debxml"];
                // Trailing spaces are trimmed, so "abc   " is stored as "abc"; a NULL gives null,
                // not an empty string.
                retval.DebXml = item != DBNull.Value ? item.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("subtype"))
            {
                item = dr["subtype"];
                retval.SubType = item != DBNull.Value ? (int)item : 0;
            }
            if (dr.Table.Columns.Contains("modified"))
            {
                item = dr["modified"];
                // Stored values are tagged as UTC, matching the UtcNow timestamps
                // InsertUpdateValues writes.
                retval.Modified = item != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)item, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("created"))
            {
                item = dr["created"];
                retval.Created = item != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)item, DateTimeKind.Utc) : null;
            }
            // cnt has no DBNull check, unlike the columns above.
            if (dr.Table.Columns.Contains("cnt"))
                retval.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);

            return entity;
        }

        #endregion

        #region Systemmethods

        /// <summary>
        /// Builds, for example, "INSERT INTO [factuur] ([id],[nummer],...) VALUES (7,1001,...);"
        /// with the id already set on the entity.
        /// </summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sb = new StringBuilder();
            Factuur i = (Factuur)item;
            
            sb.Append("INSERT INTO [factuur] (");
            Dictionary<string, string> dict = InsertUpdateValues(i, true, keepCM);
            Boolean first = true;
            foreach(KeyValuePair<string,string> kvp in dict)
            {
                if(first)
                {
                    sb.Append(kvp.Key);
                    first = false;
                }
                else
                    sb.Append("," + kvp.Key);
            }
            sb.Append(") VALUES (");
            first = true;
            // Both loops walk the same unmodified dictionary, and its enumeration order stays the
            // same between passes, so the n-th column pairs with the n-th value.
            foreach(KeyValuePair<string,string> kvp in dict)
            {
                if(first)
                {
                    sb.Append(kvp.Value);
                    first = false;
                }
                else
                    sb.Append("," + kvp.Value );
            }
            sb.Append(");");
    
            return sb.ToString();
        }

        /// <summary>
        /// Column-to-SQL-literal map for the invoice's own columns; FactuurTableSQL adds the totals,
        /// currency and customer copy. Datum keeps only its year-month-day part; created is written
        /// only on insert unless keepCM is set.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(Factuur actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            dict.Add("[nummer]", actualItem.Nummer.ToString(CultureInfo.InvariantCulture));
            dict.Add("[datum]", actualItem.Datum == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Datum.Value).Substring(0, 10)));
            // Lock is written as a 1/0 bit literal.
            dict.Add("[lock]", actualItem.Lock ? "1" : "0");
            dict.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            dict.Add("[doorgeboekt]", actualItem.Doorgeboekt.ToString(CultureInfo.InvariantCulture));
            dict.Add("[boekjaar]", actualItem.Boekjaar.ToString(CultureInfo.InvariantCulture));
            dict.Add("[type]", actualItem.Type.ToString(CultureInfo.InvariantCulture));
            dict.Add("[extnummer]", actualItem.ExtNummer.ToString(CultureInfo.InvariantCulture));
            dict.Add("[debxml]", Database.EscapeString(actualItem.DebXml));
            dict.Add("[subtype]", actualItem.SubType.ToString(CultureInfo.InvariantCulture));
            // With keepCM the entity's own timestamps are written, null becoming SQL null.
            if (keepCM)
            {
                dict.Add("[created]", actualItem.Created == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
                dict.Add("[modified]", actualItem.Modified == null ? "null" : Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
            }
            else
            {
                // created is added only on insert, so an ordinary update leaves the stored
                // creation time alone while modified is refreshed.
                if (insert)
                {
                    dict.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
                }
                dict.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }
            return dict;
        }

        /// <summary>
        /// Produces, for example, "UPDATE [factuur] SET [id] = 7,[nummer] = 1001,... WHERE ID=7;".
        /// [id] is part of the SET list with the same value the WHERE matches.
        /// </summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sb = new StringBuilder();
            Factuur i  = (Factuur)item;
            
            sb.Append("UPDATE [factuur] SET ");
            Dictionary<string, string> dict = InsertUpdateValues(i, false, keepCM);
            Boolean first = true;
            foreach(KeyValuePair<string,string> kvp in dict)
            {
                if(first)
                {
                    sb.Append(kvp.Key + " = " + kvp.Value);
                    first = false;
                }
                else
                    sb.Append("," + kvp.Key + " = " + kvp.Value);
            }
            sb.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Hard-deletes the listed ids whatever their deleted flag; like the other builders it only
        /// returns SQL and runs nothing.
        /// </summary>
        internal override  string DeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder(); 
            
            sb.Append("DELETE FROM [factuur] WHERE ID IN (" + ids.ToString() + ");\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Permanently removes every row flagged deleted=1 across the table.
        /// </summary>
        internal override string PurgeCommand()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM [factuur] WHERE DELETED=1;\r\n");
            return sb.ToString();
        }
        
        /// <summary>
        /// The deleted=0 condition limits the update to rows that actually change, so
        /// already-flagged rows keep their old modified time.
        /// </summary>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Update [factuur] SET deleted=1, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Mirror of FlagDeleteCommand: only rows with deleted=1 are cleared and re-stamped.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder(); 
            
            sb.Append("Update [factuur] SET deleted=0, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return sb.ToString();

        }

        /// <summary>
        /// A new processor is created for each query, so no processor state is shared between
        /// searches.
        /// </summary>
        protected override QueryProcessor GetClauseProcessor()
        {
            return new FactuurQueryProcessorSQL();
        }

        /// <summary>
        /// Reserves rowsToAllocate consecutive ids for tableName and returns the first one.
        /// Example: Keys.LastValue is 100 and 5 rows are requested. If no row has an id from 101 to
        /// 105, LastValue becomes 105 and 101 is returned. If some do, and MAX(id) is 120,
        /// LastValue becomes 125 and 121 is returned.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            // Zero rows returns 0 without touching the database.
            if (rowsToAllocate == 0)
                return 0;

            StringBuilder sb = new StringBuilder();
            // The name goes inside [ ] within a T-SQL string literal in @Sql, so ] is doubled for
            // the identifier and ' for the literal; null becomes an empty name.
            string quotedTable = (tableName ?? String.Empty).Replace("]", "]]").Replace("'", "''");

            // NOCOUNT keeps row-count messages from preceding the final SELECT, and XACT_ABORT
            // rolls back the whole transaction on any runtime error.
            sb.Append("SET NOCOUNT ON;\r\n");
            sb.Append("SET XACT_ABORT ON;\r\n");
            // SERIALIZABLE together with TABLOCKX on Keys makes concurrent allocators wait until
            // this transaction commits, so no two get overlapping blocks.
            sb.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
            sb.Append("BEGIN TRANSACTION;\r\n");

            sb.Append("DECLARE @NewID int;\r\n");
            sb.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Database.EscapeString(tableName) + ");\r\n");
            // A table name not yet in Keys gets a row starting at 0.
            sb.Append("IF @NewID is null\r\n");
            sb.Append("    BEGIN\r\n");
            sb.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Database.EscapeString(tableName) + ", 0)\r\n");
            sb.Append("        SET @NewID = 0\r\n");
            sb.Append("    END\r\n");

            //check of table bevat nog rows boven lastvalue

            sb.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            sb.Append("DECLARE @temp table\t(cnt int);\r\n");
            sb.Append("DECLARE @LastId\t int;\r\n");
            sb.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
            // Counts existing rows whose id falls in the range about to be handed out, (@NewID,
            // @NewID + rowsToAllocate].
            sb.Append("SET @Sql= 'select COUNT(*) as cnt from [" + quotedTable + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            sb.Append("INSERT INTO @temp exec(@Sql);\r\n");
            sb.Append("DECLARE @doublecheck INT;\r\n");
            sb.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
            // On a collision the block restarts after the table's highest id; that MAX(id) travels
            // through @temp's single cnt column back into @NewID.
            sb.Append("IF @doublecheck > 0\r\n");
            sb.Append("    BEGIN\r\n");
            sb.Append("        DELETE FROM @temp;\r\n");

            sb.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + quotedTable + "]';\r\n");
            sb.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
            sb.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            sb.Append("    END\r\n");

            //einde checking

            sb.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Database.EscapeString(tableName) + ";\r\n");
            sb.Append("SET @NewID = @NewID + 1\r\n");

            sb.Append("COMMIT TRANSACTION\r\n");
            // The isolation level set above outlasts the transaction on the session, so it is put
            // back to READ COMMITTED.
            sb.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
            sb.Append("SELECT ISNULL(@NewID,1);\r\n");

            // ISNULL yields an int, so the boxed scalar can be unboxed straight to int.
            return (int)Database.ExecuteScalarSql(sb.ToString());
        }

        #endregion
    }

    #endregion
}
