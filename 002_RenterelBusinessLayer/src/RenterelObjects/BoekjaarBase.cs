/*
 * Gives callers checked access to Boekjaar records held in a BoekjaarTable. The public read,
 * write, delete and purge methods first ask _GetAccess for a right ("r", "c", "w" or "d"), return
 * an empty or failed result when it is refused, and otherwise hand off to an internal underscore
 * method that does the work. Boekjaar reads go through FindInCache and AddToCache, which do
 * nothing here, and their results pass through PostSelect. Inserts, updates and deletes run
 * PreUpdate, then the table call, then PostUpdate, which queues a "boekjaar_" event on the
 * Administratie and raises BoekjaarChanged; HandleDBEvent takes such events back in and raises
 * BoekjaarChanged for the ids they name.
 */
using System;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Xml;
using MelriNor.Data;
using Renterel.DataLayer.Tables;
using Action = CommonTypes.Data.Action;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public abstract class BoekjaarBase : AdministratieBase
	{
		protected BoekjaarTable DLTable;
		protected const string SecurityModule = "";
		protected const string SecurityItem = "";
		protected const string SecurityTable = "boekjaar";
		/// <summary>
		/// Listeners always get a collection, even for a single item, and get an empty one from
		/// Reload.
		/// </summary>
		public delegate void BoekjaarChangedHandler(Action action, CommonTypes.Entities.BoekjaarCollection items);
		public event BoekjaarChangedHandler BoekjaarChanged;
		/// <summary>
		/// Wraps the single item in a one-element collection so that every raise goes through the
		/// overridable collection overload.
		/// </summary>
		protected void OnBoekjaarChanged(Action action, CommonTypes.Entities.Boekjaar item)
		{
			BoekjaarCollection items = new BoekjaarCollection();
			items.Add(item);
			OnBoekjaarChanged(action, items);
		}
		/// <summary>
		/// Nothing is raised while Administratie.DisableInternalEvents is set or while no handler
		/// is attached, so changes made in that state reach no listener.
		/// </summary>
		protected virtual void OnBoekjaarChanged(Action action, BoekjaarCollection items)
		{
			if (!Administratie.DisableInternalEvents && BoekjaarChanged != null)
				BoekjaarChanged(action, items);
		}
		
		internal BoekjaarBase(Administratie blRoot, BoekjaarTable dlTable) : base(blRoot)
		{
			DLTable = dlTable;
		}

		/// <summary>
		/// Raises BoekjaarChanged with the zero action value and no items, telling listeners to
		/// refresh without naming any year; no table access happens.
		/// </summary>
		public void Reload()
		{
			OnBoekjaarChanged(0, new BoekjaarCollection());
		}
		
		/// <summary>
		/// Reads the action from the part of the event code after the first underscore, the same
		/// shape PostUpdate writes as "boekjaar_" plus the translated action. EventData is turned
		/// into an IntCollection of ids, and actions other than the four handled below raise
		/// nothing.
		/// </summary>
		public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
		{
			Action action = Action.none;
			// Codes without an underscore leave the action as none, which the switch ignores.
			string[] eventCodeItems = de.EventCode.Split("_".ToCharArray());
			
			if (eventCodeItems.Length > 1)
				action = TranslateAction(eventCodeItems[1]);
			
			switch (action)
			{
				// For deletes the collection is built straight from the id list instead of being
				// read back through _Select.
				case Action.Delete:
					IntCollection deletedIds = new IntCollection(de.EventData);
					OnBoekjaarChanged(action, new BoekjaarCollection(deletedIds));
					break;
				// Inserted, updated and undeleted rows are re-read through _Select, so listeners
				// get the current data after the cache lookup and PostSelect.
				case Action.Insert:
				case Action.Update:
				case Action.Undelete:
					IntCollection updatedIds = new IntCollection(de.EventData);
					OnBoekjaarChanged(action, this._Select(updatedIds));
					break;
			}
		}

		/// <summary>
		/// Returning null makes every cached lookup fall through to the table; a subclass that
		/// keeps a cache overrides this together with AddToCache.
		/// </summary>
		protected virtual CommonTypes.Entities.Boekjaar FindInCache(int id)
		{
			return null;
		}

		/// <summary>
		/// Id 0 returns null without touching the cache or the table. Otherwise the cache is tried
		/// first, then the table with the false flag, and a row found in the table is added to the
		/// cache. PostSelect runs on the row whichever source supplied it.
		/// </summary>
		internal virtual CommonTypes.Entities.Boekjaar _Select(int id)
		{
			CommonTypes.Entities.Boekjaar i = null;
			if (id == 0)
				return i;
			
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
				PostSelect(i);

			return i;
		}
			
		/// <summary>
		/// Skips the cache and reads with the true flag, and the row read here is not added to the
		/// cache.
		/// </summary>
		internal virtual CommonTypes.Entities.Boekjaar _SelectDeleted(int id)
		{
			CommonTypes.Entities.Boekjaar i = null;
			if (id == 0)
				return i;

			i = DLTable.Select(id, true);
			if (i != null)
				PostSelect(i);

			return i;
		}

		/// <summary>
		/// Splits the ids into cache hits and misses and fetches all the misses in one table call.
		/// Cached items come first in the result, so the order can differ from the input: for ids
		/// 5, 7 and 9 with only 7 cached, the result is 7 followed by the table's rows for 5 and 9.
		/// </summary>
		internal virtual BoekjaarCollection _Select(IntCollection ids)
		{
			BoekjaarCollection items = new BoekjaarCollection();
			if (ids.Count == 0)
				return items;
			IntCollection remainingIds = new IntCollection();
			
			foreach(int id in ids)
			{
				CommonTypes.Entities.Boekjaar i = FindInCache(id);
				if (i != null)
					items.Add(i);
				else
					remainingIds.Add(id);
			}
			

			if (remainingIds.Count > 0)
			{
                BoekjaarCollection boekjaarCollection = DLTable.Select(remainingIds, false);
                AddToCache(boekjaarCollection);
                items.Add(boekjaarCollection);
			}
			// PostSelect runs over cached and freshly read items alike.
			PostSelect(items);
			return items;
		}


		/// <summary>
		/// Reads with the true flag and bypasses the cache in both directions.
		/// </summary>
		internal virtual BoekjaarCollection _SelectDeleted(IntCollection ids)
		{
			BoekjaarCollection items = new BoekjaarCollection();
			if (ids.Count == 0)
				return items;

			items = DLTable.Select(ids, true);
			if (items != null)
				PostSelect(items);
			return items;
		}

		/// <summary>
		/// Passes a count of 0 to _SelectID; the overload below passes the caller's count through.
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
		/// Has no access check and returns the table's id hierarchy as it comes, without
		/// PostSelect.
		/// </summary>
		internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
		{
			return DLTable.SelectID(q, count);
		}

		internal virtual BoekjaarCollection _Select(Query q, int count)
		{
			BoekjaarCollection items = DLTable.Select(q,  count);
			if (items != null)
			PostSelect(items);
			return items;
		}
	internal virtual BoekjaarCollection _Select(Query q)
		{
			BoekjaarCollection items = DLTable.Select(q);
			if (items != null)
			PostSelect(items);
			return items;
		}
				
		/// <summary>
		/// The rows are undeleted in the table before they are re-read, so PostUpdate, the queued
		/// event and listeners carry the restored rows. PreUpdate is not called for undeletes.
		/// </summary>
		internal virtual void _Undelete(IntCollection ids)
		{
            DLTable.Undelete(ids);
			BoekjaarCollection items = _Select(ids);
			PostUpdate(items, Action.Undelete);
		}
		
		internal virtual void _Undelete(int id)
		{
            DLTable.Undelete(id);
			CommonTypes.Entities.Boekjaar item = _Select(id);
			PostUpdate(new BoekjaarCollection(item), Action.Undelete);
		}

		/// <summary>
		/// The row is read before it is flagged, and that same object is passed to both PreUpdate
		/// and PostUpdate.
		/// </summary>
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			CommonTypes.Entities.Boekjaar item = _Select(id);
			PreUpdate(item, Action.Delete);
			DeleteResult dr = DLTable.FlagDelete(id, deletedBy);
			PostUpdate(new BoekjaarCollection(item), Action.Delete);
			return dr;
		}

		/// <summary>
		/// Same order as the single-id delete: one read, PreUpdate on each item, a single flag call
		/// for all ids, then PostUpdate.
		/// </summary>
		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			BoekjaarCollection items = _Select(ids);
			PreUpdate(items, Action.Delete);
			DeleteResult dr = DLTable.FlagDelete(ids, deletedBy);
			PostUpdate(items, Action.Delete);

			return dr;
		}

		/// <summary>
		/// A refused "d" right gives DeleteResult(0) and touches neither the table nor any event.
		/// </summary>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult(0);
            
			return _Delete(ids, deletedBy);
		}

		/// <summary>
		/// Decides which items insert and update may write; an item reported as a duplicate is
		/// never passed to the table.
		/// </summary>
		public abstract bool IsDuplicate(CommonTypes.Entities.Boekjaar item);
		
		/// <summary>
		/// A duplicate gives a failed result with no table call, no hooks and no event. On success
		/// the result's Id is copied from item.ID after the table insert, and SetState runs on both
		/// paths.
		/// </summary>
		internal virtual TransactionResult _Insert(CommonTypes.Entities.Boekjaar item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Insert);
                tr = DLTable.Insert(item, keepCM);
                tr.Id = item.ID;
                this.PostUpdate(new BoekjaarCollection(item), Action.Insert);
			}
			else
			{
				tr.Success = false;
			}
			tr.SetState();

			return tr;
		}

		/// <summary>
		/// Duplicates are dropped from the batch without being reported one by one; the call only
		/// fails when every item is a duplicate. With three items of which one is a duplicate, the
		/// other two are inserted and the table's result is returned.
		/// </summary>
		internal virtual TransactionResult _Insert(BoekjaarCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			BoekjaarCollection checkedItems = new BoekjaarCollection();
			foreach(CommonTypes.Entities.Boekjaar toBeChecked in items)
			{
				if (!this.IsDuplicate(toBeChecked))
					checkedItems.Add(toBeChecked);
			}
			if (checkedItems.Count == 0)
			{
				tr.Success = false;
			}
			else
			{
                this.PreUpdate(checkedItems, Action.Insert);
                tr = DLTable.Insert(checkedItems, keepCM);  
                this.PostUpdate(checkedItems, Action.Insert);
			}
			tr.SetState();

			return tr;
		}

		/// <summary>
		/// Filters duplicates the same way as the batch insert, so an update with one duplicate
		/// among three items still writes the other two.
		/// </summary>
		internal virtual TransactionResult _Update(BoekjaarCollection items, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			BoekjaarCollection checkedItems = new BoekjaarCollection();
			foreach(CommonTypes.Entities.Boekjaar toBeChecked in items)
			{
				if (!this.IsDuplicate(toBeChecked))
					checkedItems.Add(toBeChecked);
			}
			if (checkedItems.Count == 0)
			{
				tr.Success = false;
			}
			else
			{
                this.PreUpdate(checkedItems, Action.Update);
                tr = DLTable.Update(checkedItems, keepCM);
                // Only checkedItems is passed here, so listeners and the queued event get just the
                // years that were written.
                this.PostUpdate(checkedItems, Action.Update);
			}
			tr.SetState();

			return tr;
		}				

		/// <summary>
		/// Unlike the batch overload, this one also sets the result's Id from item.ID.
		/// </summary>
		internal virtual TransactionResult _Update(CommonTypes.Entities.Boekjaar item, bool keepCM)
		{
			TransactionResult tr = new TransactionResult();
			if (!this.IsDuplicate(item))
			{
				this.PreUpdate(item, Action.Update);
                tr = DLTable.Update(item, keepCM);
                tr.Id = item.ID;
                this.PostUpdate(new BoekjaarCollection(item), Action.Update);
			}
			else
			{
				tr.Success = false;
			}
			tr.SetState();

			return tr;
		}
		
		/// <summary>
		/// Names are matched exactly, so a differently cased name falls to the default and yields
		/// null. A match type of None becomes Equals: ("actief", "true", None) gives one Clause on
		/// ClauseEntity.Actief with the values "true" and match type Equals.
		/// </summary>
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{
			switch (name)
			{
				case "id":
					return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "jaar":
					return new ClauseCollection(new Clause(ClauseEntity.Jaar, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "description":
					return new ClauseCollection(new Clause(ClauseEntity.Description, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "actief":
					return new ClauseCollection(new Clause(ClauseEntity.Actief, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "deleted":
					return new ClauseCollection(new Clause(ClauseEntity.Deleted, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "startdatum":
					return new ClauseCollection(new Clause(ClauseEntity.StartDatum, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "einddatum":
					return new ClauseCollection(new Clause(ClauseEntity.EindDatum, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "factuurnummer":
					return new ClauseCollection(new Clause(ClauseEntity.FactuurNummer, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "bonnummer":
					return new ClauseCollection(new Clause(ClauseEntity.BonNummer, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "ordernummer":
					return new ClauseCollection(new Clause(ClauseEntity.OrderNummer, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				case "lock":
					return new ClauseCollection(new Clause(ClauseEntity.Lock, new StringCollection(value), ((cmt == ClauseMatchType.None)?ClauseMatchType.Equals:cmt)));

				default:
					return null;
			}
		}
			
		/// <summary>
		/// The single-item reads return null on a refused right, while the collection reads return
		/// an empty collection.
		/// </summary>
		public CommonTypes.Entities.Boekjaar SelectDeleted(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;

			return _SelectDeleted(id);
		}

		public virtual CommonTypes.Entities.Boekjaar Select(int id)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return null;
			
			return _Select(id);
		}

		public BoekjaarCollection Select(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BoekjaarCollection();
			
			return _Select(ids);
		}

		public virtual BoekjaarCollection SelectDeleted(IntCollection ids)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BoekjaarCollection();
            
			return _SelectDeleted(ids);
		}

		public virtual BoekjaarCollection Select(Query q)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BoekjaarCollection();
			
			return _Select(q);
		}

		public virtual BoekjaarCollection Select(Query q, int count)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
				return new BoekjaarCollection();
			
			return _Select(q, count);
		}

		/// <summary>
		/// Purge goes straight to the table without PreUpdate or PostUpdate, so no event is queued
		/// and BoekjaarChanged is not raised.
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
		/// Fixes keepCM to false; the overload that takes keepCM is protected, so outside callers
		/// cannot set it for single inserts.
		/// </summary>
		public TransactionResult Insert(CommonTypes.Entities.Boekjaar item)
		{
            return Insert(item, false);
		}

		protected TransactionResult Insert(CommonTypes.Entities.Boekjaar item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));
			
			return _Insert(item, keepCM);
		}
		
		public TransactionResult Insert(BoekjaarCollection items)
		{
            return Insert(items, false);
        }
		/// <summary>
		/// The batch overloads take keepCM publicly, while single-item inserts take it only through
		/// the protected overload.
		/// </summary>
		public TransactionResult Insert(BoekjaarCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));
			
			return _Insert(items, keepCM);
		}

		public TransactionResult Update(CommonTypes.Entities.Boekjaar item)
		{
			return Update(item, false);
		}
		
		/// <summary>
		/// Updates need the "w" right, while inserts need "c".
		/// </summary>
		public TransactionResult Update(CommonTypes.Entities.Boekjaar item, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));
			
			return _Update(item, keepCM);
		}
		public TransactionResult Update(BoekjaarCollection items)
		{
            return Update(items, false);
        }

		public TransactionResult Update(BoekjaarCollection items, bool keepCM)
		{
			if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult(false, 0, 0, new TimeSpan(0));
			
			return _Update(items, keepCM);
		}				
		
		/// <summary>
		/// Returns a new, unsaved entity with only the values its constructor sets.
		/// </summary>
		public virtual CommonTypes.Entities.Boekjaar CreateEmptyItem()
		{
			return new CommonTypes.Entities.Boekjaar();
		}

		#region Events

		/// <summary>
		/// Empty hook, called for each row read from the table; a cache kept by a subclass is
		/// filled here.
		/// </summary>
		internal virtual void AddToCache(CommonTypes.Entities.Boekjaar item)
		{
		}
		internal virtual void AddToCache(BoekjaarCollection items)
		{
			foreach (CommonTypes.Entities.Boekjaar item in items)
			{
				AddToCache(item);
			}
		}
		
		/// <summary>
		/// Runs the single-item hook once per item, and an empty collection runs nothing.
		/// </summary>
		internal virtual void PostSelect(BoekjaarCollection items)
		{
			foreach (CommonTypes.Entities.Boekjaar item in items)
			{
				PostSelect(item);
			}
		}

		internal virtual void PostSelect(CommonTypes.Entities.Boekjaar item)
		{
		}
		/// <summary>
		/// Called before the table is written, with items already checked by IsDuplicate for
		/// inserts and updates.
		/// </summary>
		internal virtual void PreUpdate(CommonTypes.Entities.Boekjaar item, Action action)
		{
		}

		internal virtual void PreUpdate(BoekjaarCollection items, Action action)
		{
			foreach (CommonTypes.Entities.Boekjaar item in items)
			{
				PreUpdate(item, action);
			}
		}
		
		/// <summary>
		/// An empty collection still queues the event and raises BoekjaarChanged, with no ids in
		/// the event data.
		/// </summary>
		internal void PostUpdate(Action action)
		{
			PostUpdate(new BoekjaarCollection(), action);
		}

		/// <summary>
		/// Runs the per-item hook first, then queues "boekjaar_" plus the translated action with
		/// the items' ids as text, then raises BoekjaarChanged locally. The queued code has the
		/// shape that HandleDBEvent splits at its underscore.
		/// </summary>
		internal virtual void PostUpdate(BoekjaarCollection items, Action action)
		{
			foreach (CommonTypes.Entities.Boekjaar item in items)
			{
				PostUpdate(item, action);	
			}

			this.Administratie.AddEvent("boekjaar_" + TranslateAction(action), items.IDs.ToString());						
			OnBoekjaarChanged(action, items);
		}

		internal virtual void PostUpdate(CommonTypes.Entities.Boekjaar item, Action action)
		{
		}
		/// <summary>
		/// Empty hook for subclasses to prepare state.
		/// </summary>
		public virtual void Init()
		{
		}

		#endregion
		
		/// <summary>
		/// Takes the same lower-case names as ProcessFilterValue except "id", and any other key
		/// leaves the item unchanged. A null value resets the field to 0, false or null, or to the
		/// program date for the two date fields. Values of the field's own type are cast, and
		/// anything else goes through its string form to a Conversions routine, so "12" for
		/// "factuurnummer" is passed to StringToInt.
		/// </summary>
		internal virtual void SetValue(CommonTypes.Entities.Boekjaar item, string key, object value, string valuta)
		{
			switch (key)
			{
				case "jaar":
					if (value == null)
						item.Jaar = 0;
					else if (value is int)
						item.Jaar = (int) value;
					else
						item.Jaar = (int) Conversions.StringToInt(value.ToString());
					break;

				case "description":
					if (value == null)
						item.Description = null;
					else
						item.Description = (string) value.ToString();
					break;

				case "actief":
					if (value == null)
						item.Actief = false;
					else if (value is bool)
						item.Actief = (bool) value;
					else
						item.Actief = (bool) Conversions.StringToBool(value.ToString());
					break;

				case "deleted":
					if (value == null)
						item.Deleted = 0;
					else if (value is int)
						item.Deleted = (int) value;
					else
						item.Deleted = (int) Conversions.StringToInt(value.ToString());
					break;

				case "startdatum":
					if (value == null)
						item.StartDatum = this.Administratie.BusinessLayer.GetProgramDate();
					else if (value is CommonTypes.Entities.Date)
						item.StartDatum = (CommonTypes.Entities.Date) value;
					else if (value is CommonTypes.Entities.DateTime)
						item.StartDatum = new CommonTypes.Entities.Date(((CommonTypes.Entities.DateTime) value).Value);
					else if (value is System.DateTime)
						item.StartDatum = new CommonTypes.Entities.Date((System.DateTime) value);
					else
					{
						// Parses with the configured DateFormat, and text that does not parse
						// falls back to the program date rather than leaving the old value.
						System.DateTime? startDatum = Conversions.StringToDate(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DateFormat);
						if (startDatum.HasValue)
							item.StartDatum = new CommonTypes.Entities.Date(startDatum.Value);
						else
							item.StartDatum = this.Administratie.BusinessLayer.GetProgramDate();
					}
					break;

				case "einddatum":
					if (value == null)
						item.EindDatum = this.Administratie.BusinessLayer.GetProgramDate();
					else if (value is CommonTypes.Entities.Date)
						item.EindDatum = (CommonTypes.Entities.Date) value;
					else if (value is CommonTypes.Entities.DateTime)
						item.EindDatum = new CommonTypes.Entities.Date(((CommonTypes.Entities.DateTime) value).Value);
					else if (value is System.DateTime)
						item.EindDatum = new CommonTypes.Entities.Date((System.DateTime) value);
					else
					{
						// Same fallback as the start date: text that does not parse sets the end
						// date to the program date.
						System.DateTime? eindDatum = Conversions.StringToDate(value.ToString(), this.Administratie.BusinessLayer.DataFormat.DateFormat);
						if (eindDatum.HasValue)
							item.EindDatum = new CommonTypes.Entities.Date(eindDatum.Value);
						else
							item.EindDatum = this.Administratie.BusinessLayer.GetProgramDate();
					}
					break;

				case "factuurnummer":
					if (value == null)
						item.FactuurNummer = 0;
					else if (value is int)
						item.FactuurNummer = (int) value;
					else
						item.FactuurNummer = (int) Conversions.StringToInt(value.ToString());
					break;

				case "bonnummer":
					if (value == null)
						item.BonNummer = 0;
					else if (value is int)
						item.BonNummer = (int) value;
					else
						item.BonNummer = (int) Conversions.StringToInt(value.ToString());
					break;

				case "ordernummer":
					if (value == null)
						item.OrderNummer = 0;
					else if (value is int)
						item.OrderNummer = (int) value;
					else
						item.OrderNummer = (int) Conversions.StringToInt(value.ToString());
					break;

				// A null value clears the lock, and a string goes through StringToBool.
				case "lock":
					if (value == null)
						item.Lock = false;
					else if (value is bool)
						item.Lock = (bool) value;
					else
						item.Lock = (bool) Conversions.StringToBool(value.ToString());
					break;
			}
		}		}
}
