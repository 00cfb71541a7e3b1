/*
 * Shows pop-ups for item images and certain hyperlinks, driven by the two static routed commands.
 * Running the show-image command loads an image chosen through the element's
 * TemplateItemViewModel, places the preview pop-up relative to that element, opens it and captures
 * the mouse. The next mouse-up on the view closes it and releases capture. The hyperlink command
 * opens a second pop-up only for links whose target name matches a looked-up string.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ChartPanels
{
    public sealed partial class TemplateItemsView : UserControl
    {
        /// <summary>
        /// A single shared converter turns the chosen URL into an image source for every instance.
        /// </summary>
        static readonly ImageSourceConverter imageSourceConverter;

        static readonly RoutedUICommand showImageCommand;
        static readonly RoutedUICommand hyperlinkCommand;
        public static RoutedUICommand ShowImageCommand { get { return showImageCommand; } }
        public static RoutedUICommand HyperlinkCommand { get { return hyperlinkCommand; } }

        static TemplateItemsView()
        {
            imageSourceConverter = new ImageSourceConverter();
            showImageCommand = new RoutedUICommand();
            hyperlinkCommand = new RoutedUICommand();
        }

        public TemplateItemsView()
        {
            this.InitializeComponent();
        }

        private void OnViewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mouse capture, taken when the preview opened, routes this release here even if the
            // pointer has left the control.
            this.PreviewPopup.IsOpen = false;
            base.ReleaseMouseCapture();
        }

        private void OnHyperlinkPopupPreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.HyperlinkPopup.IsOpen = false;
        }

        private void OnShowImageCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Both commands report as always enabled, and marking the query handled ends its
            // routing here.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnShowImageExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The command parameter must be a FrameworkElement, since this cast throws for
            // anything else.
            System.Windows.FrameworkElement source = (System.Windows.FrameworkElement)e.Parameter;
            this.PreviewImage.Source = GetImageSource(source);
            this.PreviewPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            this.PreviewPopup.PlacementTarget = source;
            this.PreviewPopup.IsOpen = true;
            base.CaptureMouse();
        }

        private void OnHyperlinkCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnHyperlinkExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            System.Windows.Documents.Hyperlink hyperlink = (System.Windows.Documents.Hyperlink)e.Parameter;
            // Links whose TargetName differs from the looked-up string are ignored.
            if (hyperlink.TargetName == EmbeddedStringLoader.Lookup(1805285471))
            {
                this.HyperlinkContent.Content = hyperlink.DataContext;
                // A Tag that is not a FrameworkElement yields a null placement target.
                this.HyperlinkPopup.PlacementTarget = hyperlink.Tag as System.Windows.FrameworkElement;
                this.HyperlinkPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
                this.HyperlinkPopup.IsOpen = true;
            }
        }

        static System.Windows.Media.ImageSource GetImageSource(System.Windows.FrameworkElement element)
        {
            TemplateItemViewModel context;
            TemplateItemViewModel item;
            // A missing or different DataContext returns null, which leaves the preview blank.
            if (((item = (element.DataContext as TemplateItemViewModel))) != null)
            {
                context = item;
            }
            else
            {
                return null;
            }
            // The full image URL wins when HasFullImageUrl is true; otherwise ImageUrl is used.
            return (System.Windows.Media.ImageSource)imageSourceConverter.ConvertFrom(context.HasFullImageUrl ? context.FullImageUrl : context.ImageUrl);
        }
    }
}
