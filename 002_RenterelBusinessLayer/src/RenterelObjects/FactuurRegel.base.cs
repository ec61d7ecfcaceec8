/*
 * Provides the business-layer operations for FactuurRegel entities on top of a FactuurRegelTable.
 * Each public Select, Insert, Update, Delete and Purge method first checks access through
 * _GetAccess and then calls an internal underscore method that does the work. Reads look in a
 * cache first (FindInCache and AddToCache, which do nothing in this class) and then run
 * PostSelect. Writes call PreUpdate before the table call and PostUpdate after it; PostUpdate
 * records a "factuurregel_" event with the affected IDs and raises FactuurRegelChanged. Events
 * arriving from the database enter through HandleDBEvent, which decodes the action from the event
 * code and raises the same event.
 */
using System;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Renterel.DataLayer.Tables;
using CommonTypes.Entities;
using CommonTypes.Data;
using CommonTypes.Clauses;
using MelriNor;
using MelriNor.Data;
using MelriNor.Xml;
using Action = CommonTypes.Data.Action;

namespace Renterel.BusinessLayer.RenterelObjects
{
    /// <summary>
    /// Subclasses must implement IsDuplicate, and may override the cache, PostSelect, PreUpdate and
    /// PostUpdate hooks to add caching, post-read processing or write side effects.
    /// </summary>
    public abstract class FactuurRegelBase : AdministratieBase
    {
        /// <summary>
        /// SecurityModule and SecurityItem are the module and item that every public entry point
        /// passes to _GetAccess, so changing them changes the access check for the whole class.
        /// </summary>
        protected const string SecurityModule = "";
        protected const string SecurityItem = "";
        protected const string SecurityTable = "factuurregel";
        /// <summary>
        /// Data-layer table behind every read, write, flag-delete, undelete and purge in this
        /// class; it is set once by the constructor.
        /// </summary>
        protected FactuurRegelTable DLTable;

        internal FactuurRegelBase(Administratie blRoot, FactuurRegelTable dlTable): base(blRoot)
        {
            // The table is kept as given; no method replaces it later.
            DLTable = dlTable;
        }

        /// <summary>
        /// Subscribers always receive a collection, even for one item or none, so a handler can
        /// treat every action the same way.
        /// </summary>
        public delegate void FactuurRegelChangedHandler(Action action, FactuurRegelCollection items);
        public event FactuurRegelChangedHandler FactuurRegelChanged;

        /// <summary>
        /// Wraps one entity in a new collection so that single-item writes raise the event through
        /// the same path as batches.
        /// </summary>
        protected void OnFactuurRegelChanged(Action action, CommonTypes.Entities.FactuurRegel item)
        {
            FactuurRegelCollection items = new FactuurRegelCollection();
            items.Add(item);
            OnFactuurRegelChanged(action, items);
        }

        /// <summary>
        /// Nothing is raised while Administratie.DisableInternalEvents is set; the null check skips
        /// the call when there are no subscribers.
        /// </summary>
        protected virtual void OnFactuurRegelChanged(Action action, FactuurRegelCollection items)
        {
            if (!Administratie.DisableInternalEvents)
            {
                if ((FactuurRegelChanged != null))
                    FactuurRegelChanged(action, items);
            }
        }

        /// <summary>
        /// Raises Action.Reload with an empty collection, telling subscribers to refresh without
        /// naming any specific rows.
        /// </summary>
        public void Reload()
        {
            OnFactuurRegelChanged(Action.Reload, new FactuurRegelCollection());
        }

        /// <summary>
        /// Turns a database event into a FactuurRegelChanged event. For example, an EventCode of
        /// "factuurregel_x" splits on underscores into ["factuurregel", "x"], and
        /// TranslateAction("x") picks the action. A code without an underscore leaves the action at
        /// none, and then nothing is raised. This mirrors the code that PostUpdate builds from
        /// "factuurregel_" plus the translated action.
        /// </summary>
        public virtual void HandleDBEvent(CommonTypes.Entities.DatabaseEvent de)
        {
            Action evt = Action.none;
            // Only the second part is used, so any text after a second underscore is ignored.
            string[] sep = de.EventCode.Split("_".ToCharArray());
            if (sep.Length > 1)
                evt = TranslateAction(sep[1]);
            switch (evt)
            {
                // Delete, Insert, Update and Undelete are the only actions handled; any other
                // translated action falls through the switch without raising anything.
                case Action.Delete:
                    // Do NOT use _SelectDeleted, since he returns blanco's when a deleted entity does not longer exist
                    IntCollection deletedIDs = new IntCollection(de.EventData);
                    // The collection is built straight from the IDs in EventData, so subscribers
                    // receive entries built from those IDs instead of rows reread from the table.
                    OnFactuurRegelChanged(evt, new FactuurRegelCollection(deletedIDs));
                    break;
                case Action.Insert:
                case Action.Update:
                case Action.Undelete:
                    IntCollection ids = new IntCollection(de.EventData);
                    // Inserted, updated and undeleted rows are reread through _Select, so they
                    // come from the cache when present and have PostSelect applied.
                    OnFactuurRegelChanged(evt, _Select(ids));
                    break;
            }
        }

