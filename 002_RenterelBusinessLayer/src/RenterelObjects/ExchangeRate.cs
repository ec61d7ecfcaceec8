/*
 * Exchange rates are kept in a table and mirrored in an in-memory Cache that holds at most one
 * entry per from/to pair. Loading fills the cache. Inserts add to it, while updates, deletes,
 * truncation, code deletion and SetRate clear it, so the next Select that misses reloads every
 * rate. Select checks the cache before reloading. ImportExport copies all rates from one
 * administration into another in batches of 100.
 */
using System;
using Entities = CommonTypes.Entities;
using Table=Renterel.DataLayer.Tables;
using Action = CommonTypes.Data.Action;
using Renterel.BusinessLayer.RenterelObjects;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Clauses;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class ExchangeRate : ExchangeRateBase
	{
        /// <summary>
        /// AddToCache checks FindCode before adding an entry and sorts the collection after each
        /// add.
        /// </summary>
        public Entities.ExchangeRateCollection Cache = new Entities.ExchangeRateCollection();

		public ExchangeRate(Administratie blRoot, Table.ExchangeRateTable table)
			: base(blRoot,table)
		{

		}

		/// <summary>
		/// The cache is filled once, right after base initialisation.
		/// </summary>
		public override void Init()
		{
			base.Init();

			LoadAll();
		}

        /// <summary>
        /// Returns false when SystemRecordsOnly holds. Otherwise it returns true once a single
        /// non-deleted row with a positive ID is found, because the select is limited to 1 row.
        /// </summary>
        public override bool CanImport()
        {
            if (SystemRecordsOnly())
            {
                return false;
            }
            Query qe = new Query();
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            if (this.Select(qe, 1).Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects non-deleted rows with ID above zero, ordered by From. A pair that is already
        /// cached keeps its existing cached object and is not replaced.
        /// </summary>
        public Entities.ExchangeRateCollection LoadAll()
        {
            Query qe = new Query();
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            qe.OrderBy.Add(new OrderBy(ClauseEntity.From));
            Entities.ExchangeRateCollection items = this.Select(qe);
            AddToCache(items);

            return items;
        }

		/// <summary>
		/// The caller's collection is cleared first, so it ends up holding exactly the loaded rows
		/// in From order.
		/// </summary>
		public void LoadAll(Entities.ExchangeRateCollection col)
		{
            col.Clear();
		    Query qe = new Query();
		    qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
		    qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            qe.OrderBy.Add(new OrderBy(ClauseEntity.From));
            Entities.ExchangeRateCollection items = this.Select(qe);
		    foreach (Entities.ExchangeRate item in items)
		    {
		        col.Add(item);
		    }
		    AddToCache(items);
		}

		/// <summary>
		/// An entityName that matches no case leaves mut unchanged. The xchg value is parsed with
		/// the data format's decimal separator.
		/// </summary>
		public void FromDisplayString(Entities.ExchangeRate mut, string entityName, string value)
		{
			switch(entityName)
			{
                case "from":
                    mut.From = value;
                    break;
                case "to":
                    mut.To = value;
                    break;
                case "xchg":
					mut.Xchg = (Entities.Decimal) MelriNor.Conversions.StringToDecimal(value, this.Administratie.BusinessLayer.DataFormat.DecimalSeparator);
					break;
				case "id":
					mut.ID = MelriNor.Conversions.StringToInt(value);
					break;
			}
		}

		/// <summary>
		/// Returns true when at least one non-deleted Mutatie has an OriginalValuta equal to the
		/// rate's From or its To. An id with no matching rate returns false.
		/// </summary>
		public bool ExchangeRateInUse(int id)
		{
			bool used = false;

			Entities.ExchangeRate item = _Select(id);

			if(item != null)
			{
				Query qe = new Query();
                ClauseCollection ccol = new ClauseCollection();
                // The Or group matches either currency, and the Deleted clause is added beside it
                // in the outer clause set.
                ccol.ClauseType = ClauseCombinationType.Or;
                ccol.InnerClause.Add(new Clause(ClauseEntity.OriginalValuta, item.From, ClauseMatchType.Equals));
                ccol.InnerClause.Add(new Clause(ClauseEntity.OriginalValuta, item.To, ClauseMatchType.Equals));
                qe.Clauses.InnerClauses.Add(ccol);
                qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
                
                Entities.MutatieCollection mc = Administratie.Mutatie._Select(qe,1);

				if(mc != null && mc.Count >0)
				{
					used = true;
				}

			}
			return used;
		}

        /// <summary>
        /// An insert adds the single new item to the cache. An update or delete clears the whole
        /// cache because the cached object may no longer match the table. A null item skips the
        /// cache step but still reaches base.
        /// </summary>
        internal override void PostUpdate(Entities.ExchangeRate item, Action action)
        {
            if (item != null)
            {
                switch (action)
                {
                    case Action.Insert:
                        AddToCache(item);
                        break;
                    case Action.Delete:
                    case Action.Update:
                        ClearCache();
                        break;
                }
            }
            base.PostUpdate(item, action);
        }

        public void ClearCache()
        {
            if (Cache != null)
                Cache.Clear();    
        }

        public void Import(Entities.ExchangeRate item, bool keepCM)
        {
            _Insert(item, keepCM);
        }

		public void DeleteTable()
		{
			this.DLTable.TruncateTable();
            ClearCache();
		}

        protected override void OnExchangeRateChanged(Action action, Entities.ExchangeRateCollection items)
        {
            base.OnExchangeRateChanged(action, items);
        }

        public void DeleteForCode(string code)
        {
            ClearCache();
            this.DLTable.DeleteForCode(code);
        }

        /// <summary>
        /// The cache is cleared on update before base runs, and again in PostUpdate.
        /// </summary>
        internal override void PreUpdate(Entities.ExchangeRate item, Action action)
        {
            if (action == Action.Update)
            {
                ClearCache();
            }
            base.PreUpdate(item, action);
        }

        /// <summary>
        /// Looks for another non-deleted row with the same From and To. Excluding the item's own ID
        /// lets an existing record be saved again without counting as its own duplicate.
        /// </summary>
        public override bool IsDuplicate(Entities.ExchangeRate item)
        {
            Query qe = new Query();
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.From, item.From, ClauseMatchType.Equals));
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.To, item.To, ClauseMatchType.Equals));
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            qe.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));
            
            if (_SelectID(qe, 1).Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null code returns null. Equal codes return a new rate of 1 that is never stored, so
        /// Select("EUR","EUR") yields 1 without a query. On a cache miss, LoadAll reads the table
        /// and refills the cache. The result is null if the pair is not in the table either.
        /// </summary>
        public Entities.ExchangeRate Select(string from, string to)
        {
            if (from == null) return null;
            if (to == null) return null;
            if (from == to) return new Entities.ExchangeRate(from, to, 1);
            
            Entities.ExchangeRate cached = FindCode(from, to, Cache);
            return cached != null ? cached : LoadAll().FindCode(from, to);
        }

        internal override void AddToCache(Entities.ExchangeRate item)
        {
            if (FindCode(item.From, item.To, Cache) == null)
            {
                Cache.Add(item);
                Cache.Sort();
            }
        }

        /// <summary>
        /// Linear scan that returns the first entry whose From and To are both equal by string
        /// comparison.
        /// </summary>
        protected static Entities.ExchangeRate FindCode(string from, string to, Entities.ExchangeRateCollection items)
        {
            if (from == null) return null;
            if (to == null) return null;

            foreach (Entities.ExchangeRate item in items)
            {
                if (item.From == from && item.To == to) return item;
            }
            return null;
        }

	    internal void Cleanup()
        {
            DLTable.Cleanup();
        }

        /// <summary>
        /// Existing rows for the pair are deleted and the cache is cleared before the new rate is
        /// inserted, so the old rate cannot be served from the cache.
        /// </summary>
        public void SetRate(string from, string to, decimal koers)
        {
            DLTable.Delete(from, to);
            ClearCache();
            Entities.ExchangeRate er = new Entities.ExchangeRate(from, to, koers);
            _Insert(er, false);
        }

        public bool ImportExport(Administratie source, Administratie destination, string msg)
        {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, @"Wisselkoersen " + msg + "...");
            Entities.ExchangeRateCollection exchanges = source.ExchangeRate.LoadAll();
            // LoadAll may have placed these same objects in the source cache, so the cache is
            // cleared before their IDs are zeroed below.
            source.ExchangeRate.ClearCache();
            // An empty source leaves the destination untouched and returns true.
            if (exchanges.Count > 0)
            {
                destination.ExchangeRate.DeleteTable();
                Entities.ExchangeRateCollection toSave = new Entities.ExchangeRateCollection();

                int count = 0;
                foreach (Entities.ExchangeRate inEP in exchanges)
                {
                    // A cancel returns false, and batches already inserted stay in the
                    // destination.
                    if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                    {
                        return false;
                    }
                    inEP.ID = 0;
                    toSave.Add(inEP);
                    // Inserts every 100 items. With 250 rates, two batches of 100 go in here and
                    // the last 50 go in after the loop.
                    if (toSave.Count >= 100)
                    {
                        destination.ExchangeRate._Insert(toSave, true);
                        toSave = new Entities.ExchangeRateCollection();
                    }

                    Administratie.BusinessLayer.SetProgressFeedbackAction(-1, @"Koersen " + (++count).ToString() + @"/" + exchanges.Count);
                }
                if (toSave.Count > 0)
                {
                    destination.ExchangeRate._Insert(toSave, true);
                    toSave = new Entities.ExchangeRateCollection();
                }
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, @"Koersen " + count + @"/" + exchanges.Count);
            }
            return true;
        }
	}
}
