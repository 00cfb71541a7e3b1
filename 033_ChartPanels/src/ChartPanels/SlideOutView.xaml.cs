/*
 * Shows a panel that slides by its own height between connected and disconnected visual states,
 * following the view model's IsConnected flag.
 */
namespace ChartPanels
{
    internal sealed partial class SlideOutView : System.Windows.Controls.UserControl
    {
        private readonly ReplayPlayerViewModel viewModel;

        public SlideOutView(ReplayPlayerViewModel viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
            // Starts in the disconnected state without transitions, before subscribing to the view
            // model.
            System.Windows.VisualStateManager.GoToElementState(rootGrid, disconnectedState.Name, false);
            ((DevExpress.Mvvm.BindableBase)this.viewModel).PropertyChanged += OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Runs on every property change, not only IsConnected, so the current state is re-entered
        /// each time; both animation ends come from ActualHeight at that moment, so a height of 40
        /// gives -40.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (viewModel.IsConnected)
            {
                hideAnimation.To = -base.ActualHeight;
                System.Windows.VisualStateManager.GoToElementState(rootGrid, connectedState.Name, true);
                return;
            }
            showAnimation.From = -base.ActualHeight;
            System.Windows.VisualStateManager.GoToElementState(rootGrid, disconnectedState.Name, true);
        }
    }
}
