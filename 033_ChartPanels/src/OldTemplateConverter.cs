/*
 * Converts serialized old-format DOM templates into SmartDOM settings. ConvertToNewTemplate
 * deserializes the bytes, passes the template to ConvertToSmartDomSettings, and wraps the result
 * in ParameterTemplateSettings. The conversion copies the canvas, outer size, columns and trading
 * options. Missing common settings fall back to default values instead of failing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BRARIVIA.Docking.Converters;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Platform.Settings.SmartDOM;
using Utils.Common.Serialization;
using DomTemplate = BRARIVIA.Platform.Settings.OldSettings.DomTemplate;

internal sealed class OldTemplateConverter : IOldTemplateConverter
{
    private readonly ISerializer _serializer;

    public OldTemplateConverter(ISerializer serializer)
    {
        if (serializer == null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        _serializer = serializer;
    }

    public ParameterTemplateSettings? ConvertToNewTemplate(byte[] data)
    {
        // A null deserialization result is replaced by a fresh DomTemplate, so the conversion is
        // never handed null.
        var domSettings = _serializer.Deserialize<DomTemplate>(data) ?? new DomTemplate();

        return new ParameterTemplateSettings
        {
            Value = ConvertToSmartDomSettings(domSettings)
        };
    }

    public SmartDOMSettings ConvertToSmartDomSettings(DomTemplate template)
    {
        // This changes the template that was passed in. ActualSize is filled only when unset, as
        // Width minus 13 and Height minus 38, each clamped at zero. For example, Width 300 and
        // Height 200 give 287 x 162, and Width 10 gives a width of 0.
        if (!template.Canvas.ActualSize.HasValue)
        {
            template.Canvas.ActualSize = new Size(Math.Max(template.Width - 13, 0), Math.Max(template.Height - 38, 0));
        }

        var result = new SmartDOMSettings
        {
            CanvasSettings = template.Canvas,
            FloatSize = new Size(template.Width, template.Height),
            Columns = template.Columns.ToArray()
        };

        // Each trading field reads CommonSettings null-conditionally, so a template without
        // CommonSettings gives false or 0 for every field set below.
        result.TradingSettings.ShowOrders = template.CommonSettings?.ShowOrders ?? false;
        result.TradingSettings.StopLimitSlippage = template.CommonSettings?.StopLimitSlippage ?? 0;
        result.TradingSettings.OneClickMode = template.CommonSettings?.OneClickMode ?? false;
        // The old settings keep the colour as a WPF Color already; without CommonSettings the
        // result is default(Color), which is transparent black.
        result.TradingSettings.BackColor = template.CommonSettings?.BackColor ?? default(Color);
        result.TradingSettings.IsStopLimit = template.CommonSettings?.IsStopLimit ?? false;
        result.TradingSettings.ShowEmptyPricelevels = template.CommonSettings?.ShowEmptyPricelevels ?? false;
        result.TradingSettings.SimpleOrderEntry = template.CommonSettings?.SimpleOrderEntry ?? false;
        result.TradingSettings.CloseOutstandingOrders = template.CommonSettings?.CloseOutstandingOrders ?? false;
        result.TradingSettings.AutoCenterSpeed = template.CommonSettings?.AutoCenterSpeed ?? 0;
        result.TradingSettings.RowHeight = template.CommonSettings?.RowHeight ?? 0;
        result.TradingSettings.AutoCenterIntervalSec = template.CommonSettings?.AutoCenterIntervalSec ?? 0;

        return result;
    }
}
