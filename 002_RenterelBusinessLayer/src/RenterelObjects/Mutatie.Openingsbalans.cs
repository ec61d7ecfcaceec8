/*
 * Keeps bookkeeping mutations consistent when they are saved, and builds the opening balance of a
 * new fiscal year from the balances of the previous one. Before a save, PreUpdate removes linked
 * child mutations on delete, or fills in accounts, VAT, currency and description on insert and
 * update. After a save, PostUpdate clears cached entries, logs events and raises change
 * notifications, including for invoice mutations touched as a side effect. InsertOpeningsbalans
 * drives the year transition: it optionally deletes the old opening balance, then builds the new
 * mutations (open invoices first, then balance-sheet card totals) and writes them in batches. It
 * then optionally books zero entries for the opening-balance and VAT cards, and finally resets the
 * new year's balance list.
 */
using System;
using System.Data;
using CommonTypes.Entities;
using CommonTypes.Clauses;
using CommonTypes;
using MelriNor.Xml;
using System.Web;
using CommonTypes.Exceptions;
using MelriNor.Data;
using System.Globalization;
using Action = CommonTypes.Data.Action;
using DeletedBy = CommonTypes.Data.DeletedBy;

namespace Renterel.BusinessLayer.RenterelObjects
{
    /// <summary>
    /// Mutatie
    /// </summary>
    public partial class Mutatie : MutatieBase
    {

        #region Update and other interface operations

        /// <summary>
        /// Pre-update 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="action"></param>
        internal override void PreUpdate(CommonTypes.Entities.Mutatie item, CommonTypes.Data.Action action)
        {
            // Deleting a mutation also soft-deletes its non-deleted children, found by ParentID.
            // The cache is cleared on every delete, even when item is null.
            if (action == Action.Delete)
            {
                if (item != null)
                {
                    //----
                    // Bij het verwijderen ook de gekoppelde mutaties verwijderen.
                    //----
                    Query query_select = new Query();
                    query_select.Clauses.InnerClause.Add(new Clause(ClauseEntity.ParentID, item.ID, ClauseMatchType.Equals));
                    query_select.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

                    // Uses _Select rather than the query-building Select, so only the two clauses
                    // above filter the result.
                    MutatieCollection select_mutaties = _Select(query_select);

                    if (select_mutaties.Count > 0)
                    {
                        Delete(select_mutaties.IDs, DeletedBy.User);
                    }
                }

                ClearCache();
            }

            // The base step runs after child deletion and before the enrichment below, which
            // applies only to inserts and updates.
            base.PreUpdate(item, action);

            if (item != null && action != Action.Delete)
            {
                // Rek and Tgr may arrive as bare numbers, as the year-end routines below create
                // them; here they are resolved against the chart of accounts so the type checks
                // that follow can work.
                if (item.Tgr == null)
                {
                    item.Tgr = this.Administratie.Rekeningschema.Select(item.TgrNr);
                }
                if (item.Rek == null)
                {
                    item.Rek = this.Administratie.Rekeningschema.Select(item.RekNr);
                }

                if (item.Rek != null && item.Tgr != null)
                {
                    //----
                    // Overige, aan elkaar gekoppelde tegenrekeningen worden niet opgenomen
                    // in het overzicht BTW in/uit.
                    //----
                    if (item.Rek.Type == RekeningkaartType.BTW || item.Tgr.Type == RekeningkaartType.BTW)
                    {
                        // If either side is a VAT card, the whole amount counts as VAT. This is
                        // set before currency conversion, so Bedrag and Btw are converted together
                        // below.
                        item.Btw = item.Bedrag;
                    }

                    //----
                    // Openingsbalansen 
                    //----
                    if (item.Rek.Type == RekeningkaartType.Openingsbalans || item.Tgr.Type == RekeningkaartType.Openingsbalans)
                    {
                        // The flag is only ever set here, never cleared, so an item already marked
                        // stays marked even when neither card is an opening-balance card.
                        item.Openingsbalans = true;
                    }
                }

                // Valuta bepalen en bedragen omrekenen naar de systeemvaluta.
                CommonTypes.Entities.Valuta vInfo = Administratie.Valuta.SmartSelect(item.Bedrag.Code);
                if (vInfo != null)
                {
                    item.OriginalValuta = vInfo.Code3;
                }
                else
                {
                    item.OriginalValuta = Administratie.AdminValuta;
                }

                if (item.Bedrag != null)
                {
                    // The original amounts must be captured before ConvertValuta overwrites Bedrag
                    // and Btw with values in the administration currency.
                    item.OriginalBedrag = new Money(item.Bedrag.Value, item.OriginalValuta);
                }
                if (item.Btw != null)
                {
                    item.OriginalBtw = new Money(item.Btw.Value, item.OriginalValuta);
                }

                item.Bedrag = Administratie.ConvertValuta(item.Bedrag, Administratie.AdminValuta);
                item.Btw = Administratie.ConvertValuta(item.Btw, Administratie.AdminValuta);

                //----
                // BTW-code van de rekening of tegenrekening bepalen.
                //----
                B36 btwCode = null;

                // The VAT code comes from Rek when it is set, non-zero and Rek is not itself a VAT
                // card; otherwise from Tgr under the same conditions; otherwise 0. Example: Rek
                // has code 0 and Tgr has a non-zero code, so Tgr's code is used.
                if (item.Rek != null && item.Rek.BTWCode != null && item.Rek.BTWCode.Value != 0 && item.Rek.Type != RekeningkaartType.BTW)
                {
                    btwCode = item.Rek.BTWCode;
                }
                else if (item.Tgr != null && item.Tgr.BTWCode != null && item.Tgr.BTWCode.Value != 0 && item.Tgr.Type != RekeningkaartType.BTW)
                {
                    btwCode = item.Tgr.BTWCode;
                }

                // RekType toevoegen aan de record
                if (item.Rek != null)
                {
                    item.RekType = item.Rek.Type;
                }
                if (item.Tgr != null)
                {
                    item.TgrType = item.Tgr.Type;
                }

                if (btwCode == null)
                {
                    btwCode = new B36(0);
                }

                item.BTWCode = btwCode;

                if (item.Description == null)
                {
                    item.Description = "";
                }

                // The length test uses the trimmed text, so trailing spaces alone never cause a
                // cut. A 60-character description keeps its first 47 characters.
                if (item.Description.Trim().Length > 47)
                {
                    item.Description = item.Description.Substring(0, 47);
                }
            }

        }

