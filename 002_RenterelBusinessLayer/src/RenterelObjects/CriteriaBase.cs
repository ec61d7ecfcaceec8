using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using Renterel.DataLayer.Tables;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Action = CommonTypes.Data.Action;

namespace Renterel.BusinessLayer.RenterelObjects
{
    public abstract class CriteriaBase : AdministratieBase
    {
	    
		#region -------------------------- Properties -------------------------
		// The underlying datalayer.table object
		protected CriteriaTable DLTable; 

		// The security settings
		protected const string	SecurityModule = "";
		protected const string	SecurityItem = "";
		protected const string	SecurityTable = "Criteria";
		#endregion
		
		#region -------------------------- Constructors -----------------------
		
		/// <summary>Default Constructor</summary>
		/// <param name="blRoot">a reference to the business layer object.</param>
		/// <param name="dlTable">a reference to the datalayer object.</param>
		internal CriteriaBase(Administratie blRoot, CriteriaTable dlTable) : base(blRoot) 
		{
			this.DLTable = dlTable;
		}
		#endregion
		
		#region -------------------------- Events -----------------------------
		public delegate void CriteriaChangedHandler(Action action, CriteriaCollection items);
		public event CriteriaChangedHandler CriteriaChanged;
		
		/// <summary>Called when a <b>Criteria</b> item has changed (when item is added/updated/deleted).</summary>
		/// <param name="action">The action that caused this event to raise.</param>
		/// <param name="item">The item that raised this event.</param>
		protected void OnCriteriaChanged(Action action, CommonTypes.Entities.Criteria item) 
		{
			// A single item is wrapped in a collection so that handlers always receive a
			// CriteriaCollection.
			CriteriaCollection items = new CriteriaCollection();
			items.Add(item);
			OnCriteriaChanged(action, items);
		}
		
		/// <summary>Called when a <b>Criteria</b> item has changed (when item is added/updated/deleted).</summary>
		/// <param name="action">The action that caused this event to raise.</param>
		/// <param name="items">The items that raised this event.</param>
		protected virtual void OnCriteriaChanged(Action action, CriteriaCollection items) 
		{
			// With no subscribers the change is dropped and nothing is raised.
			if (this.CriteriaChanged != null) {
				this.CriteriaChanged(action, items);
			}
		}

		/// <summary>Called when the complete <b>Criteria</b> collection has to be reloaded from the database.</summary>
		public void Reload() {
			// An empty collection with Reload tells handlers to reload everything rather than
			// apply changes to single items.
			this.OnCriteriaChanged(Action.Reload, new CriteriaCollection());
		}
		
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de) 
		{
		}
				
		#endregion
				
		#region -------------------------- Extra Members -------------------
		/// <summary>Checks whether the item is a duplicate by the current unique key(s).</summary>
		public abstract bool IsDuplicate(CommonTypes.Entities.Criteria item);	// abstract, different implementation per used constraints
		
		/// <summary>Finds this object in the cache.</summary>
		/// <param name="id">the id of this object.</param>
		/// <returns>Null if not found. A reference to the object if found.</returns>
		/// Note: this method should not be used directly
		protected virtual CommonTypes.Entities.Criteria FindInCache(int id) {
			return null;
		}



		/// <summary>Selects a single object.</summary>
		/// <param name="id">the id to identify the object.</param>
		/// <returns>The Criteria object if the ID exists, otherwise null.</returns>
		/// <remarks>Use this method when you only need minimal checks, use the public method if more checks are required (i.e. Secure this object if not allowed to see it.)</remarks>
		internal virtual CommonTypes.Entities.Criteria _Select(int id) {
			CommonTypes.Entities.Criteria item = null;
			// An id of 0 returns null without touching the cache or the database.
			if (id == 0) {
				return item;
			}
			// retrieve from cache if it's in the cache.
			item = this.FindInCache(id);
			// In this base class FindInCache always returns null, so every lookup goes to the
			// database unless a subclass overrides the cache hooks.
			if (item == null) {
				// otherwise retrieve from the database
				item = this.DLTable.Select(id, false);
				if (item != null) { 
					// and add it to the cache if stuff is found
					this.AddToCache(item);
				}
			}
			// and then do something if the items are retrieved. (like linking this object with the parent(s))
			if (item != null) {
				this.PostSelect(item);
			}
			return item;
		}
		
