/*
 * Exercises Administratie.MaakAuditFile by building one small boekjaar through Export and reading
 * the written file back with XmlDocument and XPath. Export is shared by the XAF and XBRL tests, so
 * both formats are checked against the same entries. The third test asks for a year that has no
 * boekjaar and expects false and no file. Each test owns a TestAdmin in a using block, so its
 * folder and administratie are released afterwards.
 */
using System.IO;
using System.Xml;
using CommonTypes;
using CommonTypes.Entities;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Tests
{
    /// <summary>
    /// Administratie.MaakAuditFile on boekjaar 2020 with three accounts, a debiteur, an opening
    /// balance line and three entries, one of them credit, plus one deleted entry; the invoice
    /// has 21% BTW on 8000, and 1600 is the BTW card of that groep.
    /// </summary>
    public class AuditfileTests
    {
        /// <summary>
        /// Builds the data and writes the export to audit.&lt;type&gt; in the test folder. The type
        /// is passed straight to MaakAuditFile, so "XAF" and "XBRL" choose the format. The path is
        /// returned only after the export has reported success.
        /// </summary>
        static string Export(TestAdmin t, string type)
        {
            Administratie a = t.Administratie;
            // Every entry below is dated in 2020, so the boekjaar has to exist before the first
            // Boek call.
            t.BoekjaarMetBtwHoog(2020);
            TestAdmin.Kaart(a, "1000", "Kas", RekeningkaartType.KBG, 0, BalansVW.Balans);
            TestAdmin.Kaart(a, "4000", "Kantoorkosten", RekeningkaartType.Grootboek, 0, BalansVW.VerliesWinst);
            TestAdmin.Kaart(a, "8000", "Omzet", RekeningkaartType.Verkoop, 2, BalansVW.VerliesWinst);
            TestAdmin.Kaart(a, "1600", "BTW hoog", RekeningkaartType.BTW, 2, BalansVW.Balans);
            // The debiteur's code comes from the next free debtor number, and the XAF test expects
            // it to be 1. PreInsertCheck is asserted to return 0 before Insert, so a refused
            // debtor fails here and not later as a missing customerSupplier.
            DebCred d = a.DebCred.CreateEmptyItem();
            d.Code = new B36(a.DebCred.GetFreeDebNummer());
            d.Type = 1;
            d.Naam = "Jansen";
            Assert.Equal(0, a.DebCred.PreInsertCheck(d));
            Assert.True(a.DebCred.Insert(d).Success);
            // The XAF test finds this 500 under openingBalance and not among the transactions; the
            // seven transaction lines it counts leave this one out.
            TestAdmin.Boek(a, "1000", "99999", "01-01-2020", "500", "D", "Beginsaldo");
            // The amount 121 includes BTW, and absbtw 21 splits it into 100 net on 8000 and 21 on
            // 1600, as Lines("Factuur 1") expects.
            TestAdmin.Boek(a, d.Code.ToString(), "8000", "15-01-2020", "121", "D", "Factuur 1", "absbtw", "21");
            TestAdmin.Boek(a, "1000", d.Code.ToString(), "20-01-2020", "121", "D", "Betaling 1");
            TestAdmin.Boek(a, "1000", "4000", "25-01-2020", "50", "C", "Papier");
            // This entry is booked and then deleted by the ID that Boek returns. None of the
            // counts or totals in the tests include it, so a deleted entry showing up in the
            // export would break them.
            a.Mutatie.Delete(TestAdmin.Boek(a, "1000", "4000", "26-01-2020", "7", "C", "Vergist").ID, CommonTypes.Data.DeletedBy.User);
            string file = Path.Combine(t.Folder, "audit." + type);
            Assert.True(a.MaakAuditFile(file, 2020, type));
            return file;
        }

        [Fact]
        public void XafHoldsAccountsEntriesAndTotals()
        {
            using (TestAdmin t = new TestAdmin())
            {
                XmlDocument doc = new XmlDocument();
                // The x prefix has to be registered because the XAF elements are in the 3.2
                // namespace; XPath without a prefix would match nothing.
                doc.Load(Export(t, "XAF"));
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("x", "http://www.auditfiles.nl/XAF/3.2");
                Assert.Equal("http://www.auditfiles.nl/XAF/3.2 XmlAuditfileFinancieel3.2.xsd",
                    doc.DocumentElement.GetAttribute("schemaLocation", "http://www.w3.org/2001/XMLSchema-instance"));
                // Account 1 is the debtor's own ledger account, checked beside 1000, 4000 and
                // 8000; 1600 is not checked here.
                foreach (string acc in new[] { "1", "1000", "4000", "8000" })
                    Assert.NotNull(doc.SelectSingleNode("//x:generalLedger/x:ledgerAccount[x:accID='" + acc + "']", ns));
                Assert.Equal("Jansen", doc.SelectSingleNode("//x:customerSupplier[x:custSupID='1']/x:custSupName", ns).InnerText);
                Assert.Equal("500.00", doc.SelectSingleNode("//x:openingBalance/x:totalDebit", ns).InnerText);
                XmlNode tr = doc.SelectSingleNode("//x:transactions", ns);
                // Each entry is two lines, its dagboek (Rek) on its own side and the contra account
                // on the other, in the journal of the dagboek; the invoice's BTW is a third line.
                Assert.Equal("7", tr.SelectSingleNode("x:linesCount", ns).InnerText);
                // On the debit side, 292 = 50 (4000, Papier) + 121 (debtor, Factuur) + 121 (1000,
                // Betaling). On the credit side it is 50 + 100 + 21 + 121, so the transactions
                // balance.
                Assert.Equal("292.00", tr.SelectSingleNode("x:totalDebit", ns).InnerText);
                Assert.Equal("292.00", tr.SelectSingleNode("x:totalCredit", ns).InnerText);
                // There are three transactions, because the opening balance and the deleted entry
                // are not among them.
                Assert.Equal(3, tr.SelectNodes("x:journal/x:transaction", ns).Count);
                Assert.Equal("C", tr.SelectSingleNode("x:journal/x:transaction[x:desc='Papier']/x:amntTp", ns).InnerText);
                // Renders one transaction as its journal ID, followed by the account, side and
                // amount of each line in document order, so a single string compares the whole
                // split.
                string Lines(string desc)
                {
                    XmlNode t2 = tr.SelectSingleNode("x:journal/x:transaction[x:desc='" + desc + "']", ns);
                    string lines = t2.ParentNode.SelectSingleNode("x:jrnID", ns).InnerText + ":";
                    foreach (XmlNode l in t2.SelectNodes("x:trLine", ns))
                        lines += " " + l.SelectSingleNode("x:accID", ns).InnerText + " " + l.SelectSingleNode("x:amntTp", ns).InnerText + " " + l.SelectSingleNode("x:amnt", ns).InnerText;
                    return lines;
                }
                Assert.Equal("1000: 1000 C 50.00 4000 D 50.00", Lines("Papier"));
                // The invoice is in journal 1 because the debtor is the Rek of that entry.
                Assert.Equal("1: 1 D 121.00 8000 C 100.00 1600 C 21.00", Lines("Factuur 1"));
                Assert.Equal("1000: 1000 D 121.00 1 C 121.00", Lines("Betaling 1"));
                // The BTW groep of the entry goes on the 8000 line, on its side, and on no other.
                XmlNodeList vat = tr.SelectNodes("x:journal/x:transaction/x:trLine[x:vat/x:vatPerc='21.00']", ns);
                Assert.Equal(1, vat.Count);
                // Reads the account, vatID, amount and side: groep 2 as set on card 8000, 21.00 of
                // BTW, and credit.
                Assert.Equal("8000 2 21.00 C", vat[0].SelectSingleNode("x:accID", ns).InnerText + " " + vat[0].SelectSingleNode("x:vat/x:vatID", ns).InnerText + " " + vat[0].SelectSingleNode("x:vat/x:vatAmnt", ns).InnerText + " " + vat[0].SelectSingleNode("x:vat/x:vatAmntTp", ns).InnerText);
                // The debtor subledger holds the invoice, a debit invoice, and the payment, which
                // has the debtor as Tgr, on the debtor's side.
                XmlNode cu = tr.SelectSingleNode("x:subledgers/x:subledger[x:sbType='CU']", ns);
                XmlNode factuur = cu.SelectSingleNode("x:sbLine[x:desc='Factuur 1']", ns);
                Assert.Equal("121.00 D D", factuur.SelectSingleNode("x:amnt", ns).InnerText + " " + factuur.SelectSingleNode("x:amntTp", ns).InnerText + " " + factuur.SelectSingleNode("x:invTp", ns).InnerText);
                XmlNode betaling = cu.SelectSingleNode("x:sbLine[x:desc='Betaling 1']", ns);
                Assert.Equal("C 1", betaling.SelectSingleNode("x:amntTp", ns).InnerText + " " + betaling.SelectSingleNode("x:custSupID", ns).InnerText);
                // The subledger balances, with 121 invoiced on the debit side and 121 paid on the
                // credit side.
                Assert.Equal("121.00 121.00", cu.SelectSingleNode("x:totalDebit", ns).InnerText + " " + cu.SelectSingleNode("x:totalCredit", ns).InnerText);
            }
        }

        [Fact]
        public void XbrlGlHoldsTheEntries()
        {
            using (TestAdmin t = new TestAdmin())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Export(t, "XBRL"));
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("gl", "http://www.xbrl.org/int/gl/cor/2015-03-25");
                // The same data gives two entry headers and four entry details in XBRL GL.
                Assert.Equal(2, doc.SelectNodes("//gl:entryHeader", ns).Count);
                XmlNodeList lines = doc.SelectNodes("//gl:entryDetail", ns);
                Assert.Equal(4, lines.Count);
                XmlNode papier = doc.SelectSingleNode("//gl:entryDetail[gl:detailComment='Papier']", ns);
                Assert.Equal("1000", papier.SelectSingleNode("gl:account/gl:accountMainID", ns).InnerText);
                // Amounts here are written without fixed decimals, 50 where XAF writes 50.00.
                Assert.Equal("50", papier.SelectSingleNode("gl:amount", ns).InnerText);
                Assert.Equal("C", papier.SelectSingleNode("gl:debitCreditCode", ns).InnerText);
            }
        }

        [Fact]
        public void UnknownYearWritesNoFile()
        {
            using (TestAdmin t = new TestAdmin())
            {
                string file = Path.Combine(t.Folder, "audit.xaf");
                // Export is not called here, so 2019 has no boekjaar; the export is refused and no
                // file is created.
                Assert.False(t.Administratie.MaakAuditFile(file, 2019, "XAF"));
                Assert.False(System.IO.File.Exists(file));
            }
        }
    }
}
