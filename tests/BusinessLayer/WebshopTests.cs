/*
 * Tests run the webshop jobs against a shop kept as XML files in a folder under the test's own
 * folder. MaakShop writes one customer and two orders, points webshop.server at the folder, opens
 * year 2020 and names revenue card 8000. Synchroniseer downloads into ShopData; the temporary
 * customers and orders are then marked approved and passed to VerwerkProspects, then to
 * VerwerkOrders, and a later sync writes the decisions to a posted folder. Other tests check that
 * new customers get distinct debtor codes when a number is taken, and that a failed download
 * leaves the last sync time unset.
 */
using System.IO;
using System.Linq;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;
using File = System.IO.File;
using ImportStatus = CommonTypes.Entities.ShopDataWithStatus.ImportStatus;

namespace Renterel.Tests
{
    /// <summary>
    /// The webshop jobs through Webshop as frmWebShopSync and frmWebShopImportBase call it, against
    /// the replacement shop service on a folder (stubs/BizzViewShop/shopiomgr2.cs).
    /// </summary>
    public class WebshopTests
    {
        /// <summary>
        /// A shop folder with one customer and two orders of that customer (the first 2 articles for
        /// 121.00 incl. 21% BTW), set as webshop.server; boekjaar 2020 and revenue account 8000.
        /// </summary>
        static string MaakShop(TestAdmin t)
        {
            string shop = Path.Combine(t.Folder, "shop");
            Directory.CreateDirectory(Path.Combine(shop, "customers"));
            Directory.CreateDirectory(Path.Combine(shop, "orders"));
            // The customer has a company name, a first, middle and last name, an e-mail address
            // and a delivery street, but no delivery names.
            File.WriteAllText(Path.Combine(shop, "customers", "klant1.xml"), "<row><cboid>W1001</cboid><dmodified>2020-02-03T10:15:00</dmodified>"
                + "<ccompname>Bakkerij Korenschoof</ccompname><cfirstname>Jan</cfirstname><cmiddlenam>de</cmiddlenam><clastname>Vries</clastname><caddress1>Dorpsstraat 12</caddress1>"
                + "<czipcode>1234 AB</czipcode><ccity>Wijkstad</ccity><cemailaddr>jan@korenschoof.nl</cemailaddr><cdeladdres>Molenweg 3</cdeladdres></row>");
            // Shop order 5001, the one the test later finds as besteld[0] by its external number.
            File.WriteAllText(Path.Combine(shop, "orders", "order1.xml"), "<row><iid>5001</iid><ccustboid>W1001</ccustboid><dorder>2020-02-05T09:30:00</dorder>"
                + "<ccurcode>EUR</ccurcode><orderlines><orderline><cartboid>A1</cartboid><cdescshort>Meelzak</cdescshort><nquantity>2</nquantity>"
                + "<nprice>121.00</nprice><nvatrate>21</nvatrate><npriceqty>1</npriceqty><ndiscount>0</ndiscount></orderline></orderlines></row>");
            // Shop order 5002 has an A1 line with a discount and an A2 line with no npriceqty
            // element; the test checks both on the second imported order.
            File.WriteAllText(Path.Combine(shop, "orders", "order2.xml"), "<row><iid>5002</iid><ccustboid>W1001</ccustboid><dorder>2020-02-06T09:30:00</dorder><ccurcode>EUR</ccurcode>"
                + "<orderlines><orderline><cartboid>A1</cartboid><cdescshort>Meelzak</cdescshort><nquantity>1</nquantity><nprice>121.00</nprice><nvatrate>21</nvatrate>"
                + "<npriceqty>1</npriceqty><ndiscount>12.10</ndiscount></orderline><orderline><cartboid>A2</cartboid><cdescshort>Gist</cdescshort><nquantity>2</nquantity>"
                + "<nprice>24.20</nprice><nvatrate>21</nvatrate><ndiscount>0</ndiscount></orderline></orderlines></row>");
            Administratie a = t.Administratie;
            // Webshop reads the shop's location from this setting.
            a.Settings.SetSetting("webshop.server", shop);
            // The order dates fall in 2020, the year opened here.
            a.Boekjaar.SetActiefBoekjaar(a.Boekjaar.CreateBoekjaar(2020));
            CommonTypes.Entities.Rekeningkaart r = a.Rekeningschema.CreateEmptyItem();
            r.Code = new B36("8000");
            r.Description = "Omzet";
            r.Type = RekeningkaartType.Verkoop;
            r.BalansVW = BalansVW.VerliesWinst;
            a.Rekeningschema.Insert(r);
            // Names the card inserted just above.
            a.Settings.SetSetting("webshop.omzetkaart", "8000");
            return shop;
        }

