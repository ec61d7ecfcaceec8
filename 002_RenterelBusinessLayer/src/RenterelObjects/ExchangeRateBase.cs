/*
 * Business-layer base for exchange-rate records. Each public method checks rights with _GetAccess
 * and a letter ("r", "c", "w" or "d"); on denial it returns an empty collection, null,
 * DeleteResult(0) or a failed TransactionResult, and otherwise it delegates to the matching
 * internal underscore method. Those methods call the data-layer table and wrap the calls in
 * overridable hooks: FindInCache and AddToCache around reads, PostSelect after reads, PreUpdate
 * before writes and PostUpdate after them. PostUpdate on a collection runs the per-item hook and
 * then raises ExchangeRateChanged, so inserts, updates, deletes and undeletes made through these
 * paths notify subscribers. The cache and hook bodies are empty here, and the abstract IsDuplicate
 * decides which items inserts and updates skip.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
	using System;
	using MelriNor.Data;
	using MelriNor.Xml;
	using CommonTypes.Clauses;
	using CommonTypes.Data;
	using CommonTypes.Entities;
	using Renterel.DataLayer;
	using Action = CommonTypes.Data.Action;
	
	public abstract class ExchangeRateBase : AdministratieBase 
	{
		// security context
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "ExchangeRate";
		
		/// <summary>
		/// Data-layer table that every read and write here goes through; it is set once by the
		/// constructor.
		/// </summary>
		protected Renterel.DataLayer.Tables.ExchangeRateTable DLTable;
		
		/// <summary>
		/// Called before each insert and update, single or batch; a true result keeps that item
		/// away from PreUpdate, the table and PostUpdate.
		/// </summary>
		public abstract bool IsDuplicate(CommonTypes.Entities.ExchangeRate item);
		
		internal ExchangeRateBase(Administratie blRoot, Renterel.DataLayer.Tables.ExchangeRateTable dlTable) 
			: base(blRoot)
		{		
			this.DLTable = dlTable;
		}
		
		/// <summary>
		/// Listeners always receive a collection, even for one record; an empty one paired with
		/// Reload stands for the whole set.
		/// </summary>
		public delegate void ExchangeRateChangedHandler(CommonTypes.Data.Action action, ExchangeRateCollection items);
		public event ExchangeRateChangedHandler ExchangeRateChanged;

		/// <summary>
		/// Wraps a single record so both overloads reach subscribers through the same
		/// collection-based event.
		/// </summary>
		protected void OnExchangeRateChanged(CommonTypes.Data.Action action, CommonTypes.Entities.ExchangeRate item)
		{
			ExchangeRateCollection l = new ExchangeRateCollection(); l.Add(item); OnExchangeRateChanged(action, l);
		}

		protected virtual void OnExchangeRateChanged(CommonTypes.Data.Action action, ExchangeRateCollection items)
		{
			if (this.ExchangeRateChanged != null)
			{
				this.ExchangeRateChanged(action, items);
			}
		}
		
		public void Reload()
		{
			// An empty collection with Reload signals listeners to reload everything rather than
			// specific items.
			OnExchangeRateChanged(Action.Reload, new ExchangeRateCollection());
		}
		
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
		}

		/// <summary>
		/// The base returns null, so without an override every lookup misses and the read falls
		/// through to DLTable.
		/// </summary>
		protected virtual CommonTypes.Entities.ExchangeRate FindInCache(int id)
		{
			return null;
		}

		/// <summary>
		/// An id of 0 returns null without touching the cache or table. On a cache miss the table
		/// is read with the flag false (true is used in _SelectDeleted), and a found row is cached.
		/// PostSelect runs on both cached and freshly loaded records.
		/// </summary>
		internal virtual CommonTypes.Entities.ExchangeRate _Select(int id)
		{
			CommonTypes.Entities.ExchangeRate res = null;
			
			if (id==0)
				return res;
			
			res = FindInCache(id);

			if (res == null)
			{
				res = this.DLTable.Select(id, false);
				
				if (res != null)
					this.AddToCache(res);
			}
			
			if(res!=null)
				this.PostSelect(res);
				
			return res;
		}

		/// <summary>
		/// Skips the cache in both directions: it neither looks there first nor adds what the table
		/// returns.
		/// </summary>
		internal virtual CommonTypes.Entities.ExchangeRate _SelectDeleted(int id)
		{
			CommonTypes.Entities.ExchangeRate res = null;
			
			if (id == 0)
			{
				return res;
			}

			res = this.DLTable.Select(id, true);
			
			if (res != null)
			{
				this.PostSelect(res);
			}
				
			return res;
		}

		/// <summary>
		/// Splits ids into cache hits and misses and fetches all misses in one table call. Example:
		/// ids {3,5,8} with only 5 cached gives 5 first, then the table results for {3,8}, so the
		/// output does not keep input order. An empty id list returns before PostSelect runs.
		/// </summary>
		internal virtual ExchangeRateCollection _Select(IntCollection ids)
		{

			ExchangeRateCollection res = new ExchangeRateCollection();

			if (ids.Count == 0)
				return res;

			IntCollection missingIds = new IntCollection();

			foreach (int id in ids)
			{
				CommonTypes.Entities.ExchangeRate temp = FindInCache(id);

				if (temp != null)
				{
					res.Add(temp);
				}
				else
				{
					missingIds.Add(id);
				}
			}

			if (missingIds.Count > 0)
			{
				ExchangeRateCollection missingItems = this.DLTable.Select(missingIds, false);
				
				AddToCache(missingItems);

				res.Add(missingItems);
			}

			this.PostSelect(res);
			
			return res;
		}

		/// <summary>
		/// No cache is involved, and PostSelect is skipped when the table returns null.
		/// </summary>
		internal virtual ExchangeRateCollection _SelectDeleted(IntCollection ids)
		{
			ExchangeRateCollection res = new ExchangeRateCollection();

			if (ids.Count == 0)
				return res;

			res = this.DLTable.Select(ids, true);

			if (res != null)
				this.PostSelect(res);

			return res;
			
		}

		public HierarchicalBaseEntityCollection SelectID(Query q)
		{			
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();
					
			return this._SelectID(q, 0);
		}

		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();

			return this._SelectID(q, count);
		}

		/// <summary>
		/// Returns the table's id hierarchy directly, with no PostSelect or caching.
		/// </summary>
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return this.DLTable.SelectID(q, count);
		}

		/// <summary>
		/// Query results are not cached; only PostSelect is applied to them.
		/// </summary>
		internal virtual ExchangeRateCollection _Select(Query q, int count)
		{
			ExchangeRateCollection res = this.DLTable.Select(q, count);

			if (res != null)
				this.PostSelect(res);

			return res;
		}

		internal virtual ExchangeRateCollection _Select(Query q)
		{
			ExchangeRateCollection res = this.DLTable.Select(q);

			if (res != null)
				this.PostSelect(res);

			return res;
		}

		/// <summary>
		/// The records are read back after the table call, and that read is what PostUpdate and
		/// Undelete listeners receive.
		/// </summary>
		internal virtual void _Undelete(IntCollection ids)
		{
			this.DLTable.Undelete(ids);
			ExchangeRateCollection items = this._Select(ids);
			this.PostUpdate(items, Action.Undelete);
		}

		internal virtual void _Undelete(int id)
		{
			this.DLTable.Undelete(id);
			CommonTypes.Entities.ExchangeRate item = this._Select(id);
			this.PostUpdate(new ExchangeRateCollection(item), Action.Undelete);
		}

		/// <summary>
		/// The record is read before FlagDelete, so PreUpdate and listeners get it as it was before
		/// flagging; the table's DeleteResult is returned unchanged.
		/// </summary>
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			CommonTypes.Entities.ExchangeRate deItem = this._Select(id);
			this.PreUpdate(deItem, Action.Delete);
			DeleteResult dr = this.DLTable.FlagDelete(id, deletedBy);
			this.PostUpdate(new ExchangeRateCollection(deItem), Action.Delete);
			return dr;
		}

		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			ExchangeRateCollection deItems = this._Select(ids);
			this.PreUpdate(deItems, Action.Delete);
			DeleteResult dr = this.DLTable.FlagDelete(ids, deletedBy);
			this.PostUpdate(deItems, Action.Delete);
			return dr;
		}
		
		/// <summary>
		/// Denied access returns DeleteResult(0) without calling the table.
		/// </summary>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);

			return this._Delete(ids, deletedBy);
		}

		/// <summary>
		/// On a duplicate the table is never called and no event fires; Success is set false. tr.Id
		/// is taken from item.ID after the table insert. SetState runs on both paths.
		/// </summary>
		internal virtual TransactionResult _Insert(CommonTypes.Entities.ExchangeRate item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();

			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Insert);
				
				tr = this.DLTable.Insert(item, keepCM);
				tr.Id = item.ID;
				
				this.PostUpdate(new ExchangeRateCollection(item), Action.Insert);
			}
			else
			{			
				tr.Success = false;
			}
			
			tr.SetState();
			
			return tr;
		}

		/// <summary>
		/// Duplicates are silently dropped. Example: three items with one duplicate leaves two,
		/// which go through PreUpdate, one table insert and PostUpdate. Only when every item is a
		/// duplicate does Success become false. Unlike the single-item form, tr.Id is not set.
		/// </summary>
		internal virtual TransactionResult _Insert(ExchangeRateCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();

			ExchangeRateCollection clone = new ExchangeRateCollection();
			
			foreach (CommonTypes.Entities.ExchangeRate item in items)
			{
				if(!this.IsDuplicate(item))
				{
					clone.Add(item);	
				}
			}
			
			if( clone.Count == 0)
			{
				tr.Success = false;
			}
			else
			{
				
				this.PreUpdate(clone, Action.Insert);
				
				tr = this.DLTable.Insert(clone, keepCM);
				
				this.PostUpdate(clone, Action.Insert);
				
			}

			tr.SetState();

			return tr;
		}

		/// <summary>
		/// Uses the same duplicate filter as the batch insert, so an all-duplicate batch writes
		/// nothing and fails.
		/// </summary>
		internal virtual TransactionResult _Update(ExchangeRateCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();

			ExchangeRateCollection clone = new ExchangeRateCollection();
			
			foreach (CommonTypes.Entities.ExchangeRate item in items)
			{
				if(!this.IsDuplicate(item))
				{
					clone.Add(item);	
				}
			}
			
			if( clone.Count == 0)
			{
				tr.Success = false;
			}
			else
			{
				this.PreUpdate(clone, Action.Update);
				
				tr = this.DLTable.Update(clone, keepCM);
				
				// Subscribers receive the same filtered list that PreUpdate and the data layer
				// see.
				this.PostUpdate(clone, Action.Update);
			}

			tr.SetState();

			return tr;
		}
		
		/// <summary>
		/// Mirrors the single-item insert: a duplicate skips the table and events, and tr.Id is
		/// copied from the item.
		/// </summary>
		internal virtual TransactionResult _Update(CommonTypes.Entities.ExchangeRate item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();

			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Update);

				tr = this.DLTable.Update(item, keepCM);
				tr.Id = item.ID;

				this.PostUpdate(new ExchangeRateCollection(item), Action.Update);
			}
			else
			{		
				tr.Success = false;
			}
			
			tr.SetState();
			
			return tr;
		}

		/// <summary>
		/// Maps a filter name to one clause on the matching entity field, and ClauseMatchType.None
		/// falls back to Equals. Example: "from" with None yields Clause(From, [value], Equals).
		/// Unknown names return null.
		/// </summary>
		protected override CommonTypes.Clauses.ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{
			switch (name)
			{
				case "id" 	:	return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "from" 	:	return new ClauseCollection(new Clause(ClauseEntity.From, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "to" 	:	return new ClauseCollection(new Clause(ClauseEntity.To, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "xchg" 	:	return new ClauseCollection(new Clause(ClauseEntity.Xchg, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "deleted" 	:	return new ClauseCollection(new Clause(ClauseEntity.Deleted, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				default: 			return null;
			}
		}

		/// <summary>
		/// Needs read rights like Select, but is not virtual.
		/// </summary>
		public CommonTypes.Entities.ExchangeRate SelectDeleted(int id)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;

			return this._SelectDeleted(id);
		}

		public virtual CommonTypes.Entities.ExchangeRate Select(int id)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;

			return this._Select(id);
		}

		public ExchangeRateCollection Select(IntCollection ids)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ExchangeRateCollection();

			return this._Select(ids);
		}

		public virtual ExchangeRateCollection SelectDeleted(IntCollection ids)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ExchangeRateCollection();

			return this._SelectDeleted(ids);
		}

		public virtual ExchangeRateCollection Select(Query q)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ExchangeRateCollection();

			return this._Select(q);
		}

		public virtual ExchangeRateCollection Select(Query q, int count)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new ExchangeRateCollection();

			return this._Select(q, count);
		}

		/// <summary>
		/// Goes straight to the table: no PreUpdate, PostUpdate, cache work or ExchangeRateChanged
		/// event, unlike Delete.
		/// </summary>
		public DeleteResult Purge(int id)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
				
			return this.DLTable.Purge(id);
		}

		public DeleteResult Purge(IntCollection ids)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);

			return this.DLTable.Purge(ids);
		}

		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);

			return this._Delete(id, deletedBy);
		}

		/// <summary>
		/// The public single-item insert always passes keepCM false, because the overload that
		/// takes keepCM is protected. The collection overload below is public.
		/// </summary>
		public TransactionResult Insert(CommonTypes.Entities.ExchangeRate item)
		{
			return this.Insert(item, false);
		}
		
		protected TransactionResult Insert(CommonTypes.Entities.ExchangeRate item, bool keepCM)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan());

			return this._Insert(item, keepCM);
		}

		public TransactionResult Insert(ExchangeRateCollection items)
		{
			return this.Insert(items, false);
		}
		
		/// <summary>
		/// Needs create rights ("c"), while Update needs write rights ("w").
		/// </summary>
		public TransactionResult Insert(ExchangeRateCollection items, bool keepCM)
		{
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "c"))
                return new TransactionResult(false, 0, 0, new TimeSpan());
            
			return this._Insert(items, keepCM);
		}

		public TransactionResult Update(CommonTypes.Entities.ExchangeRate item)
		{
			return this.Update(item, false);
		}

		public TransactionResult Update(CommonTypes.Entities.ExchangeRate item, bool keepCM)
		{
			if (!this._GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan());

			return this._Update(item, keepCM);
		}

		public TransactionResult Update(ExchangeRateCollection items)
		{
			return this.Update(items, false);
		}
		
		public TransactionResult Update(ExchangeRateCollection items, bool keepCM)
		{
            if (!this._GetAccess(SecurityModule, SecurityItem, true, "w"))
                return new TransactionResult(false, 0, 0, new TimeSpan());
            
			return this._Update(items, keepCM);
		}
		
		/// <summary>
		/// Builds a blank entity in memory only; nothing is written to the table.
		/// </summary>
		public virtual CommonTypes.Entities.ExchangeRate CreateEmptyItem()
		{
			return new CommonTypes.Entities.ExchangeRate();
		}

		internal virtual void AddToCache(CommonTypes.Entities.ExchangeRate item)
		{
		}

		/// <summary>
		/// Routes each record through the single-item overload, so a subclass only needs to
		/// override that one.
		/// </summary>
		internal virtual void AddToCache(ExchangeRateCollection items)
		{
			foreach (CommonTypes.Entities.ExchangeRate i in items)
			{
				this.AddToCache(i);
			}
		}

    	/// <summary>
    	/// Same fan-out pattern as AddToCache: overriding the single-item PostSelect covers batch
    	/// reads too.
    	/// </summary>
    	internal virtual void PostSelect(ExchangeRateCollection items)
    	{
    		foreach(CommonTypes.Entities.ExchangeRate i in items)
    		{
    			this.PostSelect(i);
    		}
    	}
    	
    	internal virtual void PostSelect(CommonTypes.Entities.ExchangeRate item)
    	{
    	}

		internal virtual void PreUpdate(CommonTypes.Entities.ExchangeRate item, CommonTypes.Data.Action action)
		{
		}

		/// <summary>
		/// Fans out to the per-item hook with the same action for each record.
		/// </summary>
		internal virtual void PreUpdate(ExchangeRateCollection items, CommonTypes.Data.Action action)
		{
			foreach (CommonTypes.Entities.ExchangeRate i in items)
			{
				this.PreUpdate(i, action);
			}
		}

		/// <summary>
		/// Passes an empty collection, so no per-item hook runs and only the event fires.
		/// </summary>
		internal void PostUpdate(CommonTypes.Data.Action action)
		{
			this.PostUpdate(new ExchangeRateCollection(), action);
		}

		/// <summary>
		/// Per-item hooks all finish before ExchangeRateChanged is raised, so listeners see their
		/// effects.
		/// </summary>
		internal virtual void PostUpdate(ExchangeRateCollection items, CommonTypes.Data.Action action)
		{
			foreach (CommonTypes.Entities.ExchangeRate i in items)
			{
				this.PostUpdate(i, action);
			}

			this.OnExchangeRateChanged(action, items);
		}

		internal virtual void PostUpdate(CommonTypes.Entities.ExchangeRate item, CommonTypes.Data.Action action)
		{
		}		

		public virtual void Init()
		{
		}
		
		/// <summary>
		/// Sets one field from an untyped value chosen by key; keys it does not know are ignored.
		/// For "xchg" the checks run in order: null, Decimal entity, int, decimal, and anything
		/// else is turned to text and parsed with the administration's decimal separator. For
		/// "deleted", null becomes 0, an int is used directly, and other values are parsed from
		/// text.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.ExchangeRate item, string key, object value, string valuta)
		{
			switch (key)
			{
				case "from"		:	if(value == null)
										item.From = (string)null;
									else
										item.From = value.ToString();
									break;
				case "to"		:	if(value == null)
										item.To = (string)null;
									else
										item.To = value.ToString();
									break;
				case "xchg"		:	if(value == null)
										item.Xchg = (CommonTypes.Entities.Decimal)null;
									else if (value is CommonTypes.Entities.Decimal)
										item.Xchg = (CommonTypes.Entities.Decimal)value;
									else if (value is int)
										item.Xchg = new CommonTypes.Entities.Decimal(Convert.ToDecimal(value));
									else if (value is decimal)
										item.Xchg = new CommonTypes.Entities.Decimal((decimal)value);
									else
										item.Xchg = new CommonTypes.Entities.Decimal(MelriNor.Conversions.StringToDecimal(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DecimalSeparator));
									break;
				case "deleted"	:	if(value == null)
										item.Deleted = 0;
									else if (value is int)
										item.Deleted = (int)value;
									else
										item.Deleted = MelriNor.Conversions.StringToInt(value.ToString());
									break;
				default			:	break;
			}
		}		
	}
}
