/*
 * Partial class members that change the currency of stored mutations, reset VAT codes and
 * currency, restore deleted mutations and their years, book imported bank mutations, validate a
 * mutation's accounts and fields, and delete child rows together with their parents. Most methods
 * hand their work to DLTable and then clear the cache or raise a change event, so later reads see
 * the stored state. SetBasisvaluta converts amounts before it records the new administration
 * currency, because each amount is stamped with the old code first.
 */
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Data;
using Clauses = CommonTypes.Clauses;
using Data = CommonTypes.Data;

namespace Renterel.BusinessLayer.RenterelObjects
{
    public partial class Mutatie
    {
        #region "Publics"

        /// <summary>
        /// Changes the administration currency; an empty newValuta does nothing, and one equal to
        /// the current currency returns early. With calculate false only the setting changes and
        /// stored amounts keep their values.
        /// </summary>
        public void SetBasisvaluta(string newValuta, bool calculate)
        {
            if (newValuta.Length > 0)
            {
                string oldValuta = this.Administratie.AdminValuta;

                if (newValuta == oldValuta)
                    return;

                if (calculate)
                {
                    // Reports progress through the business layer with the same 99999 value that
                    // ResetBTWCodes uses.
                    base.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Mutatie valuta bijwerken... ");

                    var col = this.DLTable.GetAllBedragBTW();
                    foreach (var mut in col)
                    {
                        // Stamps each stored amount with the old currency code before converting
                        // it, so the conversion to newValuta starts from the currency that is
                        // still active.
                        mut.Bedrag.Code = oldValuta;
                        mut.Btw.Code = oldValuta;

                        this.Administratie.ConvertValuta(mut.Bedrag, newValuta);
                        this.Administratie.ConvertValuta(mut.Btw, newValuta);
                    }

                    // Writes all converted rows back in one call, then clears the cache so no
                    // stale amounts in the old currency are read.
                    this.DLTable.UpdateAllBedragBTW(col);
                    this.ClearCache();
                }

                // Saves the setting and the in-memory currency only after conversion, then reloads
                // so other parts pick up the new currency.
                this.Administratie.Settings.SetSetting("valuta", newValuta);
                this.Administratie.AdminValuta = newValuta;
                this.Administratie.SendReloadEvent();
                this.Administratie.Refresh();
            }
        }

        public void ResetValuta()
        {
            // Falls back to "EUR" when the administration has no currency set, e.g. AdminValuta ""
            // gives DLTable.ResetValuta("EUR").
            this.DLTable.ResetValuta(this.Administratie.AdminValuta.Length == 0 ? "EUR" : base.Administratie.AdminValuta);
            this.Cache.Clear();
        }

        public void ResetBTWCodes()
        {
            // Passes an empty account list, so DLTable.ResetBTWCodes gets an empty B36Collection.
            ResetBTWCodes(new MelriNor.Data.StringCollection());
        }

        #endregion

        #region "Internals"

        /// <summary>
        /// Runs after the account schema is updated so VAT codes are reset for the given account
        /// codes.
        /// </summary>
        internal void AfterRekSchemaUpdate(MelriNor.Data.StringCollection rekCodes)
        {
            ResetBTWCodes(rekCodes);
        }

        #endregion

        #region "Protected"

        protected void ResetBTWCodes(MelriNor.Data.StringCollection rekCodes)
        {
            base.Administratie.BusinessLayer.SetProgressFeedbackAction(99999, "Reset BTW Codes");

            // Turns each account code string into a B36 value, as DLTable.ResetBTWCodes expects a
            // B36Collection.
            var B36codes = new B36Collection();
            foreach (string code in rekCodes)
            {
                B36codes.Add(new B36(code));
            }

            this.DLTable.ResetBTWCodes(B36codes);
            this.Cache.Clear();
        }

