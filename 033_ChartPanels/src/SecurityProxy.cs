/*
 * Wraps a Security as a bindable view model. Whenever the model changes, its Code, SecurityId and
 * Instrument are copied into the proxy's own properties.
 */
using OBVENO.DataFeedsCore;

internal sealed class SecurityProxy : ModelViewModelBase<Security>
{
	public SecurityProxy(Security security)
	{
		Model = security;
	}

	public string Code
	{
		get => GetProperty(() => Code);
		set => SetProperty(() => Code, value);
	}

	public string SecurityId
	{
		get => GetProperty(() => SecurityId);
		set => SetProperty(() => SecurityId, value);
	}
	
	public string Instrument
	{
		get => GetProperty(() => Instrument);
		set => SetProperty(() => Instrument, value);
	}

	protected override void OnModelChanged(Security value)
	{
		Code = value.Code;
		SecurityId = value.SecurityId;
		Instrument = value.Instrument;
	}
}
