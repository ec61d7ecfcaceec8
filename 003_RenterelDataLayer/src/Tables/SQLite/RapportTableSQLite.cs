/*
 * Reads and rewrites rows of the rapportlink table, which tie a rapport id to coded items, each
 * with a type and a rank. It also extends the rapport table's insert and truncate so the link rows
 * follow the rapport rows. Every write builds a script that first deletes all links of the rapport
 * and then inserts the new set, so a save replaces the links rather than merging them.
 * LinkedItemsSql is the shared script builder behind the collection overload of SetLinkedItems and
 * behind Insert, which runs the base insert before it writes any links.
 */
namespace Renterel.DataLayer.Tables.SQLite
{
    #region Using directives

    using Renterel.DataLayer;

    using CommonTypes;
    using CommonTypes.Data;
    using CommonTypes.Entities;

    using MelriNor;
    using MelriNor.Data;

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Text;

    #endregion

    public class RapportTableSQLite : RapportTableSQLiteBase
    {
        #region Constructors o√† destructors

        public RapportTableSQLite(Administratie database) : base(database)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the links of one rapport in ascending rank order. The result is an empty
        /// collection when the query yields null or no rows. A null code column leaves Code unset,
        /// and a null rank becomes 0.
        /// </summary>
        public override RapportLinkCollection SelectLinkedItems(int rapportId)
        {
            var rpLinks = new RapportLinkCollection();

            var ds = Database.ExecuteSql("SELECT * FROM [rapportlink] WHERE [rapportid]=" + rapportId + " ORDER BY [rank];");
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        var rp = new RapportLink();
                        rp.RapportId = Convert.ToInt32(dr["rapportid"], CultureInfo.InvariantCulture);
                        if (dr["code"] != DBNull.Value)
                        {
                            // The boxed code value is unboxed straight to long, so the provider
                            // must return this column as Int64; any other boxed type throws
                            // InvalidCastException.
                            rp.Code = new B36((long) dr["code"]);
                        }
                        rp.Type = Convert.ToInt32(dr["type"], CultureInfo.InvariantCulture);
                        rp.Rank = Convert.ToInt32((dr["rank"] == DBNull.Value ? 0 : dr["rank"]), CultureInfo.InvariantCulture);
                        rpLinks.Add(rp);
                    }
                }

                ds.Dispose();
            }

            return rpLinks;
        }

        /// <summary>
        /// Replaces every link of rapportId in one script: type 0 for each entry of rapporten and
        /// type 1 for each entry of kaarten, with fkid and rank set to 0 on every row. Two empty
        /// lists leave the rapport with no links, because the delete still runs.
        /// </summary>
        public override void SetLinkedItems(int rapportId, List<B36> kaarten, List<B36> rapporten)
        {
            var sb = new StringBuilder();
            sb.Append("DELETE FROM [rapportlink] WHERE [rapportid]=" + rapportId + ";\r\n");

            foreach (var code in rapporten)
            {
                sb.Append("INSERT INTO [rapportlink] ([rapportid],[type],[code],[fkid],[rank]) VALUES (" + rapportId + ",0," + code.Value + ",0,0);\r\n");
            }

            foreach (var code in kaarten)
            {
                sb.Append("INSERT INTO [rapportlink] ([rapportid],[type],[code],[fkid],[rank]) VALUES (" + rapportId + ",1," + code.Value + ",0,0);\r\n");
            }

            Database.ExecuteNonQuerySql(sb.ToString());
        }

        /// <summary>
        /// Collects the ids of rapports that link to this code with this item type, counting only
        /// rapports whose system column is 0. Null ids in the result are skipped.
        /// </summary>
        public override IntCollection RapportForLinkedItem(B36 code, int itemType)
        {
            var rapportids = new UniqueIntCollection();

            var sql = "SELECT [rapportid] from [rapportlink] where [code]=" + code.Value + " and [type]=" + itemType + " AND rapportid in (select id from rapport where system=0);";

            var ds = Database.ExecuteSql(sql);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (dr[0] != DBNull.Value)
                    {
                        rapportids.Add(Convert.ToInt32(dr[0], CultureInfo.InvariantCulture));
                    }
                }
            }

            return rapportids;
        }

        public override void CleanupLinkTable()
        {
            // Removes orphaned link rows whose rapport id no longer matches any row in rapport.
            Database.ExecuteNonQuerySql("DELETE FROM [rapportlink] WHERE [rapportid] NOT IN (SELECT [id] FROM [rapport]);");
        }

        /// <summary>
        /// The links are cleared first and the rapport rows afterwards through the base call, so no
        /// link rows are left pointing at removed rapports.
        /// </summary>
        public override void TruncateTable()
        {
            this.Database.ExecuteNonQuerySql("DELETE FROM [rapportlink]");
            base.TruncateTable();
        }

        public override void SetLinkedItems(int rapportId, RapportLinkCollection links)
        {
            this.Database.ExecuteSql(LinkedItemsSql(rapportId, links));
        }

        /// <summary>
        /// Runs the base insert first, then appends each item's link script (a delete plus inserts
        /// keyed on item.ID). The buffer is sent once it passes 50,000 characters, so no single
        /// command grows without bound. For example, three items with 30,000-character scripts
        /// flush after the second item (60,000) and again after the loop. The base result is
        /// returned unchanged.
        /// </summary>
        public override TransactionResult Insert(RapportCollection items, bool keepCM)
        {
            var r = base.Insert(items, keepCM);

            // set some properties extra
            var sb = new StringBuilder();
            foreach (var item in items)
            {
                sb.Append(LinkedItemsSql(item.ID, item.LinkedItems));

                if (sb.Length > 50000)
                {
                    Database.ExecuteNonQuerySql(sb.ToString());
                    sb = new StringBuilder();
                }
            }

            // Sends whatever is left after the last flush. This step is skipped when the final
            // flush emptied the buffer or when items was empty.
            if (sb.Length> 0)
            {
                Database.ExecuteNonQuerySql(sb.ToString());
            }

            return r;
        }

        /// <summary>
        /// Builds a script without running it: one delete for all links of rapportId, then one
        /// insert per link with its type, code and rank, and fkid always 0. An empty links
        /// collection yields only the delete. Each link's Code must be non-null because its Value
        /// is read.
        /// </summary>
        public static string LinkedItemsSql(int rapportId, RapportLinkCollection links)
        {
            var sb = new StringBuilder();
            sb.Append("DELETE FROM [rapportlink] WHERE [rapportid]=" + rapportId + ";\r\n");

            foreach (var rp in links)
            {
                sb.Append("INSERT INTO [rapportlink] ([rapportid],[type],[code],[fkid],[rank]) VALUES (" + rapportId + "," + rp.Type + "," + rp.Code.Value.ToString() + ",0," + rp.Rank + ");\r\n");
            }

            return sb.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Supplies the concrete query processor for rapport searches. All clause, order and group
    /// mapping lives in its base class.
    /// </summary>
    internal class RapportQueryProcessorSQLite : RapportQueryProcessorSQLiteBase
    {
        #region Constructors o√† destructors

        public RapportQueryProcessorSQLite() {}

        #endregion
    }
}
