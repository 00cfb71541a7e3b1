using System;
using System.ComponentModel;

/// <summary>
/// The connector logo in a panel's header (positions, orders, trades, tapes, prices): shown while
/// connector names are on and the chart data connector is attached, and following both as they
/// change until the panel disposes it.
/// </summary>
internal sealed class ConnectorLogoViewModel : INotifyPropertyChanged, IDisposable
{
	private readonly IConnectorNameProvider _nameProvider;
	private readonly MarketDepthGate _gate;
	private bool _isVisible;

	public ConnectorLogoViewModel(IConnectorNameProvider nameProvider, MarketDepthGate gate)
	{
		_nameProvider = nameProvider ?? throw new ArgumentNullException(nameof(nameProvider));
		_gate = gate ?? throw new ArgumentNullException(nameof(gate));
		_nameProvider.AddEnabledChanged(OnEnabledChanged);
		_gate.AddEnabledChanged(OnEnabledChanged);
		_isVisible = _nameProvider.IsEnabled() && _gate.IsEnabled();
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public bool IsVisible => _isVisible;

	private void OnEnabledChanged(bool enabled)
	{
		var isVisible = _nameProvider.IsEnabled() && _gate.IsEnabled();
		if (isVisible == _isVisible)
			return;
		_isVisible = isVisible;
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
	}

	public void Dispose()
	{
		_nameProvider.RemoveEnabledChanged(OnEnabledChanged);
		_gate.RemoveEnabledChanged(OnEnabledChanged);
	}
}
