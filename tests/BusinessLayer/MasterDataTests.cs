/*
 * Creates master data through an administratie's collections and checks it the way the screens see
 * it. The checks cover a child card in the chart-of-accounts index and in a sub-item query, and
 * the refusal of a circular parent. Cards, relations, BTW groups and articles each go through a
 * soft delete followed by an undelete. An article search combines Contains, ordering and a Deleted
 * filter. Kaart, DebCred and Artikel each insert one record; Herstel asserts the row is in the
 * deleted list, undeletes it, and asserts that it has left the list.
 */
using System;
using CommonTypes;
using CommonTypes.Clauses;
using CommonTypes.Data;
using CommonTypes.Entities;
using Xunit;
using Administratie = Renterel.BusinessLayer.RenterelObjects.Administratie;

namespace Renterel.Tests
{
    /// <summary>
    /// Master data through the business layer as the screens call it: the chart of accounts tree
    /// (frmRekeningSchema), the restore screens (frmRestoreBase) and the article search (frmZoekArtikel).
    /// </summary>
    public class MasterDataTests
    {
        static CommonTypes.Entities.Rekeningkaart Kaart(Administratie a, string code, int parentId)
        {
            // The parent ID goes to CreateEmptyItem; 0 makes a top-level card.
            CommonTypes.Entities.Rekeningkaart r = a.Rekeningschema.CreateEmptyItem(parentId);
            r.Code = new B36(code);
            r.Description = "Kaart " + code;
            r.BTWCode = new B36(0);
            r.BalansVW = BalansVW.Balans;
            Assert.True(a.Rekeningschema.Insert(r).Success);
            return r;
        }

        static int DebCred(Administratie a, string code, int type)
        {
            CommonTypes.Entities.DebCred d = a.DebCred.CreateEmptyItem();
            d.Code = new B36(code);
            d.Type = type;
            d.Naam = "Relatie " + code;
            // The place is set through FromDisplayString using the dotted field name, not the
            // property itself.
            a.DebCred.FromDisplayString(d, "adresvestiging.plaats", "Utrecht");
            a.DebCred.Insert(d);
            return d.ID;
        }

        static CommonTypes.Entities.Artikel Artikel(Administratie a, string nummer, string omschrijving)
        {
            CommonTypes.Entities.Artikel art = a.Artikelen.CreateEmptyItem();
            art.Nummer = nummer;
            art.Omschrijving = omschrijving;
            a.Artikelen.Insert(art);
            return art;
        }

        [Fact]
        public void AccountAddedUnderParentShowsInTree()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = t.Administratie;
                CommonTypes.Entities.Rekeningkaart ouder = Kaart(a, "100", 0);
                // A top-level card must already be in the index before a child is added under it.
                Assert.NotNull(a.Rekeningschema.RekeningschemaIndex.Find(ouder.ID));
                CommonTypes.Entities.Rekeningkaart kind = Kaart(a, "1010", ouder.ID);

