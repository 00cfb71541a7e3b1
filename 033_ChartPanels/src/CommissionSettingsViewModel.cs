/*
 * A view model for editing the commission for one instrument, backed by a CommissionDataSettings
 * model. OnModelChanged copies the model's values into the properties, which raise change
 * notifications. Edits stay in the fields until SaveToModel writes them back.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Platform.Settings.Common;

internal sealed class CommissionSettingsViewModel :
    ModelViewModelBase<CommissionDataSettings>
{
    private string? _instrument;
    private decimal _commission;

    public CommissionSettingsViewModel(CommissionDataSettings model)
    {
        if (model is null)
        {
            throw new ArgumentNullException(nameof(model));
        }

        Model = model;
    }

    public string? Instrument
    {
        get => _instrument;
        set
        {
            // Returns early on an equal value, so re-assigning the same value raises no
            // notification.
            if (_instrument == value)
            {
                return;
            }

            _instrument = value;
            RaisePropertyChanged(nameof(Instrument));
        }
    }

    /// <summary>
    /// Declares the valid range for validation: zero or more, up to Double.MaxValue, so negative
    /// commissions fail it.
    /// </summary>
    [Range(0, Double.MaxValue)]
    public decimal Commission
    {
        get => _commission;
        set
        {
            if (_commission == value)
            {
                return;
            }

            _commission = value;
            RaisePropertyChanged(nameof(Commission));
        }
    }

    public void SaveToModel()
    {
        Model.Instrument = Instrument;
        Model.Commission = Commission;
    }

    /// <summary>
    /// Goes through the setters, so a reload raises notifications only for values that differ.
    /// </summary>
    protected override void OnModelChanged(CommissionDataSettings model)
    {
        Instrument = model.Instrument;
        Commission = model.Commission;
    }
}
