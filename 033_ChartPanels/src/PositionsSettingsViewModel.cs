/*
 * Edits the common settings of a positions item: OnModelChanged copies Name and ShowFilterPanel
 * from a loaded model into the bindable properties, and CreateItem builds a new
 * PositionsCommonSettings from their current values.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;

internal sealed class PositionsSettingsViewModel : ItemFactoryBase<PositionsCommonSettings>
{
    private string? _name;
    private bool _showFilterPanel;

    /// <summary>
    /// The Display attributes supply a localized label and place both properties under the Common
    /// group; StringLength caps Name at 50 characters.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Name), GroupName = nameof(Strings.Common))]
    [StringLength(50)]
    public string? Name
    {
        get => _name;
        set => SetValue(ref _name, value);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowFilterPanel), GroupName = nameof(Strings.Common))]
    public bool ShowFilterPanel
    {
        get => _showFilterPanel;
        set => SetValue(ref _showFilterPanel, value);
    }

    protected override void OnModelChanged(PositionsCommonSettings data)
    {
        Name = data.Name;
        ShowFilterPanel = data.ShowFilterPanel;
    }

    public override PositionsCommonSettings CreateItem() => new()
    {
        Name = Name,
        ShowFilterPanel = ShowFilterPanel,
    };
}
