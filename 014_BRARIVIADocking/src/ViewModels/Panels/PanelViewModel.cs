/*
 * Drives one docked panel and its three commands: clone, layout settings and attach/detach from a
 * layout. Each command's can-execute check reads a Can* flag, and each flag's setter re-queries
 * its command. Closing and attach/detach both take the panel out of Workspace.PanelsSource with
 * DisableClosingBehavior set, and reset the flag in a finally block. Cloning reads the live
 * panel's screen position, size and float state, then asks ShowPanelViewModel for a new panel
 * under the same key.
 */
using System;
using System.Diagnostics;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Workspaces;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Xaml.Behaviors.Key;

namespace BRARIVIA.Docking.ViewModels.Panels;

public class PanelViewModel : PanelViewModelBase {
    /// <summary>
    /// This is the constructor's key, reused by the clone command so the new panel is of the same
    /// kind.
    /// </summary>
    private readonly string viewModelTypeKey;
    private readonly ICurrentDockLayoutManagerService dockLayoutManagerService;

    /// <summary>
    /// The flags start true, so every command is enabled until a flag is set to false.
    /// </summary>
    private bool _canClonePanel = true;
    private bool _canLayoutSettings = true;
    private bool _canAttachDetachLayout = true;
    private string _hotKeyTip;
    private string _LockCloneDescription;
    private string _LockLayoutSettingsDescription;
    private bool _isCloneVisible = true;
    private bool _isAttachDetachVisible = true;
    private WorkspaceViewModel _workspace;

    /// <summary>
    /// The commands are built last, and the Can* setters call RaiseCanExecuteChanged on them. A
    /// setter run before these lines would find a null command.
    /// </summary>
    public PanelViewModel( string viewModelKey, WorkspaceViewModel workspace, ICurrentDockLayoutManagerService dockLayoutManagerService )
    : base( viewModelKey ) {
        if ( viewModelKey == null )
            throw new ArgumentNullException( nameof( viewModelKey ) );
        if ( workspace == null )
            throw new ArgumentNullException( nameof( workspace ) );
        if ( dockLayoutManagerService == null )
            throw new ArgumentNullException( nameof( dockLayoutManagerService ) );

        viewModelTypeKey = viewModelKey;
        this.dockLayoutManagerService = dockLayoutManagerService;

        Workspace = workspace;

        AllowAttachDetachLayout = true;
        LayoutsSettingsCommand = new DelegateCommand( LayoutsSettingsCommandExecute, LayoutsSettingsCommandCanExecute );
        ClonePanelCommand = new DelegateCommand( ClonePanelCommandExecute, ClonePanelCommandCanExecute );
        AttachDetachLayoutCommand = new DelegateCommand<string>( AttachDetachLayoutCommandExecute, AttachDetachLayoutCommandCanExecute );
    }

    public WorkspaceViewModel Workspace {
        get => _workspace;
        set => SetProperty( ref _workspace, value, nameof( Workspace ) );
    }

    public bool CanClonePanel {
        get => _canClonePanel;
        // The callback re-queries ClonePanelCommand so bound controls pick up the new enabled
        // state.
        set => SetValue( ref _canClonePanel, value, () => ClonePanelCommand.RaiseCanExecuteChanged() );
    }

    public string LockClonePanelDescription {
        get => _LockCloneDescription;
        set => SetValue( ref _LockCloneDescription, value, nameof( LockClonePanelDescription ) );
    }

    public bool CanLayoutSettings {
        get => _canLayoutSettings;
        set => SetValue( ref _canLayoutSettings, value, () => LayoutsSettingsCommand.RaiseCanExecuteChanged() );
    }

    public string LockLayoutSettingsDescription {
        get => _LockLayoutSettingsDescription;
        set => SetValue( ref _LockLayoutSettingsDescription, value, nameof( LockLayoutSettingsDescription ) );
    }

    public bool CanAttachDetachLayout {
        get => _canAttachDetachLayout;
        set => SetValue( ref _canAttachDetachLayout, value, () => AttachDetachLayoutCommand.RaiseCanExecuteChanged() );
    }

    public string CloneHotKeyTip {
        get => _hotKeyTip;
        set => SetValue( ref _hotKeyTip, value, nameof( CloneHotKeyTip ) );
    }

    public bool IsCloneVisible {
        get => _isCloneVisible;
        set => SetValue( ref _isCloneVisible, value, nameof( IsCloneVisible ) );
    }

    public bool IsAttachDetachVisible {
        get => _isAttachDetachVisible;
        set => SetValue( ref _isAttachDetachVisible, value, nameof( IsAttachDetachVisible ) );
    }

    public IDelegateCommand AttachDetachLayoutCommand { get; }

    public IDelegateCommand LayoutsSettingsCommand { get; }

    public IDelegateCommand ClonePanelCommand { get; }

    /// <summary>
    /// This tries the attached DockLayoutManager value first and falls back to searching the
    /// panel's parents. The result can still be null.
    /// </summary>
    private static DockLayoutManager GetLayoutManager( BaseLayoutItem panel ) {
        var result = DockLayoutManager.GetDockLayoutManager( panel );
        result ??= LayoutHelper.FindParentObject<DockLayoutManager>( panel );
        return result;
    }

