/*
 * Draws one open position on a chart and lets the user close it from there. The drawing is a line
 * at the average price running in from the right axis, with a price label, a PnL box, a volume box
 * and a cross button. When the average price is only partly or not at all calculated, a "?" badge
 * is added that can show an explanation. OnRender rebuilds the clickable rectangles on every
 * frame, and the mouse handlers test against whatever the last render stored. IsDoubleClickHandled
 * is the shared hit test that also updates the hover and detail flags. Colors come from the
 * panel's trading settings through OnUpdated.
 */
using System;
using System.Drawing;
using System.Globalization;

using OBVENO.DataFeedsCore;
using OBVENO.Indicators;

using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;

using StringFormat = BRARIVIA.Rendering.Tools.RenderStringFormat;
using Utils.Common.Logging;
using SyveFen;

public sealed class PositionDrawing : DrawingObject
{
	private readonly ChartTrader2 _chartPanel;
	/// <summary>
	/// Recorded on every mouse down, before any early return, so that a click closes the position
	/// only when both the press and the release fall inside the cross button.
	/// </summary>
	private Point _mouseDownPoint;
	/// <summary>
	/// Reset to (-1,-1,0,0) each frame; with the inclusive bounds of IsPointInRect, that rectangle
	/// matches only the point (-1,-1).
	/// </summary>
	private Rectangle _crossButtonRectangle;
	/// <summary>
	/// Average price expressed in chart steps, so an average of 100.25 with a step of 0.25 gives
	/// 401.
	/// </summary>
	private double _lastPrice;
	/// <summary>
	/// Set by the hit test; it chooses the larger hover cross and the hand cursor, and it gates
	/// closing the position.
	/// </summary>
	private bool _positionCrossHover;
	public Position OpenPosition;
	private Rectangle _crossCloseButtonRectangle;
	/// <summary>
	/// A width of 0 means no "?" badge was drawn, and the detail test checks the width first.
	/// </summary>
	private Rectangle _averagePriceClickRectangle = new( 0, 0, 0, 0 );
	private readonly StringFormat _centralized = new()
	{
		Alignment = StringAlignment.Center,
		LineAlignment = StringAlignment.Center,
		Trimming = StringTrimming.EllipsisCharacter
	};

	/// <summary>
	/// Makes the first render pull colors from the settings once through OnUpdated.
	/// </summary>
	private bool _updateLineColorRequire = true;
	private Color _textColor = Color.White;
	private Color _positiveColor = Color.Green;
	private Color _negativeColor = Color.Red;
	private Color _colorBackground = Color.Black;
	private bool _showAveragePriceDetails = false;
	private RenderPen _textPenHover = new( Color.Red );

