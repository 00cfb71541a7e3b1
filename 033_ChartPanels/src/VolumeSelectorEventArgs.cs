/*
 * Event data pairing a source currency pair with optional volume selector item settings, which may
 * be null.
 */
using System;

using BRARIVIA.Platform.Settings.Common;

internal sealed class VolumeSelectorEventArgs : EventArgs {
    private readonly CurrencyPair _source_;
    private readonly VolumeSelectorItemSettings[]? _settings_;

    public VolumeSelectorEventArgs(CurrencyPair source, VolumeSelectorItemSettings[]? settings)
    {
        _source_ = source;
        _settings_ = settings;
    }
    public CurrencyPair GetSource() => _source_;
    public VolumeSelectorItemSettings[]? Settings => _settings_;
}
