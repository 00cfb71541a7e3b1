/*
 * Hosts the layout settings view model and forwards grid drag-and-drop events as messages:
 * starting a drag sends StartDragLayoutMessage and a drop sends DroppedLayoutMessage through the
 * injected messenger, so receivers need no reference to this view.
 */
using System.Runtime.InteropServices;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.ViewModels.Layouts;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid.DragDrop;

namespace BRARIVIA.Docking.Views.Layouts
{
    [Guid("D427C65C-46FA-4823-ACB3-767F3A5BCC8B")]
    public partial class LayoutsSettingsView: UserControl
    {
        private readonly IMessenger _messenger;

        public LayoutsSettingsView(LayoutsSettingsViewModel viewModel, IMessenger messenger)
        {
            // Assigned before InitializeComponent, so the messenger is already set when any
            // handler wired in the XAML runs.
            _messenger = messenger;
            InitializeComponent();
            DataContext = viewModel;
        }

        private void GridDragDropManager_Dropped(object sender, GridDroppedEventArgs e)
        {
            _messenger.Send(new DroppedLayoutMessage());
        }

        private void GridDragDropManager_StartDrag(object sender, GridStartDragEventArgs e)
        {
            _messenger.Send(new StartDragLayoutMessage());
        }
    }
}
