/*
 * User control that holds PenSettings in a Settings dependency property, so the XAML markup can
 * edit a pen through bindings.
 */
using System.Windows;
using System.Windows.Controls;
using BRARIVIA.Rendering.Settings;

namespace BRARIVIA.Editors;
/// <summary>
/// Interaction logic for PenSettingsEditor.xaml
/// </summary>
public partial class PenSettingsEditor : UserControl
{
    public PenSettingsEditor()
    {
        InitializeComponent();
    }

    public PenSettings Settings
    {
        get => (PenSettings)GetValue(SettingsProperty);
        set => SetValue(SettingsProperty, value);
    }
    /// <summary>
    /// Because of BindsTwoWayByDefault, a binding on Settings writes back to its source without an
    /// explicit Mode; the default is null.
    /// </summary>
    public static readonly DependencyProperty SettingsProperty =
        DependencyProperty.Register(nameof(Settings),
            typeof(PenSettings), typeof(PenSettingsEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
}
