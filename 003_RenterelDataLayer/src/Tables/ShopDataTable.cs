/*
 * Handles access to the ShopData table, whose rows tie a cboid within a named table to a status, a
 * newcboid and a debcode. ShopDataTableBase follows the pattern of the other entity table bases:
 * provider subclasses supply selection and mapping, single items wrap collection calls, and
 * inserts and updates go to Table's _Insert/_Update. ShopDataTable adds direct SQL to look up rows
 * by cboid and table, list and count rows by status, set a row's status and newcboid, hard-delete
 * a row, and move debcode values across. Most list-taking queries return an empty result without
 * querying when the list is empty; Count drops the status filter instead.
 */
using System;
using System.Data;
using System.Collections.Generic;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using Renterel.DataLayer;
using MelriNor.Data;
using MelriNor;
using Conv = MelriNor.Conversions;

namespace Renterel.DataLayer.Tables
{
	public abstract class ShopDataTableBase : AdministratieTable
	{
		public abstract RawTable SelectAllRaw();
		public abstract HierarchicalBaseEntityCollection SelectID(Query q, int count);
		public virtual ShopDataCollection Select(Query q)
		{
			return this.Select(q, 0);
		}
		public abstract ShopDataCollection Select(Query q, int count);

		public virtual ShopData Select(int id, bool deleted)
		{
			ShopDataCollection coll = this.Select(new IntCollection(id), deleted);
			if (coll.Count > 0) return coll[0];
			return null;
		}
		public abstract ShopDataCollection Select(IntCollection ids, bool deleted);
		public abstract void TruncateTable();
		protected ShopDataTableBase(Administratie database) : base(database) { }

		#region Insert/Update ShopData

		/// <summary>
		/// Converts a DataTable to a Collection of ShopData Classes, assumes that the row contains all keynames properly
		///  Are used by Insert/Update and Select Methods Internally
		/// </summary>
		/// <param name="dt">DataTable to convert</param>
		/// <returns></returns>
		internal ShopDataCollection DataTableToCollection(DataTable dt)
		{
			ShopDataCollection Coll = new ShopDataCollection();
			foreach (DataRow dr in dt.Rows)
			{
				// Rows are mapped through the overridable GetEntity, so the fields filled depend
				// on the columns the row carries.
				Coll.Add(this.GetEntity(dr, new ShopData()));
			}
			return Coll;
		}

		/// <summary>
		/// Converts a DataRow to a ShopData Class, assumes that the row contains all keynames properly
		/// Is used by Insert/Update and Select Methods Internally
		/// </summary>
		/// <param name="dr">DataRow to convert</param>
		/// <returns></returns>
		internal ShopData GetEntity(DataRow dr)
		{
			ShopData entity = new ShopData();
			this.GetEntity(dr, entity);
			return entity;
		}
		public TransactionResult Insert(ShopData item, bool keepCM)
		{
			// "ShopData" is the table name _Insert uses to reserve consecutive IDs for the new
			// rows.
			return this._Insert(item, "ShopData", keepCM);
		}
		public virtual TransactionResult Insert(ShopDataCollection items, bool keepCM)
		{
			return this._Insert(items, "ShopData", keepCM);
		}
		public TransactionResult Update(ShopData item, bool keepCM)
		{
			return this._Update(item, keepCM);
		}
		public virtual TransactionResult Update(ShopDataCollection items, bool keepCM)
		{
			return this._Update(items, keepCM);
		}

		protected abstract Dictionary<string, string> InsertUpdateValues(ShopData actualItem, bool insert, bool keepCM);

		#endregion
	}

	public abstract class ShopDataTable: ShopDataTableBase
	{
		protected ShopDataTable(Administratie database): base(database) { }

