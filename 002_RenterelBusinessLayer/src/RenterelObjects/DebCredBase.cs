using System;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using CommonTypes.Data;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using Action = CommonTypes.Data.Action;
using Decimal = CommonTypes.Entities.Decimal;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Shared business logic for debtor and creditor records. Every public entry point checks
	/// access first and then calls an internal method that does the work without checking.
	/// Subclasses supply the duplicate test and may override the cache, select and update hooks.
	/// </summary>
	public abstract class DebCredBase: AdministratieBase
	{
		/// <summary>Name of the security module associated with this class.</summary>
		protected const string SecurityModule = "";
		/// <summary>Name of the security item associated with this class.</summary>
		protected const string SecurityItem = "";
		/// <summary>Name of the datbase table associated with this clas.</summary>
		protected const string SecurityTable = "debcred";
		/// <summary>Data Layer table related to this class.</summary>
		protected DebCredTable DLTable = null;

		#region Events
		/// <summary>Event that is fired when item have been changed.</summary>
		public delegate void DebCredChangedHandler (Action action, DebCredCollection items);
		/// <summary>Event that is fired when item have been changed.</summary>
		public event DebCredChangedHandler DebCredChanged = null;
		#endregion

		/// <summary>
		/// Constructor that links this object to the Administratie object.
		/// </summary>
		/// <param name="blRoot"></param>
		internal DebCredBase( RenterelObjects.Administratie blRoot, DebCredTable dlTable): base(blRoot)
		{
			// The data-layer table is supplied by the concrete subclass and is used for every read
			// and write.
			DLTable = dlTable;
		}		

		/// <summary>
		/// Checks if an item already exists.
		/// </summary>
		/// <param name="item">The item to check.</param>
		/// <returns>True if the item already exists.</returns>
		public abstract bool IsDuplicate(CommonTypes.Entities.DebCred item);


		#region Events
		/// <summary>
		/// Sends a debcredChanged event from the business layer.
		/// </summary>
		/// <param name="action">The action that triggered the event.</param>
		/// <param name="item">The item passed with this event.</param>
		protected void OnDebCredChanged( Action action, CommonTypes.Entities.DebCred item)
		{
			// A single item is wrapped in a collection so that listeners always receive the
			// collection form.
			DebCredCollection debcreds = new DebCredCollection();
			debcreds.Add( item);
			OnDebCredChanged( action, debcreds);
		}

		/// <summary>
		/// Sends a debcredChanged event from the business layer.
		/// </summary>
		/// <param name="action">The action that triggered the event.</param>
		/// <param name="items">The items passed with this event.</param>
		protected virtual void OnDebCredChanged( Action action, DebCredCollection items)
		{
			// Listeners are skipped while the administration has internal events disabled. The
			// null check covers the case where no one has subscribed.
			if( ! Administratie.DisableInternalEvents)
				if( DebCredChanged != null)
					DebCredChanged( action, items);
		}

		/// <summary>
		/// Fires an 'all changed' event.
		/// </summary>
		public void Reload()
		{
			// Action.Reload with an empty collection tells listeners to refresh everything rather
			// than specific items.
			OnDebCredChanged( Action.Reload, new DebCredCollection());
		}

		/// <summary>
		/// Method that can handle database events.
		/// </summary>
		/// <param name="de">The Database event.</param>
		public virtual void HandleDBEvent( CommonTypes.Entities.DatabaseEvent de)
		{
			// set up default action
			Action action = Action.none;

			// extract the action from the event code
			string[] parts = de.EventCode.Split( "_".ToCharArray());
			if( parts.Length > 0)
			{
				// The action is the second underscore-separated part of the event code. This
				// matches the "debcred_" + action format that PostUpdate records.
				action = TranslateAction( parts[1]);
			}

			switch( action)
			{
				case Action.Delete:
				{
					// Deleted rows are not read back. Listeners get a collection built from the
					// ids alone.
					IntCollection i = new IntCollection( de.EventData);
					OnDebCredChanged( action, new DebCredCollection( i));
					break;
				}
				case Action.Insert:
				case Action.Update:
				case Action.Undelete:
				{
					IntCollection i = new IntCollection( de.EventData);
					// These rows are read back through _Select, so cached instances are reused and
					// PostSelect runs before listeners see them.
					OnDebCredChanged( action, _Select(i));
					break;
				}
			}
		}

		/// <summary>
		/// Lets the caching object check if it is keeping the object to prevent mulitple instances.
		/// </summary>
		/// <param name="id">The ID to check for.</param>
		/// <returns>The item if found in cache, otherwise null.</returns>
		protected virtual CommonTypes.Entities.DebCred FindInCache(int id)
		{
			// The base class keeps no cache, so every select goes to the data layer. Subclasses
			// that cache should override this together with AddToCache.
			return null;
		}
		#endregion Events

		#region Select

		internal virtual CommonTypes.Entities.DebCred _Select( int id)
		{
			CommonTypes.Entities.DebCred item = null;

			// Stop further processing when using the 'undefined' item
			if( id == 0)
				return item;

			// First check the cache for the item
			item = FindInCache( id);
			// On a cache miss the row is read from the non-deleted set and then cached, so later
			// selects of the same id can return this instance.
			if( item == null)
			{
				// Retrieve the item from the database
				item = DLTable.Select( id, false);

				//	Add the extended object to the cache
				if( item != null)
				{
					AddToCache( item);
				}
			}

			// Call all post-select methods
			if( item != null)
			{
				// PostSelect runs on every call, for cached and freshly read items alike, so it
				// must tolerate running more than once on the same instance.
				PostSelect( item); 
			}

			return item;
		}

		internal virtual CommonTypes.Entities.DebCred _SelectDeleted( int id)
		{
			CommonTypes.Entities.DebCred item = null;

			// Stop further processing when using the 'undefined' item
			if( id == 0)
				return item;

			// Deleted rows bypass the cache in both directions. They are never looked up in it or
			// added to it.
			item = DLTable.Select( id, true);
			if( item != null)
				PostSelect( item);

			return item;
		}

		internal virtual DebCredCollection _Select( IntCollection ids)
		{
			DebCredCollection items = new DebCredCollection();

			// Stop further processing when collection is not filled
			if( ids.Count == 0)
				return items;

			// First check the cache for the item
			IntCollection found = new IntCollection();
			// Ids are split into cache hits and misses, and all misses are fetched in a single
			// data-layer call. Cached items come first in the result, so order can differ from
			// ids: for {5, 7, 9} with only 7 cached, 7 is listed before 5 and 9.
			foreach( int i in ids)
			{
				CommonTypes.Entities.DebCred item = FindInCache( i);
				if( item != null)
				{
					items.Add( item);
				}
				else
				{
					found.Add( i);
				}
			}

			// Retrieve the rest from the database
			if( found.Count > 0)
			{
				DebCredCollection newly_found = DLTable.Select( found, false);
				AddToCache( newly_found);
				items.Add( newly_found);
			}

			// Call all post-select methods
			PostSelect( items); 

			return items;
		}

		internal virtual DebCredCollection _SelectDeleted(IntCollection ids)
		{
			DebCredCollection items = new DebCredCollection();

			// Stop further processing when collection is not filled
			if( ids.Count == 0)
				return items;

			items = DLTable.Select( ids, true);

			// Call all post-select methods
			if( items != null)
				PostSelect( items); 			

			return items;
		}

		/// <summary>
		/// SelectID a collection of items based on a query, without the items' properties.
		/// </summary>
		/// <param name="q">The Query to perform.</param>
		/// <returns>A collection of DebCred objects.</returns>
		public HierarchicalBaseEntityCollection SelectID(Query q)
		{
			// A denied read returns an empty collection instead of throwing, so callers cannot
			// tell a denial from an empty result.
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();

			// This overload passes a count of 0 to the data layer.
			return _SelectID( q, 0);
		}

		/// <summary>
		/// SelectID a collection of items based on a query, without the items' properties.
		/// </summary>
		/// <param name="q">The Query to perform.</param>
		/// <param name="count">The maximum number of items to return.</param>
		/// <returns>A collection of DebCred objects.</returns>
		public HierarchicalBaseEntityCollection SelectID(Query q, int count)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return new HierarchicalBaseEntityCollection();

			return _SelectID( q, count);
		}

		internal HierarchicalBaseEntityCollection _SelectID( Query q, int count)
		{
			return DLTable.SelectID( q, count);
		}

		internal virtual DebCredCollection _Select( Query q, int count)
		{
			DebCredCollection items = DLTable.Select( q, count);
			if( items != null)
				PostSelect( items); 
			return items;
		}

		internal virtual DebCredCollection _Select(Query q)
		{
			DebCredCollection items = DLTable.Select( q);
			if( items != null)
				PostSelect( items); 
			return items;
		}
		#endregion

		#region Undelete
		internal virtual void _Undelete( IntCollection ids)
		{
			// The flag is cleared first, so the following _Select finds the rows among non-deleted
			// records before listeners are told.
			DLTable.Undelete( ids);

			// Get the debcreds and notify the listeners that something has changed
			DebCredCollection items = _Select( ids);
			PostUpdate( items, Action.Undelete);
		}

		internal virtual void _Undelete( int id)
		{
			DLTable.Undelete( id);

			// Get the debcreds and notify the listeners that something has changed
			CommonTypes.Entities.DebCred item = _Select( id);
			PostUpdate( new DebCredCollection( item), Action.Undelete);
		}
		#endregion

		#region Delete
		internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
		{
			// Get the debcreds and notify the listeners that something has changed
			CommonTypes.Entities.DebCred item = _Select( id);
			PreUpdate( item, Action.Delete);

			DeleteResult nRowsDeleted = DLTable.FlagDelete( id, deletedBy);

			PostUpdate( new DebCredCollection( item), Action.Delete);
			return nRowsDeleted;
		}

		internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
		{
			// Get the debcreds and notify the listeners that something has changed
			DebCredCollection items = _Select( ids);
			// Ids that _Select could not find drop out here. PreUpdate and the change event cover
			// only the rows that were read.
			PreUpdate( items, Action.Delete);

			DeleteResult nRowsDeleted = DLTable.FlagDelete( ids, deletedBy);

			PostUpdate( items, Action.Delete);
			return nRowsDeleted;
		}

		/// <summary>
		/// Delete a collection of DebCred object.
		/// </summary>
		/// <param name="ids">The ID's of the DebCreds to delete.</param>
		/// <returns>Number of DebCred objects that were flagged as deleted</returns>
		public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult( 0);

			return _Delete( ids, deletedBy);
		}

		#endregion

		#region Insert
		internal virtual TransactionResult _Insert( CommonTypes.Entities.DebCred item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			// A duplicate is rejected with Success false. Nothing is written and no hooks or
			// events fire.
			if( !IsDuplicate( item))
			{
				PreUpdate( item, Action.Insert);

				result = DLTable.Insert( item, keepCM);
				// The id is read from the item after the data-layer insert, so any id set during
				// the insert is reported.
				result.Id = item.ID;

				PostUpdate( new DebCredCollection( item), Action.Insert);
			}
			else
				result.Success = false;

			// SetState runs on both the success and the rejected path, so the state always
			// reflects Success.
			result.SetState();
			return result;
		}

		internal virtual TransactionResult _Insert( DebCredCollection items, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			// Filter any duplicates
			DebCredCollection valids = new DebCredCollection();
			// Duplicates are dropped without notice, so a batch can partly succeed. Only an
			// all-duplicate or empty batch reports failure.
			foreach( CommonTypes.Entities.DebCred item in items)
			{
				if( !IsDuplicate( item))
					valids.Add( item);
			}

			if( valids.Count == 0)
				result.Success = false;
			else
			{
				PreUpdate( valids, Action.Insert);

				result = DLTable.Insert( valids, keepCM);

				PostUpdate( valids, Action.Insert);
			}

			result.SetState();
			return result;
		}
		#endregion

		#region Update
		internal virtual TransactionResult _Update( DebCredCollection items, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			// Filter any duplicates
			DebCredCollection valids = new DebCredCollection();
			// Same duplicate filter as insert. An empty or all-duplicate batch reports failure
			// without touching the database.
			foreach( CommonTypes.Entities.DebCred item in items)
			{
				if( !IsDuplicate( item))
					valids.Add( item);
			}

			if( valids.Count == 0)
				result.Success = false;
			else
			{
				PreUpdate( valids, Action.Update);

				result = DLTable.Update( valids, keepCM);

				PostUpdate( valids, Action.Update);
			}

			result.SetState();
			return result;
		}

		internal virtual TransactionResult _Update( CommonTypes.Entities.DebCred item, bool keepCM)
		{
			TransactionResult result = new TransactionResult();

			if( !IsDuplicate( item))
			{
				PreUpdate( item, Action.Update);

				result = DLTable.Update( item, keepCM);
				result.Id = item.ID;

				PostUpdate( new DebCredCollection( item), Action.Update);
			}
			else
				result.Success = false;

			result.SetState();
			return result;
		}
		#endregion

		#region Values
		/// <summary>
		/// Transforms a string based clause to a ClauseCollection.
		/// </summary>
		/// <param name="name">The name of the filter.</param>
		/// <param name="value">The value of the filter.</param>
		/// <param name="cmt">The match type to use.</param>
		/// <param name="filterNode">The XML filter node.</param>
		/// <returns>A list of clauses representing the filter.</returns>
		protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
		{
			switch( name)
			{
				case "id":
					// For every filter key, an Undefined match type falls back to Equals. The
					// value is passed as a single-string collection.
					return new ClauseCollection( new Clause( ClauseEntity.ID, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "code":
					return new ClauseCollection( new Clause( ClauseEntity.Code, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "naam":
					return new ClauseCollection( new Clause( ClauseEntity.Naam, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "type":
					return new ClauseCollection( new Clause( ClauseEntity.Type, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "adresvestigingid":
					return new ClauseCollection( new Clause( ClauseEntity.AdresVestigingID, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "adresfactuurid":
					return new ClauseCollection( new Clause( ClauseEntity.AdresFactuurID, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "adresverzendid":
					return new ClauseCollection( new Clause( ClauseEntity.AdresVerzendID, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "btwnummer":
					return new ClauseCollection( new Clause( ClauseEntity.BTWNummer, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "rekeningnr":
					return new ClauseCollection( new Clause( ClauseEntity.RekeningNr, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "zoekcode":
					return new ClauseCollection( new Clause( ClauseEntity.ZoekCode, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "parentid":
					return new ClauseCollection( new Clause( ClauseEntity.ParentID, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "deleted":
					return new ClauseCollection( new Clause( ClauseEntity.Deleted, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "kortingspercentage":
					return new ClauseCollection( new Clause( ClauseEntity.KortingPercentage, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "memo":
					return new ClauseCollection( new Clause( ClauseEntity.Memo, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra1":
					return new ClauseCollection( new Clause( ClauseEntity.Extra1, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra2":
					return new ClauseCollection( new Clause( ClauseEntity.Extra2, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra3":
					return new ClauseCollection( new Clause( ClauseEntity.Extra3, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra4":
					return new ClauseCollection( new Clause( ClauseEntity.Extra4, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra5":
					return new ClauseCollection( new Clause( ClauseEntity.Extra5, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra6":
					return new ClauseCollection( new Clause( ClauseEntity.Extra6, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra7":
					return new ClauseCollection( new Clause( ClauseEntity.Extra7, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra8":
					return new ClauseCollection( new Clause( ClauseEntity.Extra8, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra9":
					return new ClauseCollection( new Clause( ClauseEntity.Extra9, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
				case "extra10":
					return new ClauseCollection( new Clause( ClauseEntity.Extra10, new StringCollection(value), 
						cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
			}
			// Unknown filter names yield null rather than an empty collection.
			return null;
		}
		#endregion Values

		#region AccesMethods

		/// <summary>
		/// Select an item based on the primary key.
		/// </summary>
		/// <param name="id">The ID of the item to select.</param>
		/// <returns>A DebCred object.</returns>
		public CommonTypes.Entities.DebCred SelectDeleted(int id)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return null;

			return _SelectDeleted( id);
		}

		/// <summary>
		/// Select an item based on the primary key.
		/// </summary>
		/// <param name="id">The ID of the item to select.</param>
		/// <returns>A DebCred object.</returns>
		public virtual CommonTypes.Entities.DebCred Select(int id)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return null;

			return _Select( id);
		}

		/// <summary>
		/// Select a collection of items based on a collection of primary keys.
		/// </summary>
		/// <param name="ids">The ID's of the items to select.</param>
		/// <returns>A collection of DebCred objects.</returns>
		public DebCredCollection Select(IntCollection ids)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return new DebCredCollection();

			return _Select( ids);
		}

		/// <summary>
		/// Select a collection of items based on a collection of primary keys.
		/// </summary>
		/// <param name="ids">The ID's of the items to select.</param>
		/// <returns>A collection of DebCred objects.</returns>
		public virtual DebCredCollection SelectDeleted(IntCollection ids)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return new DebCredCollection();

			return _SelectDeleted( ids);
		}

		/// <summary>
		/// Select a collection of items based on a query.
		/// </summary>
		/// <param name="q">The Query to perform.</param>
		/// <returns>A collection of DebCred objects.</returns>
		public virtual DebCredCollection Select(Query q)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return new DebCredCollection();

			return _Select( q);
		}

		/// <summary>
		/// Select a collection of items based on a query.
		/// </summary>
		/// <param name="q">The Query to perform.</param>
		/// <param name="count">The maximum number of items to return.</param>
		/// <returns>A collection of DebCred objects.</returns>
		public virtual DebCredCollection Select(Query q, int count)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "r"))
				return new DebCredCollection();

			return _Select( q, count);
		}

		/// <summary>
		/// Delete an item from the database for good.
		/// </summary>
		/// <param name="id">The ID of the item to purge.</param>
		/// <returns>Number of DebCred objects that were deleted</returns>
		public DeleteResult Purge(int id)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult( 0);

			// Purge goes straight to the data layer. It skips PreUpdate and PostUpdate, so no
			// change event is recorded or raised and the cache is not told.
			return DLTable.Purge(id);
		}

		/// <summary>
		/// Delete a collection of items from the database for good.
		/// </summary>
		/// <param name="ids">The ID's of the items to purge.</param>
		/// <returns>Number of DebCred objects that were deleted</returns>
		public DeleteResult Purge(IntCollection ids)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult( 0);

			return DLTable.Purge(ids);
		}

		/// <summary>
		/// Delete a DebCred object. The items are actually not deleted, but a delete flag is set.
		/// There is, however, no way to restore these items afterwards through normal procedures.
		/// </summary>
		/// <param name="id">The ID of the DebCred to delete.</param>
		/// <returns>Number of DebCred objects that were flagged as deleted</returns>
		public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "d"))
				return new DeleteResult( 0);

			return _Delete( id, deletedBy);
		}

		#region Insert
		/// <summary>
		/// Insert a DebCred into the database.
		/// </summary>
		/// <param name="item">The DebCred to insert</param>
		/// <returns>A TransactionResult</returns>
		public TransactionResult Insert(CommonTypes.Entities.DebCred item)
		{
			// Public callers always update the Current Modified info. Only subclasses can keep it.
			return Insert( item, false);
		}

		/// <summary>
		/// Insert a DebCred into the database.
		/// </summary>
		/// <param name="item">The DebCred to insert</param>
		/// <param name="keepCM">Should the Current Modified info be updated in the database ?</param>
		/// <returns>A TransactionResult</returns>
		protected TransactionResult Insert(CommonTypes.Entities.DebCred item, bool keepCM)
		{
			// The access letters used in this class are "r" for select, "c" for insert, "w" for
			// update and "d" for delete and purge.
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult( false, 0, 0, new TimeSpan(0));

			return _Insert( item, keepCM);
		}

		/// <summary>
		/// Insert a collection of DebCred's into the database.
		/// </summary>
		/// <param name="items">The DebCred's to insert</param>
		/// <returns>A TransactionResult</returns>
		public TransactionResult Insert( DebCredCollection items)
		{
			return Insert( items, false);
		}

		/// <summary>
		/// Insert a collection of DebCred's into the database.
		/// </summary>
		/// <param name="items">The DebCred's to insert</param>
		/// <param name="keepCM">Should the Current Modified info be updated in the database ?</param>
		/// <returns>A TransactionResult</returns>
		public TransactionResult Insert(DebCredCollection items, bool keepCM)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "c"))
				return new TransactionResult( false, 0, 0, new TimeSpan(0));

			return _Insert( items, keepCM);
		}
		#endregion

		#region Update
		/// <summary>
		/// Update a DebCred into the database.
		/// </summary>
		/// <param name="item">The DebCred to update.</param>
		/// <returns>A TransactionResult</returns>
		public TransactionResult Update( CommonTypes.Entities.DebCred item)
		{
			return Update( item, false);
		}

		/// <summary>
		/// Update a DebCred into the database.
		/// </summary>
		/// <param name="item">The DebCred to update.</param>
		/// <param name="keepCM">Should the Current Modified info be updated in the database ?</param>
		/// <returns>A TransactionResult</returns>
		public TransactionResult Update(CommonTypes.Entities.DebCred item, bool keepCM)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult( false, 0, 0, new TimeSpan(0));

			return _Update( item, keepCM);
		}

		/// <summary>
		/// Update a collection of DebCred's into the database.
		/// </summary>
		/// <param name="items">The DebCred's to update.</param>
		/// <returns>A TransactionResult</returns>
		public TransactionResult Update(DebCredCollection items)
		{
			return Update( items, false);
		}

		/// <summary>
		/// Update a collection of DebCred's into the database.
		/// </summary>
		/// <param name="items">The DebCred's to update.</param>
		/// <param name="keepCM">Should the Current Modified info be updated in the database ?</param>
		/// <returns>A TransactionResult</returns>
		public TransactionResult Update(DebCredCollection items, bool keepCM)
		{
			if( ! _GetAccess( SecurityModule, SecurityItem, true, "w"))
				return new TransactionResult( false, 0, 0, new TimeSpan(0));

			return _Update( items, keepCM);
		}
		#endregion
		
		/// <summary>
		/// Create an empty DebCred object.
		/// </summary>
		/// <returns>An empty DebCred object.</returns>
		public virtual CommonTypes.Entities.DebCred CreateEmptyItem()
		{
			return new CommonTypes.Entities.DebCred();
		}

		#endregion
		
		#region Post events

		/// <summary>
		/// No-op in the base class. The collection overload forwards to this one item by item.
		/// </summary>
		internal virtual void AddToCache(CommonTypes.Entities.DebCred item)
		{
		}

		internal virtual void AddToCache(DebCredCollection items)
		{
			foreach( CommonTypes.Entities.DebCred item in items)
			{
				AddToCache( item);
			}
		}

		internal virtual void PostSelect(DebCredCollection items)
		{
			foreach( CommonTypes.Entities.DebCred item in items)
			{
				PostSelect( item);
			}
		}

		internal virtual void PostSelect(CommonTypes.Entities.DebCred item)
		{
		}

		internal virtual void PreUpdate(CommonTypes.Entities.DebCred item, Action action)
		{
		}

		internal virtual void PreUpdate(DebCredCollection items, Action action)
		{
			foreach( CommonTypes.Entities.DebCred item in items)
				PreUpdate( item, action);
		}

		internal void PostUpdate(Action action)
		{
			// Raises a change event with an empty collection, so the event carries the action and
			// no ids.
			PostUpdate( new DebCredCollection(), action);
		}

		internal virtual void PostUpdate(DebCredCollection items, Action action)
		{
			foreach( CommonTypes.Entities.DebCred item in items)
				PostUpdate( item, action);

			// Records a database event with the ids of the affected items, then raises the local
			// event. HandleDBEvent parses this same "debcred_" format when the event comes back.
			Administratie.AddEvent( "debcred_" + TranslateAction( action), items.IDs.ToString());
			OnDebCredChanged( action, items);
		}

		internal virtual void PostUpdate(CommonTypes.Entities.DebCred item, Action action)
		{
		}

		public virtual void Init()
		{
		}
		#endregion
		
		#region Update Methods
		internal virtual void SetValue(CommonTypes.Entities.DebCred item, string key, object value, string valuta)
		{
			// Keys are matched in lowercase exactly. An unknown key leaves the item unchanged
			// without error.
			switch(  key)
			{
				case "code":
					// A null code becomes B36 of 0. An int or long is taken as a number, and
					// anything else is parsed from its string form.
					if( value == null)
						item.Code = new B36(0);
					else
					if( value is int || value is long)
						item.Code = new B36( Convert.ToInt64( value));
					else
						item.Code = new B36( value.ToString());
					break;
				case "naam":
					if( value == null)
						item.Naam = null;
					else
						item.Naam = value.ToString();
					break;
				case "type":
					// For integer fields null becomes 0. Only a boxed int is cast directly; other
					// values, including long, go through StringToInt on their text.
					if( value == null)
						item.Type = 0;
					else
					if( value is int)
						item.Type = (int) value;
					else
						item.Type = Conversions.StringToInt( value.ToString());
					break;
				case "adresvestigingid":
					if( value == null)
						item.AdresVestigingID = 0;
					else
					if( value is int)
						item.AdresVestigingID = (int) value;
					else
						item.AdresVestigingID = Conversions.StringToInt( value.ToString());
					break;
				case "adresfactuurid":
					if( value == null)
						item.AdresFactuurID = 0;
					else
					if( value is int)
						item.AdresFactuurID = (int) value;
					else
						item.AdresFactuurID = Conversions.StringToInt( value.ToString());
					break;
				case "adresverzendid":
					if( value == null)
						item.AdresVerzendID = 0;
					else
					if( value is int)
						item.AdresVerzendID = (int) value;
					else
						item.AdresVerzendID = Conversions.StringToInt( value.ToString());
					break;
				case "btwnummer":
					if( value == null)
						item.BTWNummer = null;
					else
						item.BTWNummer = value.ToString();
					break;
				case "rekeningnr":
					if( value == null)
						item.RekeningNr = null;
					else
						item.RekeningNr = value.ToString();
					break;
				case "zoekcode":
					if( value == null)
						item.ZoekCode = null;
					else
						item.ZoekCode = value.ToString();
					break;
				case "parentid":
					if( value == null)
						item.ParentID = 0;
					else
					if( value is int)
						item.ParentID = (int) value;
					else
						item.ParentID = Conversions.StringToInt( value.ToString());
					break;
				case "deleted":
					if( value == null)
						item.Deleted = 0;
					else
					if( value is int)
						item.Deleted = (int) value;
					else
						item.Deleted = Conversions.StringToInt( value.ToString());
					break;
				case "kortingspercentage":
					// Decimal here is the CommonTypes entity type, while lowercase decimal is
					// System.Decimal, and both are checked. Any other value is parsed from text
					// with the administration's decimal separator: with a comma separator, "12,5"
					// becomes 12.5. A null value leaves the percentage null rather than zero.
					if( value == null)
						item.KortingPercentage = null;
					else
					if( value is Decimal)
						item.KortingPercentage = (Decimal) value;
					else
					if( value is int)
						item.KortingPercentage = new Decimal( Convert.ToDecimal( value));
					else
					if( value is decimal)
						item.KortingPercentage = new Decimal( (decimal) value);
					else
						item.KortingPercentage = new Decimal(Conversions.StringToDecimal( value.ToString(), Administratie.BusinessLayer.DataFormat.DecimalSeparator));
					break;
				case "memo":
					// A null memo becomes an empty "<memo />" document rather than null. Strings
					// are treated as document text.
					if( value == null)
						item.Memo = new Document( "<memo />");
					else
					if( value is Document)
						item.Memo = (Document) value;
					else
						item.Memo = new Document( value.ToString());
					break;
				case "extra1":
					if( value == null)
						item.Extra1 = null;
					else
						item.Extra1 = value.ToString();
					break;
				case "extra2":
					if( value == null)
						item.Extra2 = null;
					else
						item.Extra2 = value.ToString();
					break;
				case "extra3":
					if( value == null)
						item.Extra3 = null;
					else
						item.Extra3 = value.ToString();
					break;
				case "extra4":
					if( value == null)
						item.Extra4 = null;
					else
						item.Extra4 = value.ToString();
					break;
				case "extra5":
					if( value == null)
						item.Extra5 = null;
					else
						item.Extra5 = value.ToString();
					break;
				case "extra6":
					if( value == null)
						item.Extra6 = null;
					else
						item.Extra6 = value.ToString();
					break;
				case "extra7":
					if( value == null)
						item.Extra7 = null;
					else
						item.Extra7 = value.ToString();
					break;
				case "extra8":
					if( value == null)
						item.Extra8 = null;
					else
						item.Extra8 = value.ToString();
					break;
				case "extra9":
					if( value == null)
						item.Extra9 = null;
					else
						item.Extra9 = value.ToString();
					break;
				case "extra10":
					if( value == null)
						item.Extra10 = null;
					else
						item.Extra10 = value.ToString();
					break;
			}
		}
		#endregion

	}
}
