/*
 * Tests that run against a real SQLite administratie, built by a new TestAdmin in each test and
 * disposed at its end, so no test sees another's rows. Vat inserts a BTW group and fails the test
 * at once if the insert fails. Where wraps one clause in a Query with a second ID clause and an
 * ordering by Code, and Codes turns the result into code strings in that order, so each filter
 * test compares a fixed array. The other tests cover the template's dbversion, soft delete and
 * undelete, business-layer lookups by year, and the master database's administratie and printer
 * tables.
 */
using System.IO;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using MelriNor.Data;
using Xunit;
using BTWGroep = CommonTypes.Entities.BTWGroep;

namespace Renterel.Tests
{
    public class DataLayerTests
    {
        /// <summary>
        /// A null percentage is stored as a null Percentage, not as zero, which the IsNull filter
        /// on X relies on.
        /// </summary>
        static BTWGroep Vat(TestAdmin t, string code, string description, decimal? percentage)
        {
            BTWGroep g = t.Administratie.BTWGroep.CreateEmptyItem();
            g.Code = new B36(code);
            g.Description = description;
            g.Percentage = percentage == null ? null : new CommonTypes.Entities.Decimal(percentage.Value);
            Assert.True(t.Administratie.BTWGroep.Insert(g).Success);
            return g;
        }

