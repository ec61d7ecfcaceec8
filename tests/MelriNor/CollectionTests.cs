/*
 * Checks that StringCollection splits a comma-separated string, joins items with a separator and,
 * from a start index, quotes each item while doubling embedded quotes; and that
 * UniqueStringCollection skips items it already holds.
 */
using MelriNor.Data;
using Xunit;

namespace Renterel.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void StringCollectionJoinsAndQuotes()
        {
            StringCollection c = new StringCollection("a,b");
            c.Add("it's");
            Assert.Equal(3, c.Count);
            Assert.Equal("a,b,it's", c.ToString());
            Assert.Equal("a; b; it's", c.ToString("; "));
            // Index 1 skips "a", and "it's" becomes 'it''s'.
            Assert.Equal("'b','it''s'", c.ToString(',', '\'', "''", 1));
        }

        [Fact]
        public void UniqueStringCollectionDropsDuplicates()
        {
            UniqueStringCollection u = new UniqueStringCollection();
            u.Add("code");
            u.Add(new StringCollection("code,naam"));
            Assert.Equal("code,naam", u.ToString());
        }
    }
}