		/// <summary>
		/// Maps each requested id to its trimmed debcode and gives ids with no row "", so every
		/// input id appears once; e.g. ids 4 and 7 with only 4 stored give {4: its code, 7: ""}.
		/// </summary>
		public Dictionary<int, string> SelectDebUpdates(IntCollection sdIds)
		{
			Dictionary<int, string> debUpdates = new Dictionary<int, string>();
			DataSet ds = this.Database.ExecuteSql("Select id,debcode from shopdata where id in (" + sdIds + ")");
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow r in ds.Tables[0].Rows)
					{
						// Rows with a null id are skipped; a null debcode becomes "" because
						// DBNull converts to an empty string.
						if(r[0] != DBNull.Value) debUpdates.Add(Convert.ToInt32(r[0]), r[1].ToString().Trim());
					}
				}
				ds.Dispose();
			}
			foreach (int id in sdIds)
			{
				if (!debUpdates.ContainsKey(id)) debUpdates.Add(id, "");
			}
			return debUpdates;
		}
		public void Delete(string cboid, string table)
		{
			// Removes every row matching both cboid and table outright rather than flagging it.
			this.Database.ExecuteNonQuerySql("DELETE FROM [ShopData] WHERE [cboid]=" + Renterel.DataLayer.Database.EscapeString(cboid) + " AND [table]=" + Renterel.DataLayer.Database.EscapeString(table));
		}
		/// <summary>
		/// Returns full rows of the given table whose status is in statuses, oldest date first.
		/// </summary>
		public ShopDataCollection xSelect(string table, IntCollection statuses)
		{
			ShopDataCollection coll = new ShopDataCollection();
			if (statuses.Count == 0) return coll;
			DataSet ds = this.Database.ExecuteSql("SELECT * FROM [ShopData] WHERE [table]=" + Renterel.DataLayer.Database.EscapeString(table) + " AND [Status] IN (" + statuses + ") ORDER BY [date] ASC");
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow r in ds.Tables[0].Rows)
					{
						coll.Add(GetEntity(r));
					}
				}
				ds.Dispose();
			}
			return coll;
		}
		public ShopDataCollection SelectBoidByStatus(string table, IntCollection statuses)
		{
			ShopDataCollection coll = new ShopDataCollection();
			if (statuses.Count == 0) return coll;
			// Only id, cboid, newcboid and status are read, ordered by id, so the entities hold
			// just what those columns supply.
			DataSet ds = this.Database.ExecuteSql("SELECT id,cboid,newcboid,status FROM [ShopData] WHERE [table]=" + Renterel.DataLayer.Database.EscapeString(table) + " AND [Status] IN (" + statuses + ") ORDER BY id");
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow r in ds.Tables[0].Rows)
					{
						coll.Add(GetEntity(r));
					}
				}
				ds.Dispose();
			}
			return coll;
		}
		public ShopDataCollection SelectMinimalExisting(StringCollection cboids)
		{
			ShopDataCollection coll = new ShopDataCollection();
			if (cboids.Count == 0) return coll;
			// The cboid list goes through EscapeString's collection form to build the IN list;
			// results come back ordered by cboid, holding only id, cboid and table.
			DataSet ds = this.Database.ExecuteSql("SELECT id,cboid,[table] FROM [ShopData] WHERE [cboid] IN (" + Renterel.DataLayer.Database.EscapeString(cboids) + ") ORDER BY cboid");
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow r in ds.Tables[0].Rows)
					{
						coll.Add(GetEntity(r));
					}
				}
				ds.Dispose();
			}
			return coll;
		}
		/// <summary>
		/// Returns the first row matching table and cboid, or null; every match is mapped, but no
		/// ORDER BY decides which one comes first.
		/// </summary>
		public ShopData Select(string cboid, string table)
		{
			ShopDataCollection coll = new ShopDataCollection();
			DataSet ds = this.Database.ExecuteSql("SELECT * FROM [ShopData] WHERE [table]=" + Renterel.DataLayer.Database.EscapeString(table) + " AND [cboid]=" + Renterel.DataLayer.Database.EscapeString(cboid));
			if (ds != null)
			{
				if (ds.Tables.Count > 0)
				{
					foreach (DataRow r in ds.Tables[0].Rows)
					{
						coll.Add(GetEntity(r));
					}
				}
				ds.Dispose();
			}
			if (coll.Count > 0) return coll[0];
			return null;
		}
		/// <summary>
		/// An empty status list counts every row of the table rather than none; a null scalar gives
		/// 0.
		/// </summary>
		public int Count(string table, IntCollection statuses)
		{
			string query = "SELECT COUNT(ID) FROM [ShopData] WHERE [table]=" + Renterel.DataLayer.Database.EscapeString(table) + " ";
			if (statuses.Count > 0)
			{
				query += " AND [Status] IN (" + statuses + ")";
			}
			object result = this.Database.ExecuteScalarSql(query);
			if (result != null)
			{
				return Convert.ToInt32(result);
			}
			return 0;
		}
		/// <summary>
		/// newcboid is written only when newID is non-empty, so passing "" changes the status and
		/// keeps any earlier newcboid; a null newID throws on Length.
		/// </summary>
		public void SetStatus(int id, int status, string newID)
		{
			string sql = "UPDATE [ShopData] SET [status]=" + status.ToString();
			if (newID.Length > 0)
			{
				sql += ",[newcboid]=" + Renterel.DataLayer.Database.EscapeString(newID);
			}
			sql += " WHERE [id]=" + id.ToString();
			this.Database.ExecuteNonQuerySql(sql);
		}
		/// <summary>
		/// Equal codes skip the statement. Otherwise only rows of the given table with status 0
		/// move to the new debcode, and rows with other statuses keep the old one.
		/// </summary>
		public void UpdateOrderDebCode(string oldDebCode, string newDebCode, string table)
		{
			if (oldDebCode != newDebCode)
			{
				this.Database.ExecuteNonQuerySql("UPDATE [ShopData] SET [debcode]=" + Renterel.DataLayer.Database.EscapeString(newDebCode) + " WHERE [debcode]=" + Renterel.DataLayer.Database.EscapeString(oldDebCode) + " AND [table]=" + Renterel.DataLayer.Database.EscapeString(table) + " AND [status]=0");
			}
		}
	}
}//end namespace
