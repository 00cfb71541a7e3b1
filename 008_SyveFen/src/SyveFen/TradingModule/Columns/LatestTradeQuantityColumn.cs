/*
 * Highlights the ladder row at the price of the most recent trade, colouring it by whether that
 * trade moved the price up, down or not at all, and prints the traded volume in it. NewTrades
 * passes each batch of ticks to one shared TradeLevel, which keeps the last price, volume and
 * direction. Draw is called for each row and asks DrawLtq to paint it only when the row's price
 * equals the stored price; every other row gets the plain column brush. CumulativeMode decides
 * whether repeated trades at one price add up or replace the shown volume. Colours are stored as
 * System.Drawing values and converted to and from WPF colours at the property boundary.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows.Media;
using OBVENO.Types;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using DColor = System.Drawing.Color;
using WColor = System.Windows.Media.Color;

namespace SyveFen.TradingModule.Columns
{
    public class LatestTradeQuantityColumn : BaseColumn
    {
        /// <summary>
        /// Mutable last-trade state, changed in place by ProcessTicks rather than replaced, so the
        /// column's single instance is what Draw reads.
        /// </summary>
        internal sealed class TradeLevel
        {
            /// <summary>
            /// Same is 0, so it is also the default value of the field.
            /// </summary>
            internal enum TickDirection
            {
                Same = 0,
                Up = 1,
                Down = 2
            }

            private TickDirection _direction;

            private decimal _price;

            private decimal _volume;

            public TradeLevel(decimal price, decimal volume, TickDirection direction)
            {
                SetPrice(price);
                SetVolume(volume);
                SetDirection(direction);
            }

            internal TickDirection GetDirection()
            {
                return _direction;
            }

            internal void SetDirection(TickDirection value)
            {
                _direction = value;
            }

            internal decimal GetPrice()
            {
                return _price;
            }

            internal void SetPrice(decimal value)
            {
                _price = value;
            }

            internal decimal GetVolume()
            {
                return _volume;
            }

            internal void SetVolume(decimal value)
            {
                _volume = value;
            }

            public void Update(decimal price, decimal volume, TickDirection direction)
            {
                SetPrice(price);
                SetVolume(volume);
                SetDirection(direction);
            }

            /// <summary>
            /// Ticks are applied in order and only the last one decides the final state. A price
            /// move replaces the volume with that tick's volume; no move either adds to it or
            /// replaces it, depending on cumulative.
            /// </summary>
            public void ProcessTicks(IEnumerable<Tick> ticks, decimal tickSize, bool cumulative)
            {
                foreach (Tick tick in ticks)
                {
                    // The stored and compared price is tick.Price multiplied by tickSize; for
                    // example, 4001 times 0.25 gives 1000.25. Draw later matches rows against this
                    // product with exact decimal equality.
                    decimal price = tick.Price * tickSize;
                    if (price > GetPrice())
                    {
                        Update(price, tick.Volume, TickDirection.Up);
                        continue;
                    }
                    if (price < GetPrice())
                    {
                        Update(price, tick.Volume, TickDirection.Down);
                        continue;
                    }

                    // Same-price case: with cumulative on, volumes 3 then 2 at 1000.25 show 5;
                    // with it off, they show 2.
                    if (cumulative)
                    {
                        SetVolume(GetVolume() + tick.Volume);
                    }
                    else
                    {
                        SetVolume(tick.Volume);
                    }

                    // Any repeat at the same price resets the direction to Same, so the up or down
                    // colour lasts only until the next trade at that price.
                    SetDirection(TickDirection.Same);
                }
            }
        }

        private WColor _fontColor;

        /// <summary>
        /// Starts at price 0, volume 0 and Same, so before any trade arrives only a row priced
        /// exactly 0 would be highlighted.
        /// </summary>
        private readonly TradeLevel _ltqLevel = new TradeLevel(0m, 0m, TradeLevel.TickDirection.Same);

        private DColor _upTickBackground = System.Drawing.Color.LightGreen;

        private DColor _upTickText = System.Drawing.Color.Black;

        private DColor _downTickBackground = System.Drawing.Color.OrangeRed;

        private DColor _downTickText = System.Drawing.Color.White;

        private DColor _sameTickBackground = System.Drawing.Color.White;

        private DColor _sameTickText = System.Drawing.Color.Black;

        /// <summary>
        /// On by default, so same-price trades accumulate unless the user turns it off.
        /// </summary>
        private bool _cumulativeMode = true;

        /// <summary>
        /// Hidden from the property grid by Browsable(false); it has no Display attribute, unlike
        /// the tick colours.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public WColor FontColor
        {
            get
            {
                return _fontColor;
            }

            set
            {
                _fontColor = value;
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "UpTickBackground", GroupName = "LastTrade", Order = 10)]
        public WColor UpTickBackground
        {
            get
            {
                // The field holds a System.Drawing colour; CommonExtensions.To converts it to the
                // WPF colour that the property exposes, and the setter converts back.
                return CommonExtensions.To(_upTickBackground);
            }

            set
            {
                _upTickBackground = CommonExtensions.To(value);
                OnPropertyChanged(nameof(UpTickBackground));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "UpTickText", GroupName = "LastTrade", Order = 20)]
        public WColor UpTickText
        {
            get
            {
                return CommonExtensions.To(_upTickText);
            }

            set
            {
                _upTickText = CommonExtensions.To(value);
                OnPropertyChanged(nameof(UpTickText));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "DownTickBackground", GroupName = "LastTrade", Order = 30)]
        public WColor DownTickBackground
        {
            get
            {
                return CommonExtensions.To(_downTickBackground);
            }

            set
            {
                _downTickBackground = CommonExtensions.To(value);
                OnPropertyChanged(nameof(DownTickBackground));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "DownTickText", GroupName = "LastTrade", Order = 40)]
        public WColor DownTickText
        {
            get
            {
                return CommonExtensions.To(_downTickText);
            }

            set
            {
                _downTickText = CommonExtensions.To(value);
                OnPropertyChanged(nameof(DownTickText));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "SameTickBackground", GroupName = "LastTrade", Order = 50)]
        public WColor SameTickBackground
        {
            get
            {
                return CommonExtensions.To(_sameTickBackground);
            }

            set
            {
                _sameTickBackground = CommonExtensions.To(value);
                OnPropertyChanged(nameof(SameTickBackground));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "SameTickText", GroupName = "LastTrade", Order = 60)]
        public WColor SameTickText
        {
            get
            {
                return CommonExtensions.To(_sameTickText);
            }

            set
            {
                _sameTickText = CommonExtensions.To(value);
                OnPropertyChanged(nameof(SameTickText));
            }
        }

        /// <summary>
        /// Order 5 puts this option before the six colour settings, which use orders 10 to 60.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = "CumulativeMode", GroupName = "LastTrade", Order = 5)]
        public bool CumulativeMode
        {
            get
            {
                return _cumulativeMode;
            }

            set
            {
                _cumulativeMode = value;
                OnPropertyChanged(nameof(CumulativeMode));
            }
        }

        public LatestTradeQuantityColumn()
        {
            // Column header text; ToString supplies a separate localized name.
            Header = "Last";
        }

        /// <summary>
        /// The row height passed to DrawLtq is ActualRowHeight - 1, matching the fallback
        /// rectangle, so both paths cover the same area.
        /// </summary>
        public override void Draw(RenderContext g, decimal price, int x, int y, int width)
        {
            // When the row is not the last-trade price, DrawLtq returns false and the row is
            // filled with ColumnBrush instead.
            if (!DrawLtq(g, price, x, y, width, _ltqLevel, _sameTickBackground, _sameTickText, _downTickBackground, _downTickText, _upTickBackground, _upTickText, Dombox.ActualRowHeight - 1, RenderFont))
            {
                Rectangle r = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);
                g.FillRectangle(ColumnBrush, r);
            }
        }

        public override void NewTrades(IEnumerable<Tick> ticks)
        {
            // Reads TickSize and CumulativeMode at the time of each batch, so changing either
            // affects only later ticks.
            _ltqLevel.ProcessTicks(ticks, Dombox.TickSize, CumulativeMode);
        }

        /// <summary>
        /// Static and given the level and all six colours explicitly, so it depends on no instance
        /// state. It returns true only if it painted the row; a null level or a price mismatch
        /// returns false and draws nothing.
        /// </summary>
        internal static bool DrawLtq(RenderContext g, decimal price, int x, int y, int width, TradeLevel level, DColor sameTickBackground, DColor sameTickText, DColor downTickBackground, DColor downTickText, DColor upTickBackground, DColor upTickText, int rowHeight, RenderFont font)
        {
            if (level != null && level.GetPrice() == price)
            {
                Rectangle rect = new Rectangle(x, y, width - 1, rowHeight);
                // Same-tick colours are the starting choice and are overridden only for Down or
                // Up.
                DColor dColor = sameTickBackground;
                DColor color = sameTickText;
                if (level.GetDirection() == TradeLevel.TickDirection.Down)
                {
                    dColor = downTickBackground;
                    color = downTickText;
                }
                else if (level.GetDirection() == TradeLevel.TickDirection.Up)
                {
                    dColor = upTickBackground;
                    color = upTickText;
                }

                g.FillRectangle(dColor, rect);
                // The "0" format prints no decimal places, so a fractional volume appears rounded
                // in the cell.
                string text = level.GetVolume().ToString("0");
                g.DrawString(text, font, color, rect, ColorHelper.StringCenterFormat);
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            // Returns the localized column name from Strings rather than the header text.
            return Strings.LTQColumn;
        }
    }
}
