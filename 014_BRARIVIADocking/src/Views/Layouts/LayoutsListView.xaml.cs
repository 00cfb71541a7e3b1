/*
 * Debounces layout switching for the layouts list: each ResetBeginSelectionChanged event from the
 * view model restarts a 300 ms timer, and only once the events pause for that long does the timer
 * call ChangeCurrentLayout and stop itself. A burst of selection changes thus switches the layout
 * a single time.
 */
using System;
using System.Runtime.InteropServices;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Layouts;
using System.Windows;
using System.Windows.Threading;

namespace BRARIVIA.Docking.Views.Layouts
{
    /// <summary>
    ///     Логика взаимодействия для LayoutsListView.xaml
    /// </summary>
    [Guid("048B1EAA-183D-42A7-AE27-14D2AB85D9BB")]
    public partial class LayoutsListView
    {
        private static readonly TimeSpan BeginSelectonDelay = TimeSpan.FromMilliseconds(300);
        private readonly LayoutsListViewModel dataContext;

        private readonly DispatcherTimer _setCurrentLayoutTimer;

        public LayoutsListView(LayoutsListViewModel dataContext)
        {
            // Both the event subscription and the timer callback use the model, so a null one is
            // rejected before either is set up.
            if (dataContext == null) throw new ArgumentNullException(nameof(dataContext));
            this.dataContext = dataContext;
            InitializeComponent();
            this.dataContext.ResetBeginSelectionChanged += OnResetBeginSelectionChanged;
            // Created disabled so nothing fires before the first selection event.
            _setCurrentLayoutTimer = new DispatcherTimer(BeginSelectonDelay, DispatcherPriority.Background,
                (sender, e) =>
                {
                    dataContext.ChangeCurrentLayout();
                    // Stopping after one tick keeps each burst of events to exactly one layout
                    // change.
                    _setCurrentLayoutTimer.Stop();
                }, Dispatcher) {IsEnabled = false};
        }

        private void OnResetBeginSelectionChanged(object sender, EventArgs e)
        {
            _setCurrentLayoutTimer.Restart();
        }
    }
}
