/*
 * Adds rapportlink handling on top of the base rapport table. Each rapport owns link rows
 * (rapportid, type, code, rank) that are kept in a separate [rapportlink] table. Every write path
 * deletes a rapport's existing links and reinserts the full set in the same SQL batch, so links
 * are replaced, never merged. Insert saves the rapports through the base class first and then
 * writes their links. TruncateTable and CleanupLinkTable remove link rows whose rapport is gone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Data;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQL
{
    public class RapportTableSQL : RapportTableSQLBase
    {
        public RapportTableSQL(Administratie database) : base(database) {}

        /// <summary>
        /// Loads one rapport's links ordered by rank and returns an empty collection when the query
        /// yields no rows; a null code leaves the link's Code unset.
        /// </summary>
        public override RapportLinkCollection SelectLinkedItems(Int32 rapportId)
        {
            RapportLinkCollection work = new RapportLinkCollection();
            DataSet ds = Database.ExecuteSql("SELECT * FROM [rapportlink] WHERE [rapportid]=" + rapportId.ToString() + " ORDER BY [rank];");
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        RapportLink item = new RapportLink();

                        item.RapportId = (Int32)dr["rapportid"];
                        if (dr["code"] != DBNull.Value) item.Code = new B36((Int64)dr["code"]);
                        item.Type = (Int32)dr["type"];
                        item.Rank = (Int32)dr["rank"];
                        work.Add(item);
                    }
                }
                ds.Dispose();
            }
            return(work);
        }

        /// <summary>
        /// Replaces a rapport's links with the given rapporten as type 0 and kaarten as type 1, all
        /// at rank 0; for a rapportId of 0 or below nothing is executed.
        /// </summary>
        public override void SetLinkedItems(Int32 rapportId, List<B36> kaarten, List<B36> rapporten)
        {
            if (rapportId > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("DELETE FROM [rapportlink] WHERE [rapportid]=" + rapportId.ToString()+ ";\r\n");
                foreach (B36 item in rapporten)
                {
                    sb.Append("INSERT INTO [rapportlink] ([rapportid],[type],[code],[rank]) VALUES (" + rapportId.ToString() + ",0," + item.Value.ToString() +",0);\r\n");
                }
                foreach (B36 item in kaarten)
                {
                    sb.Append("INSERT INTO [rapportlink] ([rapportid],[type],[code],[rank]) VALUES (" + rapportId.ToString() + ",1," + item.Value.ToString() + ",0);\r\n");
                }
                Database.ExecuteNonQuerySql(sb.ToString());
            }
        }

        /// <summary>
        /// Returns the ids of rapports with system=0 that hold a link with this code and type; if
        /// the query returns no data, the collection is empty.
        /// </summary>
        public override IntCollection RapportForLinkedItem(B36 code, Int32 itemType)
        {
            UniqueIntCollection work = new UniqueIntCollection();
            DataSet ds = Database.ExecuteSql("SELECT [rapportid] from [rapportlink] where [code]=" + code.Value.ToString() + " and [type]=" + itemType.ToString() + " AND rapportid in (select id from rapport where system=0);");
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    work.Add((Int32)dr[0]);
                }
            }
            return (work);
        }


        /// <summary>
        /// Removes link rows whose rapportid no longer matches any row in [rapport].
        /// </summary>
        public override void CleanupLinkTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [rapportlink] WHERE [rapportid] NOT IN (SELECT [id] FROM [rapport]);");
        }

        /// <summary>
        /// Links are cleared before the base clears [rapport], so no link row is left pointing at a
        /// removed rapport.
        /// </summary>
        public override void TruncateTable()
        {
            Database.ExecuteNonQuerySql("DELETE FROM [rapportlink]");
            base.TruncateTable();
        }

        /// <summary>
        /// Uses the same statement text that Insert builds, so both paths write identical link
        /// rows.
        /// </summary>
        public override void SetLinkedItems(int rapportId, RapportLinkCollection links)
        {
            Database.ExecuteSql(LinkedItemsSql(rapportId, links));
        }

        /// <summary>
        /// The base insert runs first so each rapport exists before its links are written; the link
        /// statements are then sent in batches.
        /// </summary>
        public override TransactionResult Insert(RapportCollection items, bool keepCM)
        {
            TransactionResult work = base.Insert(items, keepCM);
            StringBuilder sb = new StringBuilder();

            foreach (Rapport item in items)
            {
                sb.Append(LinkedItemsSql(item.ID, item.LinkedItems));
                // Flushes once the pending script passes 50000 characters, which keeps each batch
                // bounded; for example, at about 2000 characters per rapport, 25 rapports reach
                // exactly 50000 and the 26th triggers the send.
                if (sb.Length > 50000)
                {
                    Database.ExecuteNonQuerySql(sb.ToString());
                    sb = new StringBuilder();
                }
            }
            // Sends whatever is left after the loop; this is skipped when the last flush emptied
            // the builder or when items was empty.
            if (sb.Length > 0)
            {
                Database.ExecuteNonQuerySql(sb.ToString());
            }
            return work;
        }

        /// <summary>
        /// Builds a DELETE of the rapport's current links followed by one INSERT per link, each
        /// ending in a line break; type and rank are taken from each link as given.
        /// </summary>
        public static string LinkedItemsSql(int rapportId, RapportLinkCollection links)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM [rapportlink] WHERE [rapportid]=" + rapportId.ToString() + ";\r\n");
            foreach (RapportLink item in links)
            {
                sb.Append("INSERT INTO [rapportlink] ([rapportid],[type],[code],[rank]) VALUES (" + rapportId.ToString() + "," + item.Type.ToString() + "," + item.Code.Value.ToString() + "," + item.Rank.ToString() + ");\r\n");
            }
            return sb.ToString();
        }
    }
}
