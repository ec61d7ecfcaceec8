/*
 * Provides the business-layer data access for mutatie entries. The public Select, Insert, Update,
 * Delete and Purge methods check access rights through _GetAccess and then pass the call on. Most
 * go to an internal underscore method; Purge goes straight to the MutatieTable held in DLTable.
 * Reads look in the overridable cache first, fill it from the table and run PostSelect on what
 * they return. Inserts and updates drop items that IsDuplicate rejects, then call PreUpdate, write
 * to the table and finish in PostUpdate, which records a database event and raises MutatieChanged.
 * HandleDBEvent turns recorded events back into MutatieChanged notifications, and SetValue
 * converts loosely typed values into entity fields by key.
 */
using System;
using Renterel.DataLayer.Tables;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes.Data;
using Action = CommonTypes.Data.Action;
using Decimal = CommonTypes.Entities.Decimal;
using DateTime = CommonTypes.Entities.DateTime;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Definition of the Mutatie object.
	/// </summary>
	public abstract class MutatieBase : AdministratieBase
	{
		#region Static Members

		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "mutatie";

		#endregion

		#region Members

		/// <summary>
		/// The data-layer table that every select, insert, update, flag delete, undelete and purge
		/// goes through; assigned once by the constructor.
		/// </summary>
		protected MutatieTable				DLTable;

		#endregion

		#region Class Methods

		/// <summary>
		/// Implements a business-specific check for duplicates (identical content
		/// but not the same id).
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public abstract bool IsDuplicate(CommonTypes.Entities.Mutatie item);

		#endregion

		/// <summary>
		/// The owning Administratie goes to the base class; dlTable becomes DLTable.
		/// </summary>
		internal MutatieBase(Administratie blRoot, MutatieTable dlTable) : base(blRoot)
		{
			DLTable					= dlTable;
		}

		#region Public Events

		/// <summary>
		/// Listeners receive the action and the affected entries; for Reload and for
		/// PostUpdate(Action) the collection is empty.
		/// </summary>
		public delegate void MutatieChangedHandler(Action action, MutatieCollection items);

		public event MutatieChangedHandler			MutatieChanged;

		#endregion

		#region Private Event Handling

		/// <summary>
		/// Wraps a single entry in a one-item collection, so every notification reaches the
		/// collection overload that subclasses can override.
		/// </summary>
		protected void OnMutatieChanged(Action action, CommonTypes.Entities.Mutatie item)
		{
			MutatieCollection coll = new MutatieCollection();
			coll.Add(item);
			OnMutatieChanged(action, coll);
		}

		/// <summary>
		/// When the administration has DisableInternalEvents set, the notification is dropped, not
		/// queued. The null check skips raising the event when nobody has subscribed.
		/// </summary>
		protected virtual void OnMutatieChanged(Action action, MutatieCollection items)
		{
			if (!this.Administratie.DisableInternalEvents)
			{
				if (MutatieChanged != null)
				{
					MutatieChanged(action, items);
				}
			}
		}

		#endregion

		#region Internal Event Handling

		public void Reload()
		{
			// An empty collection with Action.Reload tells listeners to refresh everything rather
			// than a specific set of entries.
			OnMutatieChanged(Action.Reload, new MutatieCollection());
		}

		/// <summary>
		/// Turns a recorded database event back into a MutatieChanged notification, with EventData
		/// parsed into an IntCollection of IDs. Deleted entries are reported from their IDs without
		/// a select. Inserted, updated and undeleted entries are reread through _Select, cache
		/// first and then table, so PostSelect has run on them. Any other action, none included,
		/// raises nothing.
		/// </summary>
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
			Action a = Action.none;
			// The event code is split on underscores and the part after the first one names the
			// action, matching the "mutatie_" + action codes written by PostUpdate. A code without
			// an underscore leaves the action none, so no notification is raised.
			string[] split = de.EventCode.Split('_');
			if (split.Length > 1)
			{
				a = TranslateAction(split[1]);
			}

			switch (a)
			{
				case Action.Delete:
					// Built from the IDs alone; no select is made for deleted entries.
					IntCollection ids1 = new IntCollection(de.EventData);
					OnMutatieChanged(a, new MutatieCollection(ids1));
					break;
				case Action.Insert:
				case Action.Update:
				case Action.Undelete:
					IntCollection ids2 = new IntCollection(de.EventData);
					OnMutatieChanged(a, _Select(ids2));
					break;
			}
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Template Method: Override to implement Cache Retrieval. If this method
		/// returns NULL, object will be retrieved from database through DLTable.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		protected virtual CommonTypes.Entities.Mutatie FindInCache(int id)
		{
			// Returning null means there is no cache, so every lookup falls through to DLTable.
			return null;
		}

		/// <summary>
		/// Reads one entry from the cache first, then from the table with the flag false that
		/// _SelectDeleted sets to true. ID 0 returns null at once without touching the cache or the
		/// table. PostSelect runs on every hit, cache hits included, so a cached entry is
		/// post-processed again each time it is returned.
		/// </summary>
		internal virtual CommonTypes.Entities.Mutatie _Select(int id)
		{
			CommonTypes.Entities.Mutatie retval = null;

			if (id == 0)
			{
				return retval;
			}

			retval = FindInCache(id);

			if (retval == null)
			{
				// Only reached on a cache miss; a null table result is not cached.
				retval = DLTable.Select(id, false);
				if (retval != null)
				{
					AddToCache(retval);
				}
			}

			if (retval != null)
			{
				PostSelect(retval);
			}
			return retval;
		}

		/// <summary>
		/// Reads with the flag true and neither consults nor fills the cache; ID 0 returns null.
		/// </summary>
		internal virtual CommonTypes.Entities.Mutatie _SelectDeleted(int id)
		{
			CommonTypes.Entities.Mutatie retval = null;

			if (id == 0)
			{
				return retval;
			}

			retval = DLTable.Select(id, true);
			if (retval != null)
			{
				PostSelect(retval);
			}
			return retval;
		}

		/// <summary>
		/// Handling of large selects. Items are retrieved from cache if 
		/// available. Items not in cache are retrieved from the database
		/// in a single select.
		/// </summary>
		/// <param name="ids"></param>
		/// <returns></returns>
		internal virtual MutatieCollection _Select(IntCollection ids)
		{
			MutatieCollection retval = new MutatieCollection();

			// An empty ID list returns an empty collection without touching the table or running
			// PostSelect.
			if (ids.Count == 0)
			{
				return retval;
			}

			// Worked example: for IDs 3, 7 and 9 with only 7 cached, 7 goes into retval and 3 and
			// 9 into missing. One table select fetches both, caches them and appends them, so the
			// result is ordered 7, 3, 9 rather than in input order.
			IntCollection missing = new IntCollection();
			
			foreach (int id in ids)
			{
				CommonTypes.Entities.Mutatie item = FindInCache(id);
				if (item != null)
				{
					retval.Add(item);
				}
				else
				{
					missing.Add(id);
				}
			}

			if (missing.Count > 0)
			{
				MutatieCollection fromDatabase = DLTable.Select(missing, false);
				AddToCache(fromDatabase);
				retval.Add(fromDatabase);
			}
			
			// PostSelect runs over cached and freshly read entries alike.
			PostSelect(retval);
			return retval;
		}

		/// <summary>
		/// Bypasses the cache for both reading and filling; the table result is returned as is, and
		/// PostSelect runs only when it is not null.
		/// </summary>
		internal virtual MutatieCollection _SelectDeleted(IntCollection ids)
		{
			MutatieCollection retval = new MutatieCollection();

			if (ids.Count == 0)
			{
				return retval;
			}

			retval = DLTable.Select(ids, true);
			if (retval != null)
			{
				PostSelect(retval);
			}
			return retval;
		}

		/// <summary>
		/// Returns the hierarchical ID list for a query rather than full entries; without a count,
		/// 0 is passed on. Denied read access yields an empty collection.
		/// </summary>
		public HierarchicalBaseEntityCollection SelectID(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new HierarchicalBaseEntityCollection();
			}

			return _SelectID(q, 0);
		}
	
		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new HierarchicalBaseEntityCollection();
			}

			return _SelectID(q, count);
		}
	
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return DLTable.SelectID(q, count);
		}

		/// <summary>
		/// Query reads go straight to the table, neither using nor filling the cache; PostSelect
		/// runs when a result comes back.
		/// </summary>
		internal virtual MutatieCollection _Select(Query q, int count)
		{
			MutatieCollection retval = DLTable.Select(q, count);
			if (retval != null)
			{
				PostSelect(retval);
			}
			return retval;
		}

		internal virtual MutatieCollection _Select(Query q)
		{
			MutatieCollection retval = DLTable.Select(q);
			if (retval != null)
			{
				PostSelect(retval);
			}
			return retval;
		}

		/// <summary>
		/// The table undelete comes before _Select, so the entries handed to PostUpdate are read
		/// back in their restored state.
		/// </summary>
		internal virtual void _Undelete(IntCollection ids)
		{
			DLTable.Undelete(ids);
			MutatieCollection items = _Select(ids);
			PostUpdate(items, Action.Undelete);
		}

		internal virtual void _Undelete(int id)
		{
			DLTable.Undelete(id);
			CommonTypes.Entities.Mutatie item = _Select(id);
			PostUpdate(new MutatieCollection(item), Action.Undelete);
		}

		/// <summary>
		/// The entry is read before it is flagged deleted, so PreUpdate and PostUpdate receive its
		/// data. Purge instead calls DLTable.Purge directly, without these hooks or events.
		/// </summary>
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			CommonTypes.Entities.Mutatie item = _Select(id);
			PreUpdate(item, Action.Delete);
			DeleteResult retval = DLTable.FlagDelete(id, deletedBy);
			PostUpdate(new MutatieCollection(item), Action.Delete);
			return retval;
		}


		/// <summary>
		/// Same order for a list: select, PreUpdate on each entry, flag delete, then one PostUpdate
		/// and one event for the whole list.
		/// </summary>
		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			MutatieCollection items = _Select(ids);
			PreUpdate(items, Action.Delete);
			DeleteResult retval = DLTable.FlagDelete(ids, deletedBy);
			PostUpdate(items, Action.Delete);
			return retval;
		}

		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			// Denied delete access returns DeleteResult(0) without touching the table.
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				return new DeleteResult(0);
			}

			return _Delete(ids, deletedBy);
		}
		#endregion

		#region Object Methods

		/// <summary>
		/// Inserts one entry unless IsDuplicate reports it; a duplicate gets Success false, and no
		/// hook, table write or event happens. SetState is called on the result in both cases.
		/// </summary>
		internal virtual TransactionResult _Insert(CommonTypes.Entities.Mutatie item, bool keepCM)
		{
			TransactionResult retval = new TransactionResult();

			if (!IsDuplicate(item))
			{
				PreUpdate(item, Action.Insert);
				retval = DLTable.Insert(item, keepCM);
				// Id is read from the item after the table insert, so any ID the insert sets on
				// the item is the one the result reports.
				retval.Id = item.ID;

				PostUpdate(new MutatieCollection(item), Action.Insert);
			}
			else
			{
				retval.Success = false;
			}

			retval.SetState();
			return retval;
		}

		/// <summary>
		/// Duplicates are dropped silently and the rest go to the table in one call. If items is
		/// empty or every item is a duplicate, Success is false and nothing is written. Example:
		/// three items with one duplicate give one table insert of two items and one Insert event
		/// listing those two.
		/// </summary>
		internal virtual TransactionResult _Insert(MutatieCollection items, bool keepCM)
		{
			TransactionResult retval = new TransactionResult();
			MutatieCollection toBeInserted = new MutatieCollection();

			foreach (CommonTypes.Entities.Mutatie item in items)
			{
				if (!IsDuplicate(item))
				{
					toBeInserted.Add(item);
				}
			}

			if (toBeInserted.Count == 0)
			{
				retval.Success = false;
			}
			else
			{
				PreUpdate(toBeInserted, Action.Insert);
				retval = DLTable.Insert(toBeInserted, keepCM);
				PostUpdate(toBeInserted, Action.Insert);
			}

			retval.SetState();
			return retval;
		}

		/// <summary>
		/// As with the collection insert, duplicates are filtered out before PreUpdate and the
		/// table update; if none remain, Success is false and nothing is written.
		/// </summary>
		internal virtual TransactionResult _Update(MutatieCollection items, bool keepCM)
		{
			TransactionResult retval = new TransactionResult();
			MutatieCollection toBeUpdated = new MutatieCollection();

			foreach (CommonTypes.Entities.Mutatie item in items)
			{
				if (!IsDuplicate(item))
				{
					toBeUpdated.Add(item);
				}
			}

			if (toBeUpdated.Count == 0)
			{
				retval.Success = false;
			}
			else
			{
				PreUpdate(toBeUpdated, Action.Update);
				retval = DLTable.Update(toBeUpdated, keepCM);
				PostUpdate(items, Action.Update);
			}

			retval.SetState();
			return retval;
		}

		/// <summary>
		/// Single-entry update: a duplicate yields Success false with no write. Otherwise
		/// PreUpdate, the table update, then PostUpdate and the Update event for this one entry.
		/// </summary>
		internal virtual TransactionResult _Update(CommonTypes.Entities.Mutatie item, bool keepCM)
		{
			TransactionResult retval = new TransactionResult();

			if (!IsDuplicate(item))
			{
				PreUpdate(item, Action.Update);
				retval = DLTable.Update(item, keepCM);
				retval.Id = item.ID;

				PostUpdate(new MutatieCollection(item), Action.Update);
			}
			else
			{
				retval.Success = false;
			}

			retval.SetState();
			return retval;
		}

		/// <summary>
		/// Maps a lowercase filter name to a clause on the matching entity field, wrapping the raw
		/// value in a StringCollection. A match type of None becomes ListMatch; any other match
		/// type is kept. Example: name "boekjaar", value "5" and cmt None give a Boekjaar clause
		/// with ListMatch. Unknown names return null.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{
			switch (name)
			{
				case "id":
					return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "reknr":
					return new ClauseCollection(new Clause(ClauseEntity.Rek, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "tgrnr":
					return new ClauseCollection(new Clause(ClauseEntity.TgrNr, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "boeknr":
					return new ClauseCollection(new Clause(ClauseEntity.BoekNr, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "bedrag":
					return new ClauseCollection(new Clause(ClauseEntity.Bedrag, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "btw":
					return new ClauseCollection(new Clause(ClauseEntity.Btw, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "originalbtw":
					return new ClauseCollection(new Clause(ClauseEntity.OriginalBtw, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "parentid":
					return new ClauseCollection(new Clause(ClauseEntity.ParentID, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "description":
					return new ClauseCollection(new Clause(ClauseEntity.Description, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "datum":
					return new ClauseCollection(new Clause(ClauseEntity.Datum, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "afschriftnr":
					return new ClauseCollection(new Clause(ClauseEntity.AfschriftNr, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "originalbedrag":
					return new ClauseCollection(new Clause(ClauseEntity.OriginalBedrag, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "originalvaluta":
					return new ClauseCollection(new Clause(ClauseEntity.OriginalValuta, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "boekjaar":
					return new ClauseCollection(new Clause(ClauseEntity.Boekjaar, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "periode":
					return new ClauseCollection(new Clause(ClauseEntity.Periode, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "status":
					return new ClauseCollection(new Clause(ClauseEntity.Status, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "deleted":
					return new ClauseCollection(new Clause(ClauseEntity.Deleted, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "openingsbalans":
					return new ClauseCollection(new Clause(ClauseEntity.Openingsbalans, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "guid":
					return new ClauseCollection(new Clause(ClauseEntity.Guid, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "btwcode":
					return new ClauseCollection(new Clause(ClauseEntity.BTWCode, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "mutatiefiles":
					return new ClauseCollection(new Clause(ClauseEntity.MutatieFiles, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "extra":
					return new ClauseCollection(new Clause(ClauseEntity.Extra, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "rektype":
					return new ClauseCollection(new Clause(ClauseEntity.RekType, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
				case "tgrtype":
					return new ClauseCollection(new Clause(ClauseEntity.TgrType, new StringCollection(value), (cmt == ClauseMatchType.None ? ClauseMatchType.ListMatch : cmt)));
			}
			return null;
		}
		#region full external access methods

		/// <summary>
		/// Denied read access returns null here, while the collection readers return an empty
		/// collection.
		/// </summary>
		public CommonTypes.Entities.Mutatie SelectDeleted(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return null;
			}
			return _SelectDeleted(id);
		}

		public virtual CommonTypes.Entities.Mutatie Select(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return null;
			}
			return _Select(id);
		}

		public MutatieCollection Select(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new MutatieCollection();
			}
			return _Select(ids);
		}

		public virtual MutatieCollection SelectDeleted(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new MutatieCollection();
			}
			return _SelectDeleted(ids);
		}

		public virtual MutatieCollection Select(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new MutatieCollection();
			}
			return _Select(q);
		}

		public virtual MutatieCollection Select(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
			{
				return new MutatieCollection();
			}
			return _Select(q, count);
		}

		/// <summary>
		/// Calls the table directly, so no PreUpdate, PostUpdate, recorded event or MutatieChanged
		/// follows, and no cache hook is called.
		/// </summary>
		public DeleteResult Purge(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				return new DeleteResult(0);
			}
			return DLTable.Purge(id);
		}

		public DeleteResult Purge(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				return new DeleteResult(0);
			}
			return DLTable.Purge(ids);
		}

		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
				return new DeleteResult(0);
			}
			return _Delete(id, deletedBy);
		}

		/// <summary>
		/// Forwards with keepCM false; keepCM is passed unchanged down to DLTable.Insert.
		/// </summary>
		public TransactionResult Insert(CommonTypes.Entities.Mutatie item)
		{
			return Insert(item, false);
		}

		protected TransactionResult Insert(CommonTypes.Entities.Mutatie item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
			{
				// Denied create access returns an unsuccessful result without calling IsDuplicate
				// or the table.
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			}
			return this._Insert(item, keepCM);
		}

		public TransactionResult Insert(MutatieCollection items)
		{
			return Insert(items, false);
		}

		public TransactionResult Insert(MutatieCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
			{
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			}
			return _Insert(items, keepCM);
		}

		public TransactionResult Update(CommonTypes.Entities.Mutatie item)
		{
			return Update(item, false);
		}

		/// <summary>
		/// Checks write access as "w"; inserts check "c", deletes and purges "d", and reads "r".
		/// </summary>
		public TransactionResult Update(CommonTypes.Entities.Mutatie item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
			{
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			}
			return this._Update(item, keepCM);
		}

		public TransactionResult Update(MutatieCollection items)
		{
			return Update(items, false);
		}

		public TransactionResult Update(MutatieCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
			{
				return new TransactionResult(false, 0, 0, new TimeSpan(0L));
			}
			return _Update(items, keepCM);
		}

		#endregion

		#endregion

		#region Derived Code Switcher

		/// <summary>
		/// Returns a new Mutatie from its parameterless constructor; derived classes can return
		/// their own instance.
		/// </summary>
		public virtual CommonTypes.Entities.Mutatie CreateEmptyItem()
		{
			return new CommonTypes.Entities.Mutatie();
		}


		/// <summary>
		/// Template Method: Override to implement Cache Persistence
		/// </summary>
		/// <param name="item"></param>
		internal virtual void AddToCache(CommonTypes.Entities.Mutatie item)
		{
			// No-op by default, so while FindInCache returns null nothing is cached.
			;
		}

		/// <summary>
		/// Template Method: Override to implement Cache Persistence
		/// </summary>
		/// <param name="items"></param>
		internal virtual void AddToCache(MutatieCollection items)
		{
			// Fans out to the single-item overload, so a subclass overriding only that one caches
			// on both read paths.
			foreach (CommonTypes.Entities.Mutatie item in items)
			{
				AddToCache(item);
			}
		}

		/// <summary>
		/// Template Method: Override to implement Post-Processing of
		/// Mutatie objects after retrieval from database.
		/// </summary>
		/// <param name="items"></param>
		internal virtual void PostSelect(MutatieCollection items)
		{
			// Fans out to the single-item hook, so per-entry post-processing needs only one
			// override.
			foreach (CommonTypes.Entities.Mutatie item in items)
			{
				PostSelect(item);
			}
		}

		/// <summary>
		/// Template Method: Override to implement Post-Processing of
		/// Mutatie object after retrieval from database.
		/// </summary>
		/// <param name="item"></param>
		internal virtual void PostSelect(CommonTypes.Entities.Mutatie item)
		{
		}

		/// <summary>
		/// Template Method: Override to implement Pre-Processing of
		/// Mutatie objects before persistency.
		/// </summary>
		/// <param name="item"></param>
		internal virtual void PreUpdate(CommonTypes.Entities.Mutatie item, Action action)
		{
		}

		/// <summary>
		/// Template Method: Override to implement Pre-Processing of
		/// Mutatie objects before persistency.
		/// </summary>
		/// <param name="items"></param>
		internal virtual void PreUpdate(MutatieCollection items, Action action)
		{
			// The action is passed on so a subclass can tell Insert, Update and Delete apart.
			foreach (CommonTypes.Entities.Mutatie item in items)
			{
				PreUpdate(item, action);
			}
		}
		
		/// <summary>
		/// Records and raises an event for the action with an empty entry list, for changes not
		/// tied to specific entries.
		/// </summary>
		internal void PostUpdate(Action action)
		{
			PostUpdate(new MutatieCollection(), action);
		}

		/// <summary>
		/// Order matters: per-item hooks run first. Then the administration records an event whose
		/// code and ID list HandleDBEvent parses. Only after that are local listeners told.
		/// </summary>
		internal virtual void PostUpdate(MutatieCollection items, Action action)
		{
			foreach (CommonTypes.Entities.Mutatie item in items)
			{
				PostUpdate(item, action);
			}

			this.Administratie.AddEvent("mutatie" + "_" + TranslateAction(action), items.IDs.ToString());

			OnMutatieChanged(action, items);
		}

		internal virtual void PostUpdate(CommonTypes.Entities.Mutatie item, Action action)
		{
		}

		/// <summary>
		/// Empty hook for derived classes to set up their own state.
		/// </summary>
		public virtual void Init() {}
		/// <summary>
		/// Sets the field named by key from a loosely typed value; unknown keys leave the item
		/// unchanged. Null resets the field to zero, null, false, B36(0), an empty mutatiefiles
		/// document, or the program date for datum. Values of the expected type are used directly;
		/// anything else goes through ToString and a parser.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.Mutatie item, string key, object value, string valuta)
		{

			switch (key)
			{
				// Account numbers accept int, long or text, each converted to B36; tgrnr and
				// btwcode follow the same chain.
				case "reknr":
					if (value == null)
				{
					item.RekNr = (new B36(0));
					return;
				}
												if (value is int)
				{
					item.RekNr = (new B36((int) value));
					return;
				}
												if (value is long)
				{
					item.RekNr = (new B36((long) value));
					return;
				}
				
					item.RekNr = (new B36(value.ToString()));
					return;
				case "tgrnr":
					if (value == null)
				{
					item.TgrNr = (new B36(0));
					return;
				}
												if (value is int)
				{
					item.TgrNr = (new B36((int) value));
					return;
				}
												if (value is long)
				{
					item.TgrNr = (new B36((long) value));
					return;
				}
				
					item.TgrNr = (new B36(value.ToString()));
					return;
				case "boeknr":
					if (value == null)
				{
					item.BoekNr = 0;
					return;
				}
												if (value is int)
				{
					item.BoekNr = (int) value;
					return;
				}
				
					// Text is parsed by Conversions.StringToInt; an int 12 is cast above, while
					// the string "12" takes this path.
					item.BoekNr = Conversions.StringToInt(value.ToString());
					return;
				case "bedrag":
					if (value == null)
				{
					item.Bedrag = null;
					return;
				}
												if (value is Money)
				{
					item.Bedrag = (Money) value;
					return;
				}
												// Decimal here is the CommonTypes.Entities alias,
												// converted explicitly to decimal; the lowercase
												// decimal branch below handles the built-in type. A
												// long or double matches neither and falls through
												// to StringToMoney with the given valuta.
												if (value is Decimal)
				{
					item.Bedrag = (new Money((decimal)(Decimal) value));
					return;
				}
												if (value is int)
				{
					item.Bedrag = (new Money(System.Convert.ToDecimal((int)value)));
					return;
				}
				if (value is decimal)
				{
					item.Bedrag = (new Money((decimal) value));
					return;
				}
				item.Bedrag = this.Administratie.StringToMoney(value.ToString(), valuta);
					return;
				// Btw, originalbtw and originalbedrag use the same conversion chain as bedrag.
				case "btw":
					if (value == null)
				{
					item.Btw = null;
					return;
				}
												if (value is Money)
				{
					item.Btw = (Money) value;
					return;
				}
												if (value is Decimal)
				{
					item.Btw = (new Money((decimal)(Decimal) value));
					return;
				}
												if (value is int)
				{
					item.Btw = (new Money(System.Convert.ToDecimal((int)value)));
					return;
				}
				if (value is decimal)
				{
					item.Btw = (new Money((decimal) value));
					return;
				}
				item.Btw = this.Administratie.StringToMoney(value.ToString(), valuta);
					return;
				case "originalbtw":
					if (value == null)
				{
					item.OriginalBtw = null;
					return;
				}
												if (value is Money)
				{
					item.OriginalBtw = (Money) value;
					return;
				}
												if (value is Decimal)
				{
					item.OriginalBtw = (new Money((decimal)(Decimal) value));
					return;
				}
												if (value is int)
				{
					item.OriginalBtw = (new Money(System.Convert.ToDecimal((int)value)));
					return;
				}
				if (value is decimal)
				{
					item.OriginalBtw = (new Money((decimal) value));
					return;
				}
				item.OriginalBtw = this.Administratie.StringToMoney(value.ToString(), valuta);
					return;
				case "parentid":
					if (value == null)
				{
					item.ParentID = 0;
					return;
				}
												if (value is int)
				{
					item.ParentID = (int) value;
					return;
				}
				
					item.ParentID = Conversions.StringToInt(value.ToString());
					return;
				case "description":
					if (value == null)
				{
					item.Description = null;
					return;
				}
				
					item.Description = (value.ToString());
					return;
				case "datum":
					if (value == null)
				{
					// A missing date defaults to the program date rather than to an empty value.
					item.Datum = this.Administratie.BusinessLayer.GetProgramDate();
					return;
				}
												if (value is Date)
				{
					item.Datum = (Date) value;
					return;
				}
												if (value is DateTime)
				{
					item.Datum = (new Date(((DateTime) value).Value));
					return;
				}
												if (value is System.DateTime)
				{
					item.Datum = (new Date((System.DateTime) value));
					return;
				}
				// Text is parsed with the configured DataFormat.DateFormat; an unparsable string
				// also falls back to the program date instead of failing.
				System.Nullable<System.DateTime> x = Conversions.StringToDate(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DateFormat);
				if (x.HasValue)
				{
					item.Datum = (new Date(x.Value));
					return;
				}
				item.Datum = this.Administratie.BusinessLayer.GetProgramDate();
					return;
				case "afschriftnr":
					if (value == null)
				{
					item.AfschriftNr = 0;
					return;
				}
												if (value is int)
				{
					item.AfschriftNr = (int) value;
					return;
				}
				
					item.AfschriftNr = Conversions.StringToInt(value.ToString());
					return;
				case "originalbedrag":
					if (value == null)
				{
					item.OriginalBedrag = null;
					return;
				}
												if (value is Money)
				{
					item.OriginalBedrag = (Money) value;
					return;
				}
												if (value is Decimal)
				{
					item.OriginalBedrag = (new Money((decimal)(Decimal) value));
					return;
				}
												if (value is int)
				{
					item.OriginalBedrag = (new Money(System.Convert.ToDecimal((int)value)));
					return;
				}
				if (value is decimal)
				{
					item.OriginalBedrag = (new Money((decimal) value));
					return;
				}
				item.OriginalBedrag = this.Administratie.StringToMoney(value.ToString(), valuta);
					return;
				case "originalvaluta":
					if (value == null)
				{
					item.OriginalValuta = null;
					return;
				}
				
					item.OriginalValuta = (value.ToString());
					return;
				case "boekjaar":
					if (value == null)
				{
					item.Boekjaar = 0;
					return;
				}
												if (value is int)
				{
					item.Boekjaar = (int) value;
					return;
				}
				
					item.Boekjaar = Conversions.StringToInt(value.ToString());
					return;
				case "periode":
					if (value == null)
				{
					item.Periode = 0;
					return;
				}
												if (value is int)
				{
					item.Periode = (int) value;
					return;
				}
				
					item.Periode = Conversions.StringToInt(value.ToString());
					return;
				case "status":
					if (value == null)
				{
					item.Status = default(MutatieStatus);
					return;
				}
												if (value is int)
				{
					// Any int is cast directly to MutatieStatus, so a number with no named member
					// is stored as is.
					item.Status = (MutatieStatus) (int) value;
					return;
				}
				
					item.Status = (MutatieStatus) Conversions.StringToInt(value.ToString());
					return;
				case "deleted":
					if (value == null)
				{
					item.Deleted = 0;
					return;
				}
												if (value is int)
				{
					item.Deleted = (int) value;
					return;
				}
				
					item.Deleted = Conversions.StringToInt(value.ToString());
					return;
				case "openingsbalans":
					if (value == null)
				{
					item.Openingsbalans = false;
					return;
				}
												if (value is bool)
				{
					item.Openingsbalans = (bool) value;
					return;
				}
				
					// Input that is not a bool is parsed from its text by
					// Conversions.StringToBool.
					item.Openingsbalans = Conversions.StringToBool(value.ToString());
					return;
				case "guid":
					if (value == null)
				{
					item.Guid = null;
					return;
				}
				
					item.Guid = (value.ToString());
					return;
				case "btwcode":
					if (value == null)
				{
					item.BTWCode = (new B36(0));
					return;
				}
												if (value is int)
				{
					item.BTWCode = (new B36((int) value));
					return;
				}
												if (value is long)
				{
					item.BTWCode = (new B36((long) value));
					return;
				}
				
					item.BTWCode = (new B36(value.ToString()));
					return;
				case "mutatiefiles":
					if (value == null)
				{
					// Null becomes an empty mutatiefiles root element rather than a null document.
					item.MutatieFiles = new Document("<mutatiefiles />");
					return;
				}
												if (value is Document)
				{
					item.MutatieFiles = (Document) value;
					return;
				}
				
					// Any other value is taken as XML text for a new Document.
					item.MutatieFiles = new Document(value.ToString());
					return;
				case "extra":
					if (value == null)
				{
					item.Extra = null;
					return;
				}
				
					item.Extra = (value.ToString());
					return;
				case "rektype":
					if (value == null)
				{
					item.RekType = default(RekeningkaartType);
					return;
				}
												if (value is int)
				{
					// Both rektype and tgrtype use RekeningkaartType and are cast from int the
					// same way as status.
					item.RekType = (RekeningkaartType) (int) value;
					return;
				}
				
					item.RekType = (RekeningkaartType) Conversions.StringToInt(value.ToString());
					return;
				case "tgrtype":
					if (value == null)
				{
					item.TgrType = default(RekeningkaartType);
					return;
				}
												if (value is int)
				{
					item.TgrType = (RekeningkaartType) (int) value;
					return;
				}
				
					item.TgrType = (RekeningkaartType) Conversions.StringToInt(value.ToString());
					return;
			}
		}

		#endregion
	}
}
