/*
 * Defines attached properties that let any element hand a panel toolbar its content, content
 * template, an icon and that icon's visibility. Each property has the Get/Set pair that XAML looks
 * up for an attached property of its registered name. Changes to Content and ContentTemplate
 * remeasure and rearrange the element and its parent. Icon and IconVisibility use plain metadata
 * with no layout flags, and IconVisibility defaults to Visible, so the icon shows unless it is
 * turned off.
 */
using System.Windows;

namespace BRARIVIA.Docking.Controls;

public static class PanelToolBarProperties
{
    /// <summary>
    /// Содержимое для выведения в верхней панели.
    /// </summary>
    public static readonly DependencyProperty ContentProperty = DependencyProperty.RegisterAttached("Content", typeof(object), typeof(PanelToolBarProperties), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    /// <summary>
    /// Шаблон содержимого для выведения в верхней панели.
    /// </summary>
    public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.RegisterAttached("ContentTemplate", typeof(DataTemplate), typeof(PanelToolBarProperties), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure));

    /// <summary>
    /// Иконка для выведения в нижней панели.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.RegisterAttached("Icon", typeof(object), typeof(PanelToolBarProperties), new PropertyMetadata(null));

    /// <summary>
    /// Возможность отображения иконки для выведения в нижней панели.
    /// </summary>
    public static readonly DependencyProperty IconVisibilityProperty = DependencyProperty.RegisterAttached("IconVisibility", typeof(Visibility), typeof(PanelToolBarProperties), new PropertyMetadata(Visibility.Visible));

    /// <summary>
    /// Each accessor calls the element directly, so passing a null element throws
    /// NullReferenceException.
    /// </summary>
    public static void SetContent(DependencyObject element, object value) => element.SetValue(ContentProperty, value);
    public static object GetContent(DependencyObject element) => element.GetValue(ContentProperty);
    public static void SetContentTemplate(DependencyObject element, DataTemplate value) => element.SetValue(ContentTemplateProperty, value);
    public static DataTemplate GetContentTemplate(DependencyObject element) => (DataTemplate)element.GetValue(ContentTemplateProperty);
    public static void SetIcon(DependencyObject element, object value) => element.SetValue(IconProperty, value);
    public static object GetIcon(DependencyObject element) => element.GetValue(IconProperty);
    /// <summary>
    /// The unboxing always gets a Visibility, since the property is registered with that type and a
    /// Visible default, so the getter never sees null.
    /// </summary>
    public static void SetIconVisibility(DependencyObject element, Visibility value) => element.SetValue(IconVisibilityProperty, value);
    public static Visibility GetIconVisibility(DependencyObject element) => (Visibility)element.GetValue(IconVisibilityProperty);
}
