/*
 * Manages the fiscal-year records of an administration on top of BoekjaarBase: it looks them up by
 * year, active flag or ID, creates and updates them, and reads and writes per-year sequence
 * numbers through DLTable. Two in-memory lists are kept: Cache, sorted by Jaar for FindJaar, and
 * the lazily loaded Boekjaren list ordered by ID. ClearCache empties both after updates, change
 * events, sequence-number writes and truncation, so the next read reloads from the table. Creating
 * a year can copy numbering from a source year, remove that year's mutations and build an opening
 * balance through Administratie.Mutatie.
 */
using System;
using System.Globalization;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor;
using MelriNor.Data;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using DateTime = System.DateTime;

namespace Renterel.BusinessLayer.RenterelObjects
{
	public class Boekjaar : BoekjaarBase
	{
		/// <summary>
		/// Raised by SetActiefBoekjaar only after the database flag and the loaded list have both
		/// been updated.
		/// </summary>
		public delegate void ActiveBoekjaarChangedHandler(CommonTypes.Entities.Boekjaar bj);
		public event ActiveBoekjaarChangedHandler ActiveBoekjaarChanged;

		/// <summary>
		/// Backing list for Boekjaren, filled in ID order by LoadAll(col) and emptied by
		/// ClearCache.
		/// </summary>
		protected CommonTypes.Entities.BoekjaarCollection _boekjaren;

		/// <summary>
		/// Kept in ascending Jaar order without duplicate years by AddToCache; FindJaar's binary
		/// search depends on that order.
		/// </summary>
		public CommonTypes.Entities.BoekjaarCollection Cache = new CommonTypes.Entities.BoekjaarCollection();

        /// <summary>
        /// Reloads whenever the list is empty, so after ClearCache the next access queries the
        /// table again; with no stored years every access queries.
        /// </summary>
        public CommonTypes.Entities.BoekjaarCollection Boekjaren
		{
			get
			{
				if(_boekjaren == null)
					_boekjaren = new BoekjaarCollection();

				if(_boekjaren.Count == 0)
					LoadAll(_boekjaren);

				return _boekjaren;
			}
		}

		public Boekjaar(Administratie blRoot, BoekjaarTable table) : base(blRoot, table) { }

		/// <summary>
		/// Returns false when the base reports system records only; otherwise any one non-deleted
		/// row with a positive ID is enough, so the query is limited to one result.
		/// </summary>
		public override bool CanImport()
		{
			if(SystemRecordsOnly())
				return false;

			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			if(_SelectID(q, 1).Count > 0)
				return true;

			return false;
		}

		internal void SetActief(int id)
		{
			// Clearing comes first so that the following set for the given id is not undone by it.
			DLTable.ClearActief();
			DLTable.SetActief(id);
		}

