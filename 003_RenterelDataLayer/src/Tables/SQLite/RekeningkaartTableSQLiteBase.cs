/*
 * Implements rekeningschema storage for SQLite by building SQL text and mapping result rows back
 * to Rekeningkaart entities. Query-based selects create a SearchCommand, let the processor from
 * GetClauseProcessor turn the Query into clauses, execute the generated SQL and convert the first
 * result table; the id-list select writes its SQL directly. InsertCommand and UpdateCommand share
 * InsertUpdateValues, so both write the same columns with the same literal formatting. The delete,
 * undelete, purge and flag-delete methods only return SQL for the caller to run, while
 * TruncateTable and AllocateRows execute at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Clauses;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQLite
{
    /// <summary>
    /// Holds the SQLite work except the hierarchy operations, which RekeningkaartTableSQLite adds
    /// on top; Database comes from the RekeningkaartTable base.
    /// </summary>
    public abstract class RekeningkaartTableSQLiteBase : RekeningkaartTable
    {
        #region constructors

        protected RekeningkaartTableSQLiteBase(Administratie database)
            : base(database)
        { }

        #endregion

        #region methods

        /// <summary>
        /// Select all Rekeningkaart records raw;
        /// load entire table in one database table,
        /// using only the columns amended to this method
        /// </summary>
        /// <returns>RawTable of the original Rekeningkaart table</returns>
        public override RawTable SelectAllRaw()
        {
            // Delegates to the inherited overload, naming rekeningschema as the table to read.
            return SelectAllRaw("rekeningschema");
        }

        /// <summary>
        /// Load searched items into a HierarchicalCollection.
        /// Contains only the ID and the ParentID columns.
        /// </summary>
        /// <param name="q">The searchquery</param>
        /// <returns></returns>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            // initialise output
            HierarchicalBaseEntityCollection collection = new HierarchicalBaseEntityCollection();

            // perform Query
            SearchCommand cmd = Database.GetSearchCommand("[rekeningschema]", Mode.Normal, Database);
            // count is passed to the command unchanged; how it limits rows is decided when
            // GenerateSql builds the statement.
            cmd.Count = count;
            QueryProcessor processor = GetClauseProcessor();
            // Only id and parentid are added because the loop below reads just those columns; Init
            // and ProcessQuery then add the clauses from q to this same command.
            cmd.SelectFields.Add("[rekeningschema].id");
            cmd.SelectFields.Add("[rekeningschema].parentid");
            processor.Init(cmd);
            processor.ProcessQuery(cmd, q);
            DataSet ds = Database.ExecuteSql(cmd.GenerateSql());

            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // transform resulting dataset into collection
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // id goes through Convert.ToInt32, which accepts any numeric box,
                            // whereas parentid is unboxed with (int), so it must arrive as a
                            // non-null Int32 or the cast throws.
                            HierarchicalBaseEntity item = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], System.Globalization.CultureInfo.InvariantCulture));
                            item.ParentID = (int)dr["parentid"];

                            collection.Add(item);
                        }
                    }
                }
                // Disposed only after every row has been copied into the collection.
                ds.Dispose();
            }
            // An empty result, or a null DataSet, yields a fresh empty collection, so callers
            // always receive a non-null collection.
            if (collection.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }
            return collection;
        }

        /// <summary>
        /// Default Select performing a searchquery.
        /// Supporting the default search clauses Id, FullTextSearch and TimePeriods and
        /// the search clauses as defined by the API user
        /// </summary>
        /// <param name="q">The searchquery</param>
        /// <returns></returns>
        public override RekeningkaartCollection Select(Query q, int count)
        {
            RekeningkaartCollection collection = new RekeningkaartCollection();
            // Same pipeline as SelectID, but no select fields are added, so the column list is
            // whatever the command generates by default.
            SearchCommand cmd = Database.GetSearchCommand("[rekeningschema]", Mode.Normal, Database);
            cmd.Count = count;
            QueryProcessor processor = GetClauseProcessor();
            processor.Init(cmd);
            processor.ProcessQuery(cmd, q);
            DataSet ds = Database.ExecuteSql(cmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    // Only the first result table is converted; any further tables are ignored.
                    collection = DataTableToCollection( ds.Tables[0]);
                }
                ds.Dispose();
            }
            // As in SelectID, no rows or a null DataSet give a new empty collection.
            if (collection.Count == 0)
            {
                return new RekeningkaartCollection();
            }
            return collection;
        }

        /// <summary>
        /// Select a specified set of items
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public override RekeningkaartCollection Select(IntCollection ids, bool deleted)
        {
            // An empty id list returns at once without a database round trip.
            if (ids.Count == 0)
                return new RekeningkaartCollection();

            RekeningkaartCollection collection = new RekeningkaartCollection();
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT [rekeningschema].*\r\n");
            sb.Append("FROM [rekeningschema]\r\n");
            // ids.ToString() is placed verbatim inside IN(...), and every column of the matching
            // rows is selected.
            sb.Append("WHERE id IN(" + ids.ToString() + ")");
            // With deleted false only rows with deleted = 0 come back; with true flagged rows are
            // included too, e.g. ids 4 and 9 where 9 is flagged return one item or two.
            if (deleted == false)
                sb.Append(" AND deleted = 0");
            sb.Append(";\r\n");

            DataSet ds = Database.ExecuteSql(sb.ToString());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                        collection = DataTableToCollection(ds.Tables[0]);
                    }
                }
                ds.Dispose();
            }
            if (collection.Count == 0)
            {
                return new RekeningkaartCollection();
            }
            return collection;
        }

        /// <summary>
        /// Transforms the first DataTable into a collection; the second one is ignored.
        /// </summary>
        /// <param name="dt1"></param>

		internal RekeningkaartCollection DataTableToCollection(DataTable dt1, DataTable dt2)
		{
			// dt2 is never read, so callers may pass null for it.
			return DataTableToCollection(dt1);
		}


        /// <summary>
        /// Truncate the Rekeningkaart table; removes all records.
        /// Used as optimised preparation command when using RekeningkaartCollection.Import
        /// </summary>
        public override void TruncateTable()
        {
            // Removes every row at once but leaves the [keys] counter untouched, so ids handed out
            // later by AllocateRows continue from the previous last value.
            Database.ExecuteNonQuerySql("DELETE FROM [rekeningschema]");
        }

        #endregion

        #region low level support methods

        /// <summary>
        /// Fills a Rekeningkaart object from a DataRow
        /// </summary>
        /// <param name="dr">The DataRow</param>
        /// <returns></returns>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            // The caller passes an already created Rekeningkaart; the cast throws
            // InvalidCastException for any other entity type, and the same object is filled and
            // returned.
            Rekeningkaart item = (Rekeningkaart)entity;
            object val;

            // Each column is read only when the result contains it, so a partial row such as one
            // with only id and parentid leaves the other properties as they were on the passed
            // entity; a missing or NULL id gives 0.
            entity.ID = (dr.Table.Columns.Contains("id") && dr["id"] != DBNull.Value) ? Convert.ToInt32(dr["id"], System.Globalization.CultureInfo.InvariantCulture) : 0;

            if (dr.Table.Columns.Contains("Code"))
            {
                val = dr["Code"];
                if (val != (object)DBNull.Value)
                {
                    // Codes are stored as integers and wrapped in B36; the (long) unbox needs the
                    // value boxed as Int64, and InsertUpdateValues writes Code.Value back, so the
                    // stored number round-trips.
                    item.Code = new B36((long)val);
                }
                else
                {
                    // A NULL code becomes a null Code, which InsertUpdateValues writes back as the
                    // literal null.
                    item.Code = null;
                }
            }
            if (dr.Table.Columns.Contains("Description"))
            {
                val = dr["Description"];
                // Trailing spaces are trimmed; a NULL description stays null rather than becoming
                // an empty string.
                item.Description = (val != DBNull.Value) ? val.ToString().TrimEnd(' ') : null;
            }
            if (dr.Table.Columns.Contains("Type"))
            {
                val = dr["Type"];
                // NULL falls back to type Grootboek; any other value is unboxed directly into the enum.
                item.Type = (val != DBNull.Value) ? (RekeningkaartType)val : RekeningkaartType.Grootboek;
            }
            if (dr.Table.Columns.Contains("SubType"))
            {
                val = dr["SubType"];
                // As with Type, NULL gives Binnenland and any other value is unboxed straight into
                // the enum, so it must be boxed as the enum's underlying type.
                item.SubType = (val != DBNull.Value) ? (RekeningkaartSubtype)val : RekeningkaartSubtype.Binnenland;
            }
            if (dr.Table.Columns.Contains("BTWCode"))
            {
                val = dr["BTWCode"];
                if (val != (object)DBNull.Value)
                {
                    item.BTWCode = new B36((long)val);
                }
                else
                {
                    // Unlike Code and DefaultTgr, a NULL here becomes B36(0) instead of null, so
                    // BTWCode is non-null whenever the column is present.
                    item.BTWCode = new B36(0);
                }
            }
            if (dr.Table.Columns.Contains("DefaultDesc"))
            {
                val = dr["DefaultDesc"];
                item.DefaultDesc = (val != DBNull.Value) ? val.ToString().TrimEnd(' ') : null;
            }
            if (dr.Table.Columns.Contains("BalansVW"))
            {
                val = dr["BalansVW"];
                // A NULL BalansVW falls back to BalansVW.Anders; other values are unboxed into the
                // enum as above.
                item.BalansVW = (val != DBNull.Value) ? (BalansVW)val : BalansVW.Anders;
            }
            if (dr.Table.Columns.Contains("ParentId"))
            {
                val = dr["ParentId"];
                // NULL becomes 0; Convert.ToInt32 accepts an Int64 box as well as an Int32 one.
                item.ParentID = (val != DBNull.Value) ? Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture) : 0;
            }
            if (dr.Table.Columns.Contains("Deleted"))
            {
                val = dr["Deleted"];
                // Deleted is kept as an integer flag, 0 active and 1 flagged, matching the
                // deleted=0 and deleted=1 tests in the commands below.
                item.Deleted = (val != DBNull.Value) ? Convert.ToInt32(val, System.Globalization.CultureInfo.InvariantCulture) : 0;
            }
            if (dr.Table.Columns.Contains("DefaultTgr"))
            {
                val = dr["DefaultTgr"];
                if (val != (object)DBNull.Value)
                {
                    item.DefaultTgr = new B36((long)val);
                }
                else
                {
                    item.DefaultTgr = null;
                }
            }
            if (dr.Table.Columns.Contains("Extra"))
            {
                val = dr["Extra"];
                // When a value is present, a new XML document is built from the trimmed text
                // together with the current item.Extra; NULL keeps item.Extra unchanged.
                item.Extra = (val != DBNull.Value) ? new MelriNor.Xml.Document(val.ToString().TrimEnd(' '), item.Extra) : item.Extra;
            }
            if (dr.Table.Columns.Contains("Modified"))
            {
                val = dr["Modified"];
                // The stored value must be a System.DateTime; it is wrapped with DateTimeKind.Utc,
                // matching the UtcNow stamps written by InsertUpdateValues, UndeleteCommand and
                // FlagDeleteCommand.
                item.Modified = (val != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("Created"))
            {
                val = dr["Created"];
                item.Created = (val != DBNull.Value) ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
			if (dr.Table.Columns.Contains("ParentID"))
            {
                item.ParentID = (dr["ParentID"] != DBNull.Value) ? (int)dr["ParentID"] : 0;
            }
            // When the result carries a cnt column its value goes into GroupCount; otherwise
            // GroupCount is not touched.
            if (dr.Table.Columns.Contains("cnt"))
                entity.GroupCount = Convert.ToInt32(dr["cnt"], System.Globalization.CultureInfo.InvariantCulture);

            return entity;
        }

        /// <summary>
        /// Builds the insert query for an item
        /// </summary>
        /// <param name="item">The Rekeningkaart object</param>
        /// <param name="keepCM">Keep the created and modified values of the item</param>
        /// <returns></returns>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sb = new StringBuilder();
            Rekeningkaart actualItem = (Rekeningkaart)item;
            sb.Append("INSERT INTO [rekeningschema] (");
            // insert is true, so without keepCM both created and modified get the current UTC
            // time.
            Dictionary<string, string> values = InsertUpdateValues(actualItem, true, keepCM);
            
            bool first = true;
            // Names and values are written in two passes over the same unchanged dictionary, which
            // enumerates in the same order both times, so the nth name matches the nth value; e.g.
            // "INSERT INTO [rekeningschema] ([id],[code],..." pairs with "VALUES (5,null,..." for
            // id 5 without a code.
            foreach (KeyValuePair<string, string> kvp in values)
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
            foreach (KeyValuePair<string, string> kvp in values)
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
        /// Builds the column values of an item for an insert or an update query
        /// </summary>
        /// <param name="actualItem">The Rekeningkaart object</param>
        /// <param name="insert">Is a new or an update</param>
        /// <param name="keepCM">Keep the created and modified values of the item</param>
        /// <returns></returns>
        protected override Dictionary<string, string> InsertUpdateValues(Rekeningkaart actualItem, bool insert, bool keepCM)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // The id is always written explicitly, so an inserted row takes the item's own ID
            // rather than one chosen by the database.
            values.Add("[id]", actualItem.ID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Each value is already SQL text: numbers use the invariant culture, a missing B36
            // becomes the literal null, and strings go through Database.EscapeString before
            // concatenation.
            values.Add("[code]", (actualItem.Code == null) ? "null" : actualItem.Code.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            values.Add("[description]", Database.EscapeString(actualItem.Description));
            values.Add("[type]", ((int)actualItem.Type).ToString(System.Globalization.CultureInfo.InvariantCulture));
            values.Add("[subtype]", ((int)actualItem.SubType).ToString(System.Globalization.CultureInfo.InvariantCulture));
            values.Add("[btwcode]", (actualItem.BTWCode == null) ? "null" : actualItem.BTWCode.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            values.Add("[defaultdesc]", Database.EscapeString(actualItem.DefaultDesc));
            values.Add("[balansvw]", ((int)actualItem.BalansVW).ToString(System.Globalization.CultureInfo.InvariantCulture));
            
            if (!values.ContainsKey("[parentid]"))
                values.Add("[parentid]", actualItem.ParentID.ToString(System.Globalization.CultureInfo.InvariantCulture));
            
            values.Add("[deleted]", actualItem.Deleted.ToString(System.Globalization.CultureInfo.InvariantCulture));
            values.Add("[defaulttgr]", (actualItem.DefaultTgr == null) ? "null" : actualItem.DefaultTgr.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Extra is always written, so item.Extra must not be null when a command is built.
            values.Add("[extra]", Database.EscapeString(actualItem.Extra.OuterXml));

            // keepCM copies the item's own timestamps in XML date format, with null for a missing
            // one; otherwise an insert stamps created and modified with UtcNow and an update
            // stamps only modified, leaving created as stored.
            if (keepCM)
            {
                values.Add("[created]", (actualItem.Created == null) ? "null" : Database.EscapeString(Conversions.ToXmlDate((System.DateTime)actualItem.Created.Value)));
                values.Add("[modified]", (actualItem.Modified == null) ? "null" : Database.EscapeString(Conversions.ToXmlDate((System.DateTime)actualItem.Modified.Value)));
            }
            else
            {
                if (insert)
                    values.Add("[created]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
                values.Add("[modified]", Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }

            return values;
        }

        /// <summary>
        /// Builds the update query for an item
        /// </summary>
        /// <param name="item">The Rekeningkaart object</param>
        /// <param name="keepCM">Keep the created and modified values of the item</param>
        /// <returns></returns>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sb = new StringBuilder();
            Rekeningkaart actualItem = (Rekeningkaart)item;
            sb.Append("UPDATE [rekeningschema] SET ");
            // insert is false, so the SET list holds every column from InsertUpdateValues,
            // including [id] set to its current value, and created only when keepCM is true.
            Dictionary<string, string> values = InsertUpdateValues(actualItem, false, keepCM);

            bool first = true;
            foreach (KeyValuePair<string, string> kvp in values)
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
            // Only the row with the item's id is changed; id 12 ends the statement with " WHERE
            // id=12;".
            sb.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Maintenance query for deletion
        /// </summary>
        /// <returns></returns>
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();
            // A hard delete of the listed ids whatever their deleted flag, unlike
            // FlagDeleteCommand, which keeps the rows.
            sb.Append("DELETE FROM [rekeningschema] WHERE id IN (" + ids.ToString() + ");\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the query to restored deleted items
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();
            // Only rows currently flagged are reset to 0 and get a new modified stamp, so
            // undeleting an active id changes nothing.
            sb.Append("Update [rekeningschema] SET deleted=0, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Maintenance query for purging
        /// </summary>
        /// <returns></returns>
        internal override string PurgeCommand()
        {
            StringBuilder sb = new StringBuilder();
            // Removes every flagged row in the table in one statement; no id list limits it.
            sb.Append("DELETE FROM [rekeningschema] WHERE deleted=1;\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Maintenance query for flag deletion
        /// </summary>
        /// <returns></returns>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();
            // Counterpart of UndeleteCommand: only active rows are flagged and stamped, so
            // repeating it does not move modified.
            sb.Append("Update [rekeningschema] SET deleted=1, [modified]=" + Database.EscapeString(Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// When Updating or Inserting records,
        /// an clause-processor can be used to match changed items
        /// against a certain search Query
        /// </summary>
        /// <returns></returns>
        protected override QueryProcessor GetClauseProcessor()
        {
            // A new processor per call; SelectID and Select(Query, int) get their clause
            // translation from here.
            return new RekeningkaartQueryProcessorSQLite();
        }

        /// <summary>
        /// Allocates a series of new rows of the table for external id preallocations
        /// by increasing the table last id value;
        /// Returns the first allocated id
        /// </summary>
        /// <returns></returns>
		internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            // Zero rows reserve nothing and return 0 without reading or writing [keys].
            if (rowsToAllocate == 0)
                return 0;

            int firstNewID = 0;


            object res = null;
            // Reads the last handed-out id for tableName; with no [keys] row one is created with
            // 0, so the first allocation starts at 1.
            res = Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + Database.EscapeString(tableName));
            if (res == null)
            {
                Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + Database.EscapeString(tableName) + ", 0)");
                firstNewID = 0;
            }
            else
            {
                firstNewID = Convert.ToInt32(res, System.Globalization.CultureInfo.InvariantCulture);
            }
             

            int oldLastID = firstNewID;
            int newLastID = firstNewID + rowsToAllocate;
            int count = 0;
            // Checks whether the range to hand out, ids above the stored value up to the stored
            // value plus rowsToAllocate, already holds rows in tableName.
            res = Database.ExecuteScalarSql("SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + oldLastID.ToString() + " AND id <=" + newLastID.ToString());
            if (res != null)
                count = Convert.ToInt32(res, System.Globalization.CultureInfo.InvariantCulture);

            // If it does, allocation restarts after the highest existing id. Example: lastvalue 10
            // and 5 rows checks ids 11 to 15; with none present lastvalue becomes 15 and 11 is
            // returned, but if id 12 exists and MAX(id) is 40, lastvalue becomes 45 and 41 is
            // returned.
            if (count > 0)
            {
                res = Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
                if (res != null)
                    oldLastID = Convert.ToInt32(res, System.Globalization.CultureInfo.InvariantCulture);
            }

            // The counter is advanced before any rows exist, so the reserved ids stay out of later
            // allocations even if the caller never inserts them.
            Database.ExecuteNonQuerySql("UPDATE [keys] SET [lastvalue]=" + (oldLastID + rowsToAllocate).ToString() + " WHERE [tablename]=" + Database.EscapeString(tableName));
            firstNewID = oldLastID + 1;
            
            return firstNewID;
        }

        #endregion
    }
}