    /// <summary>
    /// The position is the panel's top-left on screen, shifted by 30 in each direction so the clone
    /// does not cover the original. For example, (100, 200) becomes (130, 230), and with a scale of
    /// 1.25 that is (162.5, 287.5). FitOnScreen then fits that point and the panel's size to the
    /// work area. Without a window, the work area is Rect.Empty and the scale is 1.
    /// </summary>
    private Point? GetCloneFloatLocation( LayoutPanel panel ) {
        var layoutManager = GetLayoutManager( panel );
        var location = panel.PointToScreen( new Point( 0d, 0d ) );
        location.Offset( 30d, 30d );

        var window = PanelsExtensions.GetParentWindow( panel ) ?? Window.GetWindow( layoutManager );
        var workArea = window == null ? Rect.Empty : TransformExtensions.GetScreenWorkArea( window );
        var scale = window == null ? new Point( 1d, 1d ) : TransformExtensions.GetScaleFromDevice( window );

        var scaledLocation = new Point( location.X * scale.X, location.Y * scale.Y );
        var size = new Size( panel.ActualWidth, panel.ActualHeight );
        return TransformExtensions.FitOnScreen( layoutManager, scaledLocation, size, workArea, true );
    }

    /// <summary>
    /// BeginUpdate and EndUpdate bracket the removal and base close. EndUpdate sits in finally so
    /// the pair stays matched even when closing throws. Errors are logged and not rethrown.
    /// </summary>
    public override void Close() {
        try {
            dockLayoutManagerService.BeginUpdate();
            LoggerHelper.LogDebug( this, "Closing panel. {0}", new StackTrace() );
            DisableClosingBehavior = true;
            Workspace?.PanelsSource.Remove( this );
            base.Close();
            Dispose();
        } catch ( Exception ex ) {
            LoggerHelper.LogError( this, "Failed to close panel.", ex, true );
        } finally {
            DisableClosingBehavior = false;
            dockLayoutManagerService.EndUpdate();
        }
    }

    private bool AttachDetachLayoutCommandCanExecute( string layoutId ) {
        return CanAttachDetachLayout;
    }

    /// <summary>
    /// The panel stays visible when layoutId is blank or equals the current layout's id. For
    /// example, with current layout "A" and id "B" it is hidden.
    /// </summary>
    private void AttachDetachLayoutCommandExecute( string layoutId ) {
        LayoutId = layoutId;
        var isVisible = StringExtensions.IsNullOrWhiteSpace( layoutId ) || Workspace?.CurrentLayout.Id == layoutId;
        // The parent float group is captured before SetIsVisible changes visibility.
        var parentFloatGroup = this.GetService<ICurrentLayoutPanelService>().GetParentFloatGroup();
        SetIsVisible( isVisible );

        // Nothing more happens if the panel is docked, not floating, or if it is still visible
        // after the update.
        if ( parentFloatGroup == null || IsVisible )
            return;

        // A hidden panel is moved out of its shared float group. It is removed, a new float group
        // is made with the old group's location and size, and the panel is re-added targeting that
        // group with IsRestored cleared. DisableClosingBehavior is held during the removal and
        // reset in finally.
        try {
            DisableClosingBehavior = true;
            Workspace?.PanelsSource.Remove( this );

            var newFloatGroup = dockLayoutManagerService.CreateNewFloatGroup( false );
            newFloatGroup.FloatLocation = parentFloatGroup.FloatLocation;
            newFloatGroup.FloatSize = parentFloatGroup.FloatSize;

            IsRestored = false;
            TargetName = newFloatGroup.Name;
            Workspace?.PanelsSource.Add( this );
        } finally {
            DisableClosingBehavior = false;
        }
    }

    private bool LayoutsSettingsCommandCanExecute() {
        return CanLayoutSettings;
    }

    private void LayoutsSettingsCommandExecute() {
        CommonDialogsExtensions.ShowLayoutsSettings( this.GetService<IDocumentManagerService>(), this );
    }

    private bool ClonePanelCommandCanExecute() {
        return CanClonePanel;
    }

    /// <summary>
    /// The clone's parameter is built from the live view. Its position comes from
    /// GetCloneFloatLocation and its size from the panel's actual width and height. TargetName is
    /// empty, and the layout, group, visibility and topmost values are copied from this panel.
    /// </summary>
    private void ClonePanelCommandExecute() {
        var parameter = ParameterWrapper.GetParameter( ParameterTargets.Clone );
        var layoutPanelService = this.GetService<ICurrentLayoutPanelService>();
        var panel = layoutPanelService.GetParentPanel();
        var floatLocation = GetCloneFloatLocation( panel );

        Rect? restoreBounds = null;
        // Restore bounds are only taken when the parent float group is maximized, so that state's
        // restore size carries over. Otherwise the value stays null.
        var floatGroup = PanelsExtensions.GetParentFloatGroup( panel );
        if ( floatGroup != null && floatGroup.FloatState == DevExpress.Xpf.Docking.FloatState.Maximized )
            restoreBounds = DocumentPanel.GetRestoreBounds( floatGroup );

        var panelParameter = new PanelParameter {
            LayoutId = LayoutId,
            TargetName = string.Empty,
            GroupIndex = SelectedGroup,
            InLayout = InLayout,
            IsVisible = IsVisible,
            FloatLocation = floatLocation,
            IsClone = true,
            RestoreFloatBounds = restoreBounds,
            FloatSize = new Size( panel.ActualWidth, panel.ActualHeight ),
            Topmost = layoutPanelService.GetTopmost(),
            FloatState = panel.IsFloatingRootItem
                ? PanelsExtensions.GetParentFloatGroup( panel )?.FloatState
                : DevExpress.Xpf.Docking.FloatState.Normal
        };

        ShowViewModelExtension.ShowPanelViewModel( this, viewModelTypeKey, parameter, null, panelParameter );
    }
}
