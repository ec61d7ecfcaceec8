using System;
using System.Data;
using System.Data.SqlClient;
namespace Renterel.BusinessLayer.RenterelObjects
{
	using Clauses=CommonTypes.Clauses;
	using Entities=CommonTypes.Entities;
	using Data=CommonTypes.Data;
	using Xml=MelriNor.Xml;
	using Renterel.DataLayer;
	using Renterel.DataLayer.Tables;
	using MelriNor;

	/// <summary>
	///  Base class for RenterelPrinter
	/// </summary>
	public abstract class RenterelPrinterBase:MasterBase
	{
		/// <summary>
		///  The security module used for the RenterelPrinter class
		/// </summary>
		protected const string SecurityModule="";

		/// <summary>
		///  The security item used for the RenterelPrinter class
		/// </summary>
		protected const string SecurityItem="";

		/// <summary>
		///  The security table used for the RenterelPrinter class
		/// </summary>
		protected const string SecurityTable="arproprinter";

		/// <summary>
		///  The table used for database operations
		/// </summary>
		protected RenterelPrinterTable DLTable;
		#region Abstract functions

		/// <summary>
		///  Override this in subclasses for duplicate checking
		/// </summary>
		public abstract bool IsDuplicate(Entities.RenterelPrinter item);
		#endregion

		internal RenterelPrinterBase(Master blRoot,RenterelPrinterTable dlTable)
			:base(blRoot)
		{
			DLTable=dlTable;
		}
		#region Abstract Events

		/// <summary>
		/// A delegate used for the RenterelPrinterChanged event
		/// </summary>
		public delegate void RenterelPrinterChangedHandler(Data.Action action,Entities.RenterelPrinterCollection items);

		/// <summary>
		/// Occurs when the RenterelPrinter object has changed
		/// </summary>
		public event RenterelPrinterChangedHandler RenterelPrinterChanged;

		/// <summary>
		/// Raises the RenterelPrinterChanged event
		/// </summary>
		protected void OnRenterelPrinterChanged(Data.Action action,Entities.RenterelPrinter item)
		{
			// A single item is wrapped in a one-element collection so that subscribers always get
			// a collection.
			Entities.RenterelPrinterCollection items=new Entities.RenterelPrinterCollection();
			items.Add(item);
			OnRenterelPrinterChanged(action,items);
		}

		/// <summary>
		/// Raises the RenterelPrinterChanged event with multiple items in the collection
		/// </summary>
		protected virtual void OnRenterelPrinterChanged(Data.Action action,Entities.RenterelPrinterCollection items)
		{
			// The event is checked for subscribers first; with none attached, raising it does
			// nothing.
			if(RenterelPrinterChanged!=null)
			{
				RenterelPrinterChanged.Invoke(action,items);
			}
		}

		/// <summary>
		/// Raises the RenterelPrinterChanged event with no action
		/// </summary>
		public void Reload()
		{
			// Raises the event with Action.Reload and an empty collection, a signal for subscribers
			// to refresh rather than a report of a specific change.
			OnRenterelPrinterChanged(Data.Action.Reload,new Entities.RenterelPrinterCollection());
		}
		#endregion

		#region HandleDBEvent
		/// <summary>
		/// This is called by the collaboration module when it receives a database event. 
		/// Override this in objects where a collaboration module is installed (such as ChatGroup and ChatGroupMessage).
		/// </summary>
		public virtual void HandleDBEvent(Entities.DatabaseEvent de)
		{
			
		}
		#endregion
		#region FindInCache

		/// <summary>
		/// Override this in subclasses if required
		/// </summary>
		protected virtual Entities.RenterelPrinter FindInCache(int id)
		{
			return null;
		}
		#endregion

		#region _Select

		/// <summary>
		/// This tries to find the item in the RenterelPrinterCache and when not found, it is loaded from the database
		/// </summary>
		internal virtual Entities.RenterelPrinter _Select(int id)
		{
			Entities.RenterelPrinter item=null;
			// An id of 0 never reaches the cache or the database and always yields null.
			if(id==0)
			{
				return item;
			}
			// The cache is consulted first; only a miss goes to the database, and only a found row
			// is added to the cache, so misses are not remembered.
			item=FindInCache(id);
			if(item==null)
			{
				item=DLTable.Select(id,false);
				if(item!=null)
				{
					AddToCache(item);
				}
			}
			if(item!=null)
			{
				// PostSelect runs for cache hits as well as database loads, so its processing is
				// repeated each time an item is returned.
				PostSelect(item);
			}
			return item;
		}

