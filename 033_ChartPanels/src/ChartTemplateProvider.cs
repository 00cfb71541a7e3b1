/*
 * Supplies an ordered list of template feed items for each window kind, which callers request
 * through ExpandItems. The catalog is built lazily on the first request. CreateTemplates passes an
 * empty dictionary to a ChartEntryLookup, RegisterTemplates uses it to get or create one
 * TemplateBuilder per kind, and chained AddTemplate/AddFileTemplate calls append FeedItemInfo
 * entries in the order they are declared. Images come either from resource getters or from files
 * that ReadTemplateFile reads when the image delegate runs. Relative image and credit paths are
 * resolved against one shared base URI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChartPanels;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.Providers.Interfaces;
using Resources = BRARIVIA.Platform.Properties.Resources;
using Strings = BRARIVIA.Localization.Strings;

internal sealed class ChartTemplateProvider : IItemExpander
{
    /// <summary>
    /// Only ReadTemplateFile uses this, to find file-based template images; the constructor rejects
    /// null.
    /// </summary>
    private readonly PathProvider _pathProvider;
    /// <summary>
    /// The factory runs on the first access of Value, so no registration happens until ExpandItems
    /// is first called.
    /// </summary>
    private readonly Lazy<Dictionary<WindowKind, IChartItemSource>> _templates;

    public ChartTemplateProvider(PathProvider pathProvider)
    {
        if (pathProvider == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805353158));
        }

        _pathProvider = pathProvider;
        _templates = new Lazy<Dictionary<WindowKind, IChartItemSource>>(CreateTemplates);
    }

    /// <summary>
    /// Base address that ToAbsoluteUrl resolves against, built from two looked-up strings around
    /// the platform assembly's name. If the result is not a valid absolute URI, the Uri constructor
    /// throws and the type's static initialization fails.
    /// </summary>
    private static readonly Uri BaseUri = new Uri(EmbeddedStringLoader.Lookup(1805328869) + typeof(PlatformApplication).Assembly.GetName().Name + EmbeddedStringLoader.Lookup(1805353165), UriKind.Absolute);

    /// <summary>
    /// The order of calls in each chain is the order in which ExpandItems returns that kind's
    /// items. Titles, descriptions and images are passed as delegates, so resources and localized
    /// strings are only read when an item invokes them. A null fullDescription leaves an item
    /// unlocked, and a null credit keeps it non-premium (see CreateItem).
    /// </summary>
    private void RegisterTemplates(ChartEntryLookup lookup)
    {
        // Chart templates are horizontal and allow favorites; Big Trades is the only one
        // registered with isVisible set to false.
        lookup.GetEntry(WindowKind.Chart)
            .AddTemplate(() => Resources.ScalpingDOM_dark_snapshot, () => Strings.ScalpingDOMDark, () => Strings.ScalpingDOMDescription, EmbeddedStringLoader.Lookup(1805353122), null, () => Strings.ScalpingDOMFullDescription, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.Scalping_DOM, () => Strings.ScalpingDOM, () => Strings.ScalpingDOMDescription, EmbeddedStringLoader.Lookup(1805353105), null, () => Strings.ScalpingDOMFullDescription, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.Cluster_Statistic, () => Strings.ClusterStatistic, () => Strings.ClusterStatisticDescription, EmbeddedStringLoader.Lookup(1805353283), null, () => Strings.ClusterStatisticFullDescription, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.Bid_Ask_Imbalance, () => Strings.BidAskImbalance, () => Strings.BidAskImbalanceDescription, EmbeddedStringLoader.Lookup(1805353270), null, null, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.Tick_Cluster, () => Strings.TickChart, () => Strings.TickChartDescription, EmbeddedStringLoader.Lookup(1805353445), null, null, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.TPO_and_Profile, () => Strings.TPOAndProfile, () => Strings.TPOAndProfileDescription, EmbeddedStringLoader.Lookup(1805353431), null, () => Strings.TPOAndProfileFullDescription, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.Market_depth_heatmap, () => Strings.MarketDepthHeatmap, () => Strings.MarketDepthHeatmapDescription, EmbeddedStringLoader.Lookup(1805353348), null, null, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.External_chart, () => Strings.ExternalChart, () => Strings.ExternalChartDescription, EmbeddedStringLoader.Lookup(1805353598), null, null, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.Volume_histograms, () => Strings.VolumeHistograms, () => Strings.VolumeHistogramsDescription, EmbeddedStringLoader.Lookup(1805353518), null, null, TemplateOrientation.Horizontal, true, true)
            .AddTemplate(() => Resources.Big_Trades, () => Strings.BigTrades, () => Strings.BigTradesDescription, EmbeddedStringLoader.Lookup(1805353501), null, null, TemplateOrientation.Horizontal, true, false)
            .AddTemplate(() => Resources.COT_reports, () => Strings.COTReports, () => Strings.COTReportsDescription, EmbeddedStringLoader.Lookup(1805353673), null, null, TemplateOrientation.Horizontal, true, true);

        // Every SmartDOM template is vertical, disallows favorites and is registered as not
        // visible.
        lookup.GetEntry(WindowKind.SmartDOM)
            .AddTemplate(() => Resources.SmartDOM_Basic, () => Strings.SmartDOMBasic, () => Strings.SmartDOMBasicDescription, EmbeddedStringLoader.Lookup(1805353658), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SmartDOM_Basic_extended, () => Strings.SmartDOMBasicExtended, () => Strings.SmartDOMBasicExtendedDescription, EmbeddedStringLoader.Lookup(1805353824), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SmartDOM_Dark, () => Strings.SmartDOMDark, () => Strings.SmartDOMDarlDescription, EmbeddedStringLoader.Lookup(1805353815), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SmartDOM_Dark_extended, () => Strings.SmartDOMDarkExtended, () => Strings.SmartDOMDarkExtendedDescription, EmbeddedStringLoader.Lookup(1805353788), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SMartDOM_Dark_with_notes_, () => Strings.SmartDOMDarkWintNotes, () => Strings.SmartDOMDarkWintNotesDescription, EmbeddedStringLoader.Lookup(1805353970), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.Prop_Dom, () => Strings.PropDom, () => Strings.PropDomDescriptin, EmbeddedStringLoader.Lookup(1805353895), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.Limit_Tracking, () => Strings.LimitTracking, () => Strings.LimitTrackingDescriptin, EmbeddedStringLoader.Lookup(1805353872), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.Compact, () => Strings.Compact, () => Strings.CompactDescriptin, EmbeddedStringLoader.Lookup(1805384775), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SmartDOM_Gray, () => Strings.SmartDOMGray, () => Strings.SmartDOMGrayDescription, EmbeddedStringLoader.Lookup(1805384755), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SmartDOM_Light, () => Strings.SmartDOMLight, () => Strings.SmartDOMLightDescription, EmbeddedStringLoader.Lookup(1805384728), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SmatDOM_Light_bid_ask, () => Strings.SmartDONLightBidAsk, () => Strings.SmartDONLightBidAskDescription, EmbeddedStringLoader.Lookup(1805384902), null, null, TemplateOrientation.Vertical, false, false)
            .AddTemplate(() => Resources.SMartDOM_Light_extended, () => Strings.SmartDOMLightExtended, () => Strings.SmartDOMLightExtendedDescription, EmbeddedStringLoader.Lookup(1805384884), null, null, TemplateOrientation.Vertical, false, false);

        // These file-based entries resolve their image from a named file under the SmartTape
        // template location. Nothing is read here; the file is read only when the item's image
        // delegate is invoked.
        lookup.GetEntry(WindowKind.SmartTape)
            .AddFileTemplate(PlatformPaths.SmartTapeLocalTemplates, EmbeddedStringLoader.Lookup(1805385067), () => Strings.SmartTepeBasic, () => Strings.SmartTapeBasicDescription, EmbeddedStringLoader.Lookup(1805385083), null, null, TemplateOrientation.Vertical, false, false)
            .AddFileTemplate(PlatformPaths.SmartTapeLocalTemplates, EmbeddedStringLoader.Lookup(1805384998), () => Strings.SmartTapeSeparatedTrades, () => Strings.SmartTapeSeparatedTradesDescription, EmbeddedStringLoader.Lookup(1805385021), null, null, TemplateOrientation.Vertical, false, false);

        // Positions templates are horizontal, allow favorites and are not visible; their images
        // come from files like the SmartTape entries.
        lookup.GetEntry(WindowKind.Positions)
            .AddFileTemplate(PlatformPaths.PositionsLocalTemplates, EmbeddedStringLoader.Lookup(1805385207), () => Strings.PositionsCrypto, () => Strings.PositionsCryptoDescription, EmbeddedStringLoader.Lookup(1805385156), null, null, TemplateOrientation.Horizontal, true, false)
            .AddFileTemplate(PlatformPaths.PositionsLocalTemplates, EmbeddedStringLoader.Lookup(1805385136), () => Strings.PositionsFutures, () => Strings.PositionsFuturesDescription, EmbeddedStringLoader.Lookup(1805385094), null, null, TemplateOrientation.Horizontal, true, false)
            .AddFileTemplate(PlatformPaths.PositionsLocalTemplates, EmbeddedStringLoader.Lookup(1805385331), () => Strings.PositionsStocks, () => Strings.PositionsStocksDescription, EmbeddedStringLoader.Lookup(1805385280), null, null, TemplateOrientation.Horizontal, true, false);
    }

    /// <summary>
    /// Resolves the path through the provider's IAppDataPathProvider&lt;PlatformPaths&gt;
    /// implementation; the cast throws if PathProvider does not implement it. A missing file
    /// produces an empty array instead of an exception, so the item still gets image data. Read
    /// errors on a file that exists still propagate to the caller.
    /// </summary>
    private byte[] ReadTemplateFile(PlatformPaths path, string fileName)
    {
        string filePath = ((IAppDataPathProvider<PlatformPaths>)_pathProvider).GetPath(path, fileName, true);
        if (!File.Exists(filePath))
        {
            return Array.Empty<byte>();
        }

        return File.ReadAllBytes(filePath);
    }

    /// <summary>
    /// The Lazy runs this once. Passing this lets every builder reach ReadTemplateFile for its
    /// file-based entries.
    /// </summary>
    private Dictionary<WindowKind, IChartItemSource> CreateTemplates()
    {
        Dictionary<WindowKind, IChartItemSource> templates = new();
        RegisterTemplates(new ChartEntryLookup(templates, this));
        return templates;
    }

    /// <summary>
    /// Returns an empty sequence, never null, for a kind with no registered templates. For a
    /// registered kind it returns the builder's own list, in registration order.
    /// </summary>
    public IEnumerable<FeedItemInfo> ExpandItems(WindowKind kind)
    {
        if (!_templates.Value.TryGetValue(kind, out IChartItemSource source))
        {
            return Enumerable.Empty<FeedItemInfo>();
        }

        return source.GetItems();
    }

    /// <summary>
    /// Get-or-create wrapper over the dictionary that RegisterTemplates fills, so each kind ends up
    /// with exactly one builder.
    /// </summary>
    private sealed class ChartEntryLookup
    {
        private readonly IDictionary<WindowKind, IChartItemSource> _sources;
        private readonly ChartTemplateProvider _owner;

        public ChartEntryLookup(IDictionary<WindowKind, IChartItemSource> sources, ChartTemplateProvider owner)
        {
            if (sources == null)
            {
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805353211));
            }

            _sources = sources;
            _owner = owner;
        }

        /// <summary>
        /// The first call for a kind creates and stores a builder; later calls return the same
        /// builder, so separate chains for one kind add to one list. The cast holds because the
        /// dictionary starts empty and only this method inserts into it.
        /// </summary>
        public TemplateBuilder GetEntry(WindowKind kind)
        {
            IChartItemSource source;
            if (!_sources.TryGetValue(kind, out source))
            {
                source = new TemplateBuilder(_owner);
                _sources[kind] = source;
            }

            return (TemplateBuilder)source;
        }
    }

    /// <summary>
    /// Collects the items for one window kind and serves them through IChartItemSource.
    /// </summary>
    private sealed class TemplateBuilder : IChartItemSource
    {
        private readonly ChartTemplateProvider _owner;
        /// <summary>
        /// LinkedList keeps insertion order, which is the display order that GetItems returns.
        /// </summary>
        private readonly LinkedList<FeedItemInfo> _items = new();

        public TemplateBuilder(ChartTemplateProvider owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805353196));
            }

            _owner = owner;
        }

        /// <summary>
        /// Returns this so registrations can be chained.
        /// </summary>
        public TemplateBuilder AddTemplate(Func<byte[]> imageData, Func<string> title, Func<string> description, string imageUrl, string credit, Func<string> fullDescription, TemplateOrientation orientation, bool allowFavorite, bool isVisible)
        {
            _items.AddLast(CreateItem(imageData, title, description, imageUrl, credit, fullDescription, orientation, allowFavorite, isVisible));
            return this;
        }

        /// <summary>
        /// The lambda captures path and fileName, so each invocation reads the file again through
        /// the owning provider.
        /// </summary>
        public TemplateBuilder AddFileTemplate(PlatformPaths path, string fileName, Func<string> title, Func<string> description, string imageUrl, string credit, Func<string> fullDescription, TemplateOrientation orientation, bool allowFavorite, bool isVisible)
        {
            _items.AddLast(CreateItem(() => _owner.ReadTemplateFile(path, fileName), title, description, imageUrl, credit, fullDescription, orientation, allowFavorite, isVisible));
            return this;
        }

        /// <summary>
        /// Derives two flags from the inputs: the item is locked when fullDescription is not null
        /// and premium when credit is not blank. For example, the Scalping DOM entries pass a full
        /// description and a null credit, so they are locked, not premium, and get a null credit
        /// URL. Bid/Ask Imbalance passes neither, so it is unlocked and not premium.
        /// </summary>
        private FeedItemInfo CreateItem(Func<byte[]> imageData, Func<string> title, Func<string> description, string imageUrl, string credit, Func<string> fullDescription, TemplateOrientation orientation, bool allowFavorite, bool isVisible)
        {
            FeedItemInfo item = new();
            item.Title = title;
            item.SetImageData(imageData);
            item.Description = description;
            item.SetIsLocked(fullDescription != null);
            item.FullDescription = fullDescription;
            item.Orientation = orientation;
            item.ImageUrl = ToAbsoluteUrl(imageUrl);
            item.SetIsPremium(!string.IsNullOrWhiteSpace(credit));
            item.SetCredit(ToAbsoluteUrl(credit));
            item.AllowFavorite = allowFavorite;
            item.SetIsVisible(isVisible);
            return item;
        }

        /// <summary>
        /// Null or whitespace returns null, so entries without an image URL or credit store null.
        /// Any other value is resolved relative to BaseUri by the standard Uri rules. If BaseUri's
        /// path ends with a slash, "x.png" is appended after it; if it does not, "x.png" replaces
        /// the last segment. An absolute input replaces the base entirely.
        /// </summary>
        private string ToAbsoluteUrl(string relativePath)
        {
            if (string.IsNullOrWhiteSpace(relativePath))
            {
                return null;
            }

            return new Uri(BaseUri, relativePath).ToString();
        }

        /// <summary>
        /// Implemented explicitly, so items are reachable only through the interface that
        /// ExpandItems uses.
        /// </summary>
        IEnumerable<FeedItemInfo> IChartItemSource.GetItems()
        {
            return _items;
        }
    }

    /// <summary>
    /// Lets the dictionary store builders through a narrow read-only view, while GetEntry casts
    /// back to TemplateBuilder to add entries.
    /// </summary>
    private interface IChartItemSource
    {
        IEnumerable<FeedItemInfo> GetItems();
    }
}
