using System;
using System.Linq;
using System.Text;
using CommonTypes.Entities;
using CommonTypes;
using CommonTypes.Clauses;
using MelriNor;
using Renterel.DataLayer;

namespace Renterel.DataLayer.Tables.SQLite
{
	/// <summary>
	/// Adds the account hierarchy maintenance to the SQLite table.
	/// </summary>
	public class RekeningkaartTableSQLite : RekeningkaartTableSQLiteBase
	{
		#region constructors

		public RekeningkaartTableSQLite(Administratie database)
			: base(database)
		{ }

		#endregion

		#region methods

		/// <summary>
		/// Query the Rekeningkaart_SubRekeningKaart table for any material presence
		/// </summary>
		/// <returns></returns>
		public override bool HierarchyPresent()
		{
			// Reading one rek value is enough to tell whether the hierarchy table holds any rows;
			// a NULL rek also counts as absent.
			object val = Database.ExecuteScalarSql("select rek from rekeningkaart_subrekeningkaart limit 1");
			if (val != null)
			{
				if (val is DBNull)
					return false;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Get all children of the oldParentId and sets their parent to the newParentId
		/// </summary>
		/// <param name="oldParentId">The oldParentId</param>
		/// <param name="newParentID">The new ParentID</param>
		/// <returns></returns>
		public override void MoveToParent(int oldParentId, int newParentID)
		{
			// Only direct children are re-parented; the sub-account table must be rebuilt
			// afterwards to reflect the change.
			Database.ExecuteNonQuerySql("UPDATE [rekeningschema] SET parentid=" + newParentID.ToString() + " WHERE parentid=" + oldParentId.ToString() + ";");
		}

		/// <summary>
		/// Change the parent of a certain item
		/// </summary>
		/// <param name="id">The Id</param>
		/// <param name="newParentID">The id of the new parent</param>
		/// <returns></returns>
		public override void SetItemParent(int id, int newParentID)
		{
			Database.ExecuteNonQuerySql("UPDATE [rekeningschema] SET parentid=" + newParentID.ToString() + " WHERE id=" + id.ToString() + ";");
		}

		/// <summary>
		/// Rebuilds the entire Rekeningkaart_SubRekeningkaart table with all changes found in Rekeningkaart.
		/// Runs very optimised for speed.
		/// </summary>
		public override void RebuildRekeningkaartSubRekeningkaartTable()
		{
			// get all active ids of the Rekeningkaart

			Query q = new Query();
			// Only active accounts, ordered by id, take part in the rebuild.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.ID));
			RekeningkaartCollection coll = Select(q);

            // build index collection
            Index parents = coll.BuildIndex();

			StringBuilder sb = new StringBuilder();
			// delete old records
			sb.Append("DELETE FROM [rekeningkaart_subrekeningkaart];\r\n");

			foreach (Rekeningkaart item in coll)
			{
				// The walk goes from the account up through every ancestor, so each ancestor gets
				// one row linking it to this descendant. The account itself is included as its own
				// entry, and the walk stops at id 0.
				Index idx = parents.Find(item.ID);
				while (idx != null && idx.ID != 0)
				{
					sb.Append("INSERT INTO [rekeningkaart_subrekeningkaart] (rekid, subrekid) VALUES (" + idx.ID.ToString() + ", " + item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture) + ");\r\n");
					idx = idx.Parent;
					// The script is run in chunks of about 50,000 characters, to keep a single
					// batch of SQL from growing without limit.
					if (sb.Length > 50000)
					{
						Database.ExecuteNonQuerySql(sb.ToString());
						sb = new StringBuilder();
					}
				}
			}

			// The code columns are filled in after all links exist, using one bulk update per
			// column instead of one lookup per row.
			sb.Append("update rekeningkaart_subrekeningkaart set rek=(select code from rekeningschema where rekeningschema.id=rekid);\r\n");
			sb.Append("update rekeningkaart_subrekeningkaart set subrek=(select code from rekeningschema where rekeningschema.id=subrekid);\r\n");

			if (sb.Length > 0)
			{
				Database.ExecuteNonQuerySql(sb.ToString());
				sb = new StringBuilder();
			}
		}

		/// <summary>
		/// Truncate the Rekeningkaart table; removes all records.
		/// Used as optimised preparation command when using RekeningkaartCollection.Import
		/// </summary>
		public override void TruncateTable()
		{
			base.TruncateTable();

		}



		#endregion
	}


}
