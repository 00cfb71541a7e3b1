/*
 * A loading decorator around a spin editor. It exposes four commands for the XAML to bind, which
 * step the editor's value down or up or jump it to its minimum or maximum.
 */
namespace ChartPanels
{
    using DevExpress.Mvvm;
    using DevExpress.Xpf.Core;
    using System.Windows.Input;

    internal sealed partial class TrackBarSetupView:LoadingDecorator
    {
        private readonly ICommand spinDownCommand;
        private readonly ICommand spinUpCommand;
        private readonly ICommand minimizeCommand;
        private readonly ICommand maximizeCommand;

        public TrackBarSetupView()
        {
            InitializeComponent();

            // Each can-execute check compares the editor's current value with its bounds. At the
            // minimum, SpinDown and Minimize report false while SpinUp and Maximize report true.
            spinDownCommand = new DelegateCommand(() => SpinEditor.SpinDown(), () => SpinEditor.Value > SpinEditor.MinValue);
            spinUpCommand = new DelegateCommand(() => SpinEditor.SpinUp(), () => SpinEditor.Value < SpinEditor.MaxValue);
            maximizeCommand = new DelegateCommand(() => SpinEditor.Maximize(), () => SpinEditor.Value < SpinEditor.MaxValue);
            minimizeCommand = new DelegateCommand(() => SpinEditor.Minimize(), () => SpinEditor.Value > SpinEditor.MinValue);
        }

        public ICommand SpinDownCommand => spinDownCommand;
        public ICommand SpinUpCommand => spinUpCommand;
        public ICommand MinimizeCommand => minimizeCommand;
        public ICommand MaximizeCommand => maximizeCommand;
    }
}
