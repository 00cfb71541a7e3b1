/*
 * Connects a render control to a chart view model: the control's Render event draws the chart's
 * features into the render context. ChartRefreshMessage broadcasts trigger a time redraw of the
 * chart, limited to one per clock second. Registration happens in the constructor, and
 * UnregisterMessages removes it.
 */
using System;
using static SyveFen.Chartingg.ChartControl;
using DevExpress.Mvvm;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using Utils.Common;

internal sealed class TimeAndSalesRedrawer
{
    private readonly ChartViewModel _chart;
    private readonly IMessenger _messenger;
    private int _second;
    private readonly RenderControl _renderControl;

    public TimeAndSalesRedrawer(RenderControl renderControl, ChartViewModel chart, IMessenger messenger)
    {
        _renderControl = renderControl;
        _renderControl.Render += context =>
        {
            if (chart?.features is null)
                return;

            chart.features.Render(context);
        };

        _chart = chart;
        _messenger = messenger;
        _messenger.Register<ChartRefreshMessage>(this, OnRefreshMessageReceived);
    }

    public void UnregisterMessages()
    {
        try
        {
            _messenger.Unregister(this);
        }
        catch
        {
        }
    }

    private void OnRefreshMessageReceived(ChartRefreshMessage message)
    {
        var time = DateTime.Now;
        // Only the seconds field is compared: with a last draw at :05, a message at :05.7 is
        // dropped and one at :06.1 redraws.
        if (time.Second == _second)
            return;

        time = DateTime.Now;
        _second = time.Second;

        _chart.DrawNow(ChartChangedArgs.Time);
    }

    public void InvalidateRender()
    {
        try
        {
            _renderControl?.InvalidateAsync();
        }
        catch
        {
        }
    }
}
