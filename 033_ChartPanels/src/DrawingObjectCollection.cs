/*
 * Keeps the chart's drawing objects in a list and lets callers query, delete, select or feed ticks
 * to them by instrument name. Refresh copies the live list into a private snapshot, and Save
 * restores the live list from it, so Refresh must run first. The static _lastDrawings list is
 * shared by every instance: SetLabelVisible fills it and Select adds copies of its entries back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.Types;
using DevExpress.Mvvm.Native;
using BRARIVIA.Platform.DrawingObjects;
using Utils.Common.Logging;

public sealed class DrawingObjectCollection : IDrawingObjectStore
{
    #region Fields

    /// <summary>
    /// Static, so a set stored by one instance can be restored into another.
    /// </summary>
    private static List<DrawingObject> _lastDrawings = [];

    private readonly List<DrawingObject> _drawings = [];

    private readonly List<DrawingObject> _savedDrawings = [];

    #endregion

    #region IDrawingObjectStore

    /// <summary>
    /// Objects marked as under the cursor are left out of this result but stay in the list.
    /// </summary>
    public IEnumerable<DrawingObject> GetDrawingObjects() =>
        _drawings.Where(d => d.IsUnderCursor is not true);

    public void AddRange(IEnumerable<DrawingObject> drawings)
    {
        _drawings.Clear();
        _drawings.AddRange(drawings);
    }

    public void Delete(string instrument)
    {
        // Each match gets its own Delete call before it leaves the list.
        _drawings.Where(d => d.InstrumentName == instrument)
            .ForEach(drawing => drawing.Delete());

        _drawings.RemoveAll(d => d.InstrumentName == instrument);
    }
    
    public void Clear()
    {
        _drawings.Clear();
    }

    public void SetVisibility(DrawingObject drawing, bool setActive)
    {
        // Any earlier under-cursor objects are dropped first, so the new one replaces them.
        _drawings.RemoveAll(d => d.IsUnderCursor);

        _drawings.Add(drawing);

        if (setActive)
        {
            drawing.LoadFromFile();
        }
    }

    public IEnumerable<DrawingObject> GetDrawingObjects(string instrumentName, string portfolioName) =>
        _drawings.Where(d => d.InstrumentName == instrumentName || d.InstrumentName == portfolioName);

    public void Rename(string instrumentName, string portfolioName)
    {
        // Only selected objects for either name are deleted and removed.
        _drawings.Where(d => d.Selected && (d.InstrumentName == instrumentName || d.InstrumentName == portfolioName))
            .ForEach(drawing => drawing.Delete());

        _drawings.RemoveAll(d => d.Selected && (d.InstrumentName == instrumentName || d.InstrumentName == portfolioName));
    }

    public void ImportTicks(
        List<Tick> candles, string portfolioName, decimal tickSize, IAlertSink alertSink) =>
        _drawings.Where(d => d.InstrumentName == portfolioName)
            .ForEach(d => d.OnTickUpdate(candles, tickSize, portfolioName, alertSink));

    public void Refresh()
    {
        _savedDrawings.Clear();

        _savedDrawings.AddRange(_drawings);
    }

    public void Save()
    {
        // Calling Save before any Refresh leaves the list empty.
        _drawings.Clear();

        _drawings.AddRange(_savedDrawings);
    }

    public void Delete(DrawingObject drawingObject) =>
        _ = _drawings.Remove(drawingObject);

    public void SetReadOnly(bool isSelected) =>
        _drawings.ForEach(d => d.Selected = isSelected);

    public void SetLabelVisible(string portfolioName, bool selectedOnly)
    {
        try
        {
            var allDrawings = GetDrawingObjects(portfolioName, portfolioName)
                .ToList();

            var selectedDrawingToCopy = selectedOnly
                ? allDrawings.Where(x => x.Selected).ToList()
                : allDrawings;

            // GetRange(0, Count) makes a separate list, so later list changes don't reach
            // _lastDrawings.
            var selectedDrawing = selectedDrawingToCopy.GetRange(0, selectedDrawingToCopy.Count);

            _lastDrawings = selectedDrawing;
        }
        catch (Exception exception)
        {
            // On failure the error is logged and _lastDrawings keeps its old value.
            LoggerHelper.LogError(this, string.Empty, exception, true);
        }
    }

    public void Select(string portfolioName)
    {
        var selectedDrawingsToRestore = _lastDrawings.Where(x => x.InstrumentName == portfolioName);

        foreach (var drawingObject in selectedDrawingsToRestore)
        {
            var drawing = drawingObject.CreateCopy();

            // Passing false skips LoadFromFile for each restored copy.
            SetVisibility(drawing, false);
        }
    }

    #endregion
}
