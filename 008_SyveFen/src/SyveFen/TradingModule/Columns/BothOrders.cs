/*
 * Draws a price-ladder column showing the user's working orders at each price, and lets the mouse
 * cancel or move them. Draw runs for each row and remembers the row under the last pointer
 * position in _cancelOrderPrice and _cancelOrderRectangle. The mouse handlers then act on that row
 * through Dombox. A move takes two steps: PrepareOrdersToMove picks up the orders at the hovered
 * price, and TryToMoveOrders sends them to a later hovered price. These steps run on two left
 * clicks, or on mouse down and up in drag mode.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using Point = System.Windows.Point;

namespace SyveFen.TradingModule.Columns;

public class BothOrders : BaseColumn
{
	/// <summary>
	/// Render font for the header button text; ButtonFont's setter passes it by reference so font
	/// changes reach it.
	/// </summary>
	private BRARIVIA.Rendering.Tools.RenderFont _buttonTop = new("Segoe UI", 8f, FontStyle.Bold, GraphicsUnit.Point, 204);

	private BRARIVIA.Rendering.Settings.FontSetting _buttonFont;

	private Color _buysColor = Color.FromArgb(63, 111, 191);

	private Color _sellsColor = Color.Maroon;

	/// <summary>
	/// Brush fields with no initializer are only assigned by the property setters, so they keep
	/// Color's default until SettingsChanged runs each setter.
	/// </summary>
	private Color _modifyBrush;

	private Color _modifyColor = Color.Orange;

	private Color _selectionColor = Color.FromArgb(238, 232, 170);

	private Color _buttonBrush;

	private Color _mouseOverButtonBrush;

	private Color _buttonColor = Color.FromArgb(227, 227, 227);

	private Color _buttonfontColor = Color.Black;

	private Color _buyOrderVolumeBrush;

	private Color _sellOrderVolumeBrush;

	private Color _buttonTextBrush = Color.Black;

	private Rectangle _cancelOrderRectangle;

	private Rectangle _button;

	/// <summary>
	/// Last pointer position from MouseMove; Draw and DrawButton test it to find the hovered row
	/// and button.
	/// </summary>
	private Point _lastMousePosition;

	/// <summary>
	/// Horizontal span of the column, refreshed by every Draw call so MouseMove can tell when the
	/// pointer leaves the column.
	/// </summary>
	private int _minX;

	private int _maxX;

	/// <summary>
	/// Price whose orders were picked up for a move; 0 means no move is pending.
	/// </summary>
	private decimal _lastClickPrice;

	/// <summary>
	/// Price of the row under the pointer, set in Draw and reset to 0 by MouseMove once the pointer
	/// is outside the column.
	/// </summary>
	private decimal _cancelOrderPrice;

	/// <summary>
	/// Orders captured at _lastClickPrice, waiting to be sent to a new price by TryToMoveOrders.
	/// </summary>
	private List<OBVENO.DataFeedsCore.Order> _orderstoModify = new();

	private bool _dragnDropMode;

	public BothOrders()
	{
		ButtonFont = new BRARIVIA.Rendering.Settings.FontSetting("Segoe UI", 8u)
		{
			Bold = true
		};
	}

	/// <summary>
	/// Background color
	/// </summary>
	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Color", GroupName = "Button", Order = 20)]
	public System.Windows.Media.Color ButtonColor
	{
		get
		{
			return _buttonColor.To();
		}
		set
		{
			_buttonColor = value.To();
			_buttonBrush = _buttonColor;
			OnPropertyChanged("ButtonColor");
		}
	}

	/// <summary>
	/// Font
	/// </summary>
	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "Font", GroupName = "Button", Order = 30)]
	public BRARIVIA.Rendering.Settings.FontSetting ButtonFont
	{
		get
		{
			return _buttonFont;
		}
		set
		{
			// The handler passes _buttonTop by reference, so a change inside the font setting
			// updates the button's render font.
			SetFont(ref _buttonFont, value, ref _buttonTop, delegate(object sender, PropertyChangedEventArgs e)
			{
				FontOnChanged(sender, e, ref _buttonTop);
			}, "ButtonFont");
		}
	}

	/// <summary>
	/// Font color
	/// </summary>
	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "FontColor", GroupName = "Button", Order = 40)]
	public System.Windows.Media.Color ButtonFontColor
	{
		get
		{
			return _buttonfontColor.To();
		}
		set
		{
			_buttonfontColor = value.To();
			_buttonTextBrush = _buttonfontColor;
			OnPropertyChanged("ButtonFontColor");
		}
	}

	/// <summary>
	/// SelectionColor color
	/// </summary>
	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "MouseOver", GroupName = "Button", Order = 130)]
	public System.Windows.Media.Color SelectionColor
	{
		get
		{
			return _selectionColor.To();
		}
		set
		{
			_selectionColor = value.To();
			_mouseOverButtonBrush = _selectionColor;
			OnPropertyChanged("SelectionColor");
		}
	}

	/// <summary>
	/// Buys Volume color
	/// </summary>
	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "BuyOrders", GroupName = "CommonSettings", Order = 150)]
	public System.Windows.Media.Color MediaBuysColor
	{
		get
		{
			return _buysColor.To();
		}
		set
		{
			_buysColor = value.To();
			_buyOrderVolumeBrush = _buysColor;
			OnPropertyChanged("BuysColor");
		}
	}

	/// <summary>
	/// Sells Volume color
	/// </summary>
	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "SellOrders", GroupName = "CommonSettings", Order = 160)]
	public System.Windows.Media.Color MediaSellsColor
	{
		get
		{
			return _sellsColor.To();
		}
		set
		{
			_sellsColor = value.To();
			_sellOrderVolumeBrush = _sellsColor;
			OnPropertyChanged("SellsColor");
		}
	}

	/// <summary>
	/// Modify Volume color
	/// </summary>
	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "ModifyColor", GroupName = "CommonSettings", Order = 170)]
	public System.Windows.Media.Color ModifyColor
	{
		get
		{
			return _modifyColor.To();
		}
		set
		{
			_modifyColor = value.To();
			_modifyBrush = _modifyColor;
			OnPropertyChanged("ModifyColor");
		}
	}

	[Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = "DragnDropMode", GroupName = "CommonSettings", Order = 180)]
	public bool DragnDropMode
	{
		get
		{
			return _dragnDropMode;
		}
		set
		{
			_dragnDropMode = value;
		}
	}

	/// <summary>
	/// Paints one price row: a fill color chosen by order side and move state, plus a label built
	/// from the unfilled volume at that price.
	/// </summary>
	public override void Draw(BRARIVIA.Rendering.Context.RenderContext g, decimal price, int x, int y, int width)
	{
		_minX = x;
		_maxX = x + width - 1;
		Rectangle rectangle = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);
		Color color = ColumnBrush;
		// Hover is found during drawing, so the hovered price only becomes current after a
		// repaint.
		if (rectangle.IsPointInRectangle(_lastMousePosition))
		{
			_cancelOrderPrice = price;
			_cancelOrderRectangle = rectangle;
			if (_lastClickPrice != 0m)
			{
				color = _modifyBrush;
			}
		}
		string buyLabel = string.Empty;
		decimal buyVolume = 0m;
		string sellLabel = string.Empty;
		decimal sellVolume = 0m;
		// Each label is rebuilt with the running total, so its suffix comes from the last order.
		// Two buy limits of 2 and 3 give "5L".
		foreach (OBVENO.DataFeedsCore.Order order in Dombox.GetOrdersBytPrice(price))
		{
			if (order.Direction == OBVENO.DataFeedsCore.OrderDirections.Buy)
			{
				buyVolume += order.Unfilled;
				if (order.Type == OBVENO.DataFeedsCore.OrderTypes.Limit)
				{
					color = _buyOrderVolumeBrush;
					buyLabel = buyVolume + "L";
				}
				else
				{
					color = _buyOrderVolumeBrush;
					buyLabel = buyVolume + "S";
				}
			}
			if (order.Direction == OBVENO.DataFeedsCore.OrderDirections.Sell)
			{
				// Sell volume is summed as a negative number, so one sell limit of 4 shows "-4L".
				sellVolume -= order.Unfilled;
				if (order.Type == OBVENO.DataFeedsCore.OrderTypes.Limit)
				{
					sellLabel = $"{sellVolume}L";
					color = _sellOrderVolumeBrush;
				}
				else
				{
					sellLabel = $"{sellVolume}S";
					color = _sellOrderVolumeBrush;
				}
			}
		}
		// Any OCO order at this price replaces the buy label with "O" and uses the modify color.
		foreach (OBVENO.DataFeedsCore.Order ocoOrder in Dombox.GetOcoOrdersByPrice(price))
		{
			buyVolume += ocoOrder.Unfilled;
			color = _modifyBrush;
			buyLabel = "O";
		}
		// Keeps the row the orders were picked up from highlighted until the move ends.
		if (price == _lastClickPrice)
		{
			color = _modifyBrush;
		}
		g.FillRectangle(color, rectangle);
		string label = string.Empty;
		if (buyLabel != string.Empty)
		{
			label = buyLabel;
		}
		if (sellLabel != string.Empty)
		{
			// When both sides have orders they are joined, for example "5L/-4L".
			label = ((!(label != string.Empty)) ? sellLabel : (label + "/" + sellLabel));
		}
		if (label != string.Empty)
		{
			g.DrawString(label, RenderFont, TextBrush, rectangle, ColorHelper.StringCenterFormat);
		}
	}

	public override void DrawButton(BRARIVIA.Rendering.Context.RenderContext g, int x, int y, int height, int width)
	{
		_button = new Rectangle(x, y, width - 1, height);
		Color color = _buttonBrush;
		if (_button.IsPointInRectangle(_lastMousePosition))
		{
			color = _mouseOverButtonBrush;
		}
		g.FillRectangle(color, _button);
		g.DrawString("Cl", _buttonTop, _buttonTextBrush, _button, ColorHelper.StringCenterFormat);
	}

	/// <summary>
	/// Sets each property to its own value so every setter runs again and rebuilds its brush field
	/// from the stored color.
	/// </summary>
	public override void SettingsChanged()
	{
		ButtonFont = ButtonFont;
		HeaderColor = HeaderColor;
		HeaderFontColor = HeaderFontColor;
		ButtonColor = ButtonColor;
		FontColor = FontColor;
		ColumnColor = ColumnColor;
		MediaBuysColor = MediaBuysColor;
		SelectionColor = SelectionColor;
		ModifyColor = ModifyColor;
		MediaSellsColor = MediaSellsColor;
	}

	public override void MouseMove(Point e)
	{
		_lastMousePosition = e;
		// Leaving the column clears the hovered price, so a pending move cannot land on a stale
		// row.
		if (e.X < _minX || e.X > _maxX)
		{
			_cancelOrderPrice = 0m;
		}
	}

	public override void MouseClick(Point e, BRARIVIA.Rendering.Control.RenderControlMouseEventArgs arg)
	{
		// A right click cancels only the orders at the hovered row, and it marks the event handled
		// only when there were orders to cancel.
		if (arg.ChangedButton == BRARIVIA.Rendering.Context.MouseButton.Right && _cancelOrderRectangle.IsPointInRectangle(e))
		{
			List<OBVENO.DataFeedsCore.Order> orders = GetOrders();
			if (orders.Count != 0)
			{
				Dombox.CancelOrders(orders);
				arg.Handled = true;
			}
		}
		if (arg.ChangedButton == BRARIVIA.Rendering.Context.MouseButton.Left)
		{
			if (_button.IsPointInRectangle(e))
			{
				Dombox.CancelAll();
			}
			else
			{
				// In drag mode, MouseDown and MouseUp perform the move instead of clicks.
				if (DragnDropMode)
				{
					return;
				}
				// The first click picks up orders; the next click either moves them or drops the
				// pending move.
				if (_lastClickPrice == 0m)
				{
					PrepareOrdersToMove();
				}
				else
				{
					TryToMoveOrders();
				}
			}
		}
	}

	/// <summary>
	/// In drag mode, pressing on a row picks up its orders.
	/// </summary>
	public override void MouseDown(Point e)
	{
		if (!DragnDropMode)
		{
			base.MouseDown(e);
		}
		else if (_cancelOrderRectangle.IsPointInRectangle(e))
		{
			PrepareOrdersToMove();
		}
	}

	public override void MouseUp(Point e)
	{
		if (!DragnDropMode)
		{
			base.MouseDown(e);
		}
		else if (_cancelOrderRectangle.IsPointInRectangle(e))
		{
			TryToMoveOrders();
		}
	}

	public override string ToString()
	{
		return BRARIVIA.Localization.Strings.MyOrders;
	}

	private void PrepareOrdersToMove()
	{
		_orderstoModify = GetOrders();
		if (_orderstoModify.Count != 0)
		{
			_lastClickPrice = _cancelOrderPrice;
		}
	}

	private void TryToMoveOrders()
	{
		// Moves only to a different, nonzero price, and only when orders were captured.
		if (_lastClickPrice != _cancelOrderPrice && _orderstoModify.Count != 0 && _cancelOrderPrice != 0m)
		{
			Dombox.ModifyOrders(_orderstoModify, _cancelOrderPrice);
		}
		// The pending state is cleared whether or not a move was sent, so a click on the same row
		// cancels the pickup.
		_orderstoModify.Clear();
		_lastClickPrice = 0m;
	}

	private List<OBVENO.DataFeedsCore.Order> GetOrders()
	{
		// Takes a snapshot as a list, so the captured set no longer changes as Dombox updates.
		return Dombox.GetOrdersBytPrice(_cancelOrderPrice).ToList();
	}
}
