using System;
using System.Data;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Business Layer class for AdministratieInfoBase.
	/// </summary>
	public abstract class AdministratieInfoBase : MasterBase
	{
		/// <summary>
		/// The module and item are empty, so the access checks in this class rely on the table name
		/// together with the flag passed to _GetAccess.
		/// </summary>
		protected const string				SecurityModule	= "";
		protected const string				SecurityItem	= "";
		protected const string				SecurityTable	= "administratieinfo";
		protected AdministratieInfoTable	DLTable			;

		/// <summary>
		/// The data layer table is supplied by the caller, and every database access in this class
		/// goes through it.
		/// </summary>
		internal AdministratieInfoBase(Master blRoot, AdministratieInfoTable dlTable) : base(blRoot)
		{ 
			this.DLTable = dlTable;
		}

		/// <summary>
		/// Method to check if an item is a duplicate of another item in the DB.
		/// </summary>
		/// <param name="item">Reference to the item to be checked</param>
		/// <returns>True if the item is a duplicate</returns>
		public abstract bool IsDuplicate(CommonTypes.Entities.AdministratieInfo item);

		/// <summary>
		/// Delegate for AdministratieInfo.AdministratieInfoChanged event.
		/// </summary>
		public delegate void AdministratieInfoChangedHandler(CommonTypes.Data.Action action, AdministratieInfoCollection items);
		/// <summary>
		/// Occurs when a AdministratieInfo entity changes, is added or is removed from the dataset (as a result of deletion).
		/// </summary>
		public event AdministratieInfoChangedHandler AdministratieInfoChanged;
		/// <summary>
		/// Executes the AdministratieInfoChanged event from within this and derivedclasses.
		/// </summary>
		/// <param name="item">The AdministratieInfo entity that has changed</param>
		/// <param name="action">The action that was undertaken</param>
		protected void OnAdministratieInfoChanged(CommonTypes.Data.Action action, CommonTypes.Entities.AdministratieInfo item)
		{
			// Wraps the single item so listeners only ever handle the collection form of the
			// event.
			AdministratieInfoCollection tmp = new AdministratieInfoCollection(); tmp.Add(item); OnAdministratieInfoChanged(action, tmp);
		}
		/// <summary>
		/// Executes the AdministratieInfoChanged event from within this and derivedclasses.
		/// </summary>
		/// <param name="items">Collection of items that have changed</param>
		/// <param name="action">The action that was undertaken</param>
		protected virtual void OnAdministratieInfoChanged(CommonTypes.Data.Action action, AdministratieInfoCollection items)
		{
			// The handler list is checked first, because raising an event that has no subscribers
			// would throw.
			if (this.AdministratieInfoChanged != null)
				this.AdministratieInfoChanged(action, items);
		}

		/// <summary>
		/// Forces a reload of the applicable data by raising the AdministratieInfoChanged event of the BL.
		/// </summary>
		public void Reload()
		{
			// The empty collection with action 0 tells listeners to reload instead of naming a
			// specific change.
			this.OnAdministratieInfoChanged(0, new AdministratieInfoCollection());
		}

		/// <summary>
		/// Event handler that handles DatabaseEvents when they occur.
		/// </summary>
		/// <param name="de">DatabaseEvent</param>
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
		}

		// ################################
		// ## BUSINESSLAYER CODE - START ##
		// ################################

		#region Inmemory

		/// <summary>
		/// Search in the inmemory data for an entity.
		/// </summary>
		/// <param name="id">The ID of the record</param>
		/// <returns>An AdministratieInfo entity (null if the entity is not in the collection)</returns>
		protected virtual CommonTypes.Entities.AdministratieInfo FindInCache(int id)
		{
			// The base class keeps no cache, so every select goes to the data layer unless a
			// derived class overrides this.
			return null;
		}

		#endregion

		#region Selections per object

		/// <summary>
		/// Select the AdministratieInfo entity with the given id.
		/// </summary>
		/// <param name="id">Unique idetifier</param>
		/// <returns>An AdministratieInfo entity</returns>
		internal virtual CommonTypes.Entities.AdministratieInfo _Select(int id)
		{
			CommonTypes.Entities.AdministratieInfo AdministratieInfo = null;
			// Id 0 is treated as "no record" and returns null without touching the cache or the
			// database.
			if (id == 0)
				return AdministratieInfo;

			// Only ids that are not found in the cache go to the data layer. Whatever the data
			// layer returns is cached before PostSelect runs, so PostSelect sees the same instance
			// that later cache hits will return.
			AdministratieInfo = FindInCache(id);
			if (AdministratieInfo == null)
			{
				AdministratieInfo = DLTable.Select(id, false);
				if (AdministratieInfo != null)
				{
					this.AddToCache(AdministratieInfo);
				}
			}

			if (AdministratieInfo != null)
			{
				this.PostSelect(AdministratieInfo);
			}
			return AdministratieInfo;
		}

		/// <summary>
		/// Select the AdministratieInfo entity with the given id.
		/// </summary>
		/// <param name="id">Unique idetifier</param>
		/// <returns>An AdministratieInfo entity</returns>
		internal virtual CommonTypes.Entities.AdministratieInfo _SelectDeleted(int id)
		{
			CommonTypes.Entities.AdministratieInfo AdministratieInfo = null;
			if (id == 0)
				return AdministratieInfo;

			// Deleted records bypass the cache in both directions, so a flagged record is never
			// served from, or stored in, the cache.
			AdministratieInfo = DLTable.Select(id, true);
			if (AdministratieInfo != null)
			{
				this.PostSelect(AdministratieInfo);
			}
			return AdministratieInfo;
		}

		/// <summary>
		/// Select multiple AdministratieInfo entities by their ids.
		/// </summary>
		/// <param name="ids">IntCollection with idetifiers</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		internal virtual AdministratieInfoCollection _Select(IntCollection ids)
		{
			AdministratieInfoCollection AdministratieInfos = new AdministratieInfoCollection();
			// An empty id list returns an empty collection, never null, without a database call.
			if (ids.Count == 0)
				return AdministratieInfos;

			IntCollection DLobjects = new IntCollection();
			foreach (int id in ids)
			{
				CommonTypes.Entities.AdministratieInfo AdministratieInfo = FindInCache(id);
				if (AdministratieInfo != null)
					AdministratieInfos.Add(AdministratieInfo);
				else
					DLobjects.Add(id);
			}
			// All cache misses are fetched in one data layer call instead of one call per id.
			// Cached items come first in the result, followed by the fetched ones, so the order
			// can differ from the order of the ids.
			if (DLobjects.Count > 0)
			{
				AdministratieInfoCollection tmpAIs = DLTable.Select(DLobjects, false);
				this.AddToCache(tmpAIs);
				AdministratieInfos.Add(tmpAIs);
			}

			this.PostSelect(AdministratieInfos);
			return AdministratieInfos;
		}

		/// <summary>
		/// Select multiple AdministratieInfo entities by their ids.
		/// </summary>
		/// <param name="ids">IntCollection with idetifiers</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		internal virtual AdministratieInfoCollection _SelectDeleted(IntCollection ids)
		{
			AdministratieInfoCollection AdministratieInfos = new AdministratieInfoCollection();
			if (ids.Count == 0)
				return AdministratieInfos;
			
			AdministratieInfos = DLTable.Select(ids, true);
			if (AdministratieInfos != null)
			{
				this.PostSelect(AdministratieInfos);
			}
			return AdministratieInfos;
		}

		/// <summary>
		/// Without read rights this returns an empty collection instead of throwing. Callers cannot
		/// tell this apart from a query with no results.
		/// </summary>
		public HierarchicalBaseEntityCollection SelectID(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();
			return this._SelectID(q, 0);
		}
		/// <summary>
		/// A count of 0 is passed through as "no maximum".
		/// </summary>
		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();
			return this._SelectID(q, count);
		}
		/// <summary>
		/// Get ids in a HierarchicalBaseEntityCollection using a query
		/// </summary>
		/// <param name="q">The query</param>
		/// <returns>A filled HierarchicalBaseEntityCollection</returns>
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			HierarchicalBaseEntityCollection AdministratieInfos = DLTable.SelectID(q, count);
			return AdministratieInfos;
		}
		/// <summary>
		/// Select multiple AdministratieInfo entities using a query.
		/// </summary>
		/// <param name="q">Query to use for selection</param>
		/// <param name="count">Maximum number of records to get (Use 0 for no maximum)</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		internal virtual AdministratieInfoCollection _Select(Query q, int count)
		{
			AdministratieInfoCollection AdministratieInfos = DLTable.Select(q, count);
			if (AdministratieInfos != null)
			{
				this.PostSelect(AdministratieInfos);
			}
			return AdministratieInfos;
		}

		/// <summary>
		/// Select multiple AdministratieInfo entities using a query.
		/// </summary>
		/// <param name="q">Query to use for selection</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		internal virtual AdministratieInfoCollection _Select(Query q)
		{
			AdministratieInfoCollection AdministratieInfos = DLTable.Select(q);
			if (AdministratieInfos != null)
			{
				this.PostSelect(AdministratieInfos);
			}
			return AdministratieInfos;
		}

		#endregion

		#region Undelete

		internal virtual void _Undelete(IntCollection ids)
		{
			// The records are restored first, because the normal select only returns records that
			// are not flagged as deleted.
			DLTable.Undelete(ids);
			AdministratieInfoCollection AdministratieInfos = this._Select(ids);
			this.PostUpdate(AdministratieInfos, CommonTypes.Data.Action.Undelete);
		}

		internal virtual void _Undelete(int id)
		{
			DLTable.Undelete(id);
			// If the id is 0 or the record cannot be found, this is null, and a collection built
			// from it is still passed to the hooks.
			CommonTypes.Entities.AdministratieInfo AdministratieInfo = this._Select(id);
			this.PostUpdate(new AdministratieInfoCollection(AdministratieInfo), CommonTypes.Data.Action.Undelete);
		}

		#endregion

		#region Delete

		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			// The entity is read before it is flagged, because once flagged it would no longer be
			// returned by a normal select. This keeps a copy to pass to the hooks and the change
			// event.
			CommonTypes.Entities.AdministratieInfo AdministratieInfo = this._Select(id);
			this.PreUpdate(AdministratieInfo, CommonTypes.Data.Action.Delete);
			DeleteResult DelResult = DLTable.FlagDelete(id, deletedBy);
			this.PostUpdate(new AdministratieInfoCollection(AdministratieInfo), CommonTypes.Data.Action.Delete);
			return DelResult;
		}

		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			// The entities are loaded before flagging, for the same reason as the single-id
			// delete.
			AdministratieInfoCollection AdministratieInfos = this._Select(ids);
			this.PreUpdate(AdministratieInfos, CommonTypes.Data.Action.Delete);
			DeleteResult DelResult = DLTable.FlagDelete(ids, deletedBy);
			this.PostUpdate(AdministratieInfos, CommonTypes.Data.Action.Delete);
			return DelResult;
		}

		/// <summary>
		/// Reversible delete multiple AdministratieInfo entities.
		/// </summary>
		/// <param name="ids">IntCollection with idetifiers</param>
		/// <returns>DeleteResult</returns>
		public virtual DeleteResult Delete(IntCollection ids, CommonTypes.Data.DeletedBy deletedBy)
		{
			// Without delete rights no rows are flagged and the result reports 0 rows affected.
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			return _Delete(ids, deletedBy);
		}

		#endregion

		#region Modifications

		/// <summary>
		/// Insert an AdministratieInfo entity into the database.
		/// </summary>
		/// <param name="item">Reference to the AdministratieInfo entity</param>
		/// <returns>TransactionResult containing # rows affected and resulting new keys</returns>
		internal virtual TransactionResult _Insert(CommonTypes.Entities.AdministratieInfo item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			// A duplicate is rejected before any hook runs, so PreUpdate, the insert and the
			// change event all happen only for a non-duplicate item.
			if (!IsDuplicate(item))
			{
				this.PreUpdate(item, CommonTypes.Data.Action.Insert);
				tr = DLTable.Insert(item, keepCM);

				// The id is read back from the item after the data layer insert, so the data layer
				// is expected to have set the new key on the item itself.
				tr.Id = item.ID;
				this.PostUpdate(new AdministratieInfoCollection(item), CommonTypes.Data.Action.Insert);
			}
			else
				tr.Success = false;
			// SetState runs on every path, including the duplicate path where the result was never
			// filled by the data layer.
			tr.SetState();
			return tr;
		}

		/// <summary>
		/// Insert AdministratieInfo entities into the database.
		/// </summary>
		/// <param name="items">Reference to the AdministratieInfo entities</param>
		/// <returns>TransactionReult containing # rows affected and resulting new keys</returns>
		internal virtual TransactionResult _Insert(AdministratieInfoCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			AdministratieInfoCollection _items = new AdministratieInfoCollection();
			foreach (CommonTypes.Entities.AdministratieInfo item in items)
			{
				// Duplicates are dropped one by one rather than failing the whole batch, so the
				// result can report success while some items were not inserted. For example, three
				// items with one duplicate send two items to the data layer.
				if (!IsDuplicate(item))
					_items.Add(item);
			}
			// When every item is a duplicate, or the collection is empty, nothing reaches the data
			// layer and no change event is raised.
			if (_items.Count == 0)
				tr.Success = false;
			else
			{
				this.PreUpdate(_items, CommonTypes.Data.Action.Insert);
				tr = DLTable.Insert(_items, keepCM);
				this.PostUpdate(_items, CommonTypes.Data.Action.Insert);
			}
			tr.SetState();
			return tr;
		}

		/// <summary>
		/// Update AdministratieInfo entities in the database.
		/// </summary>
		/// <param name="items">Reference to the AdministratieInfo entities</param>
		/// <returns>TransactionReult containing # rows affected</returns>
		internal virtual TransactionResult _Update(AdministratieInfoCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			AdministratieInfoCollection _items = new AdministratieInfoCollection();
			foreach (CommonTypes.Entities.AdministratieInfo item in items)
			{
				if (!IsDuplicate(item))
					_items.Add(item);
			}
			if (_items.Count == 0)
				tr.Success = false;
			else
			{
				this.PreUpdate(_items, CommonTypes.Data.Action.Update);
				tr = DLTable.Update(_items, keepCM);
				// The change event and the per-item post-update hooks receive the collection
				// exactly as it was passed in, whether or not each item passed the duplicate
				// check.
				this.PostUpdate(items, CommonTypes.Data.Action.Update);
			}
			tr.SetState();
			return tr;
		}

		/// <summary>
		/// Update an AdministratieInfo entity in the database.
		/// </summary>
		/// <param name="item">Reference to the AdministratieInfo entity</param>
		/// <returns>TransactionReult containing # rows affected</returns>
		internal virtual TransactionResult _Update(CommonTypes.Entities.AdministratieInfo item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			if (!IsDuplicate(item))
			{
				this.PreUpdate(item, CommonTypes.Data.Action.Update);
				tr = DLTable.Update(item, keepCM);
				
				tr.Id = item.ID;
				this.PostUpdate(new AdministratieInfoCollection(item), CommonTypes.Data.Action.Update);
			}
			else
				tr.Success = false;
			tr.SetState();
			return tr;
		}

		#endregion

		/// <summary>
		/// Each filter field maps to one clause on the matching column. A match type of NA becomes
		/// EXACT, so an unqualified filter value matches only equal values.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{
			switch(name)
			{
				case "id":
				{
					return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "naam":
				{
					return new ClauseCollection(new Clause(ClauseEntity.Naam, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "type":
				{
					return new ClauseCollection(new Clause(ClauseEntity.Type, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "dbnaam":
				{
					return new ClauseCollection(new Clause(ClauseEntity.DBNaam, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "dbserver":
				{
					return new ClauseCollection(new Clause(ClauseEntity.DBServer, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "username":
				{
					return new ClauseCollection(new Clause(ClauseEntity.UserName, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "password":
				{
					return new ClauseCollection(new Clause(ClauseEntity.Password, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "deleted":
				{
					return new ClauseCollection(new Clause(ClauseEntity.Deleted, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
				case "lastfqpath":
				{
					return new ClauseCollection(new Clause(ClauseEntity.LastFQPath, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt)));
				}
			}
			// Any field name that is not listed returns null instead of an empty collection, so
			// the caller has to handle null.
			return null;
		}
		#region Methods to be exposed to the BLuser


		/// <summary>
		/// Select the AdministratieInfo entity with the given id.
		/// </summary>
		/// <param name="id">Unique idetifier</param>
		/// <returns>An AdministratieInfo entity</returns>
		public CommonTypes.Entities.AdministratieInfo SelectDeleted(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;
			return _SelectDeleted(id);
		}

		/// <summary>
		/// Select the AdministratieInfo entity with the given id.
		/// </summary>
		/// <param name="id">Unique idetifier</param>
		/// <returns>An AdministratieInfo entity</returns>
		public virtual CommonTypes.Entities.AdministratieInfo Select(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;
			return _Select(id);
		}

		/// <summary>
		/// Select multiple AdministratieInfo entities by their ids.
		/// </summary>
		/// <param name="ids">IntCollection with idetifiers</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		public AdministratieInfoCollection Select(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new AdministratieInfoCollection();
			return _Select(ids);
		}

		/// <summary>
		/// Select multiple AdministratieInfo entities by their ids.
		/// </summary>
		/// <param name="ids">IntCollection with idetifiers</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		public virtual AdministratieInfoCollection SelectDeleted(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new AdministratieInfoCollection();
			return _SelectDeleted(ids);
		}

		/// <summary>
		/// Select multiple AdministratieInfo entities using a query.
		/// </summary>
		/// <param name="q">Query to use for selection</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		public virtual AdministratieInfoCollection Select(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new AdministratieInfoCollection();
			return _Select(q);
		}

		/// <summary>
		/// Select multiple AdministratieInfo entities using a query.
		/// </summary>
		/// <param name="q">Query to use for selection</param>
		/// <param name="count">Maximum number of records to get (Use 0 for no maximum)</param>
		/// <returns>An AdministratieInfoCollection of AdministratieInfo entities</returns>
		public virtual AdministratieInfoCollection Select(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new AdministratieInfoCollection();
			return _Select(q, count);
		}

		/// <summary>
		/// Non-reversible delete an AdministratieInfo entity.
		/// </summary>
		/// <param name="id">Unique idetifier</param>
		public DeleteResult Purge(int id)
		{
			// A purge removes the rows permanently, with no PreUpdate, no PostUpdate and no change
			// event, so cached copies and listeners are not told about it.
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			// Acutal delete
			return DLTable.Purge(id);
		}

		/// <summary>
		/// Non-reversible delete multiple AdministratieInfo entities.
		/// </summary>
		/// <param name="ids">IntCollection with idetifiers</param>
		public DeleteResult Purge(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			// Acutal delete
			return DLTable.Purge(ids);
		}

		/// <summary>
		/// Reversible delete an AdministratieInfo entity.
		/// </summary>
		/// <param name="id">Unique idetifier</param>
		/// <returns>DeleteResult</returns>
		public virtual DeleteResult Delete(int id, CommonTypes.Data.DeletedBy deletedBy)
		{
			// Access is checked here, because the internal delete checks no rights of its own.
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			// Acutal delete
			return _Delete(id, deletedBy);
		}

		/// <summary>
		/// Insert an AdministratieInfo entity into the database.
		/// </summary>
		/// <param name="item">Reference to the AdministratieInfo entity</param>
		/// <returns>TransactionResult containing # rows affected and resulting new keys</returns>
		public TransactionResult Insert(CommonTypes.Entities.AdministratieInfo item)
		{
			// The public overload always passes keepCM as false. Only derived classes can choose
			// another value through the protected overload.
			return Insert(item, false);
		}
		/// <summary>
		/// Insert an AdministratieInfo entity into the database.
		/// </summary>
		/// <param name="item">Reference to the AdministratieInfo entity</param>
		/// <returns>TransactionResult containing # rows affected and resulting new keys</returns>
		protected TransactionResult Insert(CommonTypes.Entities.AdministratieInfo item, bool keepCM)
		{
			// Without create rights this returns a failed result with zero rows, and the duplicate
			// check is never run.
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			return _Insert(item, keepCM);
		}
		/// <summary>
		/// Insert AdministratieInfo entities into the database.
		/// </summary>
		/// <param name="items">Reference to the AdministratieInfo entities</param>
		/// <returns>TransactionReult containing # rows affected and resulting new keys</returns>
		public TransactionResult Insert(AdministratieInfoCollection items)
		{
			return Insert(items, false);
		}
		/// <summary>
		/// Insert AdministratieInfo entities into the database.
		/// </summary>
		/// <param name="items">Reference to the AdministratieInfo entities</param>
		/// <returns>TransactionReult containing # rows affected and resulting new keys</returns>
		public TransactionResult Insert(AdministratieInfoCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			return _Insert(items, keepCM);
		}

		/// <summary>
		/// Update an AdministratieInfo entity in the database.
		/// </summary>
		/// <param name="item">Reference to the AdministratieInfo entity</param>
		/// <returns>TransactionReult containing # rows affected</returns>
		public TransactionResult Update(CommonTypes.Entities.AdministratieInfo item)
		{
			return Update(item, false);
		}
		/// <summary>
		/// Update an AdministratieInfo entity in the database.
		/// </summary>
		/// <param name="item">Reference to the AdministratieInfo entity</param>
		/// <returns>TransactionReult containing # rows affected</returns>
		public TransactionResult Update(CommonTypes.Entities.AdministratieInfo item, bool keepCM)
		{
			// Updates need write rights ("w"), which are checked separately from create rights
			// ("c").
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			return _Update(item, keepCM);
		}
		/// <summary>
		/// Update AdministratieInfo entities in the database.
		/// </summary>
		/// <param name="items">Reference to the AdministratieInfo entities</param>
		/// <returns>TransactionReult containing # rows affected</returns>
		public TransactionResult Update(AdministratieInfoCollection items)
		{
			return Update(items, false);
		}
		/// <summary>
		/// Update AdministratieInfo entities in the database.
		/// </summary>
		/// <param name="items">Reference to the AdministratieInfo entities</param>
		/// <returns>TransactionReult containing # rows affected</returns>
		public TransactionResult Update(AdministratieInfoCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			return _Update(items, keepCM);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Create an empty AdministratieInfo entity
		/// </summary>
		/// <returns>An initialized AdministratieInfo entity</returns>
		public virtual CommonTypes.Entities.AdministratieInfo CreateEmptyItem()
		{
			return new CommonTypes.Entities.AdministratieInfo();
		}

		/// <summary>
		/// Add an item to the cache maintained by the BusinessLayer.
		/// </summary>
		/// <param name="item">The AdministratieInfo entity to add</param>
		internal virtual void AddToCache(CommonTypes.Entities.AdministratieInfo item)
		{
		}

		/// <summary>
		/// Add an item to the cache maintained by the BusinessLayer.
		/// </summary>
		/// <param name="items">The AdministratieInfoCollection with items to add</param>
		internal virtual void AddToCache(AdministratieInfoCollection items)
		{
			// Each item goes through the single-item overload, so a derived class only needs to
			// override that one to change caching.
			foreach (CommonTypes.Entities.AdministratieInfo item in items)
				this.AddToCache(item);
		}

		/// <summary>
		/// Perform actions after the select of the item.
		/// </summary>
		/// <param name="items">Reference to the items selected.</param>
		internal virtual void PostSelect(AdministratieInfoCollection items)
		{
			foreach (CommonTypes.Entities.AdministratieInfo item in items)
				this.PostSelect(item);
		}

		/// <summary>
		/// Perform actions after the select of the item.
		/// </summary>
		/// <param name="item">Reference to the item selected.</param>
		internal virtual void PostSelect(CommonTypes.Entities.AdministratieInfo item)
		{
		}

		/// <summary>
		/// Perform actions before an update of an item
		/// </summary>
		/// <param name="item">Reference to the item selected.</param>
		internal virtual void PreUpdate(CommonTypes.Entities.AdministratieInfo item, CommonTypes.Data.Action action)
		{
		}

		/// <summary>
		/// Perform actions before an update of an item
		/// </summary>
		/// <param name="items">Reference to the items selected.</param>
		internal virtual void PreUpdate(AdministratieInfoCollection items, CommonTypes.Data.Action action)
		{
			foreach (CommonTypes.Entities.AdministratieInfo item in items)
				this.PreUpdate(item, action);
		}

		/// <summary>
		/// Perform actions after an update of an item
		/// </summary>
		/// <param name="action">Action peformed on the record</param>
		internal void PostUpdate(CommonTypes.Data.Action action)
		{
			// Notifies listeners with an empty collection, for changes that cannot be tied to
			// specific items.
			this.PostUpdate(new AdministratieInfoCollection(), action);
		}
		/// <summary>
		/// Perform actions after an update of an item
		/// </summary>
		/// <param name="items">Reference to the items selected.</param>
		/// <param name="action">Action peformed on the record</param>
		internal virtual void PostUpdate(AdministratieInfoCollection items, CommonTypes.Data.Action action)
		{
			// The per-item hooks run before listeners are notified, so the item state is final by
			// the time the event fires.
			foreach (CommonTypes.Entities.AdministratieInfo item in items)
				this.PostUpdate(item, action);
			this.OnAdministratieInfoChanged(action, items);
		}

		/// <summary>
		/// Perform actions after an update of an item
		/// </summary>
		/// <param name="item">Reference to the item selected.</param>
		/// <param name="action">Action peformed on the record</param>
		internal virtual void PostUpdate(CommonTypes.Entities.AdministratieInfo item, CommonTypes.Data.Action action)
		{
		}

		/// <summary>
		/// Method that is called once (post-constructor). Can be used to init stuff.
		/// </summary>
		public virtual void Init()
		{
		}

		internal virtual void SetValue(CommonTypes.Entities.AdministratieInfo item, string key, object value, string valuta)
		{
			// Keys that are not listed, including "id", are ignored, so SetValue never changes an
			// item's id.
			switch (key)
			{
				case "naam":
				{	
					if (value != null)
						item.Naam = value.ToString();
					else
						item.Naam = null;
					break;
				}
				case "type":
				{	
					// An int is cast straight to the enum. Any other value is converted from its
					// string form. Null resets the type to 0.
					if (value != null)
						if (value is int)
							item.Type = (CommonTypes.DatabaseType)value;
						else
							item.Type = (CommonTypes.DatabaseType)MelriNor.Conversions.StringToInt(value.ToString());
					else
						item.Type = 0;
					break;
				}
				case "dbnaam":
				{	
					if (value != null)
						item.DBNaam = value.ToString();
					else
						item.DBNaam = null;
					break;
				}
				case "dbserver":
				{	
					if (value != null)
						item.DBServer = value.ToString();
					else
						item.DBServer = null;
					break;
				}
				case "username":
				{	
					if (value != null)
						item.UserName = value.ToString();
					else
						item.UserName = null;
					break;
				}
				case "password":
				{	
					if (value != null)
						item.Password = value.ToString();
					else
						item.Password = null;
					break;
				}
				case "deleted":
				{	
					// The same int-or-string conversion is used here as for the type field. Null
					// becomes 0.
					if (value != null)
						if (value is int)
							item.Deleted = (int)value;
						else
							item.Deleted = MelriNor.Conversions.StringToInt(value.ToString());
					else
						item.Deleted = 0;
					break;
				}
				case "lastfqpath":
				{	
					if (value != null)
						item.LastFQPath = value.ToString();
					else
						item.LastFQPath = null;
					break;
				}
			}
		}
		#endregion
		
		// ##############################
		// ## BUSINESSLAYER CODE - END ##
		// ##############################
	}
}
