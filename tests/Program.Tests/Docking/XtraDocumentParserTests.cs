/*
 * Builds a saved dock layout in memory with three items chained by owner name (Chart in Tabs in
 * Root). It checks that the parser reads the version, finds an item by name, finds its owner of a
 * given type, and writes the layout back so that an edit survives a second read. FindParentByType
 * follows the TargetName links upward from the item.
 */
using System.Linq;
using BRARIVIA.Docking.DXSerialization;
using Xunit;

namespace Program.Tests.Docking
{
    /// <summary>
    /// 014's reading and writing of a saved dock layout: items are found by their object name and
    /// their owners followed by the owner-name property up to a group of a given type.
    /// </summary>
    public class XtraDocumentParserTests
    {
        /// <summary>
        /// The Items key holds three items. Root's empty owner name ends the owner chain.
        /// </summary>
        private static readonly string Layout =
            "<TagPropertyXML Version=\"22.1\" Application=\"Docking\">" +
            "<TagPropertyItem Name=\"Items\" IsKey=\"true\" Value=\"3\">" +
            Item("Item1", "LayoutGroup", "Root", "") +
            Item("Item2", "TabbedGroup", "Tabs", "Root") +
            Item("Item3", "LayoutPanel", "Chart", "Tabs") +
            "</TagPropertyItem>" +
            "</TagPropertyXML>";

        /// <summary>
        /// Each item has ObjectType, Name and TargetName children; TargetName names the owner by
        /// its Name.
        /// </summary>
        private static string Item(string name, string type, string objectName, string ownerName)
            => $"<TagPropertyItem Name=\"{name}\" IsKey=\"true\" Value=\"3\">" +
               $"<TagPropertyItem Name=\"ObjectType\">{type}</TagPropertyItem>" +
               $"<TagPropertyItem Name=\"Name\">{objectName}</TagPropertyItem>" +
               $"<TagPropertyItem Name=\"TargetName\">{ownerName}</TagPropertyItem>" +
               "</TagPropertyItem>";

        [Fact]
        public void FindsAnItemsOwnerOfATypeAndWritesTheLayoutBack()
        {
            var parser = new XtraDocumentParser();
            XtraDocument document = parser.FromString(Layout);

            Assert.Equal("22.1", document.Version);
            XtraProperty chart = parser.FindPropertyByObjectName(document, "Chart");
            Assert.Equal("LayoutPanel", chart["ObjectType"]);

            // From Chart, the search passes Tabs, which is a TabbedGroup, and stops at Root, the
            // LayoutGroup.
            XtraPropertySearchResult root = parser.FindParentByType(document, chart, "LayoutGroup");
            Assert.True(root.Exists);
            Assert.Equal("Root", root.TargetProperty["Name"]);
            // A type that is not on the chain gives a result whose TargetProperty is null.
            Assert.Null(parser.FindParentByType(document, chart, "FloatGroup").TargetProperty);

            // Moving Chart directly under Root changes only its owner name. After writing and
            // reading back, the layout still has three items.
            chart["TargetName"] = "Root";
            XtraDocument again = parser.FromString(parser.ConvertToString(document));
            Assert.Equal("Root", parser.FindPropertyByObjectName(again, "Chart")["TargetName"]);
            Assert.Equal(3, again.Children.Single().Children.Count);
        }
    }
}