        static BTWGroepCollection Where(TestAdmin t, Clause c)
        {
            Query q = new Query();
            q.Clauses.InnerClause.Add(c);
            q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, 0, ClauseMatchType.GreaterThan));
            // Ordering by Code fixes the row order, so expected arrays are written in code order,
            // e.g. H before X.
            q.OrderBy.Add(new OrderBy(ClauseEntity.Code));
            return t.Administratie.BTWGroep.Select(q);
        }

        [Fact]
        public void TemplateOpensWithoutUpgrade()
        {
            using (TestAdmin t = new TestAdmin())
            {
                // The shipped template is at the last version already (Peek skips the version check).
                AdministratieInfo copy = new AdministratieInfo { Naam = "Kopie", Type = DatabaseType.SQLite, DBNaam = Path.Combine(t.Folder, "kopie.db3"), SpecialPath = t.BusinessLayer.SpecialPath };
                // The template is copied to a second file, so PeekAdministratie reads a copy that
                // OpenAdministratie has not touched.
                System.IO.File.Copy(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "EmptyStructures", "Renterel.db3"), copy.DBNaam);
                var peek = t.BusinessLayer.PeekAdministratie(copy);
                Assert.Equal("62", peek.Settings.GetSetting("dbversion"));
                // Close comes before Dispose, the same order TestAdmin.Dispose uses.
                peek.Close();
                peek.Dispose();

                // The administratie TestAdmin opened must reach the Check state with the same
                // dbversion as the untouched copy.
                Assert.Equal(AdminVersionCheck.Check, t.Administratie.State);
                Assert.Equal("62", t.Administratie.Settings.GetSetting("dbversion"));
                // No failed step (error.log) and no failed SQL, such as an index on a missing column (general.log).
                Assert.False(System.IO.File.Exists(Path.Combine(t.Folder, "error.log")));
                string log = Path.Combine(t.Folder, "general.log");
                Assert.False(System.IO.File.Exists(log) && System.IO.File.ReadAllText(log).Contains("SQL CMD"));
            }
        }

        [Fact]
        public void ColumnMapInsertUpdateDeleteUndelete()
        {
            using (TestAdmin t = new TestAdmin())
            {
                var vat = t.Administratie.BTWGroep;
                // The single quotes in the description check that they are stored and read back
                // unchanged.
                BTWGroep g = Vat(t, "H", "Hoog 'standaard'", 21.5M);
                BTWGroep read = vat.Select(g.ID);
                Assert.Equal(new B36("H").Value, read.Code.Value);
                Assert.Equal("Hoog 'standaard'", read.Description);
                Assert.Equal(21.5M, read.Percentage.Value);

                read.Description = "Hoog";
                Assert.True(vat.Update(read).Success);
                Assert.Equal("Hoog", vat.Select(g.ID).Description);

                // Delete is soft: Select no longer finds the row, but SelectDeleted still returns
                // it with Deleted set to 1, and Undelete brings back the updated description.
                vat.Delete(g.ID, DeletedBy.User);
                Assert.Null(vat.Select(g.ID));
                Assert.Equal(1, vat.SelectDeleted(g.ID).Deleted);

                vat.Undelete(g.ID);
                Assert.Equal("Hoog", vat.Select(g.ID).Description);
            }
        }

        [Fact]
        public void EachMatchTypeFamilyFilters()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Vat(t, "L", "Laag", 9M);
                Vat(t, "H", "Hoog, 'O''s' 21%", 21M);
                Vat(t, "X", "Onbekend", null);

                // Equals must match the whole text, with its comma, quotes and doubled quote taken
                // as literal characters.
                Assert.Equal(new[] { "H" }, Codes(Where(t, new Clause(ClauseEntity.Description, "Hoog, 'O''s' 21%", ClauseMatchType.Equals))));
                // The range 5 to 10 keeps L at 9 and leaves out H at 21 and X, which has no
                // percentage.
                Assert.Equal(new[] { "L" }, Codes(Where(t, new Clause(ClauseEntity.Percentage, new StringCollection("5,10"), ClauseMatchType.Range))));
                // ListMatch compares Code against B36 values, here those of H and X, so L is left
                // out.
                Assert.Equal(new[] { "H", "X" }, Codes(Where(t, new Clause(ClauseEntity.Code, new LongCollection { new B36("H").Value, new B36("X").Value }, ClauseMatchType.ListMatch))));
                // Only H's description contains a percent sign, so a single result shows % is
                // matched literally and not as a wildcard.
                Assert.Equal(new[] { "H" }, Codes(Where(t, new Clause(ClauseEntity.Description, "%", ClauseMatchType.Contains))));
                Assert.Equal(new[] { "X" }, Codes(Where(t, new Clause(ClauseEntity.Percentage, "", ClauseMatchType.IsNull))));
                // frmZoekRap's "Omschrijving begint met": a prefix.
                Assert.Equal(new[] { "H" }, Codes(Where(t, new Clause(ClauseEntity.Description, "Hoo", ClauseMatchType.StartsWith))));
            }
        }

        [Fact]
        public void BusinessLayerClausesReachSql()
        {
            using (TestAdmin t = new TestAdmin())
            {
                var bj = t.Administratie.Boekjaar;
                // CreateBoekjaar asks IsDuplicate by Jaar: a dropped Jaar filter turns 2024 into an update of 2023.
                bj.CreateBoekjaar(2023);
                bj.CreateBoekjaar(2024);
                bj.ClearCache();
                // SelectJaar must find the matching year and LoadAll both rows; once Actief is set
                // on 2023 and updated, SelectActief must return 2023.
                Assert.Equal(2024, bj.SelectJaar(2024).Jaar);
                Assert.Equal(2, bj.LoadAll().Count);
                CommonTypes.Entities.Boekjaar b = bj.SelectJaar(2023);
                b.Actief = true;
                bj.Update(b);
                Assert.Equal(2023, bj.SelectActief().Jaar);
            }
        }

        [Fact]
        public void MasterTakesAdministratieAndPrinter()
        {
            using (TestAdmin t = new TestAdmin())
            {
                var m = t.BusinessLayer.Master;
                // The master database keeps its own dbversion setting, apart from the
                // administratie's.
                Assert.Equal("5", m.Settings.GetSetting("dbversion"));
                AdministratieInfoCollection all = m.AdministratieInfo.LoadAll();
                // One entry only: the one TestAdmin inserted into the master before opening the
                // administratie.
                Assert.Equal(1, all.Count);
                AdministratieInfo ai = all[0];
                Assert.Equal("Proef BV", ai.Naam);
                Assert.Equal(t.Info.DBNaam, ai.DBNaam);
                Assert.Equal(DatabaseType.SQLite, ai.Type);
                // lastfqpath is the column upgrade step 2 adds to the table RebuildDB creates.
                Assert.Equal(t.Info.DBNaam, ai.LastFQPath);

                // The printer name holds a quote and serves both as the stored WindowsName and as
                // the lookup key for Select.
                RenterelPrinter p = m.Printers.CreateFromSystem("Kantoor 'A'");
                p.Settings = "<settings />";
                Assert.True(m.Printers.Insert(p).Success);
                RenterelPrinter read = m.Printers.Select("Kantoor 'A'", false);
                Assert.Equal(p.ID, read.ID);
                Assert.Equal("Kantoor 'A'", read.WindowsName);
                Assert.Equal("<settings />", read.Settings);
            }
        }

        /// <summary>
        /// The codes keep the collection's order, so the comparisons depend on Where ordering by
        /// Code.
        /// </summary>
        static string[] Codes(BTWGroepCollection items)
        {
            string[] codes = new string[items.Count];
            for (int i = 0; i < items.Count; i++) codes[i] = items[i].Code.ToString();
            return codes;
        }
    }
}
