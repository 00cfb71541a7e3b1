/*
 * Opens a chart panel for each contract, configured from a template when one can be read, and
 * optionally a SmartDOM and a SmartTape panel placed around that chart. Templates are taken in
 * turn from an array, and the caller-owned index `i` keeps the rotation going across loop
 * iterations and across calls. Template data is read in a fixed order: primary data for the chart,
 * tertiary for SmartDOM, secondary for SmartTape. The id of the first contract's chart is returned
 * so the caller can make it active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Platform.Settings.SmartTape;

namespace ChartPanels
{
    internal sealed partial class MainViewModel : DockingViewModelBase<PlatformSettings>, IPOCOViewModel
        {
                    /// <summary>
                    /// `i` is read and advanced by reference, so the next call resumes the template
                    /// rotation where this one stopped; with no contracts nothing is opened and an
                    /// empty string is returned.
                    /// </summary>
                    private string OpenContractPanels(
                        WorkspaceViewModel workspace,
                        IEnumerable<Contract> contracts,
                        string templateSetting,
                        InstrumentExtensions.ChartImageResource[] templateValues,
                        ref int i,
                        Rect? location)
                    {
                        // Only the first contract's chart gets the chart trader enabled, and only
                        // its panel id is kept as the result.
                        var isFirst = true;
                        // Stays empty when `contracts` is empty, which becomes the return value.
                        var vm = string.Empty;
                        var serializer = settingsGroup.Serializer;
                        string? panelId = null;
                        foreach (var contract in contracts)
                        {
                            var contractId = contract.Id;
                            var contractIdentifier = contract.Identifier;

                            // Wraps the rotation, e.g. with three templates and `i` at 3 the index
                            // returns to 0, template 0 is used and `i` becomes 1; with an empty
                            // array `i` is simply held at 0.
                            if (i >= templateValues.Length)
                                i = 0;

                            // An empty template array yields a null template, so every data lookup
                            // below is null and only a plain chart is opened.
                            var template = templateValues.Length == 0 ? null : templateValues[i++];

                            // A null `location` leaves both float values null for the chart panel.
                            var panelParameter = new PanelParameter
                                                 {
    FloatLocation = location?.Location,
                                FloatSize = location?.Size
                                                 };

                            //Create new charts
                            var bytes = template?.PrimaryData;
                            // Falls back to null when the bytes are missing, when deserialization
                            // returns null or when its `Template` is null, and any of these leads
                            // to the plain chart below.
                            var chartSettings = bytes != null
                                ? serializer.Deserialize<ChartTemplateSettings>(bytes)?.Template
                                : null;
                            if (chartSettings != null)
                            {
                                    // Only the listed chart fields are taken from the template;
                                    // the contract fields come from the current contract, so one
                                    // template can be reused for several contracts.
                                    panelId = this.ShowPanelViewModel<ChartPanelViewModel2>(
                                        () => new ChartSettings
                                              {
        ContractId = contractId,
        ContractIdentifier = contractIdentifier,
        ChartTraderIsEnabled = isFirst,
        Template = chartSettings.Template,
        DrawingObjectses = chartSettings.DrawingObjectses,
        TimeFrame = chartSettings.TimeFrame,
                        Width = chartSettings.Width,
                        ScaleByLowerValue = chartSettings.ScaleByLowerValue
                                              },
                                        templateSetting,
                                        panelParameter);
                            }
                            else
                            {
                                    // Default chart with only the contract and trader flag set.
                                    panelId = this.ShowPanelViewModel<ChartPanelViewModel2>(
                                        () => new ChartSettings
                                              {
        ContractId = contractId,
        ContractIdentifier = contractIdentifier,
        ChartTraderIsEnabled = isFirst
                                              },
                                        templateSetting,
                                        panelParameter);
                            }

                            // Finds the chart just opened so the companion panels can be
                            // positioned against it; if no panel with that id is present this is
                            // null.
                            var centerByPanel = workspace.PanelsSource.FirstOrDefault(x => x.Id == panelId);

                            //create new Smart Dom panel
                            var smartDomData = template?.TertiaryData;
                            // Template-driven only: with no tertiary data no SmartDOM panel is
                            // opened for this contract.
                            if (smartDomData != null )
                            {
                                // Data whose value is not `SmartDOMSettings`, or that deserializes
                                // to null, is skipped with no panel and no error.
                                if (serializer.Deserialize<ParameterTemplateSettings>(smartDomData)?.Value
                                    is SmartDOMSettings smartDomSettings)
                                {
                                                            // Passes null for the template setting and centres
                                                            // the panel on the chart found above; the contract
                                                            // fields again come from the current contract.
                                                            this.ShowPanelViewModel<SmartDomViewModel>(() => new SmartDOMSettings
            {
          ContractId = contractId,
      ContractIdentifier = contractIdentifier,
                    FloatSize = smartDomSettings.FloatSize,
                                    CanvasSettings = smartDomSettings.CanvasSettings,
        Locked = smartDomSettings.Locked,
                                                                        SelectedOrderType = smartDomSettings.SelectedOrderType,
                    SelectedTif = smartDomSettings.SelectedTif,
                                                                    LimitPrice = smartDomSettings.LimitPrice,
                    TradingSettings = smartDomSettings.TradingSettings,
                                    StopPrice = smartDomSettings.StopPrice,
                TPlusLimit = smartDomSettings.TPlusLimit,
                                                                Columns = smartDomSettings.Columns
                                            },
                                        null,
                                        new PanelParameter
                                                 {
                            CenterByPanel = centerByPanel
                            });
                                }
                            }

                            // SmartTape follows the same pattern as SmartDOM, but reads the
                            // template's secondary data.
                            var smartTapeData = template?.SecondaryData;
                            if (smartTapeData != null)
                            {
                                // A null result or a value of another type skips the SmartTape
                                // panel.
                                if (serializer.Deserialize<ParameterTemplateSettings>(smartTapeData)?.Value
                                    is SmartTapeSettings smartTapeSettings)
                                {
                            // Copies the template's tape configuration but binds it to the current
                            // contract and centres it on the same chart.
                            this.ShowPanelViewModel<SmartTapeViewModel>(() => new
            SmartTapeSettings
            {
          ContractId = contractId,
      ContractIdentifier = contractIdentifier,
                                                    Columns = smartTapeSettings.Columns,
                                        AlertSettings = smartTapeSettings.AlertSettings,
                    DisabledMarkets = smartTapeSettings.DisabledMarkets,
                    ColorSettings = smartTapeSettings.ColorSettings,
                    FiltersSettings = smartTapeSettings.FiltersSettings,
                                    GridLayout = smartTapeSettings.GridLayout,
                Interval = smartTapeSettings.Interval
                                            },
                                        null,
                                        new PanelParameter
                                                 {
                CenterByPanel = centerByPanel
                            });
                                }
                            }

                            //Update activeViewModel only once
                            if (isFirst)
                  vm = panelId;

                            // Cleared after the first contract, so later charts have the trader
                            // disabled and do not replace the returned id.
                            isFirst = false;
                        }

                        // Id of the first chart panel, or empty when no contract was given.
                        return vm;
                    }
    }
}
