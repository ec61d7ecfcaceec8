/*
 * Each test builds a small administratie through a TestAdmin that the using block disposes, books
 * journal entries and invoices through the business layer, and checks the saldilijst, ledger
 * cards, invoice numbers, stock and reports. MaakAdministratie sets up the year, accounts, debtor
 * and article. Boek and Factuur create entries the way the UI fills them, and Saldo and
 * AssertBalanced read the results. Most amounts are 21% BTW on a net amount, so 100 net becomes
 * 121.
 */
using System.Globalization;
using CommonTypes;
using CommonTypes.Data;
using CommonTypes.Entities;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;
using FactuurCheckResult = Renterel.BusinessLayer.RenterelObjects.Factuur.FactuurCheckResult;

namespace Renterel.Tests
{
    /// <summary>
    /// Bookkeeping through the business layer: a boekjaar and a small rekeningschema, journal
    /// entries, the saldilijst and posted invoices.
    /// </summary>
    public class BookkeepingTests
    {
        /// <summary>
        /// Every entry, invoice and date falls in this year; only the new-boekjaar test also opens
        /// Jaar + 1.
        /// </summary>
        const int Jaar = 2020;

        /// <summary>
        /// Active boekjaar 2020, BTW group 2 at 21%, Kas, Debiteuren, BTW hoog, two revenue accounts,
        /// debtor 10001 (which gets its own Debiteur card) and article A1 at 100 excl. BTW.
        /// </summary>
        static Administratie MaakAdministratie(TestAdmin t)
        {
            Administratie a = t.Administratie;
            t.BoekjaarMetBtwHoog(Jaar);
            // Cards on group 2 get the 21% set up by BoekjaarMetBtwHoog; the 50 booked later on
            // 1000/10001 splits off no BTW, as its saldi show.
            TestAdmin.Kaart(a, "1000", "Kas", RekeningkaartType.KBG, 0, BalansVW.Balans);
            TestAdmin.Kaart(a, "1300", "Debiteuren", RekeningkaartType.Debiteur, 0, BalansVW.Balans);
            TestAdmin.Kaart(a, "1600", "BTW hoog", RekeningkaartType.BTW, 2, BalansVW.Balans);
            TestAdmin.Kaart(a, "8000", "Omzet", RekeningkaartType.Verkoop, 2, BalansVW.VerliesWinst);
            TestAdmin.Kaart(a, "8100", "Omzet diensten", RekeningkaartType.Verkoop, 2, BalansVW.VerliesWinst);

            // Inserting the debtor also gives account card 10001 (Rekeningschema.Select finds it
            // in RepostedInvoiceReplacesItsEntries), so debtor saldi are read on 10001 and not on
            // 1300.
            CommonTypes.Entities.DebCred d = a.DebCred.CreateEmptyItem();
            d.Code = new B36("10001");
            d.Type = 1;
            d.Naam = "Klant BV";
            a.DebCred.Insert(d);
            CommonTypes.Entities.Artikel art = a.Artikelen.CreateEmptyItem();
            art.Nummer = "A1";
            art.Omschrijving = "Advies";
            art.VerkoopPrijs = new Money(100M);
            art.OmzetKaartNr = new B36("8000");
            // Stock starts at 10 so sales can be read off it: selling 2 leaves 8.
            art.Voorraad = (Decimal)10M;
            a.Artikelen.Insert(art);
            return a;
        }

        /// <summary>A journal line as the journal grid would fill it: accounts by code, BTW from the account's group.</summary>
        static CommonTypes.Entities.Mutatie Boek(Administratie a, string rek, string tgr, decimal bedrag)
        {
            CommonTypes.Entities.Mutatie m = a.Mutatie.CreateEmptyItem(Jaar);
            // FromDisplayString resolves the typed codes into the entry's account fields, as the
            // journal grid would.
            a.Mutatie.FromDisplayString(m, "reknr", rek, a.AdminValuta);
            a.Mutatie.FromDisplayString(m, "tgrnr", tgr, a.AdminValuta);
            m.Bedrag = new Money(bedrag, a.AdminValuta);
            decimal pct = a.Mutatie.GetBTWPercentage(m);
            // Bedrag includes BTW and only the BTW part is split off: for 121 at 21%, 121 * 21 /
            // 121 = 21, leaving 100 net for the revenue side; at 0% the BTW is 0.
            m.Btw = new Money(bedrag * pct / (100 + pct), a.AdminValuta);
            m.Datum = new Date(Jaar, 2, 1);
            m.Description = "Boeking";
            a.Mutatie.Insert(m);
            return m;
        }

