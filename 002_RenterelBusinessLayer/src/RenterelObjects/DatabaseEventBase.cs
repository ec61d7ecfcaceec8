using System;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;

using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes.Data;

using Renterel.DataLayer.Tables;
using Renterel.BusinessLayer;

using Action = CommonTypes.Data.Action;
using DateTime = CommonTypes.Entities.DateTime;

namespace Renterel.BusinessLayer.RenterelObjects
{
  /// <summary>
  /// Base for DatabaseEvent access. The public members check the user's right first: r for read, c
  /// for create, w for write, d for delete. When the right is missing they return an empty or
  /// failed result instead of throwing. The underscore members skip that check.
  /// </summary>
  public abstract class DatabaseEventBase : AdministratieBase
  {
    protected const string SecurityModule = "";
    protected const string SecurityItem = "";
    protected const string SecurityTable = "DatabaseEvent";

    protected DatabaseEventTable DLTable;

    /// <summary>
    /// Single-item changes are wrapped in a one-element collection, so handlers always receive a
    /// collection. It may be empty, as after Reload or PostUpdate(action).
    /// </summary>
    public delegate void DatabaseEventChangedHandler(Action action, DatabaseEventCollection items);
    public event DatabaseEventChangedHandler DatabaseEventChanged;
    protected void OnDatabaseEventChanged(Action action, DatabaseEvent item)
    {
      DatabaseEventCollection items = new DatabaseEventCollection();
      items.Add(item);

      OnDatabaseEventChanged(action, items);
    }
    protected virtual void OnDatabaseEventChanged(Action action, DatabaseEventCollection items)
    {
      if (DatabaseEventChanged != null)
        DatabaseEventChanged(action, items);
    }

    /// <summary>
    /// An UNKNOWN action with an empty collection tells listeners to refresh everything, not
    /// particular items.
    /// </summary>
    public void Reload()
    {
      OnDatabaseEventChanged(Action.UNKNOWN, new DatabaseEventCollection());
    }

    public virtual void HandleDBEvent(DatabaseEvent de)
    {

    }

    internal DatabaseEventBase(Administratie blRoot, DatabaseEventTable dlTable) : base(blRoot)
    {
      DLTable = dlTable;
    }

    public abstract bool IsDuplicate(DatabaseEvent item);

    /// <summary>
    /// The default has no cache, so every select goes to the table. Subclasses may override this
    /// together with AddToCache.
    /// </summary>
    protected virtual DatabaseEvent FindInCache(int id)
    {
      return null;
    }

    internal virtual DatabaseEvent _Select(int id)
    {
      DatabaseEvent item = null;
      // Id 0 is treated as no record. It returns null without a cache or table lookup.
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
        PostSelect(item);

      return item;
    }

    internal virtual DatabaseEvent _SelectDeleted(int id)
    {
      DatabaseEvent item = null;
      if (id == 0)
        return item;

      // Deleted records bypass the cache in both directions: no lookup and no AddToCache.
      item = DLTable.Select(id, true);
      if (item != null)
        PostSelect(item);

      return item;
    }

    internal virtual DatabaseEventCollection _Select(IntCollection ids)
    {
      DatabaseEventCollection items = new DatabaseEventCollection();

      if (ids.Count == 0)
        return items;

      IntCollection selectIds = new IntCollection();
      foreach (int id in ids)
      {
        DatabaseEvent item = FindInCache(id);
        if (item != null)
          items.Add(item);
        else
          selectIds.Add(id);
      }

      if (selectIds.Count > 0)
      {
        // Only ids missing from the cache go to the table. Fetched rows are cached first, then
        // appended after the cached hits. The result order is therefore cached items first, not
        // the order of the ids.
        DatabaseEventCollection subItems = DLTable.Select(selectIds, false);
        AddToCache(subItems);

        items.Add(subItems);
      }

      // PostSelect also runs on items taken from the cache, so the hook must tolerate seeing the
      // same instance more than once.
      PostSelect(items);

      return items;
    }

