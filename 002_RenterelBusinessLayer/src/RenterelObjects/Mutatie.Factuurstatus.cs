/*
 * Validates bookkeeping mutations and keeps invoice payment status up to date, as part of the
 * Mutatie business class. The check methods guard a mutation before it is stored: whether its
 * parent link would form a cycle, whether its account pair is an allowed type combination, and
 * whether its booking number is already taken. The status methods load each invoice-type mutation
 * with its matching payments by booking number and account. UpdateStatus nets their amounts, and
 * the result is written back as Betaald, Deelsbetaald or Onbetaald through the data table. Cached
 * entries are then dropped so later reads see the new status: per ID in the batch path, and the
 * whole cache in UpdateFactuur.
 */
using System;
using CommonTypes;
using CommonTypes.Clauses;
using Renterel.DataLayer.Tables;
using MelriNor.Data;

namespace Renterel.BusinessLayer.RenterelObjects
{
	/// <summary>
	/// Summary description for Mutatie.
	/// </summary>
	public partial class Mutatie : MutatieBase
	{
		/// <summary>
		/// Takes ID and ParentID from the entity and passes them on; true means the parent link is
		/// acceptable.
		/// </summary>
		public bool CheckCircleRef(CommonTypes.Entities.Mutatie r)
		{
			return CheckCircleRef(r.ID, r.ParentID);
		}
		/// <summary>
		/// Returns false only when parentID is among the IDs the table reports as forbidden for id;
		/// an id of 0 skips the lookup and passes, so such a mutation is never rejected here.
		/// </summary>
		public bool CheckCircleRef(int id, int parentID)
		{
			if(id!=0)
			{
                return !((Renterel.DataLayer.Tables.MutatieTableBase)DLTable).GetForbiddenIDs(id, false).Contains(parentID);
				
			}
			return true;
		}

