/*
 * Drives the journal screens' business-layer calls on a fresh administratie. MaakAdministratie
 * sets up boekjaar 2020 and four cards, and Regel builds one entry line the way the entry screen
 * does, through FromDisplayString. The tests then check the lookups the screen's validation relies
 * on, that the saldilijst kept in memory matches one rebuilt from the entries after insert, update
 * and delete, and what the ledger inquiry returns for Kas.
 */
using System;
using System.Collections.Generic;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Tests
{
    /// <summary>
    /// The journal screens through the business layer as they call it: a line as
    /// frmInvoerenMutatie fills it, the check of frmSaldoControle and the inquiry of
    /// frmOpvragenRekeningkaart.
    /// </summary>
    public class JournalTests
    {
        /// <summary>
        /// Every line and every lookup below uses this one boekjaar.
        /// </summary>
        const int Jaar = 2020;

        /// <summary>Boekjaar 2020, BTW group 2 at 21%, Kas (the dagboek), revenue 8000 and costs 4000.</summary>
        static Administratie MaakAdministratie(TestAdmin t)
        {
            Administratie a = t.Administratie;
            t.BoekjaarMetBtwHoog(Jaar);
            Kaart(a, "1000", RekeningkaartType.KBG, 0);
            Kaart(a, "1600", RekeningkaartType.BTW, 2);
            Kaart(a, "4000", RekeningkaartType.Inkoop, 2);
            Kaart(a, "8000", RekeningkaartType.Verkoop, 2);
            return a;
        }

        static void Kaart(Administratie a, string code, RekeningkaartType type, int btw)
        {
            // Codes that start with 1 (Kas, BTW) become balance cards, and the rest become profit
            // and loss cards.
            TestAdmin.Kaart(a, code, "Kaart " + code, type, btw, code.StartsWith("1") ? BalansVW.Balans : BalansVW.VerliesWinst);
        }

        /// <summary>A line as frmInvoerenMutatie.MaakRegel fills it: dagboek 1000, amount incl. BTW, D or C.</summary>
        static CommonTypes.Entities.Mutatie Regel(Administratie a, TestAdmin t, string tgr, int maand, decimal bedrag, string dc)
        {
            string valuta = a.AdminValuta;
            CommonTypes.Entities.Mutatie m = a.Mutatie.CreateEmptyItem(Jaar);
            // Rek and Tgr are set by display string. An unknown or deleted code leaves Tgr null
            // without an exception, and LineOnUnknownDeletedOrOwnAccountIsCaught depends on that.
            a.Mutatie.FromDisplayString(m, "reknr", "1000", valuta);
            a.Mutatie.FromDisplayString(m, "tgrnr", tgr, valuta);
            // The date is written in the business layer's DataFormat so that FromDisplayString can
            // parse it back.
            a.Mutatie.FromDisplayString(m, "datum", new Date(Jaar, maand, 1).ToString(t.BusinessLayer.DataFormat), valuta);
            a.Mutatie.FromDisplayString(m, "boeknr", "1", valuta);
            a.Mutatie.FromDisplayString(m, "description", "Regel", valuta);
            m.AbsBedrag = new Money(bedrag, valuta);
            a.Mutatie.FromDisplayString(m, "dc", dc, valuta);
            // The percentage is looked up for the line, and the BTW is taken out of the inclusive
            // amount. For example, 121 at 21% gives 121 × 21 / 121 = 21.00, and 60.5 gives 10.50.
            decimal pct = a.Mutatie.GetBTWPercentage(m);
            m.AbsBtw = new Money(Math.Round(bedrag * pct / (100M + pct), 2), valuta);
            return m;
        }

        [Fact]
        public void LineOnUnknownDeletedOrOwnAccountIsCaught()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                // frmInvoerenMutatie.Controleer refuses a line whose Tgr stayed null: "Tegenrekening ... bestaat niet".
                Assert.NotNull(Regel(a, t, "8000", 2, 121M, "D").Tgr);
                Assert.Null(Regel(a, t, "9999", 2, 121M, "D").Tgr);
                // ... and one on the dagboek itself: "Tegenrekening mag niet gelijk zijn aan het dagboek".
                CommonTypes.Entities.Mutatie zelf = Regel(a, t, "1000", 2, 121M, "D");
                Assert.True(zelf.RekNr == zelf.TgrNr);

                // A deleted account counts as unknown.
                a.Rekeningschema.Delete(a.Rekeningschema.Select(new B36("4000")).ID, DeletedBy.User);
                Assert.Null(Regel(a, t, "4000", 2, 121M, "D").Tgr);
            }
        }

        [Fact]
        public void SaldoControleFindsNoDifferenceAfterPosting()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                // This list is fetched before any posting, yet by the end it shows Kas at 181.5,
                // so postings update the kept list in place.
                SaldoCollection bewaard = a.Saldilijst.GetSaldilijst(Jaar);
                CommonTypes.Entities.Mutatie m = Regel(a, t, "8000", 2, 121M, "D");
                a.Mutatie.Insert(m);
                a.Mutatie.Insert(Regel(a, t, "4000", 1, 60.5M, "C"));
                // The update doubles the first line, replacing 121 with 21 BTW by 242 with 42 BTW.
                m.AbsBedrag = new Money(242M, a.AdminValuta);
                m.AbsBtw = new Money(42M, a.AdminValuta);
                a.Mutatie.Update(m);
                // This line is inserted and deleted straight away, and it must leave no trace in
                // either list.
                a.Mutatie.Delete(a.Mutatie.Insert(Regel(a, t, "8000", 3, 10M, "D")).Id, DeletedBy.User);

                // frmSaldoControle: the saldilijst kept in memory beside one loaded again.
                Dictionary<string, decimal> oud = new Dictionary<string, decimal>();
                foreach (Saldo s in bewaard)
                    oud[s.Rekeningkaart.Code.ToString()] = s.Saldo.Value;
                // Clearing makes the next GetSaldilijst rebuild the list from the stored entries,
                // and that rebuilt list is what the kept one is compared against.
                a.Saldilijst.ClearSaldilijst(Jaar);
                decimal totaal = 0;
                foreach (Saldo s in a.Saldilijst.GetSaldilijst(Jaar))
                {
                    Assert.Equal(Math.Round(oud[s.Rekeningkaart.Code.ToString()], 2), Math.Round(s.Saldo.Value, 2));
                    totaal += s.Saldo.Value;
                }
                // The debits and credits of all cards cancel, so the rebuilt balances sum to zero.
                Assert.Equal(0M, Math.Round(totaal, 2));
                // Kas ends at 181.5: 242 from the updated sale minus 60.5 from the purchase.
                Assert.Equal(181.5M, oud["1000"]);
            }
        }

        [Fact]
        public void LedgerInquiryGivesTheEnteredAmounts()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                a.Mutatie.Insert(Regel(a, t, "8000", 2, 121M, "D"));
                a.Mutatie.Insert(Regel(a, t, "4000", 1, 60.5M, "C"));

                // frmOpvragenRekeningkaart.GenerateData for van = tot = 1000, the active boekjaar, sorted on date.
                List<OrderBy> orders = new List<OrderBy> { new OrderBy(ClauseEntity.Datum, Direction.Ascending) };
                // The range from 1000 to 1000 with a boekjaar filter returns one card with its
                // entries, ordered by date.
                RekeningkaartCollection rkc = a.Rekeningschema.SelectRekeningkaartAndMutaties(new B36("1000"), new B36("1000"),
                    "<filters><boekjaar>2020</boekjaar></filters>", orders, a.AdminValuta);
                Assert.Equal(1, rkc.Count);
                Assert.Equal(2, rkc[0].Mutaties.Count);
                // Month 1 comes first, so the credit purchase shows as negative, followed by the
                // sale of month 2. The total is 121 − 60.5 = 60.5.
                Assert.Equal(-60.5M, rkc[0].Mutaties[0].Bedrag.Value);
                Assert.Equal(121M, rkc[0].Mutaties[1].Bedrag.Value);
                Assert.Equal(60.5M, rkc[0].Totaal.Value);
            }
        }
    }
}
