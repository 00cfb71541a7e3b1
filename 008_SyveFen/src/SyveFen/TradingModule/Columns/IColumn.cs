/*
 * Defines one column of a price-ladder control. Init hands the column its IDomControl host. Draw
 * renders a cell at a given price and position, with DrawHeader and DrawButton for the surrounding
 * parts. Mouse and key input arrive as separate calls, and trades, depth updates and best quotes
 * come in as feeds. Property changes surface through INotifyPropertyChanged, and alerts through
 * NewAlert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using OBVENO.Types;
using BRARIVIA.Controls.SmartDom;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;

namespace SyveFen.TradingModule.Columns
{
    public interface IColumn : INotifyPropertyChanged
    {
        event EventHandler<ColumnAlertEventArgs> NewAlert;

        void Init(IDomControl domBox);

        int Width { get; set; }

        void DrawHeader(RenderContext g, int x, int y, int width);

        void Draw(RenderContext g, decimal price, int x, int y, int width);

        void DrawButton(RenderContext g, int x, int y, int height, int width);

        /// <summary>
        /// Unlike Draw, which takes one price, DrawFlush takes a low-to-high price range and a
        /// width. IsSupportedFlush and IsWaitingForUpdateFlush report whether this path applies and
        /// whether it is pending.
        /// </summary>
        void DrawFlush(RenderContext b, decimal low, decimal high, int width);

        void SettingsChanged();

        bool ProcessKeyDown(KeyEventArgs e);

        void MouseMove(Point e);

        void MouseClick(Point e, RenderControlMouseEventArgs arg);

        void MouseDoubleClick(Point e);

        void MouseDown(Point e);

        void MouseUp(Point e);

        void NewTrades(IEnumerable<Tick> ticks);

        void MarketDepthChanged(IEnumerable<OBVENOMarketDepthEventArgs> updates);

        void BestBidAskUpdates(OBVENOMarketDepthEventArgs bestQuote);

        void OnChangeInstrument();

        void OnMouseLeave();

        bool IsWaitingForUpdateFlush();

        bool IsWaitingForRedrawHeader { get; set; }

        bool IsSupportedFlush { get; }
    }
}
