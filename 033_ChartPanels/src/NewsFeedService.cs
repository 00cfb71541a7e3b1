/*
 * Keeps an ordered, size-capped set of notifications drawn from configured feeds, a live news
 * connector and server system messages, and stores the feed list through a settings group. The
 * constructor subscribes to system messages. StartAsync resolves the news connector and loads the
 * feed settings, and only after that do StopAsync and EnableAsync find feeds to read. Every batch
 * of additions goes through ReceiveItems, which trims the set to importLimit and raises one change
 * event. The feed readers in feedViewModels hold the shared state: the repository methods edit
 * their settings, and SaveSettings writes all of them back.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Settings;
using Utils.Common.Collections;
using System.Text.RegularExpressions;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.Common;

internal sealed class NewsFeedService : IServerSession, IDisposable, INewsFeedSettingsRepository, IRepository<NewsFeedSettings, Guid>
{
    /// <summary>
    /// Sorted by importComparer. Items that the comparer ranks as equal count as one entry, so
    /// adding such a duplicate has no effect.
    /// </summary>
    private readonly ISet<Notification> imports;
    /// <summary>
    /// Filled by OnNewSystemMessage and drained by GetSystemMessages.
    /// </summary>
    private readonly ConcurrentQueue<SystemMessage> systemMessages = new ConcurrentQueue<SystemMessage>();
    /// <summary>
    /// Feed readers keyed by their settings Id. The map stays empty until InternalInitialize has
    /// run.
    /// </summary>
    private readonly IDictionary<Guid, INewsFeed> feedViewModels;
    private readonly IComparer<Notification> importComparer;
    private readonly IServerConnector server;
    private readonly SettingsGroup settings;
    /// <summary>
    /// Tags notifications built in OnNewNews.
    /// </summary>
    private readonly static Guid NewsSourceGuid = Guid.Parse("{fa127850-ae0c-485b-a92c-e6d7a767642d}");
    /// <summary>
    /// Tags notifications built in OnNewSystemMessage.
    /// </summary>
    private readonly static Guid SystemSourceGuid = Guid.Parse("{d930b107-cf5a-475f-8c83-5d3ac9619aa6}");

    private readonly static Regex NewsRemoveRegex = new Regex("(?<tag>&lt;.*?&gt;)",
        RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.Multiline);

    private IDataFeedConnector newsConnector;
    /// <summary>
    /// Raised by OnNewItemsReceived with the added and removed items. Its handlers are attached
    /// through AddChangedHandler.
    /// </summary>
    private EventHandler<TradesChangedEventArgs> newItemReceived;
    /// <summary>
    /// Raised at the start of StopAsync and EnableAsync. Its handlers are attached through
    /// AddClosedHandler.
    /// </summary>
    private EventHandler filterChanged;
    /// <summary>
    /// Raised in the finally blocks of StopAsync and EnableAsync, so it fires even if loading
    /// throws. Its handlers are attached through AddStartedHandler.
    /// </summary>
    private EventHandler itemOpenRequest;
    /// <summary>
    /// Raised after each system message is queued. Its handlers are attached through
    /// AddStoppedHandler.
    /// </summary>
    private Action newSystemMessageDispatched;
    /// <summary>
    /// The cap on imports. It starts at 0, so until SetCapacity sets a positive value, ReceiveItems
    /// trims away every item it adds.
    /// </summary>
    private int importLimit;

    public NewsFeedService(IServerConnector serverConnector, SettingsGroup settingsGroup)
    {
        if (serverConnector == null)
        {
            throw new ArgumentNullException(nameof(serverConnector));
        }
        if (settingsGroup == null)
        {
            throw new ArgumentNullException(nameof(settingsGroup));
        }
        server = serverConnector;
        settings = settingsGroup;
        importComparer = new TimeDescendingComparer();
        imports = new SortedSet<Notification>(importComparer);
        feedViewModels = new Dictionary<Guid, INewsFeed>();
        // Subscribed here, before StartAsync, so system messages can arrive while feedViewModels
        // is still empty.
        server.NewSystemMessage += OnNewSystemMessage;
    }

    public IEnumerable<Notification> GetItems() => imports;

    /// <summary>
    /// Returns the cap, not the current number of items.
    /// </summary>
    public int GetCount() => importLimit;

    public void SetCapacity(int value)
    {
        if (importLimit == value)
        {
            return;
        }
        importLimit = value;
        OnLimitChanged(value);
    }

    public void AddChangedHandler(EventHandler<TradesChangedEventArgs> handler) => newItemReceived += handler;

    public void RemoveChangedHandler(EventHandler<TradesChangedEventArgs> handler) => newItemReceived -= handler;

    public void AddClosedHandler(EventHandler handler) => filterChanged += handler;

    public void RemoveClosedHandler(EventHandler handler) => filterChanged -= handler;

    public void AddStartedHandler(EventHandler handler) => itemOpenRequest += handler;

    public void RemoveStartedHandler(EventHandler handler) => itemOpenRequest -= handler;

    public void AddStoppedHandler(Action handler) => newSystemMessageDispatched += handler;

    public void RemoveStoppedHandler(Action handler) => newSystemMessageDispatched -= handler;

    public Task StartAsync() => Task.Run(InternalInitialize);

    /// <summary>
    /// Reads every enabled feed in turn and adds only items whose Id was not already in imports
    /// when the call began. A feed that throws is logged and skipped, and the remaining feeds still
    /// load.
    /// </summary>
    public async Task StopAsync()
    {
        try
        {
            filterChanged?.Invoke(this, EventArgs.Empty);
            var newItems = new SortedSet<Notification>(importComparer);
            // Snapshot taken before loading. Items from two feeds in this same pass are not
            // checked against each other here; only the set's comparer merges them.
            var existingItems = imports.ToDictionary(d => d.Id, d => d);
            foreach (var feed in GetEnabledFeeds())
            {
                try
                {
                    var itemResults = await feed.LoadAsync();
                    foreach (var item in itemResults)
                    {
                        if (existingItems.Count > 0 && existingItems.ContainsKey(item.Id))
                        {
                            continue;
                        }

                        HandleItem(item);
                        // Added straight away as well as through ReceiveItems below. The second
                        // add is a no-op for the set, but ReceiveItems still trims and reports
                        // them.
                        imports.Add(item);
                        newItems.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    this.LogError(
                        $"Connect to '{feed.Settings.Name}' failed.",
                        ex,
                        true);
                }
            }

            if (newItems.Any())
            {
                ReceiveItems(newItems);
            }
        } finally
        {
            itemOpenRequest?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Each message is removed as it is yielded, so a message is returned once only. Stopping the
    /// enumeration early leaves the rest queued.
    /// </summary>
    public IEnumerable<SystemMessage> GetSystemMessages()
    {
        while (systemMessages.TryDequeue(out var message))
        {
            yield return message;
        }
    }

    /// <summary>
    /// Every load is started before any is awaited, so the feeds download concurrently. Unknown ids
    /// are skipped.
    /// </summary>
    async Task INewsFeedSettingsRepository.EnableAsync(IEnumerable<Guid> feedIds)
    {
        try
        {
            filterChanged?.Invoke(this, EventArgs.Empty);
            var tasks = new LinkedList<Task<IEnumerable<Notification>>>();
            foreach (var feedId in feedIds)
            {
                if (!feedViewModels.TryGetValue(feedId, out var viewModel))
                {
                    continue;
                }

                viewModel.Settings.IsEnabled = true;
                tasks.AddLast(viewModel.LoadAsync());
            }
            // Saved before awaiting, so the enabled flags persist even if a load then throws. If a
            // load does throw, the items gathered so far are never passed to ReceiveItems.
            SaveSettings();

            var newItems = new LinkedList<Notification>();
            foreach (var task in tasks)
            {
                var itemResults = await task;
                // Unlike StopAsync, this does not check for Ids already in imports.
                newItems.AddRange(itemResults.DoForEach(HandleItem));
            }
            ReceiveItems(newItems.ToArray());
        } finally
        {
            itemOpenRequest?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Disables each known feed and drops the imported items whose unique id equals that feed's id.
    /// It reports only removals and completes synchronously.
    /// </summary>
    Task INewsFeedSettingsRepository.RemoveAsync(IEnumerable<Guid> feedIds)
    {
        var syncItems = new LinkedList<Notification>();
        foreach (var feedId in feedIds)
        {
            if (!feedViewModels.TryGetValue(feedId, out var viewModel))
            {
                continue;
            }

            viewModel.Settings.IsEnabled = false;
            // Items are collected first and removed in the loop below. This way imports is never
            // changed while a Where over it is still being enumerated.
            syncItems.AddRange(imports.Where(d => d.GetUniqueId() == feedId));
        }
        SaveSettings();

        foreach (var item in syncItems)
        {
            imports.Remove(item);
        }
        OnNewItemsReceived(null, syncItems);
        return Task.FromResult(true);
    }

    /// <summary>
    /// Reads the given settings through a throwaway reader without touching feedViewModels or
    /// imports. Any failure yields a default ItemVisibility instead of an exception.
    /// </summary>
    async Task<ItemVisibility> INewsFeedSettingsRepository.SaveAsync(NewsFeedSettings settings)
    {
        try
        {
            var reader = new NewsFeedReader(settings);
            var itemResults = await reader.LoadAsync();
            var result = new ItemVisibility();
            result.SetIsVisible(true);
            result.SetChildren(itemResults);
            return result;
        }
        catch
        {
            return new ItemVisibility();
        }
    }

    void IDisposable.Dispose()
    {
        // newsConnector is still null if StartAsync never ran.
        if (newsConnector != null)
        {
            newsConnector.NewNews -= OnNewNews;
        }
        server.NewSystemMessage -= OnNewSystemMessage;
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    NewsFeedSettings IRepository<NewsFeedSettings, Guid>.Get(Guid feedId) =>
        feedViewModels.TryGetValue(feedId, out var viewModel)
            ? viewModel.Settings
            : null;

    IEnumerable<NewsFeedSettings> IRepository<NewsFeedSettings, Guid>.GetAll() =>
        feedViewModels.Values.Select(d => d.Settings);

    /// <summary>
    /// Replaces the reader for settings.Id, or inserts one if the id is new, and saves.
    /// </summary>
    void IRepository<NewsFeedSettings, Guid>.Update(
        NewsFeedSettings settings) =>
        InsertFeedSettingsToList(settings, saveChanges: true);

    /// <summary>
    /// Copies IsEnabled, Name and Url onto the existing entry's settings. An id that is not present
    /// is ignored.
    /// </summary>
    void IRepository<NewsFeedSettings, Guid>.Add(
        NewsFeedSettings settings)
    {
        if (!feedViewModels.TryGetValue(
            settings.Id,
            out var viewModel))
        {
            return;
        }

        var vmSettings = viewModel.Settings;
        vmSettings.IsEnabled = settings.IsEnabled;
        vmSettings.Name = settings.Name;
        vmSettings.Url = settings.Url;
        SaveSettings();
    }

    void IRepository<NewsFeedSettings, Guid>.Delete(
        NewsFeedSettings settings)
    {
        // Nothing is saved or cleared if the id was not present.
        if (!feedViewModels.Remove(settings.Id))
        {
            return;
        }

        SaveSettings();
        ClearImport(settings.Id);
    }

    /// <summary>
    /// Adds the batch, then removes items from the end of the comparer order until the count fits
    /// the cap. For example, with a cap of 100, 95 items held and 10 added, count becomes 5, and
    /// those last 5 are removed. Trimmed items are also dropped from the added list, and one change
    /// event is raised.
    /// </summary>
    private void ReceiveItems(IEnumerable<Notification> newItems)
    {
        var addedItems = newItems.ToList();
        imports.AddRange(addedItems);
        var count = Math.Max(imports.Count - GetCount(), 0);
        var removedItems = imports
            .Reverse()
            .Take(count)
            .ToArray();
        foreach (var item in removedItems)
        {
            imports.Remove(item);
            addedItems.Remove(item);
        }
        OnNewItemsReceived(addedItems, removedItems);
    }

    private void ReceiveItems(Notification item) =>
        ReceiveItems(new[] { item });

    private void ClearImport(Guid fid)
    {
        var removedItems = imports
            .Where(d => d.GetUniqueId() == fid)
            .ToArray();
        foreach (var item in removedItems)
        {
            imports.Remove(item);
        }
        OnNewItemsReceived(null, removedItems);
    }

    /// <summary>
    /// A null or empty message is left untouched.
    /// </summary>
    private void HandleItem(Notification item)
    {
        if (item.Message.IsNullOrEmpty())
        {
            return;
        }

        // Strips HTML-escaped tags (&lt;...&gt;) with the shortest match. A tag spanning a line
        // break is left in place.
        item.Message = NewsRemoveRegex
            .Replace(
                item.Message,
                match => match.Value.Replace(
                    match.Groups["tag"].Value,
                    string.Empty))
            .Trim();
    }

    /// <summary>
    /// Trims only when the new cap is below the current count. For example, 120 items with a cap of
    /// 100 removes the last 20 in comparer order. A negative cap removes everything.
    /// </summary>
    private void OnLimitChanged(int limit)
    {
        if (limit >= imports.Count)
        {
            return;
        }

        var count = Math.Max(imports.Count - limit, 0);
        var items = imports
            .Reverse()
            .Take(count)
            .ToArray();
        foreach (var item in items)
        {
            imports.Remove(item);
        }

        OnNewItemsReceived(null, items);
    }

    private IEnumerable<INewsFeed> GetEnabledFeeds() =>
        feedViewModels
            .Select(d => d.Value)
            .Where(d => d.Settings.IsEnabled);

    private void OnNewItemsReceived(
        IEnumerable<Notification> newItems,
        IEnumerable<Notification> removedItems)
    {
        // With no listeners, no event arguments are built.
        if (newItemReceived == null)
        {
            return;
        }

        var args = new TradesChangedEventArgs();
        args.SetAddedTrades(newItems);
        args.SetRemovedTrades(removedItems);
        newItemReceived(this, args);
    }

    /// <summary>
    /// The Id is the tick count of the message time, so two messages with the same Time get the
    /// same Id. The item goes through ReceiveItems and is subject to the cap before the message is
    /// queued and listeners are notified.
    /// </summary>
    private void OnNewSystemMessage(
        SystemMessage message)
    {
        var time = message.Time;
        var id = time.Ticks;
        var item = new Notification
        {
            Id = id.ToString(),
            Time = message.Time,
            Title = message.Header,
            Source = "SYS",
            Message = message.Message,
            SourceType = IconState.System
        };
        item.SetUniqueId(SystemSourceGuid);
        ReceiveItems(item);
        systemMessages.Enqueue(message);

        newSystemMessageDispatched?.Invoke();
    }

    /// <summary>
    /// The text is stored as received. HandleItem is not applied here.
    /// </summary>
    private void OnNewNews(News news)
    {
        var item = new Notification
        {
            Id = news.Id.ToString(),
            Source = news.Source,
            Time = news.Time,
            Title = news.Title,
            Message = news.Text,
            SourceType = IconState.News
        };
        item.SetUniqueId(NewsSourceGuid);
        ReceiveItems(item);
    }

    /// <summary>
    /// An iterator: each enumeration yields four new settings with fresh Guids. The first is
    /// enabled in every culture except the invariant one, the second only under the invariant
    /// culture, and the last two are always enabled.
    /// </summary>
    private IEnumerable<NewsFeedSettings> ReadFeedSettings()
    {
        var currCulture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        yield return new NewsFeedSettings
        {
            Id = Guid.NewGuid(),
            Name = "OBVENO News",
            Url = "https://news.obveno.net/rss/obveno",
            IsEnabled = currCulture != CultureInfo.InvariantCulture.TwoLetterISOLanguageName
        };
        yield return new NewsFeedSettings
        {
            Id = Guid.NewGuid(),
            Name = "Novosti OBVENO",
            Url = "https://news.obveno.net/rss/obveno_rus",
            IsEnabled = currCulture == CultureInfo.InvariantCulture.TwoLetterISOLanguageName
        };
        yield return new NewsFeedSettings
        {
            Id = Guid.NewGuid(),
            Name = "Forex Factory",
            Url = "https://nfs.faireconomy.media/ff_calendar_nextweek.xml",
            IsEnabled = true
        };
        yield return new NewsFeedSettings
        {
            Id = Guid.NewGuid(),
            Name = "MQL Taurus",
            Url = "https://feeds.feedburner.com/TaurusCryptoFutures",
            IsEnabled = true
        };
    }

    /// <summary>
    /// Runs on the thread pool through StartAsync. It subscribes to the connector before reading
    /// feed settings.
    /// </summary>
    private void InternalInitialize()
    {
        newsConnector = this.Resolve<IDataFeedConnector>();
        newsConnector.NewNews += OnNewNews;
        ReadFeedSettingsFromStore();
    }

    private void InsertFeedSettingsToList(
        NewsFeedSettings settings,
        bool saveChanges)
    {
        // Overwrites any reader already stored under the same Id.
        feedViewModels[settings.Id] = new NewsFeedReader(settings);
        if (saveChanges)
        {
            SaveSettings();
        }
    }

    private void SaveSettings()
    {
        // Saves every feed, enabled or not, as a single list under one key.
        var settingsList = feedViewModels.Values.Select(d => d.Settings).ToArray();
        settings.Save(SettingsKeys.NewsFeedSources, settingsList);
    }

    private void ReadFeedSettingsFromStore()
    {
        // ReadFeedSettings is handed to Load alongside the key. Whatever Load returns is inserted
        // without saving it again.
        var enabledFeed = settings.Load<IEnumerable<NewsFeedSettings>>(
            SettingsKeys.NewsFeedSources,
            ReadFeedSettings,
            null,
            null);
        foreach (var feed in enabledFeed)
        {
            InsertFeedSettingsToList(feed, false);
        }
    }
}
