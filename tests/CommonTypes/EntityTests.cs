/*
 * Unit tests for the common entity types with no administration behind them: Money arithmetic and
 * rounding, B36 code checks, Query serialisation to XML and cloning, hierarchy and index building
 * from ParentID, and field lookup by path in a collection.
 */
using System.Xml;
using CommonTypes.Clauses;
using CommonTypes.Entities;
using MelriNor.Data;
using Xunit;

namespace Renterel.Tests
{
    public class EntityTests
    {
        [Fact]
        public void MoneyArithmeticAndRounding()
        {
            // The sum keeps EUR from the left operand although the right one has no code.
            Money m = new Money(10.005m, "EUR") + new Money(2m);
            Assert.Equal(12.005m, m.Value);
            Assert.Equal("EUR", m.Code);
            // 12.005 becomes 12.01 and -2.345 becomes -2.35: halves round away from zero.
            Assert.Equal(12.01m, m.Round().Value);
            Assert.Equal(-2.35m, new Money(-2.345m).Round().Value);
            // (12.005 - 4) / 2 = 4.0025: arithmetic keeps full precision until Round is called.
            Assert.Equal(4.0025m, ((m - new Money(4m)) / 2m).Value);
            Assert.True(new Money(1m) < new Money(2m));
        }

        [Fact]
        public void B36CodeIsLettersAndDigitsOnly()
        {
            // Surrounding spaces and a lower-case letter pass; a hyphen fails anywhere in the
            // code.
            Assert.True(B36.IsValid(" 4a "));
            Assert.False(B36.IsValid("4-5"));
            Assert.False(B36.IsValid("-"));
        }

        [Fact]
        public void QueryXmlHoldsClausesAndOrdering()
        {
            // A ListMatch on "1,2" is written as two value elements under one clause.
            ClauseCollection clauses = new ClauseCollection(new Clause(ClauseEntity.Code, new StringCollection("1,2"), ClauseMatchType.ListMatch));
            clauses.InnerClauses.Add(new ClauseCollection(new Clause(ClauseEntity.Naam, "a&b", ClauseMatchType.Contains)));
            Query q = new Query(clauses);
            q.OrderBy.Add(new OrderBy(ClauseEntity.Naam, Direction.Descending));

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(q.ToXml());
            XmlNodeList values = doc.SelectNodes("/query/clauses/clause[@entity='Code' and @matchtype='ListMatch']/value");
            Assert.Equal(2, values.Count);
            // The nested group is written as clauses inside clauses, and "a&b" reads back intact
            // through XML escaping.
            Assert.Equal("a&b", doc.SelectSingleNode("/query/clauses/clauses/clause[@entity='Naam']/value").InnerText);
            Assert.NotNull(doc.SelectSingleNode("/query/ordering/*"));

            Query copy = q.Clone();
            // Removing a clause from the clone leaves the original's clauses untouched.
            copy.Clauses.RemoveClause(ClauseEntity.Naam);
            Assert.True(q.Clauses.Contains(ClauseEntity.Naam));
        }

        [Fact]
        public void HierarchyAndIndexFollowParentID()
        {
            HierarchicalBaseEntityCollection c = new HierarchicalBaseEntityCollection();
            HierarchicalBaseEntity child = new HierarchicalBaseEntity(3) { ParentID = 1 };
            HierarchicalBaseEntity root = new HierarchicalBaseEntity(1);
            HierarchicalBaseEntity grandchild = new HierarchicalBaseEntity(4) { ParentID = 3 };
            // The child is added before its parent; both BuildIndex and BuildHierarchy still link
            // by ParentID.
            c.Add(child, root, grandchild, new HierarchicalBaseEntity(2));

            Index index = c.BuildIndex();
            // Two roots, IDs 1 and 2, while AllItems below counts all 4 entities.
            Assert.Equal(2, index.Children.Count);
            Assert.Equal(3, index.Find(4).Parent.ID);
            Assert.Equal(4, index.AllItems.Count);

            c.BuildHierarchy();
            // After BuildHierarchy only the 2 roots stay at the top of the collection.
            Assert.Equal(2, c.Count);
            Assert.Same(root, child.Parent);
            Assert.Same(grandchild, child.Children[0]);
        }

        [Fact]
        public void CollectionPathReadsFirstItemUnlessNumbered()
        {
            DebCredCollection c = new DebCredCollection();
            c.Add(new DebCred { Extra1 = "eerste" }, new DebCred { Extra1 = "tweede" });
            // A path with no number reads item 0; "1.extra1" reads the item at index 1.
            Assert.Equal("eerste", c["extra1"]);
            Assert.Equal("tweede", c["1.extra1"]);
        }
    }
}
