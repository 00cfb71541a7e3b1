/*
 * Shows a caller-supplied toolbar in the custom-content slot of a DevExpress control box.
 * ToolBarContent and ToolBarTemplate are bound one-way onto PartCustomContent, and the close
 * button's visibility follows the layout item's IsCloseButtonVisible. Both toolbar properties use
 * metadata that remeasures and rearranges this control and its parent on change, so swapping the
 * toolbar resizes the header. The bindings are made in SetControlBoxBindings, and OnApplyTemplate
 * adds a SizeChanged subscription on the custom-content part.
 */
using DevExpress.Xpf.Docking.VisualElements;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BRARIVIA.Docking.Controls;

public class PanelToolBarControl : BaseControlBoxControl
{
    public static readonly DependencyProperty ToolBarContentProperty = DependencyProperty.Register(nameof(ToolBarContent), typeof(object), typeof(PanelToolBarControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure));
    public static readonly DependencyProperty ToolBarTemplateProperty = DependencyProperty.Register(nameof(ToolBarTemplate), typeof(DataTemplate), typeof(PanelToolBarControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    public object ToolBarContent
    {
        get => GetValue(ToolBarContentProperty);
        set => SetValue(ToolBarContentProperty, value);
    }

    public DataTemplate ToolBarTemplate
    {
        get => (DataTemplate)GetValue(ToolBarTemplateProperty);
        set => SetValue(ToolBarTemplateProperty, value);
    }

    /// <summary>
    /// Returning true makes the AllowCustomContent check in SetControlBoxBindings pass, so only a
    /// missing PartCustomContent skips the toolbar bindings.
    /// </summary>
    protected override bool AllowCustomContent => true;

    /// <summary>
    /// The toolbar bindings come before the close-button check, so a template without a close
    /// button still shows the toolbar.
    /// </summary>
    protected override void SetControlBoxBindings()
    {
        if (PartCustomContent != null && AllowCustomContent)
        {
            PartCustomContent.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(ToolBarContent)) { Source = this, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            PartCustomContent.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding(nameof(ToolBarTemplate)) { Source = this, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        if (PartCloseButton == null) return;

        // A true IsCloseButtonVisible on the layout item gives Visible and false gives Collapsed,
        // through BooleanToVisibilityConverter.
        BindingHelper.SetBinding(PartCloseButton, VisibilityProperty, LayoutItem,
            DevExpress.Xpf.Docking.BaseLayoutItem.IsCloseButtonVisibleProperty, new BooleanToVisibilityConverter());
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        if (PartCustomContent != null)
        {
            PartCustomContent.SizeChanged += OnSizeChanged;
        }
    }

    private void OnSizeChanged(object c, SizeChangedEventArgs e)
    {
    }
}