		/// <summary>
		/// If several rows are flagged active, the descending Jaar order with a limit of one
		/// returns the latest year.
		/// </summary>
		public CommonTypes.Entities.Boekjaar SelectActief()
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Actief, 1, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.Jaar, Direction.Descending));
			CommonTypes.Entities.BoekjaarCollection col = Select(q, 1);
			if(col.Count > 0)
				return col[0];
			else
				return null;
		}

        /// <summary>
        /// Unlike LoadAll(col), orders by Jaar and returns a new collection; every loaded year is
        /// also merged into Cache.
        /// </summary>
        public CommonTypes.Entities.BoekjaarCollection LoadAll()
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.Jaar));
            CommonTypes.Entities.BoekjaarCollection col = Select(q);
            AddToCache(col);
            return col;
		}

		/// <summary>
		/// Field names are matched in lower case and unknown names are ignored; a date that fails
		/// to parse with the business layer's date format leaves the existing date unchanged.
		/// </summary>
		public void FromDisplayString(CommonTypes.Entities.Boekjaar mut, string entityName, string value)
		{
			switch(entityName)
			{
				case "jaar": mut.Jaar = Conversions.StringToInt(value); break;
				case "actief": mut.Actief = Conversions.StringToBool(value); break;
				case "description": mut.Description = value; break;
				case "startdatum":
					DateTime? dt = Conversions.StringToDate(value, Administratie.BusinessLayer.DataFormat.DateFormat);
					if(dt != null)
						mut.StartDatum = new Date(dt.Value);
					break;
				case "einddatum":
					dt = Conversions.StringToDate(value, Administratie.BusinessLayer.DataFormat.DateFormat);
					if(dt != null)
						mut.EindDatum = new Date(dt.Value);
					break;
				default: break;
			}
		}

		/// <summary>
		/// Matches another non-deleted row with the same Jaar; because the item's own ID is
		/// excluded, a new item (ID 0) matches any stored row for that year.
		/// </summary>
		public override bool IsDuplicate(CommonTypes.Entities.Boekjaar item)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, item.Jaar, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, item.ID, ClauseMatchType.NotEqual));
			if(SelectID(q, 1).Count > 0)
				return true;

			return false;
		}

		/// <summary>
		/// Resolves the record's Jaar first, because mutations are matched by year number rather
		/// than by record ID; one non-deleted mutation is enough.
		/// </summary>
		public bool InUse(int id)
		{
			CommonTypes.Entities.Boekjaar bj = _Select(id);
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, bj.Jaar, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			if(Administratie.Mutatie._Select(q, 1).Count == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Tries the Jaar-sorted Cache first and falls back to a single-row query for a non-deleted
		/// record.
		/// </summary>
		public CommonTypes.Entities.Boekjaar SelectJaar(int jaar)
		{
            CommonTypes.Entities.Boekjaar bj = FindJaar(jaar, Cache);
			if(bj != null)
				return bj;

			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, jaar, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            CommonTypes.Entities.BoekjaarCollection col = Select(q, 1);
            if (col.Count > 0)
				return col[0];
			else
				return null;
		}

        /// <summary>
        /// Years found in Cache are added first, in input order, and the rest are fetched with one
        /// list query; years with no record are simply absent from the result.
        /// </summary>
        public CommonTypes.Entities.BoekjaarCollection SelectJaar(IntCollection jaren)
		{
            CommonTypes.Entities.BoekjaarCollection col = new CommonTypes.Entities.BoekjaarCollection();
			IntCollection jar = new IntCollection();
			foreach(int jr in jaren)
			{
				CommonTypes.Entities.Boekjaar bj = FindJaar(jr, Cache);
				if(bj != null)
					col.Add(bj);
				else
					jar.Add(jr);
			}

			if(jar.Count > 0)
			{
				Query q = new Query();
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Jaar, jar, ClauseMatchType.ListMatchOrNull));
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
                CommonTypes.Entities.BoekjaarCollection jaarCol = Select(q);
                foreach (CommonTypes.Entities.Boekjaar j in jaarCol)
                    col.Add(j);
            }

            return col;
		}

		/// <summary>
		/// Narrows [lo, hi) by halving until fewer than five items remain, then scans linearly.
		/// Example with years 2015–2024 and jaar 2023: pivot 5 (2020) sets lo=5, pivot 7 (2022)
		/// sets lo=7, and the scan of 7..9 finds 2023 at index 8. Year 0 always returns null.
		/// </summary>
		protected static CommonTypes.Entities.Boekjaar FindJaar(int jaar, BoekjaarCollection items)
		{
			if(jaar == 0)
				return null;

			int lo = 0;
			int hi = items.Count;

			while(hi - lo >= 5)
			{
				int pivot = (lo + hi) / 2;
                if (items[pivot].Jaar == jaar)
                    return items[pivot];
                else if(items[pivot].Jaar >= jaar)
					hi = pivot;
				else
					lo = pivot;
			}

			for(int i = lo; i < hi; i++)
                if (items[i].Jaar == jaar)
                    return items[i];

			return null;
		}

		/// <summary>
		/// Builds a calendar-year record running from 1 January to 31 December that is not active.
		/// If a date cannot be built for the year, the error is logged when a business layer
		/// exists, and the 1900-01-01 start is kept.
		/// </summary>
		public CommonTypes.Entities.Boekjaar CreateBoekjaar(int jaar)
		{
			CommonTypes.Entities.Boekjaar item = new CommonTypes.Entities.Boekjaar();
			item.Jaar = jaar;
			item.Description = "Boekjaar " + jaar.ToString(CultureInfo.InvariantCulture);
			Date bjStart = new Date(1900, 1, 1);

            try
			{
                bjStart = new Date(jaar, 1, 1);
				item.StartDatum = new Date(jaar, 1, 1);
				item.EindDatum = new Date(jaar, 12, 31);
			}
			catch(Exception e)
			{
                if (Administratie != null && Administratie.BusinessLayer != null)
                    Administratie.BusinessLayer.WriteErrorLog(e);
			}
			item.Actief = false;
			// Source year 0 and all flags false: no mutations are removed and no opening balance
			// is made.
			CreateBoekjaar(item, 0, bjStart, false, false, false);

			return item;
		}

		/// <summary>
		/// Acts only on unsaved items (ID 0). A new year is inserted with the invoice, order and
		/// bon numbers of the source year when that year exists. An existing year of the same Jaar
		/// only gets its description and dates updated.
		/// </summary>
		public void CreateBoekjaar(CommonTypes.Entities.Boekjaar bj, int openingsBalansBronJaar, Date openingsBalansStartDatum, bool verwijderMuts, bool vervangOB, bool maakOB)
		{
			if(bj.ID == 0)
			{
				if(!IsDuplicate(bj))
				{
					CommonTypes.Entities.Boekjaar bronBoekjaar = SelectJaar(openingsBalansBronJaar);
					if(bronBoekjaar != null)
					{
						bj.FactuurNummer = bronBoekjaar.FactuurNummer;
						bj.OrderNummer = bronBoekjaar.OrderNummer;
						bj.BonNummer = bronBoekjaar.BonNummer;
					}
					Insert(bj);
				}
				else
				{
					CommonTypes.Entities.Boekjaar dbBoekjaar = SelectJaar(bj.Jaar);
					if(dbBoekjaar != null)
					{
						dbBoekjaar.Description = bj.Description;
						dbBoekjaar.StartDatum = bj.StartDatum;
						dbBoekjaar.EindDatum = bj.EindDatum;
						Update(dbBoekjaar);
					}
				}

				if(verwijderMuts)
					Administratie.Mutatie.VerwijderBoekjaar(bj.Jaar, DeletedBy.System);

				// The opening balance needs both a positive source year and maakOB; vervangOB is
				// passed on unchanged.
				if(openingsBalansBronJaar > 0 && maakOB)
					Administratie.Mutatie.InsertOpeningsbalans(bj.Jaar, openingsBalansBronJaar, openingsBalansStartDatum, vervangOB);
			}
		}

		/// <summary>
		/// Rebuilds each year's opening balance from the year before it. For example, bron 2020 and
		/// eind 2022 rebuild 2021 from 2020 and 2022 from 2021, each starting at the stored start
		/// date or 1 January. Internal events stay disabled for the whole loop.
		/// </summary>
		public void OpeningsbalansBijwerken(int bronBoekjaar, int eindBoekjaar)
		{
			Administratie.DisableInternalEvents = true;
			for(int jaar = bronBoekjaar; jaar < eindBoekjaar; jaar++)
			{
				CommonTypes.Entities.Boekjaar bj = FindJaar(jaar + 1, Boekjaren);
				Date start;
				if(bj != null)
					start = bj.StartDatum;
				else
					start = new Date(jaar + 1, 1, 1);
				Administratie.Mutatie.InsertOpeningsbalans(jaar + 1, jaar, start, true);
			}
			Administratie.DisableInternalEvents = false;
		}

		public void SetContantbonVolgNr(int boekjaar, int nummer)
		{
			// The cache is cleared because cached records carry these numbers and would otherwise
			// serve stale values.
			DLTable.SetContantbonVolgNr(boekjaar, nummer);
			ClearCache();
		}

		public void SetContantbonVolgNr(int nummer)
		{
			DLTable.SetContantbonVolgNr(nummer);
		}

		public int GetContantbonVolgNr(int boekjaar)
		{
			return DLTable.GetContantbonVolgNr(boekjaar);
		}

		public void SetFactuurVolgNr(int boekjaar, int nummer)
		{
			DLTable.SetFactuurVolgNr(boekjaar, nummer);
			ClearCache();
		}

		public void SetFactuurVolgNr(int nummer)
		{
			DLTable.SetFactuurVolgNr(nummer);
		}

		public int GetFactuurVolgNr(int boekjaar)
		{
			return DLTable.GetFactuurVolgNr(boekjaar);
		}

		public void SetOrderVolgNr(int boekjaar, int nummer)
		{
			DLTable.SetOrderVolgNr(boekjaar, nummer);
			ClearCache();
		}

		public void SetOrderVolgNr(int nummer)
		{
			DLTable.SetOrderVolgNr(nummer);
		}

		public int GetOrderVolgNr(int boekjaar)
		{
			return DLTable.GetOrderVolgNr(boekjaar);
		}

		/// <summary>
		/// Skips a year that is already cached, otherwise inserts before the first later year, or
		/// appends, keeping Cache sorted for FindJaar.
		/// </summary>
		internal override void AddToCache(CommonTypes.Entities.Boekjaar item)
		{
            if (FindJaar(item.Jaar, Cache) == null)
            {
                for (int i = 0; i < Cache.Count; i++)
                {
                    if (Cache[i].Jaar > item.Jaar)
                    {
                        Cache.Insert(i, item);
                        return;
                    }
                }

                Cache.Add(item);
            }
		}

		public void ClearCache()
		{
            if (Cache != null)
                Cache.Clear();

            if(_boekjaren != null)
                _boekjaren.Clear();
		}

		/// <summary>
		/// Clears the target first and fills it in ID order; the loaded records are then also
		/// merged into the Jaar-sorted Cache.
		/// </summary>
		public void LoadAll(CommonTypes.Entities.BoekjaarCollection col)
		{
			col.Clear();
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.ID));
            CommonTypes.Entities.BoekjaarCollection jaarCol = Select(q);
            foreach (CommonTypes.Entities.Boekjaar j in jaarCol)
                col.Add(j);
			AddToCache(jaarCol);
		}

		internal override void PostUpdate(CommonTypes.Entities.Boekjaar item, CommonTypes.Data.Action action)
		{
			ClearCache();
            base.PostUpdate(item, action);
		}

		public CommonTypes.Entities.Boekjaar ActiefBoekjaar
		{
			get
			{
				// Returns the first flagged record in ID order, or null when none is flagged.
				foreach(CommonTypes.Entities.Boekjaar item in Boekjaren)
					if(item.Actief)
						return item;
				return null;
			}
		}

		public bool IsLatest
		{
			// True only when the record with the highest ID in the loaded list is the active one.
			get { return Boekjaren.Count > 0 && Boekjaren[Boekjaren.Count - 1].Actief; }
		}

		public void SetActiefBoekjaar(CommonTypes.Entities.Boekjaar b)
		{
			// the actual actief boekjaar is set in the database in the SetActief routine !
			if(b != null)
			{
                // In-memory flags are cleared even when b has no ID; in that case nothing is
                // written and no event is raised.
                foreach (CommonTypes.Entities.Boekjaar it in Boekjaren)
                    it.Actief = false;

				if(b.ID > 0)
				{
					SetActief(b.ID);
					foreach(CommonTypes.Entities.Boekjaar item in Boekjaren)
						if(item.ID == b.ID)
							item.Actief = true;

					if(b != null)
						OnActiveBoekjaarChanged(b);
				}
			}
		}

		protected virtual void OnActiveBoekjaarChanged(CommonTypes.Entities.Boekjaar bj)
		{
			if(ActiveBoekjaarChanged != null)
				ActiveBoekjaarChanged(bj);
		}

		protected override void OnBoekjaarChanged(CommonTypes.Data.Action action, BoekjaarCollection items)
		{
			ClearCache();
			base.OnBoekjaarChanged(action, items);
		}

		/// <summary>
		/// The year's mutations are removed before the year record itself, both marked as deleted
		/// by the user.
		/// </summary>
		public void VerwijderBJEnMutaties(int id)
		{
			CommonTypes.Entities.Boekjaar bj = Select(id);
			if(bj != null)
			{
				Administratie.Mutatie.VerwijderBoekjaar(bj.Jaar, DeletedBy.User);
				Delete(id, DeletedBy.User);
			}
		}

		/// <summary>
		/// Destination records for the listed years are deleted first, then the matching source
		/// records are inserted with ID reset to 0 so the destination assigns new IDs. Inserts go
		/// in batches of 100. A cancel request returns false after earlier batches are already
		/// stored. Nothing happens, and true is returned, when either list is empty.
		/// </summary>
		public bool ImportExport(Administratie source, Administratie destination, string msg, IntCollection jaren)
		{
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Boekjareen " + msg + "...");
			BoekjaarCollection src_col = source.Boekjaar.LoadAll();
			if(src_col.Count > 0 && jaren.Count > 0)
			{
				foreach(int jaar in jaren)
				{
					CommonTypes.Entities.Boekjaar b = destination.Boekjaar.SelectJaar(jaar);
					if(b != null)
						destination.Boekjaar.Delete(b.ID, DeletedBy.System);
				}
				BoekjaarCollection col = new BoekjaarCollection();
				int cnt = 0;
				foreach(CommonTypes.Entities.Boekjaar b in src_col)
				{
					if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
						return false;

					// The ID is reset on every source record, including those not selected for
					// copying.
					b.ID = 0;
                    if (jaren.Contains(b.Jaar))
                        col.Add(b);
                    if (col.Count >= 100)
					{
						destination.Boekjaar.Insert(col, true);
						col = new BoekjaarCollection();
					}
					// The counter runs over all source records, not only the selected years.
					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Boekjaren " + (++cnt).ToString(CultureInfo.InvariantCulture) + "/" + src_col.Count.ToString(CultureInfo.InvariantCulture));
				}
				if(col.Count > 0)
				{
					destination.Boekjaar.Insert(col, true);
					col = new BoekjaarCollection();
				}
				Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Boekjaren " + cnt.ToString(CultureInfo.InvariantCulture) + "/" + src_col.Count.ToString(CultureInfo.InvariantCulture));
			}

			return true;
		}

		public void DeleteTable()
		{
			// The cache is cleared after truncation so no removed year can still be found in
			// memory.
			DLTable.TruncateTable();
			ClearCache();
		}
    }
}
