using System;
using System.Data;
using Renterel.BusinessLayer;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Action = CommonTypes.Data.Action;
using Decimal = CommonTypes.Entities.Decimal;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Base class supporting access to Artikel
	/// </summary>
	public abstract class ArtikelBase : AdministratieBase
	{
		#region Declarations
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "artikel";

		// Protected members
		protected DataLayer.Tables.ArtikelTable DLTable;
		
		protected virtual void OnArtikelChanged(Action action, ArtikelCollection items)
		{
			// Raised only when internal events are enabled and at least one handler is attached.
			if(this.Administratie.DisableInternalEvents == false && ArtikelChanged != null)
			{
				ArtikelChanged(action, items);
			}
		}
		
		public delegate void ArtikelChangedHandler(Action action, ArtikelCollection items);
		public event ArtikelChangedHandler ArtikelChanged;
		
		/// <summary>
		/// Wraps a single item in a collection, so handlers always get a collection.
		/// </summary>
		protected void OnArtikelChanged(Action action, CommonTypes.Entities.Artikel item)
		{
			CommonTypes.Entities.ArtikelCollection coll = new CommonTypes.Entities.ArtikelCollection();
			coll.Add(item);

			OnArtikelChanged(action, coll);
		}

		/// <summary>
		/// Use this method only to generate a ArtikelChanged event to force
		/// a reload of all Artikel.
		/// </summary>
		public void Reload()
		{
			// Action.Reload with an empty collection tells listeners to reload everything rather than
			// specific items.
			OnArtikelChanged(Action.Reload, new ArtikelCollection());
		}

		/// <summary>
		/// This method raises an ArtikelChanged event when a DatabaseEvent fires.
		/// </summary>
		/// <param name="de">The DatabaseEvent Event object</param>
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
			Action action = Action.none;
			// The event code is split on underscores, and the second part is read as the action
			// name. This matches the "artikel_" + action codes written by PostUpdate.
			string[] parts = de.EventCode.Split("_".ToCharArray());
			if(parts.Length > 0)
			{
				action = TranslateAction(parts[1]);
			}

			switch(action)
			{
				// Deleted rows are not selected again, because _Select reads only undeleted rows.
				// Listeners get a collection built from the IDs alone.
				case Action.Delete:
				{
					IntCollection ids = new IntCollection(de.EventData);
					OnArtikelChanged(action, new ArtikelCollection(ids));
					break;
				}

				// For inserts, updates and undeletes, the rows are fetched again, so listeners
				// receive the current state.
				case Action.Insert:				
				case Action.Update:
				case Action.Undelete:
				{
					// The event data is the ID list written by PostUpdate from items.IDs.
					IntCollection ids = new IntCollection(de.EventData);
					OnArtikelChanged(action, _Select(ids));
					break;
				}
			}
		}
		#endregion
		
		#region Construction
		internal ArtikelBase(Administratie blRoot, DataLayer.Tables.ArtikelTable dlTable)
			: base(blRoot)
		{
			this.DLTable = dlTable;
		}		
		#endregion

		#region Implementation

		#region Validation methods
		public abstract bool IsDuplicate(CommonTypes.Entities.Artikel item);
		#endregion

		#region Cache methods
		/// <summary>
		/// Override this method to implement caching on the tier level
		/// </summary>
		protected virtual CommonTypes.Entities.Artikel FindInCache(int id)
		{
			return null;
		}

		internal virtual void AddToCache(CommonTypes.Entities.Artikel item)
		{
		}
		
		internal virtual void AddToCache(ArtikelCollection items)
		{
			foreach (CommonTypes.Entities.Artikel item in items)
			{
				AddToCache(item);
			}
		}
		#endregion

		#region PostSelect and PreUpdate methods
		internal virtual void PostSelect(ArtikelCollection items)
		{
			foreach (CommonTypes.Entities.Artikel item in items)
			{
				this.PostSelect(item);
			}
		}
		
		internal virtual void PostSelect(CommonTypes.Entities.Artikel item)
		{
		}

		internal virtual void PreUpdate(CommonTypes.Entities.Artikel item, Action action)
		{
		}

		internal virtual void PreUpdate(ArtikelCollection items, Action action)
		{
			foreach (CommonTypes.Entities.Artikel item in items)
			{
				this.PreUpdate(item, action);
			}
		}
		#endregion
		
		#region PostUpdate
		internal void PostUpdate(Action action)
		{
			// PostUpdate with no items still queues a database event and raises ArtikelChanged,
			// with an empty ID list.
			PostUpdate(new ArtikelCollection(), action);
		}

		internal virtual void PostUpdate(ArtikelCollection items, Action action)
		{
			foreach (CommonTypes.Entities.Artikel item in items)
			{
				this.PostUpdate(item, action);
			}
			
			// This event code is what HandleDBEvent splits and translates back into an Action, so
			// both sides must keep the "artikel_" prefix and the underscore.
			this.Administratie.AddEvent("artikel_" + TranslateAction(action),
				items.IDs.ToString());
			
			// This is raised after the database event is queued. It is suppressed when
			// DisableInternalEvents is set.
			this.OnArtikelChanged(action, items);
		}

		internal virtual void PostUpdate(CommonTypes.Entities.Artikel item, Action action)
		{
		}
		#endregion

		#region Internal methods

	    /// <summary>
	    /// Override this method to do any initialization that might be required
	    /// before the first query is executed.
	    /// </summary>
	    public virtual void Init()
	    {
	       
	    }

		/// <summary>
		/// Internal use only. Select one item by ID
		/// </summary>
		internal virtual CommonTypes.Entities.Artikel _Select(int id)
		{
			CommonTypes.Entities.Artikel ret = null;

			// ID 0 never reaches the cache or the database; callers get null.
			if (id == 0)
			{
				return ret;
			}
			
			// The cache is tried first. The base FindInCache always returns null, so without an
			// override every call goes to the database.
			ret = this.FindInCache(id);

			if (ret == null)
			{
				ret = this.DLTable.Select(id, false);

				if(ret != null)
				{
					// Only database hits are added to the cache. Cache hits are already there.
					AddToCache(ret);				
				}
			}

			if(ret != null)
			{
				// PostSelect runs for cache hits as well as database hits, so subclass
				// post-processing is applied on every select.
				PostSelect(ret);
			}
			
			return ret;
		}

		/// <summary>
		/// Internal use only. Select one item.
		/// Will get the item from the database even if it is deleted
		/// </summary>
		internal virtual CommonTypes.Entities.Artikel _SelectDeleted(int id)
		{
			CommonTypes.Entities.Artikel ret = null;

			// ID 0 returns null without a query. Deleted rows are included, and the cache is
			// neither read nor filled.
			if (id != 0)
			{
				ret = this.DLTable.Select(id, true);

				if(ret != null)
				{
					PostSelect(ret);				
				}
			}

			return ret;
		}

		/// <summary>
		/// Internal use only. Select multiple items
		/// </summary>
		internal virtual ArtikelCollection _Select(IntCollection ids)
		{
			ArtikelCollection ret = new ArtikelCollection();

			// An empty ID list returns an empty collection without touching the cache or the
			// database.
			if(ids.Count == 0)
			{
				return ret;
			}

			// Only IDs missing from the cache are sent to the database, in one query.
			IntCollection notInCache = new IntCollection();

			foreach(int id in ids)
			{
				CommonTypes.Entities.Artikel item = FindInCache(id);
				
				if (item != null)
				{
					ret.Add(item);
				}
				else
				{
					notInCache.Add(id);
				}
			}

			if (notInCache.Count > 0)
			{
				ArtikelCollection items = this.DLTable.Select(notInCache, false);
				AddToCache(items);
				// Cached items come first, then database items. The result order can therefore
				// differ from the order of ids, and IDs not found are simply absent.
				ret.Add(items);
			}

			// PostSelect runs once over the combined collection, covering cached and fresh items
			// alike.
			PostSelect(ret);
			
			return ret;
		}

		/// <summary>
		/// Internal use only. Select multiple items.
		/// Will get the items from the database even if deleted
		/// </summary>
		internal virtual ArtikelCollection _SelectDeleted(IntCollection ids)
		{
			ArtikelCollection ret = new ArtikelCollection();

			if(ids.Count == 0)
			{
				return ret;
			}

			// Deleted rows bypass the cache entirely, so a deleted item never enters it through
			// this path.
			ret = this.DLTable.Select(ids, true);

			if(ret != null)
			{
				PostSelect(ret);
			}			
			
			return ret;
		}

		/// <summary>
		/// Select a number of records using the sql select query contained in q
		/// and return a hierarchical colleciton of parent/child records.
		/// </summary>
		/// <param name="q">The query with the requested where clause.</param>
		/// <returns>The HierarchicalBaseEntityCollection containing the Artikels</returns>
		public HierarchicalBaseEntityCollection SelectID(Query q)
		{
			// Without read access, an empty collection is returned rather than an error.
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new HierarchicalBaseEntityCollection();
			}
			
			return _SelectID(q, 0);
		}

		/// <summary>
		/// Select a number of records using the sql select query contained in q
		/// and return a hierarchical colleciton of parent/child records.
		/// </summary>
		/// <param name="q">The query with the requested where clause.</param>
		/// <param name="count">The maximun number of records to return.</param>
		/// <returns>The HierarchicalBaseEntityCollection containing the Artikels</returns>
		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new HierarchicalBaseEntityCollection();
			}
			
			return _SelectID(q, count);
		}

		/// <summary>
		/// Select a number of records using the sql select query contained in q
		/// and return a hierarchical colleciton of parent/child records.
		/// </summary>
		/// <param name="q">The query with the requested where clause.</param>
		/// <param name="count">The maximun number of records to return.</param>
		/// <returns>The HierarchicalBaseEntityCollection containing the Artikels</returns>
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return this.DLTable.SelectID(q, count);
		}

		/// <summary>
		/// Select a number of records using the sql select query contained in q.
		/// </summary>
		/// <param name="q">The query with the requested where clause.</param>		
		/// <param name="count">The maximun number of records to return.</param>
		/// <returns>The collection with the collected records.</returns>
		internal virtual ArtikelCollection _Select(Query q, int count)
		{
			ArtikelCollection ret = this.DLTable.Select(q, count);

			if(ret != null)
			{
				PostSelect(ret);
			}

			return ret;
		}

		/// <summary>
		/// Select a number of records using the sql select query contained in q.
		/// </summary>
		/// <param name="q">The query with the requested where clause.</param>		
		/// <returns>The collection with the collected records.</returns>
		internal virtual ArtikelCollection _Select(Query q)
		{
			ArtikelCollection ret = this.DLTable.Select(q);

			if(ret != null)
			{
				PostSelect(ret);
			}
			
			return ret;
		}

		/// <summary>
		/// Internal use only. Undelete multiple items by ID
		/// </summary>
		internal virtual void _Undelete(IntCollection ids)
		{
			// The rows are undeleted first, because _Select skips deleted rows. Selecting them
			// before the undelete would return an empty collection.
			this.DLTable.Undelete(ids);

			ArtikelCollection items = _Select(ids);
			PostUpdate(items, Action.Undelete);
		}

		/// <summary>
		/// Internal use only. Undelete one item by ID
		/// </summary>
		internal virtual void _Undelete(int id)
		{
			// The undelete must come before _Select, or _Select finds no item.
			this.DLTable.Undelete(id);

			CommonTypes.Entities.Artikel item = _Select(id);
			ArtikelCollection items = new ArtikelCollection(item);
			PostUpdate(items, Action.Undelete);
		}

		/// <summary>
		/// Internal use only. Delete one item by ID.
		/// </summary>
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			// The item is selected before it is flagged. Once flagged, _Select would no longer
			// return it, so PreUpdate and the change event would get nothing.
			CommonTypes.Entities.Artikel item = _Select(id);
			
			PreUpdate(item, Action.Delete);
			DeleteResult ret = this.DLTable.FlagDelete(id, deletedBy);
			ArtikelCollection items = new ArtikelCollection(item);
			PostUpdate(items, Action.Delete);
			
			return ret;
		}
		
		/// <summary>
		/// Internal use only. Delete multiple items.
		/// </summary>
		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			// The items are fetched before FlagDelete for the same reason as the single-item
			// delete: afterwards they count as deleted.
			ArtikelCollection items = _Select(ids);
			PreUpdate(items, Action.Delete);
			DeleteResult ret = this.DLTable.FlagDelete(ids, deletedBy);
			PostUpdate(items, Action.Delete);
			
			return ret;
		}

		/// <summary>
		/// Delete multiple items from the database
		/// </summary>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				// Without delete access, a DeleteResult of 0 is returned and nothing is flagged.
				return new DeleteResult(0);
			}

			return _Delete(ids, deletedBy);
		}

		/// <summary>
		/// Internal use only. Insert one Artikel into the database.
		/// </summary>
		internal virtual TransactionResult _Insert(CommonTypes.Entities.Artikel item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			// A duplicate is not inserted. Success is set to false, and neither PreUpdate,
			// PostUpdate nor the change event runs.
			if (this.IsDuplicate(item) == false)
			{
				PreUpdate(item, Action.Insert);
				result = this.DLTable.Insert(item, keepCM);
				
				// The ID is copied from the item after the insert, because the data layer assigns
				// it on the item during Insert.
				result.Id = item.ID;

                PostUpdate(new ArtikelCollection(item), Action.Insert);
			}
			else
			{
				result.Success = false;
			}

			// SetState is called on both paths, so the result state reflects Success whether or
			// not the insert ran.
			result.SetState();

			return result;
		}

		/// <summary>
		/// Internal use only. Insert multiple items into the database.
		/// </summary>
		internal virtual TransactionResult _Insert(ArtikelCollection items, bool keepCM)
		{
			TransactionResult ret = new TransactionResult();

			ArtikelCollection insertItems = new ArtikelCollection();

			// Duplicates are dropped silently. The insert goes ahead for the rest, and the result
			// does not say which items were skipped.
			foreach (CommonTypes.Entities.Artikel item in items)
			{
				if (IsDuplicate(item) == false)
				{
					insertItems.Add(item);
				}
			}

			// Success is false only when every item was a duplicate or the input was empty.
			if (insertItems.Count == 0)
			{
				ret.Success = false;
			}
			else
			{
				PreUpdate(insertItems, Action.Insert);
				ret = this.DLTable.Insert(insertItems, keepCM);
                PostUpdate(insertItems, Action.Insert);
			}

			ret.SetState();

			return ret;
		}

		internal virtual TransactionResult _Update(ArtikelCollection items, bool keepCM)
		{
			TransactionResult ret = new TransactionResult();

			ArtikelCollection updateItems = new ArtikelCollection();

			// Duplicates are filtered as with inserts. Only the remaining items go through
			// PreUpdate and the database update.
			foreach (CommonTypes.Entities.Artikel item in items)
			{
				if (IsDuplicate(item) == false)
				{
					updateItems.Add(item);
				}
			}

			if (updateItems.Count == 0)
			{
				ret.Success = false;
			}
			else
			{
				PreUpdate(updateItems, Action.Update);
				ret = this.DLTable.Update(updateItems, keepCM);
				PostUpdate(updateItems, Action.Update);
			}

			ret.SetState();

			return ret;
		}
		
		internal virtual TransactionResult _Update(CommonTypes.Entities.Artikel item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			// A duplicate is not written. No events are raised, and Success is set to false.
			if (this.IsDuplicate(item) == false)
			{
				PreUpdate(item, Action.Update);
				result = this.DLTable.Update(item, keepCM);
				
				// The result carries the item's ID, so callers can identify the updated record.
				result.Id = item.ID;

                PostUpdate(new ArtikelCollection(item), Action.Update);
			}
			else
			{
				result.Success = false;
			}

			result.SetState();

			return result;
		}


		/// <summary>
		/// Used internally to process parameters from the filter xml document.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{
			// None is treated as Equals, so a filter without an explicit match type compares for
			// equality.
			ClauseMatchType matchType = cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt;

			switch(name)
			{
				// Each filter name maps to one clause on the matching ClauseEntity. The value is
				// passed as a single-element string collection.
				case "id":
					return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), matchType));
					
				case "nummer":
					return new ClauseCollection(new Clause(ClauseEntity.ArtikelNummer, new StringCollection(value), matchType));
					
				case "sortnumeriek":
					return new ClauseCollection(new Clause(ClauseEntity.SortNumeriek, new StringCollection(value), matchType));
					
				case "omschrijving":
					return new ClauseCollection(new Clause(ClauseEntity.Omschrijving, new StringCollection(value), matchType));
					
				case "verkoopprijs":
					return new ClauseCollection(new Clause(ClauseEntity.VerkoopPrijs, new StringCollection(value), matchType));
					
				case "korting":
					return new ClauseCollection(new Clause(ClauseEntity.Korting, new StringCollection(value), matchType));
					
				case "eenheid":
					return new ClauseCollection(new Clause(ClauseEntity.Eenheid, new StringCollection(value), matchType));
					
				case "omzetkaartnr":
					return new ClauseCollection(new Clause(ClauseEntity.OmzetKaartNr, new StringCollection(value), matchType));
					
				case "btwinclusief":
					return new ClauseCollection(new Clause(ClauseEntity.BTWInclusief, new StringCollection(value), matchType));
					
				case "voorraad":
					return new ClauseCollection(new Clause(ClauseEntity.Voorraad, new StringCollection(value), matchType));
					
				case "inkoopprijs":
					return new ClauseCollection(new Clause(ClauseEntity.InkoopPrijs, new StringCollection(value), matchType));
					
				case "minvoorraad":
					return new ClauseCollection(new Clause(ClauseEntity.MinVoorraad, new StringCollection(value), matchType));
					
				case "bestelaantal":
					return new ClauseCollection(new Clause(ClauseEntity.BestelAantal, new StringCollection(value), matchType));
					
				case "leverancier":
					return new ClauseCollection(new Clause(ClauseEntity.Leverancier, new StringCollection(value), matchType));
					
				case "zoekcode":
					return new ClauseCollection(new Clause(ClauseEntity.ZoekCode, new StringCollection(value), matchType));
					
				case "deleted":
					return new ClauseCollection(new Clause(ClauseEntity.Deleted, new StringCollection(value), matchType));
					
				case "memo":
					return new ClauseCollection(new Clause(ClauseEntity.Memo, new StringCollection(value), matchType));
					
				case "extra1":
					return new ClauseCollection(new Clause(ClauseEntity.Extra1, new StringCollection(value), matchType));
					
				case "extra2":
					return new ClauseCollection(new Clause(ClauseEntity.Extra2, new StringCollection(value), matchType));
					
				case "extra3":
					return new ClauseCollection(new Clause(ClauseEntity.Extra3, new StringCollection(value), matchType));
					
				case "extra4":
					return new ClauseCollection(new Clause(ClauseEntity.Extra4, new StringCollection(value), matchType));
					
				case "extra5":
					return new ClauseCollection(new Clause(ClauseEntity.Extra5, new StringCollection(value), matchType));
					
				case "extra6":
					return new ClauseCollection(new Clause(ClauseEntity.Extra6, new StringCollection(value), matchType));
					
				case "extra7":
					return new ClauseCollection(new Clause(ClauseEntity.Extra7, new StringCollection(value), matchType));
					
				case "extra8":
					return new ClauseCollection(new Clause(ClauseEntity.Extra8, new StringCollection(value), matchType));
					
				case "extra9":
					return new ClauseCollection(new Clause(ClauseEntity.Extra9, new StringCollection(value), matchType));
					
				case "extra10":
					return new ClauseCollection(new Clause(ClauseEntity.Extra10, new StringCollection(value), matchType));
						
				// Unknown filter names return null rather than an empty collection. Callers must
				// be able to handle null.
				default:
					return null;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Select one item by ID from the database. Will get deleted items as well.
		/// </summary>
		public CommonTypes.Entities.Artikel SelectDeleted(int id)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return null;
			}

			return _SelectDeleted(id);
		}

		/// <summary>
		/// Select one item by ID from the database.
		/// </summary>
		public virtual CommonTypes.Entities.Artikel Select(int id)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return null;
			}

			return _Select(id);
		}

		/// <summary>
		/// Select multiple items by ID from the database
		/// </summary>
		public ArtikelCollection Select(IntCollection ids)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new ArtikelCollection();
			}

			return _Select(ids);
		}

		/// <summary>
		/// Select multiple items by ID from the database. Will also get deleted items.
		/// </summary>
		public virtual ArtikelCollection SelectDeleted(IntCollection ids)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new ArtikelCollection();
			}

			return _SelectDeleted(ids);
		}
		
		/// <summary>
		/// Select a number of records using the sql select query contained in q.
		/// </summary>
		/// <param name="q">The query with the requested where clause.</param>		
		/// <returns>The collection with the collected records.</returns>
		public virtual ArtikelCollection Select(Query q)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new ArtikelCollection();
			}

			return _Select(q);
		}

		/// <summary>
		/// Select a number of records using the sql select query contained in q.
		/// </summary>
		/// <param name="q">The query with the requested where clause.</param>		
		/// <param name="count">The maximun number of records to return.</param>
		/// <returns>The collection with the collected records.</returns>
		public virtual ArtikelCollection Select(Query q, int count)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new ArtikelCollection();
			}

			return _Select(q, count);
		}

		/// <summary>
		/// Purge a record from the database.
		/// </summary>
		public DeleteResult Purge(int id)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				return new DeleteResult(0);
			}

			// Purge goes straight to the data layer. It runs no PreUpdate or PostUpdate, and it
			// raises no change or database event.
			return this.DLTable.Purge(id);
		}
		
		/// <summary>
		/// Purge a collection of records from the database.
		/// </summary>
		public DeleteResult Purge(IntCollection ids)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				return new DeleteResult(0);
			}

			return this.DLTable.Purge(ids);
		}

		/// <summary>
		/// Delete one item from the database.
		/// </summary>
		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				return new DeleteResult(0);
			}

			// This is a flag delete through _Delete, so PreUpdate, PostUpdate and the change event
			// all run. Purge is the path that removes records.
			return _Delete(id, deletedBy);
		}
		
		/// <summary>
		/// Insert one Artikel into the database.
		/// </summary>
		public TransactionResult Insert(CommonTypes.Entities.Artikel item)
		{
			// keepCM defaults to false, so the CM_ fields do not keep supplied values unless this
			// is asked for.
			return Insert(item, false);
		}

		/// <summary>
		/// Insert one Artikel into the database.
		/// keepCM indicates whether the CM_ fields should hold the supplied value.
		/// </summary>
		protected TransactionResult Insert(CommonTypes.Entities.Artikel item, bool keepCM)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "c"))
			{
				// Without create access, a failed result with zero counts and an empty TimeSpan is
				// returned.
				return new TransactionResult(false, 0, 0, new TimeSpan());
			}

			return _Insert(item, keepCM);
		}
		
		/// <summary>
		/// Insert multiple Artikels into the database.
		/// </summary>
		public TransactionResult Insert(ArtikelCollection items)
		{
			return this.Insert(items, false);
		}

		/// <summary>
		/// Insert multiple Artikels into the database.
		/// keepCM indicates whether the CM_ fields should hold the supplied value.
		/// </summary>
		public TransactionResult Insert(ArtikelCollection items, bool keepCM)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "c"))
			{
				return new TransactionResult(false, 0, 0, new TimeSpan());
			}

			return _Insert(items, keepCM);
		}
		#endregion

		#region Wrappers
		/// <summary>
		/// Update one Artikel in the database
		/// </summary>
		public TransactionResult Update(CommonTypes.Entities.Artikel item)
		{
			return Update(item, false);
		}

		/// <summary>
		/// Update one Artikel in the database
		/// keepCM indicates whether the CM_ fields should hold the supplied value.
		/// </summary>
		public TransactionResult Update(CommonTypes.Entities.Artikel item, bool keepCM)
		{
			// Updates need the "w" right, inserts "c", deletes and purges "d", and selects "r".
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "w"))
			{
				return new TransactionResult(false, 0, 0, new TimeSpan());
			}

			return _Update(item, keepCM);
		}

		/// <summary>
		/// Update multiple Artikels in the database
		/// </summary>
		public TransactionResult Update(ArtikelCollection items)
		{
			return Update(items, false);
		}

		/// <summary>
		/// Update multiple Artikels in the database
		/// keepCM indicates whether the CM_ fields should hold the supplied value.
		/// </summary>
		public TransactionResult Update(ArtikelCollection items, bool keepCM)
		{
			if(!this._GetAccess(SecurityModule, SecurityItem, true, "w"))
			{
				return new TransactionResult(false, 0, 0, new TimeSpan());
			}

			return _Update(items, keepCM);
		}

		#endregion

		/// <summary>
		/// Create an empty Artikel.
		/// </summary>
		/// <returns>The new Artikel.</returns>
		public virtual CommonTypes.Entities.Artikel CreateEmptyItem()
		{
			// The returned item is not stored. It only becomes a record through Insert.
			return new CommonTypes.Entities.Artikel();
		}

		/// <summary>
		/// Internal use only.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.Artikel item, string key, object value, string valuta)
		{
			// Keys are matched case-sensitively against lower-case names. An unknown key leaves
			// the item unchanged.
			switch (key)
			{
				// Text fields store null for null and ToString for anything else. No trimming or
				// length check is done here.
				case "nummer":
					item.Nummer = (value == null? null : value.ToString());
					break;
					
				case "sortnumeriek":
					item.SortNumeriek = (value == null? null : value.ToString());
					break;
					
				case "omschrijving":
					item.Omschrijving = (value == null? null : value.ToString());
					break;
					
				// Prices accept Money, the entity Decimal, int or decimal directly. Anything else
				// is parsed as a string in the given currency.
				case "verkoopprijs":
					if (value == null)
					{
						item.VerkoopPrijs = null;
					}
					else if (value is Money)
					{
						item.VerkoopPrijs = (Money)value;
					}
					else if (value is Decimal)
					{
						// The entity Decimal is unwrapped to a plain decimal before it becomes
						// Money.
						item.VerkoopPrijs = new Money((decimal)(Decimal)value);
					}
					else if (value is int)
					{
						item.VerkoopPrijs = new Money(Convert.ToDecimal(value));
					}
					else if (value is decimal)
					{
						item.VerkoopPrijs = new Money((decimal)value);
					}
					else
					{
						// String input goes through the administration's currency parsing, so
						// valuta decides how the text is read.
						item.VerkoopPrijs = this.Administratie.StringToMoney(value.ToString(), valuta);
					}
					break;
					
				// Decimal fields take the entity Decimal as it is. An int or decimal is wrapped,
				// and other values are parsed with the configured decimal separator.
				case "korting":
					if (value == null)
					{
						item.Korting = null;
					}
					else if (value is Decimal)
					{
						item.Korting = (Decimal)value;
					}
					else if (value is int)
					{
						item.Korting = new Decimal(Convert.ToDecimal(value));
					}
					else if (value is decimal)
					{
						item.Korting = new Decimal((decimal)value);
					}
					else
					{
						// The separator comes from the business layer's data format. A string
						// using another separator may therefore parse differently.
						item.Korting = new Decimal(MelriNor.Conversions.StringToDecimal(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DecimalSeparator));
					}
					break;
					
				case "eenheid":
					item.Eenheid = (value == null? null : value.ToString());
					break;
					
				// Null becomes B36 of 0 rather than null. Ints are widened to long, and strings go
				// to the B36 string constructor.
				case "omzetkaartnr":
					if (value == null)
					{
						item.OmzetKaartNr = new B36(0L);
					}
					else if (value is int)
					{
						item.OmzetKaartNr = new B36((long)(int)value);
					}
					else if (value is long)
					{
						item.OmzetKaartNr = new B36((long)value);
					}
					else
					{
						item.OmzetKaartNr = new B36(value.ToString());
					}
					break;
					
				case "btwinclusief":
					if (value == null)
					{
						// Null means false, and other non-bool values are parsed from their string
						// form.
						item.BTWInclusief = false;
					}
					else if (value is bool)
					{
						item.BTWInclusief = (bool)value;
					}
					else
					{
						item.BTWInclusief = MelriNor.Conversions.StringToBool(value.ToString());
					}
					break;
					
				case "voorraad":
					if (value == null)
					{
						item.Voorraad = null;
					}
					else if (value is Decimal)
					{
						item.Voorraad = (Decimal)value;
					}
					else if (value is int)
					{
						item.Voorraad = new Decimal(Convert.ToDecimal(value));
					}
					else if (value is decimal)
					{
						item.Voorraad = new Decimal((decimal)value);
					}
					else
					{
						item.Voorraad = new Decimal(MelriNor.Conversions.StringToDecimal(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DecimalSeparator));
					}
					break;
					
				case "inkoopprijs":
					if (value == null)
					{
						item.InkoopPrijs = null;
					}
					else if (value is Money)
					{
						item.InkoopPrijs = (Money)value;
					}
					else if (value is Decimal)
					{
						item.InkoopPrijs = new Money((decimal)(Decimal)value);
					}
					else if (value is int)
					{
						item.InkoopPrijs = new Money(Convert.ToDecimal(value));
					}
					else if (value is decimal)
					{
						item.InkoopPrijs = new Money((decimal)value);
					}
					else
					{
						item.InkoopPrijs = this.Administratie.StringToMoney(value.ToString(), valuta);
					}
					break;
					
				case "minvoorraad":
					if (value == null)
					{
						item.MinVoorraad = null;
					}
					else if (value is Decimal)
					{
						item.MinVoorraad = (Decimal)value;
					}
					else if (value is int)
					{
						item.MinVoorraad = new Decimal(Convert.ToDecimal(value));
					}
					else if (value is decimal)
					{
						item.MinVoorraad = new Decimal((decimal)value);
					}
					else
					{
						item.MinVoorraad = new Decimal(MelriNor.Conversions.StringToDecimal(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DecimalSeparator));
					}
					break;
					
				case "bestelaantal":
					if (value == null)
					{
						item.BestelAantal = null;
					}
					else if (value is Decimal)
					{
						item.BestelAantal = (Decimal)value;
					}
					else if (value is int)
					{
						item.BestelAantal = new Decimal(Convert.ToDecimal(value));
					}
					else if (value is decimal)
					{
						item.BestelAantal = new Decimal((decimal)value);
					}
					else
					{
						item.BestelAantal = new Decimal(MelriNor.Conversions.StringToDecimal(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DecimalSeparator));
					}
					break;
					
				case "leverancier":
					item.Leverancier = (value == null? null : value.ToString());
					break;
					
				case "zoekcode":
					item.ZoekCode = (value == null? null : value.ToString());
					break;
					
				case "deleted":
					if (value == null)
					{
						// Null is stored as 0, not null. Non-int values are parsed from their
						// string form.
						item.Deleted = 0;
					}
					else if (value is int)
					{
						item.Deleted = (int)value;
					}
					else
					{
						item.Deleted = MelriNor.Conversions.StringToInt(value.ToString());
					}
					break;
					
				case "memo":
					if (value == null)
					{
						// Null becomes an empty memo document, so Memo is never set to null here.
						item.Memo = new Document("<memo />");
					}
					else if (value is Document)
					{
						item.Memo = (Document)value;
					}
					else
					{
						// Any non-Document value is used as the document's source text through
						// ToString.
						item.Memo = new Document(value.ToString());
					}
					break;
					
				case "extra1":
					item.Extra1 = (value == null? null : value.ToString());
					break;
					
				case "extra2":
					item.Extra2 = (value == null? null : value.ToString());
					break;
					
				case "extra3":
					item.Extra3 = (value == null? null : value.ToString());
					break;
					
				case "extra4":
					item.Extra4 = (value == null? null : value.ToString());
					break;
					
				case "extra5":
					item.Extra5 = (value == null? null : value.ToString());
					break;
					
				case "extra6":
					item.Extra6 = (value == null? null : value.ToString());
					break;
					
				case "extra7":
					item.Extra7 = (value == null? null : value.ToString());
					break;
					
				case "extra8":
					item.Extra8 = (value == null? null : value.ToString());
					break;
					
				case "extra9":
					item.Extra9 = (value == null? null : value.ToString());
					break;
					
				case "extra10":
					item.Extra10 = (value == null? null : value.ToString());
					break;
					
			}
		}
		#endregion
	}
}