		/// <summary>Selects a single deleted object.</summary>
		/// <param name="id">the id to identify the object.</param>
		/// <returns>The Criteria object if the ID exists, otherwise null.</returns>
		/// <remarks>Use this method when you only need minimal checks, use the public method if more checks are required (i.e. Secure this object if not allowed to see it.)</remarks>
		internal virtual CommonTypes.Entities.Criteria _SelectDeleted(int id) {
			CommonTypes.Entities.Criteria item = null;
			if (id == 0) {
				return item;
			}
			// retrieve from the database.
			item = this.DLTable.Select(id, true);
			if (item != null) {
				// and then do something if the items are retrieved. (like linking this object with the parent(s))
				this.PostSelect(item);
			}
			return item;
		}

		/// <summary>Selects a collection of objects.</summary>
		/// <param name="ids">the ids to identify the objects.</param>
		/// <returns>A collection of Criteria objects.</returns>
		/// <remarks>Use this method when you only need minimal checks, use the public method if more checks are required (i.e. Secure this object if not allowed to see it.)</remarks>
		internal virtual CriteriaCollection _Select(IntCollection ids) {
			CriteriaCollection items = new CriteriaCollection();
			// An empty id list returns an empty collection without touching the cache or the
			// database.
			if (ids.Count == 0) {
				return items;
			}
			// first fetch the ids from the cache, add to items and remove from ids
			IntCollection remainingIds = new IntCollection();		// via this method we'll find all the items that are not yet in the cache.
			foreach (int id in ids) {
				CommonTypes.Entities.Criteria item = this.FindInCache(id);
				if (item != null) {
					items.Add(item);
				} else {
					remainingIds.Add(id);
				}
			}
			if (remainingIds.Count > 0) {
				// Only the ids missing from the cache go to the database. The fetched rows are
				// cached before PostSelect, which then runs over cached and fetched items alike.
				CriteriaCollection dbItems = this.DLTable.Select(remainingIds, false);
				this.AddToCache(dbItems);
				items.Add(dbItems);
			}
			// Ids that were found neither in the cache nor in the database are left out, so the
			// result can hold fewer items than ids.
			this.PostSelect(items);		//all done, go events
			return items;
		}
		
		/// <summary>Selects a collection of deleted objects.</summary>
		/// <param name="ids">the ids to identify the objects.</param>
		/// <returns>A collection of Criteria objects.</returns>
		/// <remarks>Use this method when you only need minimal checks, use the public method if more checks are required (i.e. Secure this object if not allowed to see it.)</remarks>
		internal virtual CriteriaCollection _SelectDeleted(IntCollection ids) {
			CriteriaCollection items = new CriteriaCollection();
			if (ids.Count == 0) {
				return items;
			}
			// retrieve from the database.
			items = this.DLTable.Select(ids, true);
			if (items != null) {
				// and then do something if the items are retrieved. (like linking this object with the parent(s))
				this.PostSelect(items);
			}
			return items;
		}
		
