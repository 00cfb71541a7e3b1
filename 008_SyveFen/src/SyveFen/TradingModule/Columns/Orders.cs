/*
 * Draws one side of a price ladder's own orders, one row per price, plus a header button, and
 * turns mouse input into order cancellation and price changes through Dombox. Draw runs for each
 * row and, besides painting, records the column's horizontal bounds and which row lies under the
 * last mouse position. The mouse handlers read that row's price and rectangle, so they act on
 * whatever Draw last saw. Moving orders is a two-step state: PrepareOrdersToMove captures this
 * side's orders at the hovered price and stores that price in _lastClickPrice, and TryToMoveOrders
 * sends them to the newly hovered price and resets. The two steps come from two left clicks, or
 * from mouse down and up when drag-and-drop mode is on.
 */
namespace SyveFen.TradingModule.Columns;

using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using OBVENO.DataFeedsCore;

using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Rendering.ControlButtons;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Localization;

using Color = System.Drawing.Color;
using Media = System.Windows.Media;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using FontStyle = System.Drawing.FontStyle;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using BRARIVIA.Controls.SmartDom;

/// <summary>
/// колонка ордерами
/// </summary>
public class Orders : BaseColumn
{
    /// <summary>
    /// Render font for the ✖ glyph on the header button; the ButtonFont setter receives it by
    /// reference.
    /// </summary>
    RenderFont _buttonTop = new("Arial", 8, FontStyle.Bold, GraphicsUnit.Point, 204);

    /// <summary>
    /// Orders captured when a move is armed; cleared whenever a move attempt finishes.
    /// </summary>
    private List<Order> _orderstoModify = new();

    private FontSetting _buttonFont;
    private Side _side;
    /// <summary>
    /// These brush fields are what drawing reads; each is a copy of the matching colour field,
    /// refreshed by that colour's setter, which SettingsChanged reruns.
    /// </summary>
    private Color _mouseOverButtonBrush;
    Color _limitOrderVolumeBrush;
    private Color _modifyBrush;
    private Color _buttonBrush;
    private bool _showbestPrice;
    private Rectangle _button;
    private Rectangle _cancelOrderRectangle;
    /// <summary>
    /// Last pointer position from MouseMove; Draw and DrawButton test it to find the hovered row
    /// and the hovered button.
    /// </summary>
    private Point _lastMousePosition;
    /// <summary>
    /// Price of the row whose orders are armed to move; 0 serves as "no move pending".
    /// </summary>
    private decimal _lastClickPrice;
    /// <summary>
    /// Price of the row under the pointer as found by the latest Draw; MouseMove resets it to 0
    /// when the pointer leaves the column horizontally, and TryToMoveOrders skips a target of 0.
    /// </summary>
    private decimal _cancelOrderPrice;
    private Color _selectionColor = Color.FromArgb(238, 232, 170);
    private Color _buysColor = Color.FromArgb(63, 111, 191);
    private Color _modifyColor = Color.Orange;
    /// <summary>
    /// Left and right pixel edges of the column from the latest Draw, used by MouseMove.
    /// </summary>
    private int _minX;
    private int _maxX;
    private Color _bestpricebrush = Color.DarkGray;
    private Color _bestPriceColor = Color.DarkGray;
    private bool _dragndropMode;
    private Color _buttonColor = Color.FromArgb(227,227,227);
    private Color _buttonfontColor = Color.Black;
    private Color _buttonTextBrush = Color.Black;

    /// <summary>
    /// Колонка отображения ордеров
    /// </summary>
    public Orders()
    {
        // Assigned through the property so that its setter builds the button render font.
        ButtonFont = new FontSetting("Arial", 8) {Bold = true};
    }