                Index i = a.Rekeningschema.RekeningschemaIndex.Find(kind.ID);
                Assert.NotNull(i);
                Assert.Equal(ouder.ID, i.Parent.ID);
                Assert.Equal("1010", ((CommonTypes.Entities.Rekeningkaart)i.Item).Code.ToString());
                // After the link table is rebuilt, an ID sub-item match on 100 finds 1010.
                a.Rekeningschema.RebuildRekeningkaartSubRekeningkaartTable();
                Query q = new Query();
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.ID, ouder.ID, ClauseMatchType.SubItemMatch));
                Assert.True(a.Rekeningschema.Select(q).IDs.Contains(kind.ID));

                // frmRekeningSchema.Store refuses a parent below the card itself.
                ouder.ParentID = kind.ID;
                // Setting the child as its own parent's parent closes a loop, which CheckCircleRef
                // reports as false.
                Assert.False(a.Rekeningschema.CheckCircleRef(ouder));
            }
        }

        /// <summary>frmRestoreBase: the deleted rows of the table, then Undelete of the chosen one.</summary>
        static void Herstel(Func<Query, BaseEntityCollection> select, ClauseCollection filter, Action<int> undelete, int id)
        {
            // Built as a function so the deleted list is queried afresh before and after Undelete,
            // instead of reusing the first result.
            Func<BaseEntityCollection> verwijderd = () =>
            {
                Query q = new Query();
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 1, ClauseMatchType.Equals));
                // The screen's restore filter is nested as inner clauses alongside the Deleted = 1
                // clause.
                q.Clauses.InnerClauses.Add(filter);
                return select(q);
            };
            Assert.NotNull(verwijderd().Find(id));
            undelete(id);
            Assert.Null(verwijderd().Find(id));
        }

        [Fact]
        public void DeletedMasterDataComesBackThroughRestore()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = t.Administratie;
                int kaart = Kaart(a, "4000", 0).ID;
                a.Rekeningschema.Delete(kaart, DeletedBy.User);
                // Select by code skips the deleted card and returns null until the card is
                // restored.
                Assert.Null(a.Rekeningschema.Select(new B36("4000")));
                Herstel(a.Rekeningschema.Select, a.Rekeningschema.CreateRestoreFilter(""), a.Rekeningschema.Undelete, kaart);
                Assert.NotNull(a.Rekeningschema.Select(new B36("4000")));

                foreach (DebCredType type in new[] { DebCredType.Debiteur, DebCredType.Crediteur })
                {
                    // Debtor and creditor get different codes, so their ledger cards do not
                    // collide.
                    string code = type == DebCredType.Debiteur ? "10001" : "20001";
                    int id = DebCred(a, code, (int)type);
                    a.DebCred.Delete(id, true, DeletedBy.User);
                    Assert.Null(a.DebCred.LoadAll().Find(id));
                    // Deleting the relation also removes the ledger card with the same code.
                    Assert.Null(a.Rekeningschema.Select(new B36(code)));
                    // The select adds a Type clause, so the deleted list holds only relations of
                    // the current kind; the extra filter is empty.
                    Herstel(q => { q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Type, (int)type, ClauseMatchType.Equals)); return a.DebCred.Select(q); },
                        new ClauseCollection(), a.DebCred.Undelete, id);
                    // The place set at creation is still there after the delete and undelete.
                    Assert.Equal("Utrecht", ((CommonTypes.Entities.DebCred)a.DebCred.LoadAll().Find(id)).AdresVestiging.Plaats);
                    // Its ledger card, deleted with it, comes back with it.
                    Assert.NotNull(a.Rekeningschema.Select(new B36(code)));
                }

                CommonTypes.Entities.BTWGroep g = a.BTWGroep.CreateEmptyItem();
                g.Code = new B36("3");
                g.Description = "Laag";
                // The percentage is cast to the entity Decimal type that the property takes.
                g.Percentage = (CommonTypes.Entities.Decimal)9M;
                a.BTWGroep.Insert(g);
                a.BTWGroep.Delete(g.ID, DeletedBy.User);
                Assert.Null(a.BTWGroep.LoadAll().Find(g.ID));
                Herstel(a.BTWGroep.Select, a.BTWGroep.CreateRestoreFilter(""), a.BTWGroep.Undelete, g.ID);
                Assert.NotNull(a.BTWGroep.LoadAll().Find(g.ID));

                int art = Artikel(a, "A1", "Advies").ID;
                a.Artikelen.Delete(art, DeletedBy.User);
                Assert.Null(a.Artikelen.LoadAll().Find(art));
                Herstel(a.Artikelen.Select, a.Artikelen.CreateRestoreFilter(""), a.Artikelen.Undelete, art);
                Assert.NotNull(a.Artikelen.LoadAll().Find(art));
            }
        }

        [Fact]
        public void ArticleSearchFindsOnDescription()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Administratie a = t.Administratie;
                Artikel(a, "A1", "Advies per uur");
                Artikel(a, "A2", "Schroef");
                Artikel(a, "A3", "Advies vast");
                // A4 matches the search text but is deleted, so the Deleted = 0 clause must keep
                // it out.
                a.Artikelen.Delete(Artikel(a, "A4", "Advies oud").ID, DeletedBy.User);

                // frmZoekArtikel: the sort on number, the text as Contains on the description, no deleted ones.
                Query q = new Query();
                q.OrderBy.Add(new OrderBy(ClauseEntity.ArtikelNummer, Direction.Ascending));
                // The lowercase "advies" still finds "Advies per uur" and "Advies vast", so the
                // expected result relies on a match that ignores case.
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Omschrijving, "advies", ClauseMatchType.Contains));
                q.OrderBy.Add(new OrderBy(ClauseEntity.ArtikelNummer));
                q.Clauses.InnerClause.Add(new Clause(ClauseEntity.Deleted, 0, ClauseMatchType.Equals));
                ArtikelCollection found = a.Artikelen.Select(q);
                // Three articles contain the text, but A4 is deleted, which leaves A1 and A3 in
                // number order.
                Assert.Equal(2, found.Count);
                Assert.Equal("A1", found[0].Nummer);
                Assert.Equal("A3", found[1].Nummer);
            }
        }
    }
}