        /// <summary>An invoice to debtor 10001: an article line, optionally a free line on 8100, and a text line.</summary>
        static CommonTypes.Entities.Factuur Factuur(Administratie a, decimal aantal, decimal diensten)
        {
            CommonTypes.Entities.Factuur f = a.Facturen.CreateEmptyItem(Jaar, FactuurType.Normal);
            f.Datum = new Date(Jaar, 2, 1);
            f.Debiteur = a.DebCred.SelectDebiteur(new B36("10001"));
            CommonTypes.Entities.FactuurRegel r = a.FactuurRegels.CreateEmptyItem();
            // Choosing the article by number fills r.Artikel, whose description, price and revenue
            // card are copied onto the line next.
            a.FactuurRegels.FromDisplayString(r, "artikelnummer", "A1");
            r.Omschrijving = r.Artikel.Omschrijving;
            r.Prijs = r.Artikel.VerkoopPrijs;
            r.OmzetKaartNr = r.Artikel.OmzetKaartNr;
            a.FactuurRegels.FromDisplayString(r, "aantal", aantal.ToString(CultureInfo.InvariantCulture));
            a.Facturen.AddLine(r, f);
            // With diensten 0 the invoice has one revenue line only.
            if (diensten != 0)
            {
                CommonTypes.Entities.FactuurRegel vrij = a.FactuurRegels.CreateEmptyItem();
                vrij.Omschrijving = "Installatie";
                a.FactuurRegels.FromDisplayString(vrij, "omzetkaartnr", "8100");
                a.FactuurRegels.FromDisplayString(vrij, "aantal", "1");
                vrij.Prijs = new Money(diensten);
                a.Facturen.AddLine(vrij, f);
            }
            CommonTypes.Entities.FactuurRegel tekst = a.FactuurRegels.CreateEmptyItem();
            // A text line has no price, but it still counts among the invoice's lines: an invoice
            // without diensten has two lines after posting.
            tekst.Type = (int)FactuurRegelType.Regel;
            tekst.Omschrijving = "Betaling binnen 30 dagen";
            a.Facturen.AddLine(tekst, f);
            return f;
        }

        static decimal Saldo(SaldoCollection sc, string code)
        {
            return sc.BinaryFind(new B36(code)).Saldo.Value;
        }

        static void AssertBalanced(SaldoCollection sc)
        {
            decimal t = 0;
            foreach (CommonTypes.Entities.Saldo s in sc) t += s.Saldo.Value;
            // Every entry books its amount on two sides, so all saldi together must come to zero.
            Assert.Equal(0M, t);
        }

