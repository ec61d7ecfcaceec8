/*
 * Reads and writes rows of the arproprinter table, which the code maps onto RenterelPrinter
 * entities, by generating T-SQL text against a Master database. The query methods fill a
 * SearchCommand through a new RenterelPrinterQueryProcessorSQL with Init and then ProcessQuery,
 * run the generated SQL and map the first result table. GetEntity converts one row, including the
 * arprosettings XML. Unlike the RenterelInstance table, rows carry a deleted flag that the id-list
 * select can filter on and that inserts and updates write back. AllocateRows hands out ids from
 * the shared Keys table.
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
    public abstract partial class RenterelPrinterTableSQLBase : RenterelPrinterTable
    {
        #region Constructors
        protected RenterelPrinterTableSQLBase(Master database)
            :
            base(database)
        {
        }
        #endregion

        #region public methods
        /// <summary>
        /// Every statement here targets the physical table arproprinter; here the name is passed
        /// without brackets.
        /// </summary>
        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("arproprinter");
        }

        /// <summary>
        /// Returns only the matching ids, each as a HierarchicalBaseEntity. The id column is added
        /// to SelectFields so each row has one to read, and count goes to the SearchCommand as
        /// given.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection tableitems = new HierarchicalBaseEntityCollection();
            //opbouw sql statement
            SearchCommand srchCommand = Database.GetSearchCommand("[arproprinter]", Mode.Normal, Database);
            srchCommand.Count = count;
            QueryProcessor clauseProcessor = GetClauseProcessor();
            //idd pk nodig voor lookups
            srchCommand.SelectFields.Add("[arproprinter].id");

            clauseProcessor.Init(srchCommand);
            clauseProcessor.ProcessQuery(srchCommand, q);

            string sql = srchCommand.GenerateSql();

            DataSet ds = Database.ExecuteSql(sql);

            // A null DataSet, or one without tables, yields an empty collection. Only the first
            // table is read, and the DataSet is disposed afterwards.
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
        /// Follows the same SearchCommand path as SelectID but adds no select field of its own,
        /// then maps whole rows into RenterelPrinter entities.
        /// </summary>
        public override RenterelPrinterCollection Select(Query q, int count)
        {
            RenterelPrinterCollection tableitems = new RenterelPrinterCollection();
            // Opbouw sql statement
            SearchCommand srchCommand = Database.GetSearchCommand("[arproprinter]", Mode.Normal, Database);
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
                return new RenterelPrinterCollection();
            }
            return tableitems;

        }

        /// <summary>
        /// Loads the listed ids in one statement. An empty list returns at once, so no empty IN ()
        /// is generated.
        /// </summary>
        public override RenterelPrinterCollection Select(IntCollection ids, bool deleted)
        {
            if (ids.Count == 0)
            {
                return new RenterelPrinterCollection();
            }

            RenterelPrinterCollection tableitems = new RenterelPrinterCollection();
            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT [arproprinter].*\r\n");
            sql.Append("FROM [arproprinter]\r\n");
            sql.Append("WHERE ID IN ("+ids.ToString()+")");

            // With deleted false, only rows whose flag is 0 come back; with deleted true the flag
            // is ignored. Example: for ids 3 and 4, where 4 is flagged, only 3 is returned unless
            // deleted is true.
            if (!deleted)
            {
                sql.Append(" AND deleted = 0");
            }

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
                return new RenterelPrinterCollection();
            }
            return tableitems;
        }
        #endregion public methods

        #region internal methods
        internal RenterelPrinterCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            RenterelPrinterCollection tableitems = DataTableToCollection(dt1);
            //hierarchical returned dus niet gebruikt in x dtable variant
            return tableitems;
        }

        /// <summary>
        /// The DELETE without a WHERE empties the table but leaves its Keys entry, so later
        /// allocation continues from the stored LastValue.
        /// </summary>
        public override void TruncateTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [arproprinter]");
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Maps the columns present onto an RenterelPrinter. Absent columns keep their current entity
        /// values.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            // entity must be a RenterelPrinter or the cast throws. ID becomes 0 when the ID column
            // is missing or DBNull.
            RenterelPrinter actualitem = (RenterelPrinter)entity;

            //ID - primary key
            entity.ID = dr.Table.Columns.Contains("ID") ? dr["ID"] != System.DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

            object obj;

            if (dr.Table.Columns.Contains("naam"))
            {
                obj = dr["naam"];
                // Trailing spaces are trimmed and DBNull becomes null. The windowsname and
                // settings columns follow the same rule.
                actualitem.Naam = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("windowsname"))
            {
                obj = dr["windowsname"];
                actualitem.WindowsName = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("settings"))
            {
                obj = dr["settings"];
                actualitem.Settings = obj != DBNull.Value ? obj.ToString().TrimEnd(" ".ToCharArray()) : null;
            }

            if (dr.Table.Columns.Contains("deleted"))
            {
                obj = dr["deleted"];
                // The direct (int) cast needs the column value to arrive boxed as an Int32. DBNull
                // maps to 0, the same value FlagDeleteCommand resets.
                actualitem.Deleted = obj != DBNull.Value ? (int)obj : 0;
            }

            if (dr.Table.Columns.Contains("arprosettings"))
            {
                obj = dr["arprosettings"];
                // The existing RenterelSettings is passed into the new Document. A NULL column keeps
                // the current value.
                actualitem.RenterelSettings = obj != DBNull.Value ? new MelriNor.Xml.Document(obj.ToString().TrimEnd(" ".ToCharArray()), actualitem.RenterelSettings) : actualitem.RenterelSettings;
            }


            // group count
            if (dr.Table.Columns.Contains("cnt"))
            {
                // GroupCount is filled only when the result has a cnt column.
                actualitem.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }

            return entity;
        }

        /// <summary>
        /// The column and value lists come from two passes over the same unchanged dictionary, so
        /// they enumerate in the same order and line up. Example: ID 9 and Deleted 0 give INSERT
        /// INTO [arproprinter] ([id],[naam],[windowsname],[settings],[deleted],[arprosettings])
        /// VALUES (9,...,0,...); The id is written explicitly, so it must be set beforehand.
        /// </summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            RenterelPrinter actualItem = (RenterelPrinter)item;

            sql.Append("INSERT INTO [arproprinter] (");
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
        /// Column-to-SQL-literal map shared by INSERT and UPDATE; the table has no created or
        /// modified columns.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(RenterelPrinter actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            // id and deleted are written as bare invariant integers, and the text columns go
            // through Database.EscapeString.
            data.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            data.Add("[naam]", Database.EscapeString(actualItem.Naam));
            data.Add("[windowsname]", Database.EscapeString(actualItem.WindowsName));
            data.Add("[settings]", Database.EscapeString(actualItem.Settings));
            data.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            // RenterelSettings must be non-null because its OuterXml is read; the XML text is
            // stored as an escaped string.
            data.Add("[arprosettings]", Database.EscapeString(actualItem.RenterelSettings.OuterXml));
            return data;
        }
        
        /// <summary>
        /// Builds an UPDATE from the same map, so it also writes [id] and the entity's current
        /// Deleted value back to the row; the row is matched on item.ID. Example: ID 9 gives UPDATE
        /// [arproprinter] SET [id] = 9,[naam] = ...,[deleted] = 0,[arprosettings] = ... WHERE ID=9;
        /// </summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sql = new StringBuilder();
            RenterelPrinter actualItem = (RenterelPrinter)item;
            sql.Append("UPDATE [arproprinter] SET ");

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
        /// Physical delete of the listed ids regardless of their flag; the method only returns the
        /// text.
        /// </summary>
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("DELETE FROM [arproprinter] WHERE ID IN (" + ids.ToString() + ");\r\n");

            return sql.ToString();
        }

        /// <summary>
        /// Physically removes all rows already flagged deleted=1.
        /// </summary>
        internal override string PurgeCommand()
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("DELETE FROM [arproprinter] WHERE DELETED=1;\r\n");

            return sql.ToString();
        }

        /// <summary>
        /// Soft delete that changes only the flag; the AND deleted=0 condition makes ids that are
        /// already flagged no-ops.
        /// </summary>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("Update [arproprinter] SET Deleted=1 WHERE ID IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return sql.ToString();
        }

        /// <summary>
        /// Clears the flag only on rows that are currently flagged.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sql = new StringBuilder();

            //delete query
            sql.Append("Update [arproprinter] SET Deleted=0 WHERE ID IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return sql.ToString();

        }
        #endregion protected methods

        #region Private methods

        /// <summary>
        /// Each call builds a new processor instance.
        /// </summary>
        protected override QueryProcessor GetClauseProcessor()
        {
            // een QueryProcessor over laadde de clause's naar de SearchCommand, de ordering en groupings
            RenterelPrinterQueryProcessorSQL qp = new RenterelPrinterQueryProcessorSQL();
            return qp;
        }

        /// <summary>
        /// Reserves rowsToAllocate consecutive ids and returns the first, as for RenterelInstance.
        /// Example: LastValue 20 and 3 rows gives ids 21 to 23, returns 21, and stores 23. A
        /// request for 0 rows returns 0.
        /// </summary>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            // A request for zero rows reserves nothing and returns 0 without touching the
            // database.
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
            // The exclusive table lock on Keys, held until commit under SERIALIZABLE, makes
            // concurrent allocations run one after another.
            sql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Database.EscapeString(tableName) + ");\r\n");

            // rowid bestaat nog niet
            sql.Append("IF @NewID is null\r\n");
            sql.Append("    BEGIN\r\n");
            sql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Database.EscapeString(tableName) + ", 0)\r\n");
            sql.Append("        SET @NewID = 0\r\n");
            sql.Append("    END\r\n");

            // dubbelcheck op reeds bestaande rowids
            sql.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            sql.Append("DECLARE @temp table\t(cnt int);\r\n");
            sql.Append("DECLARE @LastId\t int;\r\n");

            // @LastID is the last id of the requested block. With @NewID 50 and 4 rows it is 54,
            // and the dynamic count checks ids 51 to 54 in the target table.
            sql.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
            sql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + tableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            sql.Append("INSERT INTO @temp exec(@Sql);\r\n");

            sql.Append("DECLARE @doublecheck INT;\r\n");
            sql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");

            // Any id already inside the range moves the start to MAX(id) of the table, so the
            // block lands after every existing row. With MAX(id) 80 and 4 rows, the ids become 81
            // to 84.
            sql.Append("IF @doublecheck > 0\r\n");
            sql.Append("    BEGIN\r\n");
            sql.Append("        DELETE FROM @temp;\r\n");
            sql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + tableName + "]';\r\n");
            sql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");

            sql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            sql.Append("    END\r\n");

            // record wegschrijven
            sql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Database.EscapeString(tableName) + ";\r\n");

            // volgende id
            sql.Append("SET @NewID = @NewID + 1\r\n");

            // With XACT_ABORT on, a runtime error before this point rolls back the whole
            // transaction, so the Keys update and the lock are released together.
            sql.Append("COMMIT TRANSACTION\r\n");
            // The isolation level is a session setting, so it is restored to READ COMMITTED for
            // later statements on the connection.
            sql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");

            // resulterende id wordt teruggeven
            sql.Append("SELECT ISNULL(@NewID,1);\r\n");
            // The final SELECT is the scalar that is returned. ISNULL falls back to 1 if @NewID is
            // null, and the (int) unboxing needs an int result.
            int result = (int)Database.ExecuteScalarSql(sql.ToString());
            return result;
        }
        #endregion
    }
}
