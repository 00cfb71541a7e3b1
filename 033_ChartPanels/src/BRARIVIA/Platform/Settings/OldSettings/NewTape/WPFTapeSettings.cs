/*
 * Groups the saved state of a tape window for data-contract serialization: columns, a layout
 * string, alert, colour and filter settings, the instrument name and a continuous flag. Every
 * property passes straight through to its field with no defaults, so reference-typed members stay
 * null until they are assigned or deserialized.
 */
namespace BRARIVIA.Platform.Settings.OldSettings.NewTape;

using System.Collections.Generic;
using System.Runtime.Serialization;
using Utils.Xaml.ExtendedListView;

[DataContract]
public class WPFTapeSettings : SettingsBase2
{
    [DataMember]
    public List<ListViewColumnSettings> Columns
    {
        get { return _columns; }
        set { _columns = value; }
    }

    [DataMember]
    public string Layout
    {
        get { return _layout; }
        set { _layout = value; }
    }

    [DataMember]
    public TapeAlertSettings AlertSettings
    {
        get { return _alertSettings; }
        set { _alertSettings = value; }
    }

    /// <summary>
    /// Holds the same WPFTapeColorSettings object that was assigned, so edits through either holder
    /// are shared.
    /// </summary>
    [DataMember]
    public WPFTapeColorSettings ColorSettings
    {
        get { return _colorSettings; }
        set { _colorSettings = value; }
    }

    [DataMember]
    public SmartTapeFiltersSettings CalculationSettings
    {
        get { return _calculationSettings; }
        set { _calculationSettings = value; }
    }

    [DataMember]
    public string InstrumentName
    {
        get { return _instrumentName; }
        set { _instrumentName = value; }
    }

    [DataMember]
    public bool IsContinuous
    {
        get => _isContinuous;
        set => _isContinuous = value;
    }

    private List<ListViewColumnSettings> _columns;
    private string _layout;
    private TapeAlertSettings _alertSettings;
    private WPFTapeColorSettings _colorSettings;
    private SmartTapeFiltersSettings _calculationSettings;
    private string _instrumentName;
    private bool _isContinuous;
}
