/*
 * Keeps a chart's drawing objects in a synchronized list and works with an external store that
 * holds more objects for each instrument. Most changes first call SnapshotObjects, which keeps
 * deep copies, and RestoreSnapshot later replaces the live list with fresh copies of those, giving
 * one level of undo. Copy and cut fill a static clipboard and remember a static key, so every
 * manager instance shares them, and PasteObjects compares that key with the target key to decide
 * what gets pasted. Some methods lock SyncRoot while others enumerate Cache without taking the
 * lock.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.Native;
using SyveFen.Indicators.other;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using OBVENO.Types;
using BRARIVIA.Platform.DrawingObjects;

#endregion

public sealed class DrawingObjectManager
{

    #region Fields

    /// <summary>
    /// Static, so a copy made in one manager is seen by every other. PasteObjects compares it with
    /// the key of the paste target.
    /// </summary>
    private static string _copiedKey;
    private readonly IDrawingObjectStore _store;
    /// <summary>
    /// Deep copies of the live objects. RestoreSnapshot copies them again, so restoring twice still
    /// works from intact copies.
    /// </summary>
    private readonly List<DrawingObject> _snapshot = new List<DrawingObject>();
    private SyncList<DrawingObject> _objects = new SyncList<DrawingObject>();
    /// <summary>
    /// Stays false until the first snapshot, so RestoreSnapshot does nothing before any snapshot
    /// has been taken.
    /// </summary>
    private bool _hasSnapshot;



    private static List<DrawingObject> _clipboard = new List<DrawingObject>();
    #endregion

    #region Constructors

    public DrawingObjectManager(IDrawingObjectStore s)
    {
        if (s == null) throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805322209));
        _store = s;
    }

    #endregion

    #region Methods
    /// <summary>
    /// The snapshot is taken before the store change, so RestoreSnapshot can bring back the earlier
    /// object state.
    /// </summary>
    public void PersistObject(DrawingObject s, bool e)
    {
        SnapshotObjects();
        _store.SetVisibility(s, e);
    }

    public IEnumerable<DrawingObject> GetStoredObjects(InstrumentFeed s)
    {
        return _store.GetDrawingObjects(s.UniqueName, s.ContractKey());
    }

    /// <summary>
    /// Builds a new list of the cached objects followed by the store's objects for the instrument.
    /// A null instrument yields only the cached ones. Adding to or removing from the result leaves
    /// _objects unchanged, but setting properties on its items changes the shared objects.
    /// </summary>
    public ICollection<DrawingObject> GetAllObjects(InstrumentFeed instrument)
    {
        var s = _objects.Cache.ToList();

        if (instrument != null)
            s.AddRange(_store.GetDrawingObjects(instrument.UniqueName, instrument.ContractKey()));

        return s;
    }

    public IEnumerable<DrawingObject> GetCachedObjects()
    {
        return _objects.Cache;
    }
    /// <summary>
    /// Delete and removal happen inside one lock, so no other locking caller sees deleted objects
    /// still in the list.
    /// </summary>
    public void RemoveFromPanel(IPanel panel)
    {
        lock (_objects.SyncRoot)
        {
            _objects.Where(s => s.Panel == panel).ForEach(s => s.Delete());
            _objects.RemoveAll(s => s.Panel == panel);
        }
    }

    /// <summary>
    /// PanelID becomes the panel's index in list, so an object on list[2] gets 2. Objects whose
    /// panel is not in list keep their old PanelID and IsObjectInPanel. Errors are logged, not
    /// rethrown.
    /// </summary>
    public void AssignPanels(List<IPanel> list)
    {
        try
        {
            lock (_objects.SyncRoot)
                foreach (var s in _objects)
                    if (s.Panel != null)
                    {
                        var panel = list.FirstOrDefault(a => a == s.Panel);

                        if (panel != null)
                        {
                            var id = list.IndexOf(panel);
                            s.IsObjectInPanel = true;
                            s.PanelID = id;
                        }
                    }
        }
        catch(Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805322220), e, true);
        }
    }

    /// <summary>
    /// Takes only selected objects that have no panel, replaces the whole clipboard with them and
    /// shows the label for s.
    /// </summary>
    public void CopyObjects(string s)
    {
        lock (_objects.SyncRoot)
        {
            try
            {
                _copiedKey = s;

                var temp = _objects.Where(IsSelectedUnowned).ToList();

                _clipboard = temp.GetRange(0, temp.Count);
                _store.SetLabelVisible(s, true);
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, string.Empty, e, true);
            }
        }
    }

    /// <summary>
    /// Takes every object without a panel, selected or not. Nothing is removed from _objects here.
    /// </summary>
    public void CutObjects(string s)
    {
        lock (_objects.SyncRoot)
        {
            try
            {
                _copiedKey = s;
                var temp = _objects.Where(IsUnowned).ToList();

                _clipboard = temp.GetRange(0, temp.Count);
                _store.SetLabelVisible(s, false);
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, string.Empty, e, true);
            }
        }
    }

    /// <summary>
    /// With e true, any selection clears all selections and otherwise selects all. With e false,
    /// all selected clears all and otherwise selects all. For three objects with one selected, e
    /// true deselects all and e false selects all.
    /// </summary>
    public void ApplySelection(InstrumentFeed s, bool e)
    {
        ICollection<DrawingObject> objects = null;

        try
        {
            objects = GetAllObjects(s);

            if (e)
            {
                if (objects.Any(a => a.Selected))
                    objects.ForEach(a => a.Selected = false);
                else
                    objects.ForEach(a => a.Selected = true);
            }
            else
            {
                if (objects.All(a => a.Selected))
                    objects.ForEach(a => a.Selected = false);
                else
                    objects.ForEach(a => a.Selected = true);
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805322191), ex, true);
        }
    }

    /// <summary>
    /// When the key differs, only objects whose exact type is CustomHistogramm and that are in
    /// fixed mode are pasted. Each copy is added to the list before OnChartAttached is called on
    /// it.
    /// </summary>
    public void PasteObjects(ChartViewModel chart, string s)
    {
        try
        {
            SnapshotObjects();

            if (_copiedKey != s)
            {
                foreach (var a in _clipboard.Where(b => b.GetType() == typeof(CustomHistogramm)))
                {
                    if (((CustomHistogramm)a).IsFixedMode)
                    {
                        var re = a.CreateCopy();
                        _objects.Add(re);
                        re.OnChartAttached(chart);
                    }
                }
            }
            else
            {
                foreach (var a in _clipboard)
                {
                    var re = a.CreateCopy();
                    _objects.Add(re);
                    re.OnChartAttached(chart);
                }
            }

            _store.Select(chart.Instrument.UniqueName);
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805322167), e, true);
        }
    }

    /// <summary>
    /// The flag is set before copying, so if copying throws partway, a later restore uses the
    /// partial snapshot. Each call clears the earlier snapshot.
    /// </summary>
    public void SnapshotObjects()
    {
        try
        {
            _hasSnapshot = true;
            _store.Refresh();
            _snapshot.Clear();

            foreach (var a in _objects.Cache)
            {
                _snapshot.Add(a.CreateCopy());
            }
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805322138), e, true);
        }
    }

    public void ClearObjects(InstrumentFeed s)
    {
        try
        {
            // The snapshot is taken before the objects are deleted, so RestoreSnapshot can bring
            // them back.
            SnapshotObjects();
            _objects.Cache.ForEach(a => a.Delete());
            _objects.Clear();
            _store.Delete(s.UniqueName);
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805320312), e, true);
        }
    }

    public void DeleteSelected(InstrumentFeed s)
    {
        try
        {
            SnapshotObjects();
            // ToArray fixes the set first, so removing items does not change the sequence being
            // iterated.
            var temp = _objects.Cache.Where(a => a.Selected).ToArray();

            foreach (var item in temp)
            {
                item.Delete();

                _objects.Remove(item);
            }

            _store.Rename(s.UniqueName, s.ContractKey());
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805320225), e, true);
        }
    }

    /// <summary>
    /// With s true, an object of exact type CustomHistogramm is ignored, and no snapshot is taken.
    /// Objects under the cursor are removed before the snapshot, so the snapshot excludes them.
    /// </summary>
    public void ReplaceObject(DrawingObject d, bool s)
    {
        try
        {
            if (s && d.GetType() == typeof(CustomHistogramm))
                return;

            _objects.RemoveAll(a => a.IsUnderCursor);
            SnapshotObjects();
            _objects.Add(d);
            d.LoadFromFile();
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805320210), e, true);
        }
    }

    /// <summary>
    /// A snapshot is taken only when s is true, so several adds can share one undo point.
    /// </summary>
    public void AddObject(DrawingObject d, bool s)
    {
        if (s)
            SnapshotObjects();

        _objects.Add(d);
    }

    public void AddObjects(List<DrawingObject> list)
    {
        _objects.AddRange(list);
    }

    /// <summary>
    /// Replaces the contents without calling Delete on the old objects and without a snapshot.
    /// </summary>
    public void SetObjects(List<DrawingObject> list)
    {
        _objects.Clear();
        _objects.AddRange(list);
    }

    /// <summary>
    /// Also clears selection on the store's objects for the instrument, not only the cached ones.
    /// </summary>
    public void DeselectOthers(DrawingObject d, InstrumentFeed s)
    {
        IEnumerable<DrawingObject> temp = GetAllObjects(s).Where(a => a != d);
        temp.ForEach(a => a.Selected = false);
    }

    /// <summary>
    /// Current objects are deleted, then copies of the snapshot are added, so the snapshot itself
    /// stays reusable.
    /// </summary>
    public void RestoreSnapshot()
    {
        try
        {
            if (!_hasSnapshot)
                return;

            _store.Save();
            _objects.Cache.ForEach(a => a.Delete());
            _objects.Clear();

            foreach (var a in _snapshot)
            {
                _objects.Add(a.CreateCopy());
            }
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805320429), e, true);
        }
    }

    public bool TryDeleteSelected(InstrumentFeed s)
    {
        try
        {
            SnapshotObjects();
            // Same steps as DeleteSelected, with a different log message.
            var temp = _objects.Cache.Where(a => a.Selected).ToArray();

            foreach (var item in temp)
            {
                item.Delete();

                _objects.Remove(item);
            }

            _store.Rename(s.UniqueName, s.ContractKey());
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805320403), e, true);
        }

        return false;
    }

    /// <summary>
    /// Both arguments are checked before any object is touched. A null item throws out of ForEach,
    /// which skips the remaining items and the store import, and this method does not catch that
    /// exception.
    /// </summary>
    public void SaveTicks(List<Tick> t,
        InstrumentFeed instrument, IAlertSink alertSink)
    {
        if (t == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805320380));
        }

        if (instrument == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805320331));
        }

        _objects.Cache.ForEach(item =>
        {
            if (item == null)
            {
                throw new Exception(EmbeddedStringLoader.Lookup(1805322032));
            }

            item.OnTickUpdate(t);
        });

        _store.ImportTicks(t, instrument.UniqueName, (decimal)instrument.TickSize, alertSink);

    }

    public void DeleteAllObjects()
    {
        lock (_objects.SyncRoot)
        {
            _objects.ForEach(a => a.Delete());
            _objects.Clear();
        }
    }

    public void UpdateAll(ChartViewModel context)
    {
        foreach (var a in _objects.Cache)
            a.OnChartAttached(context);
    }

    /// <summary>
    /// Delete runs first in every case. A listed object is only removed from the list; otherwise it
    /// is deleted from the store instead.
    /// </summary>
    public void RemoveObject(DrawingObject selected)
    {
        SnapshotObjects();
        selected.Delete();

        lock (_objects.SyncRoot)
        {
            if (_objects.Contains(selected))
            {
                _objects.Remove(selected);
                return;
            }

            _store.Delete(selected);
        }
    }

    /// <summary>
    /// Only cached objects change selection, and the same flag is passed to the store's
    /// SetReadOnly.
    /// </summary>
    public void SetAllSelected(bool selectFlag)
    {
        _objects.Cache.ForEach(s => s.Selected = selectFlag);

        _store.SetReadOnly(selectFlag);
    }

    #endregion

    #region exposed implementation

    /// <summary>
    /// Selected objects without a panel are the ones CopyObjects puts on the clipboard.
    /// </summary>
    private bool IsSelectedUnowned(DrawingObject s)
    {
        return s.Selected && s.Panel == null;
    }


    private bool IsUnowned(DrawingObject s)
    {
        return s.Panel == null;
    }

    #endregion
}
