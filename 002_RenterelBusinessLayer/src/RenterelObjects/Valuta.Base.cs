/*
 * Business-layer base for Valuta records that wraps a data-layer ValutaTable with access checks, a
 * cache hook, pre/post hooks and a change event. Each public method first calls _GetAccess with a
 * mode letter ("r" for reads, "d" for delete and purge, "c" for insert, "w" for update), and on
 * success calls an internal underscore method. The underscore methods call DLTable and then run
 * the PreUpdate, PostSelect or PostUpdate hooks. The collection form of PostUpdate raises
 * ValutaChanged. By default the cache does nothing, since FindInCache returns null and AddToCache
 * stores nothing, so reads reach the table unless a subclass overrides both.
 */
using System;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using Renterel.DataLayer.Tables;

namespace Renterel.BusinessLayer.RenterelObjects
{
    /// <summary>
    /// Abstract base: a subclass must implement IsDuplicate and may override the virtual cache and
    /// hook methods to add behaviour around the shared select, insert, update and delete flow.
    /// </summary>
    public abstract class ValutaBase : AdministratieBase
    {
        protected const string SecurityModule = "";
        protected const string SecurityItem = "";

        protected const string SecurityTable = "Valuta";
        /// <summary>
        /// Set once by the constructor and used by every data access in this class; the constructor
        /// does not check it for null.
        /// </summary>
        protected Renterel.DataLayer.Tables.ValutaTable DLTable;

        /// <summary>
        /// Called before every insert and update; returning true keeps that item out of the table
        /// call, the hooks and the change event.
        /// </summary>
        public abstract bool IsDuplicate(CommonTypes.Entities.Valuta item);

		#region Constructor
        internal ValutaBase(Administratie blRoot, Renterel.DataLayer.Tables.ValutaTable dlTable) : base(blRoot)
        {
            DLTable = dlTable;
        }
		#endregion

		#region Event Handling

        /// <summary>
        /// Handlers always receive a collection, even for a single-item change, because the
        /// single-item OnValutaChanged wraps the item first.
        /// </summary>
        public delegate void ValutaChangedHandler(CommonTypes.Data.Action action, CommonTypes.Entities.ValutaCollection items);

        public event ValutaChangedHandler ValutaChanged;

        /// <summary>
        /// Wraps the item in a one-element collection and forwards it to the collection overload,
        /// so the event is raised in one place.
        /// </summary>
        protected void OnValutaChanged(CommonTypes.Data.Action action, CommonTypes.Entities.Valuta item)
        {
            CommonTypes.Entities.ValutaCollection itemColl = new CommonTypes.Entities.ValutaCollection();
            itemColl.Add(item);
            OnValutaChanged(action, itemColl);
        }

        /// <summary>
        /// With no subscribers nothing happens; being virtual, a subclass can intercept or suppress
        /// the event.
        /// </summary>
        protected virtual void OnValutaChanged(CommonTypes.Data.Action action, CommonTypes.Entities.ValutaCollection items)
        {
            if (ValutaChanged != null)
            {
                ValutaChanged(action, items);
            }
        }

        /// <summary>
        /// Raises the event with the literal 0 as the action and an empty collection, which
        /// notifies listeners without naming any item.
        /// </summary>
        public void Reload()
        {
            OnValutaChanged(0, new CommonTypes.Entities.ValutaCollection());
        }

        /// <summary>
        /// Empty by default; a subclass overrides it to react to database events.
        /// </summary>
        public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
        {
			
        }
		#endregion
        #region Caching

		/// <summary>
		/// Returning null makes every select miss the cache and go to DLTable, unless a subclass
		/// overrides this together with AddToCache.
		/// </summary>
		protected virtual CommonTypes.Entities.Valuta FindInCache(int id)
		{
			return null;
		}

