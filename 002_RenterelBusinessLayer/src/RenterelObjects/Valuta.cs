/*
 * Valuta manages currency records stored in a ValutaTable and keeps two in-memory lists. Cache is
 * filled by LoadAll and searched by SmartSelect. Valutas is loaded on demand for list use. Init
 * ensures the EUR record exists (except during import/export) and then loads everything. PreUpdate
 * uppercases the codes before a write, and PostUpdate empties both lists after a write so they are
 * reloaded. ImportExport copies every record from a source administration into a truncated
 * destination table in batches of 100, reporting progress and stopping if a cancel is requested.
 */
using System;
using System.Globalization;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class Valuta : ValutaBase
	{
		/// <summary>
		/// Backing list for Valutas; it is filled when it is empty and emptied by ClearCache.
		/// </summary>
		private CommonTypes.Entities.ValutaCollection _valutas;
		/// <summary>
		/// Holds at most one entry per Code3, kept sorted by AddToCache; SmartSelect searches it
		/// before querying the table.
		/// </summary>
		public CommonTypes.Entities.ValutaCollection Cache = new CommonTypes.Entities.ValutaCollection();
			
		public Valuta(Administratie blRoot, Renterel.DataLayer.Tables.ValutaTable table)
			: base(blRoot, table) { }

		/// <summary>
		/// base.Init runs first. EUR creation is skipped during import/export so the destination
		/// receives only the copied records. LoadAll then fills Cache.
		/// </summary>
		public override void Init()
		{
			base.Init();

			if (!Administratie.ImportExport)
			{
				CreateSystemRecords();
			}

			//Alleen al omdat valutas vaak gebruikt worden laden we ze toch maar in memory
			LoadAll();
		}

		#region general

		/// <summary>
		/// Returns false when only the EUR record exists. Otherwise it returns true when at least
		/// one undeleted record with a non-zero ID exists; the query is limited to 1 row.
		/// </summary>
		public override bool CanImport()
		{
			if (SystemRecordsOnly()) return false;
				
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.NotEqual));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			if (SelectID(q, 1).Count > 0) return true;
			
            return false;
		}

		/// <summary>
		/// Reads at most 2 IDs. The result is true only for exactly one undeleted record that
		/// SmartSelect can find as EUR. A count of 0 or 2 gives false.
		/// </summary>
		public override bool SystemRecordsOnly()
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			int count = SelectID(q, 2).Count;
			if (count == 0) return false;

			if ((SmartSelect("EUR")) != null &&
				count == 1) return true;

			return false;
		}
        
		/// <summary>
		/// Inserts EUR, with sign "€", only when SmartSelect finds it neither in Cache nor in the
		/// table, so repeated Init calls add no duplicates.
		/// </summary>
		public void CreateSystemRecords()
		{
			// Euro toevoegen
			CommonTypes.Entities.Valuta valuta = this.SmartSelect("EUR");
			if (valuta == null)
			{
                valuta = CreateEmptyItem();

                valuta.Code1 = "€";
                valuta.Code3 = "EUR";
                valuta.Deleted = 0;
                valuta.Description = "Euro";
                _Insert(valuta, true);
			}
		}

		/// <summary>
		/// Searches Cache by Code3, then by Code1, then the table for an undeleted record whose
		/// Code1 or Code3 equals code. A row found in the table is returned but not added to Cache.
		/// A null code returns null.
		/// </summary>
		public CommonTypes.Entities.Valuta SmartSelect(string code)
		{
			if (code == null) return null;

			CommonTypes.Entities.Valuta result = Valuta.FindCode3(code, Cache);
			if (result != null) return result;

			result = Valuta.FindCode1(code, Cache);
			if (result != null) return result;

			Query q = new Query();
            ClauseCollection cc = new ClauseCollection();
            cc.ClauseType = ClauseCombinationType.Or;
            cc.InnerClause.Add(new Clause(ClauseEntity.Code1, code, ClauseMatchType.Equals));
            cc.InnerClause.Add(new Clause(ClauseEntity.Code3, code, ClauseMatchType.Equals));
            q.Clauses.InnerClauses.Add(cc);
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			CommonTypes.Entities.ValutaCollection col = Select(q,1);
			if (col.Count == 0) return null;
			return col[0];
		}

		/// <summary>
		/// Selects every undeleted record with an ID other than 0, ordered by Code1, and passes the
		/// result to AddToCache; Code3 values already present are skipped.
		/// </summary>
		public CommonTypes.Entities.ValutaCollection LoadAll()
		{
			Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.NotEqual));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            q.OrderBy.Add(new OrderBy(ClauseEntity.Code1));
            CommonTypes.Entities.ValutaCollection vcoll = Select(q);
			AddToCache(vcoll);

			return vcoll;
		}

		/// <summary>
		/// Runs the same query as LoadAll, but clears and refills the given list and leaves Cache
		/// untouched.
		/// </summary>
		public void LoadAll(CommonTypes.Entities.ValutaCollection col)
		{
			col.Clear();
			Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.NotEqual));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            q.OrderBy.Add(new OrderBy(ClauseEntity.Code1));
            foreach (CommonTypes.Entities.Valuta v in Select(q))
			{
				col.Add(v);
			}
		}

		/// <summary>
		/// Unknown entity names are ignored; "id" is converted with StringToInt.
		/// </summary>
		public void FromDisplayString(CommonTypes.Entities.Valuta mut, string entityName, string value)
		{
			switch (entityName)
			{
				case "code3": mut.Code3 = value; break;
				case "code1": mut.Code1 = value; break;
				case "description": mut.Description = value; break;
				case "id": mut.ID = Conversions.StringToInt(value); break;
			}
		}

		/// <summary>
		/// An unknown id gives false. Otherwise the result is true when at least one undeleted
		/// mutation has OriginalValuta equal to this currency's Code3.
		/// </summary>
		public bool ValutaInUse(int id)
		{
			CommonTypes.Entities.Valuta v = this._Select(id);
			var result = false;
			if (v != null)
			{
                Query q = new Query();
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.OriginalValuta, v.Code3, ClauseMatchType.Equals));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
                var mollen = Administratie.Mutatie._Select(q, 1);
                if (mollen != null && mollen.Count > 0)
				{
					result = true;
				}
			}
			return result;
		}        

		/// <summary>
		/// The conditions combine as (Code1 = X or Code3 = X) and not deleted and ID ≠ item.ID,
		/// where X is the uppercased Code3. For example, a new "usd" clashes with a stored "USD".
		/// </summary>
		public override bool IsDuplicate(CommonTypes.Entities.Valuta item)
		{
			Query q = new Query();
            ClauseCollection cc = new ClauseCollection();
            cc.ClauseType = ClauseCombinationType.Or;
            // Code3 is compared with both codes of the other records; a sign may be shared, as the
            // dollar sign is. The record itself is excluded by its ID.
            cc.InnerClause.Add(new Clause(ClauseEntity.Code1, item.Code3.ToUpper(CultureInfo.InvariantCulture), ClauseMatchType.Equals));
            cc.InnerClause.Add(new Clause(ClauseEntity.Code3, item.Code3.ToUpper(CultureInfo.InvariantCulture), ClauseMatchType.Equals));
            q.Clauses.InnerClauses.Add(cc);
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));

            if (_SelectID(q,1).Count > 0) return true;
			return false;				
		}
            
		/// <summary>
		/// On a delete, the exchange rates for the Code3 are removed first. Both lists are then
		/// cleared for any action with a non-null item; Valutas reloads on its next access, while
		/// Cache refills only through LoadAll or AddToCache.
		/// </summary>
		internal override void PostUpdate(CommonTypes.Entities.Valuta item, CommonTypes.Data.Action action)
		{
            if (item != null)
			{
                if (action == CommonTypes.Data.Action.Delete)
                {
                    Administratie.ExchangeRate.DeleteForCode(item.Code3);
                }				
                ClearCache();
			}
			base.PostUpdate(item, action);
		}

		public void Import(CommonTypes.Entities.Valuta item, bool keepCM)
		{
			_Insert(item, keepCM);
		}

		/// <summary>
		/// The table is truncated and both lists are cleared, so SmartSelect cannot return records
		/// that have been removed.
		/// </summary>
		public void DeleteTable()
		{
			DLTable.TruncateTable();
			ClearCache();
		}
	    #endregion

        #region events
            
		protected override void OnValutaChanged(CommonTypes.Data.Action action, CommonTypes.Entities.ValutaCollection items)
		{            
            base.OnValutaChanged(action, items);
		}
        #endregion

        #region cache
        	/// <summary>
        	/// A currency whose Code3 is already in Cache is skipped; otherwise Cache is re-sorted
        	/// after each addition.
        	/// </summary>
        	internal override void AddToCache(CommonTypes.Entities.Valuta item)
		{
            if (Valuta.FindCode3(item.Code3, Cache) == null)
			{
				Cache.Add(item);
				Cache.Sort();
			}	
		}

		protected static CommonTypes.Entities.Valuta FindCode3(string code, CommonTypes.Entities.ValutaCollection items)
		{
			if (code == null) return null;
			return items.FindCode3(code);
		}
        
		protected static CommonTypes.Entities.Valuta FindCode1(string code, CommonTypes.Entities.ValutaCollection items)
		{
			if (code == null) return null;
			return items.FindCode1(code);
		}
        
		/// <summary>
		/// Codes are uppercased with the invariant culture after base.PreUpdate runs, so Code1 and
		/// Code3 must be non-null.
		/// </summary>
		internal override void PreUpdate(CommonTypes.Entities.Valuta item, CommonTypes.Data.Action action)
		{
			base.PreUpdate(item, action);
			item.Code1 = item.Code1.ToUpper(CultureInfo.InvariantCulture);
			item.Code3 = item.Code3.ToUpper(CultureInfo.InvariantCulture);
		}

        #region valutas die vanuit de list wordne gebruikt
        /// <summary>
        /// Reloads whenever the list is empty, so a ClearCache call triggers a fresh query, and an
        /// empty table is queried again on every access.
        /// </summary>
        public CommonTypes.Entities.ValutaCollection Valutas
        {
            get
            {
                if (_valutas == null)
                {
                    _valutas = new CommonTypes.Entities.ValutaCollection();
                }
                if (_valutas.Count == 0)
                {
                    LoadAll(_valutas);
                }
                return _valutas;
            }
        }
		#endregion

		public void ClearCache()
		{
			if (Cache != null)
				Cache.Clear();
			if (_valutas != null)
				_valutas.Clear();
        }
        #endregion

        #region dataexport

        /// <summary>
        /// Importeer een export-betand
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="msg">Voorvoegsel voor het procesScherm</param>
        /// <returns>false bij Afbreken(Cancelled)</returns>
        public bool ImportExport(Administratie source, Administratie destination, string msg)
		{
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Valuta " + msg + "...");
            // The source list is loaded through LoadAll, which also fills the source Cache; that
            // Cache is then cleared.
            CommonTypes.Entities.ValutaCollection vs = source.Valuta.LoadAll();
            source.Valuta.ClearCache();
			// The destination is truncated only when the source has records, so an empty source
			// leaves the destination unchanged.
			if (vs.Count > 0)
			{
				destination.Valuta.DeleteTable();
				CommonTypes.Entities.ValutaCollection vc;
				vc = new CommonTypes.Entities.ValutaCollection();
				int i = 0;
				foreach (CommonTypes.Entities.Valuta v in vs)
				{
                    // Cancel is checked once per record. Returning false leaves any batches
                    // already inserted in the destination.
                    if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                    {
                        return false;
                    }

					v.ID = 0;//Autonumber is sinds Keep-Id's dit nodig
					vc.Add(v);
					// Records are flushed in groups of 100: 250 records go in as 100 and 100 here,
					// and the remaining 50 are inserted after the loop.
					if (vc.Count >= 100)
					{
						destination.Valuta._Insert(vc, true);
						vc = new CommonTypes.Entities.ValutaCollection();
					}
                    Administratie.BusinessLayer.SetProgressFeedbackAction(
                        -1,
                        "Valuta's " + (++i).ToString(CultureInfo.InvariantCulture) +
                        "/" + vs.Count.ToString(CultureInfo.InvariantCulture));
				}
				// Inserts the last partial batch that did not reach 100.
				if (vc.Count > 0)
				{
					destination.Valuta._Insert(vc, true);
					vc = new CommonTypes.Entities.ValutaCollection();
				}
                Administratie.BusinessLayer.SetProgressFeedbackAction(
                    -1,
                    "Valuta's " + i.ToString(CultureInfo.InvariantCulture) +
                    "/" + vs.Count.ToString(CultureInfo.InvariantCulture));
            }
            return true;
        }
        #endregion
	}
}
