/*
 * Behavior for a ButtonEdit whose default button opens a dialog for choosing the data series that
 * feeds an indicator. The dialog service, the indicator and the current series are supplied
 * through three attached properties set on the edit itself. On click the handler reads them back
 * and builds an IndicatorSelectionViewModel from them plus an IAccountInfoProvider and a
 * DataUpdater obtained via Resolve. It then shows that model with OK and Cancel commands. Only
 * when the dialog returns the default OK command is the model's SelectedSeries written back to
 * SelectedDataSeries, where bindings on the edit can pick it up.
 */
using System.Windows;
using System.Windows.Threading;
using OBVENO.Indicators;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;

namespace ChartPanels
{
    /// <summary>
    ///     IndicatorSelectorBehavior
    /// </summary>
    public sealed class IndicatorSelectorBehavior : Behavior<ButtonEdit>
    {
        /// <summary>
        /// Identifies the <see cref="DialogServiceProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DialogServiceProperty =

            DependencyProperty.RegisterAttached("dl",
                typeof(IDialogService),
                typeof(IndicatorSelectorBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IndicatorProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicatorProperty =
            DependencyProperty.RegisterAttached("Indicator",
                typeof(Indicator),
                typeof(IndicatorSelectorBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="SelectedDataSeriesProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDataSeriesProperty =
            DependencyProperty.RegisterAttached("SelectedDataSeries",
                typeof(IDataSeries),
                typeof(IndicatorSelectorBehavior),
                new PropertyMetadata(null));

        /// <summary>
        ///     Установка <see cref="DialogServiceProperty" />
        /// </summary>
        public static void SetDialogService(DependencyObject d, IDialogService s) =>
            d.SetValue(DialogServiceProperty, s);

        /// <summary>
        ///     Получить <see cref="DialogServiceProperty" />
        /// </summary>
        public static IDialogService GetDialogService(DependencyObject d) =>
            (IDialogService) d.GetValue(DialogServiceProperty);

        /// <summary>
        ///     Установка <see cref="IndicatorProperty" />
        /// </summary>
        public static void SetIndicator(DependencyObject d, Indicator s) =>
            d.SetValue(IndicatorProperty, s);

        /// <summary>
        ///     Получить <see cref="IndicatorProperty" />
        /// </summary>
        public static Indicator GetIndicator(DependencyObject d) =>
            (Indicator) d.GetValue(IndicatorProperty);

        /// <summary>
        ///     Установка <see cref="SelectedDataSeriesProperty" />
        /// </summary>
        public static void SetSelectedDataSeries(DependencyObject d, IDataSeries s) =>
            d.SetValue(SelectedDataSeriesProperty, s);

        /// <summary>
        ///     Получить <see cref="SelectedDataSeriesProperty" />
        /// </summary>
        public static IDataSeries GetSelectedDataSeries(DependencyObject d) =>
            (IDataSeries) d.GetValue(SelectedDataSeriesProperty);

        /// <summary>
        /// Subscribing here ties the handler to the period the behavior is attached; OnDetaching
        /// removes it again.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DefaultButtonClick += AssociatedObject_DefaultButtonClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Without unsubscribing, a detached behavior would keep reacting to clicks and stay
            // referenced by the edit.
            AssociatedObject.DefaultButtonClick -= AssociatedObject_DefaultButtonClick;
        }

        private void AssociatedObject_DefaultButtonClick(object sender, RoutedEventArgs eventArgs)
        {
            // Attached values are read from the element that raised the click, so they must be set
            // on the edit carrying this behavior.
            var element = (BaseEdit) sender;
            var dialogService = GetDialogService(element);
            // Without a dialog service or an indicator the click does nothing and no dialog opens.
            if (dialogService == null)
                return;

            var indicator = GetIndicator(element);
            if (indicator == null)
                return;

            // The current series may be null; it is passed to the view model unchanged.
            var selectedDataSeries = GetSelectedDataSeries(element);
            var accountInfoProvider = this.Resolve<IAccountInfoProvider>();
            var dataFeed = this.Resolve<DataUpdater>();
            var model = new IndicatorSelectionViewModel(indicator, dataFeed, indicator.DataProvider,
                selectedDataSeries, accountInfoProvider);
            // ShowDialog returns the chosen UICommand; the property pattern below is false for
            // null and for Cancel, whose IsDefault stays false.
            if (dialogService.ShowDialog(new[]
                        {
                            new UICommand { Id = "OKButton", Caption = Strings.OKButton, Command = model.OkCommand, IsDefault = true },
                            new UICommand { Id = "CancelButton", Caption = Strings.CancelButton, IsCancel = true }
                        },
                        Strings.IndicatorSourceTitle,
                        typeof(SplashView).GetViewKey(),
                        model) is
                    {
                        IsDefault: true
                    })
            {
                // Cancel or closing the dialog leaves the previously selected series in place.
                SetSelectedDataSeries(element, model.SelectedSeries);
            }
        }
    }
}
