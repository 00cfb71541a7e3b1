using System;
using System.IO;
using System.Linq;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Platform;

public class PersistentStoreTests
{
    /// <summary>
    /// Maps each store name to a .db file in the temp folder, which is where the test writes
    /// PortfolioGroup.db.
    /// </summary>
    private sealed class FolderResolver : IEntityResolver
    {
        private readonly string folder;

        public FolderResolver(string folder) => this.folder = folder;

        public IDataFeedBase GetDataFeed(Type type) => null;

        public string ResolveKey(string name) => Path.Combine(folder, name + ".db");

        public string ResolveAlias(string name) => Path.Combine(folder, name + ".bak");

        public void RegisterEntity<TEntity>(ISettingsPage page) where TEntity : class
        {
        }
    }

    [Fact]
    public void PortfolioGroupsLoadFromTheStoreFileFirstOfARepeatedKeyKept()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // Header lines, then "Data", then one row per item. The third row repeats the P1/A1
            // key, so its 0.5 ratio must be dropped.
            File.WriteAllLines(Path.Combine(folder, "PortfolioGroup.db"), new[]
            {
                "Key: \"PortfolioGroup\"",
                "Length: \"1\"",
                "Headers: \"ParentAccountId\",\"AccountId\",\"Ratio\"",
                "Data",
                "\"P1\",\"A1\",\"0.25\"",
                "\"P1\",\"A2\",\"0.75\"",
                "\"P1\",\"A1\",\"0.5\"",
            });

            ISettingsPage store = new PortfolioGroupPanel(new FolderResolver(folder));
            // Reset is what loads the items from the store file.
            store.Reset();
            var items = ((IItemCollection<PortfolioGroup>)store).Items.ToArray();

            Assert.Equal(new[] { "A1", "A2" }, items.Select(x => x.AccountId));
            Assert.Equal(new[] { 0.25, 0.75 }, items.Select(x => x.Ratio));
            Assert.All(items, x => Assert.Equal("P1", x.ParentAccountId));
        }
        finally
        {
            // Recursive delete, reached even when an assertion fails.
            Directory.Delete(folder, true);
        }
    }
}