        [Fact]
        public void SyncAndProcessMakeDebiteurAndOrder()
        {
            using (TestAdmin t = new TestAdmin())
            {
                string shop = MaakShop(t);
                Administratie a = t.Administratie;
                // The field mapping as frmWebShopMapping stores it: Extra 2 is the e-mail address.
                a.Settings.SetSetting("webshopdebmapping", "<mapping><extra1></extra1><extra2>cemailaddr</extra2></mapping>");
                // A reachable folder answers "OK"; the failed-download test expects another answer
                // for a missing folder.
                Assert.Equal("OK", a.Webshop.TestWebserviceConnection(shop));
                // All four flags are set here; the failed-download test passes only the first two.
                a.Webshop.Synchroniseer(true, true, true, true);
                Assert.Equal(1, a.ShopData.Count("customers"));
                // Counts are kept per kind: one customer and both orders came down.
                Assert.Equal(2, a.ShopData.Count("orders"));

                // A posted invoice with booking number 2 makes order number 2 count as used, so
                // the second order takes the highest stored order number plus one.
                CommonTypes.Entities.DebCred vast = a.DebCred.CreateEmptyItem();
                // The fixed customer takes a free debtor number before the shop customer is
                // processed.
                vast.Code = new B36(a.DebCred.GetFreeDebNummer());
                vast.Type = 1;
                vast.Naam = "Vaste klant";
                Assert.True(a.DebCred.Insert(vast).Success);
                TestAdmin.Boek(a, vast.Code.ToString(), "8000", "01-02-2020", "10", "D", "Factuur 2", "boeknr", "2");

                // Approve all, as the import screen's Goedkeuren and Verwerken do.
                var prospects = a.ShopData.GetAllTempCustomers();
                // The shop customer matches no debtor yet, so it is new.
                Assert.False(prospects[0].Existing);
                prospects[0].Status = ImportStatus.Goedgekeurd;
                a.Webshop.VerwerkProspects(prospects);
                // Orders are read and processed after the prospects, and the checks below expect
                // them to carry the new debtor's code.
                var orders = a.ShopData.GetAllTempOrders();
                foreach (var o in orders)
                    o.Status = ImportStatus.Goedgekeurd;
                a.Webshop.VerwerkOrders(orders);

                // Single fails unless processing made exactly one debtor besides the fixed
                // customer.
                CommonTypes.Entities.DebCred deb = a.DebCred.SelectForPopupDebiteur().Cast<CommonTypes.Entities.DebCred>().Single(d => d.Naam != "Vaste klant");
                Assert.Equal("Bakkerij Korenschoof", deb.Naam);
                // Naam2 joins the first, middle and last name with single spaces.
                Assert.Equal("Jan de Vries", a.DebCred.SelectDebiteur(deb.Code).AdresFactuur.Naam2);
                // Extra2 is filled from cemailaddr through the mapping stored above.
                Assert.Equal("jan@korenschoof.nl", a.DebCred.SelectDebiteur(deb.Code).Extra2);
                // A delivery address without delivery names keeps the company and person.
                Assert.Equal("Bakkerij Korenschoof|Jan de Vries", a.DebCred.SelectDebiteur(deb.Code).AdresVerzend.Naam1 + "|" + a.DebCred.SelectDebiteur(deb.Code).AdresVerzend.Naam2);
                Query q = new Query();
                // ID greater than 0 selects every stored document.
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
                // Each order gets the next definitive order number.
                CommonTypes.Entities.Factuur[] besteld = a.Facturen.Select(q).Cast<CommonTypes.Entities.Factuur>().OrderBy(f => f.ExtNummer).ToArray();
                Assert.Equal(new[] { 1, 2 }, besteld.Select(f => f.Nummer).ToArray());
                CommonTypes.Entities.Factuur order = a.Facturen.Select(besteld[0].ID);
                Assert.Equal(deb.Code.ToString(), order.Debiteur.Code.ToString());
                Assert.Equal(5001, order.ExtNummer);
                // A heading line with the shop order number and a zero price comes before the
                // article line.
                Assert.Equal(new[] { "Weborder nummer: 5001|0.00", "Meelzak|50.00" }, order.Regels.Cast<CommonTypes.Entities.FactuurRegel>().Select(r => r.Omschrijving + "|" + r.Prijs).ToArray());
                // A line of 121.00 with a discount of 12.10: 10 percent off 100.00, so 90.00 and the BTW of 108.90.
                CommonTypes.Entities.FactuurRegel korting = (CommonTypes.Entities.FactuurRegel)a.Facturen.Select(besteld[1].ID).Regels[1];
                // 21% of 90.00 is 18.90, and 90.00 + 18.90 gives the line total 108.90.
                Assert.Equal("100.00|10|18.90|108.90", korting.Prijs + "|" + korting.KortingPercentage.Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "|" + korting.BTWTotaal + "|" + korting.RegelTotaal);
                // A line without a price quantity: 24.20 incl. for 2 is 10.00 each.
                Assert.Equal("10.00", a.Facturen.Select(besteld[1].ID).Regels[2].Prijs.ToString());

                // The next sync posts the decisions to the shop: the customer's new debtor number.
                a.Webshop.Synchroniseer(true, true, true, true);
                // All posted files are joined so the check finds the customer's entry in whichever
                // file holds it.
                string posted = string.Concat(Directory.GetFiles(Path.Combine(shop, "posted")).Select(File.ReadAllText));
                Assert.Contains("<cboid>W1001</cboid><newcboid>" + deb.Code + "</newcboid>", posted);
                // After the post no customer changes are left waiting.
                Assert.Equal(0, a.ShopData.CountChanges("customers"));
            }
        }

