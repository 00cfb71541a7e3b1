using System.Linq;
using System.Text.RegularExpressions;
using BRARIVIA.Core.Models;
using Xunit;

namespace Program.Tests.Platform
{
    // The instrument tree of the program's contract selection (033's InstrumentSelectionViewModel
    // builds it and filters its groups with MatchesSearch): a search keeps the matching instruments,
    // closest to the text first, and checking them sets their group's tri-state check.
    public class InstrumentSearchTests
    {
        /// <summary>
        /// Subscriptions are ignored; the group only needs a subscriber to be built.
        /// </summary>
        private sealed class Favorites : IEventSubscriber
        {
            public void Subscribe(IInstrumentItem item) { }
            public void Unsubscribe(IInstrumentItem item) { }
        }

        private static InstrumentViewModel Add(InstrumentGroupItem group, string name)
        {
            var item = new InstrumentViewModel(new Instrument { Name = name }, group) { Contract = new Contract { Code = name } };
            group.ChildsSource.Add(item);
            return item;
        }

        [Fact]
        public void SearchKeepsMatchesClosestFirstAndChecksTheGroup()
        {
            var group = new InstrumentGroupItem(new InstrumentGroup { Name = "Crypto" }, new Favorites());
            var wrapped = Add(group, "WBTCUSDT");
            Add(group, "ETHUSDT");
            var btc = Add(group, "BTC");

            // "btc" matches WBTCUSDT and BTC but not ETHUSDT. BTC is listed first although it was
            // added last, because it is the closest match.
            Assert.True(group.MatchesSearch(new Regex("btc", RegexOptions.IgnoreCase), "btc"));
            Assert.Equal(new FilterNode[] { btc, wrapped }, group.FilteredChildsSource.ToArray());
            Assert.True(group.IsExpanded);
            Assert.Equal("Crypto", btc.GroupName);

            // Only the two filtered children count toward the group's check. One checked of two
            // gives null (indeterminate). Both checked gives true, even though the hidden ETHUSDT
            // stays unchecked.
            btc.IsChecked = true;
            Assert.Null(group.IsChecked);
            wrapped.IsChecked = true;
            Assert.True(group.IsChecked);
        }

        [Fact]
        public void AGroupFoundByItsOwnNameShowsAllItsInstrumentsAfterAnEarlierSearch()
        {
            var group = new InstrumentGroupItem(new InstrumentGroup { Name = "Crypto" }, new Favorites());
            Add(group, "ETHUSDT");
            Add(group, "BTC");

            Assert.True(group.MatchesSearch(new Regex("btc", RegexOptions.IgnoreCase), "btc"));
            // A match on the group's own name must reset the filter from the earlier "btc" search
            // to every child.
            Assert.True(group.MatchesSearch(new Regex("crypto", RegexOptions.IgnoreCase), "crypto"));
            Assert.Equal(group.ChildsSource.ToArray(), group.FilteredChildsSource.ToArray());
        }

        [Fact]
        public void SearchWithoutMatchLeavesTheGroupOut()
        {
            var group = new InstrumentGroupItem(new InstrumentGroup { Name = "Crypto" }, new Favorites());
            Add(group, "ETHUSDT");

            // A group with no match is neither kept nor expanded.
            Assert.False(group.MatchesSearch(new Regex("btc", RegexOptions.IgnoreCase), "btc"));
            Assert.False(group.IsExpanded);
        }
    }
}
