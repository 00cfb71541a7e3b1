using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.VisualElements;
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Utils.Common.Logging;
using RoutedEventArgs = System.Windows.RoutedEventArgs;

namespace BRARIVIA.Docking.Controls
{
    /// <summary>
    /// Custom ControlBoxButton
    /// </summary>
    public class CustomControlBoxButton : ControlBoxButton
    {
        /// <summary>
        /// isOpenLocker is only handed out as an IDisposable to scope the pointer handlers;
        /// menuItemIsOpenLocker stops IsOpenOnChanged from calling back into the menu while the
        /// menu's own Closed event is being applied.
        /// </summary>
        private readonly Locker isOpenLocker;
        private readonly Locker menuItemIsOpenLocker;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomControlBoxButton"/> class.
        /// </summary>
        public CustomControlBoxButton()
        {
            // Hovering this button while another button's menu is open moves the open state here,
            // so moving along the header switches menus without a click.
            this.MouseEnter += OnButtonMouseEnter;

            this.isOpenLocker = new Locker();
            this.menuItemIsOpenLocker = new Locker();
            // Setting false equals the default, so no change callback runs and no menu is touched
            // during construction.
            this.IsOpen = false;
        }

        /// <summary>
        /// Represents a routed event that occurs when the button is clicked.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(CustomControlBoxButton));

        /// <summary>
        /// Represents a routed event that occurs when the <see cref="IsOpen"/> property is changed.
        /// </summary>
        public static readonly RoutedEvent IsOpenChangedEvent =
            EventManager.RegisterRoutedEvent("IsOpenChanged", RoutingStrategy.Direct, typeof(RoutedValueChangedEventHandler<bool>), typeof(CustomControlBoxButton));

        /// <summary>
        /// Identifies the <see cref="GlyphGeometry"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GlyphGeometryProperty =
            DependencyProperty.Register("GlyphGeometry", typeof(object), typeof(CustomControlBoxButton), new PropertyMetadata(null, (d, e) => ((CustomControlBoxButton)d).HasGlyphGeometry = null != e.NewValue));