	internal PositionDrawing( Position position, ChartTrader2 chartPanel, ChartViewModel chartInstance )
		: base( chartInstance )
	{
		_chartPanel = chartPanel;
		hitTolerance = 0;
		OpenPosition = position;
		IsUnderCursor = false;
	}
	protected override void OnRender( RenderContext context )
	{
		try
		{
			// The rectangles are cleared before any early return, so a frame that draws nothing
			// leaves no stale clickable areas behind.
			_crossButtonRectangle = new Rectangle( -1, -1, 0, 0 );
			hitTolerance = 0;
			_averagePriceClickRectangle = new Rectangle( 0, 0, 0, 0 );
			_crossCloseButtonRectangle = new Rectangle( -1, -1, 0, 0 );
			if ( OpenPosition == null )
				return;
			// A flat position, or one whose average price type is NotSet, is not drawn at all.
			if ( OpenPosition.Volume == 0 || OpenPosition.AveragePriceValueType == PositionAveragePriceValueTypes.NotSet )
				return;
			if ( _updateLineColorRequire )
			{
				_updateLineColorRequire = false;
				OnUpdated();
			}

			if ( OpenPosition.Volume == 0 )
				return;

			// Hidden never draws; VisibleWhenChartTraderIsEnabled draws only while chart trader is
			// on. The mouse handlers repeat the same checks.
			if ( _chartPanel.TradingSettings.ShowPosition == SyveFen.ChartTradingSettings.TradingObjectVisibility.Hidden )
				return;

			if ( _chartPanel.TradingSettings.ShowPosition == SyveFen.ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled )
				return;

			// With no usable average price, the line sits at half the chart height and the price
			// label is empty.
			var isAveragePriceNotCalculated = OpenPosition.AveragePriceValueType == PositionAveragePriceValueTypes.AveragePriceCannotBeCalculatedByTrades;
			if ( isAveragePriceNotCalculated )
				context.SetTextRenderingHint( RenderTextRenderingHint.Aliased );
			_lastPrice = ( double )OpenPosition.AveragePrice / GetChartParameters().Step;
			// The name notwithstanding, this holds a color chosen by the sign of the unrealized
			// PnL, with zero counting as positive. It fills the PnL box.
			var isPositivePositionColor = OpenPosition.UnrealizedPnL >= 0 ? _positiveColor : _negativeColor;
			// Side color: long positions use the positive color and short positions the negative
			// one; it is used for the line, the label and the cross square.
			var positionColor = OpenPosition.Volume > 0 ? _positiveColor : _negativeColor;
			if ( OpenPosition.Volume < 0 )
				positionColor = _negativeColor;
			var priceText = isAveragePriceNotCalculated ? "" : FormatPrice( _lastPrice );
			// Convert.ToInt32 rounds half to even, so 401.5 steps maps to 402 and 400.5 maps to
			// 400.
			var y = isAveragePriceNotCalculated ? GetChartCoordinates().ChartArea.Height / 2 : GetChartCoordinates().GetYByPrice( Convert.ToInt32( _lastPrice ), false );
			// Only a line below the chart area is skipped; a negative y still goes on to draw.
			if ( y > GetChartCoordinates().ChartArea.Height )
				return;
			var positionOffset = _chartPanel.TradingSettings.PositionOffset;
			var pnlInfoText = RenderPositionInfoText( OpenPosition );
			var textSize = context.MeasureString( pnlInfoText, GetChartParameters().Settings.Axisfont );
			// The boxes span y ± textBackgroundHeight. A text height of 13 gives (13+2)/2 = 7 in
			// integer division, so the boxes are 14 px high with their top at y-7.
			var textBackgroundHeight = ( textSize.Height + 2 ) / 2;
			var textBackgroundLineHeight = textBackgroundHeight * 2;
			// PnL mode None gives width 0, which hides the PnL box; otherwise the box is at least
			// 70 px wide.
			var textWidth = _chartPanel.TradingSettings.PnLMode == SyveFen.ChartTradingSettings.PnlType.None ? 0 : Math.Max( 70, textSize.Width + 20 );

			var rightBottom = GetChartCoordinates().RightBottom;
			// The layout runs leftward from the right edge. With right X 800, offset 50, text
			// width 70, volume width 25 and line height 14, the PnL box starts at 680, the volume
			// box at 655 and the cross square at 641.
			var pnLInfoTextBackgroundX = rightBottom.X - positionOffset - textWidth;
			var textBackgroundTop = y - textBackgroundHeight;
			var textBackgroundRectangle = new Rectangle( pnLInfoTextBackgroundX, textBackgroundTop, textWidth, textBackgroundLineHeight );

			var positionValue = OpenPosition.Volume.ToString( CultureInfo.InvariantCulture );
			var volumeWidth = Math.Max( 25, context.MeasureString( positionValue, GetChartParameters().Settings.Axisfont ).Width + 20 );
			rightBottom = GetChartCoordinates().RightBottom;
			var positionInfoPriceWidth = rightBottom.X - positionOffset - textWidth - volumeWidth;
			var positionInfoPriceRectangle = new Rectangle( positionInfoPriceWidth, textBackgroundTop, volumeWidth, textBackgroundLineHeight );

			rightBottom = GetChartCoordinates().RightBottom;
			var crossButtonRectangleX = rightBottom.X - positionOffset - textWidth - volumeWidth - textBackgroundLineHeight;
			_crossButtonRectangle = new Rectangle( crossButtonRectangleX, textBackgroundTop, textBackgroundLineHeight, textBackgroundLineHeight );

			rightBottom = GetChartCoordinates().RightBottom;
			context.RenderRightAxisLabel( rightBottom.X, y, priceText, positionColor, _textColor, GetChartParameters().Settings.Axisfont );

			// Connects the axis label to the boxes across the offset gap.
			context.DrawLine( new RenderPen( positionColor ), rightBottom.X, y, ( rightBottom.X - positionOffset ), y );
			var positionBackGroundLinePen = new RenderPen( positionColor );

			if ( textWidth > 0 )
			{
				context.FillRectangle( isPositivePositionColor, textBackgroundRectangle );
				context.DrawString( pnlInfoText, GetChartParameters().Settings.Axisfont, _textColor, textBackgroundRectangle, _centralized );
			}

			context.FillRectangle( _colorBackground, positionInfoPriceRectangle );
			context.DrawString( positionValue, GetChartParameters().Settings.Axisfont, _textColor, positionInfoPriceRectangle, _centralized );

			context.DrawLine( positionBackGroundLinePen, textBackgroundRectangle.X, positionInfoPriceRectangle.Y, textBackgroundRectangle.X, positionInfoPriceRectangle.Y + positionInfoPriceRectangle.Height );
			context.FillRectangle( positionColor, _crossButtonRectangle );
			context.DrawLine( positionBackGroundLinePen, positionInfoPriceRectangle.X, positionInfoPriceRectangle.Y, positionInfoPriceRectangle.X, positionInfoPriceRectangle.Y + positionInfoPriceRectangle.Height );

			// The cross is drawn with a 2 px inset while hovered and a 4 px inset otherwise, so it
			// grows under the pointer.
			if ( _positionCrossHover )
			{
				context.DrawLine( _textPenHover, _crossButtonRectangle.X + 2, _crossButtonRectangle.Y + 2, _crossButtonRectangle.X + _crossButtonRectangle.Width - 2, _crossButtonRectangle.Y + _crossButtonRectangle.Height - 2 );
				context.DrawLine( _textPenHover, _crossButtonRectangle.X + _crossButtonRectangle.Width - 2, _crossButtonRectangle.Y + 2, _crossButtonRectangle.X + 2, _crossButtonRectangle.Y + _crossButtonRectangle.Height - 2 );
			}
			else
			{
				context.DrawLine( _textPenHover, _crossButtonRectangle.X + 4, _crossButtonRectangle.Y + 4, _crossButtonRectangle.X + _crossButtonRectangle.Width - 4, _crossButtonRectangle.Y + _crossButtonRectangle.Height - 4 );
				context.DrawLine( _textPenHover, _crossButtonRectangle.X + _crossButtonRectangle.Width - 4, _crossButtonRectangle.Y + 4, _crossButtonRectangle.X + 4, _crossButtonRectangle.Y + _crossButtonRectangle.Height - 4 );
			}

			// Spans from the cross square to the right end of the PnL box; the hit test uses it to
			// claim events over the whole group. With width 0 for the PnL box, it ends at the
			// volume box's right edge.
			_crossCloseButtonRectangle = new Rectangle( _crossButtonRectangle.X, _crossButtonRectangle.Y, textBackgroundRectangle.X + textBackgroundRectangle.Width - _crossButtonRectangle.X, textBackgroundHeight * 2 );
			context.DrawRectangle( positionBackGroundLinePen, _crossCloseButtonRectangle );
			if ( OpenPosition.AveragePriceValueType == PositionAveragePriceValueTypes.AveragePriceCalculatedByPartTrades || isAveragePriceNotCalculated )
			{
				var pennyRenderFont = new RenderFont( GetChartParameters().Settings.Axisfont.FontFamily, GetChartParameters().Settings.Axisfont.Size + 1, FontStyle.Bold, GetChartParameters().Settings.Axisfont.Unit );
				var pennyBackColor = System.Drawing.Color.Orange;
				var pennyTextColor = System.Drawing.Color.Black;
				rightBottom = GetChartCoordinates().RightBottom;
				// The badge is the same size as the cross square and sits 1 px inside the right
				// edge, on the axis label's row.
				var pennyRectangle = new Rectangle( rightBottom.X - _crossButtonRectangle.Width - 1, _crossButtonRectangle.Y, _crossButtonRectangle.Width, _crossButtonRectangle.Height );
				context.FillRectangle( pennyBackColor, pennyRectangle );
				context.DrawString( "?", pennyRenderFont, pennyTextColor, pennyRectangle, _centralized );

				// Stored so that the hit test can toggle the explanation while the pointer is over
				// the badge.
				_averagePriceClickRectangle = pennyRectangle;
				if ( _showAveragePriceDetails )
				{
					var infoRenderFont = new RenderFont( GetChartParameters().Settings.Axisfont.FontFamily, GetChartParameters().Settings.Axisfont.Size + 1, FontStyle.Regular, GetChartParameters().Settings.Axisfont.Unit );
					var infoText = isAveragePriceNotCalculated ? Strings.AveragePriceCannotBeCalculatedByTrades : Strings.AveragePriceCalculatedByPartTrades;
					var infoTextSize = context.MeasureString( infoText, infoRenderFont );
					rightBottom = GetChartCoordinates().RightBottom;
					// The explanation box is right-aligned 5 px from the edge and placed just
					// above the badge, with 4 px of padding.
					var infoRectangle = new Rectangle( rightBottom.X - infoTextSize.Width - 5, pennyRectangle.Y - infoTextSize.Height - 5, infoTextSize.Width + 4, infoTextSize.Height + 4 );
					context.FillRectangle( pennyBackColor, infoRectangle );
					context.DrawString( infoText, infoRenderFont, pennyTextColor, infoRectangle, _centralized );
				}
			}
		}
		catch ( Exception exception )
		{
			// Drawing errors are logged and swallowed, so a failure here does not reach the render
			// loop.
			this.LogError( "Unable to draw position info rectanle", exception );
		}
	}

