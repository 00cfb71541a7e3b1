/*
 * Adapts the generic parameter-template collection view model to chart templates. Stored byte data
 * becomes template settings through the injected reader, using the chart panel's selected
 * instrument. Applying a template hands its chart settings to a subclass, which also supplies the
 * template key.
 */
using ChartPanels;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Charting;
using System;
using System.Collections.Generic;
using Utils.Common.Settings;

internal abstract class ChartTemplateEditorBase :
    ParameterTemplateCollectionViewModel<ChartTemplateSettings, ChartTemplate2>
{
    readonly IChartTemplateReader _tradingTerminalTemplates;

    readonly ChartPanelViewModel2 _rt;

    internal ChartTemplateEditorBase(ChartPanelViewModel2 rt,
        SettingsGroup group,
        FavoriteChartTemplatesViewModel note, ICollection<ChartTemplate2> source,
        IChartTemplateReader templates) : base(group, source, note)
    {
        // Both dependencies are checked here because the conversion override dereferences them
        // later; group, note and source go unchecked to the base constructor.
        if (rt is null)
            throw new ArgumentNullException(nameof(rt));
        if (templates is null)
            throw new ArgumentNullException(nameof(templates));

        _rt = rt; _tradingTerminalTemplates = templates;
    }

    protected override ChartTemplateSettings ConvertOldToNewTemplate(byte[] data)
        => _tradingTerminalTemplates.Deserialize(data, _rt.SelectedInstrument);

    protected override void OnApplyTemplate(ChartTemplateSettings item)
        => ApplyTemplate(item.Template);

    /// <summary>
    /// A new item is marked favorite when IsNameTaken reports its name as already used, and it gets
    /// this editor as its parent view model.
    /// </summary>
    protected override ParameterTemplateItemViewModel CreateItem(string name)
        => new FavoriteParameterViewModel(this) { Name = name, IsFavorite = IsNameTaken(name) }.SetParentViewModel(this);

    protected abstract void ApplyTemplate(ChartSettings settings);
    protected abstract string GetTemplateKey();
}