        [Fact]
        public void NewCustomersGetDistinctDebtorCodes()
        {
            using (TestAdmin t = new TestAdmin())
            {
                string shop = MaakShop(t);
                Administratie a = t.Administratie;
                // A second customer with no company name and no e-mail address.
                File.WriteAllText(Path.Combine(shop, "customers", "klant2.xml"), "<row><cboid>W1002</cboid><dmodified>2020-02-04T10:15:00</dmodified>"
                    + "<cfirstname>Piet</cfirstname><clastname>Smit</clastname><caddress1>Kerkweg 1</caddress1><czipcode>1234 AC</czipcode><ccity>Wijkstad</ccity></row>");
                // Ledger card 2 takes the second pre-assigned number, so that prospect asks for a new one.
                TestAdmin.Kaart(a, "2", "Bank", RekeningkaartType.KBG, 0, BalansVW.Balans);
                a.Webshop.Synchroniseer(true, true, true, true);
                var prospects = a.ShopData.GetAllTempCustomers();
                foreach (var p in prospects)
                    p.Status = ImportStatus.Goedgekeurd;
                a.Webshop.VerwerkProspects(prospects);

                // Sorted as strings: 1 and 3, with 2 skipped because ledger card 2 already holds
                // it.
                Assert.Equal(new[] { "1", "3" }, a.DebCred.SelectForPopupDebiteur().Cast<CommonTypes.Entities.DebCred>().Select(d => d.Code.ToString()).OrderBy(c => c).ToArray());
            }
        }

        [Fact]
        public void FailedDownloadKeepsLastSyncTime()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // This folder is never created, so the download fails.
                t.Administratie.Settings.SetSetting("webshop.server", Path.Combine(t.Folder, "geen-shop"));
                t.Administratie.Webshop.Synchroniseer(true, true, false, false);
                // The debtor sync time stays unset after a failed download.
                Assert.Equal("", t.Administratie.Settings.GetSetting("lastsynctimedeb"));
                Assert.NotEqual("OK", t.Administratie.Webshop.TestWebserviceConnection(Path.Combine(t.Folder, "geen-shop")));
            }
        }
    }
}
