/*
 * Handles data access for the rekeningschema table, whose rows form a tree through a parent id and
 * carry a code that may repeat. Provider subclasses supply querying, row mapping and the
 * insert/update value sets. This base turns single-item calls into collection calls and hands
 * inserts and updates to Table's shared _Insert/_Update. Its direct SQL flags rows deleted by
 * code, finds duplicate live codes, counts live rows, and moves rows whose live parent is gone
 * back to the root (parent 0). GetForbiddenIDs collects a node and all its descendants by walking
 * the tree recursively through Select.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes.Data;
using Renterel.DataLayer;
using MelriNor;
using MelriNor.Data;
using DateTime = System.DateTime;
using Conv = MelriNor.Conversions;

namespace Renterel.DataLayer.Tables
{
	public abstract class RekeningkaartTableBase : AdministratieTable
	{
		public abstract RawTable SelectAllRaw();
		public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
		/// <summary>
		/// Passes a count of 0 on to the count-taking overload; what 0 means as a row limit is up
		/// to the subclass.
		/// </summary>
		public virtual RekeningkaartCollection Select(Query q)
		{
			return this.Select(q, 0);
		}
		public abstract RekeningkaartCollection Select(Query q, int count);

		/// <summary>
		/// Returns the first entity from the one-id selection, or null when nothing matches.
		/// </summary>
		public virtual Rekeningkaart Select(int id, bool deleted)
		{
			RekeningkaartCollection coll = this.Select(new IntCollection(id), deleted);
			if (coll.Count > 0) return coll[0];
			return null;
		}
		public abstract RekeningkaartCollection Select(IntCollection ids, bool deleted);
		public abstract void TruncateTable();
		protected RekeningkaartTableBase(Administratie database) : base(database) { }

		#region Insert/Update Rekeningkaart

		/// <summary>
		/// Converts a DataTable to a Collection of Rekeningkaart Classes, assumes that the row contains all keynames properly
		///  Are used by Insert/Update and Select Methods Internally
		/// </summary>
		/// <param name="dt">DataTable to convert</param>
		/// <returns></returns>
		internal RekeningkaartCollection DataTableToCollection(DataTable dt)
		{
			RekeningkaartCollection Coll = new RekeningkaartCollection();
			foreach (DataRow dr in dt.Rows)
			{
				// Each row goes through the virtual GetEntity(DataRow, BaseEntity), which
				// subclasses override to fill more than the base ID.
				Coll.Add(this.GetEntity(dr, new Rekeningkaart()));
			}
			return Coll;
		}

		/// <summary>
		/// Converts a DataRow to a Rekeningkaart Class, assumes that the row contains all keynames properly
		/// Is used by Insert/Update and Select Methods Internally
		/// </summary>
		/// <param name="dr">DataRow to convert</param>
		/// <returns></returns>
		internal Rekeningkaart GetEntity(DataRow dr)
		{
			Rekeningkaart entity = new Rekeningkaart();
			// The mapping fills the passed instance in place, so its return value is not needed.
			this.GetEntity(dr, entity);
			return entity;
		}
		public TransactionResult Insert(Rekeningkaart item, bool keepCM)
		{
			// _Insert uses the table name to reserve the block of new IDs. Update needs no table
			// name because UpdateCommand builds each statement.
			return this._Insert(item, "rekeningschema", keepCM);
		}
		public virtual TransactionResult Insert(RekeningkaartCollection items, bool keepCM)
		{
			return this._Insert(items, "rekeningschema", keepCM);
		}
		public TransactionResult Update(Rekeningkaart item, bool keepCM)
		{
			return this._Update(item, keepCM);
		}
		public virtual TransactionResult Update(RekeningkaartCollection items, bool keepCM)
		{
			return this._Update(items, keepCM);
		}

		/// <summary>
		/// Subclass hook that returns column-to-value text pairs for an entity; insert tells which
		/// statement the pairs are for.
		/// </summary>
		protected abstract Dictionary<string, string> InsertUpdateValues(Rekeningkaart actualItem, bool insert, bool keepCM);

		#endregion

		/// <summary>
		/// Soft-deletes every live row whose code is in codes and stamps modified with the current
		/// UTC time as an XML date; rows already deleted keep their old modified value. An empty
		/// collection returns before any SQL runs.
		/// </summary>
		public void FlagDelete(B36Collection codes)
		{
			if (codes.Count == 0) return;

			this.Database.ExecuteNonQuerySql(
				"Update [rekeningschema] SET deleted=1, [modified]=" + Renterel.DataLayer.Database.EscapeString(Conv.ToXmlDate(DateTime.UtcNow)) +
				" WHERE code IN (" + codes.Values + ") AND deleted=0;"
			);
		}
		/// <summary>
		/// Returns myId followed by all its descendants; e.g. for a tree 1 → 2 → 3 with myId 1 the
		/// result is 1, 2, 3.
		/// </summary>
		public IntCollection GetForbiddenIDs(int myId, bool deleted)
		{
			IntCollection forbiddenIDs = new IntCollection();
			forbiddenIDs.Add(myId);
			forbiddenIDs.Add(this.GetChildIDs(myId, deleted)); ;
			return forbiddenIDs;
		}
		/// <summary>
		/// Works depth-first: each live child (ParentID equals the item, Deleted 0) is added before
		/// its own children. The deleted flag only affects looking up the starting item, and each
		/// node costs one Select by id plus one child query.
		/// </summary>
		protected IntCollection GetChildIDs(int id, bool deleted)
		{
			IntCollection kinderen = new IntCollection();
			Rekeningkaart item = this.Select(id, deleted);
			if (item != null)
			{
				Query q = new Query();
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, item.ID, ClauseMatchType.Equals));
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
				RekeningkaartCollection rcol = this.Select(q);
				foreach (Rekeningkaart r in rcol)
				{
					kinderen.Add(r.ID);
					kinderen.Add(this.GetChildIDs(r.ID, deleted));
				}
			}
			return kinderen;
		}
		public abstract bool HierarchyPresent();
		public abstract void MoveToParent(int oldParentId, int newParentID);
		public abstract void SetItemParent(int id, int newParentID);
		public B36Collection GetDoubleCodes()
		{
			B36Collection items = new B36Collection();
			// Groups live rows by code and keeps codes that occur more than once; e.g. codes 10,
			// 10, 11 yield just 10.
			DataSet ds = this.Database.ExecuteSql("select count(code) as cc,code from rekeningschema where deleted=0 group by code having count(code)>1;");
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow r in ds.Tables[0].Rows)
					{
						object oCode = r["code"];
						if (oCode != DBNull.Value)
						{
							// The code value is unboxed as long, so the provider must return this
							// column as a 64-bit integer.
							items.Add(new B36((long)oCode));
						}
					}
				}
				ds.Dispose();
			}
			return items;
		}
		public int Count()
		{
			object result = this.Database.ExecuteScalarSql("select count(id) from rekeningschema where deleted=0");
			if (result != null)
			{
				return Convert.ToInt32(result, System.Globalization.CultureInfo.InvariantCulture);
			}
			// -1 signals a null scalar, which keeps it apart from a table with zero live rows.
			return -1;
		}
		public void MoveOrphans()
		{
			// Sets parentid to 0 on live rows whose parent is missing or deleted; root rows
			// (parentid 0) are not touched.
			this.Database.ExecuteNonQuerySql("UPDATE [rekeningschema] SET [parentid]=0 WHERE [parentid]>0 AND [deleted]=0 AND [parentid] NOT IN (SELECT [id] FROM [rekeningschema] where [deleted]=0)");
		}
		public abstract void RebuildRekeningkaartSubRekeningkaartTable();
	}

	/// <summary>
	/// Provider implementations derive from this class; it adds nothing beyond the base.
	/// </summary>
	public abstract class RekeningkaartTable : RekeningkaartTableBase
	{
		protected RekeningkaartTable(Administratie database): base(database) { }
	}
}//end namespace
