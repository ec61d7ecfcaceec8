/*
 * Manages invoices, orders, cash receipts and purchase documents for one administration on top of
 * FactuurBase and a FactuurTable. It loads them with their debtor address and lines, and saves
 * lines and addresses around each insert, update and delete. It numbers documents per fiscal year
 * and posts them to the ledger. Posting in ItemDoorboeken assigns a definitive number, validates
 * accounts and VAT groups through CheckFactuur, saves the item, creates ledger mutations through
 * MaakMutaties and adjusts article stock. Numbering reads and writes per-year counters on
 * Administratie.Boekjaar; when a number is already used by another document or mutation, it falls
 * back to the highest stored number plus one. Orders can become invoices one per order or combined
 * per debtor, and whole collections can be copied to another administration in batches through
 * Import.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MelriNor;
using MelriNor.Data;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Data;
using Renterel.BusinessLayer;
using Renterel.BusinessLayer.RenterelObjects;
using Renterel.DataLayer.Tables;
using CommonTypes.Clauses;
using Renterel.BusinessLayer.Report;
using Action = CommonTypes.Data.Action;
using DateTime = System.DateTime;

namespace Renterel.BusinessLayer.RenterelObjects
{
    /// <summary>
    /// One class handles every FactuurType. The item's Type field decides numbering, the posting
    /// account and which steps apply. Settings such as "defaultdeb", "omslagnr" and "defaultkas"
    /// are read afresh on each use rather than cached on the instance.
    /// </summary>
    public class Factuur : FactuurBase
    {

        /// <summary>
        /// Import is offered only when SystemRecordsOnly() reports false and at least one
        /// non-deleted row with a positive FactuurID exists. The query asks for a single ID because
        /// only existence matters here.
        /// </summary>
        public override bool CanImport()
        {
            if (SystemRecordsOnly())
            {
                return false;
            }
            else
            {
                Query q = new Query();
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.FactuurID, 0, ClauseMatchType.GreaterThan));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
                if (SelectID(q, 1).Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the header through DLTable.Select with false as second argument and fills in only
        /// the debtor's invoice address; this method does not load Regels, unlike PostSelect.
        /// Returns null when no row exists for the ID.
        /// </summary>
        public CommonTypes.Entities.Factuur SelectWithoutLines(Int32 id)
        {
            CommonTypes.Entities.Factuur factuur = DLTable.Select(id, false);
            if (factuur != null)
            {
                factuur.Debiteur.AdresFactuur = this.Administratie.Adres._Select(factuur.Debiteur.AdresFactuurID);
            }
            return factuur;
        }

        /// <summary>
        /// Collects the distinct invoice address IDs first, so all addresses come back in one
        /// Adres._Select call instead of one query per invoice. Each address is then attached by ID
        /// through Find. When no invoices are found, no address query is made.
        /// </summary>
        public FactuurCollection SelectWithoutLines(IntCollection ids)
        {
            FactuurCollection factuurs = DLTable.Select(ids, false);
            UniqueIntCollection adresids = new UniqueIntCollection();
            foreach (CommonTypes.Entities.Factuur f in factuurs)
            {
                adresids.Add(f.Debiteur.AdresFactuurID);
            }
            if (adresids.Count > 0)
            {
                CommonTypes.Entities.AdresCollection adressen = Administratie.Adres._Select(adresids);
                foreach (CommonTypes.Entities.Factuur f in factuurs)
                {
                    f.Debiteur.AdresFactuur = adressen.Find(f.Debiteur.AdresFactuurID);
                }
            }
            return factuurs;
        }

        /// <summary>
        /// Single-ID wrapper around the collection overload; returns null when the invoice does not
        /// exist.
        /// </summary>
        public CommonTypes.Entities.Factuur SelectWithFirstLine(Int32 id)
        {
            FactuurCollection factuurs = this.SelectWithFirstLine(new IntCollection(id));
            if (factuurs.Count > 0)
            {
                return factuurs[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the headers without lines, then asks FactuurRegels.SelectFirstLines for the
        /// requested IDs and attaches each returned line to the invoice with the same ID. Regels is
        /// created only when a line arrives for an invoice whose Regels is still null. The matching
        /// is a nested loop, so its cost grows with lines times invoices. When no headers are
        /// found, no line query is made.
        /// </summary>
        public FactuurCollection SelectWithFirstLine(IntCollection ids)
        {
            FactuurCollection facturen = this.SelectWithoutLines(ids);
            if (facturen.Count > 0)
            {
                CommonTypes.Entities.FactuurRegelCollection frcoll =
                    Administratie.FactuurRegels.SelectFirstLines(ids);
                foreach (CommonTypes.Entities.FactuurRegel fr in frcoll)
                {
                    foreach (CommonTypes.Entities.Factuur f in facturen)
                    {
                        if (f.ID == fr.FactuurID)
                        {
                            if (f.Regels == null)
                            {
                                f.Regels = new CommonTypes.Entities.FactuurRegelCollection();
                            }
                            f.Regels.Add(fr);
                        }
                    }
                }
            }

            return facturen;
        }

        /// <summary>
        /// Result of CheckFactuur and of posting. RegelKaarten means a revenue account used on the
        /// item does not exist. GeenDefaultDeb means the debtor has no ledger account and no
        /// default debtor is configured. OK lets posting continue.
        /// </summary>
        public enum FactuurCheckResult
        {
            RegelKaarten,
            GeenDefaultDeb,
            DebiteurKaart,
            OK
        }

        /// <summary>
        /// Scope of number uniqueness. NummerJaar requires a number to be unique per active fiscal
        /// year and type. NummerJaarDeb also narrows the used-number check and the maximum lookup
        /// to the debtor code.
        /// </summary>
        public enum FactuurNummerMode
        {
            NummerJaar,
            NummerJaarDeb
        }

        /// <summary>
        /// Builds an unsaved item of the given type. The date comes from the program date and a
        /// provisional number from the per-year source for that type; any type other than Order,
        /// Contantbon or Inkoop uses the invoice counter. The counters are only read here.
        /// GetDefinitief*VolgNr advances them when an item is posted.
        /// </summary>
        public CommonTypes.Entities.Factuur CreateEmptyItem(int boekjaar, int type)
        {
            CommonTypes.Entities.Factuur item = base.CreateEmptyItem();
            item.Datum = Administratie.BusinessLayer.GetProgramDate();
            switch (type)
            {
                case ((int)FactuurType.Order):
                    item.Nummer = this.GetOrderVolgNr(boekjaar);
                    break;
                case ((int)FactuurType.Contantbon):
                    item.Nummer = this.GetContantbonVolgNr(boekjaar);
                    break;
                case ((int)FactuurType.Inkoop):
                    item.Nummer = this.GetInkoopVolgNr(boekjaar);
                    break;
                default:
                    item.Nummer = this.GetFactuurVolgNr(boekjaar);
                    break;
            }

            item.Boekjaar = boekjaar;
            // The configured invoice currency is looked up in the known currency list. When it is
            // not there, a Valuta is built from the administration currency code instead, so
            // Valuta is never left null.
            item.Valuta = Administratie.Valuta.Valutas.FindCode3(Administratie.FactuurValuta);
            if (item.Valuta == null)
            {
                item.Valuta = new CommonTypes.Entities.Valuta(Administratie.AdminValuta);
            }

            item.Type = type;
            return item;
        }

        /// <summary>
        /// Completes a freshly read item. When a debtor snapshot was stored as XML with the
        /// invoice, that snapshot replaces the debtor from the row, but code, VAT number, name and
        /// invoice address ID are copied over from the row's debtor. After that, the invoice
        /// address, the lines, the debtor's ledger account and the currency are attached.
        /// </summary>
        internal override void PostSelect(CommonTypes.Entities.Factuur item)
        {
            // load the correct debiteur using XML , Obtain data from table
            if (item.DebXml != null)
            {
                CommonTypes.Entities.DebCred d = new CommonTypes.Entities.DebCred();
                // The stored XML string is parsed into a document, and DebCred.FromXml reads the
                // debtor fields from its root element.
                d.FromXml(new MelriNor.Xml.Document(item.DebXml).Root);
                d.Code = item.Debiteur.Code;
                d.BTWNummer = item.Debiteur.BTWNummer;
                d.Naam = item.Debiteur.Naam;
                d.AdresFactuurID = item.Debiteur.AdresFactuurID;
                item.Debiteur = d;
            }

            item.Debiteur.AdresFactuur = this.Administratie.Adres._Select(item.Debiteur.AdresFactuurID);
            // Lines are always reloaded here, so every read through this hook carries the full
            // line list that SetValuta below iterates.
            item.Regels = Administratie.FactuurRegels.SelectForFactuur(item.ID);

            if (item.Debiteur.Code != null)
            {
                item.Rekeningkaart = Administratie.Rekeningschema.Select(item.Debiteur.Code);
            }

            // Any item that already has a number is marked NummerLocked. _Insert and _Update check
            // that flag to keep the number instead of storing 0.
            if (item.Nummer != 0)
            {
                item.NummerLocked = true;
            }

            // With calculate false, SetValuta replaces the currency objects on the header and each
            // line without recomputing amounts.
            SetValuta(item, item.Valuta, false);
           
            base.PostSelect(item);
        }

        /// <summary>
        /// Replaces the item's currency with the matching entry from the currency list, or with a
        /// new Valuta of the same Code3 when the list has none, and passes that object to every
        /// line. A null valuta leaves item and lines unchanged. When valuta is given, f.Regels must
        /// be non-null, because it is iterated without a check.
        /// </summary>
        public void SetValuta(CommonTypes.Entities.Factuur f, CommonTypes.Entities.Valuta valuta, bool calculate)
        {
            if (valuta != null)
            {
                f.Valuta = this.Administratie.Valuta.Valutas.FindCode3(valuta.Code3);
                if (f.Valuta == null)
                {
                    f.Valuta = new CommonTypes.Entities.Valuta(valuta.Code3);
                }

                if (f.Valuta != null)
                {
                    foreach (CommonTypes.Entities.FactuurRegel regel in f.Regels)
                    {
                        this.Administratie.FactuurRegels.SetValuta(regel, f.Valuta, calculate);
                    }
                }
            }
        }

        /// <summary>
        /// Sets one field of an item from display text. Keys starting with "debiteur."
        /// (case-insensitive) go to DebCred without that nine-character prefix, so "debiteur.naam"
        /// arrives as "naam", and the ledger account is then reloaded from the debtor code. Other
        /// keys are matched exactly and case-sensitively; unknown keys change nothing.
        /// </summary>
        public void FromDisplayString(CommonTypes.Entities.Factuur item, string entityName,
                string value)
        {
            if (entityName.StartsWith("debiteur.", StringComparison.OrdinalIgnoreCase))
            {
                if (item.Debiteur == null)
                {
                    item.Debiteur = new CommonTypes.Entities.DebCred();
                }

                Administratie.DebCred.FromDisplayString(item.Debiteur, entityName.Substring(9), value);
                if (item.Debiteur != null)
                {
                    item.Rekeningkaart = Administratie.Rekeningschema.Select(item.Debiteur.Code);
                }
            }
            else if (entityName == "nummer")
            {
                item.Nummer = Conversions.StringToInt(value);
            }
            else if (entityName == "datum")
            {
                // The date is parsed with the configured date format. Text that does not parse
                // clears Datum to null rather than keeping the previous date.
                DateTime? d = Conversions.StringToDate(value, Administratie.BusinessLayer.DataFormat.DateFormat);
                if (d != null)
                {
                    item.Datum = new Date(d.Value);
                }
                else
                {
                    item.Datum = null;
                }
            }
            else if (entityName == "valuta")
            {
                // A new Valuta is built directly from the text, without looking the code up in the
                // currency list.
                item.Valuta = new CommonTypes.Entities.Valuta(value);
            }
        }

        /// <summary>
        /// Writes the lines after the header has been stored and has a positive ID. Lines are
        /// always written as new rows: on Insert every line is reset to ID 0 and linked to the
        /// header. On Update the stored lines are deleted first and then reinserted the same way,
        /// so line IDs change on every save. Other actions only reach the base hook.
        /// </summary>
        internal override void PostUpdate(CommonTypes.Entities.Factuur item, Action action)
        {
            if (item.ID > 0)
            {
                switch (action)
                {
                    case Action.Insert:
                        foreach (CommonTypes.Entities.FactuurRegel r in item.Regels)
                        {
                            r.ID = 0;
                            r.FactuurID = item.ID;
                        }
                        this.Administratie.FactuurRegels.InsertFactuur(item.Regels, item.ID);
                        break;

                    case Action.Update:
                        this.Administratie.FactuurRegels.DeleteFactuur(item.ID);
                        foreach (CommonTypes.Entities.FactuurRegel r in item.Regels)
                        {
                            r.ID = 0;
                            r.FactuurID = item.ID;
                        }
                        this.Administratie.FactuurRegels.InsertFactuur(item.Regels, item.ID);
                        break;
                }
            }
            base.PostUpdate(item, action);
        }

        /// <summary>
        /// For non-order items that are neither posted nor locked, the row is stored with number 0,
        /// so an unposted draft holds no number in the table. The in-memory number is restored
        /// afterwards for every non-order type. Example: a draft invoice showing 15 is written with
        /// 0 and still shows 15 to the caller. Orders keep their number both in the row and in
        /// memory.
        /// </summary>
        internal override TransactionResult _Insert(CommonTypes.Entities.Factuur item, bool keepCM)
        {
            int nummer = item.Nummer;
            if (item.Type != (int)FactuurType.Order && item.Doorgeboekt == 0 && !item.NummerLocked) // niet bij orders , niet doorgeboekt, of locked
            {
                item.Nummer = 0;
            }
            TransactionResult tr = base._Insert(item, keepCM);
            if (item.Type != (int)FactuurType.Order)
            {
                item.Nummer = nummer;
            }
            return tr;
        }

        /// <summary>
        /// Same rule as _Insert: unposted, unlocked non-order items are saved with number 0, and
        /// the object gets its number back after the base update.
        /// </summary>
        internal override TransactionResult _Update(CommonTypes.Entities.Factuur item, bool keepCM)
        {
            int nummer = item.Nummer;
            if (item.Type != (int)FactuurType.Order && item.Doorgeboekt == 0 && !item.NummerLocked) // niet bij orders , niet doorgeboekt, of locked
            {
                item.Nummer = 0;
            }

            TransactionResult tr = base._Update(item, keepCM);
            if (item.Type != (int)FactuurType.Order)
            {
                item.Nummer = nummer;
            }
            return tr;
        }

        /// <summary>
        /// Deletes the IDs one by one through the single-item Delete and adds up the rows each call
        /// reports. The progress text is updated after each item, for example "Factuur 3 / 10". The
        /// returned DeleteResult starts at 0 rows.
        /// </summary>
        public override DeleteResult Delete(IntCollection ids, DeletedBy deletedBy)
        {
            DeleteResult dr = new DeleteResult(0, ids);
            dr.Rows = 0;
            int i = 0;
            foreach(int id in ids)
            {
                DeleteResult r = Delete(id, deletedBy);
                dr.Rows += r.Rows;
                i++;
                Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Factuur " + i.ToString() + " / " + ids.Count.ToString());
            }
            return dr;
        }

        internal void Cleanup()
        {
        }

        /// <summary>
        /// Runs before a single header is written. On Delete it first purges the invoice address
        /// and deletes the lines; item may be null there and is then skipped. For other actions on
        /// non-purchase items, the debtor is serialised into DebXml, which PostSelect reads back,
        /// and the invoice address is saved. Purchase items skip the address and XML step.
        /// </summary>
        internal override void PreUpdate(CommonTypes.Entities.Factuur item, Action action)
        {
            if (action == Action.Delete)
            {
                if (item != null)
                {
                    this.Administratie.Adres.Purge(item.Debiteur.AdresFactuurID);

                    this.Administratie.FactuurRegels.DeleteFactuur(item.ID);
                }
            }
            else
            {
                if (item.Type != (int)FactuurType.Inkoop)
                {

                    if (item.Debiteur != null)
                    {
                        // xml omzetting
                        item.DebXml = item.Debiteur.ToXml();
                        // adres
                        if (item.Debiteur.AdresFactuur != null)
                        {
                            // The address object takes the ID held on the debtor, so that the
                            // insert or update below targets the matching row.
                            item.Debiteur.AdresFactuur.ID = item.Debiteur.AdresFactuurID;
                            if (item.Debiteur.AdresFactuurID == 0)
                            {
                                if (item.Debiteur.AdresFactuur != null)
                                {
                                    item.Debiteur.AdresFactuur.Type = (int)AdresType.Factuur;
                                    TransactionResult r = this.Administratie.Adres._Insert(item.Debiteur.AdresFactuur, false);
                                    // The new address ID is kept only when the insert reports a
                                    // positive Id; otherwise AdresFactuurID stays 0 and the next
                                    // save tries to insert again.
                                    if (r.Id > 0)
                                    {
                                        item.Debiteur.AdresFactuurID = r.Id;
                                    }
                                }
                            }
                            else
                            {
                                this.Administratie.Adres._Update(item.Debiteur.AdresFactuur, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Batch form for collections. It serialises every debtor to DebXml and splits the invoice
        /// addresses into new ones (ID 0) and existing ones, saving each group in one call. A
        /// second pass copies the IDs of the inserted address objects back onto their debtors.
        /// Unlike the single-item form it does not look at the action or the item type, and it
        /// expects a non-null Debiteur on every item.
        /// </summary>
        internal override void PreUpdate(FactuurCollection items, Action action)
        {
            AdresCollection addUpdate = new AdresCollection();
            AdresCollection addInsert = new AdresCollection();

            foreach (CommonTypes.Entities.Factuur i in items)
            {
                // xml omzetting
                i.DebXml = i.Debiteur.ToXml();

                // adres
                if (i.Debiteur.AdresFactuurID == 0)
                {
                    if (i.Debiteur.AdresFactuur != null)
                    {
                        i.Debiteur.AdresFactuur.Type = (int)AdresType.Factuur;
                        addInsert.Add(i.Debiteur.AdresFactuur);
                    }
                }
                else
                {
                    addUpdate.Add(i.Debiteur.AdresFactuur);
                }
            }

            if (addInsert.Count > 0)
            {
                Administratie.Adres._Insert(addInsert, false);
            }

            if (addUpdate.Count > 0)
            {
                Administratie.Adres._Update(addUpdate, false);
            }

            // This pass reads the address objects after the batch insert, so the debtor only gets
            // a nonzero AdresFactuurID if the insert set ID on the objects it was given.
            foreach (CommonTypes.Entities.Factuur i in items)
            {
                // adres
                if (i.Debiteur.AdresFactuurID == 0)
                {
                    if (i.Debiteur.AdresFactuur != null)
                    {
                        i.Debiteur.AdresFactuurID = i.Debiteur.AdresFactuur.ID;
                    }
                }
            }
        }

        /// <summary>
        /// Posts each listed item as a normal invoice in the given fiscal year. Items are loaded
        /// with _Select, and the per-item check results are not returned to the caller.
        /// </summary>
        public void FactuurDoorboeken(IntCollection ids, int boekjaar)
        {
            foreach (CommonTypes.Entities.Factuur f in _Select(ids))
            {
                this.FactuurDoorboeken(f, boekjaar);
            }
        }

        /// <summary>
        /// Posts each listed item as a cash receipt; as with invoices, the per-item check results
        /// are not returned.
        /// </summary>
        public void ContantbonDoorboeken(IntCollection ids, int boekjaar)
        {
            foreach (CommonTypes.Entities.Factuur f in this._Select(ids))
            {
                this.ContantbonDoorboeken(f, boekjaar);
            }
        }

        /// <summary>
        /// factuur van orders of contantbonnetjes naar facturen of orders
        /// </summary>
        public FactuurCheckResult FactuurDoorboeken(CommonTypes.Entities.Factuur f, int boekjaar)
        {
            // Ledger mutations are made unless the setting "maakmutatiesfact" is present and
            // converts to false; a missing or empty setting means they are made. The item is
            // posted as FactuurType.Normal whatever its current type, so an order posted here
            // becomes an invoice.
            bool maakMutaties = true;
            string mm = this.Administratie.Settings.GetSetting("maakmutatiesfact");
            if (mm.Length > 0)
            {
                maakMutaties = Conversions.StringToBool(mm);
            }

            return ItemDoorboeken(f, boekjaar, (int)FactuurType.Normal, maakMutaties);
        }

        public FactuurCheckResult ContantbonDoorboeken(CommonTypes.Entities.Factuur f, int boekjaar)
        {
            // Cash receipt counterpart: the setting "maakmutatiescont" controls whether mutations
            // are made, in the same way.
            bool maakMutaties = true;
            string mm = this.Administratie.Settings.GetSetting("maakmutatiescont");
            if (mm.Length > 0)
            {
                maakMutaties = Conversions.StringToBool(mm);
            }

            return ItemDoorboeken(f, boekjaar, (int)FactuurType.Contantbon, maakMutaties);
        }

        /// <summary>
        /// Validates an item before posting and adjusts VAT on article lines in place. Every
        /// account in Omzetkaarten must exist, otherwise the result is RegelKaarten. When the
        /// debtor code has no ledger account, a nonzero "defaultdeb" setting is required, otherwise
        /// GeenDefaultDeb. Article lines then take the VAT code of their revenue account and the
        /// percentage of that VAT group. Because the lines are changed, calling this alters the
        /// item even when nothing is saved afterwards.
        /// </summary>
        public FactuurCheckResult CheckFactuur(CommonTypes.Entities.Factuur f)
        {
            RekeningkaartCollection rks = new RekeningkaartCollection();
            foreach (B36 rek in f.Omzetkaarten)
            {
                CommonTypes.Entities.Rekeningkaart rk = this.Administratie.Rekeningschema.Select(rek);
                if (rk != null)
                {
                    rks.Add(rk);
                }
            }
            // Missing accounts are detected by comparing counts. Example: with three revenue
            // accounts of which one is unknown, rks holds two, 2 < 3, and the check fails.
            if (rks.Count < f.Omzetkaarten.Count)
            {
                return FactuurCheckResult.RegelKaarten;
            }
            if (this.Administratie.Rekeningschema.Select(f.Debiteur.Code) == null)
            {
                if (new B36(this.Administratie.Settings.GetSetting("defaultdeb")).Value == 0)
                {
                    return FactuurCheckResult.GeenDefaultDeb;
                }
            }

            foreach (CommonTypes.Entities.FactuurRegel fr in f.Regels)
            {
                switch (fr.Type)
                {
                    case (int)FactuurRegelType.Artikel:
                        bool btwupdated = false;
                        // When the revenue account exists and its VAT code differs from the
                        // line's, the account's code wins. The percentage is then refreshed from
                        // that VAT group, so code and rate stay consistent.
                        CommonTypes.Entities.Rekeningkaart k = this.Administratie.Rekeningschema.Select(fr.OmzetKaartNr);
                        if (k != null)
                        {
                            if (fr.BTWCode != k.BTWCode)
                            {
                                fr.BTWCode = k.BTWCode;
                                btwupdated = true;
                            }
                        }

                        // When no VAT group exists for the code, the line keeps its current
                        // percentage. Lines of other types are not touched at all.
                        CommonTypes.Entities.BTWGroep b = this.Administratie.BTWGroep.Select(fr.BTWCode);
                        if (b != null)
                        {
                            if (btwupdated)
                            {
                                fr.BTWPercentage = b.Percentage;
                            }
                            else
                            {
                                if (fr.BTWPercentage != b.Percentage)
                                {
                                    fr.BTWPercentage = b.Percentage;
                                }
                            }
                        }
                        break;
                }
            }

            return FactuurCheckResult.OK;
        }

        /// <summary>
        /// Removes the ledger mutations of an earlier posting before a re-post. For invoices the
        /// account is the old debtor code, replaced by "defaultdeb" when it is below "omslagnr" or
        /// its account is not a debtor/creditor account. For cash receipts the account is
        /// "defaultkas". Non-deleted Type 1 mutations with the old fiscal year, the old number as
        /// BoekNr and that account are deleted as System.
        /// </summary>
        protected void DeleteOudeFactuurMutaties(CommonTypes.Entities.Factuur f, CommonTypes.Entities.Factuur oud, int boekjaar, int type)
        {
            B36 curRek = null;
            if (type == (int)FactuurType.Normal)
            {
                B36 defaultRek = new B36(this.Administratie.Settings.GetSetting("defaultdeb"));
                B36 omslag = new B36(this.Administratie.Settings.GetSetting("omslagnr"));
                curRek = oud.Debiteur.Code;
                // This is the same account choice MaakFacuurMutaties makes, so the query finds the
                // mutations booked on the account the earlier posting used.
                if (curRek < omslag)
                {
                    curRek = defaultRek;
                }
                else
                {
                    CommonTypes.Entities.Rekeningkaart k = this.Administratie.Rekeningschema.Select(curRek);
                    if (k != null && !k.IsDebiteurCrediteur)
                    {
                        curRek = defaultRek;
                    }
                }
            }
            else if (type == (int)FactuurType.Contantbon)
            {
                string aKas = this.Administratie.Settings.GetSetting("defaultkas");
                if (aKas.Length > 0)
                {
                    curRek = new B36(aKas);
                }
            }

            // Other types, or a cash receipt without a "defaultkas" setting, leave curRek null,
            // and nothing is deleted.
            if (curRek == null)
            {
                return;
            }

            Query z = new Query();
            z.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals));
            z.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, oud.Boekjaar, ClauseMatchType.Equals));
            z.Clauses.InnerClause.Add(new Clause(ClauseEntity.Rek, curRek.Value, ClauseMatchType.Equals));
            z.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, oud.Nummer, ClauseMatchType.Equals));
            z.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

            HierarchicalBaseEntityCollection mutaties = this.Administratie.Mutatie._SelectID(z, 99999);
            if (mutaties.Count > 0)
            {
                this.Administratie.Mutatie._Delete(mutaties.IDs, DeletedBy.System);
            }
        }

        protected FactuurCheckResult ItemDoorboeken(CommonTypes.Entities.Factuur f, int boekjaar, int type, bool maakMutaties)
        {
            // Re-posting an item that is already posted only happens with the master setting
            // "bewerkdoorgeboekt". It is checked first; the old posting is then undone: stock from
            // the stored lines is reversed, and when ledger entries are made the old entries are
            // deleted.
            bool bewerkDoorgeboekt = Conversions.StringToBool(Administratie.BusinessLayer.Master.Settings.GetSetting("bewerkdoorgeboekt"));
            // keepNumber is set to false only on a re-post. In that case the item keeps its
            // current number as is, and no definitive number is drawn from the counters.
            bool keepNumber = true;
            if (bewerkDoorgeboekt && f.Doorgeboekt == 1)
            {
                // On a re-post the item is checked before anything is undone, so a failing check
                // leaves stock and the old mutations untouched.
                FactuurCheckResult vooraf = this.CheckFactuur(f);
                if (vooraf != FactuurCheckResult.OK)
                {
                    return vooraf;
                }
                // The stored version is read again because its lines, not the edited ones, hold
                // the quantities that were booked on stock at the earlier posting.
                CommonTypes.Entities.Factuur oudFactuur = Administratie.Facturen._Select(f.ID);
                f.Doorgeboekt = 0;
                keepNumber = false;
                //voorraden gelijktrekken met oude factuur
                foreach (CommonTypes.Entities.FactuurRegel regel in oudFactuur.Regels)
                {
                    if (regel.Artikel != null)
                    {
                        // Negating the stored quantity reverses the earlier booking. Example: an
                        // old line of 4 units calls UpdateVoorraad with -4, and the posting below
                        // adds the new line's quantity again.
                        this.Administratie.Artikelen.UpdateVoorraad(regel.ArtikelNummer, regel.Aantal * -1);
                    }
                }

                if (maakMutaties)
                {
                    DeleteOudeFactuurMutaties(f, oudFactuur, boekjaar, type);
                }
            }

            // The fiscal year is set before numbering because GetDefinitief*VolgNr read and
            // advance the counter of f.Boekjaar.
            f.Boekjaar = boekjaar;
            if (keepNumber)
            {
                // Only Normal and Contantbon draw a definitive number here; other target types
                // keep the number they have.
                if (type == (int)FactuurType.Normal)
                {
                    f.Nummer = this.GetDefinitiefFactuurVolgNr(f, FactuurNummerMode.NummerJaar);
                }
                else if (type == (int)FactuurType.Contantbon)
                {
                    f.Nummer = this.GetDefinitiefContantVolgNr(f, FactuurNummerMode.NummerJaar);
                }
            }

            // check rekeningkaarten en btw groepen
            FactuurCheckResult chk = this.CheckFactuur(f);
            // Only an OK check saves the item as posted with the target type, makes the mutations
            // and books stock; any other result is returned without saving.
            if (chk == FactuurCheckResult.OK)
            {
                f.Doorgeboekt = 1;
                f.Type = type;
                // An ID of 0 means the item has no row yet, so it is inserted; otherwise its
                // existing row is updated.
                if (f.ID == 0)
                {
                    this.Insert(f, false);
                }
                else
                {
                    this.Update(f, false);
                }

                // Mutations are made after the save, so they carry the final number, date and
                // fiscal year that were just stored.
                if (type == (int)FactuurType.Normal)
                {
                    if (maakMutaties)
                    {
                        this.MaakFacuurMutaties(f);
                    }
                }
                else if (type == (int)FactuurType.Contantbon)
                {
                    if (maakMutaties)
                    {
                        this.MaakContantbonMutaties(f);
                    }
                }

                //voorraad bijwerken
                foreach (CommonTypes.Entities.FactuurRegel regel in f.Regels)
                {
                    // Only lines with an Artikel change stock; text lines and lines without an
                    // article are skipped.
                    if (regel.Artikel != null)
                    {
                        this.Administratie.Artikelen.UpdateVoorraad(regel.ArtikelNummer, regel.Aantal);
                    }
                }
            }

            return chk;
        }

        /// <summary>
        /// Picks the account that receives an invoice posting. The debtor code is used when it is
        /// at or above "omslagnr" and its ledger account is a debtor/creditor account; otherwise
        /// "defaultdeb" is used. A code at or above the threshold whose account cannot be found is
        /// kept as is. The debtor name becomes the mutation description.
        /// </summary>
        protected void MaakFacuurMutaties(CommonTypes.Entities.Factuur f)
        {
            B36 defaultRek = new B36(this.Administratie.Settings.GetSetting("defaultdeb"));
            B36 omslag = new B36(this.Administratie.Settings.GetSetting("omslagnr"));
            B36 curRek = f.Debiteur.Code;
            if (curRek < omslag)
            {
                curRek = defaultRek;
            }
            else if (curRek == omslag || curRek > omslag)
            {
                CommonTypes.Entities.Rekeningkaart k = this.Administratie.Rekeningschema.Select(curRek);
                if (k != null && !k.IsDebiteurCrediteur)
                {
                    curRek = defaultRek;
                }
            }

            this.MaakMutaties(f, curRek, f.Debiteur.Naam);
        }

        protected void MaakContantbonMutaties(CommonTypes.Entities.Factuur f)
        {
            // Cash receipts post on "defaultkas". The description comes from "contantdesc",
            // falling back to "Contant", but a non-empty debtor name wins over both. Without
            // "defaultkas" no mutation is made.
            string aKas = this.Administratie.Settings.GetSetting("defaultkas");
            string cDesc = this.Administratie.Settings.GetSetting("contantdesc");
            if (cDesc.Length == 0)
            {
                cDesc = "Contant";
            }

            if ((f.Debiteur.Naam != null) && (f.Debiteur.Naam.Length > 0))
            {
                cDesc = f.Debiteur.Naam;
            }

            if (aKas.Length > 0)
            {
                B36 aKasRek = new B36(aKas);
                this.MaakMutaties(f, aKasRek, cDesc);
            }
        }

        /// <summary>
        /// Books the item's revenue against mutRek. With one revenue account, a single mutation
        /// runs from mutRek to that account. With several, a parent mutation runs from mutRek to a
        /// split account from MaakVerkoopSplitsingKaart, and one child per revenue account runs
        /// from the split account to that account. No revenue accounts means no mutation, and with
        /// no split account nothing is booked.
        /// </summary>
        protected void MaakMutaties(CommonTypes.Entities.Factuur f, B36 mutRek, string Description)
        {
            if (f.Omzetkaarten.Count > 0)
            {
                if (f.Omzetkaarten.Count > 1)
                {
                    // split mutaties, maak mutaties jaar voor hoofd rekening
                    CommonTypes.Entities.Rekeningkaart splitsingsKaart = this.Administratie.Rekeningschema.MaakVerkoopSplitsingKaart();
                    if (splitsingsKaart != null)
                    {
                        // With a non-Binnenland account the parent carries the total minus VAT and the
                        // child lines carry net amounts with zero VAT. Otherwise the parent
                        // carries the gross total and each child line its gross amount with the
                        // VAT split out.
                        bool btw = false;
                        CommonTypes.Entities.Mutatie parent = this.Administratie.Mutatie.CreateEmptyItem(f.Boekjaar);
                        parent.RekNr = mutRek;
                        parent.Rek = this.Administratie.Rekeningschema.Select(parent.RekNr);
                        // The parent tests only the SubType of mutRek's account, while the
                        // single-account branch below also requires a debtor/creditor account and
                        // a normal invoice.
                        if ((parent.Rek != null) && (parent.Rek.SubType != RekeningkaartSubtype.Binnenland))
                        {
                            btw = true;
                        }
                        parent.TgrNr = splitsingsKaart.Code;
                        // Amounts are rounded to two decimals with midpoint away from zero; for
                        // example 10.005 becomes 10.01 and -10.005 becomes -10.01.
                        parent.Bedrag = new Money(Math.Round(f.Totaal.Value, 2, MidpointRounding.AwayFromZero), f.Valuta.Code3);
                        if (btw)
                        {
                            parent.Bedrag = new Money(Math.Round(f.Totaal.Value - f.TotaalBtw.Value, 2, MidpointRounding.AwayFromZero), f.Valuta.Code3);
                        }
                        parent.Btw = new Money(0, f.Valuta.Code3);
                        parent.Datum = f.Datum;
                        parent.Description = Description;
                        parent.BoekNr = f.Nummer;
                        parent.Guid = null;

                        // Children are made only when the parent insert reports a positive ID,
                        // because each child stores that ID as ParentID.
                        TransactionResult p = this.Administratie.Mutatie._Insert(parent, false);
                        if (p.Id > 0)
                        {
                            MutatieCollection ml = new MutatieCollection();
                            foreach (B36 r in f.Omzetkaarten)
                            {
                                CommonTypes.Entities.Mutatie m = this.Administratie.Mutatie.CreateEmptyItem(f.Boekjaar);
                                m.RekNr = splitsingsKaart.Code;

                                m.TgrNr = r;
                                if (btw)
                                {
                                    m.Bedrag = f.OmzetkaartBedrag(r);
                                    m.Btw = new Money(0, f.Valuta.Code3);
                                }
                                else
                                {
                                    m.Bedrag = f.OmzetkaartBedrag(r) + f.OmzetkaartBtwBedrag(r);
                                    m.Btw = f.OmzetkaartBtwBedrag(r);
                                }
                                m.Bedrag = new Money(Math.Round(m.Bedrag.Value, 2, MidpointRounding.AwayFromZero), f.Valuta.Code3);
                                m.Btw = new Money(Math.Round(m.Btw.Value, 2, MidpointRounding.AwayFromZero), f.Valuta.Code3);

                                m.Datum = f.Datum;
                                m.Description = Description;
                                m.BoekNr = f.Nummer;
                                m.ParentID = p.Id;
                                m.Guid = null;
                                ml.Add(m);
                            }

                            // Children are rounded one by one, so their sum can miss the parent
                            // amount by cents. The difference is spread evenly and the remainder
                            // goes to the first child. Example: parent 100.00, three children
                            // summing 99.99, difference 0.01; the fix of 0.01/3 rounds to 0.00, so
                            // the loop changes nothing and the first child gets the whole 0.01.
                            // With a difference of 0.06, each child gets 0.02 and the remainder is
                            // 0.
                            if (ml.Saldo != parent.Bedrag.Value)
                            {
                                decimal dSaldo = parent.Bedrag.Value - ml.Saldo.Value;
                                decimal fix = Math.Round(dSaldo / ml.Count, 2, MidpointRounding.AwayFromZero);
                                for(int i = 0; i < ml.Count; i++)
                                {
                                    // The Bedrag object is changed in place. This only touches the
                                    // intended child because the rounding step above gave every
                                    // child its own Money instance.
                                    ml[i].Bedrag.Value += fix;
                                    dSaldo -= fix;
                                }
                                ml[0].Bedrag.Value += dSaldo;
                            }

                            // All children are inserted in one call, after the correction.
                            this.Administratie.Mutatie._Insert(ml, false);
                        }
                    }
                }
                else
                {
                    bool btw = false;
                    // In the shown posting path, CheckFactuur has confirmed every revenue account
                    // exists before this runs; rk is used below without a null check.
                    CommonTypes.Entities.Rekeningkaart rk = this.Administratie.Rekeningschema.Select(f.Omzetkaarten[0]);
                    CommonTypes.Entities.Mutatie m = this.Administratie.Mutatie.CreateEmptyItem(f.Boekjaar);
                    m.RekNr = mutRek;
                    m.Rek = this.Administratie.Rekeningschema.Select(m.RekNr);
                    // In the single-account case VAT stays out of the amount only for normal
                    // invoices on a non-Binnenland debtor/creditor account. Cash receipts always post
                    // gross with VAT.
                    if ((f.Type == (int)FactuurType.Normal) &&
                        (m.Rek != null) &&
                        (m.Rek.IsDebiteurCrediteur)
                        && (m.Rek.SubType != RekeningkaartSubtype.Binnenland))
                    {
                        btw = true;
                    }
                    m.TgrNr = rk.Code;
                    if (btw)
                    {
                        // Without the VAT split the amount is gross. Example: net 100.00 and VAT
                        // 21.00 give Bedrag 121.00 with Btw 21.00; with the split, Bedrag is
                        // 100.00 and Btw 0.
                        m.Bedrag = f.OmzetkaartBedrag(f.Omzetkaarten[0]);
                        m.Btw = new Money(0, f.Valuta.Code3);
                    }
                    else
                    {
                        m.Bedrag = f.OmzetkaartBedrag(f.Omzetkaarten[0]) + f.OmzetkaartBtwBedrag(f.Omzetkaarten[0]);
                        m.Btw = f.OmzetkaartBtwBedrag(f.Omzetkaarten[0]);
                    }
                    m.Datum = f.Datum;
                    m.Description = Description;
                    m.BoekNr = f.Nummer;
                    m.Guid = null;

                    this.Administratie.Mutatie._Insert(m, false);
                }
            }
        }

        /// <summary>
        /// Stores the next cash receipt number for the year. The Get/Set pairs below all keep their
        /// per-year counters on Administratie.Boekjaar.
        /// </summary>
        public void SetContantbonVolgNr(int boekjaar, int nummer)
        {
            this.Administratie.Boekjaar.SetContantbonVolgNr(boekjaar, nummer);
        }

        /// <summary>
        /// Purchase numbers have no stored counter. The result is the highest number among Inkoop
        /// items plus one, or 1 when none exist. The query filters on type only, so the sequence
        /// runs over all fiscal years rather than the one passed in.
        /// </summary>
        public int GetInkoopVolgNr(int boekjaar)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)FactuurType.Inkoop, ClauseMatchType.Equals));
            q.OrderBy.Add(new OrderBy(ClauseEntity.FactuurNummer, Direction.Descending));
            FactuurCollection items = this.Select(q, 1);
            if (items.Count == 0)
            {
                return 1;
            }
            return items[0].Nummer + 1;
        }

        /// <summary>
        /// Returns the stored counter for the year, or 1 when it is zero or negative, as for a year
        /// without a counter yet.
        /// </summary>
        public int GetContantbonVolgNr(int boekjaar)
        {
            int cnr = this.Administratie.Boekjaar.GetContantbonVolgNr(boekjaar);
            if (cnr > 0)
            {
                return cnr;
            }
            return 1;
        }

        public void SetFactuurVolgNr(int boekjaar, int nummer)
        {
            this.Administratie.Boekjaar.SetFactuurVolgNr(boekjaar, nummer);
        }

        /// <summary>
        /// Same rule as the cash receipt counter: the stored invoice counter, or 1 when it is not
        /// positive.
        /// </summary>
        public int GetFactuurVolgNr(int boekjaar)
        {
            int cnr = this.Administratie.Boekjaar.GetFactuurVolgNr(boekjaar);
            if (cnr > 0)
            {
                return cnr;
            }
            return 1;
        }

        public void SetOrderVolgNr(int boekjaar, int nummer)
        {
            this.Administratie.Boekjaar.SetOrderVolgNr(boekjaar, nummer);
        }

        /// <summary>
        /// Same rule for orders: the stored order counter, or 1 when it is not positive.
        /// </summary>
        public int GetOrderVolgNr(int boekjaar)
        {
            int cnr = this.Administratie.Boekjaar.GetOrderVolgNr(boekjaar);
            if (cnr > 0)
            {
                return cnr;
            }
            return 1;
        }

        /// <summary>
        /// Gives a posted invoice its final number. An item without a number first takes the year
        /// counter; CheckFactuurNr replaces it with max+1 if it is already used, and the counter is
        /// set to the result plus one. Example: counter 42 and number 0 try 42; if 42 is taken and
        /// 57 is the highest used, 58 is returned and the counter becomes 59. A free number 10
        /// entered by hand returns 10 and sets the counter to 11.
        /// </summary>
        public int GetDefinitiefFactuurVolgNr(CommonTypes.Entities.Factuur fact, FactuurNummerMode fnm)
        {
            if (fact.Nummer == 0)
            {
                fact.Nummer = this.GetFactuurVolgNr(fact.Boekjaar);
            }
            // The used-number check and the maximum lookup work on the active fiscal year, while
            // the counter is read and written for fact.Boekjaar.
            int curFactNr = this.CheckFactuurNr(fact, fnm, true);

            this.SetFactuurVolgNr(fact.Boekjaar, curFactNr + 1);
            return curFactNr;
        }

        /// <summary>
        /// Order counterpart of GetDefinitiefFactuurVolgNr, with the same read, check and advance
        /// steps on the order counter.
        /// </summary>
        public int GetDefinitiefOrderVolgNr(CommonTypes.Entities.Factuur fact, FactuurNummerMode fnm)
        {
            if (fact.Nummer == 0)
            {
                fact.Nummer = this.GetOrderVolgNr(fact.Boekjaar);
            }
            int curFactNr = this.CheckOrderNr(fact, fnm, true);

            this.SetOrderVolgNr(fact.Boekjaar, curFactNr + 1);
            return curFactNr;
        }

        /// <summary>
        /// Cash receipt counterpart, using the cash receipt counter and the Contantbon type.
        /// </summary>
        public int GetDefinitiefContantVolgNr(CommonTypes.Entities.Factuur fact, FactuurNummerMode fnm)
        {
            if (fact.Nummer == 0)
            {
                fact.Nummer = this.GetContantbonVolgNr(fact.Boekjaar);
            }
            int curFactNr = this.CheckContantbonNr(fact, fnm, true);

            this.SetContantbonVolgNr(fact.Boekjaar, curFactNr + 1);
            return curFactNr;
        }

        // zoekt of combinatie fact/mut nummer bestaat
        private bool NummerGebruikt(CommonTypes.Entities.Factuur f, FactuurNummerMode fnm, int type, bool definitief)
        {
            // FactNr_JaarDeb vereist
            if (f.Debiteur.Code == null)
            {
                // A missing debtor code is replaced by code 0 on the item itself, so this check
                // changes the item; code 0 also disables the debtor filters below.
                f.Debiteur.Code = new B36(0);
            }

            //check Facturen
            Query q = new Query();
            // First query: another non-deleted item of the same type with this number in the
            // active fiscal year. The FactuurID NotEqual clause keeps the item from matching its
            // own row. In NummerJaarDeb mode only items of the same debtor count.
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.FactuurNummer, f.Nummer, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.FactuurID, f.ID, ClauseMatchType.NotEqual));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, type, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, Administratie.Boekjaar.ActiefBoekjaar.Jaar, ClauseMatchType.Equals));
            if (fnm == FactuurNummerMode.NummerJaarDeb)
            {
                if (f.Debiteur.Code.Value != 0)
                {
                    q.Clauses.InnerClause.Add(new Clause(ClauseEntity.DebCode, f.Debiteur.Code.Value, ClauseMatchType.Equals));
                }
            }
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            if (this.SelectID(q, 1).Count > 0)
            {
                return true;
            }

            //check MUTATIES
            q = new Query();
            // Second query: non-deleted Type 1 mutations in the active year with this number as
            // BoekNr, and in NummerJaarDeb mode only those on or against the debtor account. A
            // mutation blocks the number only when its account or counter account is a
            // debtor/creditor account, so other bookings with the same BoekNr do not.
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.BoekNr, f.Nummer, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 1, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, Administratie.Boekjaar.ActiefBoekjaar.Jaar, ClauseMatchType.Equals));
            if (fnm == FactuurNummerMode.NummerJaarDeb)
            {
                B36 debNr = f.Debiteur.Code;
                // For a definitive number, a debtor code below "omslagnr" is mapped to
                // "defaultdeb", the account a posting would use, before the mutations are
                // searched.
                if (definitief)
                {
                    B36 defaultRek = new B36(this.Administratie.Settings.GetSetting("defaultdeb"));
                    B36 omslag = new B36(this.Administratie.Settings.GetSetting("omslagnr"));
                    if (debNr < omslag)
                    {
                        debNr = defaultRek;
                    }
                }
                if (debNr.Value != 0)
                {
                    ClauseCollection orclauses = new ClauseCollection();
                    orclauses.ClauseType = ClauseCombinationType.Or;
                    orclauses.InnerClause.Add(new Clause(ClauseEntity.Rek, debNr.Value, ClauseMatchType.Equals));
                    orclauses.InnerClause.Add(new Clause(ClauseEntity.TgrNr, debNr.Value, ClauseMatchType.Equals));
                    q.Clauses.InnerClauses.Add(orclauses);
                }
            }
            foreach (CommonTypes.Entities.Mutatie m in this.Administratie.Mutatie.Select(q))
            {
                if (m.Rek.IsDebiteurCrediteur || m.Tgr.IsDebiteurCrediteur)
                {
                    return true;
                }
            }
            return false;
        }

        private int SelectMaxNr(int boekjaar, int type)
        {
            return this.SelectMaxNr(boekjaar, null, type);
        }

        /// <summary>
        /// Highest number in use for the year and type, optionally per debtor. The table maximum
        /// always counts. For Normal and Contantbon, when Mutatie.CheckFactNrUnique returns true,
        /// curMutNr equals the table maximum; when it returns false, the highest mutation number is
        /// fetched. The larger value is returned. Example: table 57 and mutations 60 give 60.
        /// </summary>
        private int SelectMaxNr(int boekjaar, B36 debNr, int type)
        {
            int curFactNr;
            if (debNr == null)
            {
                curFactNr = _SelectMaxNr(boekjaar, type);
            }
            else
            {
                curFactNr = this._SelectMaxNr(boekjaar, debNr, type);
            }

            int curMutNr = 0;

            // Only Normal and Contantbon items are booked as mutations, so only their numbers are
            // also compared against mutation numbers.
            if ((type == (int)FactuurType.Normal) || (type == (int)FactuurType.Contantbon))
            {
                if (!Administratie.Mutatie.CheckFactNrUnique(curFactNr, boekjaar, debNr))
                {
                    if (debNr == null)
                    {
                        curMutNr = Administratie.Mutatie.SelectMaxFactNr(boekjaar);
                    }
                    else
                    {
                        curMutNr = Administratie.Mutatie.SelectMaxFactNr(boekjaar, debNr);
                    }
                }
                else
                {
                    curMutNr = curFactNr;
                }
            }

            return Math.Max(curFactNr, curMutNr);
        }

        /// <summary>
        /// Hands the lookup to the table's SelectMaxFactNr, passing the debtor's numeric value when
        /// a debtor is given.
        /// </summary>
        internal int _SelectMaxNr(int boekjaar, B36 debNr, int type)
        {
            if (debNr == null)
            {
                return DLTable.SelectMaxFactNr(boekjaar, type);
            }
            else
            {
                return DLTable.SelectMaxFactNr(boekjaar, debNr.Value, type);
            }
        }

        internal int _SelectMaxNr(int boekjaar, int type)
        {
            return DLTable.SelectMaxFactNr(boekjaar, type);
        }

        /// <summary>
        /// Check op dubbelingen in Factuurnummers en Mutatienummers
        /// </summary>
        public int CheckOrderNr(CommonTypes.Entities.Factuur fact, FactuurNummerMode fnm, bool definitief)
        {
            return CheckNummer(fact, fnm, (int)FactuurType.Order, definitief);
        }

        public int CheckContantbonNr(CommonTypes.Entities.Factuur fact, FactuurNummerMode fnm, bool definitief)
        {
            return CheckNummer(fact, fnm, (int)FactuurType.Contantbon, definitief);
        }

        public int CheckFactuurNr(CommonTypes.Entities.Factuur fact, FactuurNummerMode fnm, bool definitief)
        {
            return CheckNummer(fact, fnm, (int)FactuurType.Normal, definitief);
        }

        /// <summary>
        /// Returns the item's own number when NummerGebruikt finds no clash, otherwise the highest
        /// used number in the active year plus one, per debtor in NummerJaarDeb mode. Only one step
        /// is taken: the max+1 result is not checked again. The item's number is not changed here;
        /// callers assign the returned value.
        /// </summary>
        protected int CheckNummer(CommonTypes.Entities.Factuur fact, FactuurNummerMode fnm, int type, bool definitief)
        {
            int curFactNr = fact.Nummer;

            switch (fnm)
            {
                case FactuurNummerMode.NummerJaar:
                    if (NummerGebruikt(fact, fnm, type, definitief))
                    {
                        // Example: number 42 is already used and 57 is the highest number in the
                        // active year, so 58 is returned.
                        curFactNr = this.SelectMaxNr(Administratie.Boekjaar.ActiefBoekjaar.Jaar, type) + 1;
                    }
                    break;

                case FactuurNummerMode.NummerJaarDeb:
                    if (NummerGebruikt(fact, fnm, type, definitief))
                    {
                        curFactNr = this.SelectMaxNr(Administratie.Boekjaar.ActiefBoekjaar.Jaar, fact.Debiteur.Code, type) + 1;
                    }
                    break;
            }

            return curFactNr;
        }

        /// <summary>
        /// Saves imported items in two batches: items with ID 0 are inserted, the rest are updated.
        /// The debtor's address IDs are reset to 0, so the batch PreUpdate inserts new address rows
        /// instead of pointing at address IDs from the source. IsDuplicate in this class always
        /// returns false, so every item is kept.
        /// </summary>
        public void Import(FactuurCollection items, bool keepCM)
        {
            CommonTypes.Entities.FactuurCollection inserts = new CommonTypes.Entities.FactuurCollection();
            CommonTypes.Entities.FactuurCollection updates = new CommonTypes.Entities.FactuurCollection();
            foreach (CommonTypes.Entities.Factuur f in items)
            {
                if (!IsDuplicate(f))
                {
                    f.Debiteur.AdresFactuurID = 0;
                    f.Debiteur.AdresVerzendID = 0;
                    f.Debiteur.AdresVestigingID = 0;
                    if (f.ID == 0)
                    {
                        inserts.Add(f);
                    }
                    else
                    {
                        updates.Add(f);
                    }
                }
            }

            if (inserts.Count > 0)
            {
                this._Insert(inserts, keepCM);
            }

            if (updates.Count > 0)
            {
                this._Update(updates, keepCM);
            }
        }

        /// <summary>
        /// Updates the posting status for all years; a year of 0 leaves the year filter off the
        /// mutation query.
        /// </summary>
        public void UpdateDoorgeboektStatus()
        {
            UpdateDoorgeboektStatus(0);
        }

        internal void UpdateDoorgeboektStatus(int boekjaar)
        {
            // BUG 3966: updatestatus is heel traag met 
            // zware queries en veel records. Alternatieve aanpak om
            // geoptimaliseerde queries te doen en records te 
            // vlaggen voor mogelijke update daarna.
            Administratie.BusinessLayer.SetProgressFeedbackAction(
                99999, "Factuur doorboekstatus bijwerken 1/4...");
            // The user can cancel between the four phases and between invoices. Because the status
            // is written only at the end, a cancel returns without changing anything.
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
            {
                return;
            }
            // Phase 1 loads all non-deleted Type 1 mutations, optionally of one year, into memory
            // once, so the matching below needs no query per invoice.
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, 1,
                ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            if (boekjaar > 0)
            {
                q.Clauses.InnerClause.Add(new Clause(
                    ClauseEntity.Boekjaar, boekjaar, ClauseMatchType.Equals));
            }
	        MutatieCollection mutaties = Administratie.Mutatie._Select(q);

            Administratie.BusinessLayer.SetProgressFeedbackAction(
                -1, "Factuur doorboekstatus bijwerken 2/4...");
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
            {
                return;
            }
            // Phase 2 loads the unposted, non-deleted items whose Boekjaar is 0, of every type.
            Query f = new Query();
            f.Clauses.InnerClause.Add(new Clause(ClauseEntity.Doorgeboekt, 0, ClauseMatchType.Equals));
            f.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            f.Clauses.InnerClause.Add(new Clause(ClauseEntity.Boekjaar, 0, ClauseMatchType.Equals));

            FactuurCollection coll = this._Select(f);
            Administratie.BusinessLayer.SetProgressFeedbackAction(
                -1, "Factuur doorboekstatus bijwerken 3/4...");
            if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
            {
                return;
            }
            // Both settings are read once for the whole run rather than per invoice.
            B36 defaultRek = new B36(Administratie.Settings.GetSetting("defaultdeb"));
            B36 omslag = new B36(Administratie.Settings.GetSetting("omslagnr"));

            if (coll.Count > 0)
            {
                List<FactUpdate> updates = new List<FactUpdate>();
                foreach (CommonTypes.Entities.Factuur factuur in coll)
                {
                    if (Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                    {
                        return;
                    }
                    foreach (CommonTypes.Entities.Mutatie m in mutaties)
                    {
                        // The posting account is derived as during posting, except that code 0
                        // also maps to "defaultdeb". It depends only on the invoice, yet it is
                        // recomputed for each mutation.
                        B36 curRek = factuur.Debiteur.Code;
                        if (curRek.Value == 0)
                        {
                            curRek = defaultRek;
                        }

                        if (curRek.Value < omslag.Value)
                        {
                            curRek = defaultRek;
                        }

                        // An invoice counts as posted when a mutation on that account has the same
                        // date and its number as BoekNr. The fiscal year is then taken from that
                        // mutation; with several matches the last one in the list wins.
                        if (m.RekNr == curRek && factuur.Datum == m.Datum &&
                            factuur.Nummer == m.BoekNr)
                        {
                            factuur.Doorgeboekt = 1;
                            factuur.Boekjaar = m.Boekjaar;
                        }
                    }
                    // Only invoices that matched are collected, as ID and year pairs, and written
                    // in a single UpdateStatus call.
                    if (factuur.Doorgeboekt == 1)
                    {
                        FactUpdate u = new FactUpdate();
                        u.FacID = factuur.ID;
                        u.Boekjaar = factuur.Boekjaar;
                        updates.Add(u);
                    }
                }
                Administratie.BusinessLayer.SetProgressFeedbackAction(
                    -1, "Factuur doorboekstatus bijwerken 4/4...");
                DLTable.UpdateStatus(updates);
            }
            Administratie.BusinessLayer.SetProgressFeedbackAction(
                -1, "Factuur doorboekstatus bijwerken 4/4");
        }

        /// <summary>
        /// New lines get negative temporary IDs, so they never clash with stored positive IDs and
        /// ReplaceLine can find them before saving; PostUpdate resets them to 0 on save. The new ID
        /// is one below the lowest existing ID, starting from -1. Example: IDs 12, -1 and -2 give
        /// -3; IDs 5 and 7 give -2; an empty list gives -1.
        /// </summary>
        public void AddLine(CommonTypes.Entities.FactuurRegel factuurRegel, CommonTypes.Entities.Factuur WerkFactuur)
        {
            int minID = -1;

            if (WerkFactuur.Regels.Count == 0)
            {
                factuurRegel.ID = minID;
            }
            else
            {
                foreach (CommonTypes.Entities.FactuurRegel r in WerkFactuur.Regels)
                {
                    minID = Math.Min(minID, r.ID);
                }
                factuurRegel.ID = minID - 1;
            }

            WerkFactuur.Regels.Add(factuurRegel);
        }

        /// <summary>
        /// Puts a clone of the given line at the position of the first line with the same ID, so
        /// the order is kept. When no line has that ID, the original object, not a clone, is
        /// appended through AddLine with a new negative ID.
        /// </summary>
        public void ReplaceLine(CommonTypes.Entities.FactuurRegel factuurRegel, CommonTypes.Entities.Factuur WerkFactuur)
        {
            for (int i = 0; i < WerkFactuur.Regels.Count; i++)
            {
                if (WerkFactuur.Regels[i].ID == factuurRegel.ID)
                {
                    WerkFactuur.Regels.RemoveAt(i);
                    WerkFactuur.Regels.Insert(i, factuurRegel.Clone());
                    return;
                }
            }
            // if not found, add
            this.AddLine(factuurRegel, WerkFactuur);
        }

        /// <summary>
        /// Empties the whole invoice table; ImportExport calls it on the destination in Replace
        /// mode.
        /// </summary>
        public void DeleteTable()
        {
            DLTable.TruncateTable();
        }

        /// <summary>
        /// Turns unposted, non-deleted orders that match the extra clauses into invoices or cash
        /// receipts dated date. With verzamel, orders are grouped by debtor code and each group
        /// becomes one combined document; otherwise each order becomes its own document. Returns
        /// the IDs of the new documents.
        /// </summary>
        public IntCollection OrdersNaarVerzamelFactuur(ClauseCollection clauses, int boekjaar, Date date, bool maakContantbon, bool verzamel)
        {
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Bezig met maken verzamelfactuur");
            IntCollection ids = new IntCollection();

            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            if (clauses != null)
            {
                q.Clauses.InnerClauses.Add(clauses);
            }
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)FactuurType.Order, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Doorgeboekt, 0, ClauseMatchType.Equals));
            q.OrderBy.Add(new OrderBy(ClauseEntity.DebCode));
            FactuurCollection Orders = this._Select(q);
            Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Orders ingelezen");
            if (verzamel)
            {
                // Each debtor code selects its orders with == on the code, and each group yields
                // one combined document ID.
                foreach (B36 deb in Orders.DebCodes)
                {
                    FactuurCollection ords = new FactuurCollection();
                    foreach (CommonTypes.Entities.Factuur f in Orders)
                    {
                        if (f.Debiteur.Code == deb)
                        {
                            ords.Add(f);
                        }
                    }
                    ids.Add(OrdersNaarVerzamelFactuur(ords, boekjaar, date, maakContantbon));
                }
            }
            else
            {
                ids.Add(OrdersNaarFactuur(Orders, boekjaar, date, maakContantbon));
            }
            return ids;
        }

        /// <summary>
        /// Builds one combined document from the orders of one debtor. orders must not be empty,
        /// because debtor, currency and external number are copied from the first order. The debtor
        /// is cloned and all its address IDs are reset, so saving creates new address rows rather
        /// than sharing the order's rows.
        /// </summary>
        private int OrdersNaarVerzamelFactuur(FactuurCollection orders, int boekjaar, Date date, bool maakContantbon)
        {
            CommonTypes.Entities.Factuur vf = CreateEmptyItem(boekjaar, maakContantbon ? (int)FactuurType.Contantbon : (int)FactuurType.Normal);
            vf.Datum = date;
            vf.Debiteur = orders[0].Debiteur.Clone();

            vf.Debiteur.AdresFactuurID = 0;
            if (vf.Debiteur.AdresFactuur != null)
            {
                vf.Debiteur.AdresFactuur.ID = 0;
            }
            vf.Debiteur.AdresVerzendID = 0;
            if (vf.Debiteur.AdresVerzend != null)
            {
                vf.Debiteur.AdresVerzend.ID = 0;
            }
            vf.Debiteur.AdresVestigingID = 0;
            if (vf.Debiteur.AdresVestiging != null)
            {
                vf.Debiteur.AdresVestiging.ID = 0;
            }
            vf.Doorgeboekt = 0;
            vf.ID = 0;
            vf.Lock = false;
            vf.Type = maakContantbon ? (int)FactuurType.Contantbon : (int)FactuurType.Normal;
            vf.Valuta = orders[0].Valuta;
            vf.ExtNummer = orders[0].ExtNummer;
            if (vf.Nummer == 0)
            {
                if (maakContantbon)
                {
                    vf.Nummer = this.GetContantbonVolgNr(boekjaar);
                }
                else
                {
                    vf.Nummer = this.GetFactuurVolgNr(boekjaar);
                }
            }

            int rank = 1;
            foreach (CommonTypes.Entities.Factuur o in orders)
            {
                CommonTypes.Entities.FactuurRegel r = new CommonTypes.Entities.FactuurRegel();
                r.Type = (int)FactuurRegelType.Regel;
                // The heading template comes from "verzamelscheiding", read again for every order,
                // with codes such as [nummer] and [datum] filled from that order by
                // ConditionParser2.
                string lheading = Administratie.Settings.GetSetting("verzamelscheiding");
                if (lheading.Length == 0)
                {
                    lheading = "Ordernummer: [nummer], datum: [datum]";
                }
                lheading = ConditionParser2.ParseCodes(lheading, o, Administratie.BusinessLayer.DataFormat).ToString();
                r.Omschrijving = lheading;
                r.Rank = rank;
                vf.Regels.Add(r);
                rank++;

                foreach (CommonTypes.Entities.FactuurRegel r2 in o.Regels)
                {
                    // The order's own line objects are moved into the new document with ID 0, so
                    // the order and the combined document hold the same line objects in memory.
                    r2.ID = 0;
                    r2.Rank = rank;
                    vf.Regels.Add(r2);
                    rank++;
                }

                //last line rule:
                if (vf.Regels.Count > 0)
                {
                    if (orders.Count > 1)
                    {
                        CommonTypes.Entities.FactuurRegel newl = new CommonTypes.Entities.FactuurRegel();
                        newl.Type = (int)FactuurRegelType.Regel;
                        newl.Omschrijving = "";
                        newl.Rank = rank;
                        vf.Regels.Add(newl);
                        rank++;
                    }
                }
                // Each order is locked, marked posted and saved right after its lines are copied.
                // The combined document is inserted only after all orders have been processed.
                o.Lock = true;
                o.Doorgeboekt = 1;
                this.Update(o, false);
            }

            this.Insert(vf, false);
            return vf.ID;
        }

        /// <summary>
        /// Converts one order and returns the new document's ID, or 0 when none was created.
        /// </summary>
        public int OrderNaarFactuur(CommonTypes.Entities.Factuur order, int boekjaar, Date date, bool maakContantbon)
        {
            IntCollection ids = OrdersNaarFactuur(new FactuurCollection(order), boekjaar, date, maakContantbon);
            if (ids.Count > 0)
            {
                return ids[0];
            }
            return 0;
        }

        /// <summary>
        /// Makes one new document per order. The debtor is cloned with its address IDs reset, the
        /// lines are moved over with ID 0, and currency and external number are copied. The new
        /// document is inserted before its order is locked and marked posted.
        /// </summary>
        protected IntCollection OrdersNaarFactuur(FactuurCollection orders, int boekjaar, Date date, bool maakContantbon)
        {
            IntCollection ids = new IntCollection();
            foreach (CommonTypes.Entities.Factuur f in orders)
            {
                CommonTypes.Entities.Factuur nf = CreateEmptyItem(boekjaar, maakContantbon ? (int)FactuurType.Contantbon : (int)FactuurType.Normal);
                nf.Datum = date;
                nf.Debiteur = f.Debiteur.Clone();
                nf.Debiteur.AdresFactuurID = 0;
                if (nf.Debiteur.AdresFactuur != null)
                {
                    nf.Debiteur.AdresFactuur.ID = 0;
                }
                nf.Debiteur.AdresVerzendID = 0;
                if (nf.Debiteur.AdresVerzend != null)
                {
                    nf.Debiteur.AdresVerzend.ID = 0;
                }
                nf.Debiteur.AdresVestigingID = 0;
                if (nf.Debiteur.AdresVestiging != null)
                {
                    nf.Debiteur.AdresVestiging.ID = 0;
                }
                nf.Doorgeboekt = 0;
                nf.ID = 0;
                nf.Lock = false;

                foreach (CommonTypes.Entities.FactuurRegel r in f.Regels)
                {
                    r.ID = 0;
                    nf.Regels.Add(r);
                }

                nf.Type = maakContantbon ? (int)FactuurType.Contantbon : (int)FactuurType.Normal;
                nf.Valuta = f.Valuta;
                nf.ExtNummer = f.ExtNummer;

                this.Insert(nf, false);

                f.Lock = true;
                f.Doorgeboekt = 1;
                Update(f, false);
                ids.Add(nf.ID);
            }
            
            return ids;
        }

        /// <summary>
        /// Builds a search clause from free text. The input is split on spaces; every word must
        /// match (AND), and each word may match any of the listed text fields (OR). Example:
        /// "garden 42" needs some field containing "garden" and some field containing or equal to
        /// 42. Empty input returns an empty collection before any clause is added.
        /// </summary>
        public ClauseCollection CreateFilter(string filterInput)
        {
            StringCollection txts = new StringCollection();
            if (filterInput.Contains(" "))
            {
                foreach (string s in filterInput.Split(" ".ToCharArray()))
                {
                    txts.Add(s);
                }
            }
            else
            {
                txts.Add(filterInput);
            }

            ClauseCollection clauses = new ClauseCollection();
            clauses.ClauseType = ClauseCombinationType.And;
            foreach (string s in txts)
			{
                ClauseCollection orclauses = new ClauseCollection();
                if (filterInput.Length == 0)
                {
                    return orclauses;
                    // lege query geeft alles
                    // query werkt bij leeg filter bodemloos naar alle records!!
                }
                orclauses.ClauseType = ClauseCombinationType.Or;

                orclauses.InnerClause.Add(new Clause(ClauseEntity.Naam, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingNaam1, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.BTWNummer, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingPlaats, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingPostcode, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingAdres, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingAdres, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingNaam2, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.Mail, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingStaat, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.AdresVestigingLand, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.Omschrijving, s, ClauseMatchType.Contains));
                orclauses.InnerClause.Add(new Clause(ClauseEntity.Valuta, s, ClauseMatchType.Contains));

                // Words that are valid B36 codes also match the debtor code exactly.
                if (B36.IsValid(s))
                {
                    orclauses.InnerClause.Add(new Clause(ClauseEntity.DebCode, new B36(s).Value, ClauseMatchType.Equals));
                }

                if (Misc.DigitsOnly(s))
                {
                    // An all-digit word is also parsed as a decimal total and as an integer
                    // number, so "250" matches a total of 250, invoice number 250 or external
                    // number 250.
                    decimal totdecimal = Conversions.StringToDecimal(s, Administratie.BusinessLayer.DataFormat.DecimalSeparator);
                    orclauses.InnerClause.Add(new Clause(ClauseEntity.Totaal, Conversions.ToXmlDecimal(totdecimal), ClauseMatchType.Equals));
                    int totint = Conversions.StringToInt(s);
                    orclauses.InnerClause.Add(new Clause(ClauseEntity.FactuurNummer, totint, ClauseMatchType.Equals));
                    orclauses.InnerClause.Add(new Clause(ClauseEntity.ExtNummer, totint, ClauseMatchType.Equals));
                }
                clauses.InnerClauses.Add(orclauses);
            }
            return clauses;
        }

        /// <summary>
        /// Copies all non-deleted invoices from source to destination; Replace mode truncates the
        /// destination table first. Invoices are read one by one with _Select and handed to
        /// ExportFactuur once the batch exceeds 25, so full batches hold 26 items. A cancel returns
        /// false; finishing returns true. Progress and cancel use this instance's administration.
        /// </summary>
        public bool ImportExport(Administratie source, Administratie destination, string msg, MergeMode mergeMode)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            this.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Facturen " + msg + "...");

            Query z = new Query();
            z.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            HierarchicalBaseEntityCollection totaalteller = source.Facturen.SelectID(z);

            if (totaalteller.Count > 0)
            {
                if (mergeMode == MergeMode.Replace)
                {
                    destination.Facturen.DeleteTable();
                }

                CommonTypes.Entities.FactuurCollection fcoll = new CommonTypes.Entities.FactuurCollection();
                int i = 0;
                foreach (int id in totaalteller.IDs)
                {
                    if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                    {
                        return false;
                    }
                    else
                    {
                        CommonTypes.Entities.Factuur fact = source.Facturen._Select(id);
                        fcoll.Add(fact);
                        if (fcoll.Count > 25)
                        {
                            ExportFactuur(fcoll, totaalteller, ref i, destination, mergeMode);
                            fcoll = new CommonTypes.Entities.FactuurCollection();
                        }
                    }
                }

                if (fcoll.Count > 0)
                {
                    ExportFactuur(fcoll, totaalteller, ref i, destination, mergeMode);
                    fcoll = new CommonTypes.Entities.FactuurCollection();
                }
            }
            return true;
        }

        private void ExportFactuur(FactuurCollection facturen, HierarchicalBaseEntityCollection totaalteller, ref int n, Administratie destination, MergeMode mergeMode)
        {
            CommonTypes.Entities.FactuurCollection fcoll = new CommonTypes.Entities.FactuurCollection();
            foreach (CommonTypes.Entities.Factuur fact in facturen)
            {
                if (this.Administratie.BusinessLayer.GetProgressFeedbackCancelRequest())
                {
                    // A cancel stops the loop, but what was accepted so far is still imported
                    // after the loop.
                    break;
                }

                // Every copy starts as new with ID 0. Under AddOnly or Merge, a numbered invoice
                // that the destination lacks (same number and type) is added; one that it holds is
                // overwritten under Merge and skipped under AddOnly. Unnumbered invoices are always
                // added.
                fact.ID = 0;
                if (fact.Nummer != 0)
                {
                    if ((mergeMode == MergeMode.AddOnly) || (mergeMode == MergeMode.Merge))
                    {
                        Query fq = new Query();
                        fq.Clauses.InnerClause.Add(new Clause(ClauseEntity.FactuurNummer, fact.Nummer, ClauseMatchType.Equals));
                        fq.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, fact.Type, ClauseMatchType.Equals));
                        // The lookup uses number and type only. In Merge mode, the first match's
                        // ID turns the import into an update of that destination row.
                        HierarchicalBaseEntityCollection fcol = destination.Facturen.SelectID(fq);

                        if ((fcol.Count > 0) && (mergeMode == MergeMode.Merge))
                        {
                            fact.ID = fcol[0].ID;
                            fcoll.Add(fact);
                        }
                        else if (fcol.Count == 0)
                        {
                            fcoll.Add(fact);
                        }
                    }
                    else
                    {
                        fcoll.Add(fact);
                    }
                }
                else
                {
                    fcoll.Add(fact);
                }

                // Accepted items are written to the destination every 25 through Import with
                // keepCM true. n counts every processed item for the progress text, skipped ones
                // included.
                if (fcoll.Count >= 25)
                {
                    destination.Facturen.Import(fcoll, true);
                    fcoll = new CommonTypes.Entities.FactuurCollection();
                }
                this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Facturen " + (++n).ToString(CultureInfo.InvariantCulture) + "/" + totaalteller.Count.ToString(CultureInfo.InvariantCulture));
            } 

            if (fcoll.Count > 0)
            {
                destination.Facturen.Import(fcoll, true);
                fcoll = new CommonTypes.Entities.FactuurCollection();
            }
            this.Administratie.BusinessLayer.SetProgressFeedbackAction(-1, "Facturen " + n.ToString(CultureInfo.InvariantCulture) + "/" + totaalteller.Count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Each count method returns the number of rows of one type, as counted by the table.
        /// </summary>
        public int CountFactuur()
        {
            return this.DLTable.Count((int)FactuurType.Normal);
        }

        public int CountOrder()
        {
            return this.DLTable.Count((int)FactuurType.Order);
        }

        public int CountContant()
        {
            return this.DLTable.Count((int)FactuurType.Contantbon);
        }

        /// <summary>
        /// Changes the invoice currency that CreateEmptyItem uses: it stores the "valutafak"
        /// setting and updates Administratie.FactuurValuta. An empty or unchanged code does
        /// nothing.
        /// </summary>
        public void SetBasisvaluta(String newValuta)
        {
            if (newValuta.Length > 0)
            {
                String defValuta = this.Administratie.FactuurValuta;
                if (newValuta == defValuta)
                {
                    return;
                }
                this.Administratie.Settings.SetSetting("valutafak", newValuta);
                this.Administratie.FactuurValuta = newValuta;
            }
        }

        /// <summary>
        /// Before printing, the shipping and location addresses are taken from the current debtor
        /// record; the invoice address stays the one stored with the invoice.
        /// </summary>
        public void PrepareForPrinting(CommonTypes.Entities.Factuur fact)
        {
            if (fact.Debiteur != null && fact.Debiteur.Code != null)
            {
                CommonTypes.Entities.DebCred deb = this.Administratie.DebCred.SelectDebiteur(fact.Debiteur.Code);
                if (deb != null)
                {
                    fact.Debiteur.AdresVerzend = deb.AdresVerzend;
                    fact.Debiteur.AdresVestiging = deb.AdresVestiging;
                }
            }
        }

        /// <summary>
        /// Returns null when no mutation exists for the ID.
        /// </summary>
        public CommonTypes.Entities.Factuur FactuurForMutatie(int mutatieId)
        {
            CommonTypes.Entities.Mutatie m = this.Administratie.Mutatie.Select(mutatieId);
            if (m != null)
            {
                return this.FactuurForMutatie(m);
            }
            return null;
        }

        /// <summary>
        /// Finds the invoice or cash receipt behind a mutation, using its BoekNr as number, its
        /// date, and the debtor from whichever side is a debtor/creditor account. A mutation on the
        /// "defaultdeb" account is searched as debtor code 0. Without a debtor/creditor side there
        /// is no lookup and null is returned. Up to ten matches are read, and the first is
        /// returned.
        /// </summary>
        public CommonTypes.Entities.Factuur FactuurForMutatie(CommonTypes.Entities.Mutatie m)
        {
            int boekNr = m.BoekNr;
            Date mutDatum = m.Datum;
            B36 deb = null;
            if (m.Rek != null && m.Rek.IsDebiteurCrediteur)
            {
                deb = m.Rek.Code;
            }
            else if (m.Tgr != null && m.Tgr.IsDebiteurCrediteur)
            {
                deb = m.Tgr.Code;
            }
            B36 defaultRek = new B36(this.Administratie.Settings.GetSetting("defaultdeb"));
            if (deb == defaultRek)
            {
                deb = new B36(0);
            }
            IntCollection types = new IntCollection();
            types.Add((int)FactuurType.Normal);
            types.Add((int)FactuurType.Contantbon);
            if (deb != null)
            {
                Query q = new Query();
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.FactuurNummer, boekNr, ClauseMatchType.Equals));
                ClauseCollection debc = new ClauseCollection();
                debc.InnerClause.Add(new Clause(ClauseEntity.DebCode, deb.Value, ClauseMatchType.Equals));
                if (deb == defaultRek)
                {
                    debc.InnerClause.Add(new Clause(ClauseEntity.DebCode, 0, ClauseMatchType.Equals));
                }
                q.Clauses.InnerClauses.Add(debc);
                // Only the date part of the XML date string is compared, its first ten characters.
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Datum, Conversions.ToXmlDate(mutDatum.Value).Substring(0, 10), ClauseMatchType.Equals));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, types, ClauseMatchType.ListMatch));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));

                FactuurCollection fcol = this.Administratie.Facturen.Select(q, 10);
                if (fcol.Count > 0)
                {
                    return fcol[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the posting status straight to the table for the given IDs and type, then raises
        /// OnFactuurChanged as an Update with those IDs. An empty list does nothing.
        /// </summary>
        public void SetDoorgeboekt(IntCollection itemIDs, int type, int nieuwDoorgeboekt)
        {
            if (itemIDs.Count > 0)
            {
                DLTable.SetDoorgeboekt(itemIDs, type, nieuwDoorgeboekt);
                OnFactuurChanged(Action.Update, new FactuurCollection(itemIDs));
            }
        }

        /// <summary>
        /// Always false, so Import never skips an item as a duplicate.
        /// </summary>
        public override bool IsDuplicate(CommonTypes.Entities.Factuur item)
        {
            return false;
        }

        public IntCollection StatusesInUse()
        {
            return DLTable.StatusesInUse();
        }

        /// <summary>
        /// Writes the order status straight to the table and raises OnFactuurChanged as an Update;
        /// an empty list does nothing.
        /// </summary>
        public void SetOrderStatus(IntCollection itemIDs, int status)
        {
            if (itemIDs.Count > 0)
            {
                DLTable.SetOrderStatus(itemIDs, status);
                OnFactuurChanged(Action.Update, new FactuurCollection(itemIDs));
            }
        }

        /// <summary>
        /// Passes the administration root and the table on to FactuurBase.
        /// </summary>
        public Factuur(Administratie blRoot, FactuurTable table)
            : base(blRoot, table)
        {
        }
    }
}
