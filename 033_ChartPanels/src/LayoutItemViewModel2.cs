using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Workspaces;
using System.Windows.Input;

/// <summary>
/// Компановка
/// </summary>
internal sealed class LayoutItemViewModel2 : WorkspaceLayoutViewModel2, ILayoutItem
{
    private readonly WorkspaceViewModel _workspace;
    private readonly LayoutViewModel _layout;

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="LayoutItemViewModel2"/>
    /// </summary>
    /// <param name="manager">Менеджер рабочего пространства.</param>
    /// <param name="layout">Выбранная компановка.</param>
    /// <param name="connectors">Настройки подключений.</param>
    public LayoutItemViewModel2(WorkspaceManagerViewModel manager, LayoutViewModel layout, IConnectorSettingsCollection connectors) : base(manager, layout, connectors)
    {
        _workspace = manager.Workspace;
        _layout = layout;            
        // The command shows a dialog first; Delete removes the layout directly without asking.
        DeleteCommand = new DelegateCommand(DeleteLayoutAction);            
    }

    /// <summary>
    /// Описание объекта        
    /// </summary>
    public override string ToString() => BRARIVIA.Localization.Strings.LayoutColumn +" " + Name;
    /// <summary>
    /// Команда удаления комановки с рабочего пространства
    /// </summary>
    public void Delete() => _workspace.DeleteLayout(_layout);
    /// <summary>
    /// Команда удаления
    /// </summary>
    public ICommand DeleteCommand { get; }

    private void DeleteLayoutAction()
    {
        // The service is found by this key; without it registered, the call below throws.
        var dialogService = GetService<IDialogService>("Dialogs.DeleteLayout");

        if (dialogService.DeleteLayout(_workspace, _layout, this))
        {
            var behavior = this.GetService<BRARIVIA.Docking.Behaviors.ICurrentWindowServiceEx>();
            // After a confirmed delete the current window is brought to the front, if that service
            // exists.
            behavior?.Top();
        }
     }

}
