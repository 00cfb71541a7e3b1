/*
 * Turns raw template bytes into ChartTemplateSettings in a fixed order: the text is normalized and
 * deserialized into T, the subclass validates it, then the subclass converts it. A failed
 * deserialization, or any exception from the conversion, surfaces as InvalidOperationException
 * with the damaged-template message. Subclasses can call FilterPanelIndicators to rebuild the
 * indicator lists of new panels, dropping entries that fail to load.
 */
#nullable disable
using Utils.Common.Serialization;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Charting;
using System;
using System.Linq;
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using Utils.Common;
using Utils.Common.Logging;

internal abstract class TemplateLoader<T> : IChartTemplateReader where T : class, new()
{
  private readonly ISerializer serializer;
  private readonly IndicatorSerializationBinder indicatorSerializer;
  private readonly IndicatorSerializationBinder signalSerializer;

  protected TemplateLoader(
    ISerializer serializer,
    IndicatorSerializationBinder indicatorSerializer,
    IndicatorSerializationBinder signalSerializer)
  {
    if (serializer == null)
      throw new ArgumentNullException(nameof (serializer));
    if (indicatorSerializer == null)
      throw new ArgumentNullException(nameof (indicatorSerializer));
    if (signalSerializer == null)
      throw new ArgumentNullException(nameof (signalSerializer));
    this.serializer = serializer;
    this.indicatorSerializer = indicatorSerializer;
    this.signalSerializer = signalSerializer;
  }

  public virtual ChartTemplateSettings Deserialize(byte[] data, InstrumentFeed logTarget)
  {
    if (data == null)
      throw new ArgumentNullException(nameof (data));
    // Validate runs outside the try below, so its exceptions reach the caller unwrapped.
    T serializedTemplate = this.EnsureDeserialize(data);
    this.Validate(serializedTemplate);
    try
    {
      return this.Deserialize(serializedTemplate, logTarget);
    }
    catch (Exception ex)
    {
      throw new InvalidOperationException(Strings.TemplateFileDemaged, ex);
    }
  }

  protected abstract void Validate(T result);

  protected abstract ChartTemplateSettings Deserialize(
    T serializedTemplate,
    InstrumentFeed logTarget);

  protected void FilterPanelIndicators(ChartTemplate template, InstrumentFeed logTarget)
  {
    string assemblyName = typeof (Indicator).Assembly.GetName().FullName;
    // Only panels flagged IsNew are rewritten. Each entry becomes the name returned by
    // SaveMissingIndicators, and null or blank results are removed from the list.
    foreach (PanelSettings panel in template.Panels)
    {
      if (panel.IsNew)
        panel.SerializedIndicators = panel.SerializedIndicators.Select<string, string>((Func<string, string>) (d => this.SaveMissingIndicators(d, logTarget, assemblyName))).Where<string>((Func<string, bool>) (d => !d.IsNullOrWhiteSpace())).ToList<string>();
    }
  }

  private string SaveMissingIndicators(
    string serializedIndicator,
    InstrumentFeed logTarget,
    string targetAssembly)
  {
    try
    {
      // Points the entry at the assembly holding Indicator by swapping the SyveFen.Indicators text
      // for that assembly's full name before the indicator is created.
      string serializedIndicator1 = serializedIndicator.Replace("SyveFen.Indicators", targetAssembly);
      ChartIndicatorContext context = new ChartIndicatorContext(logTarget);
      OBVENO.Indicators.Indicator indicator = this.indicatorSerializer.CreateIndicator(serializedIndicator1, context);
      return this.signalSerializer.GetIndicatorName(indicator);
    }
    catch (Exception ex)
    {
      LoggerHelper.LogWarn((ILoggerSource) logTarget, "An error occurred while trying to save missing indicators. Indicators with missing DLLs will be removed from template.", new object[1]
      {
        (object) ex
      });
      // Null tells FilterPanelIndicators to drop this entry.
      return (string) null;
    }
  }

  private T EnsureDeserialize(byte[] data)
  {
    // The two passes leave every variant in the Advanced form exactly once. A name that already
    // has the prefix is first shortened, then every short name, original or just shortened, gets
    // the prefix back, so none is prefixed twice.
    data = data.GetString().Replace("Advanced_Profiling_Profiling_Time_and_Sales", "Profiling_Profiling_Time_and_Sales").Replace("Profiling_Profiling_Time_and_Sales", "Advanced_Profiling_Profiling_Time_and_Sales").ToBytes();
    T template;
    try
    {
      template = this.serializer.Deserialize<T>(data, (DeserializeErrorEventHandler) null, (PrepareDataEventHandler) null);
    }
    catch (Exception ex)
    {
      throw new InvalidOperationException(Strings.TemplateFileDemaged, ex);
    }
    if (template == null)
      throw new InvalidOperationException(Strings.TemplateFileDemaged);
    return template;
  }
}