        /// <summary>
        /// Returning null makes every _Select a cache miss, so each read goes to DLTable unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual CommonTypes.Entities.FactuurRegel FindInCache(int id)
        {
            return null;
        }

        /// <summary>
        /// Single-row read. An id of 0 returns null without touching the cache or database.
        /// Otherwise it tries the cache, then DLTable.Select with the deleted flag false, and
        /// caches what the table returns.
        /// </summary>
        internal virtual CommonTypes.Entities.FactuurRegel _Select(int id)
        {
            CommonTypes.Entities.FactuurRegel item = null;
            if (id == 0) return item;
            item = FindInCache(id);
            if (item == null)
            {
                // The false argument is the same flag that _SelectDeleted passes as true.
                item = DLTable.Select(id, false);
                if (item != null)
                    AddToCache(item);
            }
            // Pas poscondities toe, ook op caches items!
            if (item != null)
                PostSelect(item);
            // Returns null when the id is 0 or when neither the cache nor the table yields a row.
            return item;
        }

        /// <summary>
        /// Reads through DLTable.Select with the deleted flag set to true. The cache is neither
        /// read nor filled here, but PostSelect still runs.
        /// </summary>
        internal virtual CommonTypes.Entities.FactuurRegel _SelectDeleted(int id)
        {
            CommonTypes.Entities.FactuurRegel item = null;
            if (id == 0) return item;
            item = DLTable.Select(id, true);
            // Pas poscondities toe, ook op caches items!
            if (item != null)
                PostSelect(item);
            return item;
        }

        /// <summary>
        /// Batch read that splits the IDs into cache hits and misses. Hits are added first and the
        /// misses are then fetched in one table call and appended. For example, with ids [3, 5, 7]
        /// and only 5 cached, the result holds 5 first, then whatever the table returns for [3, 7].
        /// The result order can therefore differ from the order of ids.
        /// </summary>
        internal virtual FactuurRegelCollection _Select(IntCollection ids)
        {
            FactuurRegelCollection items = new FactuurRegelCollection();
            // An empty id list returns an empty collection without any table call or PostSelect.
            if (ids.Count == 0) return items;
            // Created een idlijst met de id's die niet in de cache zitten
            IntCollection CacheMiss = new IntCollection();
            foreach (int id in ids)
            {
                CommonTypes.Entities.FactuurRegel item = FindInCache(id);
                if (item != null)
                    items.Add(item);
                else
                    CacheMiss.Add(id);
            }
            // Als er objecten in CacheMiss zitten, haal deze uit de database
            if (CacheMiss.Count > 0)
            {
                // One table round trip covers all the misses; the rows it returns are cached
                // before being appended.
                FactuurRegelCollection newitems = DLTable.Select(CacheMiss, false);
                AddToCache(newitems);
                items.Add(newitems);
            }
            // PostSelect runs over cached and freshly loaded items alike, in the merged order.
            PostSelect(items);
            return items;
        }

        /// <summary>
        /// The deleted-rows batch skips the cache and goes straight to the table with the deleted
        /// flag set to true.
        /// </summary>
        internal virtual FactuurRegelCollection _SelectDeleted(IntCollection ids)
        {
            FactuurRegelCollection items = new FactuurRegelCollection();
            if (ids.Count == 0) return items;
            // The empty collection created above is replaced by the table's result, which is why
            // the null check below is needed.
            items = DLTable.Select(ids, true);
            // Pas poscondities toe, ook op caches items!
            if ((items != null))
                PostSelect(items);
            return items;
        }

        /// <summary>
        /// Returns only IDs in a hierarchical collection, passing a count of 0 to the table. If
        /// read access is denied, the result is an empty collection.
        /// </summary>
        public HierarchicalBaseEntityCollection SelectID(Query q)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return new HierarchicalBaseEntityCollection();
            return _SelectID(q, 0);
        }