    internal virtual DatabaseEventCollection _SelectDeleted(IntCollection ids)
    {
      DatabaseEventCollection items = new DatabaseEventCollection();

      if (ids.Count == 0)
        return items;

      items = DLTable.Select(ids, true);
      if (items != null)
        PostSelect(items);

      return items;
    }

    public HierarchicalBaseEntityCollection SelectID(Query q)
    {
      // A refused read returns an empty collection, the same as a query with no matches.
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
      return DLTable.SelectID(q, count);
    }

    internal virtual DatabaseEventCollection _Select(Query q, int count)
    {
      DatabaseEventCollection items = DLTable.Select(q, count);
      if (items != null)
        PostSelect(items);

      return items;
    }

    internal virtual DatabaseEventCollection _Select(Query q)
    {
      DatabaseEventCollection items = DLTable.Select(q);
      if (items != null)
        PostSelect(items);

      return items;
    }

    internal virtual void _Undelete(IntCollection ids)
    {
      // Records are restored before they are re-read, because the normal select does not return
      // deleted records. Reversing these steps would hand empty data to PostUpdate.
      DLTable.Undelete(ids);

      DatabaseEventCollection items = _Select(ids);
      PostUpdate(items, Action.UNDELETE);
    }

    internal virtual void _Undelete(int id)
    {
      DLTable.Undelete(id);

      DatabaseEvent item = _Select(id);
      PostUpdate(new DatabaseEventCollection(item), Action.UNDELETE);
    }

    internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
    {
      // The item is read through the normal select, so it comes from the cache when present. An id
      // that is already flagged deleted gives a null item here.
      DatabaseEvent item = _Select(id);

      PreUpdate(item, Action.DELETE);

      // Hooks see the item before it is flagged. Subscribers are notified only after the flag is
      // written.
      DeleteResult dr = DLTable.FlagDelete(id, deletedBy);

      PostUpdate(new DatabaseEventCollection(item), Action.DELETE);

      return dr;
    }

    internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
    {
      DatabaseEventCollection items = _Select(ids);
      PreUpdate(items, Action.DELETE);

      DeleteResult dr = DLTable.FlagDelete(ids, deletedBy);

      PostUpdate(items, Action.DELETE);

      return dr;
    }

    public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
        return new DeleteResult(0);

      return _Delete(ids, deletedBy);
    }

    internal virtual TransactionResult _Insert(DatabaseEvent item, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();
      // A duplicate is never written, and no hook or change event fires for it. The caller only
      // sees Success set to false.
      if (!IsDuplicate(item))
      {
        PreUpdate(item, Action.INSERT);

        tr = DLTable.Insert(item, keepCM);
        // The result carries the item's ID as it stands after the table insert, so read it after
        // that call, not before.
        tr.Id = item.ID;

        PostUpdate(new DatabaseEventCollection(item), Action.INSERT);
      }
      else
        tr.Success = false;

      // The result state is set on both paths, so a rejected duplicate comes back with a
      // consistent failed state as well.
      tr.SetState();
      return tr;
    }

    internal virtual TransactionResult _Insert(DatabaseEventCollection items, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();

      DatabaseEventCollection forInsert = new DatabaseEventCollection();
      foreach (DatabaseEvent item in items)
      {
        // Items the subclass reports as duplicates are dropped silently. The result only shows
        // failure when every item was dropped.
        if (!IsDuplicate(item))
          forInsert.Add(item);
      }

      if (forInsert.Count == 0)
        tr.Success = false;
      else
      {
        // All pre-hooks run before one table insert. A throw from any hook stops the whole batch
        // from being written.
        PreUpdate(forInsert, Action.INSERT);

        tr = DLTable.Insert(forInsert, keepCM);

        // Unlike the update path, only the items actually inserted are announced here.
        PostUpdate(forInsert, Action.INSERT);
      }

      tr.SetState();
      return tr;
    }

