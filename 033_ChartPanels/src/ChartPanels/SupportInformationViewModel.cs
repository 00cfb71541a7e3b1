/*
 * Exposes two bindable flags that follow the enabled state of two sources: connectorNameProvider
 * drives ShowRithmicLogo and marketDepthGate drives ShowDXFeedLogo. The constructor subscribes to
 * both change callbacks and then sets each flag from the source's current IsEnabled value. Dispose
 * removes the same handlers. The setters raise PropertyChanged only when the value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Docking.ViewModels;

namespace ChartPanels;

[ClassFeature]
internal sealed class SupportInformationViewModel : LoggerSourceViewModelBase, IDisposable
{
    private readonly IConnectorNameProvider connectorNameProvider;

    private readonly MarketDepthGate marketDepthGate;

    [FieldDescription]
    private bool showDxFeedLogo;

    [FieldDescription]
    private bool showRithmicLogo;

    public bool ShowRithmicLogo
    {
        get
        {
            return showRithmicLogo;
        }
        set
        {
            if (!EqualityComparer<bool>.Default.Equals(showRithmicLogo, value))
            {
                showRithmicLogo = value;
                // The raised name must match the property name exactly, including the capital
                // "DXFeed" spelling in the other property, or bindings will not refresh.
                RaisePropertyChanged("ShowRithmicLogo");
            }
        }
    }

    public bool ShowDXFeedLogo
    {
        get
        {
            return showDxFeedLogo;
        }
        set
        {
            if (!EqualityComparer<bool>.Default.Equals(showDxFeedLogo, value))
            {
                showDxFeedLogo = value;
                RaisePropertyChanged("ShowDXFeedLogo");
            }
        }
    }

    public SupportInformationViewModel(IConnectorNameProvider connectorNameProvider, MarketDepthGate marketDepthGate)
    {
        if (connectorNameProvider == null)
        {
            throw new ArgumentNullException("isConnectedService");
        }

        if (marketDepthGate == null)
        {
            throw new ArgumentNullException("isConnectedService2");
        }

        this.connectorNameProvider = connectorNameProvider;
        this.marketDepthGate = marketDepthGate;
        this.connectorNameProvider.AddEnabledChanged(new Action<bool>(OnRithmicConnectionChanged));
        this.marketDepthGate.AddEnabledChanged(new Action<bool>(OnDxFeedConnectionChanged));
        // Setting the flags right after subscribing makes them correct from the start instead of
        // waiting for the first change callback.
        OnRithmicConnectionChanged(this.connectorNameProvider.IsEnabled());
        OnDxFeedConnectionChanged(this.marketDepthGate.IsEnabled());
    }

    public void Dispose()
    {
        connectorNameProvider.RemoveEnabledChanged(new Action<bool>(OnRithmicConnectionChanged));
        // After this call the flags stop following the sources.
        marketDepthGate.RemoveEnabledChanged(new Action<bool>(OnDxFeedConnectionChanged));
    }

    private void OnDxFeedConnectionChanged(bool isConnected)
    {
        ShowDXFeedLogo = isConnected;
    }

    private void OnRithmicConnectionChanged(bool isConnected)
    {
        ShowRithmicLogo = isConnected;
    }
}
