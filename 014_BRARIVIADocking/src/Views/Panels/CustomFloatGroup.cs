/*
 * Extends the DevExpress floating group so that each saved layout remembers which child item was
 * active, and so the group's caption follows the caption of one of its layout panels. Layout
 * messages arrive through dependency properties. A start message records the activated item name
 * under the layout's Id, an end message restores that name and binds Caption to the matching
 * panel, and a delete message drops the layout's entry. When the floating window presenter is
 * added to UIElements, a handler waits for its window-created event and publishes the window as
 * ActualWindow. The serializing handler then reads ActualWindow to store the window's size and
 * placement. Handlers attached in OnCreate are detached in OnClosed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Controls;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Interop;
using DevExpress.Xpf.Docking.Base;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Docking.Views.Panels
{
    public class CustomFloatGroup : FloatGroup
    {
        public CustomFloatGroup()
        {
            // Runs when the layout serializer starts on this group, so FloatSize and the placement
            // attached properties are taken from the live window and not left at the values from
            // the last load.
            DXSerializer.AddStartSerializingHandler(this, (_, _) =>
            {
                // ActualWindow is set only after the presenter raises its window-created event;
                // until then nothing is captured and the stored size and placement stay as they
                // were.
                if (ActualWindow == null)
                {
                    LoggerHelper.LogWarn(this, "Не найден шаблон окна {GroupName}", Caption);
                    return;
                }

                FloatSize = new(ActualWindow.ActualWidth, ActualWindow.ActualHeight);

                // Each setter below uses the null-conditional, so a null placement sets every
                // placement attached property to null.
                WindowPlacementInfo currentWindowPlacement = ActualWindow.TryGetFixedPlacement(false)!;

                CustomFloatingWindowPresenter.SetNormalPosition(this, currentWindowPlacement?.NormalPosition);
                CustomFloatingWindowPresenter.SetMinPosition(this, currentWindowPlacement?.MinPosition);
                CustomFloatingWindowPresenter.SetMaxPosition(this, currentWindowPlacement?.MaxPosition);
                CustomFloatingWindowPresenter.SetWindowState(this, currentWindowPlacement?.WindowState);
                CustomFloatingWindowPresenter.SetFlags(this, currentWindowPlacement?.Flags);
            });
        }

        /// <summary>
        /// Each new value is forwarded to SetActivePanels; the callback runs only when the value
        /// changes, so assigning the same message instance again does nothing.
        /// </summary>
        public static readonly DependencyProperty StartLoadLayoutMessageProperty = DependencyProperty.Register(
            nameof(StartLoadLayoutMessage),
            typeof(StartLoadLayoutMessage),
            typeof(CustomFloatGroup),
            new PropertyMetadata(OnStartLoadLayoutMessageChanged));

        public static readonly DependencyProperty EndLoadLayoutMessageProperty = DependencyProperty.Register(
            nameof(EndLoadLayoutMessage),
            typeof(EndLoadLayoutMessage),
            typeof(CustomFloatGroup),
            new PropertyMetadata(OnEndLoadLayoutMessageChanged));

        public static readonly DependencyProperty DeleteLayoutMessageProperty = DependencyProperty.Register(
            nameof(DeleteLayoutMessage),
            typeof(DeleteLayoutMessage),
            typeof(CustomFloatGroup),
            new PropertyMetadata(OnDeleteLayoutMessageChanged));

        public static readonly DependencyProperty ActiveWorkspaceProperty = DependencyProperty.Register(
            nameof(ActiveWorkspace),
            typeof(WorkspaceViewModel),
            typeof(CustomFloatGroup),
            new PropertyMetadata(null));

        /// <summary>
        /// Read-only for outside callers: only this class and subclasses can set it through the
        /// key, which OnPresenterCreated does.
        /// </summary>
        private static readonly DependencyPropertyKey ActualWindowPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(ActualWindow),
            typeof(Window),
            typeof(CustomFloatGroup),
            new PropertyMetadata(null));

        public static readonly DependencyProperty ActualWindowProperty = ActualWindowPropertyKey.DependencyProperty;

        /// <summary>
        /// The delegates are kept in fields so that OnClosed can remove the same handlers that
        /// OnCreate and GetUIElements_OnCollectionChanged added.
        /// </summary>
        private CustomGetSerializablePropertiesEventHandler _getSerializablePropertiesHandler;
        private RoutedEventHandler _routedEventHandler;

        private static void OnStartLoadLayoutMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomFloatGroup)d).SetActivePanels(e.NewValue as StartLoadLayoutMessage);
        }

        public StartLoadLayoutMessage StartLoadLayoutMessage
        {
            get => (StartLoadLayoutMessage)GetValue(StartLoadLayoutMessageProperty);
            set => SetValue(StartLoadLayoutMessageProperty, value);
        }

        private static void OnEndLoadLayoutMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomFloatGroup)d).LoadPanels(e.NewValue as EndLoadLayoutMessage);
        }

        public EndLoadLayoutMessage EndLoadLayoutMessage
        {
            get => (EndLoadLayoutMessage)GetValue(EndLoadLayoutMessageProperty);
            set => SetValue(EndLoadLayoutMessageProperty, value);
        }

        private static void OnDeleteLayoutMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CustomFloatGroup)d).DeleteLayout(e.NewValue as DeleteLayoutMessage);
        }

        public DeleteLayoutMessage DeleteLayoutMessage
        {
            get => (DeleteLayoutMessage)GetValue(DeleteLayoutMessageProperty);
            set => SetValue(DeleteLayoutMessageProperty, value);
        }

        public WorkspaceViewModel ActiveWorkspace
        {
            get => (WorkspaceViewModel)GetValue(ActiveWorkspaceProperty);
            set => SetValue(ActiveWorkspaceProperty, value);
        }

        public Window ActualWindow
        {
            get => (Window)GetValue(ActualWindowProperty);
            protected set => SetValue(ActualWindowPropertyKey, value);
        }

        /// <summary>
        /// Makes the given window the owner of the floating window; nothing happens if the
        /// presenter is not found or has not created its window yet.
        /// </summary>
        public void SetOwnerWindow(Window window)
        {
            var floatingPresenter = this.GetUIElement<CustomFloatingWindowPresenter>();
            if (floatingPresenter == null)
            {
                return;
            }

            if (floatingPresenter.ActualWindow == null)
            {
                return;
            }

            floatingPresenter.ActualWindow.Owner = window;
        }

        private bool CheckTopMost()
        {
            if (!ComponentDispatcher.IsThreadModal)
            {
                return false;
            }

            var window = Application.Current.GetModelWindow();
            System.Media.SystemSounds.Exclamation.Play();
            window?.Activate();

            return true;
        }

        /// <summary>
        /// Depth-first search that returns the first LayoutPanel in item order, going down into a
        /// nested group before looking at later siblings; it returns null when the tree holds no
        /// panel. Example: Items = [group with no panel, group containing A, B] returns A.
        /// </summary>
        private LayoutPanel FindLayoutPanel(LayoutGroup group)
        {
            foreach (var item in group.Items)
            {
                if (item is LayoutGroup tg)
                {
                    var panel = FindLayoutPanel(tg);
                    if (panel != null)
                    {
                        return panel;
                    }
                }
                else if (item is LayoutPanel panel)
                {
                    return panel;
                }
            }

            return null;
        }

        private void DeleteLayout(DeleteLayoutMessage deleteLayoutMessage)
        {
            var panels = this.GetActivePanelByLayout();
            if (panels == null)
            {
                return;
            }

            // A message without a layout uses the empty string as the key to remove.
            var layoutId = deleteLayoutMessage?.Layout?.Id ?? string.Empty;
            panels.Remove(layoutId);
        }

        private void SetActivePanels(StartLoadLayoutMessage message)
        {
            var layout = message?.CurrentLayout;
            if (layout == null)
            {
                return;
            }

            // Creates the map on first use. An existing entry for the same layout Id is
            // overwritten, so only the last activated item name per layout is kept, and the map is
            // then stored back on the group.
            var panels = this.GetActivePanelByLayout() ?? new Dictionary<string, string>();
            panels[layout.Id] = this.GetActivatedLayoutItemName();
            this.SetActivePanelByLayout(panels);
        }

        /// <summary>
        /// Restores the active item that SetActivePanels recorded for the layout that just loaded
        /// and binds Caption to that panel. With no map, no entry, or no panel of that name, it
        /// falls back to binding Caption to the first panel that FindLayoutPanel finds.
        /// </summary>
        private void LoadPanels(EndLoadLayoutMessage message)
        {
            var layout = message?.CurrentLayout;
            if (layout == null)
            {
                return;
            }

            var panels = this.GetActivePanelByLayout();
            if (panels == null)
            {
                SetBindingHeader();
                return;
            }

            if (panels.TryGetValue(layout.Id, out string activeChildName))
            {
                // The name is restored even when no panel with it is found below; in that case
                // only the caption falls back.
                this.SetActivatedLayoutItemName(activeChildName);

                var panel = this.FindLayoutPanelByName(activeChildName);
                if (panel != null)
                {
                    // Clears any caption value restored from the layout before binding, so the
                    // group shows the panel's current caption.
                    ClearValue(BaseLayoutItem.CaptionProperty);

                    this.SetBinding(BaseLayoutItem.CaptionProperty, new Binding
                    {
                        Source = panel,
                        Path = new PropertyPath(nameof(Caption)),
                    });

                    return;
                }
            }

            SetBindingHeader();
        }

        /// <summary>
        /// Only Add actions are handled, and only the first presenter among the added items gets
        /// the handler.
        /// </summary>
        private void GetUIElements_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            var presenter = e.NewItems.OfType<CustomFloatingWindowPresenter>().FirstOrDefault();
            if (presenter == null)
            {
                return;
            }

            // ActualWindow is read when this event fires, not at the moment the presenter is
            // added.
            _routedEventHandler = OnPresenterCreated;
            presenter.AddHandler(CustomFloatingWindowPresenter.WindowOnCreatedEvent, _routedEventHandler);
        }

        /// <summary>
        /// Looks the presenter up again in UIElements instead of using the sender, and stores its
        /// window, or null when no presenter is present.
        /// </summary>
        private void OnPresenterCreated(object sender, RoutedEventArgs e)
        {
            ActualWindow = UIElements.GetElement<CustomFloatingWindowPresenter>()?.ActualWindow;
        }

        private void SetBindingHeader()
        {
            var panel = FindLayoutPanel(this);
            if (panel == null)
            {
                return;
            }

            ClearValue(BaseLayoutItem.CaptionProperty);

            this.SetBinding(BaseLayoutItem.CaptionProperty, new Binding
            {
                Source = panel,
                Path = new PropertyPath(nameof(Caption)),
            });
        }

        /// <summary>
        /// Marks Caption as serializable so that the group's caption is written to the saved layout
        /// and read back from it.
        /// </summary>
        private void OnGetSerializableProperties(object sender, CustomGetSerializablePropertiesEventArgs e)
        {
            e.SetPropertySerializable(BaseLayoutItem.CaptionProperty, new DXSerializable());
        }

        /// <summary>
        /// Attaches the serialization and UIElements handlers when the group is created; OnClosed
        /// removes them.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();

            _getSerializablePropertiesHandler = OnGetSerializableProperties;
            AddHandler(DXSerializer.CustomGetSerializablePropertiesEvent, _getSerializablePropertiesHandler);

            UIElements.CollectionChanged += GetUIElements_OnCollectionChanged;
        }

        protected override void OnClosed()
        {
            // Runs before base.OnClosed; if no presenter is found, no handler is removed from it.
            UIElements.GetElement<CustomFloatingWindowPresenter>()?.RemoveHandler(CustomFloatingWindowPresenter.WindowOnCreatedEvent, _routedEventHandler);

            base.OnClosed();

            UIElements.CollectionChanged -= GetUIElements_OnCollectionChanged;

            RemoveHandler(DXSerializer.CustomGetSerializablePropertiesEvent, _getSerializablePropertiesHandler);
        }

        /// <summary>
        /// A change that clears DockLayoutManager returns without calling the base, so the base
        /// class never sees the group lose its manager; all other changes pass through. Properties
        /// are matched by name, not by reference.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name == DockLayoutManager.DockLayoutManagerProperty.Name
                && e.NewValue == null)
            {
                return;
            }

            base.OnPropertyChanged(e);
            // Each time the group opens, Caption is rebound to its first layout panel, the same
            // fallback that SetBindingHeader uses.
            if (e.Property.Name == IsOpenProperty.Name)
            {
                if (e.NewValue.Equals(true))
                {
                    if (FindLayoutPanel(this) is {} panel)
                    {
                        ClearValue(BaseLayoutItem.CaptionProperty);

                        this.SetBinding(BaseLayoutItem.CaptionProperty, new Binding
                        {
                            Source = panel,
                            Path = new PropertyPath(nameof(Caption)),
                        });
                    }
                }
            }
        }

        private bool Predicate(PanelViewModelBase element)
        {
            return element.LayoutId == ActiveWorkspace?.CurrentLayout?.Id || element.LayoutId.IsNullOrWhiteSpace();
        }
    }
}
