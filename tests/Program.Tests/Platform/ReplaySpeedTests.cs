using Xunit;

namespace Program.Tests.Platform
{
    // The replay player keeps its speed as an index into ReplayExtensions' table: it saves
    // LookupValue(index) in the settings and finds the index again with IndexInLookup on load.
    public class ReplaySpeedTests
    {
        [Fact]
        public void SavedSpeedRestoresItsIndex()
        {
            var count = new object().GetLookupCount();
            Assert.True(count > 1);
            for (var index = 0; index < count; index++)
                Assert.Equal(index, ReplayExtensions.IndexInLookup(ReplayExtensions.LookupValue(index)));
            Assert.Equal(0d, ReplayExtensions.LookupValue(count));
        }
    }
}
