/*
 * Two static routed commands are exposed for a help panel. ShowConnectors opens a connections list
 * through an IDialogService fetched from the DataContext under a looked-up key. ShowInstructions
 * opens the localized instructions link.
 */
namespace ChartPanels {
    using System.Windows.Input;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.POCO;

    internal sealed partial class ConnectorsHelpView : System.Windows.Controls.UserControl {
        public ConnectorsHelpView() {
            this.InitializeComponent();
        }

        /// <summary>
        /// These are static, so every instance of this view shares one command object; the
        /// properties below only return these fields.
        /// </summary>
        static readonly RoutedUICommand showConnectorsCommand = new RoutedUICommand();

        static readonly RoutedUICommand showInstructionsCommand = new RoutedUICommand();

        public static RoutedUICommand ShowConnectorsCommand => showConnectorsCommand;

        public static RoutedUICommand ShowInstructionsCommand => showInstructionsCommand;

        void ShowConnectors(object sender, ExecutedRoutedEventArgs e) => DialogExtensions2.ShowConnectionsList(this.DataContext.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805348252)), this, null);

        void ShowInstructions(object sender, ExecutedRoutedEventArgs e) => NetworkHelper.OpenLink(BRARIVIA.Localization.Strings.InstructionUri, false);
    }
}