        /// <summary>
        /// Converts the amounts of the given mutations in place into valuta; when valuta equals the
        /// administration currency nothing is changed.
        /// </summary>
        internal void ConvertValuta(MutatieCollection muts, string valuta)
        {
            if (valuta != this.Administratie.AdminValuta)
            {
                foreach (CommonTypes.Entities.Mutatie m in muts)
                {
                    Administratie.ConvertValuta(m.Bedrag, valuta);
                    Administratie.ConvertValuta(m.Btw, valuta);

                    // Besides Bedrag and Btw, the paid invoice amount and the balance are
                    // converted too.
                    Administratie.ConvertValuta(m.FactuurBetaald, valuta);
                    Administratie.ConvertValuta(m.Saldo, valuta);
                }
            }
        }

        /// <summary>
        /// Returns the top-level mutation (ParentID 0) with Boekjaar 0 and the highest ID, or null
        /// when none matches.
        /// </summary>
        public CommonTypes.Entities.Mutatie SelectLast()
        {
            var query = new Clauses.Query();
            query.Clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.Boekjaar, 0, Clauses.ClauseMatchType.Equals));
            query.Clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.ParentID, 0, Clauses.ClauseMatchType.Equals));
            query.OrderBy.Add(new Clauses.OrderBy(ClauseEntity.ID, Direction.Descending));

            // Passes 1 to Select and takes only the first row of the result ordered by descending
            // ID.
            var col = Select(query, 1);
            return col.Count == 0 ? null : col[0];
        }

        public void Undelete(int id)
        {
            // Wraps a single id in a collection and uses the bulk overload.
            Undelete(new IntCollection(id));
        }

        public void Undelete(IntCollection ids)
        {
            // Restores the rows first, so that recreating the years, PostImport and base.Select
            // all see the restored mutations before the change event is raised with them.
            this.DLTable.Undelete(ids);
            CreateBoekjaren();
            PostImport(this.DLTable.SelectBoekjaren());
            MutatieCollection muts = base.Select(ids);
            OnMutatieChanged(Data.Action.Undelete, muts);
        }

        /// <summary>
        /// Builds a filter for deleted mutations (Deleted greater than 0) that match the input as
        /// booking number, or in description, account or contra account. An empty input returns an
        /// empty collection with no Deleted condition.
        /// </summary>
        public Clauses.ClauseCollection CreateRestoreFilter(string filterInput)
        {
            var cc = new Clauses.ClauseCollection();
            cc.ClauseType = Clauses.ClauseCombinationType.And;

            var clauses = new Clauses.ClauseCollection();
            if (filterInput.Length == 0)
                return clauses;
            clauses.ClauseType = Clauses.ClauseCombinationType.Or;
            // The input is parsed as a B36 value to compare against BoekNr.
            clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.BoekNr, new B36(filterInput).Value, Clauses.ClauseMatchType.Equals));
            clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.BoekNr, new B36(filterInput).Value, Clauses.ClauseMatchType.Equals));
            clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.Description, filterInput, Clauses.ClauseMatchType.Contains));
            clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.Rek, filterInput, Clauses.ClauseMatchType.Contains));
            clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.Rek, filterInput, Clauses.ClauseMatchType.Contains));
            clauses.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.TgrNr, filterInput, Clauses.ClauseMatchType.Contains));
            cc.InnerClause.Add(new Clauses.Clause(Clauses.ClauseEntity.Deleted, 0, Clauses.ClauseMatchType.GreaterThan));
            cc.InnerClauses.Add(clauses);
            return cc;
        }

        /// <summary>
        /// Books each imported bank mutation not marked Skip, setting every linked mutation's
        /// Boekjaar to the active year before inserting them; one Insert call is made per bank
        /// mutation.
        /// </summary>
        public void BankMutatiesDoorboeken(BankMutatieCollection toImport)
        {
            foreach (BankMutatie mutImport in toImport)
            {
                if (mutImport.Skip)
                    continue;

                foreach (var mut in mutImport.RenterelMutaties)
                {
                    mut.Boekjaar = Administratie.Boekjaar.ActiefBoekjaar.Jaar;
                }
                Insert(mutImport.RenterelMutaties);
            }
        }

        internal bool CheckFactNrUnique(int Factuurnummer, int boekjaar, B36 debNr)
        {
            // A null debNr is sent as 0.
            return this.DLTable.CheckFactNrUnique(Factuurnummer, boekjaar, debNr != null ? debNr.Value : 0);
        }

        internal int SelectMaxFactNr(int boekjaar)
        {
            return this.DLTable.SelectMaxFactNr(boekjaar);
        }

        internal int SelectMaxFactNr(int boekjaar, B36 debNr)
        {
            return this.DLTable.SelectMaxFactNr(boekjaar, debNr.Value);
        }

        /// <summary>
        /// Same check for callers that do not need the message text.
        /// </summary>
        public bool CheckTBMutCorrect(CommonTypes.Entities.Mutatie m)
        {
            string s;
            return CheckTBMutCorrect(m, out s);
        }

        /// <summary>
        /// Stops at the first failed check and returns false with a single message in result, e.g.
        /// a null RekNr gives "Rekeningnummer niet ingevuld ". As a side effect it fills m.Rek and
        /// m.Tgr from the account schema.
        /// </summary>
        public bool CheckTBMutCorrect(CommonTypes.Entities.Mutatie m, out string result)
        {
            result = "";
            if (m.RekNr == null)
            {
                result += "Rekeningnummer niet ingevuld ";
                return false;
            }
            if (m.RekNr != null && m.RekNr.ToString() == "0")
            {
                result += "Rekeningnummer mag niet 0 zijn ";
                return false;
            }

            if (m.TgrNr == null)
            {
                result += "Tegenrekening niet ingevuld ";
                return false;
            }
            if (m.TgrNr != null && m.TgrNr.ToString() == "0")
            {
                result += "Tegenrekening mag niet 0 zijn ";
                return false;
            }

            if (m.TgrNr == m.RekNr)
            {
                result += "Rekening mag niet gelijk zijn aan tegenrekening ";
                return false;
            }

            if (m.Datum == null)
            {
                result += "Datum niet ingevuld ";
                return false;
            }

            if (m.Bedrag == null)
            {
                result += "Bedrag niet ingevuld ";
                return false;
            }

            if (m.BoekNr == 0)
            {
                result += "Boeknummer mag niet 0 zijn ";
                return false;
            }

            // The account lookups run only after all field checks have passed.
            if (m.RekNr != null)
            {
                m.Rek = this.Administratie.Rekeningschema.Select(m.RekNr);
            }

            if (m.TgrNr != null)
            {
                m.Tgr = this.Administratie.Rekeningschema.Select(m.TgrNr);
            }

            // The account combination is checked only when both accounts were found in the schema;
            // if either lookup gave null the mutation is accepted.
            if (m.Rek != null && m.Tgr != null && !this.Administratie.Mutatie.CheckRekTgrCombo(m.Rek, m.Tgr))
            {
                result += "Combinatie rekening - tegenrekening niet toegestaan ";
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Deletes the mutation through the base class, then its child rows; id 0 skips the child
        /// delete.
        /// </summary>
        internal override DeleteResult _Delete(int id, DeletedBy deletedBy)
        {
            DeleteResult result = base._Delete(id, deletedBy);
            if(id != 0)
                this.DLTable.DeleteChildren(id, deletedBy);
            return result;
        }

        internal override DeleteResult _Delete(IntCollection ids, DeletedBy deletedBy)
        {
            var result = base._Delete(ids, deletedBy);
            // Builds a new collection from ids and removes 0 from it, so id 0 is not used for the
            // child delete.
            IntCollection temp = new IntCollection(ids);
            temp.Remove(0);
            this.DLTable.DeleteChildren(temp, deletedBy);
            return result;
        }

        /// <summary>
        /// Always returns false, so no mutation is reported as a duplicate.
        /// </summary>
        public override bool IsDuplicate(CommonTypes.Entities.Mutatie item)
        {
            return false;
        }

        #region Child stuff

        public IntCollection GetChildIDs(int id)
        {
            // Gets the ids of the child mutations of id, passing false to DLTable.GetChildIDs.
            return this.DLTable.GetChildIDs(id, false);
        }

        #endregion

        /// <summary>
        /// Holds a boekjaar and a fouten collection; fouten starts empty so mutations can be added
        /// without a null check.
        /// </summary>
        public class FactuurCheckData
        {
            public int boekjaar;
            public MutatieCollection fouten = new MutatieCollection();
        }
    }
}
