/*
 * Data access for the mutatie table on a SQL database, built on the shared Database object
 * inherited from MutatieTable. Reads go through a SearchCommand shaped by a
 * MutatieQueryProcessorSQL, or through hand-built SELECT text; the resulting DataTable rows become
 * Mutatie entities, with GetEntity mapping each column. Writes are returned as SQL strings:
 * InsertCommand and UpdateCommand both render the column/value dictionary from InsertUpdateValues,
 * and the delete, flag-delete, undelete and purge builders filter on the deleted flag.
 * AllocateRows reserves a block of IDs through a Keys table inside a serializable transaction and
 * returns the first ID of that block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

namespace Renterel.DataLayer.Tables.SQL
{
    #region class MutatieTableSQLBase

    /// <summary>
    /// This table-derived class encapsulates all data access to the 'Mutatie' table.
    /// </summary>
    public abstract class MutatieTableSQLBase : MutatieTable
    {
        #region construction

        /// <summary>
        /// Initialize the database.
        /// </summary>
        /// <param name="database">The interface to the database object.</param>
        protected MutatieTableSQLBase(Administratie database) : base(database) {}

        #endregion

        #region public IO abstractions

        /// <summary>
        /// Retrieve all records from the current table 'raw', i.e., without header record
        /// and without additional information records.
        /// </summary>
        /// <returns>A 'raw' DataSet of all records.</returns>
        public override RawTable SelectAllRaw()
        {
            // Passes the table name to the base-class overload, which does the actual raw read.
            return SelectAllRaw("mutatie");
        }

        /// <summary>
        /// Get a collection of references to all entities with id and parentid properties that match the clauses in the argument, with maximum count.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            // Builds a lightweight result holding only id and parentid per row, so callers can
            // walk the hierarchy without loading full Mutatie records.
            HierarchicalBaseEntityCollection result = new HierarchicalBaseEntityCollection();
            SearchCommand cmd = Database.GetSearchCommand("[mutatie]", Mode.Normal, Database);
            // The query is limited to count rows through the search command.
            cmd.Count = count;
            QueryProcessor qp = GetClauseProcessor();
            // The two fields are added to the command before the query processor initialises and
            // applies the query to it, so the generated SELECT is restricted to these columns.
            cmd.SelectFields.Add("[mutatie].id");
            cmd.SelectFields.Add("[mutatie].parentid");
            qp.Init(cmd);
            qp.ProcessQuery(cmd, q);

            // The SQL text is produced only after all clauses have been applied to cmd.
            System.Data.DataSet ds = Database.ExecuteSql(cmd.GenerateSql());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
                        {
                            // The id goes through Convert.ToInt32, so any numeric column type is
                            // accepted, while parentid is unboxed directly and must come back as
                            // an int.
                            HierarchicalBaseEntity be = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                            be.ParentID = (int) dr["parentid"];
                            result.Add(be);
                        }
                    }
                }
                // The DataSet is disposed once its rows have been copied into entities, because
                // nothing refers to it afterwards.
                ds.Dispose();
            }
            // When no rows are found, a fresh empty collection is returned.
            return result.Count == 0 ? new HierarchicalBaseEntityCollection() : result;
        }

        /// <summary>
        /// Retrieve records from the current table based on a given query.
        /// </summary>
        /// <param name="q">The query to execute</param>
        /// <param name="count">Maximum number of records to return</param>
        /// <returns>The table with matching records.</returns>
        public override MutatieCollection Select(Query q, int count)
        {
            // Same pipeline as SelectID, but no select fields are added, so the command's default
            // field list is used and each row is turned into a full Mutatie by
            // DataTableToCollection.
            MutatieCollection result = new MutatieCollection();
            SearchCommand cmd = Database.GetSearchCommand("[mutatie]", Mode.Normal, Database);
            cmd.Count = count;
            QueryProcessor qp = GetClauseProcessor();
            qp.Init(cmd);
            qp.ProcessQuery(cmd, q);

            System.Data.DataSet ds = Database.ExecuteSql(cmd.GenerateSql());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    result = DataTableToCollection(ds.Tables[0]);
                }
                ds.Dispose();
            }
            return result.Count == 0 ? new MutatieCollection() : result;
        }

        /// <summary>
        /// Retrieve records from the current table based on the supplied list with ids.
        /// </summary>
        /// <returns>The table with matching records.</returns>
        public override MutatieCollection Select(IntCollection ids, bool deleted)
        {
            // An empty id list returns at once, without sending a query with an empty IN list to
            // the database.
            if (ids.Count == 0)
            {
                return new MutatieCollection();
            }

            MutatieCollection result = new MutatieCollection();
            StringBuilder msg = new StringBuilder();
            msg.Append("SELECT [mutatie].*\r\n");
            msg.Append("FROM [mutatie]\r\n");
            // The ids are inserted through their string form into the IN list.
            msg.Append("WHERE ID IN (" + ids + ")");
            // With deleted set to false, rows flagged deleted = 1 are left out; with true, flagged
            // and unflagged rows with these ids are both returned.
            if (!deleted)
            {
                msg.Append(" AND deleted = 0");
            }
            msg.Append(";\r\n");

            System.Data.DataSet ds = Database.ExecuteSql(msg.ToString());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        result = DataTableToCollection(ds.Tables[0]);
                    }
                }
                ds.Dispose();
            }
            return result.Count == 0 ? new MutatieCollection() : result;
        }

        /// <summary>
        /// Create a collection from the supplied datatable
        /// </summary>
        /// <param name="dt1">datatable with required rows</param>
        internal MutatieCollection DataTableToCollection(System.Data.DataTable dt1, System.Data.DataTable dt2)
        {
            // Delegates to the single-table overload, so only the first table supplies rows.
            return DataTableToCollection(dt1);
        }

        /// <summary>
        /// Truncate the database table (no logging).
        /// </summary>
        public override void TruncateTable()
        {
            // Removes every row regardless of its deleted flag; no soft delete or purge logic
            // applies here.
            Database.ExecuteNonQuerySql("DELETE FROM [mutatie]");
        }
        #endregion

        #region private generation

        /// <summary>
        /// get the specific entity from a datarecord
        /// </summary>
        protected override BaseEntity GetEntity(System.Data.DataRow dr, BaseEntity entity)
        {
            // The caller passes a Mutatie instance to fill; the cast fails for any other entity
            // type.
            Mutatie currentEntity = (Mutatie)entity;

            //Fill from dr: 
            entity.ID = dr.Table.Columns.Contains("ID") ? (dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0) : 0;
            // Each column is read only when the row's table contains it. A partial select, such as
            // the id/parentid one above or a grouped result with cnt, fills just those properties
            // and leaves the rest of the entity as it was.
            object od;
            if (dr.Table.Columns.Contains("rek"))
            {
                od = dr["rek"];
                if (od != DBNull.Value)
                {
                    // Account numbers are stored as a long and wrapped in B36; a database null
                    // gives a null property rather than a zero value.
                    currentEntity.RekNr = new B36((long)od);
                }
                else
                {
                    currentEntity.RekNr = null;
                }
            }
            if (dr.Table.Columns.Contains("tgr"))
            {
                od = dr["tgr"];
                if (od != DBNull.Value)
                {
                    currentEntity.TgrNr = new B36((long)od);
                }
                else
                {
                    currentEntity.TgrNr = null;
                }
            }
            if (dr.Table.Columns.Contains("boeknr"))
            {
                od = dr["boeknr"];
                // Integer columns fall back to 0 on a database null, while money, date and string
                // columns fall back to null.
                currentEntity.BoekNr = od != DBNull.Value ? (int)od : 0;
            }
            if (dr.Table.Columns.Contains("bedrag"))
            {
                od = dr["bedrag"];
                // The decimal column is unboxed directly, so the database type must map to
                // decimal.
                currentEntity.Bedrag = od != DBNull.Value ? new Money((decimal)od): null;
            }
            if (dr.Table.Columns.Contains("btw"))
            {
                od = dr["btw"];
                currentEntity.Btw = od != DBNull.Value ? new Money((decimal)od): null;
            }
            if (dr.Table.Columns.Contains("originalbtw"))
            {
                od = dr["originalbtw"];
                currentEntity.OriginalBtw = od != DBNull.Value ? new Money((decimal)od): null;
            }
            if (dr.Table.Columns.Contains("parentid"))
            {
                od = dr["parentid"];
                currentEntity.ParentID = od != DBNull.Value ? (int)od : 0;
            }
            if (dr.Table.Columns.Contains("description"))
            {
                od = dr["description"];
                // Trailing spaces are trimmed, which removes the padding that fixed-width
                // character columns return.
                currentEntity.Description = od != DBNull.Value ? od.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("datum"))
            {
                od = dr["datum"];
                currentEntity.Datum = od != DBNull.Value ? new Date((System.DateTime)od): null;
            }
            if (dr.Table.Columns.Contains("afschriftnr"))
            {
                od = dr["afschriftnr"];
                currentEntity.AfschriftNr = od != DBNull.Value ? (int)od : 0;
            }
            if (dr.Table.Columns.Contains("originalbedrag"))
            {
                od = dr["originalbedrag"];
                currentEntity.OriginalBedrag = od != DBNull.Value ? new Money((decimal)od): null;
            }
            if (dr.Table.Columns.Contains("originalvaluta"))
            {
                od = dr["originalvaluta"];
                currentEntity.OriginalValuta = od != DBNull.Value ? od.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("boekjaar"))
            {
                od = dr["boekjaar"];
                currentEntity.Boekjaar = od != DBNull.Value ? (int)od : 0;
            }
            if (dr.Table.Columns.Contains("periode"))
            {
                od = dr["periode"];
                currentEntity.Periode = od != DBNull.Value ? (int)od : 0;
            }
            if (dr.Table.Columns.Contains("status"))
            {
                od = dr["status"];
                // The boxed value is unboxed as MutatieStatus, which works because an int column
                // unboxes to an enum of the same underlying type; a null becomes status 0.
                currentEntity.Status = (MutatieStatus)(od != DBNull.Value ? (int)(MutatieStatus)od : 0);
            }
            if (dr.Table.Columns.Contains("deleted"))
            {
                od = dr["deleted"];
                currentEntity.Deleted = od != DBNull.Value ? (int)od : 0;
            }
            if (dr.Table.Columns.Contains("openingsbalans"))
            {
                od = dr["openingsbalans"];
                // A database null on this bit column reads as false.
                currentEntity.Openingsbalans = od != DBNull.Value ? (bool)od : false;
            }
            if (dr.Table.Columns.Contains("guid"))
            {
                od = dr["guid"];
                currentEntity.Guid = od != DBNull.Value ? od.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("btwcode"))
            {
                od = dr["btwcode"];
                if (od != DBNull.Value)
                {
                    currentEntity.BTWCode = new B36((long)od);
                }
                else
                {
                    currentEntity.BTWCode = null;
                }
            }
            if (dr.Table.Columns.Contains("mutatiefiles"))
            {
                od = dr["mutatiefiles"];
                // The stored XML text is wrapped in a Document together with the entity's current
                // MutatieFiles; a null column keeps the current value unchanged.
                currentEntity.MutatieFiles = od != DBNull.Value ? new Document(od.ToString().TrimEnd(" ".ToCharArray()), currentEntity.MutatieFiles) : currentEntity.MutatieFiles;
            }
            if (dr.Table.Columns.Contains("extra"))
            {
                od = dr["extra"];
                currentEntity.Extra = od != DBNull.Value ? od.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("rektype"))
            {
                od = dr["rektype"];
                // A null account type defaults to the enum value 1, not 0 as for status.
                currentEntity.RekType = (RekeningkaartType)(od != DBNull.Value ? (int)(RekeningkaartType)od : 1);
            }
            if (dr.Table.Columns.Contains("tgrtype"))
            {
                od = dr["tgrtype"];
                currentEntity.TgrType = (RekeningkaartType)(od != DBNull.Value ? (int)(RekeningkaartType)od : 1);
            }
            if (dr.Table.Columns.Contains("modified"))
            {
                od = dr["modified"];
                // Timestamps are read as UTC, matching InsertUpdateValues, which writes
                // DateTime.UtcNow.
                currentEntity.Modified = od != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)od, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("created"))
            {
                od = dr["created"];
                currentEntity.Created = od != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)od, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("parentid"))
            {
                currentEntity.ParentID = dr["ParentID"] != DBNull.Value ? (int)dr["ParentID"] : 0;
            }
            if (dr.Table.Columns.Contains("cnt"))
            {
                // cnt appears only in grouped queries and goes through Convert.ToInt32 so that any
                // integer type produced by COUNT is accepted.
                currentEntity.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }
            return entity;
        }

        /// <summary>
        /// Create an insert-string
        /// </summary>
        /// <param name="item">Item to insert</param>
        /// <returns>SQL</returns>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            // Builds "INSERT INTO [mutatie] (cols) VALUES (vals);" from a single dictionary. For
            // example, {[id]:"5", [rek]:"null"} becomes "INSERT INTO [mutatie] ([id],[rek]) VALUES
            // (5,null);".
            StringBuilder msg = new StringBuilder();
            Mutatie actualItem = (Mutatie)item;
            msg.Append("INSERT INTO [mutatie] (");
            // Passing insert = true adds guid, and also created unless keepCM is set.
            Dictionary<string, string> values = InsertUpdateValues(actualItem, true, keepCM);

            bool firstTime = true;
            // Column names and values are written in two passes over the same, unchanged
            // dictionary, so both lists come out in the same order.
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (firstTime)
                {
                    msg.Append(pair.Key);
                    firstTime = false;
                }
                else
                {
                    msg.Append("," + pair.Key);
                }
            }
            msg.Append(") VALUES (");
            firstTime = true;
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (firstTime)
                {
                    msg.Append(pair.Value);
                    firstTime = false;
                }
                else
                {
                    msg.Append("," + pair.Value);
                }
            }
            msg.Append(");");
            return msg.ToString();
        }

        /// <summary>
        /// Create a dictionary with names and values for update/insert command
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(Mutatie actualItem, bool insert, bool keepCM)
        {
            // Every value is stored as a ready SQL literal: numbers in invariant culture, text
            // through EscapeString, and missing objects as the bare keyword null.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            values.Add("[rek]", actualItem.RekNr == null ? "null" : actualItem.RekNr.Value.ToString(CultureInfo.InvariantCulture));
            values.Add("[tgr]", actualItem.TgrNr == null ? "null" : actualItem.TgrNr.Value.ToString(CultureInfo.InvariantCulture));
            values.Add("[boeknr]", actualItem.BoekNr.ToString(CultureInfo.InvariantCulture));
            values.Add("[bedrag]", actualItem.Bedrag == null ? "null" : Conversions.DecimalToString(actualItem.Bedrag.Value));
            values.Add("[btw]", actualItem.Btw == null ? "null" : Conversions.DecimalToString(actualItem.Btw.Value));
            values.Add("[originalbtw]", actualItem.OriginalBtw == null ? "null" : Conversions.DecimalToString(actualItem.OriginalBtw.Value));
            values.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
            values.Add("[description]", DataLayer.Database.EscapeString(actualItem.Description));
            // Only the first ten characters of the XML date text are written, so any time part
            // after them is dropped.
            values.Add("[datum]", actualItem.Datum == null ? "null" : DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Datum.Value).Substring(0, 10)));
            values.Add("[afschriftnr]", actualItem.AfschriftNr.ToString(CultureInfo.InvariantCulture));
            values.Add("[originalbedrag]", actualItem.OriginalBedrag == null ? "null" : Conversions.DecimalToString(actualItem.OriginalBedrag.Value));
            values.Add("[originalvaluta]", DataLayer.Database.EscapeString(actualItem.OriginalValuta));
            values.Add("[boekjaar]", actualItem.Boekjaar.ToString(CultureInfo.InvariantCulture));
            values.Add("[periode]", actualItem.Periode.ToString(CultureInfo.InvariantCulture));
            values.Add("[status]", ((int)(actualItem.Status)).ToString(CultureInfo.InvariantCulture));
            values.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            values.Add("[openingsbalans]", actualItem.Openingsbalans ? "1" : "0");
            // The guid is written only on insert, so an update never changes the stored guid. An
            // empty or null Guid on the entity gets a new one generated.
            if (insert)
            {
                if (actualItem.Guid == null || actualItem.Guid.Length == 0)
                {
                    values.Add("[guid]", DataLayer.Database.EscapeString(System.Guid.NewGuid().ToString()));
                }
                else
                {
                    values.Add("[guid]", DataLayer.Database.EscapeString(actualItem.Guid));
                }
            }
            values.Add("[btwcode]", actualItem.BTWCode == null ? "null" : actualItem.BTWCode.Value.ToString(CultureInfo.InvariantCulture));
            values.Add("[mutatiefiles]", DataLayer.Database.EscapeString(actualItem.MutatieFiles.OuterXml));
            values.Add("[extra]", DataLayer.Database.EscapeString(actualItem.Extra));
            values.Add("[rektype]", ((int)(actualItem.RekType)).ToString(CultureInfo.InvariantCulture));
            values.Add("[tgrtype]", ((int)(actualItem.TgrType)).ToString(CultureInfo.InvariantCulture));
            if (!values.ContainsKey("[parentid]"))
            {
                values.Add("[parentid]", actualItem.ParentID.ToString(CultureInfo.InvariantCulture));
            }
            // With keepCM set, created and modified are copied from the entity (null where unset).
            // Otherwise modified is stamped with the current UTC time, and created is stamped only
            // on insert, so an update leaves the stored creation time alone.
            if (keepCM)
            {
                values.Add("[created]", actualItem.Created == null ? "null" : DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
                values.Add("[modified]", actualItem.Modified == null ? "null" : DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
            }
            else
            {
                if (insert)
                {
                    values.Add("[created]", DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
                }
                values.Add("[modified]", DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }
            return values;
        }

        /// <summary>
        /// Create an update-string
        /// </summary>
        /// <param name="item">Record to update</param>
        /// <returns>SQL</returns>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            // Produces "UPDATE [mutatie] SET col = val, ... WHERE ID=n;" from the same dictionary
            // as the insert, built with insert = false. For example, item 5 yields "... SET [id] =
            // 5,[rek] = null, ... WHERE ID=5;".
            StringBuilder msg = new StringBuilder();
            Mutatie actualItem = (Mutatie) item;
            msg.Append("UPDATE [mutatie] SET ");
            Dictionary<string, string> values = InsertUpdateValues(actualItem, false, keepCM);
            bool firstTime = true;
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (firstTime)
                {
                    msg.Append(pair.Key + " = " + pair.Value);
                    firstTime = false;
                }
                else
                {
                    msg.Append("," + pair.Key + " = " + pair.Value);
                }
            }
            // The row is chosen by the entity's ID.
            msg.Append(" WHERE ID=" + item.ID + ";\r\n");
            return msg.ToString();
        }

        /// <summary>
        /// Create a delete-string
        /// </summary>
        /// <param name="ids">Records to delete</param>
        /// <returns>SQL</returns>
        internal override string DeleteCommand(IntCollection ids)
        {
            // Removes the listed rows outright, whatever their deleted flag, unlike
            // FlagDeleteCommand.
            StringBuilder msg = new StringBuilder();
            msg.Append("DELETE FROM [mutatie] WHERE ID IN (" + ids + ");\r\n");
            return msg.ToString();
        }

        /// <summary>
        /// Create a purge-string
        /// </summary>
        /// <returns>SQL</returns>
        internal override string PurgeCommand()
        {
            // Removes only rows that were soft-deleted earlier with FlagDeleteCommand.
            StringBuilder msg = new StringBuilder();
            msg.Append("DELETE FROM [mutatie] WHERE DELETED=1;\r\n");
            return msg.ToString();
        }

        /// <summary>
        /// Create a flag delete-string
        /// </summary>
        /// <returns>SQL</returns>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            // Soft delete: sets deleted = 1 and stamps modified with the UTC time. The AND
            // deleted=0 filter leaves rows that are already flagged, and their modified time,
            // untouched.
            StringBuilder result = new StringBuilder();
            result.Append("Update [mutatie] SET deleted=1, [modified]=" + DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids + ") AND deleted=0;\r\n");
            return result.ToString();
        }

        /// <summary>
        /// Create a Undelete-string
        /// </summary>
        /// <returns>SQL</returns>
        internal override string UndeleteCommand(IntCollection ids)
        {
            // Mirror of FlagDeleteCommand: clears the flag only on rows currently flagged and
            // stamps modified.
            StringBuilder result = new StringBuilder();
            result.Append("Update [mutatie] SET deleted=0, [modified]=" + DataLayer.Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids + ") AND deleted=1;\r\n");
            return result.ToString();
        }

        /// <summary>
        /// The specific queryprocessor
        /// </summary>
        protected override QueryProcessor GetClauseProcessor()
        {
            // A new processor is created on each call; both Select methods and SelectID run Init
            // and then ProcessQuery on it against their own command.
            return new MutatieQueryProcessorSQL();
        }

        #endregion

        #region allocate ids
        /// <summary>
        /// Allocate a range of ID's
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="rowsToAllocate">Number of rows</param>
        /// <returns>First ID to use</returns>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            //Stop if nothing to allocate:
            if (rowsToAllocate == 0)
            {
                // Returns 0 when nothing is asked for, without a database round trip and without
                // changing the Keys counter.
                return 0;
            }

            StringBuilder generate = new StringBuilder();
            // NOCOUNT keeps row counts out of the output, so the final SELECT is the scalar that
            // is read. XACT_ABORT rolls the whole transaction back on any runtime error.
            generate.Append("SET NOCOUNT ON;\r\n");
            generate.Append("SET XACT_ABORT ON;\r\n");
            // Serializable isolation plus the TABLOCKX hint on Keys make concurrent allocators
            // wait for each other, so two callers cannot read the same LastValue.
            generate.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
            generate.Append("BEGIN TRANSACTION;\r\n");
            generate.Append("DECLARE @NewID int;\r\n");
            generate.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + DataLayer.Database.EscapeString(tableName) + ");\r\n");
            // The first allocation for a table creates its Keys row with counter 0.
            generate.Append("IF @NewID is null\r\n");
            generate.Append("    BEGIN\r\n");
            generate.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
            generate.Append("        SET @NewID = 0\r\n");
            generate.Append("    END\r\n");

            //Fault tolerant:
            generate.Append("DECLARE @Sql nvarchar(MAX);\r\n");
            generate.Append("DECLARE @temp table\t(cnt int);\r\n");
            generate.Append("DECLARE @LastId\t int;\r\n");
            // Checks whether the target table already holds ids in the range about to be handed
            // out, (NewID, NewID + rowsToAllocate]. Dynamic SQL is used because the table name
            // comes from a parameter.
            generate.Append("SET @LastID = @NewID + " + rowsToAllocate + ";\r\n");
            // The READCOMMITTED hint makes this count read the data table at read-committed level
            // instead of the script's serializable setting.
            generate.Append("SET @Sql= 'select COUNT(*) as cnt from [" + tableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");
            generate.Append("INSERT INTO @temp exec(@Sql);\r\n");
            generate.Append("DECLARE @doublecheck INT;\r\n");
            generate.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
            // If any id in the range is taken, allocation restarts after the table's highest id.
            // The cnt column of @temp is reused to carry MAX(id).
            generate.Append("IF @doublecheck > 0\r\n");
            generate.Append("    BEGIN\r\n");
            generate.Append("        DELETE FROM @temp;\r\n");
            generate.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + tableName + "]';\r\n");
            generate.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
            generate.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
            generate.Append("    END\r\n");

            // The counter is advanced by the whole block and the first free id is returned. For
            // example, LastValue 100 and 5 rows with none of 101..105 taken stores 105 and returns
            // 101. If 103 were taken and MAX(id) were 250, it would store 255 and return 251.
            generate.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate + " where TableName=" + DataLayer.Database.EscapeString(tableName) + ";\r\n");
            generate.Append("SET @NewID = @NewID + 1\r\n");
            generate.Append("COMMIT TRANSACTION\r\n");
            // The isolation level is set back after commit, because the serializable setting would
            // otherwise stay on the connection.
            generate.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
            generate.Append("SELECT ISNULL(@NewID,1);\r\n");
            // The scalar from the final SELECT is unboxed as an int; that is the first id, and the
            // caller may use it through first + rowsToAllocate - 1.
            return (int)Database.ExecuteScalarSql(generate.ToString());
        }

        #endregion
    }

    #endregion
}
