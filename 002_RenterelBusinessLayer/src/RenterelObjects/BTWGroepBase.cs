/*
 * Business-layer access to btwgroep records: public methods check a permission through _GetAccess
 * and then call internal methods that read from and write to the data-layer table. Reads look in a
 * cache first (FindInCache, AddToCache) and then pass every result through PostSelect. Writes
 * first drop items that IsDuplicate rejects, then call PreUpdate, write through the table, and
 * finish in PostUpdate. PostUpdate records a database event and raises BTWGroepChanged.
 * HandleDBEvent turns such events back into change notifications. The cache and hook methods do
 * nothing here, so subclasses supply that behaviour.
 */
using Renterel.DataLayer.Tables;
using MelriNor;
using MelriNor.Data;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using ClauseType = CommonTypes.Clauses.ClauseEntity;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Subclasses must implement IsDuplicate and can override the virtual hooks to add caching or
	/// per-item processing.
	/// </summary>
	public abstract class BTWGroepBase : AdministratieBase
	{
		/// <summary>
		/// Every _GetAccess call passes these two values with a one-letter right: "r" for reads,
		/// "d" for deletes and purges, "c" for inserts, "w" for updates.
		/// </summary>
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "btwgroep";
		/// <summary>
		/// All reads, writes, purges and ID queries go through this table object, which the
		/// constructor assigns.
		/// </summary>
		protected BTWGroepTable DLTable;
		internal BTWGroepBase(Administratie blRoot, BTWGroepTable dlTable) : base(blRoot)
		{
			DLTable = dlTable;
		}
		/// <summary>
		/// Subscribers always get a collection, even for one item; the single-item
		/// OnBTWGroepChanged overload wraps the item first.
		/// </summary>
		public delegate void BTWGroepChangedHandler(Action action, BTWGroepCollection items);
		public event BTWGroepChangedHandler BTWGroepChanged;
		protected void OnBTWGroepChanged(Action action, CommonTypes.Entities.BTWGroep item)
		{
			BTWGroepCollection items = new BTWGroepCollection();
			items.Add(item);
			OnBTWGroepChanged(action, items);
		}
		/// <summary>
		/// Nothing is raised while Administratie.DisableInternalEvents is set or when there are no
		/// subscribers.
		/// </summary>
		protected virtual void OnBTWGroepChanged(Action action, BTWGroepCollection items)
		{
			if (!Administratie.DisableInternalEvents && BTWGroepChanged != null)
				BTWGroepChanged(action, items);
		}
		/// <summary>
		/// Raises Reload with an empty collection, so subscribers get no item data with it.
		/// </summary>
		public void Reload()
		{
			this.OnBTWGroepChanged(CommonTypes.Data.Action.Reload, new BTWGroepCollection());
		}
		/// <summary>
		/// The event code is split on underscores and the second part is read as the action.
		/// PostUpdate builds codes as "btwgroep_" plus the action word, so this reverses that
		/// format. EventData is parsed into the list of affected IDs.
		/// </summary>
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
			CommonTypes.Data.Action a = CommonTypes.Data.Action.none;
			string[] values = de.EventCode.Split("_".ToCharArray());
			if (values.Length > 0) a = TranslateAction(values[1]);
			switch (a)
			{
				// Deleted rows are not read back; subscribers get a collection built only from the
				// IDs.
				case Action.Delete:
					IntCollection idsd = new IntCollection(de.EventData);
					this.OnBTWGroepChanged(a, new BTWGroepCollection(idsd));
					break;
				// For these actions the rows are reselected, through the cache when possible, so
				// subscribers get current data; other actions raise nothing.
				case Action.Insert:
				case Action.Update:
				case Action.Undelete:
					IntCollection ids = new IntCollection(de.EventData);
					this.OnBTWGroepChanged(a, this._Select(ids));
					break;
			}
		}
		/// <summary>
		/// Returning null sends every lookup to the table unless a subclass overrides this.
		/// </summary>
		protected virtual CommonTypes.Entities.BTWGroep FindInCache(int id)
		{
			return null;
		}
		/// <summary>
		/// An id of 0 returns null without a table read. A table hit is added to the cache, and
		/// PostSelect runs for cache hits and table hits alike.
		/// </summary>
		internal virtual CommonTypes.Entities.BTWGroep _Select(int id)
		{
			CommonTypes.Entities.BTWGroep item = null;
			if (id == 0)
				return item;
			item = FindInCache(id);
			if (item == null)
			{
				item = DLTable.Select(id, false);
				if (item != null)
					AddToCache(item);
			}
			if (item != null)
				this.PostSelect(item);
			return item;
		}
		/// <summary>
		/// Reads with the table's deleted flag set to true, skipping the cache both for lookup and
		/// for storing.
		/// </summary>
		internal virtual CommonTypes.Entities.BTWGroep _SelectDeleted(int id)
		{
			CommonTypes.Entities.BTWGroep item = null;
			if (id == 0)
				return item;
			item = DLTable.Select(id, true);
			if (item != null)
				PostSelect(item);
			return item;
		}
		/// <summary>
		/// IDs are split into cache hits and misses, and all misses are fetched in one table call.
		/// Cached items come first in the result, so order can differ from ids: for [5, 7, 9] with
		/// only 7 cached, the result is 7 followed by 5 and 9 as the table returns them.
		/// </summary>
		internal virtual BTWGroepCollection _Select(IntCollection ids)
		{
			BTWGroepCollection items = new BTWGroepCollection();
			if (ids.Count == 0)
				return items;
			IntCollection missingIDs = new IntCollection();
			foreach (int id in ids)
			{
				CommonTypes.Entities.BTWGroep item = FindInCache(id);
				if (item != null)
					items.Add(item);
				else
					missingIDs.Add(id);
			}
			if (missingIDs.Count > 0)
			{
				BTWGroepCollection missingItems = DLTable.Select(missingIDs, false);
				AddToCache(missingItems);
				items.Add(missingItems);
			}
			this.PostSelect(items);
			return items;
		}
		/// <summary>
		/// An empty ID list returns an empty collection without a table call; a null table result
		/// is returned as is.
		/// </summary>
		internal virtual BTWGroepCollection _SelectDeleted(IntCollection ids)
		{
			BTWGroepCollection items = new BTWGroepCollection();
			if (ids.Count == 0)
				return items;
			items = this.DLTable.Select(ids, true);
			if (items != null)
				PostSelect(items);
			return items;
		}
		/// <summary>
		/// The single-argument overload passes a count of 0 to the table.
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
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return this.DLTable.SelectID(q, count);
		}
		internal virtual BTWGroepCollection _Select(Query q, int count)
		{
			BTWGroepCollection items = this.DLTable.Select(q, count);
			if (items != null)
				PostSelect(items);
			return items;
		}
		internal virtual BTWGroepCollection _Select(Query q)
		{
			BTWGroepCollection items = this.DLTable.Select(q);
			if (items != null)
				PostSelect(items);
			return items;
		}
		/// <summary>
		/// The table unflags the rows first so the following _Select, and PostUpdate after it, see
		/// the restored rows; no access check is done at this level.
		/// </summary>
		internal virtual void _Undelete(IntCollection ids)
		{
			this.DLTable.Undelete(ids);
			BTWGroepCollection items = this._Select(ids);
			this.PostUpdate(items, Action.Undelete);
		}
		internal virtual void _Undelete(int id)
		{
			this.DLTable.Undelete(id);
			CommonTypes.Entities.BTWGroep item = this._Select(id);
			this.PostUpdate(new BTWGroepCollection(item), Action.Undelete);
		}
		/// <summary>
		/// The item is selected before the table flags it, so PreUpdate, PostUpdate and the
		/// recorded event still get its data.
		/// </summary>
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			CommonTypes.Entities.BTWGroep item = this._Select(id);
			this.PreUpdate(item, Action.Delete);
			var result = this.DLTable.FlagDelete(id, deletedBy);
			this.PostUpdate(new BTWGroepCollection(item), Action.Delete);
			return result;
		}
		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			BTWGroepCollection items = this._Select(ids);
			this.PreUpdate(items, Action.Delete);
			var result = this.DLTable.FlagDelete(ids, deletedBy);
			this.PostUpdate(items, Action.Delete);
			return result;
		}
		/// <summary>
		/// Without the "d" right nothing is deleted and a DeleteResult of 0 is returned.
		/// </summary>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			return _Delete(ids, deletedBy);
		}
		/// <summary>
		/// A duplicate item is not written and raises no event; Success is set to false. Otherwise
		/// the result's Id is taken from item.ID after the table insert. SetState runs on both
		/// paths.
		/// </summary>
		internal virtual CommonTypes.Data.TransactionResult _Insert(CommonTypes.Entities.BTWGroep item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();
			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Insert);
				result = this.DLTable.Insert(item, keepCM);
				result.Id = item.ID;
				this.PostUpdate(new BTWGroepCollection(item), Action.Insert);
			}
			else
			{
				result.Success = false;
			}
			result.SetState();
			return result;
		}
		/// <summary>
		/// Duplicates are dropped quietly and the rest go to the table in one call. For example,
		/// with three items of which one is a duplicate, two are written and the table's result is
		/// returned. Only when all are duplicates, or the collection is empty, is Success false.
		/// </summary>
		internal virtual TransactionResult _Insert(BTWGroepCollection items, bool keepCM)
		{
			TransactionResult result = new TransactionResult();
			var items2 = new BTWGroepCollection();
			foreach (CommonTypes.Entities.BTWGroep item in items)
				if (!this.IsDuplicate(item))
					items2.Add(item);
			if (items2.Count > 0)
			{
				this.PreUpdate(items2, Action.Insert);
				result = this.DLTable.Insert(items2, keepCM);
				this.PostUpdate(items2, Action.Insert);
			}
			else
			{
				result.Success = false;
			}
			result.SetState();
			return result;
		}
		/// <summary>
		/// Same filtering as the batch insert: items rejected by IsDuplicate are skipped, and if
		/// none remain the table is not called.
		/// </summary>
		internal virtual TransactionResult _Update(BTWGroepCollection items, bool keepCM)
		{
			TransactionResult result = new TransactionResult();
			var items2 = new BTWGroepCollection();
			foreach (CommonTypes.Entities.BTWGroep item in items)
				if (!this.IsDuplicate(item))
					items2.Add(item);
			if (items2.Count > 0)
			{
				this.PreUpdate(items2, Action.Update);
				result = this.DLTable.Update(items2, keepCM);
				this.PostUpdate(items2, Action.Update);
			}
			else
			{
				result.Success = false;
			}
			result.SetState();
			return result;
		}
		internal virtual TransactionResult _Update(CommonTypes.Entities.BTWGroep item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();
			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Update);
				result = this.DLTable.Update(item, keepCM);
				result.Id = item.ID;
				this.PostUpdate(new BTWGroepCollection(item), Action.Update);
			}
			else
			{
				result.Success = false;
			}
			result.SetState();
			return result;
		}
		/// <summary>
		/// Turns one named filter value into a single clause. The match type is Equals unless cmt
		/// is something other than None. For example, "code" with cmt None gives a Code clause
		/// matching with Equals. Unknown names return null.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value, CommonTypes.Clauses.ClauseMatchType cmt, MelriNor.Xml.Node filterNode)
		{
			switch (name)
			{
				case "id":
					{
						ClauseType t = ClauseType.ID;
						StringCollection v = new StringCollection(value);
						CommonTypes.Clauses.ClauseMatchType f = CommonTypes.Clauses.ClauseMatchType.Equals;
						if (cmt != CommonTypes.Clauses.ClauseMatchType.None)
							f = cmt;
						return new ClauseCollection(new Clause(t, v, f));
					}
				case "code":
					{
						ClauseType t = ClauseType.Code;
						StringCollection v = new StringCollection(value);
						CommonTypes.Clauses.ClauseMatchType f = CommonTypes.Clauses.ClauseMatchType.Equals;
						if (cmt != CommonTypes.Clauses.ClauseMatchType.None)
							f = cmt;
						return new ClauseCollection(new Clause(t, v, f));
					}
				case "description":
					{
						ClauseType t = ClauseType.Description;
						StringCollection v = new StringCollection(value);
						CommonTypes.Clauses.ClauseMatchType f = CommonTypes.Clauses.ClauseMatchType.Equals;
						if (cmt != CommonTypes.Clauses.ClauseMatchType.None)
							f = cmt;
						return new ClauseCollection(new Clause(t, v, f));
					}
				case "percentage":
					{
						ClauseType t = ClauseType.Percentage;
						StringCollection v = new StringCollection(value);
						CommonTypes.Clauses.ClauseMatchType f = CommonTypes.Clauses.ClauseMatchType.Equals;
						if (cmt != CommonTypes.Clauses.ClauseMatchType.None)
							f = cmt;
						return new ClauseCollection(new Clause(t, v, f));
					}
				case "deleted":
					{
						ClauseType t = ClauseType.Deleted;
						StringCollection v = new StringCollection(value);
						CommonTypes.Clauses.ClauseMatchType f = CommonTypes.Clauses.ClauseMatchType.Equals;
						if (cmt != CommonTypes.Clauses.ClauseMatchType.None)
							f = cmt;
						return new ClauseCollection(new Clause(t, v, f));
					}
				case "extra":
					{
						ClauseType t = ClauseType.Extra;
						StringCollection v = new StringCollection(value);
						CommonTypes.Clauses.ClauseMatchType f = CommonTypes.Clauses.ClauseMatchType.Equals;
						if (cmt != CommonTypes.Clauses.ClauseMatchType.None)
							f = cmt;
						return new ClauseCollection(new Clause(t, v, f));
					}
				default:
					return null;
			}
		}
		public CommonTypes.Entities.BTWGroep SelectDeleted(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;
			return _SelectDeleted(id);
		}
		public virtual CommonTypes.Entities.BTWGroep Select(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;
			return _Select(id);
		}
		public BTWGroepCollection Select(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BTWGroepCollection();
			return _Select(ids);
		}
		public virtual BTWGroepCollection SelectDeleted(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BTWGroepCollection();
			return _SelectDeleted(ids);
		}
		public virtual BTWGroepCollection Select(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BTWGroepCollection();
			return _Select(q);
		}
		public virtual BTWGroepCollection Select(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BTWGroepCollection();
			return _Select(q, count);
		}
		/// <summary>
		/// Purge goes straight to the table: no PreUpdate or PostUpdate, no recorded event and no
		/// BTWGroepChanged.
		/// </summary>
		public DeleteResult Purge(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			return this.DLTable.Purge(id);
		}
		public DeleteResult Purge(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			return this.DLTable.Purge(ids);
		}
		/// <summary>
		/// Decides which items the insert and update paths skip.
		/// </summary>
		public abstract bool IsDuplicate(CommonTypes.Entities.BTWGroep item);
		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
			return _Delete(id, deletedBy);
		}
		/// <summary>
		/// Public single-item insert always uses keepCM false; the overload that takes keepCM is
		/// protected.
		/// </summary>
		public TransactionResult Insert(CommonTypes.Entities.BTWGroep item)
		{
			return Insert(item, false);
		}
		protected TransactionResult Insert(CommonTypes.Entities.BTWGroep item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new System.TimeSpan(0L));
			return _Insert(item, keepCM);
		}
		public TransactionResult Insert(BTWGroepCollection items)
		{
			return Insert(items, false);
		}
		public TransactionResult Insert(BTWGroepCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new System.TimeSpan(0L));
			return _Insert(items, keepCM);
		}
		public TransactionResult Update(CommonTypes.Entities.BTWGroep item)
		{
			return Update(item, false);
		}
		public TransactionResult Update(CommonTypes.Entities.BTWGroep item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new System.TimeSpan(0L));
			return _Update(item, keepCM);
		}
		public TransactionResult Update(BTWGroepCollection items)
		{
			return Update(items, false);
		}
		public TransactionResult Update(BTWGroepCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new System.TimeSpan(0L));
			return _Update(items, keepCM);
		}
		/// <summary>
		/// Returns a new, unsaved entity; nothing is written to the table.
		/// </summary>
		public virtual CommonTypes.Entities.BTWGroep CreateEmptyItem()
		{
			return new CommonTypes.Entities.BTWGroep();
		}

		#region Private section
		/// <summary>
		/// Does nothing here; the collection overload below calls it for each item, so a subclass
		/// only needs to override this one.
		/// </summary>
		internal virtual void AddToCache(CommonTypes.Entities.BTWGroep item)
		{
		}

		internal virtual void AddToCache(BTWGroepCollection items)
		{
			foreach (CommonTypes.Entities.BTWGroep item in items)
				AddToCache(item);
		}

		internal virtual void PostSelect(BTWGroepCollection items)
		{
			foreach (CommonTypes.Entities.BTWGroep item in items)
				PostSelect(item);
		}

		internal virtual void PostSelect(CommonTypes.Entities.BTWGroep item)
		{
		}

		internal virtual void PreUpdate(CommonTypes.Entities.BTWGroep item, Action action)
		{
		}

		internal virtual void PreUpdate(BTWGroepCollection items, Action action)
		{
			foreach (CommonTypes.Entities.BTWGroep item in items)
				PreUpdate(item, action);
		}

		/// <summary>
		/// Even with no items this records an event, with an empty ID list, and raises
		/// BTWGroepChanged.
		/// </summary>
		internal void PostUpdate(Action action)
		{
			PostUpdate(new BTWGroepCollection(), action);
		}

		/// <summary>
		/// The per-item hook runs for each item first. Then the event is recorded as "btwgroep_"
		/// plus the action word with the items' IDs as data, which is the format HandleDBEvent
		/// parses. Subscribers are notified last.
		/// </summary>
		internal virtual void PostUpdate(BTWGroepCollection items, Action action)
		{
			foreach (CommonTypes.Entities.BTWGroep item in items)
				PostUpdate(item, action);
			this.Administratie.AddEvent(@"btwgroep_" + TranslateAction(action), items.IDs.ToString());
			OnBTWGroepChanged(action, items);
		}
		internal virtual void PostUpdate(CommonTypes.Entities.BTWGroep item, Action action)
		{
		}

        /// <summary>
        /// Empty here; subclasses override it.
        /// </summary>
        public virtual void Init()
        {
        }

		/// <summary>
		/// Converts a loosely typed value into the field named by key; unknown keys are ignored and
		/// the valuta argument is not read.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.BTWGroep item, string key, object value, string valuta)
		{
			switch (key)
			{
				case "code":
					// A null code becomes B36 of 0; int and long values are used as numbers, and
					// any other value is passed on as its string form.
					if (value == null)
						item.Code = new B36(0L);
					else if (value is int)
						item.Code = new B36((long) (int) value);
					else if (value is long)
						item.Code = new B36((long) value);
					else
						item.Code = new B36(value.ToString());
					break;
				case "description":
					if (value == null)
						item.Description = null;
					else if (value is string)
						item.Description = (string)value;
					else
						item.Description = value.ToString();
					break;
				// Other values are read from their string form using the DecimalSeparator of the
				// business layer's DataFormat; null clears the percentage.
				case "percentage":
					if (value == null)
						item.Percentage = null;
					else if (value is Decimal)
						item.Percentage = (Decimal)value;
					else if (value is int)
						item.Percentage = new Decimal(System.Convert.ToDecimal((int)value));
					else if (value is decimal)
						item.Percentage = new Decimal((decimal)value);
					else
						item.Percentage = new Decimal(Conversions.StringToDecimal(value.ToString(), base.Administratie.BusinessLayer.DataFormat.DecimalSeparator));
					break;
				// Null becomes 0 and non-int values are parsed from their string form.
				case "deleted":
					if (value == null)
						item.Deleted = 0;
					else if (value is int)
						item.Deleted = (int) value;
					else
						item.Deleted = Conversions.StringToInt(value.ToString());
					break;
				// Null becomes an empty "<extra />" document, so Extra is never left null by this
				// method.
				case "extra":
					if (value == null)
						item.Extra = new MelriNor.Xml.Document("<extra />");
					else if (value is MelriNor.Xml.Document)
						item.Extra = (MelriNor.Xml.Document) value;
					else
						item.Extra = new MelriNor.Xml.Document(value.ToString());
					break;
			}
		}

		#endregion
	}
}
