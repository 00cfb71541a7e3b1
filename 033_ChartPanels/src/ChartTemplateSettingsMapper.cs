/*
 * Maps a loaded chart template to chart settings. Validate throws a localized error when the
 * template's type string does not match the expected kind. Deserialize filters the template's
 * panel indicators for the given feed, then wraps that same template object in new settings.
 */
using Utils.Common.Serialization;
using SyveFen.Indicators.other;
using System;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common;

sealed class ChartTemplateSettingsMapper : TemplateLoader<ChartTemplate>
{
	public ChartTemplateSettingsMapper(ISerializer serializer, IndicatorSerializationBinder indicatorSerializer, IndicatorSerializationBinder signalSerializer)
		: base(serializer, indicatorSerializer, signalSerializer)
	{
	}

	protected override void Validate(ChartTemplate source)
	{
		// The comparison ignores culture.
		if (!source.TemplateType.CompareInvariant(EmbeddedStringLoader.Lookup(1805329353)))
			throw new InvalidOperationException(Strings.TemplateFileIsNotTemplate);
	}

	protected override ChartTemplateSettings Deserialize(ChartTemplate source, InstrumentFeed feed)
	{
		this.FilterPanelIndicators(source, feed);

		return new ChartTemplateSettings
		{
			Template = new ChartSettings { Template = source },
		};
	}
}