	public override bool ProcessMouseDoubleClick( RenderControlMouseEventArgs e )
	{
		return false;
	}

	/// <summary>
	/// Hit test shared by the mouse handlers, with side effects. It sets the hover flag from the
	/// cross square and the detail flag from the badge, and it returns true over the cross square
	/// or anywhere in the outlined group.
	/// </summary>
	public override bool IsDoubleClickHandled( RenderControlMouseEventArgs e )
	{
		if ( OpenPosition == null || OpenPosition.Volume == 0 )
			return false;
		if ( _chartPanel.TradingSettings.ShowPosition == SyveFen.ChartTradingSettings.TradingObjectVisibility.Hidden )
			return false;
		if ( _chartPanel.TradingSettings.ShowPosition == SyveFen.ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled )
			return false;

		var isHandled = false;
		_positionCrossHover = IsPointInRect( _crossButtonRectangle, e.Location );
		if ( _positionCrossHover )
			isHandled = true;

		// The same inclusive test as IsPointInRect, but it also requires a drawn badge. Because
		// mouse move calls this method, the explanation shows only while the pointer stays on the
		// badge.
		_showAveragePriceDetails = _averagePriceClickRectangle.Width != 0 && e.Y >= _averagePriceClickRectangle.Y && e.Y <= _averagePriceClickRectangle.Y + _averagePriceClickRectangle.Height && e.X >= _averagePriceClickRectangle.X && !( e.X > _averagePriceClickRectangle.X + _averagePriceClickRectangle.Width );

		if ( e.Y >= _crossCloseButtonRectangle.Y && e.Y <= _crossCloseButtonRectangle.Y + _crossCloseButtonRectangle.Height && e.X >= _crossCloseButtonRectangle.X && e.X <= _crossCloseButtonRectangle.X + _crossCloseButtonRectangle.Width )
			isHandled = true;

		return isHandled;
	}

