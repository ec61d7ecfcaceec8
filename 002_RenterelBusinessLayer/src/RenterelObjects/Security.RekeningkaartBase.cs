/*
 * Business-layer access to account chart (Rekeningkaart) entities stored in a RekeningkaartTable.
 * Public methods check access through _GetAccess and then call the underscore methods. Those
 * methods call DLTable and run overridable hooks: FindInCache and AddToCache around reads,
 * PostSelect after reads, and PreUpdate and PostUpdate around writes. PostUpdate records an event
 * on Administratie and raises RekeningkaartChanged. HandleDBEvent turns incoming database events
 * into the same changed event. SetValue and ProcessFilterValue map lowercase field keys to entity
 * properties and query clauses.
 */
using System;
using MelriNor.Data;
using MelriNor.Xml;
using System.Data;

using Collection = CommonTypes.Entities.RekeningkaartCollection;
using Entity = CommonTypes.Entities.Rekeningkaart;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using CommonTypes.Data;
using CommonTypes.Entities;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Derived classes must implement IsDuplicate, and they can override the empty hooks to add
	/// caching or per-item processing.
	/// </summary>
	public abstract class RekeningkaartBase: AdministratieBase
	{
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "rekeningschema";
		/// <summary>
		/// The data-layer table behind every select, write, undelete and purge in this class,
		/// assigned once by the constructor.
		/// </summary>
		protected RekeningkaartTable DLTable;

		#region Constructor

		internal RekeningkaartBase( Administratie blRoot, RekeningkaartTable dlTable ) : base( blRoot ) { DLTable = dlTable; }

		#endregion
		#region Events and Eventhandling
		/// <summary>
		/// Subscribers always receive a collection: one item for single writes, several for
		/// batches, and an empty one for Reload.
		/// </summary>
		public delegate void RekeningkaartChangedHandler(CommonTypes.Data.Action action, Collection items);
		public event RekeningkaartChangedHandler RekeningkaartChanged;
		/// <summary>
		/// Wraps a single entity in a one-element collection, so the virtual collection overload is
		/// the only place the event is raised.
		/// </summary>
		protected void OnRekeningkaartChanged( CommonTypes.Data.Action action, Entity item )
		{
			Collection items = new Collection();
			items.Add(item);
			OnRekeningkaartChanged(action, items);
		}
		protected virtual void OnRekeningkaartChanged( CommonTypes.Data.Action action, Collection items )
		{
			// Nothing is raised while Administratie.DisableInternalEvents is true or when no
			// handler is attached.
			if ( !Administratie.DisableInternalEvents ) if ( RekeningkaartChanged != null ) RekeningkaartChanged(action, items);
		}
		/// <summary>
		/// Reload all data
		/// </summary>
		public void Reload() { OnRekeningkaartChanged( CommonTypes.Data.Action.Reload, new Collection() ); }
		/// <summary>
		/// Function to process database events
		/// </summary>
		/// <param name="de">Database Event</param>
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
			// Stays none when the event code gives no recognised action, and then the switch
			// returns without raising anything.
			CommonTypes.Data.Action action = CommonTypes.Data.Action.none;
			// The code is split on underscores and part [1] is translated. For example, a code
			// built by PostUpdate as "rekeningkaart_" + TranslateAction(action) yields that action
			// text as part [1].
			string[] actionparts = de.EventCode.Split("_".ToCharArray());
			if (actionparts.Length > 0) action = TranslateAction(actionparts[1]);
			switch (action)
			{
				case (CommonTypes.Data.Action.Insert):
				case (CommonTypes.Data.Action.Update): 
				case (CommonTypes.Data.Action.Undelete): 
					// Inserted, updated and undeleted ids are read again through _Select, so
					// subscribers get the current rows and the PostSelect processing.
					IntCollection ids = new IntCollection(de.EventData);
					OnRekeningkaartChanged( action, _Select(ids) );
					break;
				case (CommonTypes.Data.Action.Delete): 
					// Deleted rows are not read back; the collection is built directly from the
					// ids in EventData.
					IntCollection deletedIds = new IntCollection(de.EventData);
					OnRekeningkaartChanged( action, new Collection(deletedIds) );
					break;
				case CommonTypes.Data.Action.none:
				default:
					return;
			}
		}
		#endregion
		
		#region CacheObjects methods
		/// <summary>
		/// The base cache always misses, so every _Select goes to DLTable; an override is needed
		/// together with AddToCache for caching to take effect.
		/// </summary>
		protected virtual Entity FindInCache(int id)
		{ 
			return null;
			}
		#endregion
		
		#region Internal methods (without security)
		/// <summary>
		/// Select an Rekeningkaart with the specified ID.
		/// </summary>
		/// <param name="id">Rekeningkaart ID</param>
		/// <returns>Selected Entity</returns>
		internal virtual Entity _Select(int id)
		{
			// An id of 0 returns null immediately, without touching the cache or the database.
			Entity item = null;
			if (id == 0) return item;
			item = FindInCache(id);
			if (item == null)
			{
				// Passes false, whereas _SelectDeleted passes true; only rows found here are added
				// to the cache.
				item = DLTable.Select(id, false);
				if (item != null) this.AddToCache(item);
			}
			if (item != null) PostSelect(item);
			return item;
		}
		/// <summary>
		/// Reads with the deleted flag set to true and skips the cache in both directions, so these
		/// rows never enter it.
		/// </summary>
		internal virtual Entity _SelectDeleted(int id)
		{
			Entity item = null;
			if (id == 0) return item;
			item = DLTable.Select(id, true);
			if (item != null) PostSelect(item);
			return item;
		}
		/// <summary>
		/// Select Rekeningkaarts with the specifies ID's.
		/// </summary>
		/// <param name="ids">Rekeningkaart ID's</param>
		/// <returns>Selected Collection</returns>
		internal virtual Collection _Select(IntCollection ids)
		{
			// An empty id list returns an empty collection without a database call.
			Collection items = new Collection();
			if (ids.Count == 0) return items;
			IntCollection dbids = new IntCollection();
			// Splits the ids into cache hits and misses. Hits are added during the loop and
			// database rows after it, so with ids {5,7,9} and only 7 cached, 7 is added first.
			foreach (int id in ids)
			{
				Entity ent = FindInCache(id);
				if (ent != null) items.Add(ent);
				else dbids.Add(id);
			}
			if (dbids.Count > 0) 
			{
				// All misses are fetched in one DLTable call and then cached before being
				// appended.
				Collection dbitems = DLTable.Select(dbids, false);
				this.AddToCache(dbitems);
				items.Add(dbitems);
			}
			// PostSelect runs over every returned item, including the ones taken from the cache.
			PostSelect(items);
			return items;
		}
		internal virtual Collection _SelectDeleted(IntCollection ids)
		{
			Collection items = new Collection();
			if (ids.Count == 0) return items;
			// The empty collection is replaced by whatever DLTable returns, hence the null check
			// before PostSelect.
			items = DLTable.Select(ids, true);
			if (items != null) PostSelect(items);
			return items;
		}
		/// <summary>
		/// Select Rekeningkaart ID's from the specified Query.
		/// </summary>
		/// <param name="q">Query for which to select ID's</param>
		/// <returns>Selected ID's</returns>
		public CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q)
		{
			// A denied read returns an empty collection rather than null; this overload passes a
			// count of 0 to DLTable.SelectID.
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return new CommonTypes.Entities.HierarchicalBaseEntityCollection();
			return _SelectID(q, 0);
		}
		public CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return new CommonTypes.Entities.HierarchicalBaseEntityCollection();
			return _SelectID(q, count);
		}
		internal CommonTypes.Entities.HierarchicalBaseEntityCollection _SelectID(CommonTypes.Clauses.Query q, int count)
		{	
			// Runs no access check and no PostSelect; it returns DLTable's id result directly.
			return DLTable.SelectID(q, count);
		}

		/// <summary>
		/// Select Rekeningkaarts from the specified Query.
		/// </summary>
		/// <param name="q">Query for which to select items</param>
		/// <returns>Selected Collection</returns>
		internal virtual Collection _Select(CommonTypes.Clauses.Query q, int count)
		{
			// Unlike the id-based overloads, query selects bypass the cache entirely.
			Collection items = DLTable.Select(q, count);
			if (items != null) PostSelect(items);
			return items;
		}
		internal virtual Collection _Select(CommonTypes.Clauses.Query q)
		{
			Collection items = DLTable.Select(q);
			if (items != null) PostSelect(items);
			return items;
		}
		/// <summary>
		/// Undelete Rekeningkaart with the specified id.
		/// </summary>
		/// <param name="id">Rekeningkaart ID</param>
		internal virtual void _Undelete(IntCollection ids)
		{
			// The rows are undeleted first and then read back with the normal _Select, so
			// PostUpdate receives the restored entities.
			DLTable.Undelete(ids);
			Collection items = _Select(ids);
			PostUpdate(items, CommonTypes.Data.Action.Undelete);
		}
		internal virtual void _Undelete(int id)
		{
			DLTable.Undelete(id);
			Entity item = _Select(id);
			PostUpdate(new Collection(item), CommonTypes.Data.Action.Undelete);
		}

		internal virtual CommonTypes.Data.DeleteResult _Delete(int id, CommonTypes.Data.DeletedBy deletedBy)
		{
			// The entity is read before FlagDelete, so PreUpdate and PostUpdate both receive it;
			// the DeleteResult is returned as DLTable produced it.
			Entity item = _Select(id);
			PreUpdate(item, CommonTypes.Data.Action.Delete);
			CommonTypes.Data.DeleteResult dr = DLTable.FlagDelete(id, deletedBy);
			PostUpdate(new Collection(item), CommonTypes.Data.Action.Delete);
			return dr;
		}
		internal virtual CommonTypes.Data.DeleteResult _Delete(IntCollection ids, CommonTypes.Data.DeletedBy deletedBy)
		{
			// Same order for a batch: select, PreUpdate on every item, flag-delete all ids, then a
			// single PostUpdate for the whole collection.
			Collection items = _Select(ids);
			PreUpdate(items, CommonTypes.Data.Action.Delete);
			CommonTypes.Data.DeleteResult dr = DLTable.FlagDelete(ids, deletedBy);
			PostUpdate(items, CommonTypes.Data.Action.Delete);
			return dr;
		}
		public virtual CommonTypes.Data.DeleteResult Delete(IntCollection ids, CommonTypes.Data.DeletedBy deletedBy)
		{
			// A denied delete returns a DeleteResult built with 0, and nothing is selected or
			// flagged.
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d")) return new CommonTypes.Data.DeleteResult(0);
			return _Delete(ids, deletedBy);
		}

		internal virtual CommonTypes.Data.TransactionResult _Insert(Entity item, bool keepCM)
		{
			CommonTypes.Data.TransactionResult tr = new CommonTypes.Data.TransactionResult();
			// A duplicate is not written: no hooks run, no event is raised, and only Success is
			// set to false.
			if (!IsDuplicate(item)) 
			{
				PreUpdate(item, CommonTypes.Data.Action.Insert);
				tr = DLTable.Insert(item, keepCM);
				// The result's Id is copied from item.ID after DLTable.Insert returns.
				tr.Id = item.ID;
				PostUpdate(new Collection(item), CommonTypes.Data.Action.Insert);
			}
			else tr.Success = false;
			// SetState runs on both the success and the duplicate path, so the result is always
			// finalised.
			tr.SetState();
			return tr;
		}
		internal virtual CommonTypes.Data.TransactionResult _Insert(Collection items, bool keepCM)
		{
			CommonTypes.Data.TransactionResult tr = new CommonTypes.Data.TransactionResult();
			Collection nondups = new Collection();
			// Duplicates are dropped without notice. With three items of which one is a duplicate,
			// two are written and the result comes from DLTable; Success is false only when every
			// item is a duplicate.
			foreach (Entity item in items) if (!IsDuplicate(item)) nondups.Add(item);
			if (nondups.Count == 0) tr.Success = false;
			else
			{
				PreUpdate(nondups, CommonTypes.Data.Action.Insert);
				// Unlike the single-item overload, no Id is copied into the batch result.
				tr = DLTable.Insert(nondups, keepCM);
				PostUpdate(nondups, CommonTypes.Data.Action.Insert);
			}
			tr.SetState();
			return tr;
		}

		internal virtual CommonTypes.Data.TransactionResult _Update(Collection items, bool keepCM)
		{
			CommonTypes.Data.TransactionResult tr = new CommonTypes.Data.TransactionResult();
			Collection nondups = new Collection();
			// The same duplicate filter as for inserts, driven by the derived class's IsDuplicate.
			foreach (Entity item in items) if (!IsDuplicate(item)) nondups.Add(item);
			if (nondups.Count == 0) tr.Success = false;
			else
			{
				PreUpdate(nondups, CommonTypes.Data.Action.Update);
				tr = DLTable.Update(nondups, keepCM);
				// PostUpdate receives only the non-duplicates that were written.
				PostUpdate(nondups, CommonTypes.Data.Action.Update);
			}
			tr.SetState();
			return tr;
		}
		internal virtual CommonTypes.Data.TransactionResult _Update(Entity item, bool keepCM)
		{
			CommonTypes.Data.TransactionResult tr = new CommonTypes.Data.TransactionResult();
			if (!IsDuplicate(item)) 
			{
				PreUpdate(item, CommonTypes.Data.Action.Update);
				tr = DLTable.Update(item, keepCM);
				tr.Id = item.ID;
				PostUpdate(new Collection(item), CommonTypes.Data.Action.Update);
			}
			else tr.Success = false;
			tr.SetState();
			return tr;
		}
		/// <summary>
		/// Called before every insert and update, for each item, to decide whether it is written at
		/// all.
		/// </summary>
		public abstract bool IsDuplicate(CommonTypes.Entities.Rekeningkaart item);
		protected override CommonTypes.Clauses.ClauseCollection ProcessFilterValue(string name, string value, CommonTypes.Clauses.ClauseMatchType cmt, Node filterNode)
		{
			// Filter names are matched in lowercase. Each known name becomes a one-clause
			// collection on the corresponding ClauseEntity, and a match type of None becomes
			// Contains.
			switch (name)
			{
				case "id":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.ID, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "code":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Code, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "description":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Description, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "type":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.RekType, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "subtype":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.SubType, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "btwcode":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.BTWCode, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "defaultdesc":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.DefaultDesc, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "balansvw":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.BalansVW, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "parentid":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.ParentID, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "deleted":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Deleted, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "defaulttgr":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.DefaultTgr, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
				case "extra":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Extra, new StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None? CommonTypes.Clauses.ClauseMatchType.Contains : cmt));
			}
			// An unrecognised filter name yields null rather than an empty clause collection.
			return null;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Denied single reads return null and denied collection reads return an empty collection;
		/// every read passes "r" to _GetAccess.
		/// </summary>
		public Entity SelectDeleted(int id) { if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return null; return _SelectDeleted(id); }
		public virtual Entity Select(int id) { if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return null; return _Select(id); }
		public Collection Select(IntCollection ids) { if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return new Collection(); return _Select(ids); }
		public virtual Collection SelectDeleted(IntCollection ids) { if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return new Collection(); return _SelectDeleted(ids); }
		public virtual Collection Select(CommonTypes.Clauses.Query q) { if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return new Collection(); return _Select(q); }
		public virtual Collection Select(CommonTypes.Clauses.Query q, int count) { if (!_GetAccess(SecurityModule, SecurityItem, true, "r")) return new Collection();return _Select(q, count); }

		/// <summary>
		/// Purge goes straight to DLTable and skips PreUpdate, PostUpdate, the Administratie event
		/// and RekeningkaartChanged, unlike Delete.
		/// </summary>
		public CommonTypes.Data.DeleteResult Purge(int id) { if (!_GetAccess(SecurityModule, SecurityItem, true, "d")) return new CommonTypes.Data.DeleteResult(0);return DLTable.Purge(id); }
		public CommonTypes.Data.DeleteResult Purge(IntCollection ids) { if (!_GetAccess(SecurityModule, SecurityItem, true, "d")) return new CommonTypes.Data.DeleteResult(0);return DLTable.Purge(ids); }
		public virtual CommonTypes.Data.DeleteResult Delete(int id, CommonTypes.Data.DeletedBy deletedBy) { if (!_GetAccess(SecurityModule, SecurityItem, true, "d")) return new CommonTypes.Data.DeleteResult(0);return _Delete(id, deletedBy); }

		public CommonTypes.Data.TransactionResult Insert(Entity item) { return Insert(item, false); }
		/// <summary>
		/// Denied inserts pass "c" to _GetAccess and get a TransactionResult built with false, two
		/// zeros and a zero TimeSpan; the one-argument overloads use keepCM false.
		/// </summary>
		protected CommonTypes.Data.TransactionResult Insert(Entity item, bool keepCM) { if (!_GetAccess(SecurityModule, SecurityItem, true, "c")) return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0L)); return _Insert(item, keepCM); }
		public CommonTypes.Data.TransactionResult Insert(Collection items) { return Insert(items, false); }
		public CommonTypes.Data.TransactionResult Insert(Collection items, bool keepCM) { if (!_GetAccess(SecurityModule, SecurityItem, true, "c")) return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0L)); return _Insert(items, keepCM); }

		public CommonTypes.Data.TransactionResult Update(Entity item) { return Update(item, false); }

		/// <summary>
		/// Updates pass "w" to _GetAccess and return the same kind of denied result as inserts.
		/// </summary>
		public CommonTypes.Data.TransactionResult Update(Entity item, bool keepCM) { if (!_GetAccess(SecurityModule, SecurityItem, true, "w")) return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0L)); return _Update(item, keepCM); }
		public CommonTypes.Data.TransactionResult Update(Collection items) { return Update(items, false); }
		public CommonTypes.Data.TransactionResult Update(Collection items, bool keepCM) { if (!_GetAccess(SecurityModule, SecurityItem, true, "w")) return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0L)); return _Update(items, keepCM); }

		/// <summary>
		/// Only constructs a new entity; nothing is stored or cached.
		/// </summary>
		public virtual CommonTypes.Entities.Rekeningkaart CreateEmptyItem() { return new CommonTypes.Entities.Rekeningkaart(); }
		#endregion

		#region Process methods
		/// <summary>
		/// Empty hook; the collection overload below forwards each entity to it.
		/// </summary>
		internal virtual void AddToCache(Entity item)
		{
		}

		internal virtual void AddToCache(Collection items)
		{
			foreach (Entity item in items) AddToCache(item);
		}

		/// <summary>
		/// Runs the per-item hook for each entity; the base per-item hook does nothing.
		/// </summary>
		internal virtual void PostSelect(Collection items)
		{
			foreach (Entity item in items) PostSelect(item);
		}
		internal virtual void PostSelect(Entity item)
		{
		}

		internal virtual void PreUpdate(Entity item, CommonTypes.Data.Action action)
		{
		}
		/// <summary>
		/// Forwards to the per-item hook for each entity, in collection order, before the database
		/// write.
		/// </summary>
		internal virtual void PreUpdate(Collection items, CommonTypes.Data.Action action)
		{
			foreach (Entity item in items) PreUpdate(item, action);
		}

		internal void PostUpdate(CommonTypes.Data.Action action)
		{
			// Used when there are no specific items; it still records the Administratie event and
			// raises RekeningkaartChanged with an empty collection.
			PostUpdate(new Collection(), action);
		}

		internal virtual void PostUpdate(Collection items, CommonTypes.Data.Action action)
		{
			// The per-item hooks run first. Then the event is recorded with the "rekeningkaart_"
			// prefix and the joined ids, in the format HandleDBEvent splits on underscores, and
			// finally the changed event is raised.
			foreach (Entity item in items) PostUpdate(item, action);
			this.Administratie.AddEvent("rekeningkaart_" + TranslateAction(action), items.IDs.ToString());
			OnRekeningkaartChanged(action, items);
		}
		internal virtual void PostUpdate(Entity item, CommonTypes.Data.Action action)
		{
		}


        #endregion

        #region Init static object
        /// <summary>
		/// Init must be called, just after the BL object is loaded by Administratie.
		/// e.g. Administratie administratie = new Administratie(); administratie.Init();
		/// </summary>
		public virtual void Init() { }
		#endregion

		#region Static methods to convert Value to Entity
		/// <summary>
		/// A null value resets the field to 0, null, B36(0) or an empty "&lt;extra /&gt;" document.
		/// Ints and, for the B36 fields, Int64 values are used directly, and anything else goes
		/// through its string form; for example "12" for "type" becomes StringToInt("12") cast to
		/// RekeningkaartType. Unknown keys change nothing.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1800:DoNotCastUnnecessarily")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal virtual void SetValue(Entity item, string key, object value, string valuta)
		{
			switch(key)
			{

				case "code":
					if (value == null) item.Code = new CommonTypes.Entities.B36(0); else if (value is int) item.Code = new CommonTypes.Entities.B36((int)value); else if (value is Int64) item.Code = new CommonTypes.Entities.B36((Int64)value);
					else item.Code = new CommonTypes.Entities.B36( value.ToString());
					break;

				case "description":
					if (value == null) item.Description = null;else item.Description= value.ToString();
					break;

				case "type":
					if (value == null) item.Type = (CommonTypes.RekeningkaartType)0;else if (value is int) item.Type = (CommonTypes.RekeningkaartType)(int)value;
					else item.Type = (CommonTypes.RekeningkaartType)MelriNor.Conversions.StringToInt( value.ToString());
					break;

				case "subtype":
					if (value == null) item.SubType = (CommonTypes.RekeningkaartSubtype)0;else if (value is int) item.SubType = (CommonTypes.RekeningkaartSubtype)(int)value;
					else item.SubType = (CommonTypes.RekeningkaartSubtype)MelriNor.Conversions.StringToInt( value.ToString());
					break;

				case "btwcode":
					if (value == null) item.BTWCode = new CommonTypes.Entities.B36(0); else if (value is int) item.BTWCode = new CommonTypes.Entities.B36((int)value); else if (value is Int64) item.BTWCode = new CommonTypes.Entities.B36((Int64)value);
					else item.BTWCode = new CommonTypes.Entities.B36( value.ToString());
					break;

				case "defaultdesc":
					if (value == null) item.DefaultDesc = null;else item.DefaultDesc= value.ToString();
					break;

				case "balansvw":
					if (value == null) item.BalansVW = (CommonTypes.BalansVW)0;else if (value is int) item.BalansVW = (CommonTypes.BalansVW)(int)value;
					else item.BalansVW = (CommonTypes.BalansVW)MelriNor.Conversions.StringToInt( value.ToString());
					break;

				case "parentid":
					if (value == null) item.ParentID = 0;else if (value is int) item.ParentID = (int)value;
					else item.ParentID = MelriNor.Conversions.StringToInt( value.ToString());
					break;

				case "deleted":
					if (value == null) item.Deleted= 0; else if (value is int) item.Deleted= (int)value;
					else item.Deleted= MelriNor.Conversions.StringToInt( value.ToString());
					break;

				case "defaulttgr":
					if (value == null) item.DefaultTgr = new CommonTypes.Entities.B36(0); else if (value is int) item.DefaultTgr = new CommonTypes.Entities.B36((int)value); else if (value is Int64) item.DefaultTgr = new CommonTypes.Entities.B36((Int64)value);
					else item.DefaultTgr = new CommonTypes.Entities.B36( value.ToString());
					break;

				case "extra":
					if (value == null) item.Extra = new Document("<extra />"); else if (value is Document) item.Extra = (Document)value;
					else item.Extra = new Document(value.ToString());
					break;

			}
		}
		#endregion
	}
}
