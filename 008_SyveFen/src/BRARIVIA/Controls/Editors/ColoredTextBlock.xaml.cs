/*
 * Shows a nullable decimal as formatted text whose foreground and background colors follow the
 * value's sign, with an optional border, prefix and image. Every dependency property is registered
 * with the same change callback, so a change to any of them reruns UpdateState. UpdateState
 * rebuilds the stroke, fill, text color, text and image of the Rect, TextBlock and ImageElement
 * elements from the current property values. The constructor also runs it once, so the defaults
 * are applied before any property is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BRARIVIA.Controls.Editors
{
	/// <summary>
	/// Interaction logic for ColoredTextBlock.xaml
	/// </summary>
	public partial class ColoredTextBlock : UserControl
    {
        public ColoredTextBlock()
        {
            InitializeComponent();

            // Needed because default metadata values raise no change callback; without this call,
            // a control whose properties are never set would not get the default border, colors or
            // text.
            UpdateState();
        }
        #region Dependency Properties

        /// <summary>
        /// Null is a state distinct from zero: UpdateState then shows NullValue with the zero
        /// colors and hides the image.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value),
            typeof(decimal?),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        /// <summary>
        /// Prepended as given, before any '+' sign; a null, empty or whitespace-only prefix is
        /// dropped.
        /// </summary>
        public static readonly DependencyProperty PrefixProperty = DependencyProperty.Register(
            nameof(Prefix),
            typeof(string),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        /// <summary>
        /// Applied to the rectangle stroke on every update, whatever Value is, including null.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register(
            nameof(BorderColor),
            typeof(Brush),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                Brushes.Transparent,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        /// <summary>
        /// Used for both a zero value and a null value, as ZeroBackground is.
        /// </summary>
        public static readonly DependencyProperty ZeroColorProperty = DependencyProperty.Register(
            nameof(ZeroColor),
            typeof(Color),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                Colors.Black,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        public static readonly DependencyProperty PositiveColorProperty = DependencyProperty.Register(
            nameof(PositiveColor),
            typeof(Color),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                Colors.Green,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        public static readonly DependencyProperty NegativeColorProperty = DependencyProperty.Register(
            nameof(NegativeColor),
            typeof(Color),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                Colors.Red,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        public static readonly DependencyProperty ZeroBackgroundProperty = DependencyProperty.Register(
            nameof(ZeroBackground),
            typeof(Color),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                Colors.Transparent,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        public static readonly DependencyProperty PositiveBackgroundProperty = DependencyProperty.Register(
            nameof(PositiveBackground),
            typeof(Color),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                Colors.Transparent,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        public static readonly DependencyProperty NegativeBackgroundProperty = DependencyProperty.Register(
            nameof(NegativeBackground),
            typeof(Color),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                Colors.Transparent,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        /// <summary>
        /// Adds '+' only for values strictly above zero. Zero gets no sign, and negatives keep the
        /// minus written by formatting.
        /// </summary>
        public static readonly DependencyProperty ShowPositiveSignProperty = DependencyProperty.Register(
            nameof(ShowPositiveSign),
            typeof(bool),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        /// <summary>
        /// Shown as the whole text when Value is null; it does not get Prefix.
        /// </summary>
        public static readonly DependencyProperty NullValueProperty = DependencyProperty.Register(
            nameof(NullValue),
            typeof(string),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        /// <summary>
        /// Passed to decimal.ToString with the current culture; the default "0.00" turns 3 into
        /// 3.00 and -1.256 into -1.26.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            nameof(Format),
            typeof(string),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                "0.00",
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        /// <summary>
        /// Shown only while Value is non-null; a null Value hides the image even when one is set.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            nameof(Image),
            typeof(ImageSource),
            typeof(ColoredTextBlock),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                PropertiesChanged));

        #endregion

        #region Properties

        public decimal? Value
        {
            get => (decimal?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Prefix
        {
            get => (string)GetValue(PrefixProperty);
            set => SetValue(PrefixProperty, value);
        }

        public Brush BorderColor
        {
            get => (Brush)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color ZeroColor
        {
            get => (Color)GetValue(ZeroColorProperty);
            set => SetValue(ZeroColorProperty, value);
        }

        public Color PositiveColor
        {
            get => (Color)GetValue(PositiveColorProperty);
            set => SetValue(PositiveColorProperty, value);
        }

        public Color NegativeColor
        {
            get => (Color)GetValue(NegativeColorProperty);
            set => SetValue(NegativeColorProperty, value);
        }

        public Color ZeroBackground
        {
            get => (Color)GetValue(ZeroBackgroundProperty);
            set => SetValue(ZeroBackgroundProperty, value);
        }

        public Color PositiveBackground
        {
            get => (Color)GetValue(PositiveBackgroundProperty);
            set => SetValue(PositiveBackgroundProperty, value);
        }

        public Color NegativeBackground
        {
            get => (Color)GetValue(NegativeBackgroundProperty);
            set => SetValue(NegativeBackgroundProperty, value);
        }

        public bool ShowPositiveSign
        {
            get => (bool)GetValue(ShowPositiveSignProperty);
            set => SetValue(ShowPositiveSignProperty, value);
        }

        public string NullValue
        {
            get => (string)GetValue(NullValueProperty);
            set => SetValue(NullValueProperty, value);
        }

        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        public ImageSource Image
        {
            get => (ImageSource)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Shared by every property above; it ignores which property changed and always rebuilds
        /// the whole display.
        /// </summary>
        static void PropertiesChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            ((ColoredTextBlock)dependencyObject).UpdateState();
        }

        private void UpdateState()
        {
            Rect.Stroke = BorderColor;
            // Null branch: zero colors, NullValue text and no image.
            if (Value == null)
            {
                Rect.Fill = new SolidColorBrush(ZeroBackground);
                TextBlock.Foreground = new SolidColorBrush(ZeroColor);
                TextBlock.Text = NullValue;
                ImageElement.Source = null;
                ImageElement.Visibility = Visibility.Collapsed;
            }
            else
            {
                var value = Value.Value;
                // The sign picks one of three colors: 0.5 takes PositiveBackground, 0 takes
                // ZeroBackground and -0.5 takes NegativeBackground. The next line picks the text
                // color the same way.
                Rect.Fill = new SolidColorBrush(value > 0m ? PositiveBackground : value == 0m ? ZeroBackground : NegativeBackground);
                TextBlock.Foreground = new SolidColorBrush(value > 0m ? PositiveColor : value == 0m ? ZeroColor : NegativeColor);
                TextBlock.Text = ToString(value);
                // Collapsed rather than hidden, so an absent image takes no layout space.
                if (Image == null)
                {
                    ImageElement.Source = null;
                    ImageElement.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ImageElement.Source = Image;
                    ImageElement.Visibility = Visibility.Visible;
                }
            }
        }

        private string ToString(decimal value)
        {
            string prefix = string.IsNullOrWhiteSpace(Prefix) ? string.Empty : Prefix;
            // With Prefix "$", ShowPositiveSign true and Format "0.00", 2 gives "$+2.00", 0 gives
            // "$0.00" and -2 gives "$-2.00", because the prefix comes before the minus sign
            // written by formatting.
            if(ShowPositiveSign && value > 0)
                prefix += '+';

            // A null Format falls back to the general format of decimal.ToString.
            return prefix + value.ToString(Format);
        }
        #endregion
    }
}