        [Fact]
        public void NewAdministratieGetsSystemRecords()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = t.Administratie;
                // A fresh administratie, before MaakAdministratie adds anything, already holds
                // these system cards, BTW group 0 and report 99.
                Assert.NotNull(a.Rekeningschema.GetFirstType(RekeningkaartType.Overboek));
                Assert.NotNull(a.Rekeningschema.GetFirstType(RekeningkaartType.Openingsbalans));
                Assert.NotNull(a.Rekeningschema.GetFirstType(RekeningkaartType.VerkoopSplitsing));
                Assert.NotNull(a.BTWGroep.Select(new B36("0")));
                Assert.NotNull(a.Rapport.Select(new B36("99")));
            }
        }

        [Fact]
        public void JournalEntriesShowInSaldilijstAndLedger()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                Assert.Equal(Jaar, a.Boekjaar.ActiefBoekjaar.Jaar);
                // A positive ID shows the entry was stored.
                Assert.True(Boek(a, "1000", "8000", 121M).ID > 0);

                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar);
                Assert.Equal(121M, Saldo(sc, "1000"));
                Assert.Equal(-100M, Saldo(sc, "8000"));
                Assert.Equal(-21M, Saldo(sc, "1600"));
                AssertBalanced(sc);

                Boek(a, "1000", "10001", 50M);
                sc = a.Saldilijst.GetSaldilijst(Jaar);
                Assert.Equal(171M, Saldo(sc, "1000"));
                // Without BTW both sides move by the full 50: kas goes from 121 to 171.
                Assert.Equal(-50M, Saldo(sc, "10001"));
                AssertBalanced(sc);

                CommonTypes.Entities.Rekeningkaart kas = a.Rekeningschema.SelectRekeningkaartAndMutaties(new B36("1000"), null, a.AdminValuta);
                Assert.Equal(2, kas.Mutaties.Count);
                Assert.Equal(171M, kas.Totaal.Value);
                CommonTypes.Entities.Rekeningkaart btw = a.Rekeningschema.SelectRekeningkaartAndMutaties(new B36("1600"), null, a.AdminValuta);
                // The ledger card of 1600 gives 21 as a positive Saldo, while the saldilijst gives
                // -21 for the same account.
                Assert.Equal(21M, btw.Saldo.Value);
            }
        }

        [Fact]
        public void PostedInvoiceBooksDebtorRevenueAndBtw()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                CommonTypes.Entities.Factuur f = Factuur(a, 2M, 0M);
                // 2 × 100 = 200 net plus 42 BTW gives 242 on the debtor, and Doorgeboekt becomes
                // 1.
                Assert.Equal(FactuurCheckResult.OK, a.Facturen.FactuurDoorboeken(f, Jaar));
                Assert.Equal(1, f.Doorgeboekt);
                Assert.Equal(2, a.Facturen.Select(f.ID).Regels.Count);

                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar);
                Assert.Equal(242M, Saldo(sc, "10001"));
                Assert.Equal(-200M, Saldo(sc, "8000"));
                Assert.Equal(-42M, Saldo(sc, "1600"));
                AssertBalanced(sc);
                Assert.Equal(242M, a.Mutatie.GetOpenstaandFactuurBedrag(new B36("10001"), f.Nummer, Jaar).Value);
                // Posting takes the sold quantity off stock: 10 - 2 = 8.
                Assert.Equal(8M, a.Artikelen.Select("A1").Voorraad.Value);
            }
        }

        [Fact]
        public void InvoiceToDebtorWithoutCardNeedsDefaultDebiteur()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                a.Settings.SetSetting("omslagnr", "10000");
                CommonTypes.Entities.Factuur f = Factuur(a, 1M, 0M);
                // Code 500 has no debtor card, so posting fails with GeenDefaultDeb until
                // defaultdeb is set; ID 0 shows nothing was stored.
                f.Debiteur.Code = new B36("500");
                Assert.Equal(FactuurCheckResult.GeenDefaultDeb, a.Facturen.FactuurDoorboeken(f, Jaar));
                Assert.Equal(0, f.ID);

                a.Settings.SetSetting("defaultdeb", "1300");
                Assert.Equal(FactuurCheckResult.OK, a.Facturen.FactuurDoorboeken(f, Jaar));
                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar);
                // With defaultdeb 1300 the 121 (100 + 21 BTW) lands on Debiteuren.
                Assert.Equal(121M, Saldo(sc, "1300"));
                AssertBalanced(sc);
            }
        }

        [Fact]
        public void RepostedInvoiceReplacesItsEntries()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                t.BusinessLayer.Master.Settings.SetSetting("bewerkdoorgeboekt", "true");
                CommonTypes.Entities.Factuur f = Factuur(a, 2M, 0M);
                a.Facturen.FactuurDoorboeken(f, Jaar);

                f = a.Facturen.Select(f.ID);
                f.Regels[0].Aantal = (Decimal)3M;
                Assert.Equal(FactuurCheckResult.OK, a.Facturen.FactuurDoorboeken(f, Jaar));
                // Re-posting keeps invoice number 1.
                Assert.Equal(1, f.Nummer);

                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar);
                // The earlier 242 is replaced, not added to: 3 × 121 = 363 and 3 × 21 = 63 BTW.
                // Stock is 10 - 3 = 7, so the first posting's 2 were returned before the 3 were
                // taken.
                Assert.Equal(363M, Saldo(sc, "10001"));
                Assert.Equal(-63M, Saldo(sc, "1600"));
                AssertBalanced(sc);
                Assert.Equal(7M, a.Artikelen.Select("A1").Voorraad.Value);

                // A re-post that fails its check leaves the posting and the stock as they were.
                f = a.Facturen.Select(f.ID);
                f.Regels[0].OmzetKaartNr = new B36("9999");
                // 9999 is no card of this administratie, so the check fails with RegelKaarten.
                Assert.Equal(FactuurCheckResult.RegelKaarten, a.Facturen.FactuurDoorboeken(f, Jaar));
                Assert.Equal(363M, Saldo(a.Saldilijst.GetSaldilijst(Jaar), "10001"));
                Assert.Equal(7M, a.Artikelen.Select("A1").Voorraad.Value);

                // A debtor whose card is no debtor account is posted on defaultdeb, and a re-post
                // replaces the entries there.
                a.Settings.SetSetting("defaultdeb", "1300");
                CommonTypes.Entities.Rekeningkaart kaart = a.Rekeningschema.Select(new B36("10001"));
                kaart.Type = RekeningkaartType.KBG;
                Assert.True(a.Rekeningschema.Update(kaart).Success);
                f = Factuur(a, 1M, 0M);
                a.Facturen.FactuurDoorboeken(f, Jaar);
                f = a.Facturen.Select(f.ID);
                f.Regels[0].Aantal = (Decimal)2M;
                Assert.Equal(FactuurCheckResult.OK, a.Facturen.FactuurDoorboeken(f, Jaar));
                // Only the re-posted 2 × 121 = 242 stands on 1300, so the first posting of 121
                // there was removed.
                Assert.Equal(242M, Saldo(a.Saldilijst.GetSaldilijst(Jaar), "1300"));
            }
        }

        [Fact]
        public void InvoiceOnTwoRevenueAccountsIsSplit()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                Assert.Equal(FactuurCheckResult.OK, a.Facturen.FactuurDoorboeken(Factuur(a, 1M, 50M), Jaar));

                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar);
                // 100 on 8000 plus 50 on 8100 is 150 net; 21% of 150 is 31.5 BTW, making 181.5.
                // The VerkoopSplitsing card nets out to 0.
                Assert.Equal(181.5M, Saldo(sc, "10001"));
                Assert.Equal(-100M, Saldo(sc, "8000"));
                Assert.Equal(-50M, Saldo(sc, "8100"));
                Assert.Equal(-31.5M, Saldo(sc, "1600"));
                Assert.Equal(0M, Saldo(sc, a.Rekeningschema.GetFirstType(RekeningkaartType.VerkoopSplitsing).Code.ToString()));
                AssertBalanced(sc);
            }
        }

        [Fact]
        public void CashReceiptBooksOnDefaultKas()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                a.Settings.SetSetting("defaultkas", "1000");
                CommonTypes.Entities.Factuur bon = Factuur(a, 1M, 0M);
                // A cash receipt books the 121 on the kas card set as defaultkas instead of on the
                // debtor, and its type becomes Contantbon.
                Assert.Equal(FactuurCheckResult.OK, a.Facturen.ContantbonDoorboeken(bon, Jaar));
                Assert.Equal(FactuurType.Contantbon, bon.Type);
                // After this receipt the next receipt number is 2.
                Assert.Equal(2, a.Facturen.GetContantbonVolgNr(Jaar));

                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar);
                Assert.Equal(121M, Saldo(sc, "1000"));
                Assert.Equal(0M, Saldo(sc, "10001"));
                Assert.Equal(-21M, Saldo(sc, "1600"));
                AssertBalanced(sc);
            }
        }

        [Fact]
        public void InvoiceNumbersFollowOnAndSkipTakenNumbers()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                CommonTypes.Entities.Factuur f1 = Factuur(a, 1M, 0M);
                Assert.Equal(1, f1.Nummer);
                // Saved with its number locked before it is posted, f1 holds number 1: another
                // invoice numbered 1 is given 2, also while the year has no posted invoice.
                f1.NummerLocked = true;
                Assert.True(a.Facturen.Insert(f1).Success);
                // CheckFactuurNr gives the next free number: 1 is held by the saved f1.
                Assert.Equal(2, a.Facturen.CheckFactuurNr(Factuur(a, 1M, 0M), Renterel.BusinessLayer.RenterelObjects.Factuur.FactuurNummerMode.NummerJaar, false));
                a.Facturen.FactuurDoorboeken(f1, Jaar);
                // Posting f1 moves the invoice counter to 2.
                Assert.Equal(2, a.Facturen.GetFactuurVolgNr(Jaar));

                // The user set the counter back (frmFactuur.WijzigFactuurNummer): number 1 is taken.
                a.Facturen.SetFactuurVolgNr(Jaar, 1);
                CommonTypes.Entities.Factuur f2 = Factuur(a, 1M, 0M);
                Assert.Equal(1, f2.Nummer);
                a.Facturen.FactuurDoorboeken(f2, Jaar);
                // Number 1 is taken by f1, so posting moves f2 to 2 and the counter to 3.
                Assert.Equal(2, f2.Nummer);
                Assert.Equal(3, a.Facturen.GetFactuurVolgNr(Jaar));
            }
        }

        [Fact]
        public void EditedDeletedAndRestoredEntryFollowsInSaldi()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                CommonTypes.Entities.Mutatie m = Boek(a, "1000", "8000", 121M);
                Assert.Equal(121M, Saldo(a.Saldilijst.GetSaldilijst(Jaar), "1000"));

                m = a.Mutatie.Select(m.ID);
                m.Bedrag = new Money(242M, a.AdminValuta);
                // Bedrag and Btw are changed together: 242 at 21% holds 42 BTW.
                m.Btw = new Money(42M, a.AdminValuta);
                a.Mutatie.Update(m);
                Assert.Equal(242M, Saldo(a.Saldilijst.GetSaldilijst(Jaar), "1000"));

                a.Mutatie.Delete(m.ID, DeletedBy.User);
                // A deleted entry is no longer found by Select and drops out of the saldi.
                Assert.Null(a.Mutatie.Select(m.ID));
                Assert.Equal(0M, Saldo(a.Saldilijst.GetSaldilijst(Jaar), "1000"));

                a.Mutatie.Undelete(m.ID);
                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar);
                Assert.Equal(242M, Saldo(sc, "1000"));
                // Undelete brings back the edited version, 242 with 42 BTW.
                Assert.Equal(-42M, Saldo(sc, "1600"));
            }
        }

        [Fact]
        public void NewBoekjaarCarriesBalanceAndOpenInvoices()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                Boek(a, "1000", "8000", 121M);
                CommonTypes.Entities.Factuur f = Factuur(a, 2M, 0M);
                a.Facturen.FactuurDoorboeken(f, Jaar);

                CommonTypes.Entities.Boekjaar bj = new CommonTypes.Entities.Boekjaar();
                bj.Jaar = Jaar + 1;
                bj.Description = "Boekjaar 2021";
                bj.StartDatum = new Date(Jaar + 1, 1, 1);
                bj.EindDatum = new Date(Jaar + 1, 12, 31);
                // Only balance accounts carry over: kas 121, debtor 242 and BTW 21 + 42 = 63,
                // while revenue 8000 starts at 0. The open invoice still stands at 242 in the new
                // year, and the new year's invoice counter is 2.
                a.Boekjaar.CreateBoekjaar(bj, Jaar, bj.StartDatum, false, false, true);
                Assert.Equal(2, a.Facturen.GetFactuurVolgNr(Jaar + 1));

                SaldoCollection sc = a.Saldilijst.GetSaldilijst(Jaar + 1);
                Assert.Equal(121M, Saldo(sc, "1000"));
                Assert.Equal(242M, Saldo(sc, "10001"));
                Assert.Equal(-63M, Saldo(sc, "1600"));
                Assert.Equal(0M, Saldo(sc, "8000"));
                AssertBalanced(sc);
                Assert.Equal(242M, a.Mutatie.GetOpenstaandFactuurBedrag(new B36("10001"), f.Nummer, Jaar + 1).Value);
            }
        }

        [Fact]
        public void BalansAndVerliesWinstReportsMatchTheBooks()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                Boek(a, "1000", "8000", 121M);
                a.Facturen.FactuurDoorboeken(Factuur(a, 2M, 0M), Jaar);

                // The filter limits both reports to boekjaar 2020.
                RapportCollection rc = a.Rapport.GenerateRapport(new B36("4"), new B36("5"), "<filters><boekjaar>2020</boekjaar></filters>", null, a.AdminValuta);
                Assert.Equal(2, rc.Count);
                Assert.Equal(-300M, rc.FindCode("4").Saldo.Value);
                // 300 is the net revenue of both bookings, 100 from the journal entry and 200 from
                // the invoice, shown once with each sign.
                Assert.Equal(300M, rc.FindCode("5").Saldo.Value);
                // Report 28 lists the turnover per debtor: the invoice's 200 revenue stands on the credit side one level down too.
                RapportCollection perDebiteur = a.Rapport.GenerateRapport(new B36("28"), new B36("28"), "<filters><boekjaar>2020</boekjaar></filters>", null, a.AdminValuta);
                Assert.Equal(200M, ((Rapport)perDebiteur.FindCode("28").Children[0]).Saldo.Value);
            }
        }
    }
}
