/*
 * Tests drive the sales flow through the business layer, each in its own TestAdmin that is
 * disposed when the test ends. MaakAdministratie prepares one open year with a revenue card, a
 * debtor, a creditor and article A1. Document fills a sale, order or purchase with a single A1
 * line, field by field as text. The tests then convert orders to invoices, post a purchase and
 * check the article's stock and cost, and filter the invoice list by status through the query that
 * Lijst builds.
 */
using System.Globalization;
using System.Linq;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;
using FactuurNummerMode = Renterel.BusinessLayer.RenterelObjects.Factuur.FactuurNummerMode;

namespace Renterel.Tests
{
    /// <summary>
    /// The sales screens through the business layer as they call it: frmOrder's conversion,
    /// frmInkoop's processing and frmFactuurOverzicht's status filter.
    /// </summary>
    public class SalesTests
    {
        /// <summary>
        /// The one year the setup opens and every document, conversion and posting below passes on,
        /// so these must stay in step.
        /// </summary>
        const int Jaar = 2020;

        /// <summary>Boekjaar 2020, BTW group 2 at 21% on revenue 8000, debtor 10001, creditor 20001, article A1.</summary>
        static Administratie MaakAdministratie(TestAdmin t)
        {
            Administratie a = t.Administratie;
            // The year with its BTW rates is opened before the revenue card is made; card 8000
            // gets BTW group 2, which Document later copies onto each line as its BTW code.
            t.BoekjaarMetBtwHoog(Jaar);
            TestAdmin.Kaart(a, "8000", "Omzet", RekeningkaartType.Verkoop, 2, BalansVW.VerliesWinst);
            foreach (string code in new[] { "10001", "20001" })
            {
                CommonTypes.Entities.DebCred d = a.DebCred.CreateEmptyItem();
                d.Code = new B36(code);
                // Type 1 for 10001 and 2 for 20001: the tests find the first with SelectDebiteur
                // and the second with a Type clause on DebCredType.Crediteur.
                d.Type = code == "10001" ? 1 : 2;
                d.Naam = "Relatie " + code;
                a.DebCred.Insert(d);
            }
            CommonTypes.Entities.Artikel art = a.Artikelen.CreateEmptyItem();
            art.Nummer = "A1";
            art.Omschrijving = "Schroef";
            art.VerkoopPrijs = new Money(100M);
            // Cost 35 and stock 10 are the starting values the purchase test moves: after buying 5
            // at 48.40 incl. 21% (48.40 / 1.21 = 40.00) it expects stock 15 and cost 40.
            art.InkoopPrijs = new Money(35M);
            // Document reads this card's BTW code for the line, so the article must point at the
            // card made above.
            art.OmzetKaartNr = new B36("8000");
            art.Voorraad = (Decimal)10M;
            a.Artikelen.Insert(art);
            return a;
        }

        /// <summary>
        /// A document as frmFactuurBase fills it: the relation (SetRelatie) and a line of article A1
        /// (HandleRegelLeave and AddRegel), the price from the screen's ArtikelPrijs.
        /// </summary>
        static CommonTypes.Entities.Factuur Document(Administratie a, TestAdmin t, int type, DebCred relatie, decimal aantal, decimal prijs)
        {
            // The same builder serves orders, invoices and purchases; only the type passed in
            // differs.
            CommonTypes.Entities.Factuur f = a.Facturen.CreateEmptyItem(Jaar, type);
            f.Debiteur = relatie.Clone();
            // The document's ledger card is looked up under the relation's own code.
            f.Rekeningkaart = a.Rekeningschema.Select(relatie.Code);
            CommonTypes.Entities.Artikel art = a.Artikelen.Select("A1");
            CommonTypes.Entities.FactuurRegel r = a.FactuurRegels.CreateEmptyItem();
            a.FactuurRegels.FromDisplayString(r, "artikelnummer", "A1");
            a.FactuurRegels.FromDisplayString(r, "omschrijving", art.Omschrijving);
            // The price goes in as text in the business layer's DataFormat so it parses back under
            // that same format; the quantity below uses the invariant culture instead.
            a.FactuurRegels.FromDisplayString(r, "prijs", new Money(prijs).ToString(t.BusinessLayer.DataFormat));
            a.FactuurRegels.FromDisplayString(r, "btwinclusief", art.BTWInclusief ? "true" : "false");
            a.FactuurRegels.FromDisplayString(r, "omzetkaartnr", art.OmzetKaartNr.ToString());
            a.FactuurRegels.FromDisplayString(r, "aantal", aantal.ToString(CultureInfo.InvariantCulture));
            r.Type = (int)FactuurRegelType.Artikel;
            // The BTW code must be on the line before FixBTWPercentage runs, since the percentage
            // is fixed from it.
            r.BTWCode = a.Rekeningschema.Select(r.OmzetKaartNr).BTWCode;
            a.FactuurRegels.FixBTWPercentage(r);
            // One past the document's last rank, so the line follows any lines already on the
            // document.
            r.Rank = f.Regels.LastRank + 1;
            a.Facturen.AddLine(r, f);
            return f;
        }

        [Fact]
        public void OrderBecomesInvoice()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                CommonTypes.Entities.Factuur order = Document(a, t, FactuurType.Order, a.DebCred.SelectDebiteur(new B36("10001")), 2M, 100M);
                // The order number is settled before Insert, as a save from the screen does.
                order.Nummer = a.Facturen.CheckOrderNr(order, FactuurNummerMode.NummerJaar, false);
                a.Facturen.Insert(order);

