/*
 * Checks that a new TestAdmin comes with an opened Administratie.
 */
using Xunit;

namespace Renterel.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void NewAdministratieOpens()
        {
            using (TestAdmin t = new TestAdmin())
            {
                Assert.NotNull(t.Administratie);
            }
        }
    }
}
