/*
 * Draws a chart frame in passes. Render uses three pending flags and the canvas size to choose
 * between rebuilding the cached main layout, repainting it without refreshing history bars, or
 * reusing it as is. It then composites that layout and draws panels, trading objects, headers,
 * legends and overlays on top. RenderMainLayer and RenderSecondaryLayer both paint into mainLayout
 * through RenderHistoryLayer, which keeps a second cached layout for historical bars. Callers
 * request work through the public flag setters, and the pass that handles a flag clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using SyveFen;
using SyveFen.Chartingg;
using SyveFen.Indicators.other;
using Utils.Common.Logging;

public sealed partial class ChartRenderer
{
	private readonly IConnectorNameProvider rithmicLicense;

	private readonly MarketDepthGate dxFeedLicense;

	/// <summary>
	/// Reset to an empty rectangle at the start of every Render so that fill bounds from an earlier
	/// frame do not carry over.
	/// </summary>
	private Rectangle lastFillBounds;

	private int canvasWidth;

	private int canvasHeight;

	/// <summary>
	/// Set by callers when the chart changed. Render turns it into a layout or full redraw request,
	/// based on the last recorded change kind, and then clears it.
	/// </summary>
	private bool historyRedrawPending;

	private readonly ChartViewModel host;

	private readonly Dictionary<int, DateTime> barTimes = new Dictionary<int, DateTime>();

	private readonly Size labelSize = new Size(1, 1);

	private readonly DrawingLayout mainLayout = new DrawingLayout();

	private readonly DrawingLayout historyLayout = new DrawingLayout();

	private readonly object layoutLock = new object();

	private readonly ChartLayerRenderer layerRenderer = new ChartLayerRenderer();

	private Color backColor = Color.Black;

	private RenderFont fullscreenFont = new RenderFont(EmbeddedStringLoader.Lookup(1805374999), 16f);

	private RenderStringFormat fullscreenFormat = new RenderStringFormat
	{
		Alignment = StringAlignment.Center,
		LineAlignment = StringAlignment.Center,
		Trimming = StringTrimming.EllipsisCharacter,
		FormatFlags = StringFormatFlags.NoWrap
	};

	/// <summary>
	/// Starts true, so the first Render with an instrument runs a full main-layer pass even if the
	/// size check reports no change.
	/// </summary>
	private bool fullRedrawPending = true;

	/// <summary>
	/// Asks for a repaint of the main layout that reuses the cached history bars. It is honoured
	/// only when no full redraw or resize is due.
	/// </summary>
	private bool layoutRedrawPending = true;

	private ChartChangeQueue mouseState = new ChartChangeQueue();

	private Point mouseLocation = new Point(-1, -1);

	public ChartRenderer(ChartViewModel model, IConnectorNameProvider parent, MarketDepthGate microserviceLaunchSettingsProvider)
	{
		host = model;
		rithmicLicense = parent;
		dxFeedLicense = microserviceLaunchSettingsProvider;
		// host must be assigned before this call, because GetCoordinates reads the coordinates
		// through it.
		SetSize(GetCoordinates().Width, GetCoordinates().Height);
	}

	public bool GetFullRedrawPending()
	{
		return fullRedrawPending;
	}

	public void SetFullRedrawPending(bool value)
	{
		fullRedrawPending = value;
	}

	public bool GetLayoutRedrawPending()
	{
		return layoutRedrawPending;
	}

	public void SetLayoutRedrawPending(bool value)
	{
		layoutRedrawPending = value;
	}

	public bool GetHistoryRedrawPending()
	{
		return historyRedrawPending;
	}

	public void SetHistoryRedrawPending(bool value)
	{
		historyRedrawPending = value;
	}

	public ChartChangeQueue GetMouseState()
	{
		return mouseState;
	}

	public void SetMouseState(ChartChangeQueue value)
	{
		mouseState = value;
	}

	public ChartModel GetChartModel()
	{
		return GetHost().Engine;
	}

	public ChartParameters Parameters
	{
		get
		{
			return GetHost().Parameters;
		}
	}

	private ChartViewModel GetHost()
	{
		return host;
	}

	private ChartCoordinates GetCoordinates()
	{
		return GetHost().Coordinates;
	}

	private ChartColorSettings GetColorSettings()
	{
		return GetHost().Parameters.Settings;
	}

	private ClusterSettings GetClusterSettings()
	{
		return Parameters.ClusterSettings;
	}

	public void Render(RenderContext context)
	{
		try
		{
			context.Clear(Color.Empty);
			context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
			ApplySmoothing(context);
			// Nothing beyond the cleared surface is drawn until the engine has an instrument, and
			// the pending flags stay untouched until then.
			if (GetHost()?.Engine?.Instrument == null)
			{
				return;
			}
			lastFillBounds = default(Rectangle);
			// ObjectsChanged needs only a layout repaint, while settings or data changes need a
			// full rebuild. Any other change kind only clears the history flag.
			if (GetHistoryRedrawPending())
			{
				ChartControl.ChartChangedArgs change = GetHost().subscriptions.GetLastChange();
				if (change == ChartControl.ChartChangedArgs.ObjectsChanged)
				{
					SetLayoutRedrawPending(true);
				}
				else if (change == ChartControl.ChartChangedArgs.SettingsChanged || change == ChartControl.ChartChangedArgs.DataChanged)
				{
					SetFullRedrawPending(true);
				}
				SetHistoryRedrawPending(false);
			}
			bool sizeChanged;
			lock (mainLayout)
			{
				// A resize forces the full pass below even when no flag asks for it.
				sizeChanged = mainLayout.SetSizeAndCheckIsNeedToRedraw(context, canvasWidth, canvasHeight);
			}
			// When the size is unchanged and no full redraw is pending, the cached main layout is
			// reused untouched unless a layout repaint was requested.
			if (!sizeChanged && !GetFullRedrawPending())
			{
				if (GetLayoutRedrawPending())
				{
					RenderSecondaryLayer(context);
					SetLayoutRedrawPending(false);
				}
			}
			else
			{
				RenderMainLayer(context);
				SetFullRedrawPending(false);
			}
			// The cached main layout is composited at the origin on every frame, whichever pass
			// ran or even if none did.
			lock (mainLayout)
			{
				context.DrawLayout(mainLayout, default(Point));
			}
			// Panels marked to sit on top of price are drawn after the composite, so they cover
			// the cached chart.
			DrawPanels(context, onTopOfPrice: true, DrawingLayouts.Final);
			ChartRenderExtensions.DrawTradingObjects(GetHost().tradingContext, context);
			DrawPanelHeaders(context);
			DrawIndicatorLegends(context);
			RenderOverlays(context);
		}
		catch (Exception ex)
		{
			// Errors in a frame are only logged at debug level, so a failed frame leaves the next
			// Render free to try again.
			LoggerHelper.LogDebug(this, string.Empty, ex);
		}
	}

	private void RenderMainLayer(RenderContext context)
	{
		// Once history candles have arrived, a full pass rebuilds the bar cache, layout, visible
		// range, renderer state, panel min/max and session starts before anything is painted.
		if (Parameters.IsReceivedHistoryCandles)
		{
			GetHost().Coordinates.ClearBarsCache();
			GetHost().RecalculateLayout();
			GetHost().Engine.RecalculateVisible();
			ResetRenderer();
			GetHost().Engine.UpdatePanelsMaxMin(false);
			CollectSessionStarts();
		}
		lock (GetChartModel().panels)
		{
			int horizontalHeight = 0;
			int verticalHeight = 0;
			foreach (IPanel panel in GetChartModel().panels.Where((IPanel u) => !u.ShowLegend))
			{
				if (panel.IsVerticalPanel)
				{
					verticalHeight += panel.Height;
				}
				else
				{
					horizontalHeight += panel.Height;
				}
			}
		}
		// Mouse state is reset only on full passes. Secondary passes keep the queued mouse
		// changes.
		GetMouseState().Reset();
		lock (mainLayout)
		{
			RenderContext renderContext = null;
			try
			{
				renderContext = mainLayout.BeginRender(context);
				if (renderContext != null)
				{
					renderContext.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
					ApplySmoothing(renderContext);
					// refreshValues true forces the history layout to be repainted even when its
					// size has not changed.
					RenderHistoryLayer(renderContext, refreshValues: true);
				}
			}
			finally
			{
				// EndRender runs in finally, so the layout is closed even when BeginRender
				// returned null or painting threw.
				mainLayout.EndRender(renderContext);
			}
		}
	}

	private void RenderSecondaryLayer(RenderContext context)
	{
		lock (mainLayout)
		{
			RenderContext renderContext = null;
			try
			{
				renderContext = mainLayout.BeginRender(context);
				if (renderContext != null)
				{
					renderContext.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
					ApplySmoothing(renderContext);
					// refreshValues false lets RenderHistoryLayer reuse the cached history bars
					// unless the history layout was resized.
					RenderHistoryLayer(renderContext, refreshValues: false);
				}
			}
			finally
			{
				mainLayout.EndRender(renderContext);
			}
		}
	}

	private void RenderHistoryLayer(RenderContext context, bool refreshValues)
	{
		try
		{
			RenderChart(context);
			// Before history candles arrive, only the base chart is drawn. Drawing objects, panels
			// and bars are skipped.
			if (!Parameters.IsReceivedHistoryCandles)
			{
				return;
			}
			DrawDrawingObjects(context, false);
			DrawPanelObjects(context, false);
			bool historySizeChanged;
			lock (historyLayout)
			{
				historySizeChanged = historyLayout.SetSizeAndCheckIsNeedToRedraw(context, canvasWidth, canvasHeight);
			}
			// The history layout is rebuilt only on resize or a full pass. Otherwise the previous
			// bar image is composited again.
			if (historySizeChanged || refreshValues)
			{
				RenderContext renderContext = null;
				try
				{
					renderContext = historyLayout.BeginRender(context);
					if (renderContext != null)
					{
						renderContext.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
						// Cleared to transparent so that the main layout shows through wherever no
						// bar is drawn once this layout is composited over it.
						renderContext.Clear(Color.Transparent);
						ApplySmoothing(renderContext);
						RenderBars(renderContext, false);
					}
				}
				finally
				{
					historyLayout.EndRender(renderContext);
				}
			}
			GetCoordinates().HistLeftX = 0;
			DrawPanels(context, onTopOfPrice: false, DrawingLayouts.LatestBar);
			context.DrawLayout(historyLayout, default(Point));
			// The latest bar is drawn straight onto the frame, outside the cached history layout,
			// and only when the last visible bar equals the total candle count, that is, when the
			// view reaches the newest bar.
			if (Parameters.TotalCandles == Parameters.LastVisibleBar)
			{
				RenderBars(context, true);
			}
			// The false calls earlier draw objects beneath the bars, and these true calls draw
			// them above.
			DrawDrawingObjects(context, true);
			DrawPanelObjects(context, true);
			RenderChartOverlay(context);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805375200), ex, true);
		}
	}

	private void RenderOverlays(RenderContext context)
	{
		try
		{
			ChartColorSettings colorSettings = GetColorSettings();
			Point mousePosition = Parameters.LastMousePosition;
			// The crosshair is drawn only when it is enabled and visible, the mouse is inside the
			// chart and not over any object, and the selection is not the instrument label, stop
			// loss or take profit.
			if (Parameters.CrosshairMode != PaintingMode.Hidden && Parameters.VisibleCrossHair && !GetCoordinates().IsMouseLeave && !GetCoordinates().IsMouseAboveAnyObject && GetHost().subscriptions.SelectedObject != SelectedObject.InstrumentLabel && GetHost().subscriptions.SelectedObject != SelectedObject.StopLoss && GetHost().subscriptions.SelectedObject != SelectedObject.TakeProfit)
			{
				int crosshairLineWidth = GetHost().subscriptions.GetCrosshairBarIndex();
				Rectangle chartArea = GetCoordinates().ChartArea;
				if (mousePosition.X >= chartArea.X && mousePosition.X <= chartArea.X + chartArea.Width)
				{
					DrawSessionLine(mousePosition.X, GetColorSettings().CrosshairPen.RenderObject, crosshairLineWidth, context, true);
				}
				Point rightBottom = GetCoordinates().RightBottom;
				// The horizontal line and label are clamped to the bottom edge when the mouse lies
				// below it.
				if (mousePosition.Y > rightBottom.Y)
				{
					mousePosition.Y = rightBottom.Y;
				}
				if (Parameters.CurrentPriceBelowMouse != 0)
				{
					int y = mousePosition.Y;
					if (colorSettings.PriceBorder && Parameters.CurrentPriceBelowMouse > Parameters.LowerPrice)
					{
						// With price borders on, the line brackets the whole price step under the
						// mouse. Lines go at the current price and at one unit lower, and the
						// label sits between them. Example: stepTopY 100 and stepBottomY 110 give
						// y = 105.
						int stepTopY = GetCoordinates().GetYByPrice(Parameters.CurrentPriceBelowMouse, true);
						int stepBottomY = GetCoordinates().GetYByPrice(Parameters.CurrentPriceBelowMouse - 1, true);
						y = stepTopY + (stepBottomY - stepTopY) / 2;
						context.DrawLine(GetColorSettings().CrosshairPen.RenderObject, 0, stepTopY, GetCoordinates().RightBottom.X, stepTopY);
						context.DrawLine(GetColorSettings().CrosshairPen.RenderObject, 0, stepBottomY, GetCoordinates().RightBottom.X, stepBottomY);
					}
					else
					{
						context.DrawLine(GetColorSettings().CrosshairPen.RenderObject, 0, mousePosition.Y, GetCoordinates().RightBottom.X, mousePosition.Y);
					}
					string priceLabel = GetChartModel().FormatPrice(Parameters.CurrentPriceBelowMouse);
					// Below the chart area the mouse is over a lower panel, so the label shows
					// that panel's value at the mouse Y rather than a price.
					if (mousePosition.Y > GetCoordinates().ChartArea.Height)
					{
						priceLabel = FormatValueAtY(mousePosition.Y);
					}
					if (!Parameters.Settings.HidePriceAxis)
					{
						DrawRightAxisLabel(priceLabel, y, GetColorSettings().CurrentPriceBgBrush, context);
					}
				}
			}
			string tooltipText = BuildTooltipText(context);
			// The tooltip text is discarded unless the mouse is over a chart bar.
			if (!GetHost().subscriptions.GetMouseOverChartBar())
			{
				tooltipText = string.Empty;
			}
			if (GetChartModel().defaultTemplate.IsComplete || tooltipText != string.Empty)
			{
				string toolTip = GetChartModel().defaultTemplate.ToolTip;
				context.SetTextRenderingHint(RenderTextRenderingHint.Default);
				// Bar tooltips use a callout only while the template is incomplete. A complete
				// template always shows its own tooltip box.
				if (tooltipText != string.Empty && !GetChartModel().defaultTemplate.IsComplete)
				{
					Color calloutColor = Color.FromArgb(255, 207, 162, 70);
					toolTip = tooltipText;
					ChartRenderExtensions.DrawCallout(context, toolTip, mousePosition.X, mousePosition.Y, calloutColor, Parameters.Settings.Axisfont, Color.FromArgb(255, 12, 52, 52), toRight: true, 12, 20, calloutColor);
				}
				else
				{
					Size textSize = context.MeasureString(toolTip, Parameters.Settings.Axisfont);
					Rectangle toolTipRect = new Rectangle(mousePosition.X + 7, mousePosition.Y + 7, textSize.Width + 10, textSize.Height + 10);
					// Keeps the box inside the chart area. Example: height 400, mouse Y 390 and
					// box height 30 give Y 397; since 427 is greater than 400, Y becomes 370.
					if (toolTipRect.Y + toolTipRect.Height > GetCoordinates().ChartArea.Height)
					{
						toolTipRect.Y = GetCoordinates().ChartArea.Height - toolTipRect.Height;
					}
					int xByBarInTheVisibleRegion = GetCoordinates().GetXByBarInTheVisibleRegion(GetChartModel().defaultTemplate.StartBar, false);
					int yByPrice = GetCoordinates().GetYByPrice(GetChartModel().defaultTemplate.StartTicks, false);
					RenderPen axisTextPen = GetColorSettings().AxisTextPen;
					if (tooltipText == string.Empty || GetChartModel().defaultTemplate.IsComplete)
					{
						// Draws a line from the template's start bar and price to the mouse, plus
						// a 20-pixel cross marking that start point.
						context.DrawLine(axisTextPen, xByBarInTheVisibleRegion, yByPrice, mousePosition.X, mousePosition.Y);
						context.DrawLine(axisTextPen, xByBarInTheVisibleRegion - 10, yByPrice, xByBarInTheVisibleRegion + 10, yByPrice);
						context.DrawLine(axisTextPen, xByBarInTheVisibleRegion, yByPrice - 10, xByBarInTheVisibleRegion, yByPrice + 10);
					}
					FillRegion(context, Color.FromArgb(255, 12, 52, 52), toolTipRect);
					toolTipRect.X += 5;
					context.DrawString(toolTip, Parameters.Settings.Axisfont, Color.FromArgb(255, 207, 162, 70), toolTipRect, Parameters.ClusterSettings.StringAxisFormat);
				}
				context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
			}
			ChartRenderExtensions.DrawDiapasonSelection(GetChartModel().historyRange, context, GetCoordinates(), Parameters);
			int logoX = 0;
			// logoX advances to the right after each drawn logo or caption, so enabled gates are
			// laid out side by side from the left edge.
			if (rithmicLicense.IsEnabled() && GetChartModel().Instrument != null && !GetChartModel().Instrument.IsRussianInstrument)
			{
				int logoWidth = 307;
				Image logo = BRARIVIA.Platform.Properties.Resources.Rithmic_OMNE_Grey_Logo;
				context.DrawStaticImage(logo, new Rectangle(logoX, 0, logoWidth, 16));
				logoX += logoWidth;
			}
			if (dxFeedLicense.IsEnabled() && GetChartModel().Instrument != null && !GetChartModel().Instrument.IsRussianInstrument)
			{
				int captionWidth = 150;
				logoX += 5;
				// The caption colour is the inverse of the background start colour, so it
				// contrasts with the chart background.
				Color captionColor = ChartRenderExtensions.InvertColor(Parameters.Settings.BackgroundBrushSettings.StartColor.To());
				// Outer contract identifiers get a different caption string.
				string caption = GetChartModel().Instrument.GetContract().Identifier.IsOuter() ? BRARIVIA.Localization.Strings.PoweredByDxFeedCharts : BRARIVIA.Localization.Strings.PoweredByDxFeed;
				context.DrawString(caption, new RenderFont(Parameters.TxtFont.FontFamily, 6f), captionColor, logoX, 0);
				logoX += captionWidth;
			}
			GetHost().tradingContext.OrderPlacer.Render(context);
			DrawInfoPanel(context);
			RenderClusterZoom(context);
			if (GetCoordinates().FButtonMode != ChartCoordinates.FButtonModes.None)
			{
				if (GetCoordinates().FButton.IsPointInRectangle(Parameters.LastMousePosition.X, Parameters.LastMousePosition.Y))
				{
					string buttonTooltip = string.Empty;
					// None is already excluded above. Any other new mode throws, and the
					// catch below logs it.
					switch (GetCoordinates().FButtonMode)
					{
					case ChartCoordinates.FButtonModes.EnableAutoScale:
						buttonTooltip = BRARIVIA.Localization.Strings.FButtonTooltip;
						break;
					case ChartCoordinates.FButtonModes.ResetChartOffset:
						buttonTooltip = BRARIVIA.Localization.Strings.SButtonTooltip;
						break;
					case ChartCoordinates.FButtonModes.ResetCustomRowHeight:
						buttonTooltip = BRARIVIA.Localization.Strings.CButtonTooltip;
						break;
					default:
						throw new ArgumentOutOfRangeException();
					case ChartCoordinates.FButtonModes.None:
						break;
					}
					// Unlike the bar tooltip callout, this callout opens to the left of the mouse.
					ChartRenderExtensions.DrawCallout(context, buttonTooltip, mousePosition.X, mousePosition.Y, Color.FromArgb(255, 0, 122, 204), Parameters.Settings.Axisfont, Color.FromArgb(255, 0, 122, 204), toRight: false, -30, 30, Color.White);
				}
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, string.Empty, ex, true);
		}
	}
}