        /// <summary>
        /// Identifies the <see cref="GlyphGeometryTransform"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GlyphGeometryTransformProperty =
            DependencyProperty.Register("GlyphGeometryTransform", typeof(Transform), typeof(CustomControlBoxButton), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="GlyphGeometryTransformOrigin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GlyphGeometryTransformOriginProperty =
            DependencyProperty.Register("GlyphGeometryTransformOrigin", typeof(Point), typeof(CustomControlBoxButton), new PropertyMetadata(new Point()));

        /// <summary>
        /// Kept in step with GlyphGeometry by that property's change callback; true whenever the
        /// geometry is not null.
        /// </summary>
        private static readonly DependencyPropertyKey HasGlyphGeometryPropertyKey =
            DependencyProperty.RegisterReadOnly("HasGlyphGeometry", typeof(bool), typeof(CustomControlBoxButton), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="HasGlyphGeometry"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasGlyphGeometryProperty = HasGlyphGeometryPropertyKey.DependencyProperty;

        /// <summary>
        /// Read-only flag that OnPropertyChanged keeps equal to "Content is not null", so styles
        /// can trigger on it.
        /// </summary>
        private static readonly DependencyPropertyKey HasContentPropertyKey =
            DependencyProperty.RegisterReadOnly("HasContent", typeof(bool), typeof(CustomControlBoxButton), new PropertyMetadata(false));
        public static readonly DependencyProperty HasContentProperty = HasContentPropertyKey.DependencyProperty;

        /// <summary>
        /// Every change to IsOpen goes through IsOpenOnChanged, which shows or closes the attached
        /// menu and then raises IsOpenChanged.
        /// </summary>
        private static readonly DependencyPropertyKey IsOpenPropertyKey =
            DependencyProperty.RegisterReadOnly("IsOpen", typeof(bool), typeof(CustomControlBoxButton), new PropertyMetadata(false, (d, e) => ((CustomControlBoxButton)d).IsOpenOnChanged((bool)e.OldValue, (bool)e.NewValue)));
       
        /// <summary>
        /// Identifies the <see cref="IsOpen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = IsOpenPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="PopupContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register("PopupContent", typeof(object), typeof(CustomControlBoxButton), new PropertyMetadata(null, (d, e) => ((CustomControlBoxButton)d).PopupMenuOnChanged(e.OldValue, e.NewValue)));

        /// <summary>
        /// Identifies the <see cref="ShowArrow"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowArrowProperty =
            DependencyProperty.Register("ShowArrow", typeof(bool), typeof(CustomControlBoxButton), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so any instance of this class reports itself as custom unless a style
        /// or binding clears it.
        /// </summary>
        public static readonly DependencyProperty IsCustomProperty =
            DependencyProperty.Register("IsCustom", typeof(bool), typeof(CustomControlBoxButton), new PropertyMetadata(true));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(CustomControlBoxButton), new PropertyMetadata(false));

        public static readonly DependencyProperty IsGlyphLeftProperty =
            DependencyProperty.Register("IsGlyphLeft", typeof(bool), typeof(CustomControlBoxButton), new PropertyMetadata(true));


        /// <summary>
        /// Occurs when a user clicks a button.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Occurs when the <see cref="IsOpen"/> property value changes.
        /// </summary>
        public event RoutedValueChangedEventHandler<bool> IsOpenChanged
        {
            add { AddHandler(IsOpenChangedEvent, value); }
            remove { RemoveHandler(IsOpenChangedEvent, value); }
        }


        /// <summary>
        /// Called when user click on button
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            RaiseEvent(new RoutedEventArgs(ClickEvent));
        }

        /// <summary>
        /// Called when the <see cref="IsOpen"/> property value changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void IsOpenOnChanged(bool oldValue, bool newValue)
        {
            // Skipped while OnIsMenuOpenChanged holds the lock: the menu is already closed, and
            // closing it again would be redundant or re-enter the popup.
            this.menuItemIsOpenLocker.DoIfNotLocked(() => SetMenuIsOpen(newValue));

            // Raised after the menu has been shown or closed, so handlers see the popup already in
            // its new state.
            RaiseEvent(new RoutedValueChangedEventArgs<bool>(IsOpenChangedEvent, oldValue, newValue));
        }

        /// <summary>
        /// Called when [popup menu changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void PopupMenuOnChanged(object oldValue, object newValue)
        {
            // Content that is not an IPopupControl is ignored here: no handlers, no logical child,
            // no placement target.
            var oldMenu = oldValue as IPopupControl;
            if (null != oldMenu)
            {
                ((FrameworkElement)oldValue).RemoveHandler(ButtonBase.ClickEvent, closeButtonMenuEventHandler);
                oldMenu.Closed -= OnIsMenuOpenChanged;

                // Removed from the logical tree only when it was an IPopupControl, matching the
                // only path that may have added it.
                RemoveLogicalChild(oldValue);
            }

            var menu = newValue as IPopupControl;
            if (null != menu)
            {
                menu.Closed += OnIsMenuOpenChanged;

                // The delegate is kept in a field so the exact same instance can later be passed
                // to RemoveHandler.
                this.closeButtonMenuEventHandler = OnCloseButtonMenuClick;
                ((FrameworkElement)newValue).AddHandler(ButtonBase.ClickEvent, closeButtonMenuEventHandler);

                // Adopted as a logical child only when no other element already owns it, since an
                // element may have just one logical parent.
                if (((FrameworkElement)newValue).Parent == null)
                    AddLogicalChild(newValue);

                // Anchors the popup to this button so it opens next to it.
                menu.PlacementTarget = this;
            }
        }

        private void OnButtonMouseEnter(object sender, MouseEventArgs e)
        {
            // Buttons without a menu never take part in the open-state hand-over.
            if (this.PopupContent == null)
                return;

            // Walks the whole visual root, so the hand-over also reaches buttons in other panels
            // of the same window.
            var root = LayoutHelper.FindRoot(this, false);
            LayoutHelper.ForEachElement((FrameworkElement)root, x =>
            {
                if (x == this)
                    return;
                var pane = x as CustomControlBoxButton;

                if (pane != null)
                {
                    if (pane.IsOpen)
                    {
                        // This button is opened before the other is closed; if several were open,
                        // each one found passes its state here.
                        IsOpen = true;
                        pane.IsOpen = false;
                    }
                }
            });
        }

        private RoutedEventHandler closeButtonMenuEventHandler;

        void OnCloseButtonMenuClick(object sender, RoutedEventArgs e)
        {
            // Marks clicks from inside the menu as handled so they do not bubble up past it and
            // are not taken as clicks on the header button.
            e.Handled = true;
        }

        /// <summary>
        /// Called when the popup is closed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        void OnIsMenuOpenChanged(object sender, EventArgs e)
        {
            // Lock first so that setting IsOpen to false does not call ClosePopup on a menu that
            // has just closed itself.
            this.menuItemIsOpenLocker.Lock();
            this.IsOpen = false;
            ToolTipService.SetIsEnabled(this, true);
            this.menuItemIsOpenLocker.Unlock();
        }

        /// <summary>
        /// Sets the is menu open.
        /// </summary>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        void SetMenuIsOpen(bool visible)
        {
            // Mouse processing is disabled while the popup opens or closes; the returned token is
            // disposed later on the dispatcher so the mouse events caused by the change are
            // skipped too.
            var disableMouseEventsProcessing = NavigationTree.DisableMouseEventsProcessing();

            var menu = this.PopupContent as IPopupControl;
            if (null != menu)
            {
                if (visible)
                {
                    menu.ShowPopup(this);
                }
                else
                {
                    menu.ClosePopup();
                }
            }

            // The tooltip is turned off while the menu is open, so it cannot cover the menu, and
            // turned back on when it closes.
            ToolTipService.SetIsEnabled(this, !visible);

            if (disableMouseEventsProcessing != null)
                Dispatcher.BeginInvoke(new Action(() => disableMouseEventsProcessing.Dispose()));
        }

        /// <summary>
        /// Create disposable object that disable handling IsOpen property changing
        /// </summary>
        IDisposable DisableOpenStateHandlingTracker()
        {
            return this.isOpenLocker;
        }

        #region Overrides

        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            base.OnStyleChanged(oldStyle, newStyle);

            // Only a button bound to an item receives the notification, and the event source is a
            // DevExpress Docking type found by name through reflection.
            if (this.Item != null)
            {
                var itemType = Assembly
                    .GetAssembly(typeof(BaseLayoutItem))
                    .GetType("DevExpress.Xpf.Docking.Platform.SerializationService");
                this.ReceiveWeakEvent(itemType, this, EventArgs.Empty);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Exceptions from the base handling are logged and not rethrown, so the HasContent
                // update below still runs.
                base.OnPropertyChanged(e);
            }
            catch (Exception exception)
            {
                this.LogError(
                    $"OnPropertyChanged({e.Property.Name}) exception.",
                    exception,
                    true);
            }

            if (e.Property.Name == ControlBoxButton.ContentProperty.Name)
                this.HasContent = e.NewValue != null;
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseLeftButtonDown" /> event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <remarks>In WPF, this member overrides <see cref="M:System.Windows.UIElement.OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs)" />.</remarks>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A button without a menu keeps the normal button press behaviour.
            if (this.PopupContent == null)
            {
                base.OnMouseLeftButtonDown(e);
                return;
            }