		public HierarchicalBaseEntityCollection SelectID(Query q) {
			// Read access is checked with the same empty module and item constants as every other
			// public method; only the action letter differs (r, c, w, d).
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return new HierarchicalBaseEntityCollection();
			}
			return _SelectID(q, 0);
		}
		public HierarchicalBaseEntityCollection SelectID(Query q, int count) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return new HierarchicalBaseEntityCollection();
			}
			return _SelectID(q, count);
		}
		
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count) {
			// Gives no access check and no PostSelect; it returns only what DLTable.SelectID
			// returns. The public overloads pass a count of 0 when none is given.
			return DLTable.SelectID(q, count);
		}
		
		internal virtual CriteriaCollection _Select(Query q, int count) {
			CriteriaCollection items = this.DLTable.Select(q, count);
			if (items != null) {
				// and then do something if the items are retrieved. (like linking this object with the parent(s))
				this.PostSelect(items);
			}
			return items;
		}
		internal virtual CriteriaCollection _Select(Query q) {
			CriteriaCollection items = this.DLTable.Select(q);
			if (items != null) {
				// and then do something if the items are retrieved. (like linking this object with the parent(s))
				this.PostSelect(items);
			}
			return items;
		}
		
		internal virtual void _Undelete(IntCollection ids) {
			this.DLTable.Undelete(ids);
			// The select runs after Undelete so the restored rows can be read and cached. It also
			// runs PostSelect on them before PostUpdate raises the Undelete event.
			CriteriaCollection items = this._Select(ids);	//events ingebouwd
			this.PostUpdate(items, Action.Undelete);
		}
		internal virtual void _Undelete(int id) {
			this.DLTable.Undelete(id);
			CommonTypes.Entities.Criteria item = this._Select(id);	//events ingebouwd
			this.PostUpdate(new CriteriaCollection(item), Action.Undelete);
		}
		
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy) {
			// The item is loaded before the flag is set, because once flagged, the normal select
			// no longer finds it.
			CommonTypes.Entities.Criteria item = this._Select(id);
			this.PreUpdate(item, Action.Delete);
			DeleteResult result = this.DLTable.FlagDelete(id, deletedBy);
			// If no live item had this id, this collection is built from a null item and the
			// PostUpdate loop receives that null.
			this.PostUpdate(new CriteriaCollection(item), Action.Delete);
			return result;
		}

		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy) {
			CriteriaCollection items = this._Select(ids);
			this.PreUpdate(items, Action.Delete);
			DeleteResult result = this.DLTable.FlagDelete(ids, deletedBy);
			this.PostUpdate(items, Action.Delete);
			return result;
		}
		/// <summary>Marks these objects as Deleted in the database.</summary>
		/// <param name="ids">The identifiers for the object.</param>
		/// <param name="deletedBy">The party that performs this delete action.</param>
		/// <remarks>This method marks this object as Deleted. By default, all 'Select' methods won't select the deleted objects. See <b>Undelete</b> for undoing a Delete.</remarks>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "d")) {
				// Without delete rights nothing is flagged, and the result reports zero.
				return new DeleteResult(0);
			}
			return _Delete(ids, deletedBy);
		}
		internal virtual TransactionResult _Insert(CommonTypes.Entities.Criteria item, bool keepCM) {
			TransactionResult result = new TransactionResult();
			// A duplicate by the current unique key(s) is not inserted, and no hooks or events run
			// for it; the caller sees Success false.
			if (!this.IsDuplicate(item)) {
				this.PreUpdate(item, Action.Insert);
				result = this.DLTable.Insert(item, keepCM);
				// The result takes the item's ID after the data layer insert, so any ID set on the
				// item by Insert shows up in the result.
				result.Id = item.ID;
				this.PostUpdate(new CriteriaCollection(item), Action.Insert);
			} else {
				result.Success = false;
			}
			// SetState runs on both paths, so a rejected duplicate gets its state from Success
			// being false.
			result.SetState();
			return result;
		}
		internal virtual TransactionResult _Insert(CriteriaCollection items, bool keepCM) {
			TransactionResult result = new TransactionResult();
			
			CriteriaCollection uniqueItems = new CriteriaCollection();
			foreach(CommonTypes.Entities.Criteria item in items) {
				if (!this.IsDuplicate(item)){
					uniqueItems.Add(item);
				}
			}
			
			// When every item is a duplicate, nothing is written and no PreUpdate, PostUpdate or
			// event runs; an empty input collection ends up here too.
			if (uniqueItems.Count == 0) {
				result.Success = false;
			} else {
				this.PreUpdate(uniqueItems, Action.Insert);
				// The data layer result replaces the local one, so Success and the counts reflect
				// only the unique items. Example: with 3 items of which 1 is a duplicate, 2 are
				// written.
				result = this.DLTable.Insert(uniqueItems, keepCM);
				this.PostUpdate(uniqueItems, Action.Insert);
			}
			result.SetState();
			return result;
		}
		
		internal virtual TransactionResult _Update(CriteriaCollection items, bool keepCM) {
			TransactionResult result = new TransactionResult();
			CriteriaCollection uniqueItems = new CriteriaCollection();
			foreach (CommonTypes.Entities.Criteria item in items) {
				if (!this.IsDuplicate(item)) {
					uniqueItems.Add(item);
				}
			}
			if (uniqueItems.Count == 0) {
				result.Success = false;
			} else {
				this.PreUpdate(uniqueItems, Action.Update);
				result = this.DLTable.Update(uniqueItems, keepCM);
				// Every submitted item, duplicates included, goes to PostUpdate and the
				// CriteriaChanged event, though only uniqueItems reach the database.
				this.PostUpdate(items, Action.Update);
			}
			result.SetState();
			return result;
		}
		
		internal virtual TransactionResult _Update(CommonTypes.Entities.Criteria item, bool keepCM) {
			TransactionResult result = new TransactionResult();
			if (!this.IsDuplicate(item)) {
				this.PreUpdate(item, Action.Update);
				result = this.DLTable.Update(item, keepCM);
				result.Id = item.ID;
				this.PostUpdate(new CriteriaCollection(item), Action.Update);
			} else {
				result.Success = false;
			}
			result.SetState();
			return result;
		}
		
		
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode) {
			switch (name) {
				case "id":
					// Each filter name maps to one clause on its own column. A Default match type
					// becomes Exact, and any other match type is passed through.
					return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), ((cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt)));
				case "name":
					return new ClauseCollection(new Clause(ClauseEntity.Code, new StringCollection(value), ((cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt)));
				case "criteria":
					return new ClauseCollection(new Clause(ClauseEntity.Criteria, new StringCollection(value), ((cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt)));
				case "values":
					return new ClauseCollection(new Clause(ClauseEntity.Values, new StringCollection(value), ((cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt)));
				case "rank":
					return new ClauseCollection(new Clause(ClauseEntity.Rank, new StringCollection(value), ((cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt)));
				case "volgnr":
					return new ClauseCollection(new Clause(ClauseEntity.Volgnr, new StringCollection(value), ((cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt)));
				// A name not listed here yields null, not an empty clause collection.
				default :
					return null;
			}
		}

		/// <summary>Retrieves this deleted object from the database.</summary>
		/// <param name="id">The identifier for the object.</param>
		/// <returns>Found object or null when not found</returns>
		public CommonTypes.Entities.Criteria SelectDeleted(int id) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return null;
			}
			return _SelectDeleted(id);
		}
		
		/// <summary>Retrieves this object from the database.</summary>
		/// <param name="id">The identifier for the object.</param>
		/// <returns>Found object or null when not found</returns>
		public virtual CommonTypes.Entities.Criteria Select(int id) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return null;
			}
			return _Select(id);
		}
		/// <summary>Retrieves these objects from the database.</summary>
		/// <param name="ids">The identifiers for the objects.</param>
		/// <returns>The found objects</returns>
		public CriteriaCollection Select(IntCollection ids) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return new CriteriaCollection();
			}
			return _Select(ids);
		}
		
		public virtual CriteriaCollection SelectDeleted(IntCollection ids) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return new CriteriaCollection();
			}
			return _SelectDeleted(ids);
		}
		
		public virtual CriteriaCollection Select(Query q) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return new CriteriaCollection();
			}
			return _Select(q);
		}
		
		public virtual CriteriaCollection Select(Query q, int count) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "r")) {
				return new CriteriaCollection();
			}
			return _Select(q, count);
		}
		
		/// <summary>Permanently deletes this object in the database.</summary>
		/// <param name="id">The identifier for the object.</param>
		/// <remarks>This method permanently deletes this object.</remarks>
		public DeleteResult Purge(int id) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "d")) {
				return new DeleteResult(0);
			}
			// Purge skips PreUpdate, PostUpdate and the CriteriaChanged event. It also never
			// removes anything from the cache.
			return this.DLTable.Purge(id);
		}
		/// <summary>Permanently deletes these objects in the database.</summary>
		/// <param name="ids">The identifiers for the objects.</param>
		/// <remarks>This method permanently deletes these objects.</remarks>
		public DeleteResult Purge(IntCollection ids) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "d")) {
				return new DeleteResult(0);
			}
			return this.DLTable.Purge(ids);
		}
		/// <summary>Marks this object as Deleted in the database.</summary>
		/// <param name="id">The identifier for the object.</param>
		/// <param name="deletedBy">The party that performs this delete action.</param>
		/// <remarks>This method marks this object as Deleted. By default, all 'Select' methods won't select the deleted objects. See <b>Undelete</b> for undoing a Delete.</remarks>
		public virtual DeleteResult Delete(int id, DeletedBy deletedBy) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "d")) {
				return new DeleteResult(0);
			}
			return _Delete(id, deletedBy);
		}
		
		
		/// <summary>Inserts the item in the database.</summary>
		/// <param name="item">The item to insert.</param>
		public TransactionResult Insert(CommonTypes.Entities.Criteria item) {
			// Public inserts always pass keepCM as false; only subclasses can choose true through
			// the protected overload.
			return this.Insert(item, false);
		}
		protected TransactionResult Insert(CommonTypes.Entities.Criteria item, bool keepCM) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "c")) {
				// Without create rights the call fails with an empty result and never reaches the
				// duplicate check or the database.
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			}
			return _Insert(item, keepCM);
		}
		
		/// <summary>Inserts the collection in the database.</summary>
		/// <param name="items">The collection to insert.</param>
		/// <remarks>This method inserts the collection in the database. The collection should not be empty.</remarks>
		public TransactionResult Insert(CriteriaCollection items) {
			return this.Insert(items, false);
		}
		public TransactionResult Insert(CriteriaCollection items, bool keepCM) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "c")) {
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			}
			return _Insert(items, keepCM);
		}
		
		/// <summary>Updates the business object in the database.</summary>
		/// <param name="item">The business object to update.</param>
		/// <remarks>This method updates this business object in the database.</remarks>
		public TransactionResult Update(CommonTypes.Entities.Criteria item) {
			return this.Update(item, false);
		}
		public TransactionResult Update(CommonTypes.Entities.Criteria item, bool keepCM) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "w")) {
				// Without write rights the update fails before any duplicate check, hook or
				// database call runs.
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			}
			return _Update(item, keepCM);
		}
		
		/// <summary>Updates the collection in the database.</summary>
		/// <param name="items">The collection to update.</param>
		/// <remarks>This method updates this collection in the database. The collection should not be empty.</remarks>
		public TransactionResult Update(CriteriaCollection items) {
			return this.Update(items, false);
		}
		public TransactionResult Update(CriteriaCollection items, bool keepCM) {
			if (!this._GetAccess(CriteriaBase.SecurityModule, CriteriaBase.SecurityItem, true, "w")) {
				return new TransactionResult(false, 0, 0, TimeSpan.Zero);
			}
			return _Update(items, keepCM);
		}
		
		/// <summary>Creates an empty item.</summary>
		/// <returns>The created Criteria item.</returns>
		/// <remarks>This method creates an empty Criteria object, filled with default values (mostly 0, empty strings and MinValue for dates).</remarks>
		public virtual CommonTypes.Entities.Criteria CreateEmptyItem() {
			return new CommonTypes.Entities.Criteria();
		}
		
		/// <summary>Adds an object to the object cache, when it isn't in there already.</summary>
		/// <param name="item">the object to add.</param>
		/// Note: this method should not be used directly
		internal virtual void AddToCache(CommonTypes.Entities.Criteria item) {
		}
		internal virtual void AddToCache(CriteriaCollection items) {
			foreach (CommonTypes.Entities.Criteria item in items) {
				this.AddToCache(item);
			}
		}
		
		/// <summary>Links the object to the parents</summary>
		/// <param name="item">the Criteria item. Item cannot be null.</param>
		/// Note: this method should not be used directly, use the Select, Insert, Update, Delete or Administratie methods instead.
		internal virtual void PostSelect(CriteriaCollection items) {
			foreach (CommonTypes.Entities.Criteria item in items) {
				this.PostSelect(item);
			}
		}
		internal virtual void PostSelect(CommonTypes.Entities.Criteria item) {
		}
		
		/// <summary>Prepares the object for commit.</summary>
		/// <param name="item">the Criteria item. Item cannot be null.</param>
		/// Note: this method should not be used directly, use the Select, Insert, Update, Delete or Administratie methods instead.
		internal virtual void PreUpdate(CommonTypes.Entities.Criteria item, Action action) {
		}
		internal virtual void PreUpdate(CriteriaCollection items, Action action) {
			// The per-item hook runs for every item in turn, so an override sees each item on its
			// own.
			foreach(CommonTypes.Entities.Criteria item in items) {
				this.PreUpdate(item, action);
			}
		}

		/// <!--Inherited-->
		internal void PostUpdate(Action action) {
			// Raises the event with an empty collection, for actions that name no particular
			// items.
			this.PostUpdate(new CriteriaCollection(), action);
		}
		/// <summary>Wrap up after an insert/update/delete action on the collection.</summary>
		/// <param name="items">the Criteria collection.</param>
		/// <param name="action">the action that occurred.</param>
		internal virtual void PostUpdate(CriteriaCollection items, Action action) {
			foreach (CommonTypes.Entities.Criteria item in items) {
				this.PostUpdate(item, action);
			}
			// The event is raised once for the whole collection, after every per-item PostUpdate
			// has run.
			this.OnCriteriaChanged(action, items);
		}
		
		/// <summary>Wrap up after an insert/update/delete action is done.</summary>
		/// <param name="item">the Criteria item.</param>
		/// <param name="action">the action that occurred.</param>
		/// Note: this method should not be used directly, use the Select, Insert, Update, Delete or Administratie methods instead.
		internal virtual void PostUpdate(CommonTypes.Entities.Criteria item, Action action) {
		}
		#endregion
		
		#region -------------------------- Public Methods -------------------------
		/// <summary>Initialization, called after all cache objects are loaded.</summary>
		/// Note: this method should not be used directly
		public virtual void Init() {
		}		
		#endregion

		#region --------------------- _Get Methods -------------------------

		/// <summary>
		/// Unknown keys, "id" included, are ignored, so the record keeps its ID. The valuta
		/// argument is not used by any case here.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.Criteria item, string key, Object value, string valuta) {
			switch ( key ) {
				case "name":
					if (value != null) {
						item.Name = value.ToString();
					} else {
						// A null value sets Name to null, whereas the Document fields fall back to
						// an empty root element instead.
						item.Name = null;
					}
					break;
				case "criteria":
					if (value != null) {
						if (value is Document) {
							item.Criteria = (Document)value;
						} else {
							// Any non-Document value is turned into a string and then parsed as a
							// new Document.
							item.Criteria = new Document(value.ToString());
						}
					} else {
						// A null value gives an empty criteria root element rather than a null
						// Document.
						item.Criteria = new Document("<criteria />");
					}
					break;
				case "values":
					if (value != null) {
						if (value is Document) {
							item.Values = (Document)value;
						} else {
							item.Values = new Document(value.ToString());
						}
					} else {
						// A null value gives an empty values root element rather than a null
						// Document.
						item.Values = new Document("<values />");
					}
					break;
				case "rank":
					if (value != null) {
						// A boxed int is used as is, and anything else is converted through its
						// string form. Example: the string "3" and the int 3 both give a Rank of
						// 3.
						if (value is int) {
							item.Rank = (int)value;
						} else {
							item.Rank = Conversions.StringToInt(value.ToString());
						}
					} else {
						// A null value resets Rank to 0.
						item.Rank = 0;
					}
					break;
				case "volgnr":
					if (value != null) {
						if (value is int) {
							item.Volgnr = (int)value;
						} else {
							item.Volgnr = Conversions.StringToInt(value.ToString());
						}
					} else {
						// A null value resets Volgnr to 0, the same way as Rank.
						item.Volgnr = 0;
					}
					break;
				default :
					return ;
			}
		}
		
		#endregion	
	}
}
