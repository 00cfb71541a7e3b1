/*
 * Keeps a linked list of view models that mirrors a mutable model source and reports its changes
 * through collection change notifications. Assigning Source unsubscribes the old source, rebuilds
 * every item at once and subscribes to the new source's Added, Removed, Changed and Cleared
 * events. Those events only queue pending changes; a Changed event for a known model also reloads
 * its view model at once. Nothing reaches the list until Clear drains the queue in one batch, adds
 * the new items together, trims to MaxStoreCount and updates Count and Empty. Replacing the
 * source, a source Cleared event and Dispose all empty both the queue and the model map.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using DevExpress.Mvvm;
using JetBrains.Annotations;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;

public abstract class ViewModelCache<[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)] TViewModel, [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)] TModel> : ViewModelBase, IBindableCollection<TViewModel, TModel>, IStoreCollection, IDisposable, INotifyCollectionChanged, IReadOnlyCollection<TViewModel>
    where TViewModel : class, IModelEditor<TModel>
{
    object IStoreCollection.DataControl { get; set; }

    /// <summary>
    /// Очереди команд, предназначена для накопления команд обновления до того как данные будут получены из Source
    /// </summary>
    private readonly ConcurrentQueue<PendingChange> _commands = new();

    /// <summary>
    /// Maps each model to its view model. An entry can outlive its item in _items, after trimming
    /// or after a rebuild in Clear, so AddBlock also checks list membership.
    /// </summary>
    private readonly SyncDictionary<TModel, TViewModel> _map = new();
    private readonly LinkedList<TViewModel> _items = new();

    /// <summary>
    /// Set to 1 by SourceCleared so the next Clear rebuilds from Source. Clear and OnSourceChanged
    /// reset it to 0.
    /// </summary>
    private int _suspendCommand;
    /// <summary>
    /// Set to 1 once by Dispose. The public entry points check it and throw
    /// ObjectDisposedException.
    /// </summary>
    private int _disposed;

    #region Properties

    /// <summary>
    /// When true, new items go to the front and trimming drops items from the back. When false, new
    /// items are appended and trimming drops items from the front.
    /// </summary>
    public bool AddAsFirst { get; set; }

    private IMutableEnumerable<TModel> _source;

    /// <summary>
    /// Источник данных (Данный источник будет обновлен под DataSource as ObservableCollection),
    /// Под источником данных недолжно быть никакой логики, только доступ к хранению и поиску.
    /// </summary>
    [CanBeNull]
    public IMutableEnumerable<TModel> Source
    {
        get => _source;
        set
        {
            // Assigning the same source again returns here, so no rebuild or resubscription
            // happens.
            if (EqualityComparer<IMutableEnumerable<TModel>>.Default.Equals(_source, value))
                return;

            // OnSourceChanged needs the previous source to detach its handlers, so it is captured
            // before the field is overwritten.
            var lastSource = _source;
            _source = value;
            RaisePropertyChanged(nameof(Source));
            OnSourceChanged(lastSource);
        }
    }

    private int _count;

    /// <summary>
    /// Количество элементов в хранилище
    /// </summary>
    public int Count
    {
        get => _count;
        set
        {
            if (EqualityComparer<int>.Default.Equals(_count, value))
                return;

            _count = value;
            RaisePropertyChanged(nameof(Count));
            OnCountChanged();
        }
    }

    private bool _empty = true;

    /// <summary>
    /// Маркер пустого хранилища (true, если элементов нет)
    /// </summary>
    public bool Empty
    {
        get => _empty;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_empty, value))
                return;

            _empty = value;
            RaisePropertyChanged(nameof(Empty));
        }
    }

    /// <summary>
    /// Also limits the pending queue in SourceAdded, not only the item list.
    /// </summary>
    private int? _maxStoreCount;

    /// <summary>
    /// Максимальный размер хранилища данных, при заполнении хранилища данные в начале списка будут удаляться. Если занчения равно null, то контроль отсутствует
    /// </summary>
    public int? MaxStoreCount
    {
        get => _maxStoreCount;
        set
        {
            if (EqualityComparer<int?>.Default.Equals(_maxStoreCount, value))
                return;

            _maxStoreCount = value;
            RaisePropertyChanged(nameof(MaxStoreCount));
        }
    }

    #endregion

    #region Command

    /// <summary>
    /// Событие старта обновления
    /// </summary>
    public event EventHandler Refreshing;

    /// <summary>
    /// Событие окончания обновления
    /// </summary>
    public event EventHandler Refreshed;

    /// <summary>
    /// The interface's empty-changed handlers attach to Refreshing and its items-changed handlers
    /// attach to Refreshed.
    /// </summary>
    void IStoreCollection.AddEmptyChangedHandler(EventHandler? handler) => Refreshing += handler;

    void IStoreCollection.RemoveEmptyChangedHandler(EventHandler? handler) => Refreshing -= handler;

    void IStoreCollection.AddItemsChangedHandler(EventHandler? handler) => Refreshed += handler;

    void IStoreCollection.RemoveItemsChangedHandler(EventHandler? handler) => Refreshed -= handler;

    protected void RaiseRefreshing()
    {
        Refreshing?.Invoke(this, EventArgs.Empty);
    }

    protected void RaiseRefreshed()
    {
        Refreshed?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    /// <summary>
    /// Метод создания элемента хранилища
    /// </summary>
    protected abstract TViewModel CreateViewModel(TModel data);

    /// <summary>
    /// Метод вызова обновления, добавляет все структуры из источника данных в очередь на добавление в хранилище
    /// </summary>
    public void Clear()
    {
        if (_disposed > 0)
            throw new ObjectDisposedException(GetType().Name);

        var add = false;
        try
        {
            // Swaps the flag from 1 to 0 and returns the old value. A result of 1 means the source
            // was cleared since the last batch, so the list is reset and all of Source is queued
            // as additions.
            if (Interlocked.CompareExchange(ref _suspendCommand, 0, 1) > 0)
            {
                RaiseRefreshing();
                add = true;

                _items.Clear();
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                using var enumerator = (Source ?? Enumerable.Empty<TModel>()).GetEnumerator();
                while (enumerator.MoveNext())
                    _commands.Enqueue(new PendingChange(ChangeKind.Add, enumerator.Current));
            }

            // The count is taken once, and the loop stops after that many commands. Commands
            // queued while the batch runs wait for the next call. For example, with cnt = 3 the
            // loop handles i = 0, 1 and 2 and then breaks.
            var cnt = _commands.Count;
            if (!add && cnt > 0)
            {
                RaiseRefreshing();
                add = true;
            }

            int i = 0;
            var items = new LinkedList<TModel>();
            // Additions are collected and applied together after the loop, while changes and
            // removals take effect immediately. A Remove also drops the pending additions of the
            // same model collected earlier in this batch.
            for (; _commands.TryDequeue(out var command); i++)
            {
                switch (command.Type)
                {
                    case ChangeKind.Add:
                        if (AddAsFirst)
                            items.AddFirst(command.Item);
                        else
                            items.AddLast(command.Item);
                        break;
                    case ChangeKind.Changed:
                        ChangedItem(command.Item);
                        break;
                    case ChangeKind.Remove:
                        // Removes every queued addition of this model, so an add followed by a
                        // remove in one batch creates nothing.
                        while (items.Remove(command.Item)) { }
                        RemoveItem(command.Item);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (i >= cnt - 1)
                    break;
            }

            if (items.Count > 0)
                AddBlock(items);

            // Example: with MaxStoreCount 100, 103 items and AddAsFirst false, the first node is
            // removed three times, each time raising Remove at index 0. Map entries are kept.
            while (MaxStoreCount != null && MaxStoreCount < _items.Count)
            {
                var node = AddAsFirst ? _items.Last : _items.First;
                var index = AddAsFirst ? _items.Count - 1 : 0;
                if (node != null)
                {
                    _items.Remove(node);
                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { node.Value }, index));
                }
            }
        }
        finally
        {
            // Runs even if a command throws. Refreshed is raised only when Refreshing was raised
            // earlier in this call.
            Count = _items.Count;
            if (add)
                RaiseRefreshed();
        }
    }

    /// <summary>
    /// The ParentViewModel link is set only for view models that implement ISupportParentViewModel.
    /// </summary>
    private TViewModel InternalCreateItem(TModel data)
    {
        var item = CreateViewModel(data);
        if (item is ISupportParentViewModel statistics)
            statistics.ParentViewModel = this;

        return item;
    }

    private void OnCountChanged()
    {
        Empty = Count == 0;
    }

    private void UnsubscribeSource([CanBeNull] IMutableEnumerable<TModel> lastSource)
    {
        if (lastSource == null)
            return;

        lastSource.Changed -= SourceChanged;
        lastSource.Added -= SourceAdded;
        lastSource.Removed -= SourceRemoved;
        lastSource.Cleared -= SourceCleared;
    }

    private void SubscribeSource([CanBeNull] IMutableEnumerable<TModel> source)
    {
        if (source == null)
            return;

        source.Changed += SourceChanged;
        source.Added += SourceAdded;
        source.Removed += SourceRemoved;
        source.Cleared += SourceCleared;
    }

    /// <summary>
    /// Drops queued changes and all model-to-view-model links. The item list itself is left as it
    /// is.
    /// </summary>
    private void ExecSuspendCommand()
    {
        _commands.Clear();
        _map.Clear();
    }

    /// <summary>
    /// Rebuilds the list synchronously, without going through the queue. Each item is loaded and
    /// saved, and a single Reset is raised at the end instead of per-item events.
    /// </summary>
    private void OnSourceChanged([CanBeNull] IMutableEnumerable<TModel> lastSource)
    {
        if (_disposed > 0)
            throw new ObjectDisposedException(GetType().Name);

        try
        {
            UnsubscribeSource(lastSource);

            // Changes queued from the old source are discarded before the new source is read.
            ExecSuspendCommand();

            RaiseRefreshing();

            _items.Clear();

            var source = Source;
            if (source == null)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                return;
            }

            SubscribeSource(source);

            foreach (var child in source)
            {
                var item = InternalCreateItem(child);
                item.LoadModel(child);
                item.SaveChanges();
                _map[child] = item;
                _items.AddLast(item);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        finally
        {
            // The list now matches the source, so a pending clear request from SourceCleared no
            // longer applies.
            Interlocked.Exchange(ref _suspendCommand, 0);
            Count = _items.Count;
            RaiseRefreshed();
        }
    }

    /// <summary>
    /// The item list is left unchanged until the next Clear call sees the flag and rebuilds.
    /// </summary>
    private void SourceCleared()
    {
        ExecSuspendCommand();
        Interlocked.Exchange(ref _suspendCommand, 1);
    }

    private void SourceRemoved(TModel data)
    {
        _commands.Enqueue(new PendingChange(ChangeKind.Remove, data));
    }

    private void SourceAdded(TModel data)
    {
        _commands.Enqueue(new PendingChange(ChangeKind.Add, data));
        // When the queue grows past MaxStoreCount, the oldest entries are dequeued, whatever their
        // kind.
        while (MaxStoreCount != null && _commands.Count > MaxStoreCount)
            _commands.TryDequeue(out _);
    }

    private void SourceChanged(TModel data)
    {
        // An unknown model is queued as an addition. A known model is reloaded now, and the queued
        // Changed makes Clear call SaveChanges.
        if (!_map.TryGetValue(data, out var item))
        {
            _commands.Enqueue(new PendingChange(ChangeKind.Add, data));
            return;
        }

        item.LoadModel(data);
        _commands.Enqueue(new PendingChange(ChangeKind.Changed, data));
    }

    /// <summary>
    /// Метод принудительного добавления в хранилище данных
    /// </summary>
    private void AddBlock(ICollection<TModel> items)
    {
        var block = new TViewModel[items.Count];
        var index = 0;
        LinkedListNode<TViewModel> head = null;
        foreach (var child in items)
        {
            var newItem = false;
            // A view model is created when the model has no map entry, or when its mapped view
            // model is no longer in the list.
            if (!_map.TryGetValue(child, out var item) || !_items.Contains(item))
            {
                item = InternalCreateItem(child);
                _map[child] = item;
                if (AddAsFirst)
                    head = head == null ? _items.AddFirst(item) : _items.AddAfter(head, item);
                else
                    _items.AddLast(item);
                newItem = true;
            }

            item.LoadModel(child);
            item.SaveChanges();

            if (newItem)
            {
                block[index++] = item;
                // Stops creating items once index exceeds MaxStoreCount. For example, with a limit
                // of 2 it stops after the third new item, and the remaining models are skipped.
                if (MaxStoreCount != null && index > (int)MaxStoreCount)
                    break;
            }
        }

        TViewModel[] targetBlock;
        // The block is used as is only when every model produced a new item; otherwise its filled
        // prefix is copied.
        if (index == items.Count)
            targetBlock = block;
        else
        {
            targetBlock = new TViewModel[index];
            Array.Copy(block, targetBlock, index);
        }

        // New items sit at the front, or at the end of the list, so the start index is 0 or Count
        // minus the block length.
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, targetBlock, AddAsFirst ? 0 : _items.Count - targetBlock.Length));
    }

    private void ChangedItem(TModel data)
    {
        if (!_map.TryGetValue(data, out var item))
            return;

        item.LoadModel(data);
        item.SaveChanges();
    }

    private void RemoveItem(TModel data)
    {
        // Nothing happens for a model without a map entry. The Remove event is raised only if the
        // view model was still in the list.
        if (!_map.Remove(data, out var item))
            return;

        if (_items.Remove(item))
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { item }));
    }

    /// <summary>
    /// Only managed cleanup is done: the current source's handlers are detached and the queue and
    /// map are emptied.
    /// </summary>
    protected virtual void Dispose4(bool disposing)
    {
        if (!disposing)
            return;

        UnsubscribeSource(Source);
        ExecSuspendCommand();
    }

    public void Dispose()
    {
        // Only the first call goes on to Dispose4; later calls return here.
        if (Interlocked.CompareExchange(ref _disposed, 1, 0) > 0)
            return;

        Dispose4(true);
        GC.SuppressFinalize(this);
    }

    #region IReadOnlyCollection implementation

    /// <summary>
    /// Get IEnumerator for internal store
    /// </summary>
    public IEnumerator<TViewModel> GetEnumerator()
    {
        if (_disposed > 0)
            throw new ObjectDisposedException(GetType().Name);

        // Enumerates the live linked list directly.
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    #endregion

    private enum ChangeKind
    {
        Add,
        Changed,
        Remove
    }

    /// <summary>
    /// Pairs a queued change kind with its model. Both fields are set once in the constructor.
    /// </summary>
    private struct PendingChange
    {
        private readonly ChangeKind _type;
        private readonly TModel _item;

        public PendingChange(ChangeKind type, TModel item)
        {
            _type = type;
            _item = item;
        }

        public readonly ChangeKind Type => _type;

        public readonly TModel Item => _item;
    }
}
