/*
 * Concrete SQL table for the account schema that adds hierarchy upkeep to the inherited read and
 * write SQL. Parent changes are written straight to [rekeningschema].parentid.
 * RebuildRekeningkaartSubRekeningkaartTable regenerates the [Rekeningkaart_SubRekeningkaart]
 * ancestor link table from those parent ids, and HierarchyPresent checks that link table for a
 * first row.
 */
using System;
using System.Globalization;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using System.Text;

namespace Renterel.DataLayer.Tables.SQL
{
    public class RekeningkaartTableSQL : RekeningkaartTableSQLBase
    {
        #region constructor
        public RekeningkaartTableSQL(Administratie database) : base(database) { }
        #endregion

        #region Fill functions
        /// <summary>Check if a hierarchy exists in the Rekeningkaart. SQL only</summary>
        /// <returns>true if hierarchy exists</returns>
        public override bool HierarchyPresent()
        {
            // Gives true only when the link table returns a value that is neither null nor DBNull,
            // so an empty table (null scalar) and a NULL rek in the first row both give false.
            object o = Database.ExecuteScalarSql("select top 1 rek from rekeningkaart_subrekeningkaart");
            if (o != null)
                if (o is DBNull)
                    return false;
                else
                    return true;
            return false;
        }
        #endregion

        #region Modify Table

        /// <summary>
        /// Re-parents every child of oldParentId in one statement; the old parent row itself is
        /// left as it is.
        /// </summary>
        public override void MoveToParent(int oldParentId, int newParentID)
        {
            Database.ExecuteNonQuerySql("UPDATE [rekeningschema] SET parentid=" + newParentID + " WHERE parentid=" + oldParentId + ";");
        }

        public override void SetItemParent(int id, int newParentID)
        {
            Database.ExecuteNonQuerySql("UPDATE [rekeningschema] SET parentid=" + newParentID + " WHERE id=" + id + ";");
        }

        public override void RebuildRekeningkaartSubRekeningkaartTable()
        {
            // The Deleted equals 0 clause limits the rebuild to rows that are not flagged as
            // deleted.
            Query query = new Query();
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.None));
            query.Clauses.InnerClause.Add(new Clause(
                ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            RekeningkaartCollection cC = Select(query);
            Index index = ((RekeningkaartCollection)cC).BuildIndex();
            StringBuilder sb = new StringBuilder();
            // The TRUNCATE is the start of the first batch, so it runs together with the first
            // flushed group of inserts rather than on its own.
            sb.Append("TRUNCATE TABLE [Rekeningkaart_SubRekeningkaart];\r\n");
            foreach (Rekeningkaart item in cC)
            {
                // The walk starts at the item itself, so every item gets a row pairing it with
                // itself and then one row per ancestor. It stops when Parent is null or has ID 0:
                // for item 7 whose parent is 3 with no further parent, it writes (7,7) and (3,7).
                Index current = index.Find(item.ID);
                while (current != null && current.ID != 0)
                {
                    sb.Append("INSERT INTO [Rekeningkaart_SubRekeningkaart] (RekID, SubRekID) VALUES (" + current.ID + ", " + item.ID.ToString(CultureInfo.InvariantCulture) + ");\r\n");
                    current = current.Parent;
                    // Once the script passes 50,000 characters it is executed and a fresh builder
                    // is started, which bounds the size of each batch sent to the server.
                    if (sb.Length > 50000)
                    {
                        Database.ExecuteNonQuerySql(sb.ToString());
                        sb = new StringBuilder();
                    }
                }
            }
            // The code columns are filled in only after every pair has been inserted, by looking
            // up the codes of rekid and subrekid in rekeningschema.
            sb.Append("update rekeningkaart_subrekeningkaart set rek=(select code from rekeningschema where rekeningschema.id=rekid);\r\n");
            sb.Append("update rekeningkaart_subrekeningkaart set subrek=(select code from rekeningschema where rekeningschema.id=subrekid);\r\n");
            if (sb.Length > 0)
            {
                Database.ExecuteNonQuerySql(sb.ToString());
                sb = new StringBuilder();
            }
        }
        #endregion

        #region Modify table
        /// <summary>Delete all rows in table</summary>
        public override void TruncateTable()
        {
            // Unlike the base version, this first deletes the [rapportlink] rows of type 1 and
            // only then empties [rekeningschema].
            string sql;

            Database.ExecuteNonQuerySql("DELETE FROM [rapportlink] WHERE type=1");
            sql = "DELETE FROM [rekeningschema]";
            Database.ExecuteNonQuerySql(sql);
        }
        #endregion
    }
}