    internal virtual TransactionResult _Update(DatabaseEventCollection items, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();

      DatabaseEventCollection forUpdate = new DatabaseEventCollection();
      foreach (DatabaseEvent item in items)
      {
        if (!IsDuplicate(item))
          forUpdate.Add(item);
      }

      if (forUpdate.Count == 0)
        tr.Success = false;
      else
      {
        PreUpdate(forUpdate, Action.UPDATE);

        tr = DLTable.Update(forUpdate, keepCM);

        // Subscribers get the full input, duplicates included, though only the non-duplicate items
        // reached PreUpdate and the table update.
        PostUpdate(items, Action.UPDATE);
      }

      tr.SetState();
      return tr;
    }

    internal virtual TransactionResult _Update(DatabaseEvent item, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();
      if (!IsDuplicate(item))
      {
        PreUpdate(item, Action.UPDATE);

        tr = DLTable.Update(item, keepCM);
        tr.Id = item.ID;

        PostUpdate(new DatabaseEventCollection(item), Action.UPDATE);
      }
      else
        tr.Success = false;

      tr.SetState();
      return tr;
    }

    /// <summary>
    /// Each known field becomes one clause with an exact match unless another match type was given.
    /// Names are case-sensitive lowercase. Unknown names return null.
    /// </summary>
    protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
    {
      switch (name)
      {
        case "id":
          return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), cmt != ClauseMatchType.UNKNOWN ? cmt : ClauseMatchType.MATCH));
        case "guid":
          return new ClauseCollection(new Clause(ClauseEntity.DATABASEEVENTGUID, new StringCollection(value), cmt != ClauseMatchType.UNKNOWN ? cmt : ClauseMatchType.MATCH));
        case "timestamp":
          return new ClauseCollection(new Clause(ClauseEntity.DATABASEEVENTTIMESTAMP, new StringCollection(value), cmt != ClauseMatchType.UNKNOWN ? cmt : ClauseMatchType.MATCH));
        case "eventcode":
          return new ClauseCollection(new Clause(ClauseEntity.DATABASEEVENTEVENTCODE, new StringCollection(value), cmt != ClauseMatchType.UNKNOWN ? cmt : ClauseMatchType.MATCH));
        case "eventdata":
          return new ClauseCollection(new Clause(ClauseEntity.DATABASEEVENTEVENTDATA, new StringCollection(value), cmt != ClauseMatchType.UNKNOWN ? cmt : ClauseMatchType.MATCH));
      }

      return null;
    }

    public DatabaseEvent SelectDeleted(int id)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
        return null;

      return _SelectDeleted(id);
    }

    public virtual DatabaseEvent Select(int id)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
        return null;

      return _Select(id);
    }

    public DatabaseEventCollection Select(IntCollection ids)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
        return new DatabaseEventCollection();

      return _Select(ids);
    }

    public virtual DatabaseEventCollection SelectDeleted(IntCollection ids)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
        return new DatabaseEventCollection();

      return _SelectDeleted(ids);
    }

    public virtual DatabaseEventCollection Select(Query q)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
        return new DatabaseEventCollection();

      return _Select(q);
    }

    public virtual DatabaseEventCollection Select(Query q, int count)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
        return new DatabaseEventCollection();

      return _Select(q, count);
    }

    /// <summary>
    /// Purge writes straight to the table. It skips PreUpdate, PostUpdate and the change event, so
    /// listeners are not told.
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
    /// The public single-item insert always passes keepCM false. The overload that takes keepCM is
    /// protected.
    /// </summary>
    public TransactionResult Insert(DatabaseEvent item)
    {
      return Insert(item, false);
    }
    protected TransactionResult Insert(DatabaseEvent item, bool keepCM)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
        return new TransactionResult(false, 0, 0, new TimeSpan());

      return _Insert(item, keepCM);
    }
    public TransactionResult Insert(DatabaseEventCollection items)
    {
      return Insert(items, false);
    }
    public TransactionResult Insert(DatabaseEventCollection items, bool keepCM)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
        return new TransactionResult(false, 0, 0, new TimeSpan());

      return _Insert(items, keepCM);
    }

    public TransactionResult Update(DatabaseEvent item)
    {
      return Update(item, false);
    }
    public TransactionResult Update(DatabaseEvent item, bool keepCM)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
        return new TransactionResult(false, 0, 0, new TimeSpan());

      return _Update(item, keepCM);
    }
    public TransactionResult Update(DatabaseEventCollection items)
    {
      return Update(items, false);
    }
    public TransactionResult Update(DatabaseEventCollection items, bool keepCM)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
        return new TransactionResult(false, 0, 0, new TimeSpan());

      return _Update(items, keepCM);
    }

    public virtual DatabaseEvent CreateEmptyItem()
    {
      DatabaseEvent item = new DatabaseEvent();

      return item;
    }

    internal virtual void AddToCache(DatabaseEvent item)
    {
    }
    internal virtual void AddToCache(DatabaseEventCollection items)
    {
      foreach (DatabaseEvent item in items)
        AddToCache(item);
    }

    internal virtual void PostSelect(DatabaseEventCollection items)
    {
      foreach (DatabaseEvent item in items)
        PostSelect(item);
    }
    internal virtual void PostSelect(DatabaseEvent item)
    {

    }

    internal virtual void PreUpdate(DatabaseEvent item, Action action)
    {
    }

    internal virtual void PreUpdate(DatabaseEventCollection items, Action action)
    {
      foreach (DatabaseEvent item in items)
        PreUpdate(item, action);
    }

    internal void PostUpdate(Action action)
    {
      PostUpdate(new DatabaseEventCollection(), action);
    }

    /// <summary>
    /// Per-item hooks run first, then a single change event covers the whole collection.
    /// </summary>
    internal virtual void PostUpdate(DatabaseEventCollection items, Action action)
    {
      foreach (DatabaseEvent item in items)
        PostUpdate(item, action);

      OnDatabaseEventChanged(action, items);
    }

    internal virtual void PostUpdate(DatabaseEvent item, Action action)
    {
    }

    public virtual void Init()
    {
    }

    internal virtual void SetValue(DatabaseEvent item, string key, object value, string valuta)
    {
      switch (key)
      {
        // Keys are lowercase field names. An unknown key is ignored. The valuta argument is not
        // used for any of these fields.
        case "guid": if (value == null) item.Guid = null; else
            item.Guid = value.ToString();
          break;
        case "timestamp":
          // A null timestamp gets the program's current time, not null. Date, DateTime and
          // System.DateTime values are copied into a new DateTime.
          if (value == null)
            item.Timestamp = Administratie.BusinessLayer.GetProgramDateTime();
          else if (value is Date)
            item.Timestamp = new DateTime(((Date)value).Value);
          else if (value is DateTime)
            item.Timestamp = new DateTime(((DateTime)value).Value);
          else if (value is System.DateTime)
            item.Timestamp = new DateTime((System.DateTime)value);
          else
          {
            // Any other value is parsed as text in the configured date format. If parsing fails,
            // the program's current time is used, so a bad value is never an error.
            System.DateTime? timestampLocal = Conversions.StringToDate(value.ToString(), Administratie.BusinessLayer.DataFormat.DateFormat);
            if (timestampLocal.HasValue)
              item.Timestamp = new DateTime(timestampLocal.Value);
            else
              item.Timestamp = Administratie.BusinessLayer.GetProgramDateTime();
          }
          break;
        case "eventcode":
          if (value == null)
            item.EventCode = null;
          else
            item.EventCode = value.ToString();
          break;
        case "eventdata":
          if (value == null)
            item.EventData = null;
          else
            item.EventData = value.ToString();
          break;
      }
    }
  }
}