		/// <summary>
		/// controleerd of de rek and tgr met elkaar mogen combineren
		/// </summary>
		/// <param name="rek">rekType</param>
		/// <param name="tgr">tgrType</param>
		/// <returns>false als niet gecombineerd mag worden</returns>
		public bool CheckRekTgrCombo(CommonTypes.Entities.Rekeningkaart rek , CommonTypes.Entities.Rekeningkaart tgr)
		{
			// Each row is a forbidden pair: the first column is compared with the rek account's
			// type and the second with the tgr account's type, both as the invariant-culture
			// integer of the type enum. Order matters, so {"9","1"} and {"1","9"} are separate
			// rows. Example: rek type 9 with tgr type 7 matches a row and the method returns
			// false, while rek type 1 with tgr type 7 matches none and returns true.
			string[,] noCombine = new string [,]{																
												//{ Rek, Tgr, )
												 {"1" , "9" ,"Combinatie rek/tgr onmogelijk"}				//Aktief/passief
												,{"0" , "7" ,"Combinatie rek/tgr onmogelijk"}				//Resultaat/Debiteuren
												,{"0" , "8" ,"Combinatie rek/tgr onmogelijk"}				//Resultaat/Crediteuren
												,{"9" , "1" ,"Combinatie rek/tgr onmogelijk"}				//Passief/Aktief
												,{"9" , "9" ,"Combinatie rek/tgr onmogelijk"}				//Passief/Passief
												,{"9" , "7" ,"Combinatie rek/tgr onmogelijk"}				//Passief/Debiteuren
												,{"9" , "8" ,"Combinatie rek/tgr onmogelijk"}				//Passief/Crediteuren
												,{"9" , "2" ,"Combinatie rek/tgr onmogelijk"}				//Passief/BTWVerkoop
												,{"9" , "3" ,"Combinatie rek/tgr onmogelijk"}				//Passief/BTWInkoop
												,{"9" ,"67" ,"Combinatie rek/tgr onmogelijk"}				//Passief/BankGiroPost
												,{"9" ,"68" ,"Combinatie rek/tgr onmogelijk"}				//Passief/KasOverig
												,{"9" ,"98" ,"Combinatie rek/tgr onmogelijk"}				//Passief/Sectie
												,{"7" , "1" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/Aktief
												,{"7" , "0" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/Resultaat
												,{"7" , "9" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/Passief
												,{"7" , "7" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/Debiteuren
												,{"7" , "8" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/CrediteurenV1
												,{"7" , "2" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/BTWVerkoop
												,{"7" , "3" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/BTWInkoop
												,{"7" ,"67" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/BankGiroPost
												,{"7" ,"68" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/KasOverig
												,{"7" ,"98" ,"Combinatie rek/tgr onmogelijk"}				//Debiteuren/Sectie
												,{"8" , "0" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/Resultaat
												,{"8" , "1" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/Aktief
												,{"8" , "2" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/BTWVerkoop
												,{"8" , "3" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/BTWInkoop
												,{"8" , "7" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/Debiteuren
												,{"8" , "8" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/Crediteuren
												,{"8" , "9" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/Passief
												,{"8" ,"67" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/BankGiroPost
												,{"8" ,"68" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/KasOverig
												,{"8" ,"98" ,"Combinatie rek/tgr onmogelijk"}				//Crediteuren/Sectie
												,{"2" , "2" ,"Combinatie rek/tgr onmogelijk"}				//BTWVerkoop/BTWVerkoop
												,{"2" , "3" ,"Combinatie rek/tgr onmogelijk"}				//BTWVerkoop/BTWInkoop
												,{"2" , "9" ,"Combinatie rek/tgr onmogelijk"}				//BTWVerkoop/Passief 
												,{"2" ,"67" ,"Combinatie rek/tgr onmogelijk"}				//BTWVerkoop/BankGiroPost 
												,{"3" , "2" ,"Combinatie rek/tgr onmogelijk"}				//BTWInkoop/BTWVerkoop
												,{"3" , "3" ,"Combinatie rek/tgr onmogelijk"}				//BTWInkoop/BTWInkoop
												,{"3" , "9" ,"Combinatie rek/tgr onmogelijk"}				//BTWInkoop/Passief
												,{"3" ,"68" ,"Combinatie rek/tgr onmogelijk"}				//BTWInkoop/KasOverig 
										
												,{"99", "0" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/Resultaat
												,{"99", "1" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/Aktief
												,{"99", "2" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/BTWVerkoop
												,{"99", "3" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/BTWInkoop
												,{"99", "7" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/Debiteuren
												,{"99", "8" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/Crediteuren
												,{"99","67" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/BankGiroPost
												,{"99","68" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/KasOverig
												,{"99","98" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/Sectie
												,{"99","99" ,"Combinatie rek/tgr onmogelijk"}				//Memoriaal/Memoriaal

												,{"67", "1" ,"Combinatie rek/tgr onmogelijk"}				//BankGiroPost/Aktief
												,{"67", "9" ,"Combinatie rek/tgr onmogelijk"}				//BankGiroPost/Passief
												,{"67","67" ,"Combinatie rek/tgr onmogelijk"}				//BankGiroPost/BankGiroPost
												,{"67","68" ,"Combinatie rek/tgr onmogelijk"}				//BankGiroPost/KasOverig
												,{"67","98" ,"Combinatie rek/tgr onmogelijk"}				//BankGiroPost/Sectie
												,{"67","99" ,"Combinatie rek/tgr onmogelijk"}				//BankGiroPost/Memoriaal
												,{"68", "1" ,"Combinatie rek/tgr onmogelijk"}				//KasOverig/Aktief
												,{"68", "9" ,"Combinatie rek/tgr onmogelijk"}				//KasOverig/Passief
												,{"68","67" ,"Combinatie rek/tgr onmogelijk"}				//KasOverig/BankGiroPost
												,{"68","68" ,"Combinatie rek/tgr onmogelijk"}				//KasOverig/KasOverig
												,{"68","98" ,"Combinatie rek/tgr onmogelijk"}				//KasOverig/Sectie
												,{"68","99" ,"Combinatie rek/tgr onmogelijk"}				//KasOverig/Memoriaal
												
												,{"98","67" ,"Combinatie rek/tgr onmogelijk"}				//Sectie/BankGiroPost
												,{"98","68" ,"Combinatie rek/tgr onmogelijk"}				//Sectie/KasOverig 
												,{"98","98" ,"Combinatie rek/tgr onmogelijk"}				//Sectie/Sectie
												,{"98","99" ,"Combinatie rek/tgr onmogelijk"}				//Sectie/Memoriaal
											 };

			// A null account leaves its type as an empty string, which no row contains, so a
			// missing rek or tgr always lets the check pass.
			string rekType = "";
			if(rek!=null)
				rekType = ((int)rek.Type).ToString(System.Globalization.CultureInfo.InvariantCulture);

			string tgrType = "";
			if(tgr!=null)
				tgrType = ((int)tgr.Type).ToString(System.Globalization.CultureInfo.InvariantCulture);

			// Linear scan over the rows; the first row matching both columns ends the check with
			// false.
			for(int i=0; i<noCombine.GetLength(0); i++)
			{
				if(noCombine[i,0]==rekType && noCombine[i,1]==tgrType)
					return false;
			}
			return true;
		}

		///<summary>
		/// Mutaties hebben een unieke boeknummer waarbij op debiteurnummer wordt gecontroleerd
		///</summary>
		public bool CheckFactuurNummerUniek(CommonTypes.Entities.Mutatie mut)
		{
			// Without both accounts the number counts as unique; only the rek code is passed on,
			// so the tgr code takes no part in the lookup.
			if(mut.Tgr == null || mut.Rek == null)
				return true;
			return CheckFactuurNummerUniek(mut.Rek.Code , mut.BoekNr, mut.Boekjaar, mut.ID);
		}

		private bool CheckFactuurNummerUniek(CommonTypes.Entities.B36 rekCode, int boekNr, int boekjaar, int mutId)
		{
			// Searches for another live type-1 mutation with the same booking number and year in
			// which the code appears as either rek or tgr. The ID inequality excludes the mutation
			// itself, so saving an existing row again does not clash with its own record.
			Query q = new Query();
			ClauseCollection cls1 = new ClauseCollection();
			// The OR group lets the code match in either account column; the remaining clauses are
			// added to the top-level collection beside it.
			cls1.ClauseType = ClauseCombinationType.Or;
			cls1.InnerClause.Add(new Clause(ClauseEntity.Rek, rekCode.Value, ClauseMatchType.Equals));
			cls1.InnerClause.Add(new Clause(ClauseEntity.TgrNr , rekCode.Value, ClauseMatchType.Equals));
			q.Clauses.InnerClauses.Add(cls1);
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, boekNr, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, mutId, ClauseMatchType.NotEqual));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			// One matching row is enough to report the number as taken.
			if(_Select(q , 1).Count>0)
				return false;
			return true;
		}

		/// <summary>
		/// Controleerd of een opgegeven mutatie door slaat,
		/// en dus als factuur wordt behandeld of systeem-mutatie
		/// </summary>
		public bool CheckFactuurBestaat(CommonTypes.Entities.Mutatie mut)
		{
			// Missing rek or tgr means no invoice is looked up and the answer is false.
			if(mut.Tgr == null || mut.Rek == null)
				return false;
			return CheckFactuurBestaat(mut.Rek, mut.Tgr, mut.BoekNr, mut.Boekjaar);
		}

		private bool CheckFactuurBestaat(CommonTypes.Entities.Rekeningkaart rek, CommonTypes.Entities.Rekeningkaart tgr, int boekNr, int boekJaar)
		{
			if(FindFactuur(rek, tgr, boekNr , boekJaar).Count>0)
				return true;
			return false;
		}

		/// <summary>
		/// Requires a non-null rek, and also a non-null tgr when rek is not a debtor or creditor
		/// account, since their codes are read without a null check.
		/// </summary>
		public CommonTypes.Entities.MutatieCollection FindFactuur(CommonTypes.Entities.Rekeningkaart rek, CommonTypes.Entities.Rekeningkaart tgr, int boekNr, int boekJaar)
		{
			Query q = new Query();
			ClauseCollection cls1 = new ClauseCollection();
			cls1.ClauseType = ClauseCombinationType.Or;
			// The debtor or creditor side decides which code is searched: if rek is one, its own
			// code is matched in either column, otherwise the tgr code is. Example: rek Debiteur
			// with tgr a bank account searches for the debtor code, and the reverse pairing does
			// too, so both directions find the same rows.
			if(rek.Type == CommonTypes.RekeningkaartType.Debiteur || rek.Type == CommonTypes.RekeningkaartType.Crediteur)
			{
				cls1.InnerClause.Add(new Clause(ClauseEntity.Rek, rek.Code.Value, ClauseMatchType.Equals));
				cls1.InnerClause.Add(new Clause(ClauseEntity.TgrNr, rek.Code.Value, ClauseMatchType.Equals));
			}
			else
			{
				cls1.InnerClause.Add(new Clause(ClauseEntity.Rek, tgr.Code.Value, ClauseMatchType.Equals));
				cls1.InnerClause.Add(new Clause(ClauseEntity.TgrNr, tgr.Code.Value, ClauseMatchType.Equals));
			}
			q.Clauses.InnerClauses.Add(cls1);
			// Only live type-1 rows with the given booking number and year count, the same filter
			// as the uniqueness check.
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, boekNr, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekJaar, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			// Returns every match; CheckFactuurBestaat only tests whether the count is above zero.
			return _Select(q);
		}

		///<summary>
		/// splitted mutaties zijn eruit gelicht || evt parent bij splitsingen
		///</summary>
		///<param name="splits">koppelrekening</param>
		public CommonTypes.Entities.MutatieCollection GetSplitsingParent(CommonTypes.Entities.Rekeningkaart splits, int boekNr, int boekjaar)
		{
			// Finds live mutations whose tgr is the given linking account for this booking number
			// and year; the ascending Created order makes the first element the earliest-created
			// one.
			Query q = new Query();
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.TgrNr, splits.Code.Value, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, boekNr, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
			q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			q.OrderBy.Add(new OrderBy(ClauseEntity.Created, Direction.Ascending));
			return base.Select(q);
		}


		public MelriNor.Data.IntCollection UpdateFactuurMutatieStatus(CommonTypes.Entities.MutatieCollection mutaties)
		{
			//per boeknummer updaten ivm dubbele boeknumbers
			IntCollection ids = new IntCollection();
			// Years come from the collection's Boekjaren. For each year the booking numbers of its
			// Factuur and Betaling mutations are gathered and other types are ignored. The IDs
			// returned by every batch are appended to ids, so the result lists each mutation whose
			// status was set.
			foreach(int jaar in mutaties.Boekjaren)
			{
				// Collected per year, so a booking number used in two years is handled inside each
				// year's own query.
				UniqueIntCollection boekNrs = new UniqueIntCollection();
				foreach(CommonTypes.Entities.Mutatie mut in mutaties)
				{
					if(mut.Type == CommonTypes.MutatieType.Factuur || mut.Type == CommonTypes.MutatieType.Betaling)
					{
						if(mut.Boekjaar == jaar)
							boekNrs.Add(mut.BoekNr);
					}
				}
				Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Update factuur status voor boekjaar " + jaar.ToString() + "..."); 
				// Booking numbers go out in batches, so each list query carries at most 25
				// numbers. With 60 numbers the loop runs at i = 0, 25 and 50, and the inner bound
				// check cuts the last batch to 10.
				for(int i=0; i<boekNrs.Count; i=i+25)				{ 					
                    IntCollection boekNrsSet = new IntCollection();					
                    for(int j = 0; j < 25; j++)					
                    {
                        if (i + j < boekNrs.Count)
                        {
                            boekNrsSet.Add(boekNrs[i + j]);
                        }
                    }

                    ids.Add(UpdateMutatieFactuurStatus(jaar, boekNrsSet));					
                    // Reported after the batch is done but shows i, the batch's start index, so
                    // the count lags one batch behind; the call after the loop reports the full
                    // total.
                    Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Update factuur status voor boekjaar " + jaar.ToString() + "... " + i.ToString() + "/" + boekNrs.Count.ToString());				
                }				
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Update factuur status voor boekjaar " + jaar.ToString() + "... " + boekNrs.Count.ToString() + "/" + boekNrs.Count.ToString());
             }
            return ids;
		}

        private IntCollection UpdateMutatieFactuurStatus(int boekjaar, IntCollection factuurnummers)
        {
            IntCollection ids = new IntCollection();

            // An empty batch returns at once without querying.
            if (factuurnummers.Count == 0)
                return ids;

            CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, factuurnummers, ClauseMatchType.ListMatch));
            q.OrderBy.Add(new CommonTypes.Clauses.OrderBy(CommonTypes.Clauses.ClauseEntity.BoekNr));
            q.OrderBy.Add(new CommonTypes.Clauses.OrderBy(CommonTypes.Clauses.ClauseEntity.Rek));
            // Only these columns are loaded, so the grouping below and UpdateStatus may rely on
            // nothing else; any new field read from these mutations has to be added here too.
            q.SelectFields.Add(new StringCollection("bedrag,type,rek,tgr,boeknr,id,status"));

            CommonTypes.Entities.MutatieCollection mutaties = _Select(q);
            CommonTypes.Entities.MutatieCollection factuurMuts = new CommonTypes.Entities.MutatieCollection();
            CommonTypes.Entities.MutatieCollection systeemMuts = new CommonTypes.Entities.MutatieCollection();
            // Mutations of other types under the same booking numbers are dropped and affect no
            // status.
            foreach (CommonTypes.Entities.Mutatie mut in mutaties)
            {
                if (mut.Type == CommonTypes.MutatieType.Factuur)
                {
                    factuurMuts.Add(mut);
                }
                else if (mut.Type == CommonTypes.MutatieType.Betaling)
                {
                    systeemMuts.Add(mut);
                }
            }
            IntCollection open = new IntCollection();
            IntCollection closed = new IntCollection();
            IntCollection halfClosed = new IntCollection();
            foreach (CommonTypes.Entities.Mutatie factuur in factuurMuts)
            {
                CommonTypes.Entities.MutatieCollection factuurMutaties = new CommonTypes.Entities.MutatieCollection();
                factuurMutaties.Add(factuur);
                // A payment joins an invoice when the booking numbers match and the payment's
                // account on the debtor or creditor side equals the invoice's rek number. That
                // account is the payment's rek if it is a debtor or creditor, and its tgr
                // otherwise. Payments without a rek are skipped. A payment can join several groups
                // when invoices share booking and rek numbers. Example: invoice rek D1, boeknr
                // 500; a payment with a bank rek and tgr D1 under boeknr 500 joins through the tgr
                // branch.
                foreach (CommonTypes.Entities.Mutatie systeemMut in systeemMuts)
                {
                    if (systeemMut.Rek != null)
                    {
                        if (systeemMut.Rek.Type == CommonTypes.RekeningkaartType.Crediteur || systeemMut.Rek.Type == CommonTypes.RekeningkaartType.Debiteur)
                        {
                            if (systeemMut.BoekNr == factuur.BoekNr && systeemMut.RekNr == factuur.RekNr)
                                factuurMutaties.Add(systeemMut);
                        }
                        else
                        {
                            if (systeemMut.BoekNr == factuur.BoekNr && systeemMut.TgrNr == factuur.RekNr)
                                factuurMutaties.Add(systeemMut);
                        }
                    }
                }
                // The group's IDs, invoice and payments together, go into the bucket for the
                // computed status; UpdateStatus returns only these three values, so every group
                // lands in a bucket.
                CommonTypes.MutatieStatus newStatus = UpdateStatus(factuurMutaties);
                if (newStatus == CommonTypes.MutatieStatus.Betaald)
                    closed.Add(factuurMutaties.IDs);
                else if (newStatus == CommonTypes.MutatieStatus.Deelsbetaald)
                    halfClosed.Add(factuurMutaties.IDs);
                else if (newStatus == CommonTypes.MutatieStatus.Onbetaald)
                    open.Add(factuurMutaties.IDs);
            }
            ((Renterel.DataLayer.Tables.MutatieTableBase)DLTable).SetStatus(open, CommonTypes.MutatieStatus.Onbetaald);
            ((Renterel.DataLayer.Tables.MutatieTableBase)DLTable).SetStatus(closed, CommonTypes.MutatieStatus.Betaald);
            ((Renterel.DataLayer.Tables.MutatieTableBase)DLTable).SetStatus(halfClosed, CommonTypes.MutatieStatus.Deelsbetaald);
            // The buckets are written in the order Onbetaald, Betaald, Deelsbetaald, so an ID that
            // landed in more than one bucket keeps the last status written. The combined list is
            // returned and also used to evict those mutations from the cache.
            ids.Add(open);
            ids.Add(halfClosed);
            ids.Add(closed);
            // Evicts exactly the updated IDs, so cached copies do not keep showing the old status.
            RemoveFromCache(ids);
            return ids;
        }

		/// <summary>
		/// Loads the live rows of one booking number and year that involve the given code: type-1
		/// rows with it as rek, or type-2 rows with it as tgr. All of them are netted as a single
		/// group and all receive the same status.
		/// </summary>
		public CommonTypes.MutatieStatus UpdateFactuur(CommonTypes.Entities.B36 debCred, int boekNr, int boekJaar)
		{
			ClauseCollection systeemMutaties = new ClauseCollection();
			ClauseCollection deb = new ClauseCollection();
			ClauseCollection cred = new ClauseCollection();
			ClauseCollection orClauses = new ClauseCollection();
			// The OR group holds the two AND groups cred and deb, so a row qualifies through
			// either pairing of column and type.
			orClauses.ClauseType = ClauseCombinationType.Or;
			cred.InnerClause.Add(new Clause(ClauseEntity.Rek, debCred.Value, ClauseMatchType.Equals));
			cred.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals));
			orClauses.InnerClauses.Add(cred);
			deb.InnerClause.Add(new Clause(ClauseEntity.TgrNr, debCred.Value, ClauseMatchType.Equals));
			deb.InnerClause.Add(new Clause(ClauseEntity.Type, 2, ClauseMatchType.Equals));
			orClauses.InnerClauses.Add(deb);
			systeemMutaties.InnerClauses.Add(orClauses);
			systeemMutaties.InnerClause.Add(new Clause(ClauseEntity.BoekNr, boekNr, ClauseMatchType.Equals));
			systeemMutaties.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekJaar, ClauseMatchType.Equals));
			systeemMutaties.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
			CommonTypes.Clauses.Query q = new CommonTypes.Clauses.Query();
			q.Clauses.InnerClauses.Add(systeemMutaties);
			CommonTypes.Entities.MutatieCollection muts = _Select(q);
			// With no matching rows UpdateStatus sees an empty list and returns Betaald; that
			// value is returned, SetStatus gets an empty ID list, and the cache is left alone.
			CommonTypes.MutatieStatus status = this.UpdateStatus(muts);
			((Renterel.DataLayer.Tables.MutatieTableBase)DLTable).SetStatus(muts.IDs, status);
			// Clears the entire cache, unlike the per-ID eviction in the batch path.
			if(muts.IDs.Count > 0)
				ClearCache();
			return status;
		}

		/// <summary>
		/// Nets the amounts of one invoice group. Each Factuur adds its Bedrag when its rek is a
		/// debtor or creditor and subtracts it otherwise, and each Betaling does the opposite,
		/// based on its tgr. Factuur rows need a non-null Rek and Betaling rows a non-null Tgr.
		/// </summary>
		protected CommonTypes.MutatieStatus UpdateStatus(CommonTypes.Entities.MutatieCollection factuurMuts)
		{
			CommonTypes.Entities.Money openBedrag = new CommonTypes.Entities.Money(0);
			// Starts as Onbetaald; any payment turns it to Deelsbetaald, and a net of exactly zero
			// overrides both with Betaald.
			CommonTypes.MutatieStatus status = CommonTypes.MutatieStatus.Onbetaald;
			foreach(CommonTypes.Entities.Mutatie mut in factuurMuts)
			{
				if(mut.Type == CommonTypes.MutatieType.Factuur)
				{
					if(mut.Rek.IsDebiteurCrediteur)
					{
						openBedrag += mut.Bedrag;
					}
					else
					{
						openBedrag -= mut.Bedrag;
					}
				}
				else if(mut.Type == CommonTypes.MutatieType.Betaling)
				{
					if(mut.Tgr.IsDebiteurCrediteur)
					{
						openBedrag -= mut.Bedrag;
					}
					else
					{
						openBedrag += mut.Bedrag;
					}
					status = CommonTypes.MutatieStatus.Deelsbetaald;
				}
			}
			// Example: an invoice of 100 on a debtor rek gives +100; a payment of 40 with a debtor
			// tgr leaves 60, Deelsbetaald; another 60 reaches 0, Betaald. An overpayment leaves a
			// non-zero net and stays Deelsbetaald, while an empty group or a zero-amount invoice
			// nets to 0 and counts as Betaald.
			if(openBedrag == 0)
			{
				status = CommonTypes.MutatieStatus.Betaald;
			}
			return status;
		}
	}	
	
}