		/// <summary>
		/// This deliberately does not use the cache, because cache contains non-deleted items.
		/// </summary>
		internal virtual Entities.RenterelPrinter _SelectDeleted(int id)
		{
			Entities.RenterelPrinter item=null;
			if(id==0)
			{
				return item;
			}
			// The true argument asks the table for rows flagged as deleted, which the cache does
			// not hold.
			item=DLTable.Select(id,true);
			if(item!=null)
			{
				PostSelect(item);
			}
			return item;
		}

		#endregion

		#region _Select(IntCollection)
		
		/// <summary>
		/// This tries to find the items in the RenterelPrinterCache and when not found, they are loaded from the database
		/// </summary>
		internal virtual Entities.RenterelPrinterCollection _Select(MelriNor.Data.IntCollection ids)
		{
			Entities.RenterelPrinterCollection items=new Entities.RenterelPrinterCollection();
			// An empty id list returns an empty collection without a database call.
			if(ids.Count==0)
			{
				return items;
			}
			// Ids missing from the cache are collected so they can be loaded in one table call
			// instead of one per id.
			MelriNor.Data.IntCollection notInCache=new MelriNor.Data.IntCollection();
			foreach(int id in ids)
			{
				Entities.RenterelPrinter item=FindInCache(id);
				if(item!=null)
				{
					items.Add(item);
				}
				else
				{
					notInCache.Add(id);
				}
			}
			if(notInCache.Count>0)
			{
				Entities.RenterelPrinterCollection loadItems=DLTable.Select(notInCache,false);
				AddToCache(loadItems);
				// Loaded items are appended after the cached ones, so the result order follows
				// cache hits first and does not follow the order of ids.
				items.Add(loadItems);
			}
			// PostSelect runs over the whole result, both cache hits and freshly loaded items.
			PostSelect(items);
			return items;
		}

		/// <summary>
		/// This deliberately does not use the cache
		/// </summary>
		internal virtual Entities.RenterelPrinterCollection _SelectDeleted(MelriNor.Data.IntCollection ids)
		{
			Entities.RenterelPrinterCollection items=new Entities.RenterelPrinterCollection();
			if(ids.Count==0)
			{
				return items;
			}
			// Skips the cache on purpose because it only contains items that are not flagged as
			// deleted.
			items=DLTable.Select(ids,true);
			if(items!=null)
			{
				PostSelect(items);
			}
			return items;
		}
		
		#endregion

