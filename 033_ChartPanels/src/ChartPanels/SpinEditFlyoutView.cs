/*
 * Shows hover flyouts for the panel's elements and a currency flyout for its spin editors. When
 * the pointer rests 500 ms on an element whose Tag holds content, MainFlyout opens with that
 * content, placed by the element's attached properties. Moving onto another tagged element while
 * it is open just retargets it, and leaving closes it after 50 ms unless the pointer returns.
 * CurrencyFlyout opens under a spin editor on hover, or on a value change while editing, if the
 * view model allows currency change outside percent mode. Each flyout closes the other when it
 * opens.
 */
#nullable enable
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Flyout;
namespace ChartPanels
{
    internal sealed partial class SpinEditFlyoutView : UserControl

    {
        /// <summary>
        /// Pending delayed close; ShowFlyoutFor cancels it, so reaching another tagged element
        /// within 50 ms keeps MainFlyout open.
        /// </summary>
        private CancellationTokenSource? _closeCts;
        /// <summary>
        /// Pending 500 ms open delay, cancelled when the pointer leaves before it ends.
        /// </summary>
        private CancellationTokenSource? _openCts;
        /// <summary>
        /// Queued CurrencyFlyout relocation, cancelled when a newer one is queued.
        /// </summary>
        private CancellationTokenSource? _locationCts;
        /// <summary>
        /// Set true when a SpinEdit gets focus and false when it loses focus, so value changes made
        /// while the editor is unfocused do not open CurrencyFlyout.
        /// </summary>
        private bool _isEditing;

