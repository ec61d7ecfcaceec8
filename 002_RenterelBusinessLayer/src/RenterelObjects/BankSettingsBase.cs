using System;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor.Xml;
using MelriNor.Data;
using Conversions = MelriNor.Conversions;
using Renterel.DataLayer.Tables;
using Action = CommonTypes.Data.Action;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public abstract class BankSettingsBase : AdministratieBase
	{
		/// <summary>
		/// SecurityModule and SecurityItem are the same for every access check in this class, and
		/// only the rights letter changes: "r" for read, "c" for create, "w" for write and "d" for
		/// delete.
		/// </summary>
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "banksettings";
		protected BankSettingsTable DLTable;
		internal BankSettingsBase(Administratie blRoot, BankSettingsTable dlTable) : base(blRoot)
		{
			DLTable = dlTable;
		}
		public event BankSettingsChangedHandler BankSettingsChanged;
		//delegate for changed event
		public delegate void BankSettingsChangedHandler(Action action, BankSettingsCollection items);
		//raise BankSettings changed event
		protected void OnBankSettingsChanged(Action action, CommonTypes.Entities.BankSettings item)
		{
			// A single item is wrapped in a collection so listeners only ever receive a
			// collection.
			BankSettingsCollection col = new BankSettingsCollection();
			col.Add(item);
			OnBankSettingsChanged(action, col);
		}

		protected virtual void OnBankSettingsChanged(Action action, BankSettingsCollection items)
		{
			// The null check covers the case where no handler is subscribed. Raising the event
			// without one would throw.
			if (BankSettingsChanged != null)
			{
				BankSettingsChanged(action, items);
			}
		}

		#region Reload

		public void Reload()
		{
			// Action.Reload with an empty collection tells listeners to refresh everything rather
			// than specific items.
			OnBankSettingsChanged(Action.Reload, new BankSettingsCollection());
		}

		#endregion

		//only implemented in items that implement a datatable cache
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de) { }

		#region SelectXXX
		//item will be added to cache for reuse
		protected virtual CommonTypes.Entities.BankSettings FindInCache(int id) { return null; }
		/// <summary>
		/// Id 0 is treated as "no item" and returns null without touching the cache or the table. A
		/// cache hit skips the table read, and PostSelect runs on every returned item, cached or
		/// fresh.
		/// </summary>
		internal virtual CommonTypes.Entities.BankSettings _Select(int id)
		{
			CommonTypes.Entities.BankSettings item = null;
			if (id == 0) return item;
			item = FindInCache(id);
			if (item == null)
			{
				item = DLTable.Select(id, false);
				if (item != null) AddToCache(item);
			}
			if (item != null)
			{
				PostSelect(item);
			}
			return item;
		}
		/// <summary>
		/// Deleted rows are read straight from the table with the deleted flag and are never looked
		/// up in or added to the cache, so a flagged row cannot be served later by the cached
		/// select.
		/// </summary>
		internal virtual CommonTypes.Entities.BankSettings _SelectDeleted(int id)
		{
			CommonTypes.Entities.BankSettings item = null;
			if (id == 0) return item;
			item = DLTable.Select(id, true);
			if (item != null)
			{
				PostSelect(item);
			}
			return item;
		}
		/// <summary>
		/// Cached items come first in the result, followed by the table rows, so the result order
		/// need not match the order of ids. An empty id list returns an empty collection without a
		/// table call.
		/// </summary>
		internal virtual BankSettingsCollection _Select(IntCollection ids)
		{
			BankSettingsCollection coll = new BankSettingsCollection();
			if (ids.Count == 0) return coll;
			//check cache for cached items and remove them from ids
			IntCollection newIds = new IntCollection();
			foreach (int item in ids)
			{
				CommonTypes.Entities.BankSettings cachedItem = FindInCache(item);
				if (cachedItem != null)
				{
					coll.Add(cachedItem);
				}
				else
				{
					newIds.Add(item);
				}
			}
			//select items not found in cache from database
			if(newIds.Count > 0)
			{
				BankSettingsCollection newItems = DLTable.Select(newIds, false);
				AddToCache(newItems);
				coll.Add(newItems);				 
			}
			// PostSelect runs on cached and freshly read items alike. A cached item therefore gets
			// post-processed again on every select.
			PostSelect(coll);
			return coll;
		}
		internal virtual BankSettingsCollection _SelectDeleted(IntCollection ids)
		{
			BankSettingsCollection coll = new BankSettingsCollection();
			if (ids.Count == 0) return coll;
			coll = DLTable.Select(ids, true);
			if (coll != null) PostSelect(coll);
			return coll;
		}
		public HierarchicalBaseEntityCollection SelectID(Query q)
		{
			// When access is denied, an empty collection is returned rather than null, so callers
			// can iterate without a null check. The single-item selects return null instead.
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return new HierarchicalBaseEntityCollection();
			return _SelectID(q, 0);
		}
		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return new HierarchicalBaseEntityCollection();
			return _SelectID(q, count);
		}
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return DLTable.SelectID(q, count);
		}
		internal virtual BankSettingsCollection _Select(Query q, int count)
		{
			BankSettingsCollection coll = DLTable.Select(q, count);
			if (coll != null) PostSelect(coll);
			return coll;
		}
		internal virtual BankSettingsCollection _Select(Query q)
		{
			BankSettingsCollection coll = DLTable.Select(q);
			if (coll != null) PostSelect(coll);
			return coll;
		}
		#endregion
		//This function should be called when implementing a function that needs an undelete action
		#region UnDeleteXXX

		internal virtual void _Undelete(IntCollection ids)
		{
			//call the undelete function
			DLTable.Undelete(ids);
			//reselect the undeleted items
			BankSettingsCollection items = _Select(ids);
			//raise application events
			PostUpdate(items, Action.Undelete);
		}

		internal virtual void _Undelete(int id)
		{
			DLTable.Undelete(id);
			// The item is re-selected after the undelete so PostUpdate and the event receive the
			// restored state.
			CommonTypes.Entities.BankSettings item = _Select(id);
			PostUpdate(new BankSettingsCollection(item), Action.Undelete);
		}
		#endregion
		//This function should be called when implementing the delete function
		#region DeleteXXX

		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			// The item is read before the delete flag is set, because after FlagDelete the normal
			// select may no longer return it. If the id is unknown, item is null, and a collection
			// is still built from it for PostUpdate.
			CommonTypes.Entities.BankSettings item = _Select(id);
			PreUpdate(item, Action.Delete);
			DeleteResult dr = DLTable.FlagDelete(id, deletedBy);
			PostUpdate(new BankSettingsCollection(item), Action.Delete);
			return dr;
		}

		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			// The items are selected before flagging so the change event can carry the rows being
			// deleted.
			BankSettingsCollection items = _Select(ids);
			PreUpdate(items, Action.Delete);
			DeleteResult dr = DLTable.FlagDelete(ids, deletedBy);
			PostUpdate(items, Action.Delete);
			return dr;
		}
		//Access check for delete function
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "d"))
				return new DeleteResult(0);
			return _Delete(ids, deletedBy);
		}
		#endregion

		#region InsertXXX
		//only implementation of insert not including access check is included here
		//access check is included in the user access insert functions
		//internal insert function +1 child item
		internal virtual TransactionResult _Insert(CommonTypes.Entities.BankSettings item, bool keepCM)
		{
			// When the item is a duplicate, nothing is written, no hooks run, and no event is
			// raised. Success is set to false before SetState derives the final state.
			TransactionResult tr = new TransactionResult();
			if (!IsDuplicate(item))
			{
				PreUpdate(item, Action.Insert);
				tr = DLTable.Insert(item, keepCM);
				// The id is read from the item after the table insert, which is where the new ID
				// becomes known. It is not read from the result returned by the table.
				tr.Id = item.ID;
				PostUpdate(new BankSettingsCollection(item), Action.Insert);
			}
			else
			{
				tr.Success = false;
			}
			tr.SetState();
			return tr;
		}
		internal virtual TransactionResult _Insert(BankSettingsCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			BankSettingsCollection col = new BankSettingsCollection();
			// check for duplicates and get rid of them
			foreach (CommonTypes.Entities.BankSettings q in items)
			{
				if (!IsDuplicate(q))
				{
					col.Add(q);
				}
			}
			// If every item is a duplicate, nothing is written and no event is raised. When only
			// some items are duplicates, the rest are still inserted and the duplicates are
			// dropped without any notice.
			if (col.Count == 0)
			{
				tr.Success = false;
			}
			else
			{
				PreUpdate(col, Action.Insert);
				// Unlike the single-item insert, tr.Id is not set here.
				tr = DLTable.Insert(col, keepCM);
				PostUpdate(col, Action.Insert);
			}
			tr.SetState();
			return tr;
		}
		

		#endregion

		#region UpdateXXX
		//only implementation of update is included, not including access check
		//access check is included in the user access functions
		//internal update function +1 child item
		internal virtual TransactionResult _Update(BankSettingsCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			BankSettingsCollection col = new BankSettingsCollection();
			// check for duplicates and get rid of them
			foreach (CommonTypes.Entities.BankSettings q in items)
			{
				if (!IsDuplicate(q))
				{
					col.Add(q);
				}
			}
			if (col.Count == 0)
			{
				tr.Success = false;
			}
			else
			{
				PreUpdate(col, Action.Update);
				tr = DLTable.Update(col, keepCM);
				// The change event is raised with the filtered items only, the same set that
				// PreUpdate saw and that was written.
				PostUpdate(col, Action.Update);
			}
			tr.SetState();
			return tr;
		}
		internal virtual TransactionResult _Update(CommonTypes.Entities.BankSettings item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			if (!IsDuplicate(item))
			{
				PreUpdate(item, Action.Update);
				tr = DLTable.Update(item, keepCM);
				tr.Id = item.ID;
				PostUpdate(new BankSettingsCollection(item), Action.Update);
			}
			else
			{
				tr.Success = false;
			}
			tr.SetState();
			return tr;
		}
		#endregion


		/// <summary>
		/// Each filter name maps to one clause entity. When no match type is given, an exact match
		/// is used. An unknown name returns null, so the caller has to handle a filter it does not
		/// recognise.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{
			//add additional cases for every filter clause below
			switch (name)
			{
				case "id":
					return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), (cmt==ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "name":
					return new ClauseCollection(new Clause(ClauseEntity.Name, new StringCollection(value), (cmt==ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "filetype":
					return new ClauseCollection(new Clause(ClauseEntity.FileType, new StringCollection(value), (cmt==ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "rek":
					return new ClauseCollection(new Clause(ClauseEntity.Rek, new StringCollection(value), (cmt==ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "last":
					return new ClauseCollection(new Clause(ClauseEntity.Last, new StringCollection(value), (cmt==ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "filename":
					return new ClauseCollection(new Clause(ClauseEntity.FileName, new StringCollection(value), (cmt==ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "volgnr":
					return new ClauseCollection(new Clause(ClauseEntity.Volgnr, new StringCollection(value), (cmt==ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
			}
			return null;
		}
		
		#region user access functions BankSettings
		
		public CommonTypes.Entities.BankSettings SelectDeleted(int id)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return null;
			return _SelectDeleted(id);
		}
		public virtual CommonTypes.Entities.BankSettings Select(int id)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return null;
			return _Select(id);
		}
		public BankSettingsCollection Select(IntCollection ids)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return new BankSettingsCollection();
			return _Select(ids);
		}
		public virtual BankSettingsCollection SelectDeleted(IntCollection ids)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return new BankSettingsCollection();
			return _SelectDeleted(ids);
		}
		public virtual BankSettingsCollection Select(Query q)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return new BankSettingsCollection();
			return _Select(q);
		}	
		public virtual BankSettingsCollection Select(Query q, int count)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "r"))
				return new BankSettingsCollection();
			return _Select(q, count);
		}

		/// <summary>
		/// Purge calls the table directly and skips the select, PreUpdate, PostUpdate and the
		/// change event, so listeners get no notice and the cache is not touched here.
		/// </summary>
		public DeleteResult Purge(int id)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "d"))
				return new DeleteResult(0);
			return DLTable.Purge(id);
		}

		public DeleteResult Purge(IntCollection ids)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "d"))
				return new DeleteResult(0);
			return DLTable.Purge(ids);
		}

		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "d"))
				return new DeleteResult(0);
			return _Delete(id, deletedBy);
		}
		#endregion
		
		#region user access insert functions BankSettings
		//insert functions are split into two groups
		//insert functions that remove cms from the bankSettings parameter:
		//	TransactionResult Insert(BankSettings)
		//	TransactionResult Insert(BankSettingsCollection)
		//insert functions that leave the cms in the bankSettings parameter:
		//	TransactionResult Insert(BankSettings, bool)
		//	TransactionResult Insert(BankSettingsCollection, bool)
		//which one to use depends on the nature of the method that calls the insert function

		#region insert functions that remove cms from the bankSettings parameter

		public TransactionResult Insert(CommonTypes.Entities.BankSettings item)
		{
			// Passing false removes the cms from the item, as the region comment above describes.
			return Insert(item, false);
		}

		protected TransactionResult Insert(CommonTypes.Entities.BankSettings item, bool keepCM)
		{
			// On denied access, the result is unsuccessful, with zero counts and a zero duration.
			// Duplicate checks and hooks do not run.
			if(!_GetAccess(SecurityModule,SecurityItem,true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			return _Insert(item, keepCM);
		}

		public TransactionResult Insert(BankSettingsCollection items)
		{
			return Insert(items, false);
		}

		public TransactionResult Insert(BankSettingsCollection items, bool keepCM)
		{
			if(!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			return _Insert(items, keepCM);
		}
		#endregion
		#endregion
		
		#region user access update functions  BankSettings
		//update functions are split into two groups
		//update functions that remove cms from the bankSettings parameter:
		//	TransactionResult Update(BankSettings)
		//	TransactionResult Update(BankSettingsCollection)
		//update functions that leave the cms in the bankSettings parameter:
		//	TransactionResult Update(BankSettings, bool)
		//	TransactionResult Update(BankSettingsCollection, bool)
		//which one to use depends on the nature of the method that calls the update function

		#region update functions that remove cms
		public TransactionResult Update(CommonTypes.Entities.BankSettings item)
		{
			return Update(item, false);
		}
		public TransactionResult Update(CommonTypes.Entities.BankSettings item, bool keepCM)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			return _Update(item, keepCM);
		}
		public TransactionResult Update(BankSettingsCollection items)
		{
			return Update(items, false);
		}
		public TransactionResult Update(BankSettingsCollection items, bool keepCM)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			return _Update(items, keepCM);
		}
		#endregion

		#endregion

		public abstract bool IsDuplicate(CommonTypes.Entities.BankSettings item);

		#region CreateEmptyBankSettings

		public virtual CommonTypes.Entities.BankSettings CreateEmptyItem()
		{
			return new CommonTypes.Entities.BankSettings();
		}
		#endregion

		#region ObjectCache HELPERS
		//Helpers that are called in _Select, _Insert, _Update and _Delete to cache
		//or remove objects from the cache
		internal virtual void AddToCache(CommonTypes.Entities.BankSettings item) { }
		/// <summary>
		/// This forwards each item to the single-item overload, so an override of that overload
		/// alone applies to both paths.
		/// </summary>
		internal virtual void AddToCache(BankSettingsCollection items)
		{
			foreach (CommonTypes.Entities.BankSettings item in items)
			{
				AddToCache(item);
			}
		}
		#endregion

		#region PostProcessing HELPERS

		internal virtual void PostSelect(BankSettingsCollection items)
		{
			//post processing on each item
			foreach (CommonTypes.Entities.BankSettings item in items)
			{
				PostSelect(item);
			}
		}

		internal virtual void PostSelect(CommonTypes.Entities.BankSettings item)
		{
		}

		internal virtual void PreUpdate(CommonTypes.Entities.BankSettings item, Action action) { }
		internal virtual void PreUpdate(BankSettingsCollection items, Action action)
		{
			//pre-processing on each item
			foreach (CommonTypes.Entities.BankSettings item in items)
			{
				PreUpdate(item, action);
			}
		}

		internal void PostUpdate(Action action)
		{
			//raise application events - they can be handled globaly by other forms
			PostUpdate(new BankSettingsCollection(), action);
		}
		internal virtual void PostUpdate(BankSettingsCollection items, Action action)
		{
			//raise application events - they can be handled globaly by other forms
			//each item
			foreach (CommonTypes.Entities.BankSettings item in items)
			{
				PostUpdate(item, action);
			}
			// The event is raised once for the whole batch after the per-item hooks have run. It
			// fires even when the collection is empty.
			OnBankSettingsChanged(action, items);
		}
		internal virtual void PostUpdate(CommonTypes.Entities.BankSettings item, Action action) { }
		#endregion

		//initialise objects after they have been constructed - also used to set application defaults
		public virtual void Init()
		{
			// to be overridden by implementing object, after the object has been created in code.
		}

		/// <summary>
		/// An unknown key is ignored without a message. For "rek" and "last", null becomes an empty
		/// document with the matching root element rather than null.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.BankSettings item, string key, object value, string valuta)
		{
			switch (key)
			{
				case "name":
					if (value == null) item.Name = null;
					else item.Name = value.ToString();
					break;
				case "filetype":
					if (value == null) item.FileType = null;
					else item.FileType = value.ToString();
					break;
				case "rek":
					if (value == null) item.Rek = new Document("<rek />");
					else if (value is Document) item.Rek = (Document)value;
					else item.Rek = new Document(value.ToString());
					break;
				case "last":
					if (value == null) item.Last = new Document("<last />");
					else if (value is Document) item.Last = (Document)value;
					else item.Last = new Document(value.ToString());
					break;
				case "filename":
					if (value == null) item.FileName = null;
					else item.FileName = value.ToString();
					break;
				case "volgnr":
					// Null becomes 0. A non-int value is parsed from its string form with
					// Conversions.StringToInt.
					if (value == null) item.Volgnr = 0;
					else if (value is int) item.Volgnr = (int)value;
					else item.Volgnr = Conversions.StringToInt(value.ToString());
					break;
			}
		}
	}	
}