		#region SelectID & _SelectID
		/// <summary>
		/// Fills a collection with the Id's of the items that are selected using the specified Query.
		/// Checks if the user has access to do this
		/// </summary>
		/// <returns>A collection containing the Id's</returns>
		public Entities.HierarchicalBaseEntityCollection SelectID(Clauses.Query q)
		{
			// Without read access an empty collection is returned instead of an error, so callers
			// cannot tell a denied query from one with no matches.
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return new Entities.HierarchicalBaseEntityCollection();
			}
			return _SelectID(q,0);
		}
		/// <summary>
		/// Fills a collection with the Id's of the items that are selected using the specified Query.
		/// Checks if the user has access to do this
		/// </summary>
		/// <returns>A collection containing the Id's</returns>
		public Entities.HierarchicalBaseEntityCollection SelectID(Clauses.Query q,int count)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return new Entities.HierarchicalBaseEntityCollection();
			}
			return _SelectID(q,count);
		}
		/// <summary>
		/// Fills a collection with the Id's of the items that are selected using the specified Query.
		/// </summary>
		/// <returns>A collection containing the Id's</returns>
		internal Entities.HierarchicalBaseEntityCollection _SelectID(Clauses.Query q,int count)
		{
			// Performs no access check; callers inside the assembly use it directly, and the count
			// is passed to the table unchanged.
			return DLTable.SelectID(q,count);
		}
		#endregion

		#region _Select(Query)
		
		/// <summary>
		/// This does not use the cache.
		/// </summary>
		internal virtual Entities.RenterelPrinterCollection _Select(Clauses.Query q,int count)
		{
			// Query results bypass the cache and are not added to it.
			Entities.RenterelPrinterCollection items=DLTable.Select(q,count);
			if(items!=null)
			{
				PostSelect(items);
			}
			return items;
		}
		
		/// <summary>
		/// This does not use the cache
		/// </summary>
		internal virtual Entities.RenterelPrinterCollection _Select(Clauses.Query q)
		{
			Entities.RenterelPrinterCollection items=DLTable.Select(q);
			if(items!=null)
			{
				PostSelect(items);
			}
			return items;
		}

		#endregion

		#region _Undelete
		/// <summary>
		/// Restores an item that was previously flagged as deleted
		/// </summary>
		internal virtual void _Undelete(MelriNor.Data.IntCollection ids)
		{
			// The flags are cleared before the reload because _Select only returns rows not
			// flagged as deleted; reversed, the Undelete event would carry an empty collection.
			DLTable.Undelete(ids);
			Entities.RenterelPrinterCollection items=_Select(ids);
			PostUpdate(items,Data.Action.Undelete);
		}

		/// <summary>
		/// Restores an item that was previously flagged as deleted
		/// </summary>
		internal virtual void _Undelete(int id)
		{
			// The flag is cleared before the reload because _Select reads with the deleted flag
			// off, so doing it the other way round would find nothing and raise the Undelete event
			// with null instead of the restored item.
			DLTable.Undelete(id);
			Entities.RenterelPrinter item=_Select(id);
			PostUpdate(new Entities.RenterelPrinterCollection(item),Data.Action.Undelete);
		}
		#endregion

		#region _Delete
		/// <summary>
		/// Flags the item as deleted
		/// </summary>
		internal virtual Data.DeleteResult _Delete(int id
			,Data.DeletedBy deletedBy)
		{
			// The item is loaded before it is flagged, because once flagged _Select no longer
			// returns it and the hooks and the Delete event would get null. An id of 0 or an
			// unknown id still reaches FlagDelete, with a null item in the hooks.
			Entities.RenterelPrinter item=_Select(id);
			PreUpdate(item,Data.Action.Delete);
			Data.DeleteResult result=DLTable.FlagDelete(id
				,deletedBy);
			PostUpdate(new Entities.RenterelPrinterCollection(item),Data.Action.Delete);
			return result;
		}

		/// <summary>
		/// Flags every id in the collection as deleted, raising PreUpdate for each loaded item
		/// first and PostUpdate plus one change event afterwards.
		/// </summary>
		internal virtual Data.DeleteResult _Delete(MelriNor.Data.IntCollection ids
			,Data.DeletedBy deletedBy)
		{
			// Loaded before flagging for the same reason as the single-id overload: flagged rows
			// are no longer found by _Select, so the Delete event would carry nothing.
			Entities.RenterelPrinterCollection items=_Select(ids);
			PreUpdate(items,Data.Action.Delete);
			Data.DeleteResult result=DLTable.FlagDelete(ids
				,deletedBy);
			PostUpdate(items,Data.Action.Delete);
			return result;
		}
		#endregion

		#region Delete

		/// <summary>
		/// Flags the items as deleted
		/// Checks security access.
		/// </summary>
		public virtual Data.DeleteResult Delete(MelriNor.Data.IntCollection ids
			,Data.DeletedBy deletedBy)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"d"))
			{
				// Without delete access nothing is flagged and a result with a count of 0 is
				// returned.
				return new Data.DeleteResult(0);
			}
			return _Delete(ids
				,deletedBy);
		}
		#endregion

		#region _Insert

		/// <summary>
		/// Inserts one item unless IsDuplicate reports it as one; keepCM is passed through to the
		/// table unchanged.
		/// </summary>
		internal virtual Data.TransactionResult _Insert(Entities.RenterelPrinter item,bool keepCM)
		{
			Data.TransactionResult transactionResult=new Data.TransactionResult();
			// A duplicate is rejected without touching the table or raising any hook or event; the
			// caller only sees Success set to false.
			if(!IsDuplicate(item))
			{
				PreUpdate(item,Data.Action.Insert);
				transactionResult=DLTable.Insert(item,keepCM);
				// Id is read from the item after the table call, so it is whatever ID the item
				// holds once Insert returns, not the value it had on entry.
				transactionResult.Id=item.ID;
				PostUpdate(new Entities.RenterelPrinterCollection(item),Data.Action.Insert);
			}
			else
			{
				transactionResult.Success=false;
			}
			// SetState runs on both paths, so a rejected duplicate is finished the same way as a
			// result the table returned.
			transactionResult.SetState();
			return transactionResult;
		}

		/// <summary>
		/// Duplicates are dropped one by one and only the rest are inserted; the insert goes ahead
		/// as long as at least one item is left. For example, 3 items of which 1 is a duplicate
		/// inserts 2, and the result does not say which item was skipped.
		/// </summary>
		internal virtual Data.TransactionResult _Insert(Entities.RenterelPrinterCollection items,bool keepCM)
		{
			Data.TransactionResult transactionResult=new Data.TransactionResult();
			Entities.RenterelPrinterCollection processedItems=new Entities.RenterelPrinterCollection();
			foreach(Entities.RenterelPrinter item in items)
			{
				if(!IsDuplicate(item))
				{
					processedItems.Add(item);
				}
			}
			// Only an empty remainder counts as failure, including an empty input collection; in
			// that case no hook or event is raised.
			if(processedItems.Count==0)
			{
				transactionResult.Success=false;
			}
			else
			{
				PreUpdate(processedItems,Data.Action.Insert);
				transactionResult=DLTable.Insert(processedItems,keepCM);
				PostUpdate(processedItems,Data.Action.Insert);
			}
			transactionResult.SetState();
			return transactionResult;
		}

		#endregion

		#region _Update

		/// <summary>
		/// Filters out duplicates like the batch insert; if every item is a duplicate, or the
		/// collection is empty, nothing is written and Success is false.
		/// </summary>
		internal virtual Data.TransactionResult _Update(Entities.RenterelPrinterCollection items,bool keepCM)
		{
			Data.TransactionResult transactionResult=new Data.TransactionResult();
			Entities.RenterelPrinterCollection processedItems=new Entities.RenterelPrinterCollection();
			foreach(Entities.RenterelPrinter item in items)
			{
				if(!IsDuplicate(item))
				{
					processedItems.Add(item);
				}
			}
			if(processedItems.Count==0)
			{
				transactionResult.Success=false;
			}
			else
			{
				PreUpdate(processedItems,Data.Action.Update);
				transactionResult=DLTable.Update(processedItems,keepCM);
				PostUpdate(processedItems,Data.Action.Update);
			}
			transactionResult.SetState();
			return transactionResult;
		}

		/// <summary>
		/// Updates one item unless IsDuplicate reports it as one, in which case no hook or event
		/// runs.
		/// </summary>
		internal virtual Data.TransactionResult _Update(Entities.RenterelPrinter item,bool keepCM)
		{
			Data.TransactionResult transactionResult=new Data.TransactionResult();
			if(!IsDuplicate(item))
			{
				PreUpdate(item,Data.Action.Update);
				transactionResult=DLTable.Update(item,keepCM);
				// Id is taken from the item after the table call so the result refers to the row
				// that was written.
				transactionResult.Id=item.ID;
				PostUpdate(new Entities.RenterelPrinterCollection(item),Data.Action.Update);
			}
			else
			{
				transactionResult.Success=false;
			}
			transactionResult.SetState();
			return transactionResult;
			
		}
		#endregion

		/// <summary>
		/// Maps a filter field name to a clause on the matching printer column; every value is
		/// passed as a single string. A match type of 0 falls back to Exact. A name not listed here
		/// yields null.
		/// </summary>
		protected override Clauses.ClauseCollection ProcessFilterValue(string name,string value,Clauses.ClauseMatchType cmt,Xml.Node filterNode)
		{
			switch(name)
			{
				case "id":
				{
					Clauses.ClauseEntity ce=Clauses.ClauseEntity.ID;
					MelriNor.Data.StringCollection values=new MelriNor.Data.StringCollection(value);
					Clauses.ClauseMatchType cmt2=(cmt==0?Clauses.ClauseMatchType.Equals:cmt);
					return new Clauses.ClauseCollection(new Clauses.Clause(ce,values,cmt2));
				}
				case "naam":
				{
					Clauses.ClauseEntity ce=Clauses.ClauseEntity.Naam;
					MelriNor.Data.StringCollection values=new MelriNor.Data.StringCollection(value);
					Clauses.ClauseMatchType cmt2=(cmt==0?Clauses.ClauseMatchType.Equals:cmt);
					return new Clauses.ClauseCollection(new Clauses.Clause(ce,values,cmt2));
				}
				case "windowsname":
				{
					Clauses.ClauseEntity ce=Clauses.ClauseEntity.WindowsName;
					MelriNor.Data.StringCollection values=new MelriNor.Data.StringCollection(value);
					Clauses.ClauseMatchType cmt2=(cmt==0?Clauses.ClauseMatchType.Equals:cmt);
					return new Clauses.ClauseCollection(new Clauses.Clause(ce,values,cmt2));
				}
				case "settings":
				{
					Clauses.ClauseEntity ce=Clauses.ClauseEntity.Settings;
					MelriNor.Data.StringCollection values=new MelriNor.Data.StringCollection(value);
					Clauses.ClauseMatchType cmt2=(cmt==0?Clauses.ClauseMatchType.Equals:cmt);
					return new Clauses.ClauseCollection(new Clauses.Clause(ce,values,cmt2));
				}
				case "deleted":
				{
					Clauses.ClauseEntity ce=Clauses.ClauseEntity.Deleted;
					MelriNor.Data.StringCollection values=new MelriNor.Data.StringCollection(value);
					Clauses.ClauseMatchType cmt2=(cmt==0?Clauses.ClauseMatchType.Equals:cmt);
					return new Clauses.ClauseCollection(new Clauses.Clause(ce,values,cmt2));
				}
				case "arprosettings":
				{
					Clauses.ClauseEntity ce=Clauses.ClauseEntity.RenterelSettings;
					MelriNor.Data.StringCollection values=new MelriNor.Data.StringCollection(value);
					Clauses.ClauseMatchType cmt2=(cmt==0?Clauses.ClauseMatchType.Equals:cmt);
					return new Clauses.ClauseCollection(new Clauses.Clause(ce,values,cmt2));
				}
			}
			return null;
		}
		#region Select wrappers
		
		/// <summary>
		/// Use this to retrieve items that were flagged as deleted
		/// Checks if the user has access
		/// </summary>
		public Entities.RenterelPrinter SelectDeleted(int id)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return null;
			}
			return _SelectDeleted(id);
		}

		/// <summary>
		/// This tries to find the item in the RenterelPrinterCache and when not found, it is loaded from the database.
		/// Checks if the user has access
		/// </summary>
		public virtual Entities.RenterelPrinter Select(int id)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return null;
			}
			return _Select(id);
		}
		
		/// <summary>
		/// This tries to find the items in the RenterelPrinterCache and when not found, they are loaded from the database.
		/// Checks if the user has access
		/// </summary>
		public Entities.RenterelPrinterCollection Select(MelriNor.Data.IntCollection ids)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return new Entities.RenterelPrinterCollection();
			}
			return _Select(ids);
		}
		
		/// <summary>
		/// Use this to retrieve items that were flagged as deleted
		/// Checks if the user has access
		/// </summary>
		public virtual Entities.RenterelPrinterCollection SelectDeleted(MelriNor.Data.IntCollection ids)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return new Entities.RenterelPrinterCollection();
			}
			return _SelectDeleted(ids);
		}

		/// <summary>
		/// This does not use the cache.
		/// Checks if the user has access
		/// </summary>
		public virtual Entities.RenterelPrinterCollection Select(Clauses.Query q)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return new Entities.RenterelPrinterCollection();
			}
			return _Select(q);
		}
		
		/// <summary>
		/// This does not use the cache
		/// Checks if the user has access
		/// </summary>
		public virtual Entities.RenterelPrinterCollection Select(Clauses.Query q,int count)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"r"))
			{
				return new Entities.RenterelPrinterCollection();
			}
			return _Select(q,count);
		}

		#endregion
		
		#region Purge
		/// <summary>
		/// Deletes rows from the database permanently. Should only be used on items that can really be discarded
		/// </summary>
		public Data.DeleteResult Purge(int id)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"d"))
			{
				return new Data.DeleteResult(0);
			}
			// Removes the row permanently; unlike Delete, it raises no hooks, change event or
			// cache action.
			return DLTable.Purge(id);
		}
		/// <summary>
		/// Deletes rows from the database permanently. Should only be used on items that can really be discarded
		/// </summary>
		public Data.DeleteResult Purge(MelriNor.Data.IntCollection ids)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"d"))
			{
				return new Data.DeleteResult(0);
			}
			return DLTable.Purge(ids);
		}

		#endregion

		#region Delete
		/// <summary>
		/// Flags the item as deleted
		/// Checks security access.
		/// </summary>
		public virtual Data.DeleteResult Delete(int id
			,Data.DeletedBy deletedBy)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"d"))
			{
				return new Data.DeleteResult(0);
			}
			return _Delete(id
				,deletedBy);
		}
		#endregion
		#region Insert wrappers

		/// <summary>
		/// Checks if the user has access
		/// </summary>
		public Data.TransactionResult Insert(Entities.RenterelPrinter item)
		{
			return Insert(item,false);
		}

		/// <summary>
		/// Checks if the user has access
		/// </summary>
		protected Data.TransactionResult Insert(Entities.RenterelPrinter item,bool keepCM)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"c"))
			{
				// Denied access returns a failed result with zero counts and a zero duration
				// rather than throwing.
				return new Data.TransactionResult(false,0,0,new TimeSpan(0L));
			}
			return _Insert(item,keepCM);
		}

		/// <summary>
		/// Checks if the user has access
		/// </summary>
		public Data.TransactionResult Insert(Entities.RenterelPrinterCollection items)
		{
			return Insert(items,false);
		}
		
		/// <summary>
		/// Checks if the user has access
		/// </summary>
		public Data.TransactionResult Insert(Entities.RenterelPrinterCollection items,bool keepCM)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"c"))
			{
				return new Data.TransactionResult(false,0,0,new TimeSpan(0L));
			}
			return _Insert(items,keepCM);
		}

		#endregion

		#region Update wrappers
		
		/// <summary>
		/// Updates an item in the database
		/// Checks if the user has access
		/// </summary>
		public Data.TransactionResult Update(Entities.RenterelPrinter item)
		{
			return Update(item,false);
		}

		/// <summary>
		/// Updates an item in the database
		/// Checks if the user has access
		/// </summary>
		public Data.TransactionResult Update(Entities.RenterelPrinter item,bool keepCM)
		{
			// Updates need "w" access, inserts "c", reads "r" and deletes and purges "d".
			if(!_GetAccess(SecurityModule,SecurityItem,true,"w"))
			{
				return new Data.TransactionResult(false,0,0,new TimeSpan(0L));
			}
			return _Update(item,keepCM);
		}

		/// <summary>
		/// Updates multiple items in the database as part of a transaction
		/// Checks if the user has access
		/// </summary>
		public Data.TransactionResult Update(Entities.RenterelPrinterCollection items)
		{
			return Update(items,false);
		}

		/// <summary>
		/// Updates multiple items in the database as part of a transaction
		/// Checks if the user has access
		/// </summary>
		public Data.TransactionResult Update(Entities.RenterelPrinterCollection items,bool keepCM)
		{
			if(!_GetAccess(SecurityModule,SecurityItem,true,"w"))
			{
				return new Data.TransactionResult(false,0,0,new TimeSpan(0L));
			}
			return _Update(items,keepCM);
		}
		#endregion

		#region CreateEmptyItem
		
		/// <summary>
		/// Creates an empty item containing all the unchangeable default values (like ID, CreationDate, etc.).
		/// Override this in subclasses where necessary
		/// </summary>
		public virtual Entities.RenterelPrinter CreateEmptyItem()
		{
			Entities.RenterelPrinter item=new Entities.RenterelPrinter();
			return item;
		}

		#endregion

		/// <summary>
		/// Override this in subclasses if required
		/// </summary>
		internal virtual void AddToCache(Entities.RenterelPrinter item)
		{
			
		}

		/// <summary>
		/// Adds multiple items to the cache
		/// </summary>
		internal virtual void AddToCache(Entities.RenterelPrinterCollection items)
		{
			// Goes through the single-item overload so that an override there also covers batch
			// loads.
			foreach(Entities.RenterelPrinter item in items)
			{
				AddToCache(item);
			}
		}

		#region PostSelect

		/// <summary>
		/// This is called when a collection of items are loaded from the (remote) component. 
		/// It is a hook to do some processing before passing the object to the client. 
		/// </summary>
		internal virtual void PostSelect(Entities.RenterelPrinterCollection items)
		{
			foreach(Entities.RenterelPrinter item in items)
			{
				PostSelect(item);
			}
		}
		
		/// <summary>
		/// This is called when an item is loaded from the (remote) component. 
		/// It is a hook to do some processing before passing the object to the client. 
		/// </summary>
		internal virtual void PostSelect(Entities.RenterelPrinter item)
		{
			
		}
		#endregion

		#region PreUpdate

		/// <summary>
		/// This is called before an item is updated, deleted or inserted. It is a hook to do some processing before passing the object to the database. 
		/// </summary>
		internal virtual void PreUpdate(Entities.RenterelPrinter item,Data.Action action)
		{
			
		}

		/// <summary>
		/// This is called before a collection of items is updated, deleted or inserted. It is a hook to do some processing before passing the objects to the database. 
		/// </summary>
		internal virtual void PreUpdate(Entities.RenterelPrinterCollection items,Data.Action action)
		{
			foreach(Entities.RenterelPrinter item in items)
			{
				PreUpdate(item,action);
			}
		}
		#endregion

		#region PostUpdate

		/// <summary>
		/// This is called after an item is updated, deleted or inserted. It is a hook to do some processing before passing the object to the client. 
		/// </summary>
		internal void PostUpdate(Data.Action action)
		{
			// Raises the change event for the given action with an empty collection.
			PostUpdate(new Entities.RenterelPrinterCollection(),action);
		}
		
		/// <summary>
		/// This is called after a collection of items is updated, deleted or inserted. It is a hook to do some processing before passing the objects to the client. 
		/// </summary>
		internal virtual void PostUpdate(Entities.RenterelPrinterCollection items,Data.Action action)
		{
			// Per-item hooks run before the single change event, so subscribers see items after
			// every hook has handled them.
			foreach(Entities.RenterelPrinter item in items)
			{
				PostUpdate(item,action);
			}
			OnRenterelPrinterChanged(action,items);
		}

		/// <summary>
		/// This is called after an item is updated, deleted or inserted. It is a hook to do some processing before passing the object to the client. 
		/// </summary>
		internal virtual void PostUpdate(Entities.RenterelPrinter item,Data.Action action)
		{
			
		}
		#endregion

		#region Init

		/// <summary>
		/// Override this in derived classes if something must be done during initialization
		/// </summary>
		public virtual void Init()
		{
			
		}
		#endregion

		#region SetValue

		/// <summary>
		/// Override this in subclasses if required
		/// </summary>
		internal virtual void SetValue(Entities.RenterelPrinter item,string key,object value,string valuta)
		{
			// Keys not listed here are ignored and leave the item unchanged.
			switch(key)
			{
				case "naam":
				{
					if(value==null)
					{
						item.Naam=null;
					}
					else
					{
						item.Naam=(string)value.ToString();
					}
					break;
				}
				case "windowsname":
				{
					if(value==null)
					{
						item.WindowsName=null;
					}
					else
					{
						item.WindowsName=(string)value.ToString();
					}
					break;
				}
				case "settings":
				{
					if(value==null)
					{
						item.Settings=null;
					}
					else
					{
						item.Settings=(string)value.ToString();
					}
					break;
				}
				case "deleted":
				{
					if(value==null)
					{
						// A null value sets Deleted to 0 rather than leaving it unchanged.
						item.Deleted=0;
					}
					else if(value is System.Int32)
					{
						// An Int32 is used directly; any other type is converted from its string
						// form.
						item.Deleted=(int)value;
					}
					else
					{
						item.Deleted=Conversions.StringToInt(value.ToString());
					}
					break;
				}
				case "arprosettings":
				{
					if(value==null)
					{
						// A null value gives an empty arprosettings document instead of null, so
						// the property is never left null by this method.
						item.RenterelSettings=new Xml.Document("<arprosettings />");
					}
					else if(value is Xml.Document)
					{
						item.RenterelSettings=((Xml.Document)value);
					}
					else
					{
						// Any non-document value is parsed as XML text from its string form.
						item.RenterelSettings=new Xml.Document((string)(value.ToString()));
					}
					break;
				}
			}
		}
		#endregion

	}
	
}
