/*
 * Provides the business-layer base for rapport records, built on a RapportTable data-layer object.
 * Public methods check access with _GetAccess and a permission letter ("r", "c", "w" or "d"), then
 * hand off to internal underscore-prefixed methods that call the table and run the virtual hooks.
 * Reads go through FindInCache and AddToCache, then PostSelect. Writes run IsDuplicate, then
 * PreUpdate, then the table call, then PostUpdate, which logs a "rapport_" event on the
 * Administratie and raises RapportChanged. HandleDBEvent turns such database events back into
 * RapportChanged notifications, and the empty hooks leave caching and per-item behaviour to
 * subclasses.
 */
using System;
using System.Data;
using System.Data.OleDb;

using MelriNor;

using Renterel.DataLayer.Tables;

using Renterel.BusinessLayer.RenterelObjects;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Subclasses must supply IsDuplicate. They may override the empty cache and hook methods to
	/// add caching or per-item work without changing the read and write sequences below.
	/// </summary>
	public abstract class RapportBase: AdministratieBase
	{
        /// <summary>
        /// Every access check in this class passes SecurityModule and SecurityItem to _GetAccess.
        /// </summary>
        protected const string SecurityModule = "";
        protected const string SecurityItem = "";
        protected const string SecurityTable = "rapport";

		/// <summary>
		/// Every read, write, delete, undelete and purge goes through this table object. It is set
		/// once in the constructor.
		/// </summary>
		protected RapportTable DLTable;

        /// <summary>
        /// Checked before each insert and update. For a single item, true makes the call fail
        /// without touching the table; in collection calls, duplicate items are dropped from the
        /// batch.
        /// </summary>
        public abstract bool IsDuplicate(CommonTypes.Entities.Rapport item);

		internal RapportBase(Administratie blRoot, RapportTable dlTable): base(blRoot)
		{
			this.DLTable = dlTable;
		}

        /// <summary>
        /// Listeners always receive a collection, even when one record changed, because the
        /// single-item OnRapportChanged wraps it first.
        /// </summary>
        public delegate void RapportChangedHandler(CommonTypes.Data.Action action, CommonTypes.Entities.RapportCollection items);
		public event RapportChangedHandler RapportChanged;

		protected void OnRapportChanged(CommonTypes.Data.Action action, CommonTypes.Entities.Rapport item)
		{
            CommonTypes.Entities.RapportCollection items = new CommonTypes.Entities.RapportCollection();
            items.Add(item);
			OnRapportChanged(action, items);
		}
        /// <summary>
        /// Nothing is raised while Administratie.DisableInternalEvents is set. The null check skips
        /// the call when there are no subscribers.
        /// </summary>
        protected virtual void OnRapportChanged(CommonTypes.Data.Action action, CommonTypes.Entities.RapportCollection items) 
		{
            if (!this.Administratie.DisableInternalEvents && this.RapportChanged != null)
            {
                this.RapportChanged(action, items);
            }
        }

        /// <summary>
        /// Raises Action.Reload with an empty collection, so listeners can treat it as a request to
        /// refresh everything.
        /// </summary>
        public void Reload()
        {
            this.OnRapportChanged(CommonTypes.Data.Action.Reload, new CommonTypes.Entities.RapportCollection());
        }

        public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de) {
			CommonTypes.Data.Action a = CommonTypes.Data.Action.none;

            // The event code is split on underscores and the second part names the action, so a
            // code with no underscore keeps the none default and raises nothing.
            string[] es = de.EventCode.Split("_".ToCharArray());

			if (es.Length > 1)
			{
				a = TranslateAction(es[1]);
			}

			MelriNor.Data.IntCollection ids;

			switch (a)
			{
				// The collection is built straight from the IDs in EventData rather than loaded
				// through _Select. That is because _Select reads with the deleted flag false,
				// while deleted rows are read through _SelectDeleted.
				case CommonTypes.Data.Action.Delete:

                    ids = new MelriNor.Data.IntCollection(de.EventData);
					OnRapportChanged(a, new CommonTypes.Entities.RapportCollection(ids));

					break;
				// These actions reload the records by ID, so listeners get full entities. Actions
				// without a case here, such as Reload, fall through the switch and raise nothing.
				case CommonTypes.Data.Action.Insert:
				case CommonTypes.Data.Action.Update:
				case CommonTypes.Data.Action.Undelete:

                    ids = new MelriNor.Data.IntCollection(de.EventData);
					OnRapportChanged(a, this._Select(ids));

					break;
				// none raises no event here; Reload is the path that signals a full
				// refresh, using Action.Reload.
				case CommonTypes.Data.Action.none:

					break;
			}
		}

		/// <summary>
		/// Always null in this base class, so every read by ID goes to DLTable. A subclass
		/// overrides this together with AddToCache to serve records from a cache.
		/// </summary>
		protected virtual CommonTypes.Entities.Rapport FindInCache(int id)
		{
            return null;
		}

        /// <summary>
        /// An id of 0 returns null without touching the cache or the table. Only records freshly
        /// loaded from the table are added to the cache. PostSelect runs on cache hits and loads
        /// alike.
        /// </summary>
        internal virtual CommonTypes.Entities.Rapport _Select(int id) {
            CommonTypes.Entities.Rapport item = null;

			if (id == 0)
			{
				return item;
			}

			item = FindInCache(id);

			if (item == null)
			{
				item = this.DLTable.Select(id, false);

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
		/// Reads with the deleted flag true and bypasses the cache both ways: it never looks there
		/// and never adds to it.
		/// </summary>
		internal virtual CommonTypes.Entities.Rapport _SelectDeleted(int id)
		{
            CommonTypes.Entities.Rapport item = null;

			if (id == 0)
			{
				return item;
			}

			item = this.DLTable.Select(id, true);

			if (item != null)
			{
				PostSelect(item);
			}
			
			return item;
		}

        /// <summary>
        /// Cached records are added first, then every miss is loaded in one table call and
        /// appended. For ids {3,5,8} with only 5 cached, the result is 5 then 3 and 8, not input
        /// order. PostSelect then runs on the whole set, cached ones included.
        /// </summary>
        internal virtual CommonTypes.Entities.RapportCollection _Select(MelriNor.Data.IntCollection ids) {
            CommonTypes.Entities.RapportCollection items = new CommonTypes.Entities.RapportCollection();
            if (ids.Count == 0)
			{
				return items;
			}

			MelriNor.Data.IntCollection nullIDs = new MelriNor.Data.IntCollection();
			
			foreach (int id in ids)
			{
                CommonTypes.Entities.Rapport item = FindInCache(id);

				if (item != null)
				{
					items.Add(item);
				}
				else
				{
					nullIDs.Add(id);
				}
			}

			if (nullIDs.Count > 0)
			{
                CommonTypes.Entities.RapportCollection newItems = this.DLTable.Select(nullIDs, false);

				AddToCache(newItems);
                items.Add(newItems);
			}
			
			PostSelect(items);

			return items;
		}

        /// <summary>
        /// Returns whatever the table yields, so a null from DLTable reaches the caller. PostSelect
        /// runs only on a non-null result.
        /// </summary>
        internal virtual CommonTypes.Entities.RapportCollection _SelectDeleted(MelriNor.Data.IntCollection ids) {
            CommonTypes.Entities.RapportCollection items = new CommonTypes.Entities.RapportCollection();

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
        /// A denied read gives an empty collection rather than null. This overload passes count 0
        /// on to DLTable.SelectID.
        /// </summary>
        public CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q)
        {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return new CommonTypes.Entities.HierarchicalBaseEntityCollection();
            }

            return this._SelectID(q, 0);
        }

        public CommonTypes.Entities.HierarchicalBaseEntityCollection SelectID(CommonTypes.Clauses.Query q, int count)
        {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return new CommonTypes.Entities.HierarchicalBaseEntityCollection();
            }

            return this._SelectID(q, count);
        }

        /// <summary>
        /// Has no access check and no PostSelect, because it returns only the table's ID
        /// collection.
        /// </summary>
        internal CommonTypes.Entities.HierarchicalBaseEntityCollection _SelectID(CommonTypes.Clauses.Query q, int count) {
            return this.DLTable.SelectID(q, count);
        }

        /// <summary>
        /// Query reads skip the cache entirely, both for lookup and for storing.
        /// </summary>
        internal virtual CommonTypes.Entities.RapportCollection _Select(CommonTypes.Clauses.Query q, int count)
		{
            CommonTypes.Entities.RapportCollection items = this.DLTable.Select(q, count);

			if (items != null)
			{
				PostSelect(items);
			}

			return items;
		}

        internal virtual CommonTypes.Entities.RapportCollection _Select(CommonTypes.Clauses.Query q)
		{
            CommonTypes.Entities.RapportCollection items = this.DLTable.Select(q);

			if (items != null)
			{
				PostSelect(items);
			}

			return items;
		}

        /// <summary>
        /// The undelete must happen before _Select, which reads with the deleted flag false.
        /// Otherwise the restored rows would not be loaded and PostUpdate would get no records.
        /// </summary>
        internal virtual void _Undelete(MelriNor.Data.IntCollection ids)
		{
			this.DLTable.Undelete(ids);
			
            CommonTypes.Entities.RapportCollection items = this._Select(ids);
			PostUpdate(items, CommonTypes.Data.Action.Undelete);
		}

		/// <summary>
		/// Same order as the batch version, with the reloaded record wrapped in a one-item
		/// collection for PostUpdate.
		/// </summary>
		internal virtual void _Undelete(int id)
		{
			this.DLTable.Undelete(id);

            CommonTypes.Entities.Rapport item = this._Select(id);
            PostUpdate(new CommonTypes.Entities.RapportCollection(item), CommonTypes.Data.Action.Undelete);
		}

        /// <summary>
        /// The record is loaded before FlagDelete while it is still readable through _Select, so
        /// PreUpdate and PostUpdate see it as it was.
        /// </summary>
        internal virtual CommonTypes.Data.DeleteResult _Delete(int id, CommonTypes.Data.DeletedBy deletedBy)
		{
            CommonTypes.Entities.Rapport item = this._Select(id);

			PreUpdate(item, CommonTypes.Data.Action.Delete);
            CommonTypes.Data.DeleteResult dr = this.DLTable.FlagDelete(id, deletedBy);
			PostUpdate(new CommonTypes.Entities.RapportCollection(item), CommonTypes.Data.Action.Delete);

			return dr;
		}

        /// <summary>
        /// PostUpdate gets only the records _Select found. So the logged event IDs and the
        /// listeners' collection leave out requested IDs that did not load.
        /// </summary>
        internal virtual CommonTypes.Data.DeleteResult _Delete(MelriNor.Data.IntCollection ids, CommonTypes.Data.DeletedBy deletedBy) 
        {
            CommonTypes.Entities.RapportCollection items = this._Select(ids);

            PreUpdate(items, CommonTypes.Data.Action.Delete);

            CommonTypes.Data.DeleteResult dr = this.DLTable.FlagDelete(ids, deletedBy);

            PostUpdate(items, CommonTypes.Data.Action.Delete);

			return dr;
		}

        /// <summary>
        /// A denied delete returns DeleteResult(0) without calling the table.
        /// </summary>
        public virtual CommonTypes.Data.DeleteResult Delete(MelriNor.Data.IntCollection ids, CommonTypes.Data.DeletedBy deletedBy)
        {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
            {
                return new CommonTypes.Data.DeleteResult(0);
            }

            return this._Delete(ids, deletedBy);
		}

        /// <summary>
        /// A duplicate sets Success to false and skips the table and both hooks, so no event is
        /// logged or raised. res.Id is read from the item after the table call.
        /// </summary>
        internal virtual CommonTypes.Data.TransactionResult _Insert(CommonTypes.Entities.Rapport item, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();

			if (!IsDuplicate(item))
			{
				PreUpdate(item, CommonTypes.Data.Action.Insert);

  				res = this.DLTable.Insert(item, keepCM);

				res.Id = item.ID;

				PostUpdate(new CommonTypes.Entities.RapportCollection(item), CommonTypes.Data.Action.Insert);
			}
			else
			{
				res.Success = false;
			}

			// Runs on both the success and the duplicate path.
			res.SetState();

			return res;
		}

        /// <summary>
        /// Duplicates are dropped without notice: with three items and one duplicate, two are
        /// inserted and the table's result is returned. Success is forced to false only when every
        /// item is a duplicate. Res.Id is not set by this overload.
        /// </summary>
        internal virtual CommonTypes.Data.TransactionResult _Insert(CommonTypes.Entities.RapportCollection items, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();

            CommonTypes.Entities.RapportCollection newItems = new CommonTypes.Entities.RapportCollection();

            foreach (CommonTypes.Entities.Rapport item in items)
			{
				if (!IsDuplicate(item))
				{
					newItems.Add(item);
				}
			}

            if (newItems.Count == 0)
			{
				res.Success = false;
			}
			else
			{
				this.PreUpdate(newItems, CommonTypes.Data.Action.Insert);

                res = this.DLTable.Insert(newItems, keepCM);

				PostUpdate(newItems, CommonTypes.Data.Action.Insert);
			}

			res.SetState();

			return res;
		}

        /// <summary>
        /// Same filtering as the batch insert: only non-duplicate items reach PreUpdate, the table
        /// and PostUpdate. An all-duplicate batch fails without any table call.
        /// </summary>
        internal virtual CommonTypes.Data.TransactionResult _Update(CommonTypes.Entities.RapportCollection items, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();

            CommonTypes.Entities.RapportCollection newItems = new CommonTypes.Entities.RapportCollection();

            foreach (CommonTypes.Entities.Rapport item in items)
			{
				if (!IsDuplicate(item))
				{
					newItems.Add(item);
				}
			}

            if (newItems.Count == 0)
			{
				res.Success = false;
			}
			else
			{
				PreUpdate(newItems, CommonTypes.Data.Action.Update);

                res = this.DLTable.Update(newItems, keepCM);

				PostUpdate(newItems, CommonTypes.Data.Action.Update);
			}

			res.SetState();

			return res;
		}

        /// <summary>
        /// Mirrors the single-item insert: the duplicate check gates the whole update, and res.Id
        /// is taken from the item after the table call.
        /// </summary>
        internal virtual CommonTypes.Data.TransactionResult _Update(CommonTypes.Entities.Rapport item, bool keepCM)
		{
			CommonTypes.Data.TransactionResult res = new CommonTypes.Data.TransactionResult();

			if (!IsDuplicate(item))
			{
				PreUpdate(item, CommonTypes.Data.Action.Update);
 				
                res = this.DLTable.Update(item, keepCM);

				res.Id = item.ID;
                
				PostUpdate(new CommonTypes.Entities.RapportCollection(item), CommonTypes.Data.Action.Update);
			}
			else
			{
				res.Success = false;
			}

			res.SetState();

			return res;
		}

        /// <summary>
        /// Maps a filter name to a clause on the matching entity, with the raw value wrapped in a
        /// StringCollection. A match type of None defaults to Equals, so "code" with None becomes
        /// Code Equals value. An unrecognised name returns null.
        /// </summary>
        protected override CommonTypes.Clauses.ClauseCollection ProcessFilterValue(string name, string value, CommonTypes.Clauses.ClauseMatchType cmt, MelriNor.Xml.Node filterNode)
		{
			switch (name)
			{
				case "id":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.ID, new MelriNor.Data.StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None ? CommonTypes.Clauses.ClauseMatchType.Equals : cmt));
				case "code":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Code, new MelriNor.Data.StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None ? CommonTypes.Clauses.ClauseMatchType.Equals : cmt));
				case "description":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Description, new MelriNor.Data.StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None ? CommonTypes.Clauses.ClauseMatchType.Equals : cmt));
				case "deleted":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Deleted, new MelriNor.Data.StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None ? CommonTypes.Clauses.ClauseMatchType.Equals : cmt));
				case "system":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.System, new MelriNor.Data.StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None ? CommonTypes.Clauses.ClauseMatchType.Equals : cmt));
				case "filters":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Filters, new MelriNor.Data.StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None ? CommonTypes.Clauses.ClauseMatchType.Equals : cmt));
				case "niettotaliseren":
					return new CommonTypes.Clauses.ClauseCollection(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.NietTotaliseren, new MelriNor.Data.StringCollection(value), cmt == CommonTypes.Clauses.ClauseMatchType.None ? CommonTypes.Clauses.ClauseMatchType.Equals : cmt));
				default:
					return null;
			}
		}

        /// <summary>
        /// A denied read returns null for single-record reads and an empty collection for
        /// collection reads.
        /// </summary>
        public CommonTypes.Entities.Rapport SelectDeleted(int id) {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return null;
            }
            
            return this._SelectDeleted(id);
		}

        public virtual CommonTypes.Entities.Rapport Select(int id) {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return null;
            }
            
            return this._Select(id);
		}

        public CommonTypes.Entities.RapportCollection Select(MelriNor.Data.IntCollection ids)
		{
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return new CommonTypes.Entities.RapportCollection();
            }
            
            return this._Select(ids);
		}

        public virtual CommonTypes.Entities.RapportCollection SelectDeleted(MelriNor.Data.IntCollection ids) {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return new CommonTypes.Entities.RapportCollection();
            }
            
            return this._SelectDeleted(ids);
		}

        public virtual CommonTypes.Entities.RapportCollection Select(CommonTypes.Clauses.Query q) {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return new CommonTypes.Entities.RapportCollection();
            }
            
            return this._Select(q);
		}

        public virtual CommonTypes.Entities.RapportCollection Select(CommonTypes.Clauses.Query q, int count)
        {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
            {
                return new CommonTypes.Entities.RapportCollection();
            }

            return this._Select(q, count);
		}

		/// <summary>
		/// Purge goes straight to DLTable under delete permission. It runs no PreUpdate or
		/// PostUpdate, logs no event and raises no RapportChanged.
		/// </summary>
		public CommonTypes.Data.DeleteResult Purge(int id)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
                return new CommonTypes.Data.DeleteResult(0);
			}
			
			return this.DLTable.Purge(id);
		}

		public CommonTypes.Data.DeleteResult Purge(MelriNor.Data.IntCollection ids)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
			{
                return new CommonTypes.Data.DeleteResult(0);
			}
			
			return this.DLTable.Purge(ids);
		}

        public virtual CommonTypes.Data.DeleteResult Delete(int id, CommonTypes.Data.DeletedBy deletedBy) {
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
            {
                return new CommonTypes.Data.DeleteResult(0);
            }

            return this._Delete(id, deletedBy);
		}

        /// <summary>
        /// The short overloads fix keepCM to false. keepCM is otherwise passed unchanged to the
        /// table. The single-item overload taking keepCM is protected, while the collection one is
        /// public.
        /// </summary>
        public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.Rapport item) 
        {
			return this.Insert(item, false);
		}

        /// <summary>
        /// A denied create returns TransactionResult(false, 0, 0, TimeSpan.Zero), the same shape
        /// used for denied updates.
        /// </summary>
        protected CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.Rapport item, bool keepCM)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "c"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, TimeSpan.Zero);
			}

			return this._Insert(item, keepCM);
		}

        public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.RapportCollection items)
		{
			return this.Insert(items, false);
		}

        public CommonTypes.Data.TransactionResult Insert(CommonTypes.Entities.RapportCollection items, bool keepCM)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "c"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, TimeSpan.Zero);
			}

			return this._Insert(items, keepCM);
		}

        public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.Rapport item)
		{
			return this.Update(item, false);
		}

        /// <summary>
        /// Updates require the "w" permission, while inserts use "c".
        /// </summary>
        public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.Rapport item, bool keepCM)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "w"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, TimeSpan.Zero);
			}

			return this._Update(item, keepCM);
		}

        public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.RapportCollection items)
		{
			return this.Update(items, false);
		}

        public CommonTypes.Data.TransactionResult Update(CommonTypes.Entities.RapportCollection items, bool keepCM)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "w"))
			{
				return new CommonTypes.Data.TransactionResult(false, 0, 0, TimeSpan.Zero);
			}

			return this._Update(items, keepCM);
		}

        public virtual CommonTypes.Entities.Rapport CreateEmptyItem() 
		{
            return new CommonTypes.Entities.Rapport();
		}

        /// <summary>
        /// No-op here. The collection overload calls this once per item, so a subclass only needs
        /// to override the single-item version; PostSelect and PreUpdate follow the same pattern.
        /// </summary>
        internal virtual void AddToCache(CommonTypes.Entities.Rapport item) 
		{
		}

        internal virtual void AddToCache(CommonTypes.Entities.RapportCollection items)
		{
			foreach (CommonTypes.Entities.Rapport item in items)
			{
				AddToCache(item);
			}
		}

        internal virtual void PostSelect(CommonTypes.Entities.RapportCollection items)
		{
			foreach (CommonTypes.Entities.Rapport item in items)
			{
				PostSelect(item);
			}
		}

        internal virtual void PostSelect(CommonTypes.Entities.Rapport item)
		{
		}

		internal virtual void PreUpdate(CommonTypes.Entities.Rapport item, CommonTypes.Data.Action action)
		{
		}

        internal virtual void PreUpdate(CommonTypes.Entities.RapportCollection items, CommonTypes.Data.Action action)
        {
            foreach (CommonTypes.Entities.Rapport item in items)
            {
                PreUpdate(item, action);
            }
        }

		/// <summary>
		/// Logs the event with the IDs of an empty collection and raises RapportChanged with that
		/// empty collection.
		/// </summary>
		internal void PostUpdate(CommonTypes.Data.Action action)
		{
            PostUpdate(new CommonTypes.Entities.RapportCollection(), action);
		}

		/// <summary>
		/// Per-item hooks run before the event is logged and raised, so listeners see records after
		/// the hooks. The code "rapport_" plus the action name has the shape HandleDBEvent splits
		/// on its underscore, and its data is the items' IDs.
		/// </summary>
		internal virtual void PostUpdate(CommonTypes.Entities.RapportCollection items, CommonTypes.Data.Action action)
		{
            foreach (CommonTypes.Entities.Rapport item in items)
			{
				PostUpdate(item, action);
			}

            this.Administratie.AddEvent("rapport_" + this.TranslateAction(action), items.IDs.ToString());
            this.OnRapportChanged(action, items);
        }

		internal virtual void PostUpdate(CommonTypes.Entities.Rapport item, CommonTypes.Data.Action action)
		{
		}

		/// <summary>
		/// Empty here. Subclasses override it for any setup they need.
		/// </summary>
		public virtual void Init()
		{
		}

		/// <summary>
		/// Sets one property from an untyped value; an unknown key is ignored. A null value resets
		/// the field to a default: B36(0) for code, null for strings, 0 for ints and false for
		/// system.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.Rapport item, string key, object value, string valuta)
		{
			switch (key)
			{
				case "code":
				
					if (value == null)
					{
						item.Code = new CommonTypes.Entities.B36(0);
					}
					else
					{
						// Int and long values use the numeric B36 constructors; any other type
						// goes through its string form.
						if (value is int)
						{
							item.Code = new CommonTypes.Entities.B36((int)value);
						}
						else if (value is long)
						{
							item.Code = new CommonTypes.Entities.B36((long)value);
						}
						else
						{
							item.Code = new CommonTypes.Entities.B36(value.ToString());
						}
					}
		
					break;
				case "description":
				
					if (value == null)
					{
						item.Description = null;
					}
					else
					{
						item.Description = value.ToString();
					}
		
					break;
				case "deleted":
				
					if (value == null)
					{
						item.Deleted = 0;
					}
					else
					{
						// A boxed int is used as is. Anything else, such as the string "1", goes
						// through StringToInt.
						if (value is int)
						{
							item.Deleted = (int)value;
						}
						else
						{
							item.Deleted = MelriNor.Conversions.StringToInt(value.ToString());
						}
					}
		
					break;
				case "system":
				
					if (value == null)
					{
						item.System = false;
					}
					else
					{
						if (value is bool)
						{
							item.System = (bool)value;
						}
						else
						{
							item.System = MelriNor.Conversions.StringToBool(value.ToString());
						}
					}
		
					break;
				case "filters":
				
					if (value == null)
					{
						item.Filters = null;
					}
					else
					{
						item.Filters = value.ToString();
					}
		
					break;
				case "niettotaliseren":
				
					if (value == null)
					{
						item.NietTotaliseren = 0;
					}
					else
					{
						if (value is int)
						{
							item.NietTotaliseren = (int)value;
						}
						else
						{
							item.NietTotaliseren = MelriNor.Conversions.StringToInt(value.ToString());
						}
					}
		
					break;
			}
		}
	}
}
