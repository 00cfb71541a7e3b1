/*
 * Holds a title template as a dependency property. Whenever the service's window changes, it
 * copies that template onto the new window through the title template behavior.
 */
using System.Windows;
using DevExpress.Mvvm.UI;

namespace ChartPanels
{
  internal sealed class TitleTemplateService : WindowAwareServiceBase
  {
    #region Fields

    public static readonly DependencyProperty TitleTemplateProperty =
      DependencyProperty.Register(
        "TitleTemplate",
        typeof(DataTemplate),
        typeof(TitleTemplateService),
        new PropertyMetadata(null, OnTitleTemplateChanged));

    #endregion

    #region Properties

    public DataTemplate TitleTemplate
    {
      get => (DataTemplate)GetValue(TitleTemplateProperty);
      set => SetValue(TitleTemplateProperty, value);
    }


    private static void OnTitleTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    #endregion

    #region Overriden Methods

    protected override void OnActualWindowChanged(Window oldWindow)
    {
      var window = ActualWindow;
      // Only a non-null window receives the template, and the previous window is left as it was.
      if (window != null)
        TitleTemplateBehavior.SetTitleTemplate(window, TitleTemplate);
    }

    #endregion
  }
}
