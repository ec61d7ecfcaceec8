/*
 * Business-layer base for the DatabaseEvent table. Public methods check a permission letter
 * through _GetAccess ("r" read, "d" delete, "c" insert, "w" update). If access is granted they
 * call internal underscore methods, which go to the DatabaseEventTable held in DLTable. Reads pass
 * through the cache hooks FindInCache and AddToCache and then PostSelect. Writes run PreUpdate,
 * then the table call, then PostUpdate, which raises DatabaseEventChanged with the action and the
 * affected items. Subclasses must supply IsDuplicate and may override the empty hooks to add
 * caching or per-item processing.
 */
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
  public abstract class DatabaseEventBase : AdministratieBase
  {
    /// <summary>
    /// These three constants are the module, item and table arguments used for the _GetAccess
    /// checks in this class.
    /// </summary>
    protected const string SecurityModule = "";
    protected const string SecurityItem = "";
    protected const string SecurityTable = "DatabaseEvent";

    /// <summary>
    /// Set once by the constructor; every read and write in this class goes through it.
    /// </summary>
    protected DatabaseEventTable DLTable;

    /// <summary>
    /// Subscribers always receive a collection, which can be empty, for example after Reload or
    /// PostUpdate(Action).
    /// </summary>
    public delegate void DatabaseEventChangedHandler(Action action, DatabaseEventCollection items);
    public event DatabaseEventChangedHandler DatabaseEventChanged;
    /// <summary>
    /// Wraps a single item in a one-element collection so subscribers deal with only one handler
    /// signature.
    /// </summary>
    protected void OnDatabaseEventChanged(Action action, CommonTypes.Entities.DatabaseEvent item)
    {
      DatabaseEventCollection items = new DatabaseEventCollection();
      items.Add(item);

      OnDatabaseEventChanged(action, items);
    }
    /// <summary>
    /// Raises the event only when there is at least one subscriber; it is virtual so a subclass can
    /// intercept or extend notification.
    /// </summary>
    protected virtual void OnDatabaseEventChanged(Action action, DatabaseEventCollection items)
    {
      if (DatabaseEventChanged != null)
        DatabaseEventChanged(action, items);
    }

    /// <summary>
    /// Reads no data; it only tells subscribers to refresh by sending Action.Reload with an empty
    /// collection.
    /// </summary>
    public void Reload()
    {
      OnDatabaseEventChanged(Action.Reload, new DatabaseEventCollection());
    }

    public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
    {

    }

    internal DatabaseEventBase(Administratie blRoot, DatabaseEventTable dlTable) : base(blRoot)
    {
      DLTable = dlTable;
    }

    /// <summary>
    /// Consulted by both the insert and update paths; true means the item is skipped and never
    /// reaches the table.
    /// </summary>
    public abstract bool IsDuplicate(CommonTypes.Entities.DatabaseEvent item);

    /// <summary>
    /// Returns null in this base class, so unless a subclass overrides it every _Select lookup goes
    /// to DLTable.
    /// </summary>
    protected virtual CommonTypes.Entities.DatabaseEvent FindInCache(int id)
    {
      return null;
    }

    /// <summary>
    /// Id 0 is treated as "no record" and returns null without touching the cache or table.
    /// Otherwise the cache is tried first, a table hit is added to the cache, and PostSelect runs
    /// on the result whether it came from the cache or the table.
    /// </summary>
    internal virtual CommonTypes.Entities.DatabaseEvent _Select(int id)
    {
      CommonTypes.Entities.DatabaseEvent item = null;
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

    /// <summary>
    /// Bypasses the cache in both directions: it always reads from the table, passing true where
    /// _Select passes false, and the result is never cached.
    /// </summary>
    internal virtual CommonTypes.Entities.DatabaseEvent _SelectDeleted(int id)
    {
      CommonTypes.Entities.DatabaseEvent item = null;
      if (id == 0)
        return item;

      item = DLTable.Select(id, true);
      if (item != null)
        PostSelect(item);

      return item;
    }

    /// <summary>
    /// Splits the ids into cache hits and misses so there is a single table call for all misses.
    /// Example: ids {3,5,8} with only 5 cached gives items [5] and queries {3,8}, so the result is
    /// 5 followed by the table rows, not in id order. An empty id list returns at once without
    /// calling PostSelect.
    /// </summary>
    internal virtual DatabaseEventCollection _Select(IntCollection ids)
    {
      DatabaseEventCollection items = new DatabaseEventCollection();

      if (ids.Count == 0)
        return items;

      IntCollection selectIds = new IntCollection();
      foreach (int id in ids)
      {
        CommonTypes.Entities.DatabaseEvent item = FindInCache(id);
        if (item != null)
          items.Add(item);
        else
          selectIds.Add(id);
      }

      if (selectIds.Count > 0)
      {
        DatabaseEventCollection subItems = DLTable.Select(selectIds, false);
        AddToCache(subItems);

        items.Add(subItems);
      }

      // PostSelect also runs on items that came from the cache, so the hook must tolerate seeing
      // the same object more than once.
      PostSelect(items);

      return items;
    }

    /// <summary>
    /// The result is whatever DLTable returns; the null check allows that to be null, in which case
    /// null is returned and PostSelect is skipped.
    /// </summary>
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

    /// <summary>
    /// Passes count 0 to _SelectID; how the table treats 0 is decided in DatabaseEventTable.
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
    /// No access check and no PostSelect: it returns the table's id hierarchy unchanged.
    /// </summary>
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

    /// <summary>
    /// The re-select runs after DLTable.Undelete so it reads the rows in their restored state;
    /// these items are then passed to PostUpdate and subscribers.
    /// </summary>
    internal virtual void _Undelete(IntCollection ids)
    {
      DLTable.Undelete(ids);

      DatabaseEventCollection items = _Select(ids);
      PostUpdate(items, Action.Undelete);
    }

    internal virtual void _Undelete(int id)
    {
      DLTable.Undelete(id);

      CommonTypes.Entities.DatabaseEvent item = _Select(id);
      PostUpdate(new DatabaseEventCollection(item), Action.Undelete);
    }

    /// <summary>
    /// The record is read before FlagDelete, so the same object reaches PreUpdate, PostUpdate and
    /// DatabaseEventChanged. The table's DeleteResult is returned unchanged.
    /// </summary>
    internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
    {
      CommonTypes.Entities.DatabaseEvent item = _Select(id);

      PreUpdate(item, Action.Delete);

      DeleteResult dr = DLTable.FlagDelete(id, deletedBy);

      PostUpdate(new DatabaseEventCollection(item), Action.Delete);

      return dr;
    }

    internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
    {
      DatabaseEventCollection items = _Select(ids);
      PreUpdate(items, Action.Delete);

      DeleteResult dr = DLTable.FlagDelete(ids, deletedBy);

      PostUpdate(items, Action.Delete);

      return dr;
    }

    /// <summary>
    /// When access is denied it returns DeleteResult(0) without touching the table or raising any
    /// event.
    /// </summary>
    public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
        return new DeleteResult(0);

      return _Delete(ids, deletedBy);
    }

    /// <summary>
    /// A duplicate gets Success false with no hooks, no table call and no event. SetState runs on
    /// both paths.
    /// </summary>
    internal virtual TransactionResult _Insert(CommonTypes.Entities.DatabaseEvent item, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();
      if (!IsDuplicate(item))
      {
        PreUpdate(item, Action.Insert);

        tr = DLTable.Insert(item, keepCM);
        // item.ID is read after the table insert, so tr.Id reports whatever ID the item carries
        // once DLTable.Insert returns.
        tr.Id = item.ID;

        PostUpdate(new DatabaseEventCollection(item), Action.Insert);
      }
      else
        tr.Success = false;

      tr.SetState();
      return tr;
    }

    /// <summary>
    /// Only non-duplicates are passed to the hooks and the table. Example: three items with one
    /// duplicate means two are inserted and PostUpdate receives those two. If all are duplicates,
    /// Success is false and nothing else happens. Unlike the single-item overload, tr.Id is not set
    /// here.
    /// </summary>
    internal virtual TransactionResult _Insert(DatabaseEventCollection items, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();

      DatabaseEventCollection forInsert = new DatabaseEventCollection();
      foreach (CommonTypes.Entities.DatabaseEvent item in items)
      {
        if (!IsDuplicate(item))
          forInsert.Add(item);
      }

      if (forInsert.Count == 0)
        tr.Success = false;
      else
      {
        PreUpdate(forInsert, Action.Insert);

        tr = DLTable.Insert(forInsert, keepCM);

        PostUpdate(forInsert, Action.Insert);
      }

      tr.SetState();
      return tr;
    }

    /// <summary>
    /// Filters the input through IsDuplicate in the same way as the collection insert. If nothing
    /// is left, the result is Success false with no table call.
    /// </summary>
    internal virtual TransactionResult _Update(DatabaseEventCollection items, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();

      DatabaseEventCollection forUpdate = new DatabaseEventCollection();
      foreach (CommonTypes.Entities.DatabaseEvent item in items)
      {
        if (!IsDuplicate(item))
          forUpdate.Add(item);
      }

      if (forUpdate.Count == 0)
        tr.Success = false;
      else
      {
        PreUpdate(forUpdate, Action.Update);

        tr = DLTable.Update(forUpdate, keepCM);

        PostUpdate(items, Action.Update);
      }

      tr.SetState();
      return tr;
    }

    /// <summary>
    /// Mirrors the single-item insert: duplicate check, PreUpdate, table update, tr.Id taken from
    /// the item, then PostUpdate.
    /// </summary>
    internal virtual TransactionResult _Update(CommonTypes.Entities.DatabaseEvent item, bool keepCM)
    {
      TransactionResult tr = new TransactionResult();
      if (!IsDuplicate(item))
      {
        PreUpdate(item, Action.Update);

        tr = DLTable.Update(item, keepCM);
        tr.Id = item.ID;

        PostUpdate(new DatabaseEventCollection(item), Action.Update);
      }
      else
        tr.Success = false;

      tr.SetState();
      return tr;
    }

    /// <summary>
    /// Maps a filter field name to a single-value clause. ClauseMatchType.None defaults to Equals,
    /// and unknown names return null. Example: "eventcode" with None gives Clause(EventCode,
    /// [value], Equals).
    /// </summary>
    protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
    {
      switch (name)
      {
        case "id":
          return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), cmt != ClauseMatchType.None ? cmt : ClauseMatchType.Equals));
        case "guid":
          return new ClauseCollection(new Clause(ClauseEntity.Guid, new StringCollection(value), cmt != ClauseMatchType.None ? cmt : ClauseMatchType.Equals));
        case "timestamp":
          return new ClauseCollection(new Clause(ClauseEntity.Timestamp, new StringCollection(value), cmt != ClauseMatchType.None ? cmt : ClauseMatchType.Equals));
        case "eventcode":
          return new ClauseCollection(new Clause(ClauseEntity.EventCode, new StringCollection(value), cmt != ClauseMatchType.None ? cmt : ClauseMatchType.Equals));
        case "eventdata":
          return new ClauseCollection(new Clause(ClauseEntity.EventData, new StringCollection(value), cmt != ClauseMatchType.None ? cmt : ClauseMatchType.Equals));
      }

      return null;
    }

    /// <summary>
    /// Same "r" check as Select, but it reads through _SelectDeleted and so bypasses the cache.
    /// </summary>
    public CommonTypes.Entities.DatabaseEvent SelectDeleted(int id)
    {
      if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
        return null;

      return _SelectDeleted(id);
    }

    public virtual CommonTypes.Entities.DatabaseEvent Select(int id)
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
    /// Unlike Delete, Purge calls the table directly, so no PreUpdate, PostUpdate or
    /// DatabaseEventChanged happens.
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
    /// Public shortcut with keepCM false; the single-item overload that takes keepCM is protected,
    /// while the collection overload is public.
    /// </summary>
    public TransactionResult Insert(CommonTypes.Entities.DatabaseEvent item)
    {
      return Insert(item, false);
    }
    protected TransactionResult Insert(CommonTypes.Entities.DatabaseEvent item, bool keepCM)
    {
      // A denied caller gets a failed result with zeroed counts and an empty TimeSpan; SetState is
      // not called on this path.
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

    public TransactionResult Update(CommonTypes.Entities.DatabaseEvent item)
    {
      return Update(item, false);
    }
    public TransactionResult Update(CommonTypes.Entities.DatabaseEvent item, bool keepCM)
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

    /// <summary>
    /// Returns an entity with only its constructor defaults; it is virtual so subclasses can preset
    /// fields.
    /// </summary>
    public virtual CommonTypes.Entities.DatabaseEvent CreateEmptyItem()
    {
      CommonTypes.Entities.DatabaseEvent item = new CommonTypes.Entities.DatabaseEvent();

      return item;
    }

    /// <summary>
    /// No-op here. The collection overload below routes each item through this one, so overriding
    /// this single-item version is enough.
    /// </summary>
    internal virtual void AddToCache(CommonTypes.Entities.DatabaseEvent item)
    {
    }
    internal virtual void AddToCache(DatabaseEventCollection items)
    {
      foreach (CommonTypes.Entities.DatabaseEvent item in items)
        AddToCache(item);
    }

    /// <summary>
    /// Per-item dispatch, so a subclass only needs to override the single-item PostSelect.
    /// </summary>
    internal virtual void PostSelect(DatabaseEventCollection items)
    {
      foreach (CommonTypes.Entities.DatabaseEvent item in items)
        PostSelect(item);
    }
    internal virtual void PostSelect(CommonTypes.Entities.DatabaseEvent item)
    {

    }

    /// <summary>
    /// No-op here; it runs before the table call, so an override can still change the item before
    /// it is written.
    /// </summary>
    internal virtual void PreUpdate(CommonTypes.Entities.DatabaseEvent item, Action action)
    {
    }

    internal virtual void PreUpdate(DatabaseEventCollection items, Action action)
    {
      foreach (CommonTypes.Entities.DatabaseEvent item in items)
        PreUpdate(item, action);
    }

    /// <summary>
    /// Lets callers announce an action with no specific items: subscribers receive the action and
    /// an empty collection.
    /// </summary>
    internal void PostUpdate(Action action)
    {
      PostUpdate(new DatabaseEventCollection(), action);
    }

    /// <summary>
    /// The per-item hooks finish before the event fires, so subscribers see items after any
    /// per-item processing. The event is raised even when the collection is empty.
    /// </summary>
    internal virtual void PostUpdate(DatabaseEventCollection items, Action action)
    {
      foreach (CommonTypes.Entities.DatabaseEvent item in items)
        PostUpdate(item, action);

      OnDatabaseEventChanged(action, items);
    }

    internal virtual void PostUpdate(CommonTypes.Entities.DatabaseEvent item, Action action)
    {
    }

    public virtual void Init()
    {
    }

    /// <summary>
    /// Assigns one field by key name; unrecognised keys are ignored. A null value clears a string
    /// field.
    /// </summary>
    internal virtual void SetValue(CommonTypes.Entities.DatabaseEvent item, string key, object value, string valuta)
    {
      switch (key)
      {
        case "guid": if (value == null) item.Guid = null; else
            item.Guid = value.ToString();
          break;
        // Checks the aliased CommonTypes DateTime and System.DateTime separately because they are
        // distinct types here. A null value, or a string that StringToDate cannot parse with the
        // configured DateFormat, falls back to GetProgramDateTime instead of raising an error.
        case "timestamp":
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
