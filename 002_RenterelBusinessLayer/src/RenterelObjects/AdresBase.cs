/*
 * Provides the business-layer access point for address records: public methods check a read,
 * delete, create or write right and then hand off to internal underscore methods that talk to an
 * AdresTable data layer. Reads go through a cache step, and then through a per-item PostSelect
 * hook. Writes filter out duplicates, then call PreUpdate, the table write and PostUpdate in that
 * order. PostUpdate records a named database event and raises AdresChanged. HandleDBEvent turns
 * such events, including ones raised elsewhere, back into AdresChanged notifications. The cache
 * and the hooks are empty virtual methods here, so a derived class decides their behaviour.
 */
using System;

using MelriNor;
using MelriNor.Data;

using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using Renterel.DataLayer.Tables;

namespace Renterel.BusinessLayer.RenterelObjects {

  /// <summary>
  /// Abstract, because a derived class must supply IsDuplicate. The base class keeps no state of
  /// its own beyond the data-layer table and the event subscribers.
  /// </summary>
  public abstract class AdresBase : AdministratieBase {

    /// <summary>
    /// These are the module and item names that every public entry point passes to _GetAccess. Each
    /// call also passes a one-letter right: "r" for reads, "d" for delete and purge, "c" for insert
    /// and "w" for update.
    /// </summary>
    protected const string SecurityModule = "";
    protected const string SecurityItem = "";
    protected const string SecurityTable = "adres";

    /// <summary>
    /// This is the single data-layer table that all reads and writes go through. The constructor
    /// sets it, and nothing else in this class reassigns it.
    /// </summary>
    protected AdresTable DLTable;

    /// <summary>
    /// Both insert paths and both update paths call this before writing. An item for which it
    /// returns true is not written and gets no hooks or events.
    /// </summary>
    abstract public bool IsDuplicate(CommonTypes.Entities.Adres item);

    internal AdresBase(Administratie blRoot, AdresTable dlTable) : base(blRoot) {
      this.DLTable = dlTable;
    }

    /// <summary>Signature handler for AdresChanged event.</summary>
    public delegate void AdresChangedHandler(CommonTypes.Data.Action action, AdresCollection items);
    /// <summary>Event that is raised when Adres changes.</summary>
    public event AdresChangedHandler AdresChanged;

    /// <summary>
    /// Wraps a single item in a one-element collection, so subscribers always receive a collection
    /// whatever the number of changed items.
    /// </summary>
    protected void OnAdresChanged(CommonTypes.Data.Action action, CommonTypes.Entities.Adres item) {
      AdresCollection items = new AdresCollection();
      items.Add(item);
      OnAdresChanged(action, items);
    }


    /// <summary>
    /// Nothing is raised while Administratie.DisableInternalEvents is true, or when nobody has
    /// subscribed. This only gates the local event; the database event that PostUpdate records is
    /// written either way.
    /// </summary>
    protected virtual void OnAdresChanged(CommonTypes.Data.Action action, AdresCollection items) {
      if (!this.Administratie.DisableInternalEvents && this.AdresChanged != null) {
        AdresChanged(action, items);
      }
    }

    /// <summary>Signal the IxviVio that some other application or module might have changed data. This will invoke the Changed event.</summary>
    public void Reload() {
      // An empty collection together with the Reload action tells listeners to refetch everything
      // rather than to look at particular items.
      this.OnAdresChanged(CommonTypes.Data.Action.Reload, new AdresCollection());
    }

    /// <summary>Process a database event and raise the appropriate Changed event for this BL object.</summary>
    public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de) {
      // The action starts as none, so malformed codes fall through the switch.
      CommonTypes.Data.Action action = CommonTypes.Data.Action.none;
      // The event code is split on underscores and only its second part picks the action, so
      // "adres_delete" style codes map through TranslateAction; a code with no underscore keeps
      // none, which no case below handles, so nothing is raised.
      string[] parts = de.EventCode.Split("_".ToCharArray());
      if (parts.Length > 1) {
        action = TranslateAction(parts[1]);
      }
      IntCollection ids;
      switch (action) {
        case CommonTypes.Data.Action.Delete:
          // For deletes the collection is built straight from the id list in EventData and is not
          // reloaded. Listeners therefore get the ids of the removed rows rather than entities
          // read back from the table.
          ids = new IntCollection(de.EventData);
          OnAdresChanged(action, new AdresCollection(ids));
          break;
        case CommonTypes.Data.Action.Insert:
        case CommonTypes.Data.Action.Update:
        case CommonTypes.Data.Action.Undelete:
          // Inserts, updates and undeletes reload the rows via _Select, so listeners receive the
          // entities as they are now stored. Cached copies are preferred when a derived class
          // supplies a cache.
          ids = new IntCollection(de.EventData);
          this.OnAdresChanged(action, _Select(ids));
          break;
      }
    }

