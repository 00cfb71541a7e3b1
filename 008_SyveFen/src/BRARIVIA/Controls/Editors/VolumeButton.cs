/*
 * A radio button that carries a decimal Volume and shows it as its own content, centered both
 * ways.
 */
using System.Windows;
using System.Windows.Controls;
using Utils.Xaml;

namespace BRARIVIA.Controls.Editors
{
    /// <summary>
    /// Custom button for volume values
    /// </summary>
    public class VolumeButton : RadioButton
    {
        #region Fields

        /// <summary>
        /// Defaults to 0 and binds two-way by default, so a binding set in markup can write changes
        /// back to its source.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register(
                nameof(Volume),
                typeof(decimal),
                typeof(VolumeButton),
                new FrameworkPropertyMetadata(0m,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        static VolumeButton()
        {
            // Points the default style key at this type, so a theme style keyed by VolumeButton is
            // used instead of the plain RadioButton look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VolumeButton),
                new FrameworkPropertyMetadata(typeof(VolumeButton)));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public VolumeButton()
        {
            // Binds Content to this button's own Volume, so the displayed content follows every
            // Volume change.
            XamlExtensions.SetBinding(this, ContentProperty, this, nameof(Volume), null);
            VerticalContentAlignment = VerticalAlignment.Center;
            HorizontalContentAlignment = HorizontalAlignment.Center;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Volume value
        /// </summary>
        public decimal Volume
        {
            get => (decimal)GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        #endregion Properties
    }
}
