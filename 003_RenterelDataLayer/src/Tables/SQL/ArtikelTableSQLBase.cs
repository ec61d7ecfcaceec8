/*
 * Maps the artikel table between SQL Server rows and Artikel entities. Reads build a
 * SearchCommand, let the ArtikelQueryProcessorSQL from GetClauseProcessor add the query's clauses,
 * and run the generated SQL through Database.ExecuteSql. GetEntity then copies whichever columns a
 * row carries into an Artikel. Writes share one column-to-literal dictionary from
 * InsertUpdateValues, which both InsertCommand and UpdateCommand render. The delete, purge,
 * flag-delete and undelete methods return SQL text for the caller to run instead of executing it.
 * AllocateRows reserves a block of consecutive IDs in the Keys table inside a serializable
 * transaction and returns the first one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Data;

using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;

using Renterel.DataLayer.Tables;

using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.DataLayer.Tables.SQL
{
    /// <summary>
    /// Summary description for ArtikelTableSQL
    /// </summary>
    public abstract class ArtikelTableSQLBase : ArtikelTable
    {
        protected ArtikelTableSQLBase(Administratie database)
            : base(database)
        {
        }

        #region implementation

        public override RawTable SelectAllRaw()
        {
            return SelectAllRaw("artikel");
        }

        /// <summary>
        /// Returns only the IDs of matching articles. Each row becomes a HierarchicalBaseEntity
        /// with nothing but its ID set, added as a one-element array.
        /// </summary>
        public override HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            HierarchicalBaseEntityCollection ids = new HierarchicalBaseEntityCollection();
            SearchCommand batchCmd = Database.GetSearchCommand("[artikel]", Mode.Normal, Database);
            // The count argument is handed to the command unchanged; its effect on the generated
            // SQL is decided by SearchCommand.
            batchCmd.Count = count;

            QueryProcessor processor = this.GetClauseProcessor();

            // The id column is requested explicitly because the loop below reads it by name.
            batchCmd.SelectFields.Add("[artikel].id");

            processor.Init(batchCmd);
            // The processor is initialised on the command before the query's clauses are applied
            // to it.
            processor.ProcessQuery(batchCmd, q);

            // A null DataSet, or one without tables, leaves the collection empty rather than
            // raising an error.
            DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                {
                    foreach (DataRow r in ds.Tables[0].Rows)
                    {
                        // Convert.ToInt32 throws on a DBNull value, so every returned row must
                        // carry an id.
                        HierarchicalBaseEntity ent = new HierarchicalBaseEntity(Convert.ToInt32(r["id"], CultureInfo.InvariantCulture));
                        ids.Add(new HierarchicalBaseEntity[] { ent });
                    }
                }

                // The DataSet is disposed once the IDs are copied out; the entities hold only the
                // integers.
                ds.Dispose();
            }

            if (ids.Count == 0)
            {
                return new HierarchicalBaseEntityCollection();
            }

            return ids;
        }

        /// <summary>
        /// Same pipeline as SelectID, but no select fields are added here, so the columns returned
        /// depend on the command and processor. Each row is mapped through DataTableToCollection.
        /// </summary>
        public override ArtikelCollection Select(Query q, int count)
        {
            ArtikelCollection es = new ArtikelCollection();
            SearchCommand batchCmd = Database.GetSearchCommand("[artikel]", Mode.Normal, Database);
            batchCmd.Count = count;

            QueryProcessor processor = this.GetClauseProcessor();

            processor.Init(batchCmd);
            processor.ProcessQuery(batchCmd, q);

            DataSet ds = Database.ExecuteSql(batchCmd.GenerateSql());
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    es = DataTableToCollection(ds.Tables[0]);
                }

                ds.Dispose();
            }

            if (es.Count == 0)
            {
                return new ArtikelCollection();
            }

            return es;
        }

        /// <summary>
        /// Loads articles by ID with hand-built SQL instead of the query processor. With deleted
        /// false, rows whose deleted column is not 0 are left out. With true, every listed row is
        /// returned whatever its flag.
        /// </summary>
        public override ArtikelCollection Select(IntCollection ids, bool deleted)
        {
            // Returning early avoids sending a WHERE ID IN () with an empty list to the server.
            if (ids.Count == 0)
            {
                return new ArtikelCollection();
            }

            ArtikelCollection es = new ArtikelCollection();

            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT [artikel].*\r\n");
            sb.Append("FROM [artikel]\r\n");
            // The text of IntCollection.ToString() is placed directly inside the IN list.
            sb.Append("WHERE ID IN (" + ids.ToString() + ")");
            if (deleted==false)
            {
                sb.Append(" AND deleted = 0");
            }
            sb.Append(";\r\n");

            DataSet ds = Database.ExecuteSql(sb.ToString());
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables.Count > 0)
                {
                    es = DataTableToCollection(ds.Tables[0]);
                }

                ds.Dispose();
            }

            if (es.Count == 0)
            {
                return new ArtikelCollection();
            }

            return es;
        }
        #endregion

        #region the datatable to collection methods
        internal ArtikelCollection DataTableToCollection(DataTable dt1, DataTable dt2)
        {
            return DataTableToCollection(dt1);
        }
        #endregion

        #region truncate
        /// <summary>
        /// Runs at once, unlike the *Command methods. It removes every row, flagged or not, and
        /// leaves the Keys table alone, so AllocateRows keeps counting up from the last value it
        /// handed out.
        /// </summary>
        public override void TruncateTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [artikel]");
        }
        #endregion


        /// <summary>
        /// Copies a DataRow into the Artikel passed in; a different entity type throws
        /// InvalidCastException. Each column is read only if the row's table has it, so a narrower
        /// select leaves the other properties as they were. Text columns lose trailing spaces, and
        /// DBNull becomes null.
        /// </summary>
        protected override BaseEntity GetEntity(DataRow dr, BaseEntity entity)
        {
            Artikel actualItem = (Artikel)entity;

            // A missing ID column or a DBNull value gives ID 0. Column lookups ignore case, so
            // "ID" and "id" reach the same column.
            entity.ID = dr.Table.Columns.Contains("ID") ? dr["ID"] != DBNull.Value ? Convert.ToInt32(dr["id"], CultureInfo.InvariantCulture) : 0 : 0;

            Object o;

            if (dr.Table.Columns.Contains("nummer"))
            {
                o = dr["nummer"];
                // Only trailing spaces are trimmed: "A100   " becomes "A100", and leading spaces
                // stay.
                actualItem.Nummer = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if(dr.Table.Columns.Contains("sortnumeriek"))
            {
                o = dr["sortnumeriek"];
                actualItem.SortNumeriek = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("omschrijving"))
            {
                o = dr["omschrijving"];
                actualItem.Omschrijving = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("verkoopprijs"))
            {
                o = dr["verkoopprijs"];
                // Unboxing with (decimal) requires the column to come back as decimal; any other
                // type throws InvalidCastException.
                actualItem.VerkoopPrijs = (o != DBNull.Value ? new Money((decimal)o) : null);
                // The currency code is read only when verkoopprijs exists, and it is applied only
                // when the price itself was not DBNull.
                if (dr.Table.Columns.Contains("valuta"))
                {
                    o = dr["valuta"];
                    if (actualItem.VerkoopPrijs != null)
                        actualItem.VerkoopPrijs.Code = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
                }
            }

            if (dr.Table.Columns.Contains("korting"))
            {
                o = dr["korting"];
                // Korting and the stock quantities are wrapped in CommonTypes.Entities.Decimal,
                // and DBNull gives null.
                actualItem.Korting = (o != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)o) : null);
            }

            if (dr.Table.Columns.Contains("eenheid"))
            {
                o = dr["eenheid"];
                actualItem.Eenheid = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("omzetkaart"))
            {
                o = dr["omzetkaart"];
                if (o != DBNull.Value)
                {
                    // The value is unboxed as long, so the column must deliver a 64-bit integer
                    // before it is wrapped in B36.
                    actualItem.OmzetKaartNr = new B36((long)o);
                }
                else
                {
                    actualItem.OmzetKaartNr = null;
                }
            }

            if (dr.Table.Columns.Contains("btwinclusief"))
            {
                o = dr["btwinclusief"];
                // DBNull gives false, and a non-null value must be a bool.
                actualItem.BTWInclusief = (o != DBNull.Value ? (bool)o : false);
            }

            if (dr.Table.Columns.Contains("voorraad"))
            {
                o = dr["voorraad"];
                actualItem.Voorraad = (o != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)o) : null);
            }

            if (dr.Table.Columns.Contains("inkoopprijs"))
            {
                o = dr["inkoopprijs"];
                // The purchase price follows the sales price pattern, with its currency taken from
                // the ivaluta column.
                actualItem.InkoopPrijs = (o != DBNull.Value ? new Money((decimal)o) : null);
                if (dr.Table.Columns.Contains("ivaluta"))
                {
                    o = dr["ivaluta"];
                    if (actualItem.InkoopPrijs != null)
                        actualItem.InkoopPrijs.Code = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
                }
            }

            if (dr.Table.Columns.Contains("minvoorraad"))
            {
                o = dr["minvoorraad"];
                actualItem.MinVoorraad = (o != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)o) : null);
            }

            if (dr.Table.Columns.Contains("bestelaantal"))
            {
                o = dr["bestelaantal"];
                actualItem.BestelAantal = (o != DBNull.Value ? new CommonTypes.Entities.Decimal((decimal)o) : null);
            }

            if (dr.Table.Columns.Contains("leverancier"))
            {
                o = dr["leverancier"];
                actualItem.Leverancier = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("zoekcode"))
            {
                o = dr["zoekcode"];
                actualItem.ZoekCode = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("deleted"))
            {
                o = dr["deleted"];
                // DBNull counts as not deleted. The value must unbox as int; the SQL below tests
                // it against 0 and 1.
                actualItem.Deleted = (o != DBNull.Value ? (int)o : 0);
            }

            if (dr.Table.Columns.Contains("memo"))
            {
                o = dr["memo"];
                // On DBNull the current Memo is kept rather than nulled. Otherwise the trimmed
                // text and the current Memo are both passed to the Document constructor.
                actualItem.Memo = (o != DBNull.Value ? new Document(o.ToString().TrimEnd(" ".ToCharArray()), actualItem.Memo) : actualItem.Memo);
            }

            if (dr.Table.Columns.Contains("extra1"))
            {
                o = dr["extra1"];
                actualItem.Extra1 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra2"))
            {
                o = dr["extra2"];
                actualItem.Extra2 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra3"))
            {
                o = dr["extra3"];
                actualItem.Extra3 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra4"))
            {
                o = dr["extra4"];
                actualItem.Extra4 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra5"))
            {
                o = dr["extra5"];
                actualItem.Extra5 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra6"))
            {
                o = dr["extra6"];
                actualItem.Extra6 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra7"))
            {
                o = dr["extra7"];
                actualItem.Extra7 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra8"))
            {
                o = dr["extra8"];
                actualItem.Extra8 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra9"))
            {
                o = dr["extra9"];
                actualItem.Extra9 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("extra10"))
            {
                o = dr["extra10"];
                actualItem.Extra10 = (o != DBNull.Value ? o.ToString().TrimEnd(" ".ToCharArray()) : null);
            }

            if (dr.Table.Columns.Contains("modified"))
            {
                o = dr["modified"];
                // Stored timestamps are treated as UTC, matching the DateTime.UtcNow values
                // written by InsertUpdateValues and FlagDeleteCommand.
                actualItem.Modified = (o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null);
            }

            if (dr.Table.Columns.Contains("created"))
            {
                o = dr["created"];
                actualItem.Created = (o != DBNull.Value ? new CommonTypes.Entities.DateTime((System.DateTime)o, DateTimeKind.Utc) : null);
            }

            if (dr.Table.Columns.Contains("cnt"))
            {
                // Unlike the other columns, cnt has no DBNull check; Convert.ToInt32 throws if it
                // is null.
                actualItem.GroupCount = Convert.ToInt32(dr["cnt"], CultureInfo.InvariantCulture);
            }

            return entity;
        }

        #region Insert
        /// <summary>
        /// Builds a single INSERT from the InsertUpdateValues pairs. Both loops walk the same
        /// unmodified dictionary, so column names and values line up. The id is written exactly as
        /// the entity holds it.
        /// </summary>
        internal override string InsertCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sb = new StringBuilder();
            Artikel actualItem = (Artikel)item;

            sb.Append("INSERT INTO [artikel] (");
            // Passing insert=true makes InsertUpdateValues add a created timestamp when keepCM is
            // false.
            Dictionary<String, String> imports = InsertUpdateValues(actualItem, true, keepCM);
            Boolean first = true;
            foreach (KeyValuePair<String, String> pair in imports)
            {
                if (first)
                {
                    sb.Append(pair.Key);
                    first = false;
                }
                else
                {
                    sb.Append("," + pair.Key);
                }
            }

            sb.Append(") VALUES (");

            first = true;
            foreach (KeyValuePair<String, String> pair in imports)
            {
                if (first)
                {
                    sb.Append(pair.Value);
                    first = false;
                }
                else
                {
                    sb.Append("," + pair.Value);
                }
            }

            sb.Append(");");

            return sb.ToString();
        }

        /// <summary>
        /// Returns bracketed column names mapped to ready-to-embed SQL literal text. Null numbers
        /// and prices become the word null, numbers use invariant culture, and strings go through
        /// Database.EscapeString. InsertCommand and UpdateCommand depend on this single list for
        /// their column set.
        /// </summary>
        protected override Dictionary<string, string> InsertUpdateValues(Artikel actualItem, bool insert, bool keepCM)
        {
            Dictionary<String, String> sqlParams = new Dictionary<string, string>();

            sqlParams.Add("[id]", actualItem.ID.ToString(CultureInfo.InvariantCulture));
            sqlParams.Add("[nummer]", Renterel.DataLayer.Database.EscapeString(actualItem.Nummer));
            sqlParams.Add("[sortnumeriek]", Renterel.DataLayer.Database.EscapeString(actualItem.SortNumeriek));
            sqlParams.Add("[omschrijving]", Renterel.DataLayer.Database.EscapeString(actualItem.Omschrijving));
            // A null price also forces its currency column to null, even if a code was set
            // elsewhere.
            sqlParams.Add("[verkoopprijs]", actualItem.VerkoopPrijs == null ? "null" : Conversions.DecimalToString(actualItem.VerkoopPrijs.Value));
            sqlParams.Add("[valuta]", actualItem.VerkoopPrijs == null ? "null" : Renterel.DataLayer.Database.EscapeString(actualItem.VerkoopPrijs.Code));
            // The "g" format with invariant culture always uses a dot as decimal separator,
            // whatever the thread culture.
            sqlParams.Add("[korting]", actualItem.Korting == null ? "null" : actualItem.Korting.Value.ToString("g", CultureInfo.InvariantCulture));
            sqlParams.Add("[eenheid]", Renterel.DataLayer.Database.EscapeString(actualItem.Eenheid));
            sqlParams.Add("[omzetkaart]", actualItem.OmzetKaartNr == null ? "null" : actualItem.OmzetKaartNr.Value.ToString(CultureInfo.InvariantCulture));
            // The bool becomes the literal 1 or 0.
            sqlParams.Add("[btwinclusief]", actualItem.BTWInclusief == true ? "1" : "0");
            sqlParams.Add("[voorraad]", actualItem.Voorraad == null ? "null" : actualItem.Voorraad.Value.ToString("g", CultureInfo.InvariantCulture));
            sqlParams.Add("[inkoopprijs]", actualItem.InkoopPrijs == null ? "null" : Conversions.DecimalToString(actualItem.InkoopPrijs.Value));
            sqlParams.Add("[ivaluta]", actualItem.InkoopPrijs == null ? "null" : Renterel.DataLayer.Database.EscapeString(actualItem.InkoopPrijs.Code));
            sqlParams.Add("[minvoorraad]", actualItem.MinVoorraad == null ? "null" : actualItem.MinVoorraad.Value.ToString("g", CultureInfo.InvariantCulture));
            sqlParams.Add("[bestelaantal]", actualItem.BestelAantal == null ? "null" : actualItem.BestelAantal.Value.ToString("g", CultureInfo.InvariantCulture));
            sqlParams.Add("[leverancier]", Renterel.DataLayer.Database.EscapeString(actualItem.Leverancier));
            sqlParams.Add("[zoekcode]", Renterel.DataLayer.Database.EscapeString(actualItem.ZoekCode));
            sqlParams.Add("[deleted]", actualItem.Deleted.ToString(CultureInfo.InvariantCulture));
            // Memo is dereferenced without a null check, so an Artikel with a null Memo throws
            // NullReferenceException here.
            sqlParams.Add("[memo]", Renterel.DataLayer.Database.EscapeString(actualItem.Memo.OuterXml));
            sqlParams.Add("[extra1]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra1));
            sqlParams.Add("[extra2]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra2));
            sqlParams.Add("[extra3]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra3));
            sqlParams.Add("[extra4]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra4));
            sqlParams.Add("[extra5]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra5));
            sqlParams.Add("[extra6]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra6));
            sqlParams.Add("[extra7]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra7));
            sqlParams.Add("[extra8]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra8));
            sqlParams.Add("[extra9]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra9));
            sqlParams.Add("[extra10]", Renterel.DataLayer.Database.EscapeString(actualItem.Extra10));

            // keepCM copies the entity's own created and modified stamps, with null written as
            // null. This lets stored rows be rewritten unchanged.
            if (keepCM)
            {
                sqlParams.Add("[created]", actualItem.Created == null ? "null" : Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Created.Value)));
                sqlParams.Add("[modified]", actualItem.Modified == null ? "null" : Renterel.DataLayer.Database.EscapeString(Conversions.ToXmlDate(actualItem.Modified.Value)));
            }
            else
            {
                // Without keepCM, created is stamped only on insert. An UPDATE then has no created
                // column and the stored value is kept, while modified is always set to now.
                if (insert)
                {
                    sqlParams.Add("[created]", Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
                }
                sqlParams.Add("[modified]", Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)));
            }
            return sqlParams;
        }
        #endregion

        #region Update
        /// <summary>
        /// Renders every pair as "key = value", including [id] set to the row's own ID. For
        /// example, ID 5 gives "UPDATE [artikel] SET [id] = 5,[nummer] = ... WHERE ID=5;".
        /// </summary>
        internal override string UpdateCommand(BaseEntity item, bool keepCM)
        {
            StringBuilder sb = new StringBuilder();
            Artikel actualItem = (Artikel)item;

            sb.Append("UPDATE [artikel] SET ");

            Dictionary<String, String> imports = InsertUpdateValues(actualItem, false, keepCM);
            Boolean first = true;
            foreach (KeyValuePair<String, String> pair in imports)
            {
                if (first)
                {
                    sb.Append(pair.Key + " = " + pair.Value);
                    first = false;
                }
                else
                {
                    sb.Append("," + pair.Key + " = " + pair.Value);
                }
            }
            sb.Append(" WHERE ID=" + item.ID.ToString() + ";\r\n");

            return sb.ToString();

        }
        #endregion

        #region Delete
        /// <summary>
        /// Hard delete of the listed rows, whatever their deleted flag; the returned text is run by
        /// the caller.
        /// </summary>
        internal override string DeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM [artikel] WHERE ID IN (" + ids.ToString() + ");\r\n");

            return sb.ToString();
        }
        #endregion

        #region Purge
        /// <summary>
        /// Permanently removes every row that was soft-deleted with deleted=1, across all IDs.
        /// </summary>
        internal override string PurgeCommand()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM [artikel] WHERE DELETED=1;\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Soft delete: only rows still at deleted=0 are changed. An already-flagged row therefore
        /// keeps its earlier modified time.
        /// </summary>
        internal override string FlagDeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Update [artikel] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=0;\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Mirror of FlagDeleteCommand: it touches only rows at deleted=1 and stamps modified with
        /// the current UTC time.
        /// </summary>
        internal override string UndeleteCommand(IntCollection ids)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Update [artikel] SET deleted=0, [modified]=" + Renterel.DataLayer.Database.EscapeString(MelriNor.Conversions.ToXmlDate(System.DateTime.UtcNow)) + " WHERE id IN (" + ids.ToString() + ") AND deleted=1;\r\n");

            return sb.ToString();
        }
        #endregion

        #region Miscellaneous

        /// <summary>
        /// A new processor per call means Select and SelectID never share clause state between
        /// queries.
        /// </summary>
        protected override QueryProcessor GetClauseProcessor()
        {
            return new ArtikelQueryProcessorSQL();
        }
        #endregion

        #region AllocateRows
        /// <summary>
        /// Reserves rowsToAllocate consecutive IDs for tableName and returns the first. The Keys
        /// table stores the last ID handed out per table.
        /// </summary>
        internal override Int32 AllocateRows(string tableName, Int32 rowsToAllocate)
        {
            // Zero rows skips the database round trip and returns 0 instead of an ID.
            if (rowsToAllocate == 0)
            {
                return 0;
            }
            else
            {
                //This sql claims a set of new IDs for this table
                StringBuilder strSql = new StringBuilder();

                // The name is embedded as [name] inside a quoted dynamic-SQL string. Each ] is
                // doubled for the bracket identifier and each ' for the string literal.
                string safeTableName = tableName == null ? null : tableName.Replace("]", "]]").Replace("'", "''");

                // NOCOUNT keeps row-count messages from coming before the final scalar result.
                strSql.Append("SET NOCOUNT ON;\r\n");
                // XACT_ABORT makes any runtime error roll back the whole transaction, so the Keys
                // row is never left half-updated.
                strSql.Append("SET XACT_ABORT ON;\r\n");
                // SERIALIZABLE, together with the TABLOCKX hint on Keys, keeps two concurrent
                // callers from reading the same LastValue.
                strSql.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
                strSql.Append("BEGIN TRANSACTION;\r\n");

                //First we claim the keys for the actual number of rows we want to allocate
                strSql.Append("DECLARE @NewID int;\r\n");
                // A table with no Keys row yet gets one inserted with LastValue 0, so its
                // allocation starts at ID 1.
                strSql.Append("SET @NewID = (select LastValue from Keys (TABLOCKX) where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ");\r\n");
                strSql.Append("IF @NewID is null\r\n");
                strSql.Append("    BEGIN\r\n");
                strSql.Append("        INSERT INTO Keys (Tablename, LastValue) VALUES (" + Renterel.DataLayer.Database.EscapeString(tableName) + ", 0)\r\n");
                strSql.Append("        SET @NewID = 0\r\n");
                strSql.Append("    END\r\n");

                //We DOUBLE CHECK that the ID we calculated above is not already used (results from cases where we fail with an exception between the above and the below).
                strSql.Append("DECLARE @Sql nvarchar(MAX);\r\n");
                strSql.Append("DECLARE @temp table\t(cnt int);\r\n");
                strSql.Append("DECLARE @LastId\t int;\r\n");
                // Example: LastValue 100 and 5 rows to allocate give a check range of IDs 101
                // through 105.
                strSql.Append("SET @LastID = @NewID + " + rowsToAllocate.ToString() + ";\r\n");
                // Dynamic SQL is needed because the table to check is only known as a string at
                // run time.
                strSql.Append("SET @Sql= 'select COUNT(*) as cnt from [" + safeTableName + "] (READCOMMITTED) where id > '+ RTRIM(CAST(@NewID AS NCHAR(20))) +' and id <= ' + rtrim(cast(@LastID as nchar(20)));\r\n");

                strSql.Append("INSERT INTO @temp exec(@Sql);\r\n");
                strSql.Append("DECLARE @doublecheck INT;\r\n");
                strSql.Append("SET @doublecheck=(SELECT cnt FROM @temp);\r\n");
                // If any ID in that range already exists, @NewID moves to the table's MAX(id),
                // which lands in the cnt column of @temp. With a max of 130 and 5 rows, Keys
                // becomes 135 and 131 is returned.
                strSql.Append("IF @doublecheck > 0\r\n");
                strSql.Append("    BEGIN\r\n");
                strSql.Append("        DELETE FROM @temp;\r\n");
                strSql.Append("        SET @Sql = 'SELECT MAX(id) AS m FROM [" + safeTableName + "]';\r\n");
                strSql.Append("        INSERT INTO @temp EXEC (@Sql);\r\n");
                strSql.Append("        SET @NewID = (select cnt FROM @temp);\r\n");
                strSql.Append("    END\r\n");

                //Actually claim the new Max Value in a key
                strSql.Append("UPDATE Keys SET LastValue=@NewID + " + rowsToAllocate.ToString() + " where TableName=" + Renterel.DataLayer.Database.EscapeString(tableName) + ";\r\n");

                //Return the FIRST of the allocated keys, because that is what the caller will use as a starting point.
                strSql.Append("SET @NewID = @NewID + 1\r\n");

                // By this point Keys holds @NewID plus the row count, and @NewID was raised by
                // one. With LastValue 100 and 5 rows, Keys becomes 105 and the caller gets 101,
                // using 101 through 105.
                strSql.Append("COMMIT TRANSACTION\r\n");
                // The isolation level persists on the session, so it is reset before the
                // connection is reused.
                strSql.Append("SET TRANSACTION ISOLATION LEVEL READ COMMITTED;\r\n");
                // If @NewID is still null here, 1 is returned instead.
                strSql.Append("SELECT ISNULL(@NewID,1);\r\n");

                // The scalar unboxes to Int32 because @NewID and the ISNULL result are SQL int.
                return (Int32)Database.ExecuteScalarSql(strSql.ToString());
            }
        }
        #endregion
    }
}
