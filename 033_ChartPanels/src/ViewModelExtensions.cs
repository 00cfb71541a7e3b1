/*
 * Extension helpers for docking view models: activating items, mapping drawing objects and panels
 * to DrawingObjectType values, building a placeholder layout setting, and handling fix-item
 * problem lists. SyncProblems merges fresh problems into an existing collection by Id.
 * FixAllProblems runs a host's fix commands and then refreshes its problem tree nodes.
 * HasAnyProblems walks hosts recursively through their ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartPanels;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using Utils.Common.Collections;

internal static class ViewModelExtensions
{
    /// <summary>
    /// A null sequence is skipped. Otherwise its items are activated first, then the items of the
    /// controller's ItemsSource, which is cast to IEnumerable&lt;IActivatableItem&gt;.
    /// </summary>
    public static void RefreshAll(this IActivatableItem controller, IEnumerable<IActivatableItem> enumerable)
    {
        if (enumerable != null)
        {
            foreach (IActivatableItem item in enumerable)
            {
                item.Activate();
            }
        }
        if (controller.ItemsSource != null)
        {
            foreach (IActivatableItem item in (IEnumerable<IActivatableItem>)controller.ItemsSource)
            {
                item.Activate();
            }
        }
    }

    /// <summary>
    /// Type patterns are tried top to bottom, so an object matching several cases gets the first.
    /// Null and unlisted types fall to DrawingObject.
    /// </summary>
    public static DrawingObjectType GetDrawingKind(this DrawingObject drawingObject)
    {
        switch (drawingObject)
        {
        case Diamond:
            return DrawingObjectType.Diamond;
        case Dot:
            return DrawingObjectType.Dot;
        case DownArrow:
            return DrawingObjectType.DownArrow;
        case FiboExtensions:
            return DrawingObjectType.FiboExtensions;
        case FiboRetracement:
            return DrawingObjectType.FiboRetracement;
        case GlobalHLine:
            return DrawingObjectType.GlobalHLine;
        case HorizontalRay:
            return DrawingObjectType.HorizontalRay;
        case HLine:
            return DrawingObjectType.HLine;
        case HighlightX:
            return DrawingObjectType.HighlightX;
        case HighlightY:
            return DrawingObjectType.HighlightY;
        case Label:
            return DrawingObjectType.Label;
        case LeftPriceMetka:
            return DrawingObjectType.LeftPriceMetka;
        case PriceChannel:
            return DrawingObjectType.PriceChannel;
        case CustomHistogramm:
            return DrawingObjectType.CustomHistogramm;
        case EllipseObj:
            return DrawingObjectType.EllipseObj;
        case RectangleObj:
            return DrawingObjectType.RectangleObj;
        case RightPriceMetka:
            return DrawingObjectType.RightPriceMetka;
        case Ruler:
            return DrawingObjectType.Ruler;
        case Square:
            return DrawingObjectType.Square;
        case TextMetka:
            return DrawingObjectType.TextMetka;
        case TrendLine:
            return DrawingObjectType.TrendLine;
        case Triangle:
            return DrawingObjectType.Triangle;
        case UpArrow:
            return DrawingObjectType.UpArrow;
        // This case maps to HistoryVerticalLine and is tested ahead of VerticalLine.
        case ToggleableVerticalLine:
            return DrawingObjectType.HistoryVerticalLine;
        case VerticalLine:
            return DrawingObjectType.VerticalLine;
        default:
            return DrawingObjectType.DrawingObject;
        }
    }

    /// <summary>
    /// The kind comes from the runtime type of the panel's DataContext. A null or unlisted
    /// DataContext yields Panel.
    /// </summary>
    public static DrawingObjectType GetPanelKind(this IPanelViewModel model)
    {
        return model.DataContext switch
        {
            LogsViewModel => DrawingObjectType.Logs, 
            PortfolioGroupsViewModel => DrawingObjectType.Portfolios, 
            MyTradesViewModel => DrawingObjectType.MyTrades, 
            PositionsListViewModel => DrawingObjectType.Positions, 
            StrategiesListViewModel => DrawingObjectType.Strategies, 
            StatisticsViewModel => DrawingObjectType.Statistics, 
            OrdersListViewModel => DrawingObjectType.Orders, 
            NewsListViewModel => DrawingObjectType.News, 
            AlertsListViewModel => DrawingObjectType.Alerts, 
            LayoutsListViewModel => DrawingObjectType.Layouts, 
            ChartPanelViewModel2 => DrawingObjectType.Chart, 
            SmartDomViewModel => DrawingObjectType.SmartDOM, 
            SmartTapeViewModel => DrawingObjectType.SmartTape, 
            BidAskTapeViewModel => DrawingObjectType.BidAskTape, 
            AllPricesViewModel => DrawingObjectType.AllPrices, 
            WatchlistViewModel => DrawingObjectType.Watchlist, 
            _ => DrawingObjectType.Panel, 
        };
    }

    /// <summary>
    /// Placeholder settings with the localized WithoutLayout name and an empty Id.
    /// </summary>
    public static LayoutSettings CreateEmptyLayoutSettings()
    {
        return new LayoutSettings
        {
            Name = Strings.WithoutLayout,
            Id = string.Empty
        };
    }

    /// <summary>
    /// Reconciles in place by Id, so existing instances are kept. Each current item with no match
    /// is removed. A matched item takes the new Message, and its match leaves the pending list. The
    /// new problems that remain are appended. Example: current {A, B} and new {B', C} give {B with
    /// B' message, C}.
    /// </summary>
    public static void SyncProblems(this ICollection<FixItemViewModel> collection, IEnumerable<FixItemViewModel> newProblems)
    {
        List<FixItemViewModel> target = newProblems.ToList();
        // Loops over a snapshot because items are removed from the collection inside the loop.
        FixItemViewModel[] array = collection.ToArray();
        for (int i = 0; i < array.Length; i++)
        {
            FixItemViewModel current = array[i];
            // Find takes the first pending item with this Id. If the new list repeats an Id, the
            // later copies remain pending and get appended.
            FixItemViewModel val = target.Find((FixItemViewModel x) => x.Id == current.Id);
            if (val == null)
            {
                collection.Remove(current);
                continue;
            }
            target.Remove(val);
            current.Message = val.Message;
        }
        collection.AddRange((IEnumerable<FixItemViewModel>)target);
    }

    /// <summary>
    /// A null editor does nothing. Refresh runs only after every fix command has been tried. Only
    /// ItemsSource entries that are IProblemTreeNode are refreshed, and a null ItemsSource
    /// refreshes nothing.
    /// </summary>
    public static void FixAllProblems<TItem>(this IItemsHost<TItem> editor)
    {
        if (editor == null)
        {
            return;
        }
        editor.Problems.ExecuteFixCommands();
        IEnumerable<IProblemTreeNode> enumerable = editor.ItemsSource?.OfType<IProblemTreeNode>() ?? Array.Empty<IProblemTreeNode>();
        foreach (IProblemTreeNode item in enumerable)
        {
            item.Refresh();
        }
    }

    /// <summary>
    /// Runs over a ToArray snapshot, so a fix that changes the source collection does not disturb
    /// the loop.
    /// </summary>
    public static void ExecuteFixCommands(this IEnumerable<FixItemViewModel> problems)
    {
        if (problems == null)
        {
            return;
        }
        foreach (FixItemViewModel item in problems.ToArray())
        {
            item.FixCommand.TryExecute(null);
        }
    }

    /// <summary>
    /// Depth-first check that stops at the first host whose Problems is non-empty, or whose
    /// ItemsSource holds nested hosts with problems. Null sequences, null Problems and null
    /// ItemsSource count as none. Example: a clean host whose child host has one problem returns
    /// true.
    /// </summary>
    public static bool HasAnyProblems<TItem>(this IEnumerable<IItemsHost<TItem>> models)
    {
        if (models == null)
        {
            return false;
        }
        foreach (IItemsHost<TItem> item in models)
        {
            IItemsHost<TItem> current = item;
            if ((current.Problems != null && current.Problems.Any()) || (current.ItemsSource != null && current.ItemsSource.OfType<IItemsHost<TItem>>().HasAnyProblems()))
            {
                return true;
            }
        }
        return false;
    }
}
