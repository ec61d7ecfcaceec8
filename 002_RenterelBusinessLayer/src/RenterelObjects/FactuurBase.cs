/*
 * Wraps the data-layer FactuurTable with access checks, an overridable cache, hook points and
 * change notification for Factuur entities. Public methods check rights through _GetAccess and
 * then delegate to internal underscore methods. Those methods call DLTable and run the virtual
 * hooks: FindInCache and AddToCache around reads, PostSelect after reads, PreUpdate before writes
 * and PostUpdate after them. PostUpdate records an event code made of "factuur", '_' and the
 * translated action in the Administratie, and raises FactuurChanged. HandleDBEvent splits such
 * codes again and re-raises FactuurChanged for changes reported from outside. SetValue and
 * ProcessFilterValue map lowercase field names to entity properties and query clauses.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
	using System;
	using Renterel.DataLayer.Tables;
	using CommonTypes.Data;
	using CommonTypes.Entities;
	using MelriNor;
	using MelriNor.Data;
	using MelriNor.Xml;
	using CommonTypes.Clauses;
	using Action = CommonTypes.Data.Action;

/// <summary>
/// Subclasses must supply IsDuplicate and may override the cache, select and update hooks, whose
/// single-item versions do nothing in this class.
/// </summary>
public abstract class FactuurBase : Renterel.BusinessLayer.AdministratieBase
	{

		/// <summary>
		/// Data-layer table that every read, write, undelete, flag-delete and purge in this class
		/// goes through; assigned by the constructor.
		/// </summary>
		protected FactuurTable DLTable;
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		/// <summary>
		/// Prefix of the event codes PostUpdate passes to Administratie.AddEvent, so a code is this
		/// prefix, '_' and the translated action; HandleDBEvent reads the action from the second
		/// '_'-separated part of codes of this shape.
		/// </summary>
		protected const string SecurityTable = "factuur";

		public delegate void FactuurChangedHandler(CommonTypes.Data.Action action, FactuurCollection items);
		public event FactuurChangedHandler FactuurChanged;
		/// <summary>
		/// Wraps the single item in a new collection so listeners always receive a
		/// FactuurCollection, then goes through the virtual overload, where the suppression check
		/// applies.
		/// </summary>
		protected void OnFactuurChanged(Action action, CommonTypes.Entities.Factuur item)
		{
			FactuurCollection items = new FactuurCollection();
			items.Add(item);
			this.OnFactuurChanged(action, items);
		}

		protected virtual void OnFactuurChanged(Action action, FactuurCollection items)
		{
			// Listeners are skipped while the Administratie has internal events disabled; the null
			// check avoids invoking an event that has no subscribers.
			if ((!this.Administratie.DisableInternalEvents) && (this.FactuurChanged != null))
				this.FactuurChanged(action, items);
		}

		public void Reload()
		{
			// Sends Action.Reload with an empty collection, so listeners get no items to act on.
			this.OnFactuurChanged(Action.Reload, new FactuurCollection());
		}

		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
			// If the event code has no action part, the action stays none, which no case
			// handles, so no listener is told.
			Action a = Action.none;
			// Example: a code "factuur_X" splits into "factuur" and "X", and "X" goes to
			// TranslateAction to get the action.
			string[] eventCodeSplitted = de.EventCode.Split("_".ToCharArray());
			if (eventCodeSplitted.Length > 0)
				a = TranslateAction(eventCodeSplitted[1]);
			switch (a)
			{
				// For deletes the table is not read; listeners get a collection built from the ids
				// in EventData.
				case Action.Delete:
					{
						this.OnFactuurChanged(a, new FactuurCollection(new IntCollection(de.EventData)));
					}
					break;
				// These rows are re-read through _Select, which checks the cache, loads the rest
				// from DLTable, offers them to AddToCache and runs PostSelect. FactuurChanged is
				// raised directly instead of through PostUpdate, so a change that arrived as an
				// event adds no new event to the Administratie.
				case Action.Insert:
				case Action.Update:
				case Action.Undelete:
					{
						IntCollection ids = new IntCollection(de.EventData);
						this.OnFactuurChanged(a, this._Select(ids));
					}
					break;
			}
		}


		/// <summary>
		/// Internal, so only code in this assembly creates these objects, pairing the business root
		/// with its data-layer table.
		/// </summary>
		internal FactuurBase(Administratie blRoot, FactuurTable dlTable) : base(blRoot)
		{
			this.DLTable = dlTable;
		}
		/// <summary>
		/// Cache lookup used by both id-based _Select overloads; returning null here sends every id
		/// to DLTable, so caching only happens when a subclass overrides this together with
		/// AddToCache.
		/// </summary>
		protected virtual CommonTypes.Entities.Factuur FindInCache(int id)
		{
			return null;
		}

		/// <summary>
		/// Reads one Factuur from the cache first, then from DLTable with false as the flag,
		/// offering what the table returns to AddToCache. PostSelect runs on the result whether it
		/// came from the cache or the table. An id of 0 returns null without any lookup, and a
		/// missing row also gives null.
		/// </summary>
		internal virtual CommonTypes.Entities.Factuur _Select(int id)
		{
			CommonTypes.Entities.Factuur f = null;

			if (id != 0)
			{
				f = this.FindInCache(id);
				if (f == null)
				{
					f = this.DLTable.Select(id, false);
					if (f != null)
						this.AddToCache(f);
				}
				if (f != null)
					this.PostSelect(f);
			}

			return f;
		}

		/// <summary>
		/// Reads one Factuur with true as DLTable's flag and neither checks nor fills the cache.
		/// PostSelect still runs on a found row; id 0 gives null.
		/// </summary>
		internal virtual CommonTypes.Entities.Factuur _SelectDeleted(int id)
		{
			CommonTypes.Entities.Factuur f = null;

			if (id != 0)
			{
				f = this.DLTable.Select(id, true);
				if (f != null)
					this.PostSelect(f);
			}

			return f;
		}

		/// <summary>
		/// Splits the ids into cache hits and misses and fetches all misses in one DLTable call.
		/// Cached items come first in the result, then the loaded ones, so order can differ from
		/// ids: with ids 5, 7, 9 and only 7 cached, the result holds 7 followed by what the table
		/// returns for 5 and 9. An empty id list returns an empty collection without calling
		/// PostSelect.
		/// </summary>
		internal virtual FactuurCollection _Select(IntCollection ids)
		{
			FactuurCollection fc = new FactuurCollection();

			if (ids.Count > 0)
			{
				IntCollection idsNotInCache = new IntCollection();
				foreach (int id in ids)
				{
					CommonTypes.Entities.Factuur f = this.FindInCache(id);
					if (f != null)
						fc.Add(f);
					else
						idsNotInCache.Add(id);
				}
				if (idsNotInCache.Count > 0)
				{
					FactuurCollection fcTemp = this.DLTable.Select(idsNotInCache, false);
					// Loaded items are cached before PostSelect runs on the combined list, so the
					// hook sees cached and freshly loaded items alike.
					this.AddToCache(fcTemp);
					fc.Add(fcTemp);
				}

				this.PostSelect(fc);
			}

			return fc;
		}

		/// <summary>
		/// Bypasses the cache in both directions and returns the table's own collection; PostSelect
		/// runs only when that collection is not null. An empty id list gives an empty collection
		/// without a table call.
		/// </summary>
		internal virtual FactuurCollection _SelectDeleted(IntCollection ids)
		{
			FactuurCollection fc = new FactuurCollection();

			if (ids.Count > 0)
			{
				fc = this.DLTable.Select(ids, true);
				if (fc != null)
					this.PostSelect(fc);
			}

			return fc;
		}

		/// <summary>
		/// Passes 0 as count to the table's SelectID; denied access gives an empty collection
		/// rather than null. No PostSelect runs on these results.
		/// </summary>
		public HierarchicalBaseEntityCollection SelectID(Query q)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();

			return _SelectID(q, 0);
		}
		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();

			return _SelectID(q, count);
		}
		/// <summary>
		/// No access check and no hooks: the query goes straight to DLTable.
		/// </summary>
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return DLTable.SelectID(q, count);
		}

		/// <summary>
		/// Unlike the id-based selects, query selects never consult or fill the cache; only
		/// PostSelect runs, and only on a non-null result.
		/// </summary>
		internal virtual FactuurCollection _Select(Query q, int count)
		{
			FactuurCollection fc = this.DLTable.Select(q, count);
			if (fc != null)
				this.PostSelect(fc);

			return fc;
		}

		internal virtual FactuurCollection _Select(Query q)
		{
			FactuurCollection fc = this.DLTable.Select(q);
			if (fc != null)
				this.PostSelect(fc);

			return fc;
		}

		/// <summary>
		/// The undelete runs before the re-read, so _Select, which passes false as DLTable's flag,
		/// can load the rows again; PostUpdate then records the event and notifies listeners. No
		/// PreUpdate runs for undeletes.
		/// </summary>
		internal virtual void _Undelete(IntCollection ids)
		{
			this.DLTable.Undelete(ids);

			FactuurCollection items = this._Select(ids);
			this.PostUpdate(items, Action.Undelete);
		}

		internal virtual void _Undelete(int id)
		{
			this.DLTable.Undelete(id);

			CommonTypes.Entities.Factuur item = this._Select(id);
			this.PostUpdate(new FactuurCollection(item), Action.Undelete);
		}

		/// <summary>
		/// Loads the item before flagging it, so PreUpdate and PostUpdate receive the entity, and
		/// the row is flagged rather than removed. PostUpdate runs whatever count the DeleteResult
		/// holds.
		/// </summary>
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			CommonTypes.Entities.Factuur item = this._Select(id);
			this.PreUpdate(item, Action.Delete);

			DeleteResult dr = this.DLTable.FlagDelete(id, deletedBy);

			this.PostUpdate(new FactuurCollection(item), Action.Delete);

			return dr;
		}

		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			FactuurCollection items = this._Select(ids);
			this.PreUpdate(items, Action.Delete);

			DeleteResult dr = this.DLTable.FlagDelete(ids, deletedBy);

			this.PostUpdate(items, Action.Delete);

			return dr;
		}

		/// <summary>
		/// Deletes the specified Factuur with the specified ID
		/// </summary>
		/// <param name="ids">The IDs of the Factuur to delete</param>
		/// <param name="deletedBy">The DeletedBy applies to</param>
		/// <returns>A DeleteResult object</returns>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			// Callers without delete rights get a 0-row result and nothing is flagged.
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "d"))
				return new DeleteResult(0);

			return this._Delete(ids, deletedBy);
		}

		/// <summary>
		/// Returns whether or not this item is a duplicate of another one
		/// </summary>
		/// <param name="item">The Factuur to check for</param>
		/// <returns>true if it's a duplicate, else false</returns>
		public abstract bool IsDuplicate(CommonTypes.Entities.Factuur item);

		/// <summary>
		/// IsDuplicate decides first; a duplicate gets a default TransactionResult with Success
		/// false and no table call, hooks or event. Otherwise PreUpdate, DLTable.Insert and
		/// PostUpdate run in that order, and SetState is called on the result in both paths.
		/// </summary>
		internal virtual TransactionResult _Insert(CommonTypes.Entities.Factuur item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();

			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Insert);

				tr = this.DLTable.Insert(item, keepCM);
				// The Id is taken from the item after DLTable.Insert returns, overwriting whatever
				// Id the table's result held.
				tr.Id = item.ID;

				this.PostUpdate(new FactuurCollection(item), Action.Insert);
			}
			else
				tr.Success = false;

			tr.SetState();
			return tr;
		}

		/// <summary>
		/// Duplicates are dropped one by one, so a batch of 3 with 1 duplicate inserts 2 and
		/// returns the table's result for those 2. If all items are duplicates, or the input is
		/// empty, Success is false and nothing is written.
		/// </summary>
		internal virtual TransactionResult _Insert(FactuurCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();

			FactuurCollection newItems = new FactuurCollection();
			foreach (CommonTypes.Entities.Factuur item in items)
				if (!this.IsDuplicate(item))
					newItems.Add(item);

			if (newItems.Count == 0)
				tr.Success = false;
			else
			{
				this.PreUpdate(newItems, Action.Insert);

				tr = this.DLTable.Insert(newItems, keepCM);

				this.PostUpdate(newItems, Action.Insert);
			}

			tr.SetState();
			return tr;
		}

		/// <summary>
		/// IsDuplicate filters updates the same way as inserts, so an item the subclass reports as
		/// a duplicate is left out of the update. Unlike the single-item form, no Id is set on the
		/// result.
		/// </summary>
		internal virtual TransactionResult _Update(FactuurCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			FactuurCollection updateitems = new FactuurCollection();
			foreach (CommonTypes.Entities.Factuur item in items)
				if (!this.IsDuplicate(item))
					updateitems.Add(item);

			if (updateitems.Count == 0)
				tr.Success = false;
			else
			{
				this.PreUpdate(updateitems, Action.Update);

				tr = this.DLTable.Update(updateitems, keepCM);

				this.PostUpdate(updateitems, Action.Update);
			}
			tr.SetState();
			return tr;
		}

		internal virtual TransactionResult _Update(CommonTypes.Entities.Factuur item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();

			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Update);

				tr = this.DLTable.Update(item, keepCM);
				tr.Id = item.ID;

				this.PostUpdate(new FactuurCollection(item), Action.Update);
			}
			else
				tr.Success = false;

			tr.SetState();
			return tr;
		}

		/// <summary>
		/// Maps a filter name to a one-clause ClauseCollection on the matching ClauseEntity, with
		/// the value as its only string. A match type of None becomes Equals; any other type passes
		/// through. Names match case-sensitively and unknown names return null: "boekjaar" with
		/// None gives one Boekjaar Equals clause, while "Boekjaar" gives null.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{

			switch (name)
			{
				case "id":
			return new ClauseCollection(new Clause(ClauseEntity.FactuurID, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "nummer":
			return new ClauseCollection(new Clause(ClauseEntity.FactuurNummer, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "datum":
			return new ClauseCollection(new Clause(ClauseEntity.Datum, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "lock":
			return new ClauseCollection(new Clause(ClauseEntity.Lock, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "deleted":
			return new ClauseCollection(new Clause(ClauseEntity.Deleted, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "doorgeboekt":
			return new ClauseCollection(new Clause(ClauseEntity.Doorgeboekt, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "boekjaar":
			return new ClauseCollection(new Clause(ClauseEntity.Boekjaar, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "type":
			return new ClauseCollection(new Clause(ClauseEntity.Type, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extnummer":
			return new ClauseCollection(new Clause(ClauseEntity.ExtNummer, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "debxml":
			return new ClauseCollection(new Clause(ClauseEntity.DebXml, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "subtype":
			return new ClauseCollection(new Clause(ClauseEntity.SubType, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
			}
			return null;
		}

		/// <summary>
		/// Returns a Factuur from its key
		/// </summary>
		/// <param name="id">The key of the Factuur to retrieve</param>
		/// <returns>An Factuur object</returns>
		public CommonTypes.Entities.Factuur SelectDeleted(int id)
		{
			// Denied read access returns null, the same value as a missing row, so callers cannot
			// tell the two apart.
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return null;

			return this._SelectDeleted(id);
		}

		/// <summary>
		/// Returns a Factuur from its key
		/// </summary>
		/// <param name="id">The key of the Factuur to retrieve</param>
		/// <returns>An Factuur object</returns>
		public virtual CommonTypes.Entities.Factuur Select(int id)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return null;

			return this._Select(id);
		}
		public FactuurCollection Select(IntCollection ids)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return new FactuurCollection();

			return this._Select(ids);
		}

		/// <summary>
		/// Returns a collection of Factuurs with specified keys
		/// </summary>
		/// <param name="ids">An IntCollection of the Factuurs to retrieve</param>
		/// <returns>An FactuurCollection</returns>
		public virtual FactuurCollection SelectDeleted(IntCollection ids)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return new FactuurCollection();

			return this._SelectDeleted(ids);
		}

		/// <summary>
		/// Returns a collection of Factuurs with the specified criteria
		/// </summary>
		/// <param name="q">A Query object containing the criteria</param>
		/// <returns>An FactuurCollection object</returns>
		public virtual FactuurCollection Select(Query q)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return new FactuurCollection();

			return this._Select(q);
		}
		/// <summary>
		/// Returns a collection of Factuurs with the specified criteria
		/// </summary>
		/// <param name="q">A Query object containing the criteria</param>
		/// <param name="count">A maximum number of records to retrieve</param>
		/// <returns>An FactuurCollection object</returns>
		public virtual FactuurCollection Select(Query q, int count)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "r"))
				return new FactuurCollection();

			return this._Select(q, count);
		}

		/// <summary>
		/// Physically removes the Factuur with the specified key from the database
		/// </summary>
		/// <param name="id">The key of the Factuur to remove</param>
		/// <returns>A DeleteResult object</returns>
		public DeleteResult Purge(int id)
		{
			// Goes straight to DLTable.Purge with no PreUpdate, PostUpdate or event, so
			// FactuurChanged listeners and the Administratie event list are not told of purged
			// rows, and nothing here touches a subclass's cache.
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "d"))
				return new DeleteResult(0);

			return this.DLTable.Purge(id);
		}

		/// <summary>
		/// Physically removes the Factuurs with the specified keys from the database
		/// </summary>
		/// <param name="ids">An IntCollection of keys of the Factuurs to remove</param>
		/// <returns>A DeleteResult object</returns>
		public DeleteResult Purge(IntCollection ids)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "d"))
				return new DeleteResult(0);

			return this.DLTable.Purge(ids);
		}

		/// <summary>
		/// Deletes the specified Factuur with the specified ID
		/// </summary>
		/// <param name="id">The ID of the Factuur to delete</param>
		/// <param name="deletedBy">The DeletedBy applies to</param>
		/// <returns>A DeleteResult object</returns>
		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "d"))
				return new DeleteResult(0);

			return this._Delete(id, deletedBy);
		}

		/// <summary>
		/// Inserts a new Factuur in the database
		/// </summary>
		/// <param name="item">The Factuur to store</param>
		/// <returns>A TransactionResult object</returns>
		public TransactionResult Insert(CommonTypes.Entities.Factuur item)
		{
			// Always passes false for keepCM; the single-item overload taking keepCM is protected,
			// so only subclasses choose it for single items, while both batch overloads are
			// public.
			return Insert(item, false);
		}
		protected TransactionResult Insert(CommonTypes.Entities.Factuur item, bool keepCM)
		{
			// Denied access returns a failed TransactionResult built from zeros, without calling
			// IsDuplicate or the table.
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return this._Insert(item, keepCM);
		}

		/// <summary>
		/// Inserts new Factuurs in the database
		/// </summary>
		/// <param name="items">The Factuurs to store</param>
		/// <returns>A TransactionResult object</returns>
		public TransactionResult Insert(FactuurCollection items)
		{
			return this.Insert(items, false);
		}
		public TransactionResult Insert(FactuurCollection items, bool keepCM)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return this._Insert(items, keepCM);
		}

		/// <summary>
		/// Updates an existing Factuur in the database
		/// </summary>
		/// <param name="item">The Factuur to update</param>
		/// <returns>A TransactionResult object</returns>
		public TransactionResult Update(CommonTypes.Entities.Factuur item)
		{
			return this.Update(item, false);
		}

		public TransactionResult Update(CommonTypes.Entities.Factuur item, bool keepCM)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return this._Update(item, keepCM);
		}

		/// <summary>
		/// Updates existing Factuurs in the database
		/// </summary>
		/// <param name="items">The Factuurs to update</param>
		/// <returns>A TransactionResult object</returns>
		public TransactionResult Update(FactuurCollection items)
		{
			return this.Update(items, false);
		}
		public TransactionResult Update(FactuurCollection items, bool keepCM)
		{
			if (!this._GetAccess(FactuurBase.SecurityModule, FactuurBase.SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));

			return this._Update(items, keepCM);
		}

		/// <summary>
		/// Subclasses can override this to return a prefilled entity; this version returns a
		/// default Factuur.
		/// </summary>
		public virtual CommonTypes.Entities.Factuur CreateEmptyItem()
		{
			return new CommonTypes.Entities.Factuur();
		}

		internal virtual void AddToCache(CommonTypes.Entities.Factuur item)
		{
		}

		/// <summary>
		/// The collection versions of AddToCache, PostSelect and PreUpdate loop over the
		/// single-item overload, so a subclass that overrides only the single-item version also
		/// covers batches.
		/// </summary>
		internal virtual void AddToCache(FactuurCollection items)
		{
			foreach (CommonTypes.Entities.Factuur item in items)
				this.AddToCache(item);
		}

		internal virtual void PostSelect(FactuurCollection items)
		{
			foreach (CommonTypes.Entities.Factuur item in items)
				this.PostSelect(item);
		}

		internal virtual void PostSelect(CommonTypes.Entities.Factuur item)
		{
		}

		internal virtual void PreUpdate(CommonTypes.Entities.Factuur item, CommonTypes.Data.Action action)
		{
		}

		internal virtual void PreUpdate(FactuurCollection items, CommonTypes.Data.Action action)
		{
			foreach (CommonTypes.Entities.Factuur item in items)
				this.PreUpdate(item, action);
		}

		/// <summary>
		/// Records an event and notifies listeners with an empty collection, so the event data is
		/// the IDs string of an empty collection.
		/// </summary>
		internal void PostUpdate(Action action)
		{
			this.PostUpdate(new FactuurCollection(), action);
		}
		/// <summary>
		/// Runs the per-item hooks first, then records the event code and the items' IDs string in
		/// the Administratie, and raises FactuurChanged last, so listeners see items the hooks have
		/// already processed.
		/// </summary>
		internal virtual void PostUpdate(FactuurCollection items, CommonTypes.Data.Action action)
		{
			foreach (CommonTypes.Entities.Factuur item in items)
				this.PostUpdate(item, action);

			this.Administratie.AddEvent(SecurityTable + "_" + TranslateAction(action), items.IDs.ToString());

			//signal the consumers that the items have been updated
			this.OnFactuurChanged(action, items);
		}

		internal virtual void PostUpdate(CommonTypes.Entities.Factuur item, CommonTypes.Data.Action action)
		{
		}

		/// <summary>
		/// 'new' hides the base Init, so calls through an AdministratieBase reference reach the
		/// base method, not this one or its overrides.
		/// </summary>
		public virtual new void Init()
		{
		}

		/// <summary>
		/// Sets one property from a loosely typed value, keyed by the lowercase names
		/// ProcessFilterValue uses, except "id". Each case accepts null, which resets to 0, false
		/// or null; a value of the property's own type is assigned directly; anything else goes
		/// through ToString and a Conversions parser. Unknown keys change nothing. Example: key
		/// "nummer" with the string "12" goes through Conversions.StringToInt("12"), while the int
		/// 12 is assigned directly.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.Factuur item, string key, object value, string valuta)
		{
			switch (key)
			{
				case "nummer":
					{
						if (value == null)
							item.Nummer = 0;
						else if (value is int)
							item.Nummer = (int)value;
						else
							item.Nummer = Conversions.StringToInt(value.ToString());
					}
					break;
				case "datum":
					{
						// Dates fall back to the business layer's program date both for null and
						// for text that StringToDate cannot parse with the configured DateFormat;
						// Date, the entities' DateTime and System.DateTime are converted without
						// parsing.
						if (value == null)
							item.Datum = this.Administratie.BusinessLayer.GetProgramDate();
						else if (value is Date)
							item.Datum = (Date)value;
						else if (value is CommonTypes.Entities.DateTime)
							item.Datum = new Date(((CommonTypes.Entities.DateTime)value).Value);
						else if (value is System.DateTime)
							item.Datum = new Date((System.DateTime)value);
						else
						{
							System.Nullable<System.DateTime> d = Conversions.StringToDate(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DateFormat);
							if (d.HasValue)
								item.Datum = new Date(d.Value);
							else
								item.Datum = this.Administratie.BusinessLayer.GetProgramDate();
						}
					}
					break;
				case "lock":
					{
						if (value == null)
							item.Lock = false;
						else if (value is bool)
							item.Lock = (bool)value;
						else
							item.Lock = Conversions.StringToBool(value.ToString());
					}
					break;
				case "deleted":
					{
						if (value == null)
							item.Deleted = 0;
						else if (value is int)
							item.Deleted = (int)value;
						else
							item.Deleted = Conversions.StringToInt(value.ToString());
					}
					break;
				case "doorgeboekt":
					{
						if (value == null)
							item.Doorgeboekt = 0;
						else if (value is int)
							item.Doorgeboekt = (int)value;
						else
							item.Doorgeboekt = Conversions.StringToInt(value.ToString());
					}
					break;
				case "boekjaar":
					{
						if (value == null)
							item.Boekjaar = 0;
						else if (value is int)
							item.Boekjaar = (int)value;
						else
							item.Boekjaar = Conversions.StringToInt(value.ToString());
					}
					break;
				case "type":
					{
						if (value == null)
							item.Type = 0;
						else if (value is int)
							item.Type = (int)value;
						else
							item.Type = Conversions.StringToInt(value.ToString());
					}
					break;
				case "extnummer":
					{
						if (value == null)
							item.ExtNummer = 0;
						else if (value is int)
							item.ExtNummer = (int)value;
						else
							item.ExtNummer = Conversions.StringToInt(value.ToString());
					}
					break;
				// Unlike the numeric fields, null stays null here instead of becoming a default.
				case "debxml":
					{
						if (value == null)
							item.DebXml = null;
						else
							item.DebXml = value.ToString();
					}
					break;
				case "subtype":
					{
						if (value == null)
							item.SubType = 0;
						else if (value is int)
							item.SubType = (int)value;
						else
							item.SubType = Conversions.StringToInt(value.ToString());
					}
					break;

			}
		}
	}

}