        /// <summary>
        /// Post update
        /// </summary>
        /// <param name="items"></param>
        /// <param name="action"></param>
        internal override void PostUpdate(CommonTypes.Entities.MutatieCollection items, CommonTypes.Data.Action action)
        {
            // Collects IDs returned by UpdateFactuurMutatieStatus; these mutations are treated as
            // updated alongside the saved items.
            MelriNor.Data.IntCollection factuurIds = new MelriNor.Data.IntCollection();

            // During bulk inserts the invoice status pass is skipped, so factuurIds stays empty
            // and only the items themselves are reported.
            if (!BulkInsert)
            {
                factuurIds.Add(UpdateFactuurMutatieStatus(items));
            }
            if (action == Action.Update || action == Action.Delete)
            {
                // Inserted items are not removed from the cache, only updated or deleted ones.
                RemoveFromCache(items.IDs);
            }
            RemoveFromCache(factuurIds);

            // The event name combines a fixed prefix with the translated action; the payload is
            // the ID list as text.
            Administratie.AddEvent("mutatie_" + TranslateAction(action), items.IDs.ToString());

            if (factuurIds.Count > 0)
            {
                Administratie.AddEvent("mutatie_" + TranslateAction(Action.Update), factuurIds.ToString());
            }

            // Voeg een event toe aan de collector.
            OnMutatieChanged(action, items);

            if (factuurIds.Count > 0)
            {
                MutatieCollection updateItems = new MutatieCollection();
                // Adds an update notification only for IDs not already among the saved items, so
                // nothing is reported twice. Example: items {5,7} and factuurIds {7,9} give one
                // extra update for 9, sent as a stub Mutatie carrying only its ID.
                foreach (int id in factuurIds)
                {
                    if (items.Find(id) == null)
                    {
                        updateItems.Add(new CommonTypes.Entities.Mutatie(id));
                    }
                }
                OnMutatieChanged(Action.Update, updateItems); 
            }

        }

