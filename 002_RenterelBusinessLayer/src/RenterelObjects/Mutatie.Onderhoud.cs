/*
 * Maintenance routines for stored mutaties, each run per boekjaar with an overload that walks
 * every year from Boekjaar.LoadAll. They re-save mutaties in batches, work out invoice payment
 * status from the payments booked under the same BoekNr and debtor/creditor account, relink
 * FactuurSplitsing entries to a parent, and run checks that only collect the mutaties they flag.
 * Long runs report progress through SetProgressFeedbackAction and poll
 * GetProgressFeedbackCancelRequest between steps. The routines that write through _Update or
 * DLTable clear Cache when they complete.
 */
namespace Renterel.BusinessLayer.RenterelObjects
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Transactions;
	using CommonTypes;
	using CommonTypes.Clauses;
	using CommonTypes.Entities;
	using MelriNor.Data;

	public partial class Mutatie : MutatieBase
	{
		#region FullUpdate method

		/// <summary>
		/// Re-saves every non-deleted mutatie of the year by passing it back through _Update in
		/// batches of 100, with BulkInsert and internal events switched off for the whole run. For
		/// example, 250 mutaties give updates of 100, 100 and 50. On a cancel, batches already
		/// flushed stay written, the pending partial batch is dropped, and false is returned.
		/// </summary>
		protected bool FullUpdateMutatieType(int boekjaar)
		{
			// A cancel restores BulkInsert and DisableInternalEvents before it returns.
			BulkInsert = true;
			this.Administratie.DisableInternalEvents = true;

			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Mutatie type bijwerken (" + boekjaar.ToString(CultureInfo.InvariantCulture) + ")...");
			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			// selecteer alle mutaties van dit boekjaar
			MutatieCollection mutaties = _Select(query);
			if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) { this.Administratie.DisableInternalEvents = false; BulkInsert = false; return false; }

			MutatieCollection mutatiesCommit = new MutatieCollection();
			int i = 0;
			foreach (CommonTypes.Entities.Mutatie mutatie in mutaties)
			{
				mutatiesCommit.Add(mutatie);
				// The collection is replaced rather than cleared after each flush, so each _Update
				// call gets its own batch of 100.
				if (mutatiesCommit.Count >= 100)
				{
					_Update(mutatiesCommit, false);
					mutatiesCommit = new MutatieCollection();
					this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties (" + boekjaar.ToString(CultureInfo.InvariantCulture) + ") " + i.ToString(CultureInfo.InvariantCulture) + "/" + mutaties.Count.ToString(CultureInfo.InvariantCulture));
				}
				i++;
				if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) { this.Administratie.DisableInternalEvents = false; BulkInsert = false; return false; }
			}
			// Flushes the last partial batch, for example the 50 left over from 250.
			if (mutatiesCommit.Count > 0) _Update(mutatiesCommit, false);
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Mutaties (" + boekjaar.ToString(CultureInfo.InvariantCulture) + ") " + i.ToString(CultureInfo.InvariantCulture) + "/" + mutaties.Count.ToString(CultureInfo.InvariantCulture));

			// Only a completed run reaches this point, so a cancelled run returns without clearing
			// the cache.
			Cache.Clear();
			this.Administratie.DisableInternalEvents = false;
			BulkInsert = false;
			return true;
		}

		/// <summary>
		/// Stops at the first year that returns false because of a cancel, so later years are not
		/// processed.
		/// </summary>
		public void FullUpdateFactuurMutaties()
		{
			foreach (CommonTypes.Entities.Boekjaar boekjaar in this.Administratie.Boekjaar.LoadAll())
			{
				if (!FullUpdateFactuurMutaties(boekjaar.Jaar))
					return;
			}
		}

		/// <summary>
		/// Computes FactuurBetaald for invoices in memory from matching payments; this method
		/// itself calls no update or DLTable write. With useDateFromClauses every mutatie in mcOrg
		/// is used and Status is also set. Otherwise, invoices already marked Onbetaald or Betaald
		/// get 0 or their own Bedrag, and only invoices with any other status are recalculated.
		/// </summary>
		public void SetFactuurStatus(MutatieCollection mcOrg, ClauseCollection mutClause, bool useDateFromClauses)
		{
			// - alle mutaties worden aangeboden in mcOrg
			MutatieCollection mc = new MutatieCollection();
			if (useDateFromClauses)
			{
				// gebruik gehele set
				mc = mcOrg;
			}
			else
			{
				// gebruik alleen mutaties die zichzelf representeren
				foreach (CommonTypes.Entities.Mutatie mut in mcOrg)
				{
					if (mut.Type == MutatieType.Factuur)
					{
						switch (mut.Status)
						{
							case MutatieStatus.Onbetaald:
								mut.FactuurBetaald = new Money(decimal.Zero);
								break;
							case MutatieStatus.Betaald:
								mut.FactuurBetaald = new Money(mut.Bedrag);
								break;
							default:
								mc.Add(mut);
								break;
						}
					}
				}
			}
			// Nothing is queried when no invoice needs recalculation, for example when all of them
			// were Onbetaald or Betaald.
			if (mc.Count == 0) return;

			MutatieCollection mcUpd = new MutatieCollection();
			MutatieCollection mcSel = new MutatieCollection();

			//selecteer alle betaal mutaties die de boekjaren/setDebCreBoekNrs uit mut bestrijken

			Query query = new Query();
			ClauseCollection filteredClauses;
			// From a caller's clauses only BoekNr and Boekjaar are kept, plus ID when
			// useDateFromClauses is set, so the payment query narrows by the same years and book
			// numbers.
			if (mutClause != null)
			{
				filteredClauses = mutClause.Clone();
				foreach (Clause clause in filteredClauses.AllClauses)
				{
					switch (clause.Entity)
					{
						case ClauseEntity.ID:
							if (!useDateFromClauses)
							{
								filteredClauses.RemoveClause(clause.Entity);
							}
							break;
						case ClauseEntity.BoekNr:
						case ClauseEntity.Boekjaar:
							break;
						default:
							filteredClauses.RemoveClause(clause.Entity);
							break;
					}
				}
			}
			else
			{
				filteredClauses = new ClauseCollection();
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, mc.Boekjaren, ClauseMatchType.ListMatch));
				IntCollection boekNrs = mc.Boeknummers;
				// With 50 or more book numbers the BoekNr filter is left out, so all payments of
				// those years are loaded and matched by BoekNr in the loop below.
				if (boekNrs.Count < 50)
				{
					query.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, boekNrs, ClauseMatchType.ListMatch));
				}
			}
			// When mutClause is null this adds an empty collection, and the clauses added directly
			// above do the filtering.
			query.Clauses.InnerClauses.Add(filteredClauses);
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.Betaling, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			mcSel = this._Select(query);


			foreach (CommonTypes.Entities.Mutatie mut in mc)
			{
				if (mut.Type == MutatieType.Factuur)
				{
					mcUpd.Add(mut);
				}
			}

			foreach (CommonTypes.Entities.Mutatie mutUpd in mcUpd)
			{
				MutatieCollection mcSub = new MutatieCollection();
				mcSub.Add(mutUpd);
				// Resets the total so a repeated call does not add payments twice.
				mutUpd.FactuurBetaald = new Money(decimal.Zero);
				foreach (CommonTypes.Entities.Mutatie mutBet in mcSel)
				{
					if (mutBet.BoekNr == mutUpd.BoekNr)
					{
						// The debtor or creditor side of each mutatie is whichever of Rek or Tgr
						// is a debtor/creditor account. A payment counts only when that code
						// equals the invoice's code.
						B36 bankDC;
						if (mutBet.Rek.IsDebiteurCrediteur)
							bankDC = mutBet.Rek.Code;
						else
							bankDC = mutBet.Tgr.Code;
						B36 mutDC;
						if (mutUpd.Rek.IsDebiteurCrediteur)
							mutDC = mutUpd.Rek.Code;
						else
							mutDC = mutUpd.Tgr.Code;
						if (bankDC == mutDC) // only the matching debiteurs or crediteurs
						{
							mcSub.Add(mutBet);
							// betaling is van of naar debiteur: bankboeking minus hetgeen wordt toegeschreven (<0 betaling - >0 factuur)
							if (mutBet.Rek.IsDebiteurCrediteur)
							{
								// A payment booked on the debtor account subtracts its Bedrag, so
								// -200 raises FactuurBetaald from 0 to 200. One with the debtor as
								// Tgr adds its Bedrag, so +200 also gives 200.
								mutUpd.FactuurBetaald = mutUpd.FactuurBetaald - mutBet.Bedrag;
							}
							else
							{
								// mutatie is tegenrekening
								mutUpd.FactuurBetaald = mutUpd.FactuurBetaald + mutBet.Bedrag;
							}
						}
					}
				}
				// The status from UpdateStatus is written to the invoice and to every matched
				// payment in mcSub alike.
				if (useDateFromClauses)
				{
					MutatieStatus ms = this.UpdateStatus(mcSub);
					foreach (CommonTypes.Entities.Mutatie mutFact in mcSub)
					{
						mutFact.Status = ms;
					}
				}
			}
		}
		/// <summary>
		/// Returns the invoice itself, or for a payment the non-deleted invoice with the lowest ID
		/// in the same boekjaar and BoekNr, matched only by BoekNr. It returns null for other types
		/// or when no invoice is found.
		/// </summary>
		public CommonTypes.Entities.Mutatie ZoekFactuurVoorBetaling(CommonTypes.Entities.Mutatie mutatie)
		{
			if (mutatie.Type == MutatieType.Factuur)
			{
				return mutatie;
			}
			else if (mutatie.Type == MutatieType.Betaling)
			{
				Query query2 = new Query();
				query2.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, mutatie.Boekjaar, ClauseMatchType.Equals));
				query2.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.Factuur, ClauseMatchType.Equals));
				query2.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, mutatie.BoekNr, ClauseMatchType.Equals));
				query2.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
				query2.OrderBy.Add(new OrderBy(ClauseEntity.ID, Direction.Ascending));
				MutatieCollection mutaties2 = this._Select(query2);
				if (mutaties2.Count == 0)
				{
					return null;
				}
				else
				{
					return mutaties2[0];
				}
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Recomputes and stores the status of every invoice in the year and its matched payments.
		/// Returns false on a cancel; because every cancel check comes before the three SetStatus
		/// calls, a cancelled run writes no status.
		/// </summary>
		public bool FullUpdateFactuurMutaties(int boekjaar)
		{
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Factuurstatus bijwerken voor boekjaar " + boekjaar.ToString() + "...");
			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			query.OrderBy.Add(new OrderBy(ClauseEntity.BoekNr));
			query.OrderBy.Add(new OrderBy(ClauseEntity.Datum));
			// Loads only the columns that the matching and UpdateStatus inputs below read.
			query.SelectFields.Add(new StringCollection("bedrag,type,rek,tgr,boeknr,id,status"));
			MutatieCollection mutaties = this._Select(query);
			if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return false;

			MutatieCollection mc = new MutatieCollection();
			MutatieCollection mcBet = new MutatieCollection();
			// Mutaties that are neither Factuur nor Betaling are ignored.
			foreach (CommonTypes.Entities.Mutatie mut in mutaties)
			{
				if (mut.Type == MutatieType.Factuur)
				{
					mc.Add(mut);
				}
				else if (mut.Type == MutatieType.Betaling)
				{
					mcBet.Add(mut);
				}
			}
			IntCollection boekNrsOpen = new IntCollection();
			IntCollection boekNrsBetaald = new IntCollection();
			IntCollection boekNrsDeelbetaald = new IntCollection();
			int i = 0;
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Factuurstatus bijwerken...");
			// Every invoice is compared against every payment of the year, so the work grows with
			// invoices times payments; cancel is polled in the inner loop for that reason.
			foreach (CommonTypes.Entities.Mutatie mut in mc)
			{
				if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return false;
				MutatieCollection mcSub = new MutatieCollection();
				mcSub.Add(mut);
				foreach (CommonTypes.Entities.Mutatie mutBet in mcBet)
				{
					if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return false;
					// Payments without a loaded Rek are never matched to any invoice.
					if (mutBet.Rek != null)
					{
                        // A payment on a debtor/creditor account matches the invoice through
                        // RekNr, and any other payment matches through TgrNr. In both cases it is
                        // compared with the invoice's RekNr within the same BoekNr.
                        if (mutBet.Rek.Type == RekeningkaartType.Debiteur || mutBet.Rek.Type == RekeningkaartType.Crediteur)
						{
							if (mutBet.BoekNr == mut.BoekNr && mutBet.RekNr == mut.RekNr)
							{
								mcSub.Add(mutBet);
							}
						}
						else
						{
							if (mutBet.BoekNr == mut.BoekNr && mutBet.TgrNr == mut.RekNr)
							{
								mcSub.Add(mutBet);
							}
						}
					}
				}
				// Only Betaald, Deelsbetaald and Onbetaald are collected; any other outcome leaves
				// the stored status of the group untouched.
				MutatieStatus ms = this.UpdateStatus(mcSub);
				if (ms == MutatieStatus.Betaald)
				{
					// Despite the variable names, these lists collect mutatie IDs of the invoice
					// together with its matched payments, not book numbers.
					boekNrsBetaald.Add(mcSub.IDs);
				}
				else if (ms == MutatieStatus.Deelsbetaald)
				{
					boekNrsDeelbetaald.Add(mcSub.IDs);
				}
				else if (ms == MutatieStatus.Onbetaald)
				{
					boekNrsOpen.Add(mcSub.IDs);
				}
				this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Factuurstatus bijwerken " + (++i).ToString(CultureInfo.InvariantCulture) + "/" + mc.Count.ToString(CultureInfo.InvariantCulture));
			}
			if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return false;

			DLTable.SetStatus(boekNrsOpen, MutatieStatus.Onbetaald);
			DLTable.SetStatus(boekNrsBetaald, MutatieStatus.Betaald);
			DLTable.SetStatus(boekNrsDeelbetaald, MutatieStatus.Deelsbetaald);

			this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Factuurstatus bijgewerkt voor boekjaar " + boekjaar.ToString());

			Cache.Clear();
			return true;
		}
		/// <summary>
		/// Runs every year in turn; after a cancel each remaining year returns at its first cancel
		/// check.
		/// </summary>
		public void RebuildMutatieHierarchy()
		{
			foreach (CommonTypes.Entities.Boekjaar boekjaar in this.Administratie.Boekjaar.LoadAll())
			{
				RebuildMutatieHierarchy(boekjaar.Jaar);
			}
		}
		public void RebuildMutatieHierarchy(int boekjaar)
		{
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Mutatie hierarchie herstellen voor boekjaar " + boekjaar.ToString());
			// A cancel that is already pending leaves this year's links as they are.
			if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return;
			// Existing parent links for the year are reset before relinking, so a cancel after
			// this step leaves the year only partly relinked.
			DLTable.ResetParentId(boekjaar);

			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.FactuurSplitsing, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			MutatieCollection splitsings = this._Select(query, 99999);
			if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return;

			foreach (CommonTypes.Entities.Mutatie split in splitsings)
			{
				if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return;
				Query q = new Query();
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.Factuur, ClauseMatchType.Equals));
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, split.Boekjaar, ClauseMatchType.Equals));
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, split.BoekNr, ClauseMatchType.Equals));
				q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Rek, split.RekNr.Value, ClauseMatchType.Equals));
				// Candidate parents are non-deleted invoices with the split's boekjaar, BoekNr and
				// account number.
				MutatieCollection facturen = this._Select(q, 99999);
				if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest()) return;

				if (facturen.Count > 0)
				{
					foreach (CommonTypes.Entities.Mutatie factuur in facturen)
					{
						factuur.Prio = this.CalcPrio(split, factuur);
					}
					// CalcPrio scores each candidate and CompareMutSort puts the highest score
					// first, so facturen[0] becomes the parent.
					facturen.Sort(CompareMutSort);
					split.ParentID = facturen[0].ID;
					DLTable.UpdateParentId(split.ID, split.ParentID);
				}
				else
				{
					// kan ook een opgesplitste tegenrekening postje zijn
					MutatieCollection p = this.GetSplitsingParent(split.Rek, split.BoekNr, split.Boekjaar);
					// Without a matching invoice, the split is linked to the single result of
					// GetSplitsingParent. If there are none or several, the link is set to 0.
					if (p.Count == 1)
					{
						DLTable.UpdateParentId(split.ID, p[0].ID);
					}
					else
					{
						DLTable.UpdateParentId(split.ID, 0);
					}
				}
			}
			Cache.Clear();
		}
		/// <summary>
		/// Sorts descending: higher Prio first, then on a tie the later Created first. Any pair
		/// that is not two Mutatie objects compares as equal.
		/// </summary>
		private static int CompareMutSort(BaseEntity a, BaseEntity b)
		{
			if ((a is CommonTypes.Entities.Mutatie) && (b is CommonTypes.Entities.Mutatie))
			{
				int prio = (b as CommonTypes.Entities.Mutatie).Prio.CompareTo((a as CommonTypes.Entities.Mutatie).Prio);
				if (prio != 0)
					return prio;
				return (b as CommonTypes.Entities.Mutatie).Created.CompareTo((a as CommonTypes.Entities.Mutatie).Created);
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// Each criterion outweighs all lower ones together (1000 &gt; 111, 100 &gt; 11, 10 &gt;
		/// 1), so same date decides first. Example: a candidate with only the same date scores 1000
		/// and beats one scoring 111 for earlier Created, larger amount and equal description.
		/// Descriptions are compared case-insensitively after trimming.
		/// </summary>
		private int CalcPrio(CommonTypes.Entities.Mutatie split, CommonTypes.Entities.Mutatie factuur)
		{
			int prio = 0;
			if (split.Datum == factuur.Datum) prio += 1000;
			if (split.Created.Value >= factuur.Created.Value) prio += 100;
			if (split.Bedrag < factuur.Bedrag) prio += 10;
			if (split.Description.Trim().ToUpper(CultureInfo.InvariantCulture) == factuur.Description.Trim().ToUpper(CultureInfo.InvariantCulture)) prio += 1;
			return prio;
		}

		/// <summary>
		/// One result per year, keyed by Jaar; Dictionary.Add throws if LoadAll returns a year
		/// twice.
		/// </summary>
		public Dictionary<int, MutatieHierarchyCheckResult> CheckOntbrekendeParent()
		{
			Dictionary<int, MutatieHierarchyCheckResult> result = new Dictionary<int, MutatieHierarchyCheckResult>();
			foreach (CommonTypes.Entities.Boekjaar boekjaar in this.Administratie.Boekjaar.LoadAll())
			{
				result.Add(boekjaar.Jaar, this.CheckOntbrekendeParent(boekjaar.Jaar));
			}
			return result;
		}

		/// <summary>
		/// Reports splits of the year whose ParentID is not the ID of a non-deleted Factuur of the
		/// same year, as Hits. It then sorts the splits with such a ParentID into Resolvable when
		/// GetSplitsingParent finds exactly one parent and Unresolvable otherwise.
		/// </summary>
		public MutatieHierarchyCheckResult CheckOntbrekendeParent(int boekjaar)
		{
			MutatieHierarchyCheckResult result = new MutatieHierarchyCheckResult();

			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Check mutatie hierarchie voor boekjaar " + boekjaar.ToString());
			// selecteer alle splitsingen van dit boekjaar
			Query query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.FactuurSplitsing, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			MutatieCollection splitsings = this._Select(query, 99999);
			// A year without splits, or with no parent IDs to check, returns an empty result.
			if (splitsings.Count == 0) return result;

			UniqueIntCollection parentIDs = new UniqueIntCollection();
			foreach (CommonTypes.Entities.Mutatie splitsing in splitsings)
			{
				parentIDs.Add(splitsing.ParentID);
			}
			if (parentIDs.Count == 0) return result;

			// selecteer alle factuur mutaties waarvan het id voorkomt in de parentIDs collectie
			query = new Query();
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.Factuur, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, parentIDs, ClauseMatchType.ListMatch));
			IntCollection factuurIDs = this._Select(query).IDs;

			// selecteer de id's uit parentIDs die ontbreken in de factuur collectie
			IntCollection teMatchenParentFactuurIDs = new IntCollection();
			// A ParentID of 0 or one pointing to a non-invoice mutatie also lands here, because
			// only invoice IDs were loaded.
			foreach (int parentID in parentIDs)
			{
				if (!factuurIDs.Contains(parentID))
				{
					teMatchenParentFactuurIDs.Add(parentID);
				}
			}

			// selecteer alle mutaties in de splitsings collectie waarvan nu het match id niet gevonden is
			foreach (CommonTypes.Entities.Mutatie mutSplits in splitsings)
			{
				if (teMatchenParentFactuurIDs.Contains(mutSplits.ParentID))
				{
					result.Hits.Add(mutSplits);
				}
			}

			// check of het om een opgesplitst tegenrekening postje gaat dat nog niet gekoppeld
			// is naar zijn parent post (startpost tussenrekening)
			if (teMatchenParentFactuurIDs.Count > 0)
			{
				query = new Query();
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.FactuurSplitsing, ClauseMatchType.Equals));
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
				query.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, teMatchenParentFactuurIDs, ClauseMatchType.ListMatch));
				// The splits are queried again by ParentID rather than taken from Hits, and then
				// classified one by one.
				foreach (CommonTypes.Entities.Mutatie missendeParentKandidaat in this._Select(query, 99999))
				{
					MutatieCollection splitsParents = this.GetSplitsingParent(missendeParentKandidaat.Rek, missendeParentKandidaat.BoekNr, missendeParentKandidaat.Boekjaar);
					if (splitsParents.Count == 0 || splitsParents.Count > 1)
					{
						result.Unresolvable.Add(missendeParentKandidaat);
					}
					else
					{
						result.Resolvable.Add(missendeParentKandidaat);
					}
				}
				
				return result;
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Controleer alle mutaties op rekening-tegenrekening combinatie
		/// </summary>
		/// <returns>MutatieCollection met mutaties waarvan de combi niet klopt</returns>
		public MutatieCollection CheckRekTgrCombo()
		{
			// Concatenates the flagged mutaties of every year into one collection.
			MutatieCollection result = new MutatieCollection();
			foreach (CommonTypes.Entities.Boekjaar boekjaar in this.Administratie.Boekjaar.LoadAll())
			{
				result.Add(this.CheckRekTgrCombo(boekjaar.Jaar));
			}
			return result;
		}

		/// <summary>
		/// Controleer mutaties van het opgegeven boekjaar op rekening-tegenrekening combinatie
		/// </summary>
		/// <param name="boekjaar"></param>
		/// <returns>MutatieCollection met mutaties waarvan de combi niet klopt</returns>
		public MutatieCollection CheckRekTgrCombo(int boekjaar)
		{
			this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Check rekening - tegenrekening combinatie voor boekjaar: " + boekjaar.ToString());
			MutatieCollection result = new MutatieCollection();
			// alle mutaties van het boekjaar laden
            Query qry = new Query();
            qry.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			qry.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			// Loads all non-deleted mutaties of the year in one select.
			MutatieCollection c2 = this._Select(qry, 999999);
			// mutaties controleren
			foreach (CommonTypes.Entities.Mutatie mutatie in c2)
			{
				// A missing Rek or Tgr is looked up by its number in the account schema before
				// checking; this changes only the loaded objects.
				if (mutatie.Rek == null)
				{
					mutatie.Rek = this.Administratie.Rekeningschema.Rekeningschema.FindCode((mutatie.RekNr.ToString()));
				}
				if (mutatie.Tgr == null)
				{
					mutatie.Tgr = this.Administratie.Rekeningschema.Rekeningschema.FindCode((mutatie.TgrNr.ToString()));
				}
				// The two-account CheckRekTgrCombo overload decides whether the pair is valid;
				// only failing mutaties are returned.
				if (CheckRekTgrCombo(mutatie.Rek, mutatie.Tgr) == false) result.Add(mutatie);
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Wraps the flagged mutaties of each year in a FactuurCheckData entry. Years with nothing
		/// flagged are left out, so the list is empty when no year has findings.
		/// </summary>
		public List<Mutatie.FactuurCheckData> CheckTussenSaldo()
		{
			List<Mutatie.FactuurCheckData> ret = new List<Mutatie.FactuurCheckData>();

			foreach (CommonTypes.Entities.Boekjaar boekjaar in this.Administratie.Boekjaar.LoadAll())
			{
				MutatieCollection mc = CheckTussenSaldo(boekjaar.Jaar);
				if (mc.Count > 0)
				{
					Mutatie.FactuurCheckData fcd = new FactuurCheckData();
					fcd.boekjaar = boekjaar.Jaar;
					fcd.fouten = mc;
					ret.Add(fcd);
				}
			}
			return ret;
		}
	}
}
