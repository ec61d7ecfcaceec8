/*
 * Gives the business layer its access to ShopData records through a ShopDataTable. Public methods
 * check a permission with _GetAccess and then call internal underscore methods, which call the
 * table and wrap the calls in hook methods. Reads go from FindInCache to the table, then to
 * AddToCache and PostSelect. Writes go through IsDuplicate, PreUpdate, the table and then
 * PostUpdate, which raises ShopDataChanged with the action and the affected items. The cache and
 * hook methods are empty here and IsDuplicate is abstract, so subclasses supply caching, duplicate
 * rules and per-item processing.
 */
using System;
using System.Data;
using System.Data.OleDb;

using MelriNor;
using MelriNor.Data;

using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;

using Renterel.DataLayer.Tables;

using Action = CommonTypes.Data.Action;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public abstract class ShopDataBase : AdministratieBase
	{
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "ShopData";
		#region Data members
		/// <summary>
		/// Data-layer table that every read and write in this class goes through; set once by the
		/// constructor.
		/// </summary>
		protected ShopDataTable DLTable;
		#endregion

		#region Constructors & Destructor
		internal ShopDataBase(Administratie blRoot, ShopDataTable dlTable)
			: base(blRoot)
		{
			DLTable = dlTable;
		}
		#endregion

		#region Code & Events
		/// <summary>
		/// For a single-item change the collection holds that one item; Reload and
		/// PostUpdate(Action) send an empty collection.
		/// </summary>
		public delegate void ShopDataChangedHandler(Action action, ShopDataCollection items);

		public event ShopDataChangedHandler ShopDataChanged;
		/// <summary>
		/// Wraps the single item in a one-element collection, so subscribers always receive a
		/// collection.
		/// </summary>
		protected void OnShopDataChanged(Action action, CommonTypes.Entities.ShopData item)
		{
			ShopDataCollection items = new ShopDataCollection();
			items.Add(item);
			OnShopDataChanged(action, items);
		}

		/// <summary>
		/// Raises nothing when no handler is subscribed; subclasses can override it to act around
		/// the notification.
		/// </summary>
		protected virtual void OnShopDataChanged(Action action, ShopDataCollection items)
		{
			if (ShopDataChanged != null)
			{
				ShopDataChanged(action, items);
			}
		}
        /// <summary>
        /// Raises the event with Action.Reload and an empty collection; nothing is read from the
        /// table.
        /// </summary>
        public void Reload()
        {
            OnShopDataChanged(Action.Reload, new ShopDataCollection());
        }

		/// <summary>
		/// Empty here; subclasses override it to react to database events.
		/// </summary>
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
		}
		#endregion
		#region Select
		/// <summary>
		/// Always returns null here, so without an override every id-based select reaches the
		/// table.
		/// </summary>
		protected virtual CommonTypes.Entities.ShopData FindInCache(int id)
		{
			return null;
		}
		/// <summary>
		/// Id 0 returns null with no lookup. Otherwise the cache is tried first and the table only
		/// on a miss, passing false where _SelectDeleted passes true. A row found in the table is
		/// added to the cache, and PostSelect runs on the result whether it came from cache or
		/// table.
		/// </summary>
		internal virtual CommonTypes.Entities.ShopData _Select(int id)
		{
			CommonTypes.Entities.ShopData i = null;

			if (id == 0)
			{
				return i;
			}

			i = FindInCache(id);
			if (i == null)
			{
				i = DLTable.Select(id, false);
				if (i != null)
				{
					AddToCache(i);
				}
			}
			if (i != null)
			{
				PostSelect(i);
			}
			return i;
		}
		/// <summary>
		/// Skips the cache in both directions: it does not look there first and does not add the
		/// row afterwards.
		/// </summary>
		internal virtual CommonTypes.Entities.ShopData _SelectDeleted(int id)
		{
			CommonTypes.Entities.ShopData i = null;

			if (id == 0)
			{
				return i;
			}

			i = DLTable.Select(id, true);
			if (i != null)
			{
				PostSelect(i);
			}

			return i;
		}
		/// <summary>
		/// Splits the ids into cache hits and misses and fetches all misses in one table call.
		/// Example: ids {1,2,3} with only 2 cached gives 2 first, then whatever the table returns
		/// for 1 and 3, so the order is not the input order. Ids the table does not return are
		/// simply absent, and PostSelect runs once over the combined collection.
		/// </summary>
		internal virtual ShopDataCollection _Select(IntCollection ids)
		{
			ShopDataCollection items = new ShopDataCollection();
			if (ids.Count == 0)
			{
				return items;
			}

			IntCollection missers = new IntCollection();
			foreach (int id in ids)
			{
				CommonTypes.Entities.ShopData item = FindInCache(id);
				if (item != null)
				{
					items.Add(item);
				}
				else
				{
					missers.Add(id);
				}
			}
			if (missers.Count > 0)
			{
				ShopDataCollection newItems = DLTable.Select(missers, false);
				AddToCache(newItems);
				items.Add(newItems);
			}
			PostSelect(items);
			return items;
		}

		/// <summary>
		/// An empty id list returns an empty collection without a table call; the null check guards
		/// PostSelect.
		/// </summary>
		internal virtual ShopDataCollection _SelectDeleted(IntCollection ids)
		{
			ShopDataCollection items = new ShopDataCollection();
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
		/// <summary>
		/// A denied read returns an empty collection rather than null; this overload passes count
		/// 0.
		/// </summary>
		public HierarchicalBaseEntityCollection SelectID(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();

			return _SelectID(q, 0);
		}
		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();

			return _SelectID(q, count);
		}
		/// <summary>
		/// Goes straight to the table, with no access check and no hooks.
		/// </summary>
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return DLTable.SelectID(q, count);
		}

		/// <summary>
		/// Query results bypass the cache in both directions, but still get PostSelect.
		/// </summary>
		internal virtual ShopDataCollection _Select(Query q, int count)
		{
			ShopDataCollection items = DLTable.Select(q, count);
			if (items != null)
			{
				PostSelect(items);
			}

			return items;
		}
		internal virtual ShopDataCollection _Select(Query q)
		{
			ShopDataCollection items = DLTable.Select(q);
			if (items != null)
			{
				PostSelect(items);
			}

			return items;
		}
		#endregion
		#region Delete
		/// <summary>
		/// Re-reads the records after undeleting so that PostUpdate and ShopDataChanged receive the
		/// items; the re-read goes through _Select and therefore checks the cache first.
		/// </summary>
		internal virtual void _Undelete(IntCollection ids)
		{
			DLTable.Undelete(ids);
			ShopDataCollection items = _Select(ids);
			PostUpdate(items, Action.Undelete);
		}
		internal virtual void _Undelete(int id)
		{
			DLTable.Undelete(id);
			CommonTypes.Entities.ShopData item = _Select(id);
			PostUpdate(new ShopDataCollection(item), Action.Undelete);
		}
		/// <summary>
		/// The item is read before FlagDelete so that PreUpdate and PostUpdate see the record as it
		/// was. The table's result is returned unchanged.
		/// </summary>
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			CommonTypes.Entities.ShopData item = _Select(id);
			PreUpdate(item, Action.Delete);
			DeleteResult result = DLTable.FlagDelete(id, deletedBy);
			PostUpdate(new ShopDataCollection(item), Action.Delete);
			return result;
		}
		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			ShopDataCollection items = _Select(ids);
			PreUpdate(items, Action.Delete);
			DeleteResult result = DLTable.FlagDelete(ids, deletedBy);
			PostUpdate(items, Action.Delete);
			return result;
		}

		/// <summary>
		/// A denied delete returns a DeleteResult built with 0 and touches nothing.
		/// </summary>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);

			return _Delete(ids, deletedBy);
		}
		#endregion
		#region Insert
		/// <summary>
		/// A duplicate gives Success false with no hooks and no table call. Otherwise the table
		/// inserts the item and the result's Id is read from item.ID after that call. SetState runs
		/// on both paths.
		/// </summary>
		internal virtual TransactionResult _Insert(CommonTypes.Entities.ShopData item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			if (!IsDuplicate(item))
			{
				PreUpdate(item, Action.Insert);
				result = DLTable.Insert(item, keepCM);
				result.Id = item.ID;
				PostUpdate(new ShopDataCollection(item), Action.Insert);
			}
			else
			{
				result.Success = false;
			}

			result.SetState();
			return result;
		}
		/// <summary>
		/// Duplicates are dropped silently. Example: three items with one duplicate insert two, and
		/// the result does not say which one was skipped. Success is false only when every item is
		/// a duplicate, and the result's Id is not set here.
		/// </summary>
		internal virtual TransactionResult _Insert(ShopDataCollection items, bool keepCM)
		{
			TransactionResult result = new TransactionResult();
			ShopDataCollection insertItems = new ShopDataCollection();
			foreach (CommonTypes.Entities.ShopData item in items)
			{
				if (!IsDuplicate(item))
				{
					insertItems.Add(item);
				}
			}

			if (insertItems.Count == 0)
			{
				result.Success = false;
			}
			else
			{
				PreUpdate(insertItems, Action.Insert);
				result = DLTable.Insert(insertItems, keepCM);
				PostUpdate(insertItems, Action.Insert);
			}

			result.SetState();
			return result;
		}
		#endregion

		#region Update
		/// <summary>
		/// Only items that pass IsDuplicate go to PreUpdate and the table; if none pass, Success is
		/// false and nothing is written.
		/// </summary>
		internal virtual TransactionResult _Update(ShopDataCollection items, bool keepCM)
		{
			TransactionResult result = new TransactionResult();
			ShopDataCollection updateItems = new ShopDataCollection();
			foreach (CommonTypes.Entities.ShopData item in items)
			{
				if (!IsDuplicate(item))
				{
					updateItems.Add(item);
				}
			}

			if (updateItems.Count == 0)
			{
				result.Success = false;
			}
			else
			{

				PreUpdate(updateItems, Action.Update);
				result = DLTable.Update(updateItems, keepCM);
				PostUpdate(items, Action.Update);
			}

			result.SetState();
			return result;
		}
		/// <summary>
		/// Same flow as the single-item insert: a duplicate gives Success false, otherwise update,
		/// copy item.ID into the result, then PostUpdate.
		/// </summary>
		internal virtual TransactionResult _Update(CommonTypes.Entities.ShopData item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			if (!IsDuplicate(item))
			{
				PreUpdate(item, Action.Update);
				result = DLTable.Update(item, keepCM);
				result.Id = item.ID;
				PostUpdate(new ShopDataCollection(item), Action.Update);
			}
			else
			{
				result.Success = false;
			}

			result.SetState();
			return result;
		}
		/// <summary>
		/// Check duplicates. Returns true if there are duplicates
		/// </summary>
		public abstract bool IsDuplicate(CommonTypes.Entities.ShopData item);

		#endregion
		#region ProcessFilterValue
		/// <summary>
		/// Maps lowercase filter names to clause entities with the value as a single string.
		/// ClauseMatchType.None becomes Equals, other match types pass through, and unknown names
		/// return null.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value,
			ClauseMatchType cmt, MelriNor.Xml.Node filterNode)
		{
			switch (name)
			{
				case "id":
					return new ClauseCollection(new Clause(ClauseEntity.ID,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "cboid":
					return new ClauseCollection(new Clause(ClauseEntity.CBoID,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "newcboid":
					return new ClauseCollection(new Clause(ClauseEntity.NewCBoID,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "debcode":
					return new ClauseCollection(new Clause(ClauseEntity.DebCode,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "data":
					return new ClauseCollection(new Clause(ClauseEntity.Data,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "status":
					return new ClauseCollection(new Clause(ClauseEntity.Status,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "table":
					return new ClauseCollection(new Clause(ClauseEntity.Table,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));
				case "date":
					return new ClauseCollection(new Clause(ClauseEntity.Date,
						new StringCollection(value),
						(cmt == ClauseMatchType.None) ? ClauseMatchType.Equals : cmt));

				default:
					return null;
			}
		}
		#endregion
		#region Select, Get, Insert, Update, Delete

		/// <summary>
		/// A denied read returns null, matching Select(int).
		/// </summary>
		public CommonTypes.Entities.ShopData SelectDeleted(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;

			return _SelectDeleted(id);
		}

		/// <summary>
		/// Overridable entry point for a single read; the access check precedes the cache lookup.
		/// </summary>
		public virtual CommonTypes.Entities.ShopData Select(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;

			return _Select(id);
		}
		/// <summary>
		/// A denied read returns an empty collection rather than null.
		/// </summary>
		public ShopDataCollection Select(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ShopDataCollection();

			return _Select(ids);
		}
		public virtual ShopDataCollection SelectDeleted(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ShopDataCollection();

			return _SelectDeleted(ids);
		}

		public virtual ShopDataCollection Select(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ShopDataCollection();

			return _Select(q);
		}

		public virtual ShopDataCollection Select(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ShopDataCollection();

			return _Select(q, count);
		}

		/// <summary>
		/// Calls the table directly: no item is read, no PreUpdate or PostUpdate runs, and
		/// ShopDataChanged is not raised.
		/// </summary>
		public DeleteResult Purge(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);

			return DLTable.Purge(id);
		}
		public DeleteResult Purge(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			return DLTable.Purge(ids);
		}
		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);

			return _Delete(id, deletedBy);
		}
		/// <summary>
		/// Public callers always insert with keepCM false; the keepCM overload is protected.
		/// </summary>
		public TransactionResult Insert(CommonTypes.Entities.ShopData item)
		{
			return Insert(item, false);
		}
		/// <summary>
		/// A denied insert returns a TransactionResult built from false, two zeros and a zero
		/// TimeSpan, without calling the table.
		/// </summary>
		protected TransactionResult Insert(CommonTypes.Entities.ShopData item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return _Insert(item, keepCM);
		}
		public TransactionResult Insert(ShopDataCollection items)
		{
			return Insert(items, false);
		}

		/// <summary>
		/// Unlike the single-item form, this keepCM overload is public.
		/// </summary>
		public TransactionResult Insert(ShopDataCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return _Insert(items, keepCM);
		}
		public TransactionResult Update(CommonTypes.Entities.ShopData item)
		{
			return Update(item, false);
		}
		/// <summary>
		/// A denied update returns the same failed TransactionResult as a denied insert.
		/// </summary>
		public TransactionResult Update(CommonTypes.Entities.ShopData item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return _Update(item, keepCM);
		}
		public TransactionResult Update(ShopDataCollection items)
		{
			return Update(items, false);
		}
		public TransactionResult Update(ShopDataCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return _Update(items, keepCM);
		}
		#endregion
		#region Type Specific Code

        /// <summary>
        /// Returns a fresh ShopData; subclasses can override it to pre-fill fields.
        /// </summary>
        public virtual CommonTypes.Entities.ShopData CreateEmptyItem()
        {
            return new CommonTypes.Entities.ShopData();
        }

		/// <summary>
		/// No-op here; _Select calls it after table reads so that subclasses can keep a cache.
		/// </summary>
		internal virtual void AddToCache(CommonTypes.Entities.ShopData item)
		{
		}
		/// <summary>
		/// Forwards each item to the single-item overload, so a subclass only needs to override
		/// that one.
		/// </summary>
		internal virtual void AddToCache(ShopDataCollection items)
		{
			foreach (CommonTypes.Entities.ShopData i in items)
			{
				AddToCache(i);
			}
		}

		/// <summary>
		/// Forwards each item to the single-item PostSelect, which is a no-op unless overridden.
		/// </summary>
		internal virtual void PostSelect(ShopDataCollection items)
		{
			foreach (CommonTypes.Entities.ShopData i in items)
			{
				PostSelect(i);
			}
		}
		internal virtual void PostSelect(CommonTypes.Entities.ShopData item)
		{
		}
		/// <summary>
		/// No-op here; it runs before every insert, update and flag-delete, with the action that is
		/// about to happen.
		/// </summary>
		internal virtual void PreUpdate(CommonTypes.Entities.ShopData item, Action action)
		{
		
		}
		internal virtual void PreUpdate(ShopDataCollection items, Action action)
		{
			foreach (CommonTypes.Entities.ShopData i in items)
			{
				PreUpdate(i, action);
			}
		}
		/// <summary>
		/// Raises the event with an empty collection; no per-item hook runs.
		/// </summary>
		internal void PostUpdate(Action action)
		{
			PostUpdate(new ShopDataCollection(), action);
		}
		/// <summary>
		/// Runs the per-item hook for every item first, then raises one event for the whole
		/// collection.
		/// </summary>
		internal virtual void PostUpdate(ShopDataCollection items, Action action)
		{
			foreach (CommonTypes.Entities.ShopData i in items)
			{
				PostUpdate(i, action);
			}

			OnShopDataChanged(action, items);
		}
		internal virtual void PostUpdate(CommonTypes.Entities.ShopData item, Action action)
		{
		}

		/// <summary>
		/// Empty here; subclasses can override it.
		/// </summary>
		public virtual void Init()
		{
		}
		#endregion

		#region GetFunctions
		/// <summary>
		/// Sets one field from a lowercase key; keys that match no case leave the item unchanged,
		/// and "id" is not among them.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.ShopData item, string key, object value, string valuta)
		{
			switch (key)
			{
				case "cboid":
					if (value == null)
						item.CBoID = null;
					else
						item.CBoID = value.ToString();
					return;
				case "newcboid":
					if (value == null)
						item.NewCBoID = null;
					else
						item.NewCBoID = value.ToString();
					return;
				case "debcode":
					if (value == null)
						item.DebCode = null;
					else
						item.DebCode = value.ToString();
					return;
				case "data":
					// Null becomes an empty "<data />" document, not null. An existing Document is
					// assigned as is, and anything else is parsed from its string form.
					if (value == null)
						item.Data = new MelriNor.Xml.Document("<data />");
					else if (value is MelriNor.Xml.Document)
						item.Data = (MelriNor.Xml.Document)value;
					else
						item.Data = new MelriNor.Xml.Document(value.ToString());
					return;
				case "status":
					// Null becomes 0 and a boxed int is used directly; anything else goes through
					// StringToInt on its string form.
					if (value == null)
						item.Status = 0;
					else if (value is System.Int32)
						item.Status = (int)value;
					else
						item.Status = Conversions.StringToInt(value.ToString());
					return;
				case "table":
					if (value == null)
						item.Table = null;
					else
						item.Table = value.ToString();
					return;
				case "date":
					// Null becomes the current UTC time, and Date or DateTime wrappers are
					// unwrapped to their Value.
					if (value == null)
						item.Date = System.DateTime.UtcNow;
					else if (value is CommonTypes.Entities.Date)
						item.Date = ((CommonTypes.Entities.Date)value).Value;
					else if (value is CommonTypes.Entities.DateTime)
						item.Date = ((CommonTypes.Entities.DateTime)value).Value;
					else if (value is System.DateTime)
						item.Date = (System.DateTime)value;
					else
					{
						// Other values are parsed with the business layer's configured date
						// format; text that does not parse falls back to the current UTC time
						// rather than failing.
						System.Nullable<System.DateTime> date = Conversions.StringToDate(value.ToString(), Administratie.BusinessLayer.DataFormat.DateFormat);
						if (date.HasValue)
							item.Date = date.Value;
						else
							item.Date = System.DateTime.UtcNow;
					}
					return;

			}
        }
		#endregion
    }
}
