/*
 * Feeds the bank statement files under data/bank through the Telebankieren importer, one call per
 * layout. The tests check the parsed lines, the refusal of a file in another layout, the statement
 * account of ING MT940, rule matching built on an imported line, and posting imported lines into
 * the saldilijst. Import builds the BankSettings the way the import screen receives them, and Line
 * flattens one parsed line into a string that can be compared. The posting test needs its own
 * cards and an active boekjaar 2014, because the statement lines are dated in 2014.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CommonTypes;
using CommonTypes.Entities;
using Xunit;

namespace Renterel.Tests
{
    public class TelebankierenTests
    {
        static string Bank(string file, [CallerFilePath] string src = "")
        {
            // CallerFilePath supplies this source file's path at compile time, so the data folder
            // is found relative to the sources whatever the working directory.
            return Path.Combine(Path.GetDirectoryName(src), "..", "data", "bank", file);
        }

        // As frmImport hands the settings on to the import screen.
        static BankMutatieCollection Import(TestAdmin t, string fileType, string file)
        {
            return t.Administratie.Telebankieren.Import.ImportBankMutaties(new CommonTypes.Entities.BankSettings { FileType = fileType, FileName = Bank(file) });
        }

        static string Line(BankMutatie bm)
        {
            // Invariant culture keeps the date as yyyy-MM-dd and the amount with a dot and two
            // decimals on any locale, for example 2014-02-20|-12.50|af|<tgr>|Factuur 12.
            return bm.ValutaDatum.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "|" + bm.Bedrag.Value.ToString("0.00", CultureInfo.InvariantCulture)
                + "|" + bm.AfBij + "|" + bm.Tgr + "|" + bm.Description;
        }

        /// <summary>
        /// Each case names the layout, its file, and the counterparty account for outgoing and
        /// incoming lines as that layout writes it. Layouts whose file has a third line pass lines
        /// = 3, which Take uses to trim the expected list.
        /// </summary>
        [Theory]
        [InlineData("MT940ABN", "abn.sta", "NL32INGB0000012345", "NL83RABO0987654321")]
        [InlineData("MT940ING", "ing.sta", "NL32INGB0000012345", "NL83RABO0987654321")]
        [InlineData("MT940RABO", "rabo.sta", "NL32INGB0000012345", "NL83RABO0987654321")]
        [InlineData("TXTING", "ing.txt", "NL32INGB0000012345", "NL83RABO0987654321")]
        [InlineData("CSVING1", "ing1.csv", "0012345", "0987654")]
        [InlineData("CSVING2", "ing2.csv", "0012345", "0987654")]
        [InlineData("CSVING3", "ing3.csv", "0012345", "0987654")]
        [InlineData("CSVRABO", "rabo.csv", "NL32INGB0000012345", "NL83RABO0987654321")]
        [InlineData("CSVABN", "abn.txt", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        [InlineData("CAMT053", "camt.xml", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        [InlineData("ASCING", "ing.asc", "0012345", "0987654", 3)]
        [InlineData("CSVING4", "ing4.csv", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        [InlineData("ASCRABO", "rabo.asc", "12345678", "987654321", 3)]
        [InlineData("CSVRABO2", "rabo2.csv", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        [InlineData("CSVSNS", "sns.csv", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        [InlineData("CSVSNS2004", "sns2004.csv", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        [InlineData("CSVTRIODOS", "triodos.csv", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        [InlineData("CSVKNAB", "knab.csv", "NL32INGB0000012345", "NL83RABO0987654321", 3)]
        public void EachLayoutParsesIntoItsLines(string fileType, string file, string tgrAf, string tgrBij, int lines = 2)
        {
            using (TestAdmin t = new TestAdmin())
            {
                BankMutatieCollection bms = Import(t, fileType, file);
                // FileRead is the status of a successful parse.
                Assert.Equal(BankMutatie.BankMutatiesStatus.FileRead, bms.Status);
                // Every file holds the same first two lines, the later layouts a third with a
                // four-figure amount; the importers put them in date order.
                Assert.Equal(new[] { "2014-02-20|-12.50|af|" + tgrAf + "|Factuur 12", "2014-02-21|100.00|bij|" + tgrBij + "|Huur maart",
                    "2014-02-24|-1234.56|af|" + tgrAf + "|Premie 2014" }.Take(lines).ToArray(),
                    Enumerable.Range(0, bms.Count).Select(i => Line(bms[i])).ToArray());
                // RegelNr counts from 1, so the second line is number 2.
                Assert.Equal(2, bms[1].RegelNr);
            }
        }

        /// <summary>
        /// Every CSV layout here reports FileEmpty for a foreign file and every other layout
        /// reports FileError. In all cases no line is returned.
        /// </summary>
        [Theory]
        [InlineData("MT940ABN", "ing.sta", BankMutatie.BankMutatiesStatus.FileError)]
        [InlineData("MT940ING", "abn.sta", BankMutatie.BankMutatiesStatus.FileError)]
        [InlineData("MT940RABO", "ing.txt", BankMutatie.BankMutatiesStatus.FileError)]
        [InlineData("TXTING", "abn.sta", BankMutatie.BankMutatiesStatus.FileError)]
        [InlineData("CSVRABO", "abn.sta", BankMutatie.BankMutatiesStatus.FileEmpty)]
        [InlineData("CAMT053", "abn.sta", BankMutatie.BankMutatiesStatus.FileError)]
        [InlineData("CSVABN", "ing.txt", BankMutatie.BankMutatiesStatus.FileEmpty)]
        [InlineData("ASCING", "ing1.csv", BankMutatie.BankMutatiesStatus.FileError)]
        [InlineData("CSVING4", "ing.txt", BankMutatie.BankMutatiesStatus.FileEmpty)]
        [InlineData("ASCRABO", "ing.asc", BankMutatie.BankMutatiesStatus.FileError)]
        [InlineData("CSVRABO2", "abn.sta", BankMutatie.BankMutatiesStatus.FileEmpty)]
        [InlineData("CSVSNS", "sns2004.csv", BankMutatie.BankMutatiesStatus.FileEmpty)]
        [InlineData("CSVSNS2004", "sns.csv", BankMutatie.BankMutatiesStatus.FileEmpty)]
        [InlineData("CSVTRIODOS", "abn.sta", BankMutatie.BankMutatiesStatus.FileEmpty)]
        [InlineData("CSVKNAB", "ing.txt", BankMutatie.BankMutatiesStatus.FileEmpty)]
        public void FileOfAnotherLayoutIsRefused(string fileType, string file, BankMutatie.BankMutatiesStatus status)
        {
            using (TestAdmin t = new TestAdmin())
            {
                BankMutatieCollection bms = Import(t, fileType, file);
                Assert.Equal(status, bms.Status);
                Assert.Equal(0, bms.Count);
            }
        }

        [Fact]
        public void IngMt940LinesCarryTheStatementAccount()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // The account that the configuration maps to a ledger card: the IBAN of :25:
                // without the currency ING writes after it.
                Assert.All(Import(t, "MT940ING", "ing.sta").Cast<BankMutatie>(), bm => Assert.Equal("NL69INGB0123456789", bm.Rek));
            }
        }

        [Fact]
        public void RuleMadeFromALineBooksItOnItsAccount()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // abn.sta holds two lines, the first being the outgoing Factuur 12 payment.
                BankMutatieCollection bms = Import(t, "MT940ABN", "abn.sta");
                // As frmCriteriaEdit makes a rule from an imported line and saves it.
                CommonTypes.Entities.Criteria rule = t.Administratie.Criteria.CreateEmptyItem(bms[0]);
                rule.Values.Root.SetText("tgr", "4000");
                t.Administratie.Criteria.Insert(rule);

                CriteriaCollection rules = t.Administratie.Criteria.SelectAll();
                Assert.Equal("4000", rules.Find(bms[0]).Values.Root.GetText("tgr"));
                Assert.Null(rules.Find(bms[1]));
            }
        }

        [Fact]
        public void PostingMakesBalancedEntriesInTheActiveYear()
        {
            using (TestAdmin t = new TestAdmin())
            {
                var a = t.Administratie;
                // Both cards are created as balance cards, with the bank card 1100 as KBG.
                foreach (var k in new[] { new { Code = "1100", Type = RekeningkaartType.KBG }, new { Code = "4000", Type = RekeningkaartType.Grootboek } })
                {
                    CommonTypes.Entities.Rekeningkaart r = a.Rekeningschema.CreateEmptyItem();
                    r.Code = new B36(k.Code);
                    r.Description = k.Code;
                    r.Type = k.Type;
                    r.BalansVW = BalansVW.Balans;
                    a.Rekeningschema.Insert(r);
                }
                // The statement lines are dated in 2014, so that year is created and made active
                // before anything is booked.
                a.Boekjaar.SetActiefBoekjaar(a.Boekjaar.CreateBoekjaar(2014));

                BankMutatieCollection bms = Import(t, "MT940ABN", "abn.sta");
                for (int i = 0; i < bms.Count; i++)
                {
                    // As the import screen books a line: bank card against the rule's card.
                    CommonTypes.Entities.Mutatie m = new CommonTypes.Entities.Mutatie();
                    m.RekNr = new B36("1100");
                    m.TgrNr = new B36("4000");
                    // Bedrag keeps the signed amount of the bank line, which is negative for af.
                    m.Bedrag = new Money(bms[i].Bedrag.Value);
                    m.Datum = bms[i].ValutaDatum;
                    m.BoekNr = i + 1;
                    m.Description = bms[i].Description;
                    // Each entry is checked before it is attached to its bank line.
                    Assert.True(a.Mutatie.CheckTBMutCorrect(m));
                    bms[i].RenterelMutaties.Add(m);
                }
                bms[1].Skip = true;
                a.Mutatie.BankMutatiesDoorboeken(bms);

                SaldoCollection saldi = a.Saldilijst.GetSaldilijst(2014);
                Assert.Equal(-12.50m, saldi.BinaryFind(new B36("1100")).Saldo.Value);
                Assert.Equal(12.50m, saldi.BinaryFind(new B36("4000")).Saldo.Value);
            }
        }
    }
}
