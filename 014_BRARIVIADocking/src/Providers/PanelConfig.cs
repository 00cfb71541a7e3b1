/*
 * Describes how one docking panel is registered: a non-null key and view model type, plus settable
 * options for region, view, caption, settings dialog, parameter templates, logging, floating size
 * and toolbar buttons. Only the key and view model type are fixed at construction; every other
 * member stays open to reassignment.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.Providers;
public class PanelConfig
{
    public PanelConfig(string key, Type viewModelType)
    {
        // Both checks run before any field is set, so a failed call leaves no half-built object.
        if (key == null)
        {
            throw new ArgumentNullException(nameof(key));
        }
        if (viewModelType == null)
        {
            throw new ArgumentNullException(nameof(viewModelType));
        }
        // Kept in readonly fields behind getter-only properties, so they cannot change after
        // construction.
        this.key = key;
        this.viewModelType = viewModelType;
        // Captions start shown and the settings tab list starts empty rather than null, though
        // SettingsTabs can still be set to null.
        this.ShowCaptionText = true;
        this.SettingsTabs = new List<SettingsTabConfig>();
    }

    public const string SinglePanelKey = "SinglePanel";
    private readonly string key;
    private readonly Type viewModelType;

    public string Key => this.key;
    public Type ViewModelType => this.viewModelType;
    public Type? ToolBarType { get; set; }
    public bool IsSingle { get; set; }
    public bool DefaultVisible { get; set; }
    public MainWindowRegions Region { get; set; }
    public Type ViewType { get; set; }
    public Func<IPanelViewModel, object?> Title { get; set; }
    public bool AllowSettingsCommand { get; set; } = false;
    public Delegate? SettingsCommandGetter { get; set; }
    public Func<string>? SettingsTitle { get; set; }
    public ICollection<SettingsTabConfig>? SettingsTabs { get; set; }
    public Func<IPanelViewModel, IParameterPanelWrapper>? ParameterWrapperFactory { get; set; }
    public bool UseParameterTemplates { get; set; }
    public string? ParameterTemplateStoreName { get; set; }
    /// <summary>
    /// Defaults to 500 by 300, while SettingsDialogSize has no initializer and stays at the default
    /// zero Size.
    /// </summary>
    public Size FloatingSize { get; set; } = new Size(500, 300);
    public Size SettingsDialogSize { get; set; }
    public Type? AdditionalToolBarType { get; set; }
    public Func<string>? TemplatesTitle { get; set; }
    public bool ShowCaptionText { get; set; }
    public bool AllowImportOldTemplate { get; set; }
    public Type OldTemplateConverterType { get; set; }
    public string OldTemplateExtension { get; set; }
    public string TemplateExtension { get; set; }
    public bool Topmost { get; set; }
    public Guid? LoggerId { get; set; }
    public string LoggerName { get; set; }
    public Guid? LoggerGroupId { get; set; }
    public Action<IPanelViewModel>? OnCreated { get; set; }
    public bool AllowGrouping { get; set; }
    public DataTemplate CaptionTemplate { get; set; }
    /// <summary>
    /// Both buttons default to visible, unlike the other flags except ShowCaptionText, which start
    /// false.
    /// </summary>
    public bool IsCloneVisible { get; set; } = true;
    public bool IsAttachDetachVisible { get; set; } = true;
}
