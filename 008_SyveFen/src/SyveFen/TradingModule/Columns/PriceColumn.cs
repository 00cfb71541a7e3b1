/*
 * Renders the price column of a price ladder. Each row is filled in layers: the base or
 * current-day fill, then best bid or ask, then last trade, then the position's average price. Rows
 * are outlined to bracket the span between the average price and the last trade. Each row is
 * labelled with its price and, optionally, the last trade volume. The header button shows
 * unrealized PnL in the mode held in PnlType, and clicking it cycles that mode by hit-testing the
 * rectangle stored by the last DrawButton call. Colour properties copy each setting into a paired
 * brush field that drawing reads, and SettingsChanged reassigns properties to themselves so their
 * setters refill those fields.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using static System.Math;

namespace SyveFen.TradingModule.Columns
{
    public class PriceColumn : BaseColumn
    {
        /// <summary>
        /// Settings-facing font for the button; the ButtonFont setter keeps its rendering
        /// counterpart _buttonTop in step with it.
        /// </summary>
        private FontSetting _buttonFont;
        /// <summary>
        /// Font actually used to draw the PnL button text; it is replaced through the change
        /// callback that the ButtonFont setter passes to SetFont.
        /// </summary>
        private RenderFont _buttonTop = new("Arial", 8F, FontStyle.Regular, GraphicsUnit.Point,204);
        /// <summary>
        /// Colour fields hold the chosen setting, while most drawing reads the matching brush
        /// field, which is only filled when the corresponding property setter runs.
        /// </summary>
        private Color _currentPriceBackColor = Color.Yellow;
        private Color _avgPriceColor= Color.FromArgb(222, 184, 135);
        private Color _buttonColor = Color.Black;
        private Color _positivePnL = Color.Lime;
        private Color _negativePnL = Color.Red;
        private Color _currentDayColor = Color.Gray;
        /// <summary>
        /// Unlike the other brush fields this one starts filled, so the current-day fill works
        /// before CurrentDayBackGround is ever assigned.
        /// </summary>
        private Color _currentDayBrush = Color.Gray;
        /// <summary>
        /// The best bid and ask colours have no separate brush field; Draw fills with these fields
        /// directly.
        /// </summary>
        private Color _bestBidColor = Color.LightCoral;
        private Color _bestAskColor = Color.LightGreen;

        #region Fields

        /// <summary>
        /// These stay default(Color), with alpha 0, until their property setter runs, so
        /// alpha-checked fills are skipped until then; SettingsChanged reassigns the properties to
        /// fill them.
        /// </summary>
        private Color _avgPriceBrush;
        private Color _currentPriceBrush;
        private Color _buttonBrush;
        private Color _positivePnlBrush;
        private Color _negativePnlBrush;
        private bool _showCurrentDay;
        /// <summary>
        /// Button bounds from the last DrawButton call; MouseClick and MouseDoubleClick hit-test
        /// against it, so it is an empty rectangle until the button has been drawn once.
        /// </summary>
        private Rectangle _changePnLRectangle;
        private bool _showLastTrade;
        private bool _highlightBestBidAsk;
        private PnlType _pnLType;

        #endregion

        #region Properties
        /// <summary>
        /// Hidden from the property grid; it is changed by clicking the button and read by
        /// DrawButton to choose how PnL is written.
        /// </summary>
        [Browsable(false)]
        public PnlType PnlType { get => _pnLType; set => _pnLType = value; }
        
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowCurrentDay), GroupName = "CurrentDay", Order = 200)]
        public bool ShowCurrentDay
        {
            get => _showCurrentDay;
            set
            {
                _showCurrentDay = value;
                OnPropertyChanged(nameof(ShowCurrentDay));
            }
        }
        
        /// <summary>
        /// Also copies the colour into _currentDayBrush, which Draw uses for rows inside the day's
        /// high/low range.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CurrentDayBackGround), GroupName = "CurrentDay", Order = 210)]
        public System.Windows.Media.Color CurrentDayBackGround
        {
            get => _currentDayColor.To();
            set
            {
                _currentDayColor = value.To();
                _currentDayBrush = _currentDayColor;
                OnPropertyChanged(nameof(CurrentDayBackGround));
            }
        }
        
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowLastTrade), GroupName = "LastTrade", Order = 300)]
        public bool ShowLastTrade
        {
            get => _showLastTrade;
            set
            {
                _showLastTrade = value;
                OnPropertyChanged(nameof(ShowLastTrade));
            }
        }
        /// <summary>
        /// Fill for the row whose price equals the last trade price; copied into
        /// _currentPriceBrush, which Draw reads.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LastTradeColor), GroupName = "LastTrade", Order = 310)]
        public System.Windows.Media.Color CurrentPriceBackColor
        {
            get => _currentPriceBackColor.To();
            set
            {
                _currentPriceBackColor = value.To();
                _currentPriceBrush = _currentPriceBackColor;
                OnPropertyChanged(nameof(CurrentPriceBackColor));
            }
        }

        /// <summary>
        /// Fill for the row at the position's average price; a fully transparent colour also
        /// suppresses the "(gross)" suffix, since that depends on this fill being drawn.
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AvgpriceColor), GroupName = "Price", Order = 400)]
        public System.Windows.Media.Color AvgPriceColor
        {
            get => _avgPriceColor.To();
            set
            {
                _avgPriceColor = value.To();
                _avgPriceBrush = _avgPriceColor;
                OnPropertyChanged(nameof(AvgPriceColor));
            }
        }

        /// <summary>
        /// Background of the PnL button; DrawButton fills with _buttonBrush without checking its
        /// alpha.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BackGround), GroupName = "PnLSection", Order = 500)]
        public System.Windows.Media.Color ButtonColor
        {
            get => _buttonColor.To();
            set
            {
                _buttonColor = value.To();
                _buttonBrush = _buttonColor;
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        /// <summary>
        /// Serves both as the PnL text colour when PnL is above zero and as the outline pen colour
        /// in Draw when PnL is zero or above.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PositivePnl), GroupName = "PnLSection", Order = 510)]
        public System.Windows.Media.Color PositivePnl
        {
            get => _positivePnL.To();
            set
            {
                _positivePnL = value.To();
                _positivePnlBrush = _positivePnL;
                OnPropertyChanged(nameof(PositivePnl));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NegativePnl), GroupName = "PnLSection", Order = 520)]
        public System.Windows.Media.Color NegativePnl
        {
            get => _negativePnL.To();
            set
            {
                _negativePnL = value.To();
                _negativePnlBrush = _negativePnL;
                OnPropertyChanged(nameof(NegativePnl));
            }
        }

        /// <summary>
        /// The change handler passed to SetFont calls FontOnChanged with _buttonTop by reference,
        /// so later font edits rebuild the drawing font.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Font), GroupName = "PnLSection", Order = 530)]
        public FontSetting ButtonFont
        {
            get => _buttonFont;
            set => SetFont(ref _buttonFont, value, ref _buttonTop,
                (sender, e) => FontOnChanged(sender, e, ref _buttonTop), nameof(ButtonFont));
        }

        /// <summary>
        /// When on, Draw fills the best ask or best bid row before the last-trade and average-price
        /// fills, which can paint over it.
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Show), GroupName = "BestPrice", Order = 600)]
        public bool HighlightBestBidAsk
        {
            get => _highlightBestBidAsk;
            set
            {
                _highlightBestBidAsk = value;
                OnPropertyChanged(nameof(HighlightBestBidAsk));
            }
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestAskBackGround), GroupName = "BestPrice", Order = 610)]
        public System.Windows.Media.Color BestAskColor
        {
            get => _bestAskColor.To();
            set
            {
                _bestAskColor = value.To();
                OnPropertyChanged(nameof(BestAskColor));
            }
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestBidBackGround), GroupName = "BestPrice", Order = 620)]
        public System.Windows.Media.Color BestBidColor
        {
            get => _bestBidColor.To();
            set
            {
                _bestBidColor = value.To();
                OnPropertyChanged(nameof(BestBidColor));
            }
        }

        #endregion

        /// <summary>
        /// Assigned through the property rather than the field, so the setter wires up _buttonTop.
        /// </summary>
        public PriceColumn()
        {
            ButtonFont = new FontSetting("Arial", 8) { Bold = true };
        }

        /// <summary>
        /// Later fills paint over earlier ones; the outline and the centred text come last. Each
        /// row's price is compared for exact equality with values derived from Dombox, so only rows
        /// at exactly those prices are marked.
        /// </summary>
        public override void Draw(BRARIVIA.Rendering.Context.RenderContext g, decimal price, int x, int y, int width)
        {
            var rectangle = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

            // Выведется строка под текущим днем, с рыночными ценами максимума и минимума дня
            if (_showCurrentDay)
            {
                // The range is inclusive: with high 105 and low 100, rows 100 through 105 get the
                // current-day fill and all other rows fall back to ColumnBrush.
                if (price <= Dombox.HighOfDay && price >= Dombox.LowOfDay)
                {
                    // Alpha 0 means a fully transparent colour, so the fill call is skipped.
                    if (_currentDayBrush.A != 0)
                        g.FillRectangle(_currentDayBrush, rectangle);
                }
                else
                {

                    if (ColumnBrush.A != 0)
                        g.FillRectangle(ColumnBrush, rectangle);
                }
            }
            else
            {
                if (ColumnBrush.A != 0)
                    g.FillRectangle(ColumnBrush, rectangle);
            }

            var priceString = Dombox.GetPriceString(price);
            string lastTradeVolumeText = string.Empty;
            var avgPriceHighlighted = false;
            // A row priced at zero gets no best-price, last-trade or position marks, only the base
            // fill and its text.
            if (price != decimal.Zero)
            {
                //Подсвечиваем лучшую цену продажи и лучшую цену покупки 
                if (HighlightBestBidAsk)
                {
                    // BestAsk.price is multiplied by TickSize to compare in price units, e.g. 4250
                    // × 0.25 = 1062.50 matches the 1062.50 row; if a row matched both ask and bid,
                    // only the ask fill would be drawn.
                    if (price == Dombox.BestAsk.price * Dombox.TickSize)
                    {
                        if (_bestAskColor.A != 0)
                            g.FillRectangle(_bestAskColor, rectangle);
                    }
                    else if (price == Dombox.BestBid.price * Dombox.TickSize)
                    {
                        if (_bestBidColor.A != 0)
                            g.FillRectangle(_bestBidColor, rectangle);
                    }
                }

                // The last trade is scaled the same way; this value is also used below to decide
                // which way the position outline opens.
                var priceLastTrade = Dombox.LastTrade.Price * Dombox.TickSize;
                var isLastTradeRow = price == priceLastTrade;
                if (isLastTradeRow)
                {
                    if (_currentPriceBrush.A != 0)
                        g.FillRectangle(_currentPriceBrush, rectangle);
                    // The volume is formatted with InvariantCulture and wrapped in parentheses;
                    // the text stays empty when ShowLastTrade is off.
                    if (_showLastTrade)
                        lastTradeVolumeText = "(" + Dombox.LastTrade.Volume.ToString(CultureInfo.InvariantCulture) + ")";
                }

                if (Dombox.CurrentPosition.Volume != decimal.Zero)
                {
                    // The outline colour follows the sign of PnL, with zero counting as positive.
                    var priceAvgPriceGood = Dombox.CurrentPosition.UnrealizedPnL >= decimal.Zero ? _positivePnlBrush : _negativePnlBrush;
                    var pen = new RenderPen(priceAvgPriceGood, 2f);
                    var priceAvgPrice = Dombox.ShrinkPrice(Dombox.CurrentPosition.AveragePrice);

                    // Together the three branches frame the span from the average price to the
                    // last trade. For example, average 100 and last 103 gives row 100 bottom and
                    // sides, rows 101 and 102 sides only, and row 103 top and sides.
                    if (price == priceAvgPrice)
                    {
                        if (_avgPriceBrush.A != 0)
                        {
                            // Set only when the fill is actually drawn, so the "(gross)" suffix
                            // needs a visible average-price colour.
                            avgPriceHighlighted = true;
                            g.FillRectangle(_avgPriceBrush, rectangle);
                        }

                        // If the average price equals the last trade, this branch takes the row
                        // and draws top and sides only.
                        DrawCellBorder(g, rectangle, (price >= priceLastTrade) ? bv.Upper : bv.Lower, pen);
                    }
                    else if (isLastTradeRow)
                        DrawCellBorder(g, rectangle, (priceAvgPrice < priceLastTrade) ? bv.Upper : bv.Lower, pen);
                    else if (price > Min(priceAvgPrice, priceLastTrade) && price < Max(priceAvgPrice, priceLastTrade))
                        DrawCellBorder(g, rectangle, bv.Sides, pen);
                }
            }

            // After a buy last trade the volume goes before the price, otherwise after it; with
            // empty volume text both orders give the bare price.
            var text = Dombox.LastTrade.Direction == TradeDirection.Buy ? lastTradeVolumeText + priceString : priceString + lastTradeVolumeText;
            if (avgPriceHighlighted && Dombox.CurrentPosition.AveragePriceValueType == PositionAveragePriceValueTypes.Gross)
                text += "(gross)";

            // Uses the column's own font and text brush, not the button font.
            g.DrawString(text, RenderFont, TextBrush, rectangle, ColorHelper.StringCenterFormat);
        }

        /// <summary>
        /// Stores the button rectangle for mouse hit-testing, then writes unrealized PnL in the
        /// current PnlType mode, coloured by its sign; zero PnL keeps ColumnBrush as the text
        /// colour.
        /// </summary>
        public override void DrawButton(BRARIVIA.Rendering.Context.RenderContext g, int x, int y, int height, int width)
        {
            _changePnLRectangle = new Rectangle(x, y, width - 1, height);
            var unrealisedPnl="ZZZ";
            Color columnBrush = ColumnBrush;
            // рисовать pnl только если есть позиция
            if (Dombox.CurrentPosition.Volume != decimal.Zero)
            {
                // рисуем pnl в портфеле, в валюте
                if (PnlType == PnlType.Money)
                {
                    // Money mode formats with the current culture and prefixes a literal dollar
                    // sign.
                    decimal money = Dombox.CurrentPosition.UnrealizedPnL;
                    unrealisedPnl = "$" + money.ToString("F2");
                }

                // рисуем pnl в тиках
                if (PnlType == PnlType.Ticks)
                {
                    // PnL is divided by position size times tick cost: PnL 150 on volume −3 with
                    // tick cost 12.5 gives 150 / 37.5 = 4.00 ticks, and Abs leaves the sign to
                    // come from PnL alone.
                    decimal ticks = Dombox.CurrentPosition.UnrealizedPnL / (Abs(Dombox.CurrentPosition.Volume) * Dombox.TickCost);
                    unrealisedPnl = ticks.ToString("F2", CultureInfo.InvariantCulture);
                }

                // рисуем pnl в процентах от портфеля
                if (PnlType == PnlType.Percent && Dombox.CurrentPosition.Portfolio.Balance != decimal.Zero)
                {
                    // Percent of portfolio balance, e.g. 250 × 100 / 10000 = 2.50%; this mode is
                    // skipped when the balance is zero, avoiding a division by zero.
                    unrealisedPnl = (Dombox.CurrentPosition.UnrealizedPnL * 100 / Dombox.CurrentPosition.Portfolio.Balance).
                        ToString("F2", CultureInfo.InvariantCulture) + "%";
                }

                // рисуем не pnl
                if (PnlType == PnlType.None)
                {
                    unrealisedPnl = string.Empty;
                }

                // Задаем цвет плюсового pnl
                if (Dombox.CurrentPosition.UnrealizedPnL > decimal.Zero)
                {
                    columnBrush = _positivePnlBrush;
                }
                // Задаем цвет минусового pnl
                if (Dombox.CurrentPosition.UnrealizedPnL < decimal.Zero)
                {
                    columnBrush = _negativePnlBrush;
                }
            }
            // заполнить фоновым цветом
            g.FillRectangle(_buttonBrush, _changePnLRectangle);
            // нарисовать внутри неотупленный pnl
            g.DrawString(unrealisedPnl, _buttonTop, columnBrush, _changePnLRectangle, ColorHelper.StringCenterFormat);

        }

        /// <summary>
        /// Reassigns properties to themselves so each setter runs again: brush fields are refilled
        /// from their colour fields, ButtonFont goes through SetFont again, and change
        /// notifications fire.
        /// </summary>
        public override void SettingsChanged()
        {
            ButtonFont = ButtonFont;
            HeaderColor= HeaderColor;
            HeaderFontColor = HeaderFontColor;
            ColumnColor = ColumnColor;
            FontColor = FontColor;
            CurrentPriceBackColor = CurrentPriceBackColor;
            AvgPriceColor = AvgPriceColor;
            NegativePnl = NegativePnl;
            PositivePnl = PositivePnl;
            ButtonColor = ButtonColor;
        }

        /// <summary>
        /// Each click inside the button advances PnlType as an integer 0→1→2→3 and wraps back to 0
        /// after 3; clicks elsewhere change nothing.
        /// </summary>
        public override void MouseClick(System.Windows.Point e, BRARIVIA.Rendering.Control.RenderControlMouseEventArgs mouseButtonEventArgs)
        {
            if (_changePnLRectangle.IsPointInRectangle(e))
            {
                var pnlInt = (int)PnlType;
                pnlInt += 1;
                if (pnlInt > 3) pnlInt = 0;
                PnlType = (PnlType)pnlInt;
            }
        }

        /// <summary>
        /// Only the X coordinate is tested, so a double click anywhere within the button's
        /// horizontal span, at any row height, calls Dombox.CenterPrice.
        /// </summary>
        public override void MouseDoubleClick(System.Windows.Point e)
        {
            if (_changePnLRectangle.X <= e.X && _changePnLRectangle.X + _changePnLRectangle.Width >= e.X)
            {
                Dombox.CenterPrice();
            }
        }

        #region Private methods

        /// <summary>
        /// Selects which edges DrawCellBorder draws: Sides draws both verticals, Upper adds the top
        /// edge and Lower adds the bottom edge.
        /// </summary>
        private enum bv
        {
            Sides,
            Upper,
            Lower
        }

        /// <summary>
        /// Points are inset one pixel from the left and right, and one pixel from the top only for
        /// Upper or from the bottom only for Lower. For example, rectangle (10,20,99,19) as Upper
        /// draws the path (11,39)→(11,21)→(108,21)→(108,39), open at the bottom.
        /// </summary>
        private void DrawCellBorder(BRARIVIA.Rendering.Context.RenderContext g, Rectangle rectangle, bv type, RenderPen pen)
        {
            const int inset = 1;
            var topLeft = new Point(rectangle.X + inset, rectangle.Y + ((type == bv.Upper) ? inset : 0));
            var bottomLeft = new Point(rectangle.X + inset, rectangle.Y + rectangle.Height - ((type == bv.Lower) ? inset : 0));
            var topRight = new Point(rectangle.X + rectangle.Width - inset, rectangle.Y + ((type == bv.Upper) ? inset : 0));
            var bottomRight = new Point(rectangle.X + rectangle.Width - inset, rectangle.Y + rectangle.Height - ((type == bv.Lower) ? inset : 0));
            switch (type)
            {
                case bv.Sides:
                    g.DrawLine(pen, topLeft.X, topLeft.Y, bottomLeft.X, bottomLeft.Y);
                    g.DrawLine(pen, topRight.X, topRight.Y, bottomRight.X, bottomRight.Y);
                    break;
                case bv.Upper:
                    g.DrawLines(pen, new[] { bottomLeft, topLeft, topRight, bottomRight });
                    break;
                case bv.Lower:
                    g.DrawLines(pen, new[] { topLeft, bottomLeft, bottomRight, topRight });
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        #endregion

        public override string ToString() => Strings.Price;
    }
}