    /// <summary>
    /// Returning null means the base class has no cache: every id misses and goes to DLTable unless
    /// a derived class overrides this together with AddToCache.
    /// </summary>
    virtual protected CommonTypes.Entities.Adres FindInCache(int id) {
      return null;
    }

    /// <summary>
    /// Id 0 returns null at once without a query. Otherwise the cache is tried first, and on a miss
    /// the row is read with false and added to the cache. PostSelect runs on whatever is returned,
    /// cached or fresh.
    /// </summary>
    virtual internal CommonTypes.Entities.Adres _Select(int id) {
      CommonTypes.Entities.Adres item = null;
      if (id == 0) {
        return item;
      }
      item = FindInCache(id);
      if (item == null) {
        item = DLTable.Select(id, false);
        if (item != null) {
          AddToCache(item);
        }
      }
      if (item != null) {
        PostSelect(item);
      }
      return item;
    }

    /// <summary>
    /// Passes true to the table select and skips the cache in both directions, so deleted rows
    /// never enter the cache.
    /// </summary>
    virtual internal CommonTypes.Entities.Adres _SelectDeleted(int id) {
      CommonTypes.Entities.Adres item = null;
      if (id == 0) {
        return item;
      }
      item = DLTable.Select(id, true);
      if (item != null) {
        PostSelect(item);
      }
      return item;
    }

    /// <summary>
    /// Splits the ids into cache hits and misses, then fetches all misses in one table call. Cached
    /// items come first in the result. For example, ids 5, 7 and 9 with only 7 cached give [7],
    /// followed by 5 and 9 in the order DLTable returns them. An empty id list returns an empty
    /// collection without calling PostSelect.
    /// </summary>
    virtual internal AdresCollection _Select(IntCollection ids) {
      AdresCollection items = new AdresCollection();
      if (ids.Count == 0) {
        return items;
      }
      IntCollection idsToSelect = new IntCollection();
      CommonTypes.Entities.Adres item;
      foreach (int id in ids) {
        item = FindInCache(id);
        if (item != null) {
          items.Add(item);
        } else {
          idsToSelect.Add(id);
        }
      }
      if (idsToSelect.Count > 0) {
        AdresCollection extraItems = DLTable.Select(idsToSelect, false);
        AddToCache(extraItems);
        items.Add(extraItems);
      }
      PostSelect(items);
      return items;
    }

    virtual internal AdresCollection _SelectDeleted(IntCollection ids) {
      AdresCollection items = new AdresCollection();
      if (ids.Count == 0) {
        return items;
      }
      items = DLTable.Select(ids, true);
      // The cast to object makes this a reference null test, bypassing any == operator the
      // collection type defines.
      if ((object) items != null) {
        PostSelect(items);
      }
      return items;
    }