                // Returns the new invoice's ID; the checks expect an unposted normal invoice with
                // the order's debtor and line, and the order itself marked posted and locked with
                // its line kept.
                int id = a.Facturen.OrderNaarFactuur(order, Jaar, t.BusinessLayer.GetProgramDate(), false);
                CommonTypes.Entities.Factuur f = a.Facturen.Select(id);
                Assert.Equal(FactuurType.Normal, f.Type);
                Assert.Equal(0, f.Doorgeboekt);
                Assert.Equal("10001", f.Debiteur.Code.ToString());
                Assert.Equal(1, f.Regels.Count);
                Assert.Equal(2M, f.Regels[0].Aantal.Value);
                Assert.Equal("A1", f.Regels[0].ArtikelNummer);

                // Read again from the store so the checks see what the conversion saved, not the
                // object passed in.
                order = a.Facturen.Select(order.ID);
                Assert.Equal(1, order.Doorgeboekt);
                Assert.True(order.Lock);
                Assert.Equal(1, order.Regels.Count);

                // Two orders combined into one invoice: heading, line and blank line of each follow on.
                for (int i = 0; i < 2; i++)
                {
                    order = Document(a, t, FactuurType.Order, a.DebCred.SelectDebiteur(new B36("10001")), 1M, 100M);
                    order.Nummer = a.Facturen.CheckOrderNr(order, FactuurNummerMode.NummerJaar, false);
                    a.Facturen.Insert(order);
                }
                // Ranks 1 to 6 are 3 lines for each of the 2 new orders; the first order, already
                // converted, adds none.
                IntCollection ids = a.Facturen.OrdersNaarVerzamelFactuur(null, Jaar, t.BusinessLayer.GetProgramDate(), false, true);
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, a.Facturen.Select(ids[0]).Regels.Cast<FactuurRegel>().Select(r => r.Rank).ToArray());
            }
        }

        [Fact]
        public void ProcessedPurchaseInvoiceRaisesStock()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                // frmInkoop.SelectRelatie: the creditor by code and type.
                Query q = new Query();
                // All three clauses must match: not deleted, code 20001 and the creditor type.
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Code, new B36("20001").Value, ClauseMatchType.Equals));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)DebCredType.Crediteur, ClauseMatchType.Equals));
                CommonTypes.Entities.Factuur f = Document(a, t, FactuurType.Inkoop, a.DebCred.Select(q, 1)[0], 5M, 48.4M);
                // The price is typed incl. BTW; the article keeps it excl. (21% of its revenue account).
                f.Regels[0].PrijsIncBTW = true;

                // frmInkoop.Doorboeken
                f.Boekjaar = Jaar;
                // Marked posted before Insert, as the purchase screen's posting does; the last
                // check shows processing leaves it at 1.
                f.Doorgeboekt = 1;
                a.Facturen.Insert(f);
                // Insert comes first because processing takes the stored document's ID.
                a.Artikelen.VerwerkInkoopFactuur(f.ID);

                CommonTypes.Entities.Artikel art = a.Artikelen.Select("A1");
                Assert.Equal(15M, art.Voorraad.Value);
                Assert.Equal(40M, art.InkoopPrijs.Value);
                Assert.Equal(1, a.Facturen.Select(f.ID).Doorgeboekt);
            }
        }

        [Fact]
        public void InvoiceListFiltersOnStatus()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = MaakAdministratie(t);
                DebCred deb = a.DebCred.SelectDebiteur(new B36("10001"));
                CommonTypes.Entities.Factuur f1 = Document(a, t, FactuurType.Normal, deb, 1M, 100M);
                a.Facturen.Insert(f1);
                CommonTypes.Entities.Factuur f2 = Document(a, t, FactuurType.Normal, deb, 2M, 100M);
                a.Facturen.Insert(f2);
                a.Facturen.Insert(Document(a, t, FactuurType.Order, deb, 1M, 100M));
                // Only f1 gets status 3; f2 keeps 0, and the order is left out of every list by
                // Lijst's Type clause.
                a.Facturen.SetOrderStatus(new IntCollection(f1.ID), 3);

                Assert.Equal(new[] { f1.ID }, Lijst(a, 3));
                Assert.Equal(new[] { f2.ID }, Lijst(a, 0));
                // Status -1 adds no status clause, so both invoices come back and the order does
                // not.
                Assert.Equal(2, Lijst(a, -1).Length);
            }
        }

        /// <summary>frmFactuurOverzicht.LoadList for the invoices: status -1 is "Alle", 0 "Geen status".</summary>
        static int[] Lijst(Administratie a, int status)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, FactuurType.Normal, ClauseMatchType.Equals));
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
            // SubType carries the status that SetOrderStatus sets; a negative status skips this
            // clause.
            if (status >= 0)
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.SubType, status, ClauseMatchType.Equals));
            // The screen's text filter is added as its own nested clause group.
            q.Clauses.InnerClauses.Add(a.Facturen.CreateFilter(""));
            q.OrderBy.Add(new OrderBy(ClauseEntity.FactuurNummer, Direction.Descending));
            // IDs are selected first, then the documents are loaded without their lines; the
            // result keeps the order of the loaded collection.
            IntCollection ids = a.Facturen.SelectID(q).IDs;
            FactuurCollection fc = a.Facturen.SelectWithoutLines(ids);
            int[] result = new int[fc.Count];
            for (int i = 0; i < fc.Count; i++)
                result[i] = fc[i].ID;
            return result;
        }
    }
}