            // Handled here so the base class does not treat the press as the start of a normal
            // click.
            e.Handled = true;
            this.Focus();
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                Mouse.Capture(this, CaptureMode.SubTree);
                if (IsMouseCaptured && e.ButtonState != MouseButtonState.Pressed)
                    ReleaseMouseCapture();
            }

            var releaseCapture = true;
            try
            {
                // The toggle runs inside the tracker's scope, so the open-state change happens
                // while it is held.
                using (DisableOpenStateHandlingTracker())
                    IsOpen = !IsOpen;

                // The capture is released only when the toggle throws; otherwise it stays with
                // this button until the button is released.
                releaseCapture = false;
            }
            finally
            {
                if (releaseCapture)
                    ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseEnter" /> event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <remarks>In WPF, this member overrides <see cref="M:System.Windows.UIElement.OnMouseEnter(System.Windows.Input.MouseEventArgs)" />.</remarks>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            using (DisableOpenStateHandlingTracker())
                base.OnMouseEnter(e);
        }

        /// <summary>
        /// Called before the <see cref="E:System.Windows.UIElement.MouseLeftButtonUp" /> event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <remarks>In WPF, this member overrides <see cref="M:System.Windows.UIElement.OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs)" />.</remarks>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (this.PopupContent == null)
            {
                base.OnMouseLeftButtonUp(e);
                return;
            }