    /// <summary>
    /// Цвет кнопки
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Button), Order = 20)]
    public Media.Color ButtonColor
    {
        // To converts between the WPF colour shown in settings and the System.Drawing colour used
        // when rendering.
        get => _buttonColor.To();
        set
        {
            _buttonColor = value.To();
            _buttonBrush = _buttonColor;
            OnPropertyChanged(nameof(ButtonColor));
        }
    }


    /// <summary>
    /// Шрифт кнопки
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Font), GroupName = nameof(Strings.Button), Order = 30)]
    public FontSetting ButtonFont
    {
        get => _buttonFont;
        // _buttonTop is passed by reference both to SetFont and to the change handler, so either
        // can replace the font DrawButton uses.
        set => SetFont(ref _buttonFont, value, ref _buttonTop, (sender, e) => FontOnChanged(sender, e, ref _buttonTop), nameof(ButtonFont));
    }

    /// <summary>
    /// Цвет шрифта кнопки
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontColor), GroupName = nameof(Strings.Button), Order = 40)]
    public Media.Color ButtonFontColor
    {
        get => _buttonfontColor.To();
        set
        {
            _buttonfontColor = value.To();
            _buttonTextBrush = _buttonfontColor;
            OnPropertyChanged(nameof(ButtonFontColor));
        }
    }

    /// <summary>
    /// Цвет при наведении мыши
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MouseOver), GroupName = nameof(Strings.Button), Order = 130)]
    public Media.Color SelectionColor
    {
        get => _selectionColor.To();
        set
        {
            _selectionColor = value.To();
            _mouseOverButtonBrush = _selectionColor;
            OnPropertyChanged(nameof(SelectionColor));
        }
    }

    /// <summary>
    /// Цвет ордеров покупки
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AnyOrdersColor), GroupName = nameof(Strings.CommonSettings), Order = 150)]
    public Media.Color MediaBuysColor
    {
        get => _buysColor.To();
        set
        {
            _buysColor = value.To();
            _limitOrderVolumeBrush = _buysColor;
            OnPropertyChanged(nameof(MediaBuysColor));
        }
    }


    /// <summary>
    /// Цвет ордеров для изменения
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ModifyColor), GroupName = nameof(Strings.CommonSettings), Order = 150)]
    public Media.Color ModifyColor
    {
        get => _modifyColor.To();
        set
        {
            _modifyColor = value.To();
            _modifyBrush = _modifyColor;
            OnPropertyChanged(nameof(ModifyColor));
        }
    }

    /// <summary>
    /// Режим перемещения заявок по drag'n'drop
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DragnDropMode), GroupName = nameof(Strings.CommonSettings), Order = 160)]
    public bool DragnDropMode
    {
        get => _dragndropMode;
        set => _dragndropMode = value;
    }
    /// <summary>
    /// Режим отображения лучщей заявки
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Show), GroupName = nameof(Strings.BestPrice), Order = 10)]
    public bool BestPriceMode
    {
        get => _showbestPrice;
        set
        {
            _showbestPrice = value;
            OnPropertyChanged(nameof(BestPriceMode));
        }
    }


    /// <summary>
    /// Цвет лучших заявок
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.BestPrice), Order = 20)]
    public Media.Color BestPriceColor
    {
        get => _bestPriceColor.To();
        set
        {
            _bestPriceColor = value.To();
            _bestpricebrush = _bestPriceColor;
            OnPropertyChanged(nameof(BestPriceColor));
        }
    }

    /// <summary>
    /// Сторона колонки к которой она принадлежит
    /// </summary>
    [Browsable(false)]
    public Side Side
    {
        get => _side;
        set
        {
            _side = value;
            SetVisualName();
            OnPropertyChanged(nameof(Side));
        }
    }

    /// <summary>
    /// Отрисовка ордеров по цене
    /// </summary>
    public override void Draw(RenderContext g, decimal price, int x, int y, int width)
    {
        // The bounds are stored on every row draw and are the same for all rows, which lets
        // MouseMove tell when the pointer leaves the column.
        _minX = x;
        _maxX = x + width - 1;

        // Trimming one pixel from width and height leaves a gap to the next column and row.
        var rect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

        var brush = ColumnBrush;

        if (_showbestPrice)
        {
            
            // Best bid and ask are compared after multiplying by TickSize, so they are held in
            // ticks; e.g. a best bid of 4000 with a tick of 0.25 highlights the 1000 row.
            if (Side == Side.Bid && price == Dombox.BestBid.price * Dombox.TickSize)
            {
                brush = _bestpricebrush;
            }
            else if (Side == Side.Offer && price == Dombox.BestAsk.price * Dombox.TickSize)
            {
                brush = _bestpricebrush;
            }
        }

        // Hover is resolved while drawing: the row holding the last pointer position becomes the
        // target for cancelling and moving.
        if (rect.IsPointInRectangle(_lastMousePosition))
        {
            _cancelOrderPrice = price;
            _cancelOrderRectangle = rect;

            // While a move is armed, the hovered row previews the destination in the modify
            // colour.
            if (_lastClickPrice != 0)
            {
                brush = _modifyBrush;
            }
        }

        // Buy volume on the bid side is added and sell volume on the offer side is subtracted, so
        // offer rows show a negative total; e.g. sells of 5 and 3 give -8Δ.
        var sum = 0M;
        var text = string.Empty;

        foreach (var order in Dombox.GetOrdersBytPrice(price))
        {
            

            if (Side == Side.Bid && order.Direction == OrderDirections.Buy)
            {
                sum += order.Unfilled;

                // The suffix follows only the last matching order, so a limit buy of 2 followed by
                // a non-limit buy of 4 shows 6/Δ.
                if (order.Type == OrderTypes.Limit)
                {
                    brush = _limitOrderVolumeBrush;
                    
                    text = sum.ToString()+ "\u0394";
                }
                else
                {
                    brush = _limitOrderVolumeBrush;
                    text = sum.ToString() + "/\u0394";
                }
            }

            if (Side == Side.Offer && order.Direction == OrderDirections.Sell)
            {
                sum -= order.Unfilled;

                if (order.Type == OrderTypes.Limit)
                {
                    text = sum.ToString()+"\u0394"; 
                    brush = _limitOrderVolumeBrush;
                }
                else
                {
                    text = sum.ToString()+ "/\u0394"; 
                    brush = _limitOrderVolumeBrush;
                }
            }
        }
         


        // OCO orders override the text and colour of plain orders at the same price and add their
        // volume to sum with the same sign as plain orders on their side.
        foreach (var order in Dombox.GetOcoOrdersByPrice(price))
        {
            

            if (Side == Side.Bid && order.Direction == OrderDirections.Buy)
            {
                sum += order.Unfilled;
                brush = _modifyBrush;
                text = "OCO";
                
            }

            if (Side == Side.Offer && order.Direction == OrderDirections.Sell)
            {
                sum -= order.Unfilled;
                brush = _modifyBrush;
                text = "OCO";
                
            }
        }

        // The source row of an armed move keeps the modify colour, overriding the OCO, volume and
        // best-price colours.
        if (price == _lastClickPrice)
        {
            brush = _modifyBrush;
        }
        
        

        // The background is filled on every row, even one with no orders.
        g.FillRectangle(brush, rect);

        // Text is drawn only for a non-zero total, so a row holding only opposite-side orders
        // stays blank.
        if (sum != 0)
        {
            g.DrawString(text, RenderFont, TextBrush, rect, ColorHelper.StringCenterFormat);
        }
    }

    /// <summary>
    /// Отрисовка кнопки
    /// </summary>
    public override void DrawButton(RenderContext g, int x, int y, int height, int width)
    {
        // Stored so that MouseClick tests hits against the button as it was last drawn.
        _button = new Rectangle(x, y, width - 1, height);

        var brush = _buttonBrush;
        if (_button.IsPointInRectangle(_lastMousePosition))
        {
            brush = _mouseOverButtonBrush;
        }
        
        g.FillRectangle(brush, _button);
        g.DrawString("✖", _buttonTop, _buttonTextBrush, _button, ColorHelper.StringCenterFormat);
       
        
    }

    /// <summary>
    /// Настройки измненены
    /// </summary>
    public override void SettingsChanged()
    {
        // Each property is assigned to itself to rerun its setter, which copies the colour into
        // its brush field and raises a change notification.
        ButtonFont = ButtonFont;

        HeaderColor = HeaderColor;
        HeaderFontColor = HeaderFontColor;

        ButtonColor = ButtonColor;

        FontColor = FontColor;

        ColumnColor = ColumnColor;
        MediaBuysColor = MediaBuysColor;
        SelectionColor = SelectionColor;
        ModifyColor = ModifyColor;
    }

    /// <summary>
    /// Движение мыши по колонке
    /// </summary>
    public override void MouseMove(Point point)
    {
        _lastMousePosition = point;

        // Leaving the column sideways clears the hovered price, so a pending click move completed
        // outside the column is dropped instead of sent.
        if (point.X < _minX || point.X > _maxX)
            _cancelOrderPrice = 0;
    }

    /// <summary>
    /// Клик по колонке
    /// </summary>
    public override void MouseClick(Point point, RenderControlMouseEventArgs mouseButtonEventArgs)
    {
        // A right click cancels this side's plain orders at the hovered row; the event is marked
        // handled only when there was something to cancel.
        if (mouseButtonEventArgs.ChangedButton == RenderControlMouseButtons.Right && _cancelOrderRectangle.IsPointInRectangle(point))
        {
            var orders = GetOrders();

            if (orders.Count != 0)
            {
                Dombox.CancelOrders(orders);
                mouseButtonEventArgs.Handled = true;
            }
        }

        if (mouseButtonEventArgs.ChangedButton == RenderControlMouseButtons.Left)
        {
            // The header button cancels every order on this column's side.
            if (_button.IsPointInRectangle(point))
            {
                
                switch (Side)
                {
                    case Side.Bid:
                        Dombox.CancelBids();
                        break;
                    case Side.Offer:
                        Dombox.CancelAsks();
                        break;
                }
            }
            else if (!DragnDropMode)
            {
                if (_lastClickPrice == 0)
                    PrepareOrdersToMove();
                else
                    TryToMoveOrders();
            }
        }
    }

    /// <summary>
    /// Нажатие кнопки в случае, если включен режим перемещения заявок по drag'n'drop
    /// </summary>
    public override void MouseDown(Point point)
    {
        // Without drag-and-drop the base handling applies, and moves come from clicks instead.
        if (!_dragndropMode)
        {
            base.MouseDown(point);
            return;
        }
        // The press arms a move only if it lands on the row that was hovered at the last draw.
        if (_cancelOrderRectangle.IsPointInRectangle(point))
            PrepareOrdersToMove();
    }

    /// <summary>
    /// Отпускание кнопки в случае, если включен режим перемещения заявок по drag'n'drop
    /// </summary>
    public override void MouseUp(Point point)
    {
        if (!_dragndropMode)
        {
            base.MouseUp(point);
            return;
        }
        // Releasing over the hovered row completes the move to that row; releasing anywhere else
        // leaves the move armed.
        if (_cancelOrderRectangle.IsPointInRectangle(point))
            TryToMoveOrders();
    }

    /// <summary>
    /// Подготовка перемещения ордеров
    /// </summary>
    private void PrepareOrdersToMove()
    {
        // The list is replaced even when empty, but _lastClickPrice changes only when there is
        // something to move, so pressing on an empty row arms nothing.
        _orderstoModify = GetOrders();

        if (_orderstoModify.Count != 0)
            _lastClickPrice = _cancelOrderPrice;
    }

    /// <summary>
    /// Попытка перещения ордеров
    /// </summary>
    private void TryToMoveOrders()
    {
        // Orders are sent only to a different, non-zero price; releasing on the same price or
        // after the hover price was cleared just ends the move, because the state below is reset
        // in every case.
        if (_lastClickPrice != _cancelOrderPrice && _orderstoModify.Count != 0)
        {
            if (_cancelOrderPrice != 0)
                Dombox.ModifyOrders(_orderstoModify, _cancelOrderPrice);
        }

        _orderstoModify.Clear();
        _lastClickPrice = 0;
    }

    /// <summary>
    /// Получить ордера в текущем ценовом уровне
    /// </summary>
    private List<Order> GetOrders() => Dombox.GetOrdersBytPrice(_cancelOrderPrice).Where(t =>
        (Side == Side.Bid && t.Direction == OrderDirections.Buy) ||
        (Side == Side.Offer && t.Direction == OrderDirections.Sell)).ToList();

    /// <summary>
    /// The column's display name depends on its side.
    /// </summary>
    public override string ToString() => Side == Side.Bid ? Strings.MyBuyOrders : Strings.MySellOrders;
}