	public override bool ProcessMouseClick( RenderControlMouseEventArgs e )
	{
		if ( OpenPosition == null || OpenPosition.Volume == 0 )
			return false;
		if ( _chartPanel.TradingSettings.ShowPosition == SyveFen.ChartTradingSettings.TradingObjectVisibility.Hidden )
			return false;
		if ( _chartPanel.TradingSettings.ShowPosition == SyveFen.ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled )
			return false;
		// Runs the hit test with the release point, which also refreshes the hover flag checked
		// below.
		if ( !IsDoubleClickHandled( e ) )
			return false;
		if ( !IsPointInRect( _crossButtonRectangle, _mouseDownPoint ) )
			return false;

		// Only a left click closes the position, through the chart panel; the hover flag is
		// cleared so that the next frame draws the small cross.
		if ( _positionCrossHover && e.Button == RenderControlMouseButtons.Left )
		{
			this.LogInfo( "" + OpenPosition?.ToString() );
			_chartPanel.ClosePosition2( OpenPosition );
			_positionCrossHover = false;
			return true;
		}

		return false;
	}

	/// <summary>
	/// The hover flag is read before the hit test runs here, so the hand cursor reflects the
	/// previous hit test.
	/// </summary>
	public override StdCursor GetCursor( RenderControlMouseEventArgs e )
	{
		if ( OpenPosition == null || OpenPosition.Volume == 0 )
			return base.GetCursor( e );
		if ( _positionCrossHover )
			return StdCursor.Hand;
		if ( Selected && IsDoubleClickHandled( e ) )
			return StdCursor.SizeAll;

		return base.GetCursor( e );
	}

