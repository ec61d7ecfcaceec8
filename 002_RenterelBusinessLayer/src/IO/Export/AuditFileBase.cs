/*
 * Serves as the base for audit-file exporters by loading one fiscal year of an administration so
 * that subclasses implementing MaakAuditFile can write it out. LoadBasicData fills the
 * registration data, the year, the debtor and creditor account cards and the debtor/creditor
 * records, then calls LoadMutaties to split the year's non-deleted mutations into opening-balance
 * and transaction collections. LoadJournaalMutaties needs the filter document that LoadBasicData
 * builds, so call it only after LoadBasicData has found the year. LoadMutaties appends to the
 * existing collections, so call Reset before loading again.
 */
using MelriNor;
using System.Collections.Generic;
using CommonTypes;
using CommonTypes.Entities;
using CommonTypes.Clauses;

namespace Renterel.BusinessLayer.IO.Export
{
    internal abstract class AuditFileBase
    {
        /// <summary>
        /// Date-ascending ordering that LoadJournaalMutaties passes when it selects a card's
        /// mutations; the constructor builds it once.
        /// </summary>
        private List<OrderBy> DefaultOrderBy = null;

        /// <summary>
        /// Stays null until LoadBasicData finds the requested year, and LoadJournaalMutaties
        /// dereferences it.
        /// </summary>
        private MelriNor.Xml.Document BasicMutatieFilters = null;

        protected IxviVio BL;

        protected Renterel.BusinessLayer.RenterelObjects.Administratie Admin;

        protected CommonTypes.Entities.Registratie RegistratieData;

        protected CommonTypes.Entities.Boekjaar Boekjaar;

        protected RekeningkaartCollection DebKaarten;

        protected RekeningkaartCollection CredKaarten;

        protected Rekeningkaart DebHoofdKaart;

        protected Rekeningkaart CredHoofdKaart;

        protected DebCredCollection DebCreds;

        protected MutatieCollection TransactieMutaties = new MutatieCollection();

        protected MutatieCollection OpeningsBalansMutaties = new MutatieCollection();

        protected AuditFileBase(IxviVio bl, Renterel.BusinessLayer.RenterelObjects.Administratie admin)
        {
            this.BL = bl;
            this.Admin = admin;
            this.DefaultOrderBy = new List<OrderBy>();
            this.DefaultOrderBy.Add(new OrderBy(ClauseEntity.Datum, Direction.Ascending));
        }

        public abstract bool MaakAuditFile(string fileName, int boekjaar);

        protected abstract string _ToJournalType(RekeningkaartType rekType);

        protected abstract MelriNor.Xml.Document CreateBasicDocument();

        /// <summary>
        /// Replaces the collections and cards with new empty instances rather than null, but sets
        /// RegistratieData and Boekjaar to null.
        /// </summary>
        protected virtual void Reset()
        {
            this.TransactieMutaties = new MutatieCollection();
            this.OpeningsBalansMutaties = new MutatieCollection();
            this.RegistratieData = null;
            this.Boekjaar = null;
            this.DebKaarten = new RekeningkaartCollection();
            this.CredKaarten = new RekeningkaartCollection();
            this.DebHoofdKaart = new Rekeningkaart();
            this.CredHoofdKaart = new Rekeningkaart();
            this.DebCreds = new DebCredCollection();
        }

        /// <summary>
        /// Loads the registration, the fiscal year and, when that year exists, the debtor and
        /// creditor data and the year's mutations. Boekjaar stays null for an unknown year.
        /// </summary>
        protected void LoadBasicData(int jaar)
        {
            this.RegistratieData = this.Admin.Settings.GetRegistratieData();
            this.Boekjaar = this.Admin.Boekjaar.SelectJaar(jaar);
            // The early return leaves the card, debtor/creditor, mutation and filter fields
            // exactly as they were before this call.
            if (this.Boekjaar == null)
            {
                return;
            }
            // With the invariant culture the year is written as plain digits, so the filter XML
            // does not depend on the machine's culture settings.
            this.BasicMutatieFilters = new MelriNor.Xml.Document("<filters><boekjaar>" + jaar.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</boekjaar></filters>");
            this.DebKaarten = this.Admin.Rekeningschema.GetAllType(RekeningkaartType.Debiteur);
            this.CredKaarten = this.Admin.Rekeningschema.GetAllType(RekeningkaartType.Crediteur);
            this.DebCreds = this.Admin.DebCred.LoadAll();
            this.LoadMutaties();
        }

        protected void LoadMutaties()
        {
            CommonTypes.Clauses.Query clQuery = new CommonTypes.Clauses.Query();
            // Restricts the query to the loaded year's number and to rows whose Deleted value
            // equals 0.
            clQuery.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Boekjaar, this.Boekjaar.Jaar, CommonTypes.Clauses.ClauseMatchType.Equals));
            clQuery.Clauses.InnerClause.Add(new CommonTypes.Clauses.Clause(CommonTypes.Clauses.ClauseEntity.Deleted, 0, CommonTypes.Clauses.ClauseMatchType.Equals));
            clQuery.OrderBy.Add(new CommonTypes.Clauses.OrderBy(CommonTypes.Clauses.ClauseEntity.Datum, CommonTypes.Clauses.Direction.Ascending));
            // The second argument caps the selection at 999999 mutations.
            foreach (CommonTypes.Entities.Mutatie mutatie in this.Admin.Mutatie._Select(clQuery, 999999))
            {
                // Each mutation goes into exactly one of the two collections, depending on its
                // Openingsbalans flag.
                if (mutatie.Openingsbalans)
                {
                    this.OpeningsBalansMutaties.Add(mutatie);
                }
                else
                {
                    this.TransactieMutaties.Add(mutatie);
                }
            }
        }

        protected MutatieCollection LoadJournaalMutaties(Rekeningkaart rk)
        {
            // Passing the card's code as both bounds limits the range to this one card, and only
            // the first returned card's mutations are read.
            CommonTypes.Entities.RekeningkaartCollection rkColl = this.Admin.Rekeningschema.SelectRekeningkaartAndMutaties(rk.Code, rk.Code, this.BasicMutatieFilters.OuterXml, this.DefaultOrderBy, this.Admin.AdminValuta);
            MutatieCollection journaalRegels = new MutatieCollection();
            if (rkColl.Count > 0)
            {
                foreach (CommonTypes.Entities.Mutatie mutatie in rkColl[0].Mutaties)
                {
                    // Opening-balance entries are left out, so the result holds only this card's
                    // transaction lines for the year.
                    if (!mutatie.Openingsbalans)
                    {
                        journaalRegels.Add(mutatie);
                    }
                }
            }
            return journaalRegels;
        }
    }
}