        /// <summary>
        /// posupdate van één item
        /// </summary>
        /// <param name="item"></param>
        /// <param name="action"></param>
        internal override void PostUpdate(CommonTypes.Entities.Mutatie item, CommonTypes.Data.Action action)
        {
            // Wraps the single item in a collection so both paths share the same cache, event and
            // notification logic.
            PostUpdate(new MutatieCollection(item), action);
        }
        #endregion // Update and other interface operations

        #region Are you looking for something?

        /// <summary>
        /// Geeft alle facturen van de meegegeven rekening en het meegegeven boekjaar. 
        /// </summary>
        /// <param name="debCred">
        /// Rekeningkaart code die er voor moet zorgen dat enkel alle facturen van de desbetreffende
        /// klant/leverancier worden geselecteerd. Indien null, dan geen rekening beperking.
        /// </param>
        /// <param name="boekjaar"></param>
        /// <returns></returns>
        public MutatieCollection GetOpenstaandePosten(B36 debCred, int boekjaar)
        {
            // Selects non-deleted invoice mutations of the given year whose status is at most 3,
            // oldest date first.
            Query query = new Query();
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Status, 3, ClauseMatchType.LessThanOrEqual));
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)MutatieType.Factuur, ClauseMatchType.Equals));
            if (debCred != null)
            {
                // Restricts to invoices booked on the given card; a null debCred leaves all cards
                // in.
                query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Rek, debCred.Value, ClauseMatchType.Equals));
            }
            query.OrderBy.Add(new OrderBy(ClauseEntity.Datum, Direction.Ascending));
            return ((MutatieBase)this).Select(query);
        }
        #endregion // Are you looking for something?

        #region Openingsbalans

        /// <summary>
        /// Voegt een regel toe om het overschot/tekort van een kaart naar de openingsbalans kaart terug te boeken.
        /// </summary>
        /// <param name="nieuwBoekjaar"></param>
        /// <param name="bronBoekjaar"></param>
        /// <param name="rekCode"></param>
        /// <param name="mutDatum"></param>
        public void OpeningsbalansWegboeken(int nieuwBoekjaar, int bronBoekjaar, string rekCode, Date mutDatum)
        {
            // An empty card code means nothing is configured, so no mutation is made.
            if (rekCode.Length == 0)
            {
                return;
            }

            // Haal de openingsbalans kaart op.
            CommonTypes.Entities.Rekeningkaart obKaart = Administratie.Rekeningschema.GetFirstType(RekeningkaartType.Openingsbalans);

            if (obKaart == null)
            {
                return;
            }

            // De rekeningkaart ophalen
            CommonTypes.Entities.Rekeningkaart rek = Administratie.Rekeningschema.Select(new B36(rekCode));

            if (rek == null)
            {
                return;
            }

            // Maak een clause waarbij we alle mutaties ophalen van de rekeningen van dit boekjaar.
            string clause = "<filters><boekjaar>" + nieuwBoekjaar + "</boekjaar></filters>";

            // Haal alle mutaties, facturen en betalingen van de kaart op.
            CommonTypes.Entities.Rekeningkaart bronKaart = Administratie.Rekeningschema.SelectRekeningkaartAndMutaties(obKaart.Code, clause, null, Administratie.AdminValuta);

            // Books the opposite of the opening-balance card's saldo onto the chosen card, with
            // the opening-balance card as counter account. Example: a saldo of 1500 gives a
            // mutation of -1500. Nothing is booked when the saldo is zero or the card has no
            // mutations.
            if (bronKaart.Mutaties.Count > 0 && bronKaart.Saldo != 0)
            {
                CommonTypes.Entities.Mutatie mut = CreateEmptyItem(nieuwBoekjaar);
                mut.Rek = rek;
                mut.RekNr = rek.Code;

                mut.Tgr = obKaart;
                mut.TgrNr = obKaart.Code;
                mut.BoekNr = 1;
                mut.Datum = mutDatum;
                mut.Description = "Openingsbalans saldo " + bronBoekjaar;
                mut.Bedrag = bronKaart.Saldo * (decimal)-1;
                mut.Btw = new Money(0);
                mut.Openingsbalans = true;
                Insert(mut);
            }
        }

        /// <summary>
        /// Voegt een regel toe om de BTW te nullen.
        /// </summary>
        /// <param name="nieuwBoekjaar"></param>
        /// <param name="bronBoekjaar"></param>
        /// <param name="rekCode"></param>
        /// <param name="mutDatum"></param>
        public void BTWWegboeken(int nieuwBoekjaar, int bronBoekjaar, string rekCode, Date mutDatum)
        {
            // With no card code configured, no VAT zero booking is made.
            if (rekCode.Length == 0)
            {
                return;
            }

            // Haal de BTW afrekeningskaart op.
            CommonTypes.Entities.Rekeningkaart rek = Administratie.Rekeningschema.Select(new B36(rekCode));

            if (rek == null)
            {
                return;
            }

            // Every VAT card on the balance-sheet side is checked; each non-zero saldo from the
            // source year gets one counter mutation.
            RekeningkaartCollection btwKaarten = Administratie.Rekeningschema.GetAllType(RekeningkaartType.BTW);
            MutatieCollection mutaties = new MutatieCollection();

            foreach (CommonTypes.Entities.Rekeningkaart kaart in btwKaarten)
            {
                // Alleen de kaarten met deze balansVW type kunnen nog nog echt tot de balans behoren.
                if (kaart.BalansVW == BalansVW.Balans)
                {
                    Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Saldo berekenen kaart " + kaart.Code + ": " + kaart.Description);

                    // Maak een clause waarbij we alle mutaties ophalen van de rekeningen van dit boekjaar.
                    ClauseCollection cc = new ClauseCollection();
                    cc.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, bronBoekjaar, ClauseMatchType.Equals));

                    // Haal het saldo op.
                    CommonTypes.Entities.Rekeningkaart saldoKaart = Administratie.Rekeningschema.SelectRekeningkaartAndMutaties(kaart.Code, cc, false, null, Administratie.AdminValuta, null);

                    if (saldoKaart.Saldo != 0 && saldoKaart.Type != RekeningkaartType.Openingsbalans)
                    {
                        CommonTypes.Entities.Mutatie mut = new CommonTypes.Entities.Mutatie();
                        mut.RekNr = rek.Code;
                        mut.TgrNr = saldoKaart.Code;
                        // The VAT card's saldo is reversed onto the settlement card given by
                        // rekCode, with the VAT card as counter account. Example: a saldo of -800
                        // becomes +800. Only numbers are set, and Rek and Tgr are left for
                        // PreUpdate to resolve.
                        mut.Bedrag = -saldoKaart.Saldo;
                        mut.Description = "BTW saldo " + bronBoekjaar;
                        mut.Boekjaar = nieuwBoekjaar;
                        mut.BoekNr = 1;
                        mut.Datum = mutDatum;
                        mut.Openingsbalans = true;
                        mut.Btw = new Money(0);
                        mutaties.Add(mut);
                    }
                }
            }

            // All VAT mutations are inserted in one call, which may be an empty collection.
            Insert(mutaties);
        }

        /// <summary>
        /// Maak een MutatieCollection aan met de lijst openingsbalansmutaties inclusief de mutaties.
        /// </summary>
        /// <param name="nieuwBoekjaar"></param>
        /// <param name="bronBoekjaar"></param>
        /// <param name="mutDatum"></param>
        /// <returns></returns>
        public MutatieCollection OpeningsBalansMutaties(int nieuwBoekjaar, int bronBoekjaar, Date mutDatum)
        {
            // A source year of 0 or less yields an empty collection and makes no lookups.
            if (bronBoekjaar > 0)
            {
                MutatieCollection mutaties = new MutatieCollection();

                // Haal de openingsbalans kaart op.
                CommonTypes.Entities.Rekeningkaart obKaart = Administratie.Rekeningschema.MaakOpeningsbalansKaart();

                // Open debtor and creditor items come first, one per invoice. This is why debtor
                // and creditor cards are skipped in the card loop below.
                mutaties.Add(MaakOpeningsbalansFacturen(bronBoekjaar, nieuwBoekjaar));

                #region Alle kaarten met saldo sinds OB opnieuw ophalen.

                Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Saldo berekenen");

                foreach (Index index in Administratie.Rekeningschema.RekeningschemaIndex.AllItems)
                {
                    CommonTypes.Entities.Rekeningkaart kaart = (CommonTypes.Entities.Rekeningkaart)index.Item;

                    // Alleen de kaarten met deze balansVW type kunnen nog nog echt tot de balans behoren.
                    if (kaart.BalansVW == BalansVW.Balans)
                    {
                        Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Saldo berekenen kaart " + kaart.Code + ": " + kaart.Description);

                        // Debtor and creditor cards are excluded here because their totals are
                        // already covered by the per-invoice mutations above.
                        if (kaart.Type != RekeningkaartType.Crediteur && kaart.Type != RekeningkaartType.Debiteur)
                        {
                            // Maak een clause waarbij we alle mutaties ophalen van de rekeningen van dit boekjaar.
                            ClauseCollection cc = new ClauseCollection();
                            cc.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, bronBoekjaar, ClauseMatchType.Equals));

                            // Haal het saldo op.
                            CommonTypes.Entities.Rekeningkaart saldoKaart = Administratie.Rekeningschema.SelectRekeningkaartAndMutaties(kaart.Code, cc, false, null, Administratie.AdminValuta, null);

                            // A card with a zero saldo gets no mutation, and the opening-balance
                            // card is never booked against itself. Example: a saldo of 250 gives
                            // -250 on that card.
                            if (saldoKaart.Saldo != 0 && saldoKaart.Type != RekeningkaartType.Openingsbalans)
                            {
                                CommonTypes.Entities.Mutatie mut = new CommonTypes.Entities.Mutatie();
                                mut.RekNr = saldoKaart.Code;
                                mut.TgrNr = obKaart.Code;
                                mut.Bedrag = -saldoKaart.Saldo;
                                // The card's description is appended only when it is not null.
                                mut.Description = "Openingsbalans" + (saldoKaart.Description != null ? " "+saldoKaart.Description : "");
                                mut.Boekjaar = nieuwBoekjaar;
                                mut.BoekNr = 1;
                                mut.Datum = mutDatum;
                                mut.Btw = new Money(0);
                                mut.Openingsbalans = true;
                                mutaties.Add(mut);
                            }
                        }
                    }
                }
                #endregion
                return mutaties;
            }

            return new MutatieCollection();
        }

        /// <summary>
        /// Geeft een collectie met openingsbalansmutaties terug voor alle nog openstaande debiteur/crediteur posten.
        /// </summary>
        /// <param name="bronBoekjaar"></param>
        /// <param name="doelBoekjaar"></param>
        /// <returns></returns>
        protected MutatieCollection MaakOpeningsbalansFacturen(int bronBoekjaar, int doelBoekjaar)
        {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Openstaande facturen verzamelen");

            CommonTypes.Entities.Rekeningkaart obKaart = Administratie.Rekeningschema.MaakOpeningsbalansKaart();
            MutatieCollection mutaties = new MutatieCollection();

            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, bronBoekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            // The first query selects the source year's invoices and the second its payments, each
            // sorted by BoekNr and then by card.
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, new MelriNor.Data.IntCollection((int)MutatieType.Factuur), ClauseMatchType.ListMatch));
            q.OrderBy.Add(new OrderBy(ClauseEntity.BoekNr));
            q.OrderBy.Add(new OrderBy(ClauseEntity.Rek));
            MutatieCollection verkopen = _Select(q);

            q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, bronBoekjaar, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, new MelriNor.Data.IntCollection((int)MutatieType.Betaling), ClauseMatchType.ListMatch));
            q.OrderBy.Add(new OrderBy(ClauseEntity.BoekNr));
            q.OrderBy.Add(new OrderBy(ClauseEntity.TgrNr));
            MutatieCollection inkopen = _Select(q);

            foreach (CommonTypes.Entities.Mutatie _teVerwerken in verkopen)
            {
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Saldo berekenen factuur " + _teVerwerken.BoekNr);
                MutatieCollection _bijbehorendeMutaties = new MutatieCollection();
                _bijbehorendeMutaties.Add(_teVerwerken);
                // A payment belongs to an invoice when they share BoekNr and the card numbers
                // match. A payment on a debtor or creditor card is matched by its Rek; any other
                // payment is matched by its Tgr against the invoice's RekNr.
                foreach (CommonTypes.Entities.Mutatie _checkMut in inkopen)
                {
                    // Voor debiteuren en crediteuren kijken we naar rek, voor de overige naar tgr.
                    if (_checkMut.Rek.Type == RekeningkaartType.Debiteur || _checkMut.Rek.Type == RekeningkaartType.Crediteur)
                    {
                        if (_checkMut.BoekNr == _teVerwerken.BoekNr && _checkMut.RekNr == _teVerwerken.RekNr)
                        {
                            _bijbehorendeMutaties.Add(_checkMut);
                        }
                    }
                    else
                    {
                        if (_checkMut.BoekNr == _teVerwerken.BoekNr && _checkMut.TgrNr == _teVerwerken.RekNr)
                        {
                            _bijbehorendeMutaties.Add(_checkMut);
                        }
                    }
                }

                Money _openBedrag = new Money(0.0M);

                // Open amount: an invoice adds its amount when its Rek is a debtor or creditor
                // card and subtracts it otherwise; a payment subtracts when its Tgr is a debtor or
                // creditor card and adds otherwise. Example: invoice 100 on a debtor card and
                // payment 60 with the debtor as Tgr leave 40.
                foreach (CommonTypes.Entities.Mutatie mut in _bijbehorendeMutaties)
                {
                    if (mut.Type == MutatieType.Factuur)
                    {
                        if (mut.Rek.IsDebiteurCrediteur)
                        {
                            _openBedrag = _openBedrag + mut.Bedrag;
                        }
                        else
                        {
                            _openBedrag = _openBedrag - mut.Bedrag;
                        }
                    }
                    else
                        if (mut.Type == MutatieType.Betaling)
                        {
                            if (mut.Tgr.IsDebiteurCrediteur)
                            {
                                _openBedrag = _openBedrag - mut.Bedrag;
                            }
                            else
                            {
                                _openBedrag = _openBedrag + mut.Bedrag;
                            }
                        }
                }

                // Fully paid invoices produce no mutation. Otherwise the open amount is carried
                // into the target year under the invoice's card, BoekNr, date and description.
                if (_openBedrag != 0)
                {
                    CommonTypes.Entities.Mutatie _obMut = new CommonTypes.Entities.Mutatie();
                    _obMut.RekNr = _teVerwerken.RekNr;
                    _obMut.TgrNr = obKaart.Code;
                    _obMut.Bedrag = _openBedrag;
                    _obMut.Description = _teVerwerken.Description;
                    _obMut.Boekjaar = doelBoekjaar;
                    _obMut.BoekNr = _teVerwerken.BoekNr;
                    _obMut.Datum = _teVerwerken.Datum;
                    _obMut.Btw = new CommonTypes.Entities.Money(0);
                    _obMut.OriginalBedrag = _openBedrag;
                    _obMut.OriginalValuta = _teVerwerken.OriginalValuta;

                    // Voor een nieuwe mutatie moet de optionele Guid veld leeggemaakt zijn.
                    _obMut.Guid = null;
                    // The carried-over item starts as unpaid, whatever the source invoice's status
                    // was.
                    _obMut.Status = MutatieStatus.Onbetaald;

                    mutaties.Add(_obMut);
                }
            }
            return mutaties;
        }

        /// <summary>
        /// Maak de openingsbalans met saldo's van vorig jaar.
        /// </summary>
        /// <param name="bronBoekjaar"></param>
        /// <param name="mutDatum"></param>
        /// <param name="verwijderOude"></param>
        public void InsertOpeningsbalans(int nieuwBoekjaar, int bronBoekjaar, Date mutDatum, bool verwijderOude)
        {
            if (bronBoekjaar > 0)
            {
                Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Openingsbalans (" + nieuwBoekjaar + ") maken...");

                // With verwijderOude set, all non-deleted opening-balance mutations of the new
                // year are removed first, so a rerun does not double the balance.
                if (verwijderOude)
                {
                    VerwijderOpeningsBalans(nieuwBoekjaar, DeletedBy.User);
                }

                MutatieCollection mutaties = OpeningsBalansMutaties(nieuwBoekjaar, bronBoekjaar, mutDatum);

                #region Mutaties opslaan
                MutatieCollection savingItems = new MutatieCollection();
                int teller = 0;

                Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Openingsbalans schrijven...");
                foreach (CommonTypes.Entities.Mutatie mut in mutaties)
                {
                    savingItems.Add(mut);
                    teller++;
                    // The check follows each add, so full batches hold 26 items. Example: 60
                    // mutations are written as 26, 26 and then the remaining 8 after the loop.
                    if (savingItems.Count > 25)
                    {
                        Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Openingsbalans " + teller.ToString(CultureInfo.InvariantCulture) + "/" + mutaties.Count.ToString(CultureInfo.InvariantCulture));
                        _Insert(savingItems, false);
                        savingItems.Clear();
                    }
                }

                if (savingItems.Count > 0)
                {
                    _Insert(savingItems, false);
                }
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Openingsbalans " + teller.ToString(CultureInfo.InvariantCulture) + "/" + mutaties.Count.ToString(CultureInfo.InvariantCulture));
                #endregion

                #region OB en BTW wegboeken
                // Een nulboeking uitvoeren op de OB.
                if (MelriNor.Conversions.StringToBool(Administratie.Settings.GetSetting("obnul")))
                {
                    OpeningsbalansWegboeken(nieuwBoekjaar, bronBoekjaar, Administratie.Settings.GetSetting("obnulkaart"), mutDatum);
                }

                // Een nulboeking uitvoeren op de BTW afrekening.
                if (MelriNor.Conversions.StringToBool(Administratie.Settings.GetSetting("btwnul")))
                {
                    BTWWegboeken(nieuwBoekjaar, bronBoekjaar, Administratie.Settings.GetSetting("btwnulkaart"), mutDatum);
                }
                #endregion

                // Nu het saldilijst volledig opnieuw opbouwen.
                Administratie.Saldilijst.ClearSaldilijst(nieuwBoekjaar);

                // Voeg een event toe aan de collector.
                OnMutatieChanged(Action.Update, mutaties);
            }
        }

        /// <summary>
        /// Verwijder alle mutaties van de openingsbalnas van het opgegeven boekjaar.
        /// </summary>
        /// <param name="boekjaar"></param>
        /// <param name="deletedBy"></param>
        protected void VerwijderOpeningsBalans(int boekjaar, DeletedBy deletedBy)
        {
            Query query = new Query();
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Openingsbalans, 1, ClauseMatchType.Equals));
            query.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
            // Only IDs are fetched, and all matching mutations are deleted in a single call.
            HierarchicalBaseEntityCollection mIDs = SelectID(query);
            Delete(mIDs.IDs, deletedBy);
        }
        #endregion // Openingsbalans

    } //class
} //namespace