    /// <summary>
    /// A denied read yields an empty collection rather than an error, so callers cannot tell denial
    /// from no match.
    /// </summary>
    public HierarchicalBaseEntityCollection SelectID(Query q) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return new HierarchicalBaseEntityCollection();
      }
      return _SelectID(q, 0);
    }

    public HierarchicalBaseEntityCollection SelectID(Query q, int count) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return new HierarchicalBaseEntityCollection();
      }
      return _SelectID(q, count);
    }

    /// <summary>
    /// Skips the access check. Internal callers must have done it already or must not need it.
    /// </summary>
    internal HierarchicalBaseEntityCollection _SelectID(Query q, int count) {
      return DLTable.SelectID(q, count);
    }

    /// <summary>
    /// Query selects never consult or fill the cache; only PostSelect is applied to the rows.
    /// </summary>
    virtual internal AdresCollection _Select(Query q, int count) {
      AdresCollection items = DLTable.Select(q, count);
      if ((object) items != null) {
        PostSelect(items);
      }
      return items;
    }

    virtual internal AdresCollection _Select(Query q) {
      AdresCollection items = DLTable.Select(q);
      if ((object) items != null) {
        PostSelect(items);
      }
      return items;
    }

    /// <summary>
    /// The undelete runs before the reload so that _Select reads the rows after the change.
    /// PostUpdate then records the event and notifies listeners.
    /// </summary>
    virtual internal void _Undelete(IntCollection ids) {
      DLTable.Undelete(ids);
      AdresCollection items = _Select(ids);
      PostUpdate(items, CommonTypes.Data.Action.Undelete);
    }

    virtual internal void _Undelete(int id) {
      DLTable.Undelete(id);
      CommonTypes.Entities.Adres item = _Select(id);
      PostUpdate(new AdresCollection(item), CommonTypes.Data.Action.Undelete);
    }

    /// <summary>
    /// The item is read before FlagDelete, so PreUpdate, PostUpdate and the change event all
    /// receive the full entity.
    /// </summary>
    virtual internal DeleteResult _Delete(int id, DeletedBy deletedBy) {
      CommonTypes.Entities.Adres item = _Select(id);
      PreUpdate(item, CommonTypes.Data.Action.Delete);
      DeleteResult result = DLTable.FlagDelete(id, deletedBy);
      PostUpdate(new AdresCollection(item), CommonTypes.Data.Action.Delete);
      return result;
    }

    virtual internal DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy) {
      AdresCollection items = _Select(ids);
      PreUpdate(items, CommonTypes.Data.Action.Delete);
      DeleteResult result = DLTable.FlagDelete(ids, deletedBy);
      PostUpdate(items, CommonTypes.Data.Action.Delete);
      return result;
    }

    /// <summary>
    /// A denied delete returns DeleteResult(0) without touching the table.
    /// </summary>
    public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "d")) {
        return new DeleteResult(0);
      }
      return _Delete(ids, deletedBy);
    }

    /// <summary>
    /// A duplicate leaves a default result with Success false and writes nothing. Otherwise the
    /// table's result replaces it, and Id is copied from item.ID after the insert, so it reflects
    /// any ID the data layer assigned to the item. SetState runs on both paths.
    /// </summary>
    virtual internal TransactionResult _Insert(CommonTypes.Entities.Adres item, bool keepCM) {
      TransactionResult result = new TransactionResult();
      if (IsDuplicate(item)) {
        result.Success = false;
      } else {
        PreUpdate(item, CommonTypes.Data.Action.Insert);
        result = DLTable.Insert(item, keepCM);
        result.Id = item.ID;
        PostUpdate(new AdresCollection(item), CommonTypes.Data.Action.Insert);
      }
      result.SetState();
      return result;
    }

    /// <summary>
    /// Duplicates are dropped one by one. For example, three items with one duplicate writes two,
    /// and the hooks and event see only those two. Only when every item is a duplicate, or the
    /// input is empty, does the result report Success false. Unlike the single-item overload, no Id
    /// is set on the result.
    /// </summary>
    virtual internal TransactionResult _Insert(AdresCollection items, bool keepCM) {
      TransactionResult result = new TransactionResult();
      AdresCollection items_asString = new AdresCollection();
      foreach (CommonTypes.Entities.Adres item in items) {
        if (!IsDuplicate(item)) {
          items_asString.Add(item);
        }
      }
      if (items_asString.Count == 0) {
        result.Success = false;
      } else {
        PreUpdate(items_asString, CommonTypes.Data.Action.Insert);
        result = DLTable.Insert(items_asString, keepCM);
        PostUpdate(items_asString, CommonTypes.Data.Action.Insert);
      }
      result.SetState();
      return result;
    }

    /// <summary>
    /// Works like the batch insert: the items IsDuplicate flags are skipped without any error, and
    /// Success is false only when nothing is left to write.
    /// </summary>
    virtual internal TransactionResult _Update(AdresCollection items, bool keepCM) {
      TransactionResult result = new TransactionResult();
      AdresCollection items_asString = new AdresCollection();
      foreach (CommonTypes.Entities.Adres item in items) {
        if (!IsDuplicate(item)) {
          items_asString.Add(item);
        }
      }
      if (items_asString.Count == 0) {
        result.Success = false;
      } else {
        PreUpdate(items_asString, CommonTypes.Data.Action.Update);
        result = DLTable.Update(items_asString, keepCM);
        // The notification goes out only for the non-duplicates, which are the items that were
        // written.
        PostUpdate(items_asString, CommonTypes.Data.Action.Update);
      }
      result.SetState();
      return result;
    }

    /// <summary>
    /// Mirrors the single-item insert, including copying item.ID into the result after the table
    /// call.
    /// </summary>
    virtual internal TransactionResult _Update(CommonTypes.Entities.Adres item, bool keepCM) {
      TransactionResult result = new TransactionResult();
      if (IsDuplicate(item)) {
        result.Success = false;
      } else {
        PreUpdate(item, CommonTypes.Data.Action.Update);
        result = DLTable.Update(item, keepCM);
        result.Id = item.ID;
        PostUpdate(new AdresCollection(item), CommonTypes.Data.Action.Update);
      }
      result.SetState();
      return result;
    }

    /// <summary>
    /// Turns one named filter value into a single-clause collection. A match type of None becomes
    /// Equals, and any other match type passes through unchanged. For example, "plaats" with None
    /// gives a Plaats clause that matches the value exactly. Note that "deleted" maps to
    /// ClauseEntity.System, and unknown names return null.
    /// </summary>
    override protected ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, MelriNor.Xml.Node filterNode) {
      switch(name) {
        case "id" :
          return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "naam1" :
          return new ClauseCollection(new Clause(ClauseEntity.Naam1, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "naam2" :
          return new ClauseCollection(new Clause(ClauseEntity.Naam2, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "adres" :
          return new ClauseCollection(new Clause(ClauseEntity.Adres, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "postcode" :
          return new ClauseCollection(new Clause(ClauseEntity.Postcode, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "plaats" :
          return new ClauseCollection(new Clause(ClauseEntity.Plaats, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "staat" :
          return new ClauseCollection(new Clause(ClauseEntity.Staat, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "land" :
          return new ClauseCollection(new Clause(ClauseEntity.Land, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "tel" :
          return new ClauseCollection(new Clause(ClauseEntity.Tel, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "fax" :
          return new ClauseCollection(new Clause(ClauseEntity.Fax, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "mail" :
          return new ClauseCollection(new Clause(ClauseEntity.Mail, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "format" :
          return new ClauseCollection(new Clause(ClauseEntity.Format, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "deleted" :
          return new ClauseCollection(new Clause(ClauseEntity.System, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        case "type" :
          return new ClauseCollection(new Clause(ClauseEntity.Type, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
        default :
          return null;
      }
    }

    /// <summary>
    /// Returns null both when read access is denied and when no row is found.
    /// </summary>
    public CommonTypes.Entities.Adres SelectDeleted(int id) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return null;
      }
      return _SelectDeleted(id);
    }

    /// <summary>
    /// Null here can mean denied access, id 0, or no such row; the caller cannot tell them apart.
    /// </summary>
    virtual public CommonTypes.Entities.Adres Select(int id) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return null;
      }
      return _Select(id);
    }

    public AdresCollection Select(IntCollection ids) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return new AdresCollection();
      }
      return _Select(ids);
    }

    virtual public AdresCollection SelectDeleted(IntCollection ids) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return new AdresCollection();
      }
      return _SelectDeleted(ids);
    }

    virtual public AdresCollection Select(Query q) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return new AdresCollection();
      }
      return _Select(q);
    }

    virtual public AdresCollection Select(Query q, int count) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "r")) {
        return new AdresCollection();
      }
      return _Select(q, count);
    }

    /// <summary>
    /// Purge goes straight to the table. No PreUpdate, PostUpdate, recorded event or AdresChanged
    /// follows, and the cache is not touched.
    /// </summary>
    public DeleteResult Purge(int id) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "d")) {
        return new DeleteResult(0);
      }
      return DLTable.Purge(id);
    }

    public DeleteResult Purge(IntCollection ids) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "d")) {
        return new DeleteResult(0);
      }
      return DLTable.Purge(ids);
    }

    virtual public DeleteResult Delete(int id, DeletedBy deletedBy) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "d")) {
        return new DeleteResult(0);
      }
      return _Delete(id, deletedBy);
    }

    /// <summary>
    /// Public callers of the single-item insert always get keepCM false, because the overload that
    /// takes keepCM is protected. The collection overload, in contrast, is public.
    /// </summary>
    public TransactionResult Insert(CommonTypes.Entities.Adres item) {
      return this.Insert(item, false);
    }

    protected TransactionResult Insert(CommonTypes.Entities.Adres item, bool keepCM) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "c")) {
        // On a denied create the result carries Success false and a zero TimeSpan.
        return new TransactionResult(false, 0, 0, new TimeSpan(0L));
      }
      return _Insert(item, keepCM);
    }

    public TransactionResult Insert(AdresCollection items) {
      return Insert(items, false);
    }

    public TransactionResult Insert(AdresCollection items, bool keepCM) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "c")) {
        return new TransactionResult(false, 0, 0, new TimeSpan(0L));
      }
      return _Insert(items, keepCM);
    }

    public TransactionResult Update(CommonTypes.Entities.Adres item) {
      return this.Update(item, false);
    }

    public TransactionResult Update(CommonTypes.Entities.Adres item, bool keepCM) {
      // Updates need the "w" right, whereas inserts need "c".
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "w")) {
        return new TransactionResult(false, 0, 0, new TimeSpan(0L));
      }
      return _Update(item, keepCM);
    }

    public TransactionResult Update(AdresCollection items) {
      return Update(items, false);
    }

    public TransactionResult Update(AdresCollection items, bool keepCM) {
      if (!this._GetAccess(Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityModule, Renterel.BusinessLayer.RenterelObjects.AdresBase.SecurityItem, true, "w")) {
        return new TransactionResult(false, 0, 0, new TimeSpan(0L));
      }
      return _Update(items, keepCM);
    }

    /// <summary>
    /// Returns a fresh entity for callers to fill in; a derived class may override it to preset
    /// fields.
    /// </summary>
    virtual public CommonTypes.Entities.Adres CreateEmptyItem() {
      return new CommonTypes.Entities.Adres();
    }

    /// <summary>
    /// This is a no-op in the base class, matching FindInCache returning null; a derived cache must
    /// override both.
    /// </summary>
    virtual internal void AddToCache(CommonTypes.Entities.Adres item) {
    }

    virtual internal void AddToCache(AdresCollection items) {
      foreach (CommonTypes.Entities.Adres item in items) {
        AddToCache(item);
      }
    }

    /// <summary>
    /// Fans out to the single-item PostSelect, so a derived class normally overrides only that one.
    /// </summary>
    virtual internal void PostSelect(AdresCollection items) {
      foreach (CommonTypes.Entities.Adres item in items) {
        PostSelect(item);
      }
   }

    virtual internal void PostSelect(CommonTypes.Entities.Adres item) {
    }

    virtual internal void PreUpdate(CommonTypes.Entities.Adres item, CommonTypes.Data.Action action) {
    }

    /// <summary>
    /// Runs the single-item hook for each item before any table write, all with the same action.
    /// </summary>
    virtual internal void PreUpdate(AdresCollection items, CommonTypes.Data.Action action) {
      foreach (CommonTypes.Entities.Adres item in items) {
        PreUpdate(item, action);
      }
    }

    /// <summary>
    /// Records the event and raises AdresChanged with an empty collection, for changes that are not
    /// tied to particular items.
    /// </summary>
    internal void PostUpdate(CommonTypes.Data.Action action) {
      PostUpdate(new AdresCollection(), action);
    }

    /// <summary>
    /// Runs in a fixed order: the per-item hooks first, then the database event named "adres_" plus
    /// the translated action with the id list, then the local AdresChanged. HandleDBEvent splits
    /// that same name on the underscore to recover the action.
    /// </summary>
    virtual internal void PostUpdate(AdresCollection items, CommonTypes.Data.Action action) {
      foreach (CommonTypes.Entities.Adres item in items) {
        PostUpdate(item, action);
      }
      this.Administratie.AddEvent("adres_" + TranslateAction(action), items.IDs.ToString());
      this.OnAdresChanged(action, items);
    }

    virtual internal void PostUpdate(CommonTypes.Entities.Adres item, CommonTypes.Data.Action action) {
    }

    /// <summary>
    /// Empty in the base class; it is a hook for derived classes.
    /// </summary>
    virtual public void Init() {}
    

    /// <summary>
    /// String fields store null as null and anything else as its ToString. Deleted and Type store 0
    /// for null, take an int as is, and otherwise convert the value's string form with
    /// Conversions.StringToInt. Keys not listed, including "id", leave the item unchanged.
    /// </summary>
    virtual internal void SetValue(CommonTypes.Entities.Adres item, string key, object value, string valuta) {
      switch(key) {
        case "naam1" :
          item.Naam1 = value == null ? null : value.ToString();
          break;
        case "naam2" :
          item.Naam2 = value == null ? null : value.ToString();
          break;
        case "adres" :
          item.Adres = value == null ? null : value.ToString();
          break;
        case "postcode" :
          item.Postcode = value == null ? null : value.ToString();
          break;
        case "plaats" :
          item.Plaats = value == null ? null : value.ToString();
          break;
        case "staat" :
          item.Staat = value == null ? null : value.ToString();
          break;
        case "land" :
          item.Land = value == null ? null : value.ToString();
          break;
        case "tel" :
          item.Tel = value == null ? null : value.ToString();
          break;
        case "fax" :
          item.Fax = value == null ? null : value.ToString();
          break;
        case "mail" :
          item.Mail = value == null ? null : value.ToString();
          break;
        case "format" :
          item.Format = value == null ? null : value.ToString();
          break;
        case "deleted" :
          item.Deleted = value == null ? 0 : (value is int) ? (int) value : Conversions.StringToInt(value.ToString());
          break;
        case "type" :
          item.Type = value == null ? 0 : (value is int) ? (int) value : Conversions.StringToInt(value.ToString());
          break;
      }
    }
  }
}