            using (DisableOpenStateHandlingTracker())
                base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Gets an enumerator for the <see cref="T:System.Windows.DependencyObject" /> logical child elements of this element.
        /// </summary>
        /// <returns>An enumerator of the logical child elements.</returns>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                // The menu is reported as a logical child in addition to the base children; with
                // no menu the extra enumerator holds null.
                return new MergedEnumerator(new[] { base.LogicalChildren, new SingleObjectEnumerator((DependencyObject)PopupContent) });
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the glyph that is displayed on the button control.
        /// </summary>
        /// <returns>The <see cref="T:System.Windows.Media.Geometry" />. The default value is null.</returns>
        public Geometry GlyphGeometry
        {
            get { return (Geometry)GetValue(GlyphGeometryProperty); }
            set { SetValue(GlyphGeometryProperty, value); }
        }

        /// <summary>
        /// Sets the <see cref="Transform"/> value for a button glyph.
        /// </summary>
        /// <value>A <see cref="Transform"/> value that defines a glyph transformation.</value>
        public Transform GlyphGeometryTransform
        {
            get { return (Transform)GetValue(GlyphGeometryTransformProperty); }
            set { SetValue(GlyphGeometryTransformProperty, value); }
        }

        /// <summary>
        /// Sets the <see cref="Point"/> value for a button glyph transformation origin.
        /// </summary>
        /// <value>A <see cref="Point"/> value that defines a glyph's transformation origin point.</value>
        public Point GlyphGeometryTransformOrigin
        {
            get { return (Point)GetValue(GlyphGeometryTransformOriginProperty); }
            set { SetValue(GlyphGeometryTransformOriginProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether a glyph geometry is set.
        /// </summary>
        public bool HasGlyphGeometry
        {
            get { return (bool)GetValue(HasGlyphGeometryProperty); }
            protected set { SetValue(HasGlyphGeometryPropertyKey, value); }
        }

        /// <summary>
        /// Read-only; it follows the Content property and is updated in OnPropertyChanged.
        /// </summary>
        public bool HasContent
        {
            get { return (bool)GetValue(HasContentProperty); }
            protected set { SetValue(HasContentPropertyKey, value); }
        }

        /// <summary>
        /// Sets or returns a boolean value specifying whether or not controlbox popup menu is opened.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            // The setter is public but writes through the read-only key, so only code using this
            // property can change IsOpen; bindings cannot.
            set { SetValue(IsOpenPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets the content that is displayed when a <see cref="CustomControlBoxButton"/> is opened.
        /// </summary>
        /// <returns>The content displayed when the <see cref="CustomControlBoxButton"/> is opened. The default value is null.</returns>
        public object PopupContent
        {
            get { return GetValue(PopupContentProperty); }
            set { SetValue(PopupContentProperty, value); }
        }

        /// <summary>
        /// Sets or returns a boolean value specifying whether or not arrow should be shown near control box buttons.
        /// </summary>
        public bool ShowArrow
        {
            get { return (bool)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is custom.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is custom; otherwise, <c>false</c>.
        /// </value>
        public bool IsCustom
        {
            get { return (bool)GetValue(IsCustomProperty); }
            set { SetValue(IsCustomProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsGlyphLeft
        {
            get { return (bool)GetValue(IsGlyphLeftProperty); }
            set { SetValue(IsGlyphLeftProperty, value); }
        }

        #endregion
    }
}