        /// <summary>
        /// Same as the overload above, but passes the caller's count through to DLTable.SelectID.
        /// </summary>
        public HierarchicalBaseEntityCollection SelectID(Query q, int count)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return new HierarchicalBaseEntityCollection();
            return _SelectID(q, count);
        }

        /// <summary>
        /// Skips both the access check and PostSelect; callers inside the assembly use it directly.
        /// </summary>
        internal HierarchicalBaseEntityCollection _SelectID(Query q, int count)
        {
            // Haal de items op uit de database
            return DLTable.SelectID(q, count);
        }

        /// <summary>
        /// Query reads bypass the cache entirely: nothing is looked up and the rows returned are
        /// not added to it, but PostSelect still runs on each item.
        /// </summary>
        internal virtual FactuurRegelCollection _Select(Query q, int count)
        {
            FactuurRegelCollection items = DLTable.Select(q, count);
            // Pas poscondities toe, ook op caches items!
            if ((items != null))
                PostSelect(items);
            return items;
        }

        /// <summary>
        /// Same as the counted overload, without a count.
        /// </summary>
        internal virtual FactuurRegelCollection _Select(Query q)
        {
            FactuurRegelCollection items = DLTable.Select(q);
            // Pas poscondities toe, ook op caches items!
            if ((items != null))
                PostSelect(items);
            return items;
        }

        /// <summary>
        /// Writes the undelete first and then rereads, so PostUpdate and the event carry the
        /// current rows. No PreUpdate runs for an undelete.
        /// </summary>
        internal virtual void _Undelete(IntCollection ids)
        {
            // Schrijf de undelete naar de database
            DLTable.Undelete(ids);
            // Haal de items opnieuw uit de database
            FactuurRegelCollection items = _Select(ids);
            // Stuur een PostUpdate events naar de module met de geselecteerde business objecten
            PostUpdate(items, Action.Undelete);
        }

        /// <summary>
        /// Single-row undelete. The reread item is wrapped in a collection for PostUpdate.
        /// </summary>
        internal virtual void _Undelete(int id)
        {
            // Schrijf de undelete naar de database
            DLTable.Undelete(id);
            CommonTypes.Entities.FactuurRegel item = _Select(id);
            // Stuur een PostUpdate events naar de module met het geselecteerde business object
            PostUpdate(new FactuurRegelCollection(item), Action.Undelete);
        }

        /// <summary>
        /// The row is read before it is flagged deleted, so both the PreUpdate and PostUpdate hooks
        /// receive the entity. The order is read, then PreUpdate, then FlagDelete, then PostUpdate,
        /// which also records the event and raises FactuurRegelChanged.
        /// </summary>
        internal virtual DeleteResult _Delete(int id, DeletedBy deletedBy)
        {
            CommonTypes.Entities.FactuurRegel item = _Select(id);
            // Stuur een PreUpdate naar de module met het te verwijderen business object
            PreUpdate(item, Action.Delete);
            // Schrijf de delete naar de database
            DeleteResult dr = DLTable.FlagDelete(id, deletedBy);
            // Stuur een PostUpdate events naar de module met het te verwijderen business object
            PostUpdate(new FactuurRegelCollection(item), Action.Delete);
            return dr;
        }

        /// <summary>
        /// Batch version of the flag-delete sequence. _Select(ids) loads the rows before the flag
        /// is written, so the hooks and the event see them.
        /// </summary>
        internal virtual DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
        {
            // haal alle te verwijderen factuurregels op
            FactuurRegelCollection items = _Select(ids);
            // Stuur een PreUpdate naar de module
            PreUpdate(items, Action.Delete);
            // Schrijf de delete naar de database
            DeleteResult dr = DLTable.FlagDelete(ids, deletedBy);
            // Stuur een PostUpdate events naar de module
            PostUpdate(items, Action.Delete);
            return dr;
        }

        /// <summary>
        /// When delete access is denied, it returns DeleteResult(0) and changes nothing.
        /// </summary>
        public virtual DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
        {
            // Delete access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
                return new DeleteResult(0);
            return _Delete(ids, deletedBy);
        }

        /// <summary>
        /// A single insert is skipped completely when IsDuplicate returns true: no hooks run, no
        /// table call is made and no event is raised, and Success is set to false.
        /// </summary>
        internal virtual TransactionResult _Insert(CommonTypes.Entities.FactuurRegel item, bool keepCM)
        {
            TransactionResult tr = new TransactionResult();
            if (!IsDuplicate(item))
            {
                // Stuur een PreUpdate naar de module met het updated business object
                PreUpdate(item, Action.Insert);
                // Schrijf de Insert naar de database
                tr = DLTable.Insert(item, keepCM);
                // Stuur het ID van het business object mee met het resultaat
                tr.Id = item.ID;
                // Stuur een PostUpdate naar de module met het updated business object
                PostUpdate(new FactuurRegelCollection(item), Action.Insert);
            }
            else
            {
                tr.Success = false;
            }
            // SetState runs on both the success and the duplicate path, so callers always get a
            // result whose state is set.
            tr.SetState();
            return tr;
        }

        /// <summary>
        /// Batch insert that drops every item for which IsDuplicate is true and inserts the rest.
        /// For example, given 3 items of which 1 is a duplicate, the other 2 go to one table call
        /// and the result comes from the table. Only when every item is a duplicate (or the input
        /// is empty) is Success set to false without touching the table.
        /// </summary>
        internal virtual TransactionResult _Insert(FactuurRegelCollection items, bool keepCM)
        {
            TransactionResult tr = new TransactionResult();
            // Verwijder alle duplicaten uit de collection (records mogen niet voorkomen)
            FactuurRegelCollection updateableitems = new FactuurRegelCollection();
            foreach (CommonTypes.Entities.FactuurRegel item in items)
                if (!IsDuplicate(item))
                    updateableitems.Add(item);
            // Als hierna de items leeg is, hoef ik verder niks meer te doen
            if (updateableitems.Count == 0)
            {
                // This branch also covers an empty input collection, since nothing was added to
                // updateableitems.
                tr.Success = false;
            }
            else
            {
                // Stuur een PreUpdate naar de module
                PreUpdate(updateableitems, Action.Insert);
                // Schrijf de Insert naar de database
                tr = DLTable.Insert(updateableitems, keepCM);
                // Stuur een PostUpdate events naar de module
                PostUpdate(updateableitems, Action.Insert);
            }
            tr.SetState();
            return tr;
        }

        /// <summary>
        /// Batch update that uses the same IsDuplicate filtering as the batch insert. If no item
        /// remains, Success is false and neither the hooks nor the table are called.
        /// </summary>
        internal virtual TransactionResult _Update(FactuurRegelCollection items, bool keepCM)
        {
            TransactionResult tr = new TransactionResult();
            // Verwijder alle duplicaten uit de collection (records mogen niet voorkomen)
            FactuurRegelCollection updateableitems = new FactuurRegelCollection();
            foreach (CommonTypes.Entities.FactuurRegel item in items)
                if (!IsDuplicate(item))
                    updateableitems.Add(item);
            // Als hierna de items leeg is, hoef ik verder niks meer te doen
            if (updateableitems.Count == 0)
            {
                tr.Success = false;
            }
            else
            {
                // Stuur een PreUpdate naar de module
                PreUpdate(updateableitems, Action.Update);
                // Schrijf de Update naar de database
                tr = DLTable.Update(updateableitems, keepCM);
                // Stuur een PostUpdate naar de module met de te updaten business objecte(n)
                PostUpdate(items, Action.Update);
            }
            tr.SetState();
            return tr;
        }

        /// <summary>
        /// Single-row update that follows the same flow as the single insert: duplicate check, then
        /// PreUpdate, the table update, copying item.ID into the result, and PostUpdate.
        /// </summary>
        internal virtual TransactionResult _Update(CommonTypes.Entities.FactuurRegel item, bool keepCM)
        {
            TransactionResult tr = new TransactionResult();
            if (!IsDuplicate(item))
            {
                // Stuur een PreUpdate events naar de module met het updated business object
                PreUpdate(item, Action.Update);
                // Schrijf de Update naar de database
                tr = DLTable.Update(item, keepCM);
                // Stuur het ID(s) van het/de business object(en) mee met het resultaat
                tr.Id = item.ID;
                // Stuur een PostUpdate event naar de module met het updated business object
                PostUpdate(new FactuurRegelCollection(item), Action.Update);
            }
            else
            {
                tr.Success = false;
            }
            tr.SetState();
            return tr;
        }

        /// <summary>
        /// Each insert and update path uses this as its gate; a true result stops that item from
        /// being written.
        /// </summary>
        public abstract bool IsDuplicate(CommonTypes.Entities.FactuurRegel item);

        /// <summary>
        /// Maps a lower-case filter name to a one-value clause on the matching ClauseEntity. If no
        /// match type is given (None), it uses Equals. For example, name "prijs", value "10" and
        /// None give Clause(Prijs, ["10"], Equals). An unrecognised name returns null, so callers
        /// must handle the null.
        /// </summary>
        protected override ClauseCollection ProcessFilterValue(string name, string value, ClauseMatchType cmt, Node filterNode)
        {
            switch (name)
            {
            case "id":
                return new ClauseCollection(new Clause(ClauseEntity.ID, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "factuurid":
                return new ClauseCollection(new Clause(ClauseEntity.FactuurID, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "rank":
                return new ClauseCollection(new Clause(ClauseEntity.Rank, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "type":
                return new ClauseCollection(new Clause(ClauseEntity.Type, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "artikelnummer":
                return new ClauseCollection(new Clause(ClauseEntity.ArtikelNummer, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "omzetkaartnr":
                return new ClauseCollection(new Clause(ClauseEntity.OmzetKaartNr, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "omschrijving":
                return new ClauseCollection(new Clause(ClauseEntity.Omschrijving, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "aantal":
                return new ClauseCollection(new Clause(ClauseEntity.Aantal, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "prijs":
                return new ClauseCollection(new Clause(ClauseEntity.Prijs, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "prijsper":
                return new ClauseCollection(new Clause(ClauseEntity.PrijsPer, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "prijsincbtw":
                return new ClauseCollection(new Clause(ClauseEntity.PrijsIncBTW, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "btwcode":
                return new ClauseCollection(new Clause(ClauseEntity.BTWCode, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "btwpercentage":
                return new ClauseCollection(new Clause(ClauseEntity.BTWPercentage, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            // The filter name "kortingspercentage" maps to ClauseEntity.KortingPercentage, and
            // "kortingsbedrag" maps to KortingBedrag.
            case "kortingspercentage":
                return new ClauseCollection(new Clause(ClauseEntity.KortingPercentage, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "kortingsbedrag":
                return new ClauseCollection(new Clause(ClauseEntity.KortingBedrag, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "regeltotaal":
                return new ClauseCollection(new Clause(ClauseEntity.RegelTotaal, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "btwtotaal":
                return new ClauseCollection(new Clause(ClauseEntity.BTWTotaal, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            case "extra":
                return new ClauseCollection(new Clause(ClauseEntity.Extra, new StringCollection(value), cmt == ClauseMatchType.None ? ClauseMatchType.Equals : cmt));
            }
            return null;
        }

        /// <summary>
        /// When read access is denied, the single-item readers return null, whereas the collection
        /// readers return an empty collection.
        /// </summary>
        public CommonTypes.Entities.FactuurRegel SelectDeleted(int id)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return null;
            return _SelectDeleted(id);
        }

        /// <summary>
        /// Virtual, so subclasses can change single reads; the cache, PostSelect and id-0 rules
        /// come from _Select.
        /// </summary>
        public virtual CommonTypes.Entities.FactuurRegel Select(int id)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return null;
            return _Select(id);
        }

        /// <summary>
        /// Access-checked entry to the cache-aware batch read.
        /// </summary>
        public FactuurRegelCollection Select(IntCollection ids)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return new FactuurRegelCollection();
            return _Select(ids);
        }

        /// <summary>
        /// Access-checked entry to the deleted-rows batch read, which does not use the cache.
        /// </summary>
        public virtual FactuurRegelCollection SelectDeleted(IntCollection ids)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return new FactuurRegelCollection();
            return _SelectDeleted(ids);
        }

        /// <summary>
        /// Access-checked query read; a denied read returns an empty collection, not null.
        /// </summary>
        public virtual FactuurRegelCollection Select(Query q)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return new FactuurRegelCollection();
            return _Select(q);
        }

        public virtual FactuurRegelCollection Select(Query q, int count)
        {
            // Read access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "r"))
                return new FactuurRegelCollection();
            return _Select(q, count);
        }

        /// <summary>
        /// Purge goes straight to DLTable after the delete-access check. No PreUpdate, PostUpdate,
        /// event record or FactuurRegelChanged is involved, unlike Delete.
        /// </summary>
        public DeleteResult Purge(int id)
        {
            // Delete access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
                return new DeleteResult(0);
            return DLTable.Purge(id);
        }

        /// <summary>
        /// Batch purge with the same behaviour: an access check, then the table call only.
        /// </summary>
        public DeleteResult Purge(IntCollection ids)
        {
            // Delete access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
                return new DeleteResult(0);
            return DLTable.Purge(ids);
        }

        /// <summary>
        /// Access-checked single flag-delete; a denied call returns DeleteResult(0).
        /// </summary>
        public virtual DeleteResult Delete(int id, DeletedBy deletedBy)
        {
            // Delete access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "d"))
                return new DeleteResult(0);
            return _Delete(id, deletedBy);
        }

        /// <summary>
        /// Public inserts without keepCM always pass false; the single-item overload that takes
        /// keepCM is protected.
        /// </summary>
        public TransactionResult Insert(CommonTypes.Entities.FactuurRegel item)
        {
            return Insert(item, false);
        }

        /// <summary>
        /// Insert checks access code "c" while Update checks "w". A denied call returns a failed
        /// TransactionResult with zero values and a zero TimeSpan.
        /// </summary>
        protected TransactionResult Insert(CommonTypes.Entities.FactuurRegel item, bool keepCM)
        {
            // Write access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
                return new TransactionResult(false, 0, 0, new TimeSpan(0));
            return _Insert(item, keepCM);
        }

        public TransactionResult Insert(FactuurRegelCollection items)
        {
            return Insert(items, false);
        }

        /// <summary>
        /// Unlike the single-item overload, this batch overload with keepCM is public.
        /// </summary>
        public TransactionResult Insert(FactuurRegelCollection items, bool keepCM)
        {
            // Write access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "c"))
                return new TransactionResult(false, 0, 0, new TimeSpan(0));
            return _Insert(items, keepCM);
        }

        /// <summary>
        /// Defaults keepCM to false.
        /// </summary>
        public TransactionResult Update(CommonTypes.Entities.FactuurRegel item)
        {
            return Update(item, false);
        }

        /// <summary>
        /// Write-access check with "w", then the duplicate-checked single update.
        /// </summary>
        public TransactionResult Update(CommonTypes.Entities.FactuurRegel item, bool keepCM)
        {
            // Write access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
                return new TransactionResult(false, 0, 0, new TimeSpan(0));
            return _Update(item, keepCM);
        }

        public TransactionResult Update(FactuurRegelCollection items)
        {
            return Update(items, false);
        }

        /// <summary>
        /// Write-access check, then the filtered batch update.
        /// </summary>
        public TransactionResult Update(FactuurRegelCollection items, bool keepCM)
        {
            // Write access op deze module
            if (!_GetAccess(SecurityModule, SecurityItem, true, "w"))
                return new TransactionResult(false, 0, 0, new TimeSpan(0));
            return _Update(items, keepCM);
        }

        /// <summary>
        /// Returns a new, unsaved entity; subclasses may override it to fill in defaults.
        /// </summary>
        public virtual CommonTypes.Entities.FactuurRegel CreateEmptyItem()
        {
            return new CommonTypes.Entities.FactuurRegel();
        }

        /// <summary>
        /// A no-op here, so nothing is cached unless a subclass overrides both this method and
        /// FindInCache.
        /// </summary>
        internal virtual void AddToCache(CommonTypes.Entities.FactuurRegel item)
        {
        }

        /// <summary>
        /// Forwards each item to the single-item overload, so a subclass only has to override that
        /// one.
        /// </summary>
        internal virtual void AddToCache(FactuurRegelCollection items)
        {
            foreach (CommonTypes.Entities.FactuurRegel item in items)
                AddToCache(item);
        }

        /// <summary>
        /// Forwards to the per-item hook, so batch reads and single reads get the same
        /// post-processing.
        /// </summary>
        internal virtual void PostSelect(FactuurRegelCollection items)
        {
            foreach (CommonTypes.Entities.FactuurRegel item in items)
                PostSelect(item);
        }

        /// <summary>
        /// Runs on every row returned by the _Select and _SelectDeleted paths, including cached
        /// ones; it does nothing here.
        /// </summary>
        internal virtual void PostSelect(CommonTypes.Entities.FactuurRegel item)
        {
        }

        // Pas filters toe
        internal virtual void PreUpdate(CommonTypes.Entities.FactuurRegel item, Action action)
        {
        }

        // Pas filters toe
        internal virtual void PreUpdate(FactuurRegelCollection items, Action action)
        {
            // Dispatches the action to the single-item PreUpdate for each item, before any table
            // write.
            foreach (CommonTypes.Entities.FactuurRegel item in items)
                PreUpdate(item, action);
        }

        /// <summary>
        /// Records an event with an empty ID list and raises FactuurRegelChanged with no items.
        /// </summary>
        internal void PostUpdate(Action action)
        {
            PostUpdate(new FactuurRegelCollection(), action);
        }

        /// <summary>
        /// Runs the per-item hook for each item, then records an event coded "factuurregel_" plus
        /// the translated action with the items' IDs, then raises FactuurRegelChanged. The event
        /// record does not depend on DisableInternalEvents; that flag only stops the in-process
        /// event.
        /// </summary>
        internal virtual void PostUpdate(FactuurRegelCollection items, Action action)
        {
            foreach (CommonTypes.Entities.FactuurRegel item in items)
                PostUpdate(item, action);
            // This event code has the format that HandleDBEvent splits on the underscore.
            Administratie.AddEvent("factuurregel_" + TranslateAction(action), items.IDs.ToString());
            OnFactuurRegelChanged(action, items);
        }

        /// <summary>
        /// Per-item hook called by the batch PostUpdate; it does nothing here.
        /// </summary>
        internal virtual void PostUpdate(CommonTypes.Entities.FactuurRegel item, Action action)
        {
        }

        /// <summary>
        /// Empty initialisation hook for subclasses.
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// Sets one field from a loosely typed value, using lower-case keys that match the filter
        /// names, plus "linenr". An unknown key, including "id", leaves the item unchanged. A null
        /// value resets the field: int fields become 0, strings and Decimal or Money fields become
        /// null, B36 codes become B36(0), the bool becomes false, and Extra becomes an "&lt;extra
        /// /&gt;" document.
        /// </summary>
        internal virtual void SetValue(CommonTypes.Entities.FactuurRegel item, string key, object value, string valuta)
        {
            switch(key)
            {
            case "factuurid":
                // An int is taken as is; anything else is converted through its ToString and
                // Conversions.StringToInt.
                if (value == null) item.FactuurID = 0; else if (value is int) item.FactuurID = (int)value; else item.FactuurID = Conversions.StringToInt(value.ToString());
                break;
            case "rank":
                if (value == null) item.Rank = 0; else if (value is int) item.Rank = (int)value; else item.Rank = Conversions.StringToInt(value.ToString());
                break;
            case "type":
                if (value == null) item.Type = 0; else if (value is int) item.Type = (int)value; else item.Type = Conversions.StringToInt(value.ToString());
                break;
            case "artikelnummer":
                if (value == null) item.ArtikelNummer = null; else item.ArtikelNummer = value.ToString();
                break;
            case "omzetkaartnr":
                // B36 codes accept int, long or string input, each passed to the matching B36
                // constructor.
                if (value == null) item.OmzetKaartNr = new CommonTypes.Entities.B36(0); else if (value is int) item.OmzetKaartNr = new CommonTypes.Entities.B36((int)value); else if (value is long) item.OmzetKaartNr = new CommonTypes.Entities.B36((long)value); else item.OmzetKaartNr = new CommonTypes.Entities.B36(value.ToString());
                break;
            case "omschrijving":
                if (value == null) item.Omschrijving = null; else item.Omschrijving = value.ToString();
                break;
            case "aantal":
                // Decimal fields accept Decimal, int or decimal directly. Any other value is
                // parsed as a string with the business layer's decimal separator; for example, an
                // int 3 becomes Decimal(3), and the string "2,5" goes through StringToDecimal with
                // that separator.
                if (value == null) item.Aantal = null; else if (value is CommonTypes.Entities.Decimal) item.Aantal = (CommonTypes.Entities.Decimal)value; else if (value is int) item.Aantal = new CommonTypes.Entities.Decimal(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.Aantal = new CommonTypes.Entities.Decimal((decimal)value); else item.Aantal = new CommonTypes.Entities.Decimal(Conversions.StringToDecimal(value.ToString(), Administratie.BusinessLayer.DataFormat.DecimalSeparator));
                break;
            case "prijs":
                // Money fields also accept a Decimal, converted to a decimal. String input goes to
                // Administratie.StringToMoney with the valuta argument, so the same text can parse
                // differently per currency.
                if (value == null) item.Prijs = null; else if (value is CommonTypes.Entities.Money) item.Prijs = (CommonTypes.Entities.Money)value; else if (value is CommonTypes.Entities.Decimal) item.Prijs = new CommonTypes.Entities.Money((decimal)(CommonTypes.Entities.Decimal)value); else if (value is int) item.Prijs = new CommonTypes.Entities.Money(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.Prijs = new CommonTypes.Entities.Money((decimal)value); else item.Prijs = Administratie.StringToMoney(value.ToString(), valuta);
                break;
            case "prijsper":
                if (value == null) item.PrijsPer = null; else if (value is CommonTypes.Entities.Decimal) item.PrijsPer = (CommonTypes.Entities.Decimal)value; else if (value is int) item.PrijsPer = new CommonTypes.Entities.Decimal(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.PrijsPer = new CommonTypes.Entities.Decimal((decimal)value); else item.PrijsPer = new CommonTypes.Entities.Decimal(Conversions.StringToDecimal(value.ToString(), Administratie.BusinessLayer.DataFormat.DecimalSeparator));
                break;
            case "prijsincbtw":
                // A bool is taken as is; any other value is converted through its ToString and
                // Conversions.StringToBool.
                if (value == null) item.PrijsIncBTW = false; else if (value is bool) item.PrijsIncBTW = (bool)value; else item.PrijsIncBTW = Conversions.StringToBool(value.ToString());
                break;
            case "btwcode":
                if (value == null) item.BTWCode = new CommonTypes.Entities.B36(0); else if (value is int) item.BTWCode = new CommonTypes.Entities.B36((int)value); else if (value is long) item.BTWCode = new CommonTypes.Entities.B36((long)value); else item.BTWCode = new CommonTypes.Entities.B36(value.ToString());
                break;
            case "btwpercentage":
                if (value == null) item.BTWPercentage = null; else if (value is CommonTypes.Entities.Decimal) item.BTWPercentage = (CommonTypes.Entities.Decimal)value; else if (value is int) item.BTWPercentage = new CommonTypes.Entities.Decimal(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.BTWPercentage = new CommonTypes.Entities.Decimal((decimal)value); else item.BTWPercentage = new CommonTypes.Entities.Decimal(Conversions.StringToDecimal(value.ToString(), Administratie.BusinessLayer.DataFormat.DecimalSeparator));
                break;
            case "kortingspercentage":
                if (value == null) item.KortingPercentage = null; else if (value is CommonTypes.Entities.Decimal) item.KortingPercentage = (CommonTypes.Entities.Decimal)value; else if (value is int) item.KortingPercentage = new CommonTypes.Entities.Decimal(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.KortingPercentage = new CommonTypes.Entities.Decimal((decimal)value); else item.KortingPercentage = new CommonTypes.Entities.Decimal(Conversions.StringToDecimal(value.ToString(), Administratie.BusinessLayer.DataFormat.DecimalSeparator));
                break;
            case "kortingsbedrag":
                if (value == null) item.KortingBedrag = null; else if (value is CommonTypes.Entities.Money) item.KortingBedrag = (CommonTypes.Entities.Money)value; else if (value is CommonTypes.Entities.Decimal) item.KortingBedrag = new CommonTypes.Entities.Money((decimal)(CommonTypes.Entities.Decimal)value); else if (value is int) item.KortingBedrag = new CommonTypes.Entities.Money(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.KortingBedrag = new CommonTypes.Entities.Money((decimal)value); else item.KortingBedrag = Administratie.StringToMoney(value.ToString(), valuta);
                break;
            case "regeltotaal":
                if (value == null) item.RegelTotaal = null; else if (value is CommonTypes.Entities.Money) item.RegelTotaal = (CommonTypes.Entities.Money)value; else if (value is CommonTypes.Entities.Decimal) item.RegelTotaal = new CommonTypes.Entities.Money((decimal)(CommonTypes.Entities.Decimal)value); else if (value is int) item.RegelTotaal = new CommonTypes.Entities.Money(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.RegelTotaal = new CommonTypes.Entities.Money((decimal)value); else item.RegelTotaal = Administratie.StringToMoney(value.ToString(), valuta);
                break;
            case "btwtotaal":
                if (value == null) item.BTWTotaal = null; else if (value is CommonTypes.Entities.Money) item.BTWTotaal = (CommonTypes.Entities.Money)value; else if (value is CommonTypes.Entities.Decimal) item.BTWTotaal = new CommonTypes.Entities.Money((decimal)(CommonTypes.Entities.Decimal)value); else if (value is int) item.BTWTotaal = new CommonTypes.Entities.Money(System.Convert.ToDecimal((int)value)); else if (value is decimal) item.BTWTotaal = new CommonTypes.Entities.Money((decimal)value); else item.BTWTotaal = Administratie.StringToMoney(value.ToString(), valuta);
                break;
            case "extra":
                // Extra takes a Document as is; any other value is used as document text through
                // its ToString.
                if (value == null) item.Extra = new MelriNor.Xml.Document("<extra />"); else if (value is MelriNor.Xml.Document) item.Extra = (MelriNor.Xml.Document)value; else item.Extra = new MelriNor.Xml.Document(value.ToString());
                break;
            case "linenr":
                // linenr has no matching filter in ProcessFilterValue, so this field can be set
                // but not filtered by name.
                if (value == null) item.LineNr = 0; else if (value is int) item.LineNr = (int)value; else item.LineNr = Conversions.StringToInt(value.ToString());
                break;
            }
        }
    }
}
