/*
 * Draws a column that shows, for each price row, the volume Dombox.GetVolumeBefore returns for
 * that price. Side picks the bid side, the offer side, or the larger of the two. The header button
 * is just a rectangle filled with ButtonColor. SettingsChanged reassigns the colour properties to
 * themselves so their setters refill the brush fields that drawing uses.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using System.Windows;
using OBVENO.DataFeedsCore;

namespace SyveFen.TradingModule.Columns
{
    public class Queue : BaseColumn
    {
        public Queue()
        {

        }
        private Color _buttonColor = Color.FromArgb(227, 227, 227);
        /// <summary>
        /// Stays default(Color) until the ButtonColor setter runs; DrawButton fills with it
        /// directly.
        /// </summary>
        private Color _buttonBrush;
        private QueueVisualType _side = QueueVisualType.Both;


        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Button), Order = 10)]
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
        /// Hidden from the property grid; the setter also calls SetVisualName before raising the
        /// change notification.
        /// </summary>
        [Browsable(false)]
        public QueueVisualType Side
        {
            get => _side;
            set
            {
                _side = value;
                SetVisualName();
                OnPropertyChanged(nameof(Side));
            }
        }
        public override void Draw(BRARIVIA.Rendering.Context.RenderContext g, decimal price, int x, int y, int width)
        {
            var rect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);
                
            var brush = ColumnBrush;

            decimal buyVolumeBefore = Dombox.GetVolumeBefore(price, OrderDirections.Buy);
            decimal sellVolumeBefore = Dombox.GetVolumeBefore(price, OrderDirections.Sell);

            decimal shownVolume;

            switch (Side)
            {
                case QueueVisualType.Bid: shownVolume = buyVolumeBefore; break;
                case QueueVisualType.Offer: shownVolume = sellVolumeBefore; break;
                // Both shows the larger side, e.g. buy 120 and sell 45 shows 120; any value
                // outside the enum members, such as 0, shows nothing.
                case QueueVisualType.Both: shownVolume = Math.Max(buyVolumeBefore, sellVolumeBefore); break;
                default: shownVolume = 0; break;
            }


            g.FillRectangle(brush, rect);
            // A volume of zero or less leaves the cell blank after the background fill; the number
            // uses default ToString formatting.
            if (shownVolume > 0)
                g.DrawString(shownVolume.ToString(), RenderFont, TextBrush, rect, ColorHelper.StringCenterFormat);
        }

        public override void DrawButton(BRARIVIA.Rendering.Context.RenderContext g, int x, int y, int height, int width)
        {
            var rect = new Rectangle(x, y, width-1, height);

            var brush = _buttonBrush;

            g.FillRectangle(brush, rect);
        }

        public override void SettingsChanged()
        {
            HeaderColor = HeaderColor;
            HeaderFontColor = HeaderFontColor;
            ButtonColor = ButtonColor;
            ColumnColor = ColumnColor;
            FontColor = FontColor;
            ColumnColor = ColumnColor;
        }

        #region Types

        /// <summary>
        /// Members start at 1, so default(QueueVisualType) is 0, which falls to the default branch
        /// in Draw.
        /// </summary>
        public enum QueueVisualType
        {
            Bid=1,
            Offer=2,
            Both=3
        }

        #endregion

        public override string ToString() => Strings.Queue;
    }
}