		/// <summary>
		/// Id 0 returns null without touching the table. Otherwise the cache is tried first, then
		/// DLTable.Select(id, false); a table hit is cached, and PostSelect runs on any found item.
		/// Example: id 7 not in cache leads to DLTable.Select(7, false), then AddToCache and
		/// PostSelect.
		/// </summary>
		internal virtual CommonTypes.Entities.Valuta _Select(int id)
		{
			CommonTypes.Entities.Valuta item = null;

			if (id == 0)
			{
				return item;
			}

			item = FindInCache(id);
			if (item == null)
			{
				item = DLTable.Select(id, false);
				
				if (item != null)
				{
					AddToCache(item);
				}
			}
			if (item != null) 
			{
				PostSelect(item);
			}
			return item;
		}

		/// <summary>
		/// Unlike _Select, this skips the cache both ways and passes true to the table; id 0 still
		/// returns null.
		/// </summary>
		internal virtual CommonTypes.Entities.Valuta _SelectDeleted(int id)
		{
			CommonTypes.Entities.Valuta item = null;

			if (id == 0)
			{
				return item;
			}
			
			item = DLTable.Select(id, true);

			if (item != null) 
			{
				PostSelect(item);
			}
			return item;
		}

		/// <summary>
		/// Splits the ids into cache hits and misses and fetches all misses in one table call. The
		/// result holds the cached items first and then the fetched ones, not the order of ids.
		/// Example: ids {3,5,9} with only 5 cached gives [5], then the table rows for {3,9}.
		/// PostSelect runs on every item, cached ones included.
		/// </summary>
		internal virtual CommonTypes.Entities.ValutaCollection _Select(MelriNor.Data.IntCollection ids)
		{
			CommonTypes.Entities.ValutaCollection items = new CommonTypes.Entities.ValutaCollection();

			if (ids.Count == 0)
			{
				return items;
			}
			
			//cache
			MelriNor.Data.IntCollection itemsToSelect = new MelriNor.Data.IntCollection();
			foreach (int id in ids)
			{
				CommonTypes.Entities.Valuta item = FindInCache(id);
				if (item != null) 
				{
					items.Add(item);
				} 
				else 
				{
					itemsToSelect.Add(id);
				}
			}

			if (itemsToSelect.Count > 0)
			{
				CommonTypes.Entities.ValutaCollection tmpItems = DLTable.Select(itemsToSelect, false);
				AddToCache(tmpItems);
				items.Add(tmpItems);
			}

			PostSelect(items);
			return items;
		}

		/// <summary>
		/// No cache use; the empty collection built here is replaced by whatever the table returns,
		/// and PostSelect is skipped if that is null.
		/// </summary>
		internal virtual CommonTypes.Entities.ValutaCollection _SelectDeleted(MelriNor.Data.IntCollection ids)
		{
			CommonTypes.Entities.ValutaCollection items = new CommonTypes.Entities.ValutaCollection();

			if (ids.Count == 0)
			{
				return items;
			}
			
			items = DLTable.Select(ids, true);

			if (items != null) 
			{
				PostSelect(items);
			}
			return items;
		}
		#endregion
		
		#region Query

		/// <summary>
		/// Access is checked here but not in _SelectID; a denied read gets an empty collection, and
		/// this overload passes 0 as the count.
		/// </summary>
		public CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return new CommonTypes.Entities.HierarchicalBaseEntityCollection();
			}