	public override bool ProcessMouseDown( RenderControlMouseEventArgs e )
	{
		_mouseDownPoint = e.Location;
		if ( OpenPosition == null || OpenPosition.Volume == 0 )
			return false;
		// The middle button is never claimed, so it falls through to other handlers.
		if ( e.Button == RenderControlMouseButtons.Middle )
			return false;

		// A left press on the group of a selected drawing is consumed. isCreating is set only
		// while a pressed key is being processed.
		if ( IsDoubleClickHandled( e ) && Selected && e.Button == RenderControlMouseButtons.Left )
		{
			if ( GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing() )
				isCreating = true;
			return true;
		}

		return base.ProcessMouseDown( e );
	}

	/// <inheritdoc/>
	public override bool ProcessMouseMove( RenderControlMouseEventArgs e )
	{
		// Each move refreshes the hover and detail flags through the hit test; returning true
		// claims the move while over the group.
		if ( OpenPosition == null || OpenPosition.Volume == 0 )
			return false;
		if ( IsDoubleClickHandled( e ) )
			return true;
		if ( _positionCrossHover )
			return true;

		return base.ProcessMouseMove( e );
	}

	/// <inheritdoc/>
	public override void OnChartAttached( ChartViewModel chart )
	{
		base.OnChartAttached( chart );

		// Only when Panel is null and the scale has changed is _lastPrice rescaled proportionally:
		// going from scale 2 to 4 turns 401 into 200.5.
		if ( Panel == null )
			if ( _lastScale != GetChartParameters().ChartScale )
			{
				var prop = _lastScale / ( double )GetChartParameters().ChartScale;
				_lastPrice = _lastPrice * prop;
				_lastScale = GetChartParameters().ChartScale;
			}
	}
	/// <inheritdoc/>
	public override void OnUpdated()
	{
		// The hover pen is rebuilt from the text color, so the cross is redrawn with the new
		// color.
		_textColor = _chartPanel.TradingSettings.PositionTextColors.To();
		_textPenHover = new RenderPen( _textColor );
		_positiveColor = _chartPanel.TradingSettings.PositionPositive.To();
		_negativeColor = _chartPanel.TradingSettings.PositionNegative.To();
		_colorBackground = _chartPanel.TradingSettings.PositionBackGround.To();
	}
	public override string ToString() => "Order Book Info";
	/// <summary>
	/// All four edges are inclusive: a rectangle at X 641 with width 14 accepts X values from 641
	/// to 655.
	/// </summary>
	protected bool IsPointInRect( Rectangle rectangle, Point location ) => location.Y >= rectangle.Y && location.Y <= rectangle.Y + rectangle.Height && location.X >= rectangle.X && !( location.X > rectangle.X + rectangle.Width );
	/// <summary>
	/// Builds the PnL box text according to the PnL mode. It returns an empty string for a null or
	/// flat position, for mode None, or when formatting throws.
	/// </summary>
	private string RenderPositionInfoText( Position? position )
	{
		try
		{
			if ( position == null || position.Volume == 0 )
				return "";
			var text = string.Empty;
			switch ( _chartPanel.TradingSettings.PnLMode )
			{
				case SyveFen.ChartTradingSettings.PnlType.Money:
					// The text is the PnL followed by "USD.", then on a second line "+" when the
					// PnL is non-negative and nothing otherwise.
					text = string.Format( CultureInfo.InvariantCulture, "{0} USD.\n{2}", position.UnrealizedPnL, position.GetCurrencyString(), position.UnrealizedPnL < 0 ? string.Empty : "+" );
					break;
				case SyveFen.ChartTradingSettings.PnlType.Ticks:
					// PnL is divided by |volume| × tick cost: a PnL of 50 with volume -2 and tick
					// cost 12.5 gives 2 ticks.
					text = string.Format( CultureInfo.InvariantCulture, "{0} Ticks", position.UnrealizedPnL / ( Math.Abs( position.Volume ) * position.Security.TickCost ) );
					break;
				case SyveFen.ChartTradingSettings.PnlType.Percent:
					// A zero balance falls back to showing the volume instead of a percentage.
					if ( position.Portfolio.Balance != 0 )
						text = string.Format( CultureInfo.InvariantCulture, "{0}%", position.UnrealizedPnL * 100 / position.Portfolio.Balance );
					else
						text = position.Volume.ToString( CultureInfo.InvariantCulture );
					break;
				case SyveFen.ChartTradingSettings.PnlType.None:
					text = "";
					break;
				// Any other mode shows the signed volume.
				default:
					text = position.Volume.ToString( CultureInfo.InvariantCulture );
					break;
			}

			return text;
		}
		catch ( Exception exception )
		{
			this.LogError( "Unable to render position info", exception );
		}

		return string.Empty;
	}
}
