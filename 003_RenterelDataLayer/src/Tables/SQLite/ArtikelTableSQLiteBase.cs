/*
 * Reads and writes the artikel table of an SQLite database. Queries run through a SearchCommand
 * filled in by ArtikelQueryProcessorSQLite, or through hand-built SQL for id lists. The result
 * sets are turned into Artikel collections by DataTableToCollection, while GetEntity fills one
 * Artikel from a row and copies only the columns that row contains. InsertCommand and
 * UpdateCommand both take their column/value pairs from InsertUpdateValues. The delete, undelete,
 * flag-delete and purge members only build and return SQL text. AllocateRows reserves a block of
 * ids by moving the counter in the keys table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Linq;
using System.Text;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;

namespace Renterel.DataLayer.Tables.SQLite
{
    /// <summary>Base class for the SQLite Artikel table.</summary>
    public abstract class ArtikelTableSQLiteBase : ArtikelTable
    {
        #region Constructors
        /// <summary>Constructor</summary>
        /// <param name="database"></param>
        protected ArtikelTableSQLiteBase(Administratie database) :
            base(database)
        {
        }
        #endregion

        #region Methods
        /// <summary>Selects the items in the table and returns the results without deserializing them.</summary>
        /// <returns>A raw table with all data.</returns>
        public override RawTable SelectAllRaw()
        {
            // Forwards the table name to the base overload, which returns the rows as a raw table
            // without building entities.
            return SelectAllRaw("artikel");
        }

        /// <summary>Selects a number of ID's based on the given query.</summary>
        /// <param name="q">The query with the search criterea.</param>
        /// <param name="count">The maximum number of values retrieved.</param>
        /// <returns>The HierarchicalBaseEntityCollection</returns>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection resultCollection = new HierarchicalBaseEntityCollection();
            // Builds a search command over [artikel] in normal mode, and passes the database both
            // as the owner of the command and as an argument.
            SearchCommand batchCmd = this.Database.GetSearchCommand("[artikel]", Mode.Normal, this.Database);

            // The caller's count is stored on the command to limit how many rows the generated SQL
            // returns.
            batchCmd.Count = count;
            QueryProcessor cp = GetClauseProcessor();
            // The id field is added before Init and ProcessQuery run, and the loop below reads
            // only the id column of each row.
            batchCmd.SelectFields.Add("[artikel].id");
            // Init must run on the command before ProcessQuery, which turns q into the clauses of
            // the command through the artikel query processor.
            cp.Init(batchCmd);
            cp.ProcessQuery(batchCmd, q);

            // ExecuteSql may return null, so every step below checks resultSet before using it.
            DataSet resultSet = this.Database.ExecuteSql(batchCmd.GenerateSql());
            try
            {
                if (resultSet != null)
                {
                    if (resultSet.Tables.Count > 0)
                    {
                        if (resultSet.Tables.Count > 0)
                        {
                            foreach (DataRow dr in resultSet.Tables[0].Rows)
                            {
                                // Each row becomes a bare HierarchicalBaseEntity that carries only
                                // its id, converted with the invariant culture, so an id value of
                                // 42 gives an entity with ID 42.
                                HierarchicalBaseEntity entity = new HierarchicalBaseEntity(Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture));
                                resultCollection.Add(entity);
                            }
                        }
                    }
                }
            }
            finally
            {
                // The finally block disposes the DataSet even if converting a row throws.
                if (resultSet != null)
                {
                    resultSet.Dispose();
                }
            }
            // Callers get an empty collection instead of null when nothing matched or no result
            // set came back.
            if (resultCollection.Count == 0) return new HierarchicalBaseEntityCollection();
            return resultCollection;
        }

        /// <summary>This method queries the Artikel table and returns
        /// an Artikel collection based on the given count.</summary>
        /// <param name="q">The query with the search criterea.</param>
        /// <param name="count">The count.</param>
        public override ArtikelCollection Select(Query q, int count)
        {
            ArtikelCollection resultCollection = new ArtikelCollection();
            // Runs the same pipeline as SelectID, but adds no select fields, so the processor
            // decides which columns are returned and all of them are mapped into Artikel items.
            SearchCommand batchCmd = this.Database.GetSearchCommand("[artikel]", Mode.Normal, this.Database);

            batchCmd.Count = count;
            QueryProcessor cp = GetClauseProcessor();
            cp.Init(batchCmd);
            cp.ProcessQuery(batchCmd, q);

            DataSet resultSet = this.Database.ExecuteSql(batchCmd.GenerateSql());
            try
            {
                if (resultSet != null)
                {
                    if (resultSet.Tables.Count > 0)
                    {
                        // Only the first table of the result set is converted, and each row
                        // becomes an Artikel.
                        resultCollection = this.DataTableToCollection(resultSet.Tables[0]);
                    }
                }
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Dispose();
                }
            }
            // The result is never null, even when the query returned no rows.
            if (resultCollection.Count == 0) return new ArtikelCollection();
            return resultCollection;
        }

        /// <summary>This method querys the Artikel table and returns
        /// an Artikel collection based on a list of ids.</summary>
        /// <param name="ids">The ids that should be queried.</param>
        /// <param name="deleted">Specifies whether deleted items should be retrieved as well.</param>
        public override ArtikelCollection Select(IntCollection ids, bool deleted)
        {
            // An empty id list returns an empty collection without sending any SQL to the
            // database.
            if (ids.Count == 0) return new ArtikelCollection();
            ArtikelCollection resultCollection = new ArtikelCollection();
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT [artikel].*\r\n");
            sb.Append("FROM [artikel]\r\n");
            // The text of ids.ToString() is placed as it is inside IN(...), so it must render as a
            // list of numbers that SQL can read.
            sb.Append("WHERE id IN(" + ids.ToString() + ")");
            // With deleted false, rows flagged as deleted are left out. If ids renders as 3,5, the
            // SQL ends with WHERE id IN(3,5) AND deleted = 0;
            if (!deleted)
            {
                sb.Append(" AND deleted = 0");
            }
            sb.Append(";\r\n");
            // This runs the hand-built statement directly, without a query processor, so no
            // ordering or count limit applies.
            DataSet resultSet = this.Database.ExecuteSql(sb.ToString());
            try
            {
                if (resultSet != null)
                {
                    if (resultSet.Tables.Count > 0)
                    {
                        if (resultSet.Tables.Count > 0)
                        {
                            // Only the first table is mapped, the same way as in Select(Query,
                            // int).
                            resultCollection = this.DataTableToCollection(resultSet.Tables[0]);
                        }
                    }
                }
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Dispose();
                }
            }
            // An empty collection is returned instead of null.
            if (resultCollection.Count == 0) return new ArtikelCollection();
            return resultCollection;
        }

        /// <summary>Translates a datatable to a collection.</summary>
        /// <param name="dt1">the actual result table</param>
        /// <param name="dt2">The group table</param>
        /// <returns>A new instance of a Artikel collection.</returns>
        internal ArtikelCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            // The group table dt2 is ignored, and only the result table is converted.
            return this.DataTableToCollection(dt1);
        }

        /// <summary>Deletes all data from the table.</summary>
        public override void TruncateTable()
        {
            // Removes every row without touching the keys table, so AllocateRows keeps counting
            // ids from its stored last value.
            this.Database.ExecuteNonQuerySql("DELETE FROM [artikel]");
        }

        /// <summary>Gets an Artikel from a DataRow</summary>
        /// <param name="dr">The dao row</param>
        /// <param name="entity">An existing instance of the entity that must be filled.</param>
        /// <returns>The item.</returns>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            // Throws InvalidCastException if the entity passed in is not an Artikel.
            Artikel actualItem = (Artikel)entity;

            // The id becomes 0 when the row has no id column or the value is DBNull.
            entity.ID = (dr.Table.Columns.Contains("id") ? dr["id"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0);
            object val;
            // Each column is copied only if the row's table has it, so a partial projection leaves
            // the other properties of the entity as they were.
            if (dr.Table.Columns.Contains("nummer"))
            {
                val = dr["nummer"];
                // DBNull becomes null, and other values have trailing spaces trimmed off while
                // leading spaces stay.
                actualItem.Nummer = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("sortnumeriek"))
            {
                val = dr["sortnumeriek"];
                actualItem.SortNumeriek = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("omschrijving"))
            {
                val = dr["omschrijving"];
                actualItem.Omschrijving = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("verkoopprijs"))
            {
                val = dr["verkoopprijs"];
                // The direct decimal cast requires the provider to return the value as a boxed
                // decimal. Any other type throws InvalidCastException.
                actualItem.VerkoopPrijs = val != DBNull.Value ? new Money((decimal)val) : null;
                if (dr.Table.Columns.Contains("valuta"))
                {
                    val = dr["valuta"];
                    // The currency code is set only when a selling price was read. If the price is
                    // null, the valuta column is ignored.
                    if (actualItem.VerkoopPrijs != null)
                    {
                        actualItem.VerkoopPrijs.Code = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
                    }
                }
            }
            if (dr.Table.Columns.Contains("korting"))
            {
                val = dr["korting"];
                // A discount that is DBNull stays null, and any other value must be a boxed
                // decimal wrapped in the entity Decimal type.
                actualItem.Korting = val != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)val) : null;
            }
            if (dr.Table.Columns.Contains("eenheid"))
            {
                val = dr["eenheid"];
                actualItem.Eenheid = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("omzetkaart"))
            {
                val = dr["omzetkaart"];
                if (val != DBNull.Value)
                {
                    // The revenue account number must arrive as a boxed Int64 for the long cast to
                    // work, and is then wrapped in B36.
                    actualItem.OmzetKaartNr = new B36((long)val);
                }
                else
                {
                    actualItem.OmzetKaartNr = null;
                }
            }
            if (dr.Table.Columns.Contains("btwinclusief"))
            {
                val = dr["btwinclusief"];
                // A null flag is read as false, so BTWInclusief never stays unset.
                actualItem.BTWInclusief = val != DBNull.Value ? (bool)val : false;
            }
            if (dr.Table.Columns.Contains("voorraad"))
            {
                val = dr["voorraad"];
                actualItem.Voorraad = val != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)val) : null;
            }
            if (dr.Table.Columns.Contains("inkoopprijs"))
            {
                val = dr["inkoopprijs"];
                // Purchase price and its currency from ivaluta follow the same rules as the
                // selling price and valuta: the code is applied only when a price exists.
                actualItem.InkoopPrijs = val != DBNull.Value ? new Money((decimal)val) : null;
                if (dr.Table.Columns.Contains("ivaluta"))
                {
                    val = dr["ivaluta"];
                    if (actualItem.InkoopPrijs != null)
                    {
                        actualItem.InkoopPrijs.Code = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
                    }
                }
            }
            if (dr.Table.Columns.Contains("minvoorraad"))
            {
                val = dr["minvoorraad"];
                actualItem.MinVoorraad = val != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)val) : null;
            }
            if (dr.Table.Columns.Contains("bestelaantal"))
            {
                val = dr["bestelaantal"];
                actualItem.BestelAantal = val != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)val) : null;
            }
            if (dr.Table.Columns.Contains("leverancier"))
            {
                val = dr["leverancier"];
                actualItem.Leverancier = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("zoekcode"))
            {
                val = dr["zoekcode"];
                actualItem.ZoekCode = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("deleted"))
            {
                val = dr["deleted"];
                // A null deleted value becomes 0, the not-deleted state that the flag-delete and
                // undelete commands check for.
                actualItem.Deleted = val != DBNull.Value ? Convert.ToInt32(val, CultureInfo.InvariantCulture) : 0;
            }
            if (dr.Table.Columns.Contains("memo"))
            {
                val = dr["memo"];
                // A null memo keeps the existing Memo instead of clearing it. Otherwise a new
                // Document is built from the trimmed text, with the current Memo passed to it.
                actualItem.Memo = val != DBNull.Value ? new MelriNor.Xml.Document(val.ToString().TrimEnd(" ".ToCharArray()), actualItem.Memo) : actualItem.Memo;
            }
            if (dr.Table.Columns.Contains("extra1"))
            {
                val = dr["extra1"];
                actualItem.Extra1 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra2"))
            {
                val = dr["extra2"];
                actualItem.Extra2 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra3"))
            {
                val = dr["extra3"];
                actualItem.Extra3 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra4"))
            {
                val = dr["extra4"];
                actualItem.Extra4 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra5"))
            {
                val = dr["extra5"];
                actualItem.Extra5 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra6"))
            {
                val = dr["extra6"];
                actualItem.Extra6 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra7"))
            {
                val = dr["extra7"];
                actualItem.Extra7 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra8"))
            {
                val = dr["extra8"];
                actualItem.Extra8 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra9"))
            {
                val = dr["extra9"];
                actualItem.Extra9 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("extra10"))
            {
                val = dr["extra10"];
                actualItem.Extra10 = val != DBNull.Value ? val.ToString().TrimEnd(" ".ToCharArray()) : null;
            }
            if (dr.Table.Columns.Contains("modified"))
            {
                val = dr["modified"];
                // The stored timestamp must be a System.DateTime and is marked as UTC, matching
                // the UtcNow values that the write methods store.
                actualItem.Modified = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("created"))
            {
                val = dr["created"];
                actualItem.Created = val != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)val, DateTimeKind.Utc) : null;
            }
            if (dr.Table.Columns.Contains("cnt"))
            {
                // An optional cnt column is copied into GroupCount after conversion with the
                // invariant culture.
                actualItem.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }
            // Returns the same instance that was passed in, now filled, not a new object.
            return entity;
        }

        /// <summary>Creates the command that can insert the given item into the table.</summary>
        /// <param name="item">The item that should be inserted.</param>
        /// <param name="keepCM">A bool indicating whether ctreated and modified should be kept.</param>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder cmd = new StringBuilder();
            Artikel actualItem = (Artikel)item;

            cmd.Append("INSERT INTO [artikel] (");
            // Passing insert true makes the dictionary include a created value when keepCM is
            // false.
            Dictionary<string, string> insertValues = InsertUpdateValues(actualItem, true, keepCM);
            bool first = true;
            // The column list and the value list come from two passes over the same unchanged
            // dictionary, so the nth name and the nth value always belong together.
            foreach (KeyValuePair<string, string> kvp in insertValues)
            {
                // The first flag puts commas only between items. If the pairs were [id] 7 and
                // [deleted] 0, the command would read INSERT INTO [artikel] ([id],[deleted])
                // VALUES (7,0);
                if (first)
                {
                    cmd.Append(kvp.Key);
                    first = false;
                }
                else
                {
                    cmd.Append("," + kvp.Key);
                }
            }
            cmd.Append(") VALUES (");
            first = true;
            foreach (KeyValuePair<string, string> kvp in insertValues)
            {
                if (first)
                {
                    cmd.Append(kvp.Value);
                    first = false;
                }
                else
                {
                    cmd.Append("," + kvp.Value);
                }
            }
            cmd.Append(");");
            return cmd.ToString();
        }

        /// <summary>This method returns a Dictionary with the Values that should be inserted or updated.
        /// This method needs to do the mapping from c# value to escaped value</summary>
        /// <remarks>This method should be implemented on a per db basis</remarks>
        /// <param name="actualItem">The item being updated.</param>
        /// <param name="insert">A boolean indicating whether this is an insert (true) or an update (false).</param>
        /// <param name="keepCM">A bool indicating whether create and modified should be kept.</param>
        protected override Dictionary<string, string> InsertUpdateValues(Artikel actualItem, bool insert, bool keepCM)
        {
            // Keys are bracketed column names and values are ready-made SQL literal text. Because
            // Add throws on a duplicate key, each column appears only once.
            Dictionary<string, string> insertUpdateValues = new Dictionary<string, string>();
            // The id is always written, so an update also sets id to its own current value.
            insertUpdateValues.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            insertUpdateValues.Add("[nummer]", actualItem.Nummer.EscapeString());
            insertUpdateValues.Add("[sortnumeriek]", actualItem.SortNumeriek.EscapeString());
            insertUpdateValues.Add("[omschrijving]", actualItem.Omschrijving.EscapeString());
            // A missing price writes the literal null to both the price and its currency column.
            // This mirrors GetEntity, which reads valuta only when a price is present.
            insertUpdateValues.Add("[verkoopprijs]", actualItem.VerkoopPrijs == null ? "null" : actualItem.VerkoopPrijs.Value.DecimalToString());
            insertUpdateValues.Add("[valuta]", actualItem.VerkoopPrijs == null ? "null" : actualItem.VerkoopPrijs.Code.EscapeString());
            // The "g" format with the invariant culture always uses a dot as the decimal
            // separator, so 12.5 is written as 12.5 whatever the machine culture.
            insertUpdateValues.Add("[korting]", actualItem.Korting == null ? "null" : actualItem.Korting.Value.ToString("g", CultureInfo.InvariantCulture));
            insertUpdateValues.Add("[eenheid]", actualItem.Eenheid.EscapeString());
            // The B36 value is written as its underlying number, the same long that GetEntity
            // wraps again when reading.
            insertUpdateValues.Add("[omzetkaart]", actualItem.OmzetKaartNr == null ? "null" : actualItem.OmzetKaartNr.Value.ToString(CultureInfo.InvariantCulture));
            // The boolean is stored as 1 or 0.
            insertUpdateValues.Add("[btwinclusief]", actualItem.BTWInclusief ? "1" : "0");
            insertUpdateValues.Add("[voorraad]", actualItem.Voorraad == null ? "null" : actualItem.Voorraad.Value.ToString("g", CultureInfo.InvariantCulture));
            insertUpdateValues.Add("[inkoopprijs]", actualItem.InkoopPrijs == null ? "null" : actualItem.InkoopPrijs.Value.DecimalToString());
            insertUpdateValues.Add("[ivaluta]", actualItem.InkoopPrijs == null ? "null" : actualItem.InkoopPrijs.Code.EscapeString());
            insertUpdateValues.Add("[minvoorraad]", actualItem.MinVoorraad == null ? "null" : actualItem.MinVoorraad.Value.ToString("g", CultureInfo.InvariantCulture));
            insertUpdateValues.Add("[bestelaantal]", actualItem.BestelAantal == null ? "null" : actualItem.BestelAantal.Value.ToString("g", CultureInfo.InvariantCulture));
            insertUpdateValues.Add("[leverancier]", actualItem.Leverancier.EscapeString());
            insertUpdateValues.Add("[zoekcode]", actualItem.ZoekCode.EscapeString());
            insertUpdateValues.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            // The memo is written as its XML text, so Memo must not be null here.
            insertUpdateValues.Add("[memo]", actualItem.Memo.OuterXml.EscapeString());
            insertUpdateValues.Add("[extra1]", actualItem.Extra1.EscapeString());
            insertUpdateValues.Add("[extra2]", actualItem.Extra2.EscapeString());
            insertUpdateValues.Add("[extra3]", actualItem.Extra3.EscapeString());
            insertUpdateValues.Add("[extra4]", actualItem.Extra4.EscapeString());
            insertUpdateValues.Add("[extra5]", actualItem.Extra5.EscapeString());
            insertUpdateValues.Add("[extra6]", actualItem.Extra6.EscapeString());
            insertUpdateValues.Add("[extra7]", actualItem.Extra7.EscapeString());
            insertUpdateValues.Add("[extra8]", actualItem.Extra8.EscapeString());
            insertUpdateValues.Add("[extra9]", actualItem.Extra9.EscapeString());
            insertUpdateValues.Add("[extra10]", actualItem.Extra10.EscapeString());
            // With keepCM true, the entity's own created and modified values are written as they
            // are, or as null when missing.
            if (keepCM)
            {
                insertUpdateValues.Add("[created]", actualItem.Created == null ? "null" : actualItem.Created.Value.ToXmlDate().EscapeString());
                insertUpdateValues.Add("[modified]", actualItem.Modified == null ? "null" : actualItem.Modified.Value.ToXmlDate().EscapeString());
            }
            else
            {
                // Otherwise an insert stamps created with the current UTC time, while an update
                // leaves out created so the stored value is kept.
                if (insert)
                {
                    insertUpdateValues.Add("[created]", System.DateTime.UtcNow.ToXmlDate().EscapeString());
                }
                // Modified is always stamped with the current UTC time when keepCM is false. It
                // comes from a separate UtcNow call, so it can differ slightly from created.
                insertUpdateValues.Add("[modified]", System.DateTime.UtcNow.ToXmlDate().EscapeString());
            }
            return insertUpdateValues;
        }

        /// <summary>Create the Update command for the given item.</summary>
        /// <param name="item">The item that should be updated.</param>
        /// <param name="keepCM">A bool indicating whether ctreated and modified should be kept.</param>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder cmd = new StringBuilder();
            Artikel actualItem = (Artikel)item;

            cmd.Append("UPDATE [artikel] SET ");
            // Passing insert false means created is not set unless keepCM asks for the stored
            // values to be kept.
            Dictionary<string, string> values = this.InsertUpdateValues(actualItem, false, keepCM);
            bool first = true;
            foreach (KeyValuePair<string, string> kvp in values)
            {
                if (first)
                {
                    // Produces a comma-separated list of column = value pairs, one per dictionary
                    // entry.
                    cmd.Append(kvp.Key + " = " + kvp.Value);
                    first = false;
                }
                else
                {
                    cmd.Append("," + kvp.Key + " = " + kvp.Value);
                }
            }
            // The row is matched on the item's id only, which is also written, unchanged, in the
            // SET list.
            cmd.Append(" WHERE id=" + item.ID.ToString() + ";\r\n");
            return cmd.ToString();
        }

        /// <summary>Creates the delete statement for the given ids.</summary>
        /// <param name="ids">The ids that need to be deleted.</param>
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder cmd = new StringBuilder();
            // Removes the rows outright, whatever their deleted flag, unlike FlagDeleteCommand.
            cmd.Append("DELETE FROM [artikel] WHERE id IN (" + ids.ToString() + ");\r\n");
            return cmd.ToString();
        }

        /// <summary>Creates the undelete statement for the given ids.</summary>
        /// <param name="ids">The ids that need to be deleted.</param>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder cmd = new StringBuilder();
            // Only rows currently flagged as deleted are restored and get a new modified time, so
            // rows that are not flagged keep their timestamp.
            cmd.Append("Update [artikel] SET deleted=0, [modified]=" + System.DateTime.UtcNow.ToXmlDate().EscapeString() + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");
            return cmd.ToString();
        }

        /// <summary>Creates the purge statement.</summary>
        internal override string PurgeCommand()
        {
            StringBuilder cmd = new StringBuilder();
            // Removes for good every row that FlagDeleteCommand marked with deleted=1.
            cmd.Append("DELETE FROM [artikel] WHERE deleted=1;\r\n");
            return cmd.ToString();
        }

        /// <summary>Creates the flagdelete command for the given ids.</summary>
        /// <param name="ids">The ids that need to be flagged as deleted.</param>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder cmd = new StringBuilder();
            // A soft delete that sets the flag and stamps modified, only on rows not yet flagged,
            // so repeated calls do not change the timestamp again.
            cmd.Append("Update [artikel] SET deleted=1, [modified]=" + System.DateTime.UtcNow.ToXmlDate().EscapeString() + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");
            return cmd.ToString();
        }

        /// <summary>Gets the ClauseProcessor that is used to convert a Query to a where clause.</summary>
        protected override QueryProcessor GetClauseProcessor()
        {
            // A new processor is created for each query, so SelectID and Select never share
            // processor state.
            return new ArtikelQueryProcessorSQLite();
        }

        /// <summary>Allocates the given amount of rows for the given table</summary>
        /// <param name="tableName">Name of the table for which rows should be allocated</param>
        /// <param name="rowsToAllocate">Number of rows to allocate</param>
        /// <returns>The first row number allocated</returns>
        internal override int AllocateRows(string tableName, int rowsToAllocate)
        {
            // Asking for zero rows returns 0 and leaves the keys table alone.
            if (rowsToAllocate == 0) return 0;
            int lastValueInDatabase = 0;
            // we use the last value in the keys table as our start point, when we are done, we add
            // back the added rows to the keys table
            object o = null;

            // Reads the stored counter for this table. A null result means the table has no row in
            // keys yet.
            o = this.Database.ExecuteScalarSql("SELECT lastvalue FROM [keys] WHERE [tablename]=" + tableName.EscapeString());
            if (o == null)
            {
                // Creates the counter row starting at 0 so the UPDATE below has a row to change.
                this.Database.ExecuteNonQuerySql("INSERT INTO [keys] ([tablename],[lastvalue]) VALUES (" + tableName.EscapeString() + ", 0)");
                lastValueInDatabase = 0;
            }
            else
            {
                lastValueInDatabase = Convert.ToInt32(o, CultureInfo.InvariantCulture);
            }
            // The requested block covers ids from lastValue+1 to lastValue+rowsToAllocate.
            int newHighValue = lastValueInDatabase + rowsToAllocate;
            int countOverlappingIDs = 0;
            // Counts existing rows inside that block. Here tableName is used as an identifier
            // inside brackets, while in the keys table it is escaped as a string value.
            string countOverlappingIDsQuery = "SELECT COUNT(*) FROM [" + tableName + "] WHERE id>" + lastValueInDatabase.ToString(CultureInfo.InvariantCulture) + " AND id <=" + newHighValue.ToString(CultureInfo.InvariantCulture);
            o = this.Database.ExecuteScalarSql(countOverlappingIDsQuery);
            if (o != null)
            {
                countOverlappingIDs = Convert.ToInt32(o, CultureInfo.InvariantCulture);
            }
            // If any id in the block is already taken, the block is moved to start after the
            // highest existing id. With lastvalue 100, 5 rows and id 103 present, where MAX(id) is
            // 140, keys becomes 145 and 141 is returned.
            if (countOverlappingIDs > 0)
            {
                // Seems we already have some rows in this interval!
                o = this.Database.ExecuteScalarSql("SELECT MAX(id) FROM [" + tableName + "]");
                if (o != null)
                {
                    lastValueInDatabase = Convert.ToInt32(o, CultureInfo.InvariantCulture);
                }
            }
            // Stores the end of the reserved block as the new last value. Without an overlap, a
            // counter of 100 and 5 rows store 105.
            string sql = "UPDATE [keys] SET [lastvalue]=" + (lastValueInDatabase + rowsToAllocate).ToString(CultureInfo.InvariantCulture) + " WHERE [tablename]=" + tableName.EscapeString();
            this.Database.ExecuteNonQuerySql(sql);

            // Returns the first id of the block, so the example without an overlap returns 101,
            // and the caller may use ids 101 to 105.
            lastValueInDatabase++;
            return lastValueInDatabase;
        }
        #endregion
    }
}
