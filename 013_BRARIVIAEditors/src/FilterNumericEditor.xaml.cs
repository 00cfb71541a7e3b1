/*
 * User control whose code-behind loads its XAML layout and exposes two dependency properties, the
 * edited value's Type and a mask string, for its markup or a host to bind to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors;

public partial class FilterNumericEditor : UserControl
{
    public FilterNumericEditor()
    {
        InitializeComponent();
    }

    public Type EditValueType
    {
        get => (Type)GetValue(EditValueTypeProperty);
        set => SetValue(EditValueTypeProperty, value);
    }
    /// <summary>
    /// The default is typeof(decimal), so an instance left unset reports decimal as its value type.
    /// </summary>
    public static readonly DependencyProperty EditValueTypeProperty =
        DependencyProperty.Register(nameof(EditValueType),
            typeof(Type), typeof(FilterNumericEditor), new PropertyMetadata(typeof(decimal)));

    public string DefaultMask
    {
        get => (string)GetValue(DefaultMaskProperty);
        set => SetValue(DefaultMaskProperty, value);
    }
    /// <summary>
    /// The default is null until a binding, style or caller sets it.
    /// </summary>
    public static readonly DependencyProperty DefaultMaskProperty =
        DependencyProperty.Register("DefaultMask",
            typeof(string), typeof(FilterNumericEditor), new PropertyMetadata(null));
}
