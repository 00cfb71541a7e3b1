/*
 * Provides the filter tests used while rendering: panel visibility and placement, drawing-object
 * layering, binding and mouse state, price-map keys, color buckets and point lists. Each instance
 * method checks one or two properties of its argument and keeps no state. The nullable static
 * delegate fields have matching signatures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using OBVENO.Types;
using SyveFen.Indicators.other;
using BRARIVIA.Platform.DrawingObjects;

#nullable enable

public sealed partial class ChartRenderer
{
	[Serializable]
	private sealed class PanelFilters
	{
		public static Func<IPanel, bool>? NotOverlayPanels;
		public static Func<IPanel, bool>? VisiblePanels;
		public static Func<IPanel, bool>? ExpandedPanels;
		public static Func<IPanel, bool>? HorizontalPanels;
		public static Func<DrawingObject, bool>? BelowChartDrawings;
		public static Func<DrawingObject, bool>? AboveChartDrawings;
		public static Func<DrawingObject, bool>? UnboundDrawings;
		public static Func<DrawingObject, bool>? BoundDrawings;
		public static Func<DrawingObject, bool>? SelectableDrawings;
		public static Func<DrawingObject, bool>? HoveredDrawings;
		public static Func<DrawingObject, bool>? AttachedDrawings;
		public static Func<DrawingObject, bool>? PlainDrawings;
		public static Func<DrawingObject, bool>? FloatingDrawings;
		public static Func<DrawingObject, bool>? VisibleDrawings;
		public static Func<IPanel, bool>? OverlayPanels;
		public static Func<KeyValuePair<int, PriceInfo>, int>? PriceKeys;
		public static Func<IPanel, bool>? CollapsiblePanels;
		public static Func<KeyValuePair<Color, ColorBucket>, bool>? ActiveBuckets;
		public static Func<List<Point>, bool>? MultiPointLists;
		public static Func<List<Point>, bool>? PairPointLists;
		public static Func<IPanel, bool>? CustomPanels;
		public static Func<IPanel, bool>? TopPricePanels;
		public static Func<IPanel, bool>? BelowPricePanels;
		public static Func<IPanel, bool>? ShownPanels;
		public static Func<IPanel, bool>? HiddenPanels;
		public static Func<IPanel, bool>? ExpandedPanelsAlt;
		public static Func<IPanel, bool>? VerticalPanels;
		public static Func<IPanel, bool>? DetachedPanels;

		/// <summary>
		/// One shared instance is enough because the class has no instance fields.
		/// </summary>
		public static readonly PanelFilters Instance = new PanelFilters();

		internal bool IsNotOverlay(IPanel panel)
		{
			return !panel.OverlayOnPrice;
		}

		/// <summary>
		/// Passes horizontal panels that are not hidden.
		/// </summary>
		internal bool IsHorizontalVisible(IPanel panel)
		{
			return !panel.IsVerticalPanel && !panel.IsHidden;
		}

		internal bool IsNotHidden(IPanel panel)
		{
			return !panel.IsHidden;
		}

		/// <summary>
		/// A collapsed or hidden panel fails; IsExpandedPanel runs the same test.
		/// </summary>
		internal bool IsExpanded(IPanel panel)
		{
			return !panel.IsHidden && !panel.Collapsed;
		}

		/// <summary>
		/// A drawing bound to a panel counts as above the chart even when ShowBelowChart is set;
		/// only an unbound below-chart drawing fails.
		/// </summary>
		internal bool ShowsAboveChart(DrawingObject drawing)
		{
			return !drawing.ShowBelowChart || drawing.Panel != null;
		}

		/// <summary>
		/// Exact complement of ShowsAboveChart, so each drawing passes exactly one of the two;
		/// IsAttachedOrAbove and IsBelowChartUnbound repeat this pair.
		/// </summary>
		internal bool IsBelowChartDetached(DrawingObject drawing)
		{
			return drawing.ShowBelowChart && drawing.Panel == null;
		}

		internal bool IsAttachedOrAbove(DrawingObject drawing)
		{
			return !drawing.ShowBelowChart || drawing.Panel != null;
		}

		internal bool IsBelowChartUnbound(DrawingObject drawing)
		{
			return drawing.ShowBelowChart && drawing.Panel == null;
		}

		internal bool HasBinding(DrawingObject drawing)
		{
			return drawing.Panel != null;
		}

		internal bool IsSelected(DrawingObject drawing)
		{
			return drawing.Selected;
		}

		internal bool IsHovered(DrawingObject drawing)
		{
			return drawing.MouseOver;
		}

		/// <summary>
		/// Complement of HasBinding.
		/// </summary>
		internal bool HasNoBinding(DrawingObject drawing)
		{
			return drawing.Panel == null;
		}

		/// <summary>
		/// Same checks as IsSelected and IsHovered.
		/// </summary>
		internal bool IsSelectedDrawing(DrawingObject drawing)
		{
			return drawing.Selected;
		}

		internal bool IsHoveredDrawing(DrawingObject drawing)
		{
			return drawing.MouseOver;
		}

		internal bool IsOverlayPanel(IPanel panel)
		{
			return panel.OverlayOnPrice;
		}

		internal int GetPriceKey(KeyValuePair<int, PriceInfo> pair)
		{
			return pair.Key;
		}

		internal bool IsPanelShown(IPanel panel)
		{
			return !panel.IsHidden;
		}

		internal bool IsBucketActive(KeyValuePair<Color, ColorBucket> pair)
		{
			// Passes a bucket only when its hasPoints flag is set; the color key is ignored.
			return pair.Value.hasPoints;
		}

		/// <summary>
		/// True for two or more points; empty and single-point lists fail. HasSeveralPoints is the
		/// same test.
		/// </summary>
		internal bool HasMultiplePoints(List<Point> points)
		{
			return points.Count > 1;
		}

		internal bool HasSeveralPoints(List<Point> points)
		{
			return points.Count > 1;
		}

		/// <summary>
		/// Custom-drawn panels split on OnTopOfPrice between this test and IsCustomBelowPrice;
		/// panels without custom drawing fail both.
		/// </summary>
		internal bool IsCustomOnTop(IPanel panel)
		{
			return panel.CustomDrawing && panel.OnTopOfPrice;
		}

		internal bool IsCustomBelowPrice(IPanel panel)
		{
			return panel.CustomDrawing && !panel.OnTopOfPrice;
		}

		internal bool IsCustomDrawn(IPanel panel)
		{
			return panel.CustomDrawing;
		}

		/// <summary>
		/// Passes visible overlay panels; IsShownUnderPrice and IsVisibleOffPrice pass the visible
		/// non-overlay ones.
		/// </summary>
		internal bool IsVisibleBelowPrice(IPanel panel)
		{
			return panel.OverlayOnPrice && !panel.IsHidden;
		}

		internal bool IsShownUnderPrice(IPanel panel)
		{
			return !panel.OverlayOnPrice && !panel.IsHidden;
		}

		internal bool IsExpandedPanel(IPanel panel)
		{
			return !panel.IsHidden && !panel.Collapsed;
		}

		internal bool IsVisibleOffPrice(IPanel panel)
		{
			return !panel.OverlayOnPrice && !panel.IsHidden;
		}

		/// <summary>
		/// A hidden panel always fails. A visible one passes if it overlays price or is vertical,
		/// so a visible vertical non-overlay panel passes.
		/// </summary>
		internal bool IsVisibleVerticalOrOverlay(IPanel panel)
		{
			return (panel.OverlayOnPrice || panel.IsVerticalPanel) && !panel.IsHidden;
		}
	}
}