			return _SelectID(q, 0);
		}

		public CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q, int count)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return new CommonTypes.Entities.HierarchicalBaseEntityCollection();
			}

			return _SelectID(q, count);
		}

		internal CommonTypes.Entities.HierarchicalBaseEntityCollection _SelectID(CommonTypes.Clauses.Query q, int count)
		{
			return DLTable.SelectID(q, count);
		}

		/// <summary>
		/// Query selects bypass the cache and do not fill it; only PostSelect runs on the result.
		/// </summary>
		internal virtual CommonTypes.Entities.ValutaCollection _Select(CommonTypes.Clauses.Query q, int count)
		{
			CommonTypes.Entities.ValutaCollection items = DLTable.Select(q, count);

			if (items != null) 
			{
				PostSelect(items);
			}
			return items;
		}

		internal virtual CommonTypes.Entities.ValutaCollection _Select(CommonTypes.Clauses.Query q)
		{
            CommonTypes.Entities.ValutaCollection items = DLTable.Select(q);

			if (items != null) 
			{
				PostSelect(items);
			}
			return items;
		}
		#endregion

		#region Undelete

		/// <summary>
		/// The table undelete runs before the read-back, so _Select, PostUpdate and the event see
		/// the records as they are after the undelete.
		/// </summary>
		internal virtual void _Undelete(MelriNor.Data.IntCollection ids)
		{
			DLTable.Undelete(ids);
			CommonTypes.Entities.ValutaCollection items = _Select(ids);
			PostUpdate(items, CommonTypes.Data.Action.Undelete);
		}

		/// <summary>
		/// Same order as the collection form; the single item is wrapped so PostUpdate raises the
		/// event once.
		/// </summary>
		internal virtual void _Undelete(int id)
		{
			DLTable.Undelete(id);
			CommonTypes.Entities.Valuta item = _Select(id);
            PostUpdate(new CommonTypes.Entities.ValutaCollection(item), CommonTypes.Data.Action.Undelete);
		} 
		#endregion

		#region Delete

		/// <summary>
		/// The item is read before FlagDelete so PreUpdate, PostUpdate and the event get it as it
		/// was. PostUpdate and the event run whatever DeleteResult the table returns.
		/// </summary>
		internal virtual CommonTypes.Data.DeleteResult _Delete(int id, CommonTypes.Data.DeletedBy deletedBy)
		{
            CommonTypes.Entities.Valuta item = _Select(id);
			PreUpdate(item, CommonTypes.Data.Action.Delete);

			CommonTypes.Data.DeleteResult result = DLTable.FlagDelete(id, deletedBy);

            PostUpdate(new CommonTypes.Entities.ValutaCollection(item), CommonTypes.Data.Action.Delete);

			return result;
		}

		internal virtual CommonTypes.Data.DeleteResult _Delete(MelriNor.Data.IntCollection ids, CommonTypes.Data.DeletedBy deletedBy)
		{
			CommonTypes.Entities.ValutaCollection items = _Select(ids);
			PreUpdate(items, CommonTypes.Data.Action.Delete);
			
			CommonTypes.Data.DeleteResult result = DLTable.FlagDelete(ids, deletedBy);

			PostUpdate(items, CommonTypes.Data.Action.Delete);

			return result;
		}

		/// <summary>
		/// A denied delete returns DeleteResult(0) and leaves the table, the hooks and the event
		/// untouched.
		/// </summary>
		public virtual CommonTypes.Data.DeleteResult Delete(MelriNor.Data.IntCollection ids, CommonTypes.Data.DeletedBy deletedBy)
		{
			if (!_GetAccess("", "", true, "d"))
			{
				return new CommonTypes.Data.DeleteResult(0);
			}

			return _Delete(ids, deletedBy);
		}
		#endregion
		
		#region Transactions

		/// <summary>
		/// A duplicate sets Success false and skips PreUpdate, the table, PostUpdate and the event.
		/// Otherwise res.Id is taken from item.ID after DLTable.Insert returns. SetState runs on
		/// both paths.
		/// </summary>
		internal virtual CommonTypes.Data.TransactionResult _Insert(CommonTypes.Entities.Valuta item, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();
			if (!IsDuplicate(item))
			{
				PreUpdate(item, CommonTypes.Data.Action.Insert);

				res = DLTable.Insert(item, keepCM); 
			    res.Id = item.ID;
	
				PostUpdate(new CommonTypes.Entities.ValutaCollection(item), CommonTypes.Data.Action.Insert);
			}
			else
			{
				res.Success = false;
			}

			res.SetState();
			return res;
		}

		/// <summary>
		/// Duplicates are dropped silently rather than failing the batch. Example: three items with
		/// one duplicate insert two, and the hooks and event see only those two. Success is false
		/// only when no item is left, including for an empty input.
		/// </summary>
		internal virtual CommonTypes.Data.TransactionResult _Insert(CommonTypes.Entities.ValutaCollection items, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();

			CommonTypes.Entities.ValutaCollection tempColl = new CommonTypes.Entities.ValutaCollection();
			foreach (CommonTypes.Entities.Valuta item in items)
			{
				if (!IsDuplicate(item))
				{
					tempColl.Add(item);
				}
			}

			if (tempColl.Count == 0)
			{
				res.Success = false;
			}
			else
			{
				PreUpdate(tempColl, CommonTypes.Data.Action.Insert);

				res = DLTable.Insert(tempColl, keepCM); 

				PostUpdate(tempColl, CommonTypes.Data.Action.Insert);
			}
			
			res.SetState();
			return res;
		}

		/// <summary>
		/// Same filtering as the batch insert: duplicates are skipped, and Success is false only if
		/// nothing remains to update.
		/// </summary>
		internal virtual CommonTypes.Data.TransactionResult _Update(CommonTypes.Entities.ValutaCollection items, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();

			CommonTypes.Entities.ValutaCollection tempColl = new CommonTypes.Entities.ValutaCollection();
			foreach (CommonTypes.Entities.Valuta item in items)
			{
				if (!IsDuplicate(item))
				{
					tempColl.Add(item);
				}
			}

			if (tempColl.Count == 0)
			{
				res.Success = false;
			}
			else
			{
				PreUpdate(tempColl, CommonTypes.Data.Action.Update);

				res = DLTable.Update(tempColl, keepCM); 

				PostUpdate(tempColl, CommonTypes.Data.Action.Update);
			}

			res.SetState();
			return res;
		}

		/// <summary>
		/// Mirrors the single-item insert: a duplicate gives Success false with no table call, and
		/// res.Id comes from item.ID after the update.
		/// </summary>
		internal virtual CommonTypes.Data.TransactionResult _Update(CommonTypes.Entities.Valuta item, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();
			if (!IsDuplicate(item))
			{
				PreUpdate(item, CommonTypes.Data.Action.Update);

				res = DLTable.Update(item, keepCM); 
			    res.Id = item.ID;
	
				PostUpdate(new CommonTypes.Entities.ValutaCollection(item), CommonTypes.Data.Action.Update);
			}
			else
			{
				res.Success = false;
			}

			res.SetState();
			return res;
		}

		#endregion
       
		#region ClauseRelated

        /// <summary>
        /// Maps a filter name to a one-clause collection; a cmt of 0 becomes Equals and any other
        /// match type is kept. Example: name code3 with cmt 0 yields an Equals clause on
        /// ClauseEntity.Code3. Names not listed return null; the switch is case-sensitive.
        /// </summary>
        protected override CommonTypes.Clauses.ClauseCollection ProcessFilterValue(string name, string value, CommonTypes.Clauses.ClauseMatchType cmt, MelriNor.Xml.Node filterNode)
        {
            switch (name)
            {
            case "id":
                return new ClauseCollection(new Clause(ClauseEntity.ID, new MelriNor.Data.StringCollection(value), cmt == 0 ? ClauseMatchType.Equals : cmt));
            case "code3":
                return new ClauseCollection(new Clause(ClauseEntity.Code3, new MelriNor.Data.StringCollection(value), cmt == 0 ? ClauseMatchType.Equals : cmt));
            case "code1":
                return new ClauseCollection(new Clause(ClauseEntity.Code1, new MelriNor.Data.StringCollection(value), cmt == 0 ? ClauseMatchType.Equals : cmt));
            case "description":
                return new ClauseCollection(new Clause(ClauseEntity.Description, new MelriNor.Data.StringCollection(value), cmt == 0 ? ClauseMatchType.Equals : cmt));
            case "deleted":
                return new ClauseCollection(new Clause(ClauseEntity.Deleted, new MelriNor.Data.StringCollection(value), cmt == 0 ? ClauseMatchType.Equals : cmt));
            default:
                return null;
            }
        }
		#endregion
        
		#region Inherited functions

		/// <summary>
		/// A denied single read returns null, the same as a missing id, so callers cannot tell the
		/// two apart; the collection reads return an empty collection instead.
		/// </summary>
		public CommonTypes.Entities.Valuta SelectDeleted(int id)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return null;
			}

			return _SelectDeleted(id);
		}

		public virtual CommonTypes.Entities.Valuta Select(int id)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return null;
			}

			return _Select(id);
		}

		public CommonTypes.Entities.ValutaCollection Select(MelriNor.Data.IntCollection ids)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return new CommonTypes.Entities.ValutaCollection();
			}

			return _Select(ids);
		}

		public virtual CommonTypes.Entities.ValutaCollection SelectDeleted(MelriNor.Data.IntCollection ids)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return new CommonTypes.Entities.ValutaCollection();
			}

			return _SelectDeleted(ids);
		}

		public virtual CommonTypes.Entities.ValutaCollection Select(CommonTypes.Clauses.Query q)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return new CommonTypes.Entities.ValutaCollection();
			}

			return _Select(q);
		}

		public virtual CommonTypes.Entities.ValutaCollection Select(CommonTypes.Clauses.Query q, int count)
		{
			if (!_GetAccess("", "", true, "r"))
			{
				return new CommonTypes.Entities.ValutaCollection();
			}

			return _Select(q, count);
		}

		
		/// <summary>
		/// Purge goes straight to DLTable with no PreUpdate, PostUpdate or ValutaChanged, unlike
		/// Delete.
		/// </summary>
		public CommonTypes.Data.DeleteResult Purge(int id)
		{
			if (!_GetAccess("", "", true, "d"))
			{
				return new CommonTypes.Data.DeleteResult(0);
			}

			return DLTable.Purge(id);
		}

		public CommonTypes.Data.DeleteResult Purge(MelriNor.Data.IntCollection ids)
		{
			if (!_GetAccess("", "", true, "d"))
			{
				return new CommonTypes.Data.DeleteResult(0);
			}

			return DLTable.Purge(ids);
		}

		public virtual CommonTypes.Data.DeleteResult Delete(int id, CommonTypes.Data.DeletedBy deletedBy)
		{
			if (!_GetAccess("", "", true, "d"))
			{
				return new CommonTypes.Data.DeleteResult(0);
			}

			return _Delete(id, deletedBy);
		}

		/// <summary>
		/// Passes keepCM false; keepCM goes to DLTable unchanged.
		/// </summary>
		public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.Valuta item)
		{
			return Insert(item, false);
		}

		/// <summary>
		/// On denial it returns a failed TransactionResult with zeros and a zero TimeSpan, before
		/// IsDuplicate is called.
		/// </summary>
		protected CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.Valuta item, bool keepCM)
		{
			if (!_GetAccess("", "", true, "c"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0) );
			}

			return _Insert(item, keepCM);
		}

		public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.ValutaCollection items)
		{
            return Insert(items, false);
		}
		/// <summary>
		/// Unlike the single-item overload with keepCM, this collection overload is public.
		/// </summary>
		public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.ValutaCollection items, bool keepCM)
		{
			if (!_GetAccess("", "", true, "c"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0));
			}

			return _Insert(items, keepCM);
		}

		public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.Valuta item)
		{
			return Update(item, false);
		}

		/// <summary>
		/// Update uses the "w" access mode, while insert uses "c".
		/// </summary>
		public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.Valuta item, bool keepCM)
		{
			if (!_GetAccess("", "", true, "w"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0));
			}

			return _Update(item, keepCM);
		}

		public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.ValutaCollection items)
		{
			return Update(items, false);
		}
		
		public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.ValutaCollection items, bool keepCM)
		{
			if (!_GetAccess("", "", true, "w"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, new TimeSpan(0));
			}

			return _Update(items, keepCM);
		}

		/// <summary>
		/// Returns a new Valuta with its constructor defaults; nothing is saved.
		/// </summary>
		public virtual CommonTypes.Entities.Valuta CreateEmptyItem() 
		{
			return new CommonTypes.Entities.Valuta();
		}

		#endregion
        
		#region "PrePost"
		/// <summary>
		/// Empty hook; the collection overload calls it per item, so a subclass only needs to
		/// override this one to cache batch results too.
		/// </summary>
		internal virtual void AddToCache(CommonTypes.Entities.Valuta item)
		{
		}
		internal virtual void AddToCache(CommonTypes.Entities.ValutaCollection items)
		{
			foreach (CommonTypes.Entities.Valuta item in items)
			{
				AddToCache(item);
			}
		}
		/// <summary>
		/// Calls the single-item hook for each item in collection order.
		/// </summary>
		internal virtual void PostSelect(CommonTypes.Entities.ValutaCollection items)
		{
			foreach (CommonTypes.Entities.Valuta item in items)
			{
				PostSelect(item);
			}
		}
		internal virtual void PostSelect(CommonTypes.Entities.Valuta item)
		{
		}
		/// <summary>
		/// Runs before the table call; the batch overload calls it once per item.
		/// </summary>
		internal virtual void PreUpdate(CommonTypes.Entities.Valuta item, CommonTypes.Data.Action action)
		{
		}
		internal virtual void PreUpdate(CommonTypes.Entities.ValutaCollection items, CommonTypes.Data.Action action)
		{
			foreach (CommonTypes.Entities.Valuta item in items)
			{
				PreUpdate(item, action);
			}
		}
		/// <summary>
		/// Raises the event with an empty collection for the given action.
		/// </summary>
		internal void PostUpdate(CommonTypes.Data.Action action)
		{
			PostUpdate(new CommonTypes.Entities.ValutaCollection(), action);
		}
		/// <summary>
		/// All per-item hooks finish before the event fires once for the whole collection, so
		/// handlers see items after every hook has run.
		/// </summary>
		internal virtual void PostUpdate(CommonTypes.Entities.ValutaCollection items, CommonTypes.Data.Action action)
		{
			foreach (CommonTypes.Entities.Valuta item in items)
			{
				PostUpdate(item, action);
			}

			OnValutaChanged(action, items);
		}
		internal virtual void PostUpdate(CommonTypes.Entities.Valuta item, CommonTypes.Data.Action action)
		{
		}

		#endregion

		/// <summary>
		/// Empty by default; a subclass overrides it for setup.
		/// </summary>
		public virtual void Init()
		{
		}

        /// <summary>
        /// Sets one property by key. For the string fields null clears the field and any other
        /// value uses ToString. For deleted, null becomes 0, an int is taken as is, and anything
        /// else is passed through MelriNor.Conversions.StringToInt. Unknown keys change nothing.
        /// </summary>
        internal virtual void SetValue(CommonTypes.Entities.Valuta item, string key, object value, string valuta)
        {
            switch (key)
            {
            case "code3":
                if (value == null) { item.Code3 = null; } else { item.Code3 = value.ToString(); }
                break;
            case "code1":
                if (value == null) { item.Code1 = null; } else { item.Code1 = value.ToString(); }
                break;
            case "description":
                if (value == null) { item.Description = null; } else { item.Description = value.ToString(); }
                break;
            case "deleted":
                if (value == null) { item.Deleted = 0; } else if (value is int) { item.Deleted = (int)value; } else { item.Deleted = MelriNor.Conversions.StringToInt(value.ToString()); };
                break;
            }
        }
	}
}
