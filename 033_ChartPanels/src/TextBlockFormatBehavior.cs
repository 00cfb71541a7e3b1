/*
 * Writes a bound Value into the attached TextBlock's Text, formatted with an optional format
 * string, and rewrites it whenever either property changes.
 */
#nullable disable
using DevExpress.Mvvm.UI.Interactivity;
using System.Windows;
using System.Windows.Controls;
using Utils.Common;

public sealed class TextBlockFormatBehavior : Behavior<TextBlock>
{
  public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof (object), typeof (TextBlockFormatBehavior), new PropertyMetadata((object) null, new PropertyChangedCallback(TextBlockFormatBehavior.OnValuePropertyChanged)));
  public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register("StringFormat", typeof (string), typeof (TextBlockFormatBehavior), new PropertyMetadata((object) null, new PropertyChangedCallback(TextBlockFormatBehavior.OnStringFormatPropertyChanged)));

  /// <summary>
  /// Each callback takes the changed property from the event args and the other from the behavior,
  /// so both paths format with current values.
  /// </summary>
  private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    TextBlockFormatBehavior behavior = (TextBlockFormatBehavior) d;
    behavior.UpdateText((object) e.NewValue, behavior.StringFormat);
  }

  public object Value
  {
    get
    {
      return (object) this.GetValue(TextBlockFormatBehavior.ValueProperty);
    }
    set
    {
      this.SetValue(TextBlockFormatBehavior.ValueProperty, value);
    }
  }

  private static void OnStringFormatPropertyChanged(
    DependencyObject d,
    DependencyPropertyChangedEventArgs e)
  {
    TextBlockFormatBehavior behavior = (TextBlockFormatBehavior) d;
    behavior.UpdateText(behavior.Value, e.NewValue as string);
  }

  public string StringFormat
  {
    get
    {
      return (string) this.GetValue(TextBlockFormatBehavior.StringFormatProperty);
    }
    set
    {
      this.SetValue(TextBlockFormatBehavior.StringFormatProperty, (object) value);
    }
  }

  private void UpdateText(object value, string stringFormat)
  {
    // Before the behavior is attached there is no TextBlock, so changes are ignored.
    if (this.AssociatedObject == null)
      return;
    // A blank format prints the plain value. Otherwise the format goes into the composite item, so
    // StringFormat "N2" with 1234.5 builds "{0:N2}" and gives 1,234.50 under an English culture. A
    // null Value yields an empty string.
    this.AssociatedObject.Text = stringFormat.IsNullOrWhiteSpace() ? string.Format("{0}", value) : string.Format("{0:" + stringFormat + "}", value);
  }
}
