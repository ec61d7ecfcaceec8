/*
 * Runs integrity checks and bulk imports for bookkeeping mutations (mutaties), mostly one booking
 * year at a time. The check methods build Query objects that always exclude opening-balance rows,
 * select through _Select, and return the offending mutations, account codes or per-year results.
 * Imports come in three forms: from an XML document, from a MutatieCollection in a chosen merge
 * mode, and from another Administratie's year. Each writes in batches, polls the progress-feedback
 * cancel flag, and keeps parent/child links by inserting a parent before its children and then
 * giving the children its database ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renterel.DataLayer;
using Renterel.DataLayer.Tables;
using MelriNor.Data;
using MelriNor.Xml;

using Conversions = MelriNor.Conversions;

using CommonTypes;
using CommonMutatieType = CommonTypes.MutatieType;
using CommonTypes.Data;
using CommonTypes.Clauses;
using CommonTypes.Entities;

using MutatieEntity = CommonTypes.Entities.Mutatie;
using BoekjaarEntity = CommonTypes.Entities.Boekjaar;


using Renterel.BusinessLayer.RenterelObjects;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/**
	 * A Mutatie object links the data in the relational database and the used data types
	 */
	public partial class Mutatie : MutatieBase
	{
		/// <summary>
		/// Finds invoices in the given year that book on the sales or purchase split account and
		/// whose FactuurSplitsing children, looked up by ParentID, are missing or do not add up to
		/// the invoice amount.
		/// </summary>
		public MutatieCollection CheckTussenSaldo(int boekjaar)
		{
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Check saldo factuur splitsingskaart voor boekjaar "+boekjaar.ToString());
			///----
			MutatieCollection coll = new MutatieCollection();
			// Only the first account of each split type is compared against RekNr and TgrNr below.
			CommonTypes.Entities.Rekeningkaart tbk = Administratie.Rekeningschema.GetFirstType(RekeningkaartType.VerkoopSplitsing);
			CommonTypes.Entities.Rekeningkaart tbl = Administratie.Rekeningschema.GetFirstType(RekeningkaartType.InkoopSplitsing);
			///--------
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)CommonMutatieType.Factuur, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			// A mutation is collected when either its account or its contra account is one of the
			// two split accounts.
			MutatieCollection mc = this._Select(q, 99999);
			MutatieCollection rols = new MutatieCollection();
			if (mc.Count > 0)
			{
				foreach (MutatieEntity m in mc)
				{
					if (m.RekNr == tbk.Code || m.RekNr == tbl.Code)
					{
						rols.Add(m);
					}

					if (m.TgrNr == tbk.Code || m.TgrNr == tbl.Code)
					{
						rols.Add(m);
					}

				}
			}
			///----
			if (rols.Count > 0)
			{
				// tbks is filled with both split codes but nothing below reads it.
				LongCollection tbks = new LongCollection();
				tbks.Add(tbk.Code.Value);
				tbks.Add(tbl.Code.Value);
				foreach (MutatieEntity m in rols)
				{
					Query q1 = new Query();
					q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)CommonMutatieType.FactuurSplitsing, ClauseMatchType.Equals));
					q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
					q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
					q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, m.ID, ClauseMatchType.Equals));
					// The 99999 passed to _Select here and above matches the progress feedback
					// value; the split children are fetched separately for each collected invoice.
					MutatieCollection mc1 = this._Select(q1, 99999);
					if (mc1.Count > 0)
					{
						// Example: invoice Bedrag 121 with split children whose Saldo is 100 is
						// reported; an invoice with no split children at all is reported as well.
						if (mc1.Saldo != m.Bedrag)
						{
							coll.Add(m);
						}
					}
					else
					{
						coll.Add(m);
					}

				}
			}
			return coll;
		}

		/// <summary>
		/// Runs the per-year missing-invoice check for every loaded booking year and keeps only the
		/// years that have hits, pairing each year with its offending mutations.
		/// </summary>
		public List<FactuurCheckData> CheckOntbrekendeFactuur()
		{
			List<FactuurCheckData> fcdl = new List<FactuurCheckData>();
			///-----
			foreach (BoekjaarEntity boekjaar in Administratie.Boekjaar.LoadAll())
			{
				MutatieCollection mc = CheckOntbrekendeFactuur(boekjaar.Jaar);
				if (mc.Count > 0)
				{
					FactuurCheckData fcd = new FactuurCheckData();
					fcd.boekjaar = boekjaar.Jaar;
					fcd.fouten = mc;
					fcdl.Add(fcd);
				}
			}
			return fcdl;
		}

		/// <summary>
		/// Reports payments in the year whose BoekNr matches no invoice BoekNr in that year.
		/// Example: payment with BoekNr 42 and no invoice numbered 42 is returned.
		/// </summary>
		protected MutatieCollection CheckOntbrekendeFactuur(int boekjaar)
		{
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Check ontbrekende facturen voor boekjaar "+boekjaar.ToString());
			MutatieCollection coll = new MutatieCollection();
			///-----
			Query q1 = new Query();
			q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
			q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)CommonMutatieType.Betaling, ClauseMatchType.Equals));
			///-
			MutatieCollection left = this._Select(q1);
			///-------------
			Query q2 = new Query();
			q2.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
			q2.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			q2.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)CommonMutatieType.Factuur, ClauseMatchType.Equals));
			///-
			IntCollection right = this._Select(q2).Boeknummers;
			///-------------
			foreach (MutatieEntity m in left)
			{
				if (m.Type == CommonMutatieType.Betaling &&
				    right.Contains(m.BoekNr) == false)
				{
					coll.Add(m);
				}
			}
			return coll;
		}
		/**
		 * Check splitsing factuur boekingen
		 */
		public MutatieCollection CheckFactuurSplitsing()
		{
			// Selects every non-opening-balance mutation on a split account or split contra
			// account across all years, for review rather than filtering to errors.
			Query q = new Query();
			//-----
			ClauseCollection or_clause = new ClauseCollection();
			// This builds (account is a reverse-charge account) OR (contra account is one). Each ClauseCollection is one AND group
			// inside the OR.
			ClauseCollection cr_clause = new ClauseCollection();
			ClauseCollection inner_or = new ClauseCollection();
			//-----
			inner_or.ClauseType = ClauseCombinationType.Or;
			// Both split account types are passed as one comma-separated list of their integer
			// values and matched with ListMatch.
			StringCollection splitsing = new StringCollection(((int)RekeningkaartType.VerkoopSplitsing).ToString() + "," + ((int)RekeningkaartType.InkoopSplitsing).ToString());
			or_clause.InnerClause.Add(new Clause(ClauseEntity.TgrType, splitsing, ClauseMatchType.ListMatch));
			cr_clause.InnerClause.Add(new Clause(ClauseEntity.RekType, splitsing, ClauseMatchType.ListMatch));
			inner_or.InnerClauses.Add(cr_clause);
			inner_or.InnerClauses.Add(or_clause);
			///---------
			q.Clauses.InnerClauses.Add(inner_or);
			///---------
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
			///---------
			q.OrderBy.Add(new OrderBy(ClauseEntity.Boekjaar));
			// Sorting by year, then date, then ID gives a stable order when several mutations
			// share a date.
			q.OrderBy.Add(new OrderBy(ClauseEntity.Datum));
			q.OrderBy.Add(new OrderBy(ClauseEntity.ID));
			///---------
			return this._Select(q, 99999);
		}
		/**
		 * Btw codes 0 toegekend controle
		 */
		public MutatieCollection CheckBTWCodes()
		{
			// Concatenates the per-year BTW results for every loaded booking year into a single
			// collection.
			MutatieCollection coll = new MutatieCollection();
			foreach (BoekjaarEntity boekjaar in Administratie.Boekjaar.LoadAll())
			{
				MutatieCollection mc = CheckBTWCodes(boekjaar.Jaar);
				coll.Add(mc);
			}
			return coll;
		}
		/**
		 * Btw codes 0 toegekend controle
		 */
		public MutatieCollection CheckBTWCodes(int boekjaar)
		{
			// A mutation is reported when both its account and its contra account carry a nonzero
			// BTW code.
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Controleer BTW codes voor boekjaar "+boekjaar.ToString());
			///----
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			///----
			MutatieCollection mclist = _Select(q);
			///----
			MutatieCollection mcerr = new MutatieCollection();
			foreach (MutatieEntity mc in mclist)
			{
				// Rek and Tgr are loaded from the account schema only when not already set, and
				// are stored on the entity for later use.
				if (mc.Rek == null)
				{
					mc.Rek = Administratie.Rekeningschema.Select(mc.RekNr);
				}
				if (mc.Tgr == null)
				{
					mc.Tgr = Administratie.Rekeningschema.Select(mc.TgrNr);
				}
				///---
				if (mc.Rek != null && mc.Tgr != null && mc.Rek.BTWCode.Value != 0 && mc.Tgr.BTWCode.Value != 0)
				{
					mcerr.Add(mc);
				}
			}
			return mcerr;
		}

		/// <summary>
		/// Collects the account codes that mutations reference as account or contra account but
		/// that the data layer reports as missing, merged into one collection.
		/// </summary>
		public UniqueLongCollection CheckOntbrekendeRekKaart()
		{
			UniqueLongCollection iccs = new UniqueLongCollection();
			///----
			List<MutatieRekCheck> mrc1 = DLTable.GetMissingRek();
			List<MutatieRekCheck> mrc2 = DLTable.GetMissingTgr();

			foreach (MutatieRekCheck mrc1e in mrc1)
			{
				iccs.Add(mrc1e.RekCode.Value);
			}
			foreach (MutatieRekCheck mrc2e in mrc2)
			{
				iccs.Add(mrc2e.RekCode.Value);
			}
			return iccs;
		}

		/// <summary>
		/// Returns the data layer's duplicate report unchanged.
		/// </summary>
		public List<MutatieRekCheck> CheckDubbele()
		{
			return DLTable.GetDoubles();
		}
		/**
		 * Mutaties XML import
		 */
		public Boolean ImportXml(Document doc, int boekjaar)
		{
			// Reads mutations from the XML root, links parents and children, then inserts them
			// into the given year as new records.
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Mutaties XML import...");
			///----
			MutatieCollection mutaties = new MutatieCollection();
			mutaties.FromXml(doc.Root);
			mutaties.BuildHierarchy();
			///----
			foreach (MutatieEntity m in mutaties)
			{
				// IDs are reset to 0 so each imported row is inserted as a new record rather than
				// matched to an existing ID.
				m.ID = 0;
				m.Boekjaar = boekjaar;
			}
			///----
			int rec_count = 0;
			// Internal events stay switched off for the whole insert and are switched back on both
			// on cancel and on normal completion.
			Administratie.DisableInternalEvents = true;
			MutatieCollection mc = new MutatieCollection();
			foreach (MutatieEntity mh in mutaties)
			{
				if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{
					Administratie.DisableInternalEvents = false;
					return false;
				}
				mc.Add(mh);
				// Batches flush at 101 entries. Example: 250 top-level mutations give two flushes
				// of 101 during the loop and a final flush of 48 after it.
				if (mc.Count > 100)
				{
					InsertHierarchical(mc);
					mc = new MutatieCollection();
					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties "+(rec_count + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)+"/"+mutaties.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
				rec_count++;
			}
			if (mc.Count > 0)
			{
				InsertHierarchical(mc);
				Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties "+rec_count.ToString(System.Globalization.CultureInfo.InvariantCulture)+"/"+mutaties.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			Administratie.DisableInternalEvents = false;
			///----
			return (new TransactionResult(true).Success);
		}

		/// <summary>
		/// Inserts one level, then recurses into each mutation's children after pointing their
		/// ParentID at the parent's ID as read after Insert, so a parent always goes in before its
		/// children.
		/// </summary>
		private void InsertHierarchical(MutatieCollection mc)
		{
			Insert(mc);
			foreach(MutatieEntity m in mc)
			{
				if (m.Children.Count > 0)
				{
					foreach (MutatieEntity mh in m.Children)
					{
						mh.ID = 0;
						mh.ParentID = m.ID;
					}
					InsertHierarchical((MutatieCollection)m.Children);
				}
			}
		}
		/**
		 * Mutaties importeren
		 */
		public Boolean Import(MutatieCollection mutaties, MergeMode mergeMode)
		{
			// Writes the mutations with BulkInsert on, then creates booking years and runs the
			// per-year post-processing, returning false as soon as a cancel is requested.
			if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
			{return false;}
			this.ImportCount = 0;
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Mutaties schrijven... " + this.ImportCount.ToString());
			this.BulkInsert = true;
			///-----
			bool result = this._Import(mutaties,mergeMode);
			this.BulkInsert = false;
			Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties schrijven... " + this.ImportCount.ToString());
			if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
			{return false;}
			// Booking years are created before PostImport, which works per year on the years found
			// in the imported collection.
			this.CreateBoekjaren();
			if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
			{return false;}
			if(this.PostImport(mutaties.Boekjaren) == false)
			{return false;}
			return result;
		}

		/// <summary>
		/// For each imported year rebuilds the hierarchy and updates invoice mutations, then resets
		/// BTW codes once and refreshes the invoices' posted status; a cancel between steps stops
		/// with false.
		/// </summary>
		protected bool PostImport(IntCollection boekjaren)
		{
			foreach (int boekjaar in boekjaren)
			{
				this.RebuildMutatieHierarchy(boekjaar);
				if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{
					return false;
				}
				this.FullUpdateFactuurMutaties(boekjaar);
				if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{
					return false;
				}
			}

			this.ResetBTWCodes();
			if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
			{
				return false;
			}
			this.Administratie.Facturen.UpdateDoorgeboektStatus();
			return true;
		}

		/// <summary>
		/// Walks the collection depth first. Outside Replace mode a mutation with a Guid is looked
		/// up first: if found it is updated in Merge mode and skipped otherwise; if not found it is
		/// queued for insert.
		/// </summary>
		protected bool _Import(MutatieCollection mutaties, MergeMode mergeMode)
		{
			MutatieCollection bulk = new MutatieCollection();
			///---------
			foreach(MutatieEntity m in mutaties)
			{
				if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{return false;}
				MutatieEntity e = null;
				if(mergeMode != MergeMode.Replace && !string.IsNullOrEmpty(m.Guid))
				{
					e = this.Select(m.Guid);
				}
				if(e == null)
				{
					// The parent's ID in this database is found through the parent's Guid, so the
					// parent must already be stored; otherwise ParentID stays 0.
					m.ParentID = 0;
					if(m.Parent != null)
					{
						MutatieEntity p = this.Select(((MutatieEntity)m.Parent).Guid);
						if(p != null)
						{
							m.ParentID = p.ID;
						}
					}
					bulk.Add(m);
				}
				else if(mergeMode == MergeMode.Merge)
				{
					m.ID = e.ID;
					this._Update(m, true);
				}
				this.ImportCount++;
				if (this.ImportCount % 100 == 0)
				{
					this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties schrijven... " + this.ImportCount.ToString());
				}
				// Queued inserts flush once the batch passes 25 entries.
				if (bulk.Count > 25)
				{
					this._Insert(bulk, true);
					bulk = new MutatieCollection();
				}
				// The pending batch is written before descending so that this mutation exists in
				// the database when its children look up their parent by Guid.
				if (m.Children.Count > 0)
				{
					this._Insert(bulk, true);
					bulk = new MutatieCollection();
					if(this._Import((MutatieCollection)m.Children,mergeMode) == false)
					{return false;}
				}
			}
			if (bulk.Count > 0)
			{
				this._Insert(bulk, true);
			}
			return true;
		}

		/// <summary>
		/// Returns the first non-opening-balance mutation with this Guid, or null when none
		/// matches.
		/// </summary>
		public MutatieEntity Select(string guid)
		{
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Guid, guid, ClauseMatchType.Equals));
			MutatieCollection ml = this.Select(q, 1);
			if (ml.Count == 0)
			{
				return null;
			}
			return ml[0];
		}

		/// <summary>
		/// Imports the whole booking year, with no date bounds.
		/// </summary>
		public bool ImportMutaties(Administratie source, int boekjaar, MergeMode mergeMode)
		{
			return ImportMutaties(source, boekjaar, null, null, mergeMode);
		}
		
		public bool ImportMutaties(Administratie source, int boekjaar, Date start, Date end, MergeMode mergeMode)
		{
			// Replace mode first deletes the whole target year, so every source row is then
			// inserted fresh.
			if(mergeMode == MergeMode.Replace)
			{DeleteFullBoekjaar(boekjaar);}
			///----
			Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Mutaties importeren, boekjaar "+boekjaar.ToString()+"...");
			///----
			Query q1 = new Query();
			q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
			q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			// Optional date bounds are inclusive and compared as XML date strings.
			if(start != null)
			{
				q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Datum, Conversions.ToXmlDate(start.Value), ClauseMatchType.GreaterThanOrEqual));
			}
			if(end != null)
			{
				q1.Clauses.InnerClause.Add(new Clause(ClauseEntity.Datum, Conversions.ToXmlDate(end.Value), ClauseMatchType.LessThanOrEqual));
			}
			HierarchicalBaseEntityCollection id_list = source.Mutatie._SelectID(q1, 999999);
			///---
			IntCollection ml = new IntCollection();
			MutatieCollection mc = new MutatieCollection();
			int read = 0;
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Mutaties lezen...");
			// Source rows are read in groups of 100 IDs, checking for cancel before each group.
			foreach (int id in id_list.IDs)
			{
				ml.Add(id);
				read++;
				if (ml.Count >= 100)
				{
					if(Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
					{return false;}
					mc.Add(source.Mutatie._Select(ml));
					ml = new IntCollection();
					Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties lezen " + read.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + id_list.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			if (ml.Count > 0)
			{
				mc.Add(source.Mutatie._Select(ml));
				Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties lezen " + read.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + id_list.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			// The hierarchy is built only after all groups are read, so parents and children
			// loaded in different groups still link up.
			mc.BuildHierarchy();
			///----
			this.Import(mc, mergeMode);
			return true;
		}

		/// <summary>
		/// Clears the local cache before the base handler runs, so anything triggered from there
		/// reads current data.
		/// </summary>
		protected override void OnMutatieChanged(CommonTypes.Data.Action action, MutatieCollection items)
		{
			this.ClearCache();
			base.OnMutatieChanged(action, items);
		}

		/// <summary>
		/// Fills in week numbers for mutations that lack one, writing them in batches of 100; on
		/// cancel the loop stops but the partial batch is still written and the cache cleared.
		/// </summary>
		public void SetWeeknummer()
		{
			MutatieCollection mc_items = DLTable.SelectNonWeeknum();
			MutatieCollection mc_rows = new MutatieCollection();
			int rec_count = 0;
			foreach (MutatieEntity m in mc_items)
			{
				if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{
					break;
				}
				mc_rows.Add(m);
				if (mc_rows.Count >= 100)
				{
					DLTable.SetWeeknummer(mc_rows);
					mc_rows = new MutatieCollection();
				}
				// Example: 250 rows give writes at rows 100 and 200 in the loop and a last write
				// of 50 after it.
				Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutatie Weeknr Update " + (++rec_count).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + mc_items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (mc_rows.Count > 0)
			{
				DLTable.SetWeeknummer(mc_rows);
				mc_rows = new MutatieCollection();
			}
			Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutatie Weeknr Update " + rec_count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + mc_items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
			this.Cache.Clear();
		}

		/// <summary>
		/// Same batching as the week-number update, applied to month numbers.
		/// </summary>
		public void SetMaandnummer()
		{
			MutatieCollection mc_items = DLTable.SelectNonMaandnum();
			MutatieCollection mc_rows = new MutatieCollection();
			int rec_count = 0;
			foreach (MutatieEntity m in mc_items)
			{
				if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
				{
					break;
				}
				mc_rows.Add(m);
				if (mc_rows.Count >= 100)
				{
					DLTable.SetMaandummer(mc_rows);
					mc_rows = new MutatieCollection();
				}
				Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutatie Maandnr Update " + (++rec_count).ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + mc_items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (mc_rows.Count > 0)
			{
				DLTable.SetMaandummer(mc_rows);
				mc_rows = new MutatieCollection();
			}
			Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutatie Maandnr Update " + rec_count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + mc_items.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
			this.Cache.Clear();
		}

		/// <summary>
		/// Moves the given mutations to another booking year; PreChangeBJ first moves their
		/// children through this same method, so descendants are moved before their parents at each
		/// level.
		/// </summary>
		public void WijzigBoekjaar(IntCollection ids, int boekjaar)
		{
			foreach (int id in ids)
			{
				this.PreChangeBJ(id, boekjaar);
			}
			DLTable.WijzigBoekjaar(ids, boekjaar);
			ClearCache();
		}

		/// <summary>
		/// Children are found by ParentID among non-opening-balance rows; an unknown ID is ignored.
		/// </summary>
		private void PreChangeBJ(int id, int boekjaar)
		{
			MutatieEntity m = Select(id, false);
			if (m != null)
			{
				Query q2 = new Query();
				q2.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, m.ID, ClauseMatchType.Equals));
				q2.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 0, ClauseMatchType.Equals));
				MutatieCollection mc2 = _Select(q2);
				if (mc2.Count > 0)
				{
					WijzigBoekjaar(mc2.IDs, boekjaar);
				}
			}
		}

		/// <summary>
		/// Both counts are returned directly from the data layer.
		/// </summary>
		public int Count()
		{
			return DLTable.Count();
		}

		public Dictionary<int,int> CountBoekjaar()
		{
			return DLTable.CountBoekjaar();
		}

	}
}
