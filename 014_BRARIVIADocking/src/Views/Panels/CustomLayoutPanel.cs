/*
 * A DevExpress layout panel that keeps its enclosing float window in step with itself. It reopens
 * the float group when the panel becomes visible, binds the float group's caption to its own
 * caption when loaded or activated, and hands activation to another visible panel in the same
 * float group when its layout id or closed-panel message changes. Parent changes are copied into
 * bindable dependency properties, recompute whether floating toolbars show, and raise
 * ParentChanged. A TopmostMessage is applied as soon as it is set and retried on load until the
 * topmost call reports success; after that the message is cleared.
 */
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Messages;
using BRARIVIA.Docking.ViewModels.Panels;
using System;
using System.Windows;
using System.Windows.Media;

namespace BRARIVIA.Docking.Views.Panels;

public class CustomLayoutPanel : LayoutPanel
{
    /// <summary>
    /// Holds the same item as Parent, but as a dependency property, so XAML bindings can react to
    /// reparenting; OnParentChanged keeps it current.
    /// </summary>
    public static readonly DependencyProperty BindableParentProperty = DependencyProperty.Register(name: "BindableParent", propertyType: typeof(BaseLayoutItem), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null));

    /// <summary>
    /// Callers can only read it (private setter); UpdateToolbarVisibility recomputes it on every
    /// parent or parent-items change.
    /// </summary>
    public static readonly DependencyProperty ShowFloatToolBarsProperty = DependencyProperty.Register(name: "ShowFloatToolBars", propertyType: typeof(bool), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(false));

    public static readonly DependencyProperty ParentTypeProperty = DependencyProperty.Register(name: "ParentType", propertyType: typeof(Type), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null));

    public static readonly DependencyProperty TopmostMessageProperty = DependencyProperty.Register(name: "TopmostMessage", propertyType: typeof(BRARIVIA.Docking.Messages.TopmostMessage), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null, TopmostMessageChanged));

    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(name: "Icon", propertyType: typeof(ImageSource), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null));

    /// <summary>
    /// Any change, including to or from null, runs RestoreActiveState through LayoutIdChanged.
    /// </summary>
    public static readonly DependencyProperty LayoutIdProperty = DependencyProperty.Register(name: "LayoutId", propertyType: typeof(string), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null, propertyChangedCallback: LayoutIdChanged));

    /// <summary>
    /// Any change, even back to null, runs RestoreActiveState; the message content is ignored.
    /// </summary>
    public static readonly DependencyProperty ClosedPanelMessageProperty = DependencyProperty.Register(name: "ClosedPanelMessage", propertyType: typeof(BRARIVIA.Docking.Messages.ClosedPanelMessage), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null, ClosedPanelMessage_Changed));

    public static readonly DependencyProperty ShowCaptionTextProperty = DependencyProperty.Register(name: "ShowCaptionText", propertyType: typeof(bool), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(true));

    public static readonly DependencyProperty CustomCaptionProperty = DependencyProperty.Register(name: "CustomCaption", propertyType: typeof(object), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null));

    public static readonly DependencyProperty CustomCaptionTemplateProperty = DependencyProperty.Register(name: "CustomCaptionTemplate", propertyType: typeof(DataTemplate), ownerType: typeof(CustomLayoutPanel), new PropertyMetadata(null));

    public event EventHandler? ParentChanged;

    protected override void OnParentChanged()
    {
        base.OnParentChanged();
        // Both values are set before the toolbar check and the event, so ParentChanged handlers
        // already see the new BindableParent and ParentType; ParentType becomes null when the
        // panel is detached.
        BindableParent = base.Parent;
        ParentType = base.Parent?.GetType();
        UpdateToolbarVisibility();
        RaiseParentChanged();
    }

    protected override void OnParentItemsChanged()
    {
        base.OnParentItemsChanged();
        UpdateToolbarVisibility();
    }

    protected override void OnVisibilityChanged(Visibility oldVisibility, Visibility newVisibility)
    {
        base.OnVisibilityChanged(oldVisibility, newVisibility);
        // Only a change to Visible matters; hiding the panel leaves its float group as it is.
        if (newVisibility != Visibility.Visible)
        {
            return;
        }
        FloatGroup parentFloatGroup = this.GetParentFloatGroup();
        if (parentFloatGroup != null)
        {
            // Opening the float group and making it Visible puts the float window back on screen
            // together with the panel.
            parentFloatGroup.IsOpen = true;
            ((UIElement)parentFloatGroup).Visibility = newVisibility;
        }
    }

    private void UpdateToolbarVisibility()
    {
        // True when the panel is itself the floating root, or its parent is a floating root
        // TabbedGroup; e.g. a panel inside a floating root LayoutGroup that is not tabbed gets
        // false.
        ShowFloatToolBars = (base.IsFloatingRootItem || ((base.Parent != null && base.Parent.IsFloatingRootItem) && base.Parent is TabbedGroup));
    }

    private void OnLayoutIdChanged(string? oldValue, string? newValue)
    {
        // Both ids are ignored; a new id only prompts a search for another visible panel to
        // activate.
        RestoreActiveState();
    }

    private void RestoreActiveState()
    {
        FloatGroup parentFloatGroup = this.GetParentFloatGroup();
        if (parentFloatGroup == null)
        {
            return;
        }
        // When no panel qualifies, activation is left unchanged.
        LayoutPanel? layoutPanel = FindActiveItem(parentFloatGroup);
        if (layoutPanel != null)
        {
            ((BaseLayoutItem)layoutPanel).IsActive = true;
        }
    }

    /// <summary>
    /// Searches the group's items depth-first in order, skipping this panel. For items [this,
    /// group{A with IsVisible false, B visible}, C visible] it descends into the group and returns
    /// B before reaching C. It returns null when no panel qualifies.
    /// </summary>
    private LayoutPanel? FindActiveItem(LayoutGroup layoutGroup)
    {
        BaseLayoutItem baseLayoutItem = null;
        LayoutGroup layoutGroup2 = null;
        foreach (BaseLayoutItem item in layoutGroup.Items)
        {
            baseLayoutItem = item;
            if (object.Equals(baseLayoutItem, this))
            {
                continue;
            }
            if (!(baseLayoutItem is LayoutGroup layoutGroup3))
            {
                // Matches only a panel whose data context is an IPanelViewModel with IsVisible not
                // false; panels with any other data context are passed over.
                if (baseLayoutItem is LayoutPanel { DataContext: IPanelViewModel { IsVisible: not false } })
                {
                    return (LayoutPanel)(object)baseLayoutItem;
                }

                continue;
            }

            layoutGroup2 = layoutGroup3;
            if (layoutGroup2 != null)
            {
                // A match anywhere in a nested group wins over later siblings at this level.
                LayoutPanel? layoutPanel = FindActiveItem(layoutGroup2);
                if (layoutPanel != null)
                {
                    return layoutPanel;
                }
            }
        }
        return null;
    }

    private void ClosedPanelMessage_Changed(ClosedPanelMessage? message)
    {
        RestoreActiveState();
    }

    protected void RaiseParentChanged()
    {
        this.ParentChanged?.Invoke(this, EventArgs.Empty);
    }

    protected void TopmostOnLoaded()
    {
        // The message is cleared only when SetPanelTopmost reports success, so an unapplied
        // message is tried again on the next load or parent load. Clearing it runs
        // TopmostMessageChanged again with null, which returns at once.
        if (TopmostMessage != null && PanelsExtensions.SetPanelTopmost(this, TopmostMessage.Topmost))
        {
            TopmostMessage = null;
        }
    }

    protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
    {
        base.OnMouseEnter(e);
        // Data contexts that are not IPanelViewModel get no notification.
        IPanelViewModel panelViewModel = base.DataContext as IPanelViewModel;
        panelViewModel?.RaiseMouseEnter();
    }

    public BaseLayoutItem BindableParent
    {
        get
        {
            return (BaseLayoutItem)(object)GetValue(BindableParentProperty);
        }
        set
        {
            SetValue(BindableParentProperty, (object)value);
        }
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
        TopmostOnLoaded();
        FloatGroup parentFloatGroup = this.GetParentFloatGroup();
        // A float group without a caption gets it bound to this panel's Caption; ClearValue first
        // removes any local value so the binding is the only source.
        if (parentFloatGroup != null && ((BaseLayoutItem)parentFloatGroup).Caption == null)
        {
            ((DependencyObject)parentFloatGroup).ClearValue(BaseLayoutItem.CaptionProperty);
            ((FrameworkElement)parentFloatGroup).SetBinding(BaseLayoutItem.CaptionProperty, (System.Windows.Data.BindingBase)new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(LayoutPanel.Caption))
            });
        }
        // An active panel rebinds the caption even when the float group already has one, so the
        // active panel's caption wins; the null-conditional calls cover a panel with no float
        // group.
        if (base.IsActive)
        {
            ((DependencyObject)parentFloatGroup)?.ClearValue(BaseLayoutItem.CaptionProperty);
            ((FrameworkElement)parentFloatGroup)?.SetBinding(BaseLayoutItem.CaptionProperty, (System.Windows.Data.BindingBase)new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(LayoutPanel.Caption))
            });
        }
    }

    protected override void OnParentLoaded()
    {
        base.OnParentLoaded();
        // Gives a pending topmost message another attempt once the parent has loaded.
        TopmostOnLoaded();
    }

    protected override void OnIsVisibleChanged(bool isVisible)
    {
        base.OnIsVisibleChanged(isVisible);
        // Unlike OnVisibilityChanged, this only reopens the float group and leaves its Visibility
        // as it is.
        if (isVisible)
        {
            FloatGroup parentFloatGroup = this.GetParentFloatGroup();
            if (parentFloatGroup != null)
            {
                parentFloatGroup.IsOpen = true;
            }
        }
    }

    protected override void OnIsActiveChanged(bool value)
    {
        base.OnIsActiveChanged(value);
        if (!value)
        {
            return;
        }
        // Found by walking layout or visual parents rather than through GetParentFloatGroup; the
        // newly active panel then takes over the float group's caption with the same binding that
        // OnLoaded sets.
        FloatGroup floatGroup = LayoutHelper.FindLayoutOrVisualParentObject<FloatGroup>((DependencyObject)this, true, (DependencyObject)null);
        if (floatGroup != null)
        {
            ((DependencyObject)floatGroup).ClearValue(BaseLayoutItem.CaptionProperty);
            ((FrameworkElement)floatGroup).SetBinding(BaseLayoutItem.CaptionProperty, (System.Windows.Data.BindingBase)new System.Windows.Data.Binding
            {
                Source = this,
                Path = new PropertyPath(nameof(LayoutPanel.Caption))
            });
        }
    }

    public bool ShowFloatToolBars
    {
        get
        {
            return (bool)(object)GetValue(ShowFloatToolBarsProperty);
        }
        private set
        {
            SetValue(ShowFloatToolBarsProperty, (object)value);
        }
    }

    public Type ParentType
    {
        get
        {
            return (Type)(object)GetValue(ParentTypeProperty);
        }
        set
        {
            SetValue(ParentTypeProperty, (object)value);
        }
    }

    public BRARIVIA.Docking.Messages.TopmostMessage TopmostMessage
    {
        get
        {
            return (BRARIVIA.Docking.Messages.TopmostMessage)(object)GetValue(TopmostMessageProperty);
        }
        set
        {
            SetValue(TopmostMessageProperty, (object)value);
        }
    }

    public ImageSource Icon
    {
        get
        {
            return (ImageSource)(object)GetValue(IconProperty);
        }
        set
        {
            SetValue(IconProperty, (object)value);
        }
    }

    public string LayoutId
    {
        get
        {
            return (string)(object)GetValue(LayoutIdProperty);
        }
        set
        {
            SetValue(LayoutIdProperty, (object)value);
        }
    }

    public BRARIVIA.Docking.Messages.ClosedPanelMessage ClosedPanelMessage
    {
        get
        {
            return (BRARIVIA.Docking.Messages.ClosedPanelMessage)(object)GetValue(ClosedPanelMessageProperty);
        }
        set
        {
            SetValue(ClosedPanelMessageProperty, (object)value);
        }
    }

    public bool ShowCaptionText
    {
        get
        {
            return (bool)(object)GetValue(ShowCaptionTextProperty);
        }
        set
        {
            SetValue(ShowCaptionTextProperty, (object)value);
        }
    }

    public object CustomCaption
    {
        get
        {
            return GetValue(CustomCaptionProperty);
        }
        set
        {
            SetValue(CustomCaptionProperty, (object)value);
        }
    }

    public DataTemplate CustomCaptionTemplate
    {
        get
        {
            return (DataTemplate)(object)GetValue(CustomCaptionTemplateProperty);
        }
        set
        {
            SetValue(CustomCaptionTemplateProperty, (object)value);
        }
    }

    private static void TopmostMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        CustomLayoutPanel panel = (CustomLayoutPanel)(object)d;
        if (!(e.NewValue is BRARIVIA.Docking.Messages.TopmostMessage value))
        {
            return;
        }
        // Here the message is applied through the parent float group, whereas TopmostOnLoaded
        // applies it through the panel itself; clearing on success re-enters this callback with
        // null, which the type check above stops.
        if (panel.GetParentFloatGroup().SetPanelTopmost(((BRARIVIA.Docking.Messages.TopmostMessage)value).Topmost))
        {
            panel.TopmostMessage = null;
        }
    }

    private static void LayoutIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        CustomLayoutPanel customLayoutPanel = (CustomLayoutPanel)(object)d;
        object oldValue = e.OldValue;
        // Both values are turned into strings with ToString, and a null value stays null.
        string? oldValue2 = oldValue?.ToString();
        object newValue = e.NewValue;
        string? newValue2 = newValue?.ToString();
        customLayoutPanel.OnLayoutIdChanged(oldValue2, newValue2);
    }

    private static void ClosedPanelMessage_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((CustomLayoutPanel)(object)d).ClosedPanelMessage_Changed(e.NewValue as BRARIVIA.Docking.Messages.ClosedPanelMessage);
    }
}