        public SpinEditFlyoutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These attached values are read from the hovered element by ShowFlyoutFor; unset elements
        /// get Top placement with centered flyout and indicator.
        /// </summary>
        public static readonly DependencyProperty FlyoutPlacementProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805284896), typeof(FlyoutPlacement), typeof(SpinEditFlyoutView), new PropertyMetadata(FlyoutPlacement.Top));
        public static readonly DependencyProperty IndicatorHorizontalAlignmentProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805284922), typeof(HorizontalAlignment), typeof(SpinEditFlyoutView), new PropertyMetadata(HorizontalAlignment.Center));
        public static readonly DependencyProperty FlyoutHorizontalAlignmentProperty = DependencyProperty.RegisterAttached(EmbeddedStringLoader.Lookup(1805284889), typeof(HorizontalAlignment), typeof(SpinEditFlyoutView), new PropertyMetadata(HorizontalAlignment.Center));

        public static void SetFlyoutPlacement(DependencyObject d, FlyoutPlacement s)
        {
            d.SetValue(FlyoutPlacementProperty, s);
        }

        public static FlyoutPlacement GetFlyoutPlacement(DependencyObject d)
        {
            return (FlyoutPlacement)d.GetValue(FlyoutPlacementProperty);
        }

        public static void SetIndicatorHorizontalAlignment(DependencyObject d, HorizontalAlignment s)
        {
            d.SetValue(IndicatorHorizontalAlignmentProperty, s);
        }

        public static HorizontalAlignment GetIndicatorHorizontalAlignment(DependencyObject d)
        {
            return (HorizontalAlignment)d.GetValue(IndicatorHorizontalAlignmentProperty);
        }

        public static void SetFlyoutHorizontalAlignment(DependencyObject d, HorizontalAlignment s)
        {
            d.SetValue(FlyoutHorizontalAlignmentProperty, s);
        }

        public static HorizontalAlignment GetFlyoutHorizontalAlignment(DependencyObject d)
        {
            return (HorizontalAlignment)d.GetValue(FlyoutHorizontalAlignmentProperty);
        }
        
        /// <summary>
        /// Elements with a null Tag are ignored. MouseLeave is added on each enter and removed by
        /// the leave handler, so handlers do not pile up.
        /// </summary>
        private async void OnElementMouseEnter(object d, MouseEventArgs s)
        {
            if (d is not FrameworkElement f ||
                f.Tag == null)
            {
                return;
            }

            f.MouseLeave += OnElementMouseLeave;

            if (MainFlyout.IsOpen)
            {
                ShowFlyoutFor(f);
                return;
            }

            try
            {
                _openCts = new CancellationTokenSource();
                // Example: the pointer enters, then leaves at 200 ms; the leave handler cancels
                // this token, the delay throws, and the catch clears the source while the flyout
                // stays shut.
                await Task.Delay(500, _openCts.Token);

                // If the pointer is gone without the delay being cancelled, the subscription added
                // above is removed and nothing opens.
                if (!f.IsMouseOver)
                {
                    f.MouseLeave -= OnElementMouseLeave;
                    return;
                }

                ShowFlyoutFor(f);
                MainFlyout.IsOpen = true;
            }
            catch (OperationCanceledException)
            {
                _openCts?.Dispose();
                _openCts = null;
            }
        }

        /// <summary>
        /// MainFlyout.Settings is only updated when it is a FlyoutSettings. Cancelling _closeCts
        /// here stops a close started by leaving the previous element.
        /// </summary>
        private void ShowFlyoutFor(FrameworkElement d)
        {
            MainFlyout.Content = d.Tag;

            MainFlyout.HorizontalAlignment = GetFlyoutHorizontalAlignment(d);
            MainFlyout.HorizontalContentAlignment = GetFlyoutHorizontalAlignment(d);

            if (MainFlyout.Settings is FlyoutSettings settings)
            {
                settings.Placement = GetFlyoutPlacement(d);
                settings.IndicatorHorizontalAlignment = GetIndicatorHorizontalAlignment(d);
            }

            MainFlyout.PlacementTarget = d;

            _closeCts?.Cancel();
        }

        /// <summary>
        /// The 50 ms delay gives the pointer time to reach a neighbouring element; its enter
        /// handler cancels this close through ShowFlyoutFor, and the catch swallows that
        /// cancellation.
        /// </summary>
        private async void OnElementMouseLeave(object d, MouseEventArgs s)
        {
            ((FrameworkElement)d).MouseLeave -= OnElementMouseLeave;
            _openCts?.Cancel();

            try
            {
                _closeCts?.Cancel();
                _closeCts = new CancellationTokenSource();

                await Task.Delay(50, _closeCts.Token);
                
                // Pointer came back over the same element, so the flyout stays open.
                if (((UIElement)d).IsMouseOver)
                {
                    return;
                }
                
                MainFlyout.IsOpen = false;
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                _closeCts?.Dispose();
                _closeCts = null;
            }
        }

        /// <summary>
        /// CurrencyFlyout is no wider than the editor. UpdateLocation is queued on the dispatcher
        /// so it runs after this handler returns; an older queued relocation is cancelled first.
        /// </summary>
        private void ShowCurrencyFlyout(BaseEdit d)
        {
            CurrencyFlyout.MaxWidth = d.ActualWidth;
            CurrencyFlyout.PlacementTarget = d;
            CurrencyFlyout.StaysOpen = true;
            CurrencyFlyout.IsOpen = true;

            _locationCts?.Cancel(throwOnFirstException: false);
            _locationCts?.Dispose();
            _locationCts = null;
            _locationCts = new CancellationTokenSource();

            Dispatcher.InvokeAsync(
                () =>
                {
                    CurrencyFlyout.UpdateLocation();
                },
                DispatcherPriority.Normal,
                _locationCts.Token
            );
        }

        private void OnSpinEditValueChanged(object d, EditValueChangedEventArgs s)
        {
            if (!_isEditing)
                return;

            // Any other data context, or a hidden editor, leaves the flyout unchanged.
            if (d is not BaseEdit { IsVisible: true } f ||
                DataContext is not ExpressOrderOptionsViewModel { IsSupportedChangeCurrency: true, IsPercentMode: false })
                return;

            ShowCurrencyFlyout(f);
        }

        private void OnSpinEditMouseEnter(object d, MouseEventArgs s)
        {
            if (d is not BaseEdit { IsVisible: true } f ||
                DataContext is not ExpressOrderOptionsViewModel { IsSupportedChangeCurrency: true, IsPercentMode: false })
                return;

            ShowCurrencyFlyout(f);
        }

        /// <summary>
        /// Ends editing, so later value changes no longer reopen CurrencyFlyout until the editor is
        /// focused again.
        /// </summary>
        private void OnSpinEditLostFocus(object d, RoutedEventArgs s)
        {
            _isEditing = false;
            CurrencyFlyout.IsOpen = false;
        }
        
        #region Flyout

        /// <summary>
        /// The two flyouts are kept exclusive: opening either one closes the other.
        /// </summary>
        private void OnMainFlyoutOpened(object d, EventArgs s)
        {
            CurrencyFlyout.IsOpen = false;
        }

        private void OnCurrencyFlyoutOpened(object d, EventArgs s)
        {
            MainFlyout.IsOpen = false;
        }

        /// <summary>
        /// Tag holds the element to focus; the focus call is queued so it runs after the current
        /// mouse-down handling.
        /// </summary>
        private void OnFocusLabelMouseDown(object d, MouseButtonEventArgs s)
        {
            if (((FrameworkElement)d).Tag is UIElement el)
            {
                Dispatcher.BeginInvoke(new Func<bool>(el.Focus));
            }
        }

        /// <summary>
        /// Only while MainFlyout is open does the selected item's content replace its content.
        /// </summary>
        private void OnComboItemSelected(object d, RoutedEventArgs s)
        {
            if (!MainFlyout.IsOpen)
            {
                return;
            }

            var f = (ComboBoxEditItem)d;
            MainFlyout.Content = f.Content;
        }

        /// <summary>
        /// Same as above, using the combo's new value as the flyout content.
        /// </summary>
        private void OnComboEditValueChanged(object d, EditValueChangedEventArgs s)
        {
            if (!MainFlyout.IsOpen)
            {
                return;
            }

            MainFlyout.Content = s.NewValue;
        }

        #endregion
    }
}
