/*
 * Lets the user rearrange the children of a WPF canvas at run time and saves or restores that
 * layout. Each named child gets a DesigningCanvasElement, created on first use and kept in a
 * dictionary. ApplyCanvasElement binds the child's position, size, visibility and optional style
 * properties to that element, so edits in the property-grid popup and drags on the canvas stay in
 * sync. In DesignMode, a left-button press captures the child under the mouse through Capture,
 * mouse moves drag it through Move, and release ends the drag through UnCapture. The arrow keys
 * nudge the captured child by one unit. When the canvas itself is resized, OnRenderSizeChanged
 * shifts or stretches the children that are not fixed, and Save and Load store and restore the
 * per-child states together with the canvas size.
 */
namespace BRARIVIA.Controls.Designer;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BRARIVIA.Controls.Editors;
using DevExpress.Xpf.PropertyGrid;
using Utils.Common.Collections;
using Utils.Xaml;

public class DesigningCanvas : Canvas
{
    /// <summary>
    /// Layer that holds the selection adorner. It is set when an element is selected and read by
    /// Release to remove that adorner.
    /// </summary>
    private AdornerLayer? _adornerLayer;
    /// <summary>
    /// Mouse position, relative to this canvas, at the moment of capture. Move measures each drag
    /// offset from this point.
    /// </summary>
    private Point _baseMousePosition;
    /// <summary>
    /// True from a left-button press on a child until UnCapture. While it is false, Move does
    /// nothing.
    /// </summary>
    private bool _isCaptured;
    /// <summary>
    /// _x and _y hold the selected element's Left and Top when it was selected, dropped or last nudged, so
    /// Move can add the mouse offset to that origin.
    /// </summary>
    private double _x;
    /// <summary>
    /// Move computes the new Top as point.Y - (_baseMousePosition.Y - _y). With a capture at Y=50,
    /// _y=10 and the mouse now at Y=70, the new Top is 70 - 40 = 30.
    /// </summary>
    private double _y;

    /// <summary>
    /// Marks a child whose Height grows and shrinks with the canvas height. The default is false,
    /// so children keep their height unless opted in.
    /// </summary>
    public static readonly DependencyProperty StretchHorizontallyProperty =
        DependencyProperty.RegisterAttached(
            "StretchHorizontally",
            typeof(bool),
            typeof(DesigningCanvas),
            new UIPropertyMetadata(false));

    public static readonly DependencyProperty StretchVerticallyProperty =
        DependencyProperty.RegisterAttached(
            "StretchVertically",
            typeof(bool),
            typeof(DesigningCanvas),
            new UIPropertyMetadata(false));

    /// <summary>
    /// Defaults to true, which means a child keeps its Left when the canvas width changes. Setting
    /// it to false makes the child move by the width delta instead.
    /// </summary>
    public static readonly DependencyProperty FixedXProperty =
        DependencyProperty.RegisterAttached(
            "FixedX",
            typeof(bool),
            typeof(DesigningCanvas),
            new UIPropertyMetadata(true));

    public static readonly DependencyProperty FixedYProperty =
        DependencyProperty.RegisterAttached(
            "FixedY",
            typeof(bool),
            typeof(DesigningCanvas),
            new UIPropertyMetadata(true));

    /// <summary>
    /// Opts a child into the button property group: Background, Foreground, FontSize and string
    /// Content. The child must be a ContentControl, because CreateCanvasElement casts it to one.
    /// </summary>
    public static readonly DependencyProperty ShowButtonSettingsProperty =
        DependencyProperty.RegisterAttached(
            "ShowButtonSettings",
            typeof(bool),
            typeof(DesigningCanvas),
            new UIPropertyMetadata(false));

    /// <summary>
    /// Opts a child into the ColoredTextBlock colour properties. CreateCanvasElement casts the
    /// child to ColoredTextBlock, so any other type throws.
    /// </summary>
    public static readonly DependencyProperty ShowColoredTextBlockSettingsProperty =
        DependencyProperty.RegisterAttached(
            "ShowColoredTextBlockSettings",
            typeof(bool),
            typeof(DesigningCanvas),
            new UIPropertyMetadata(false));

    /// <summary>
    /// Opts a child into the VolumeButton properties. The child must be a VolumeButton, because
    /// CreateCanvasElement casts it to that type.
    /// </summary>
    public static readonly DependencyProperty ShowVolumeButtonSettingsProperty =
        DependencyProperty.RegisterAttached(
            "ShowVolumeButtonSettings",
            typeof(bool),
            typeof(DesigningCanvas),
            new UIPropertyMetadata(false));

    public static readonly DependencyProperty PropertyGridControlStyleProperty =
        DependencyProperty.Register(
            "PropertyGridControlStyle",
            typeof(Style),
            typeof(DesigningCanvas),
            new PropertyMetadata(null, OnPropertyGridControlStyleChanged));

    /// <summary>
    /// Binds two-way by default, so a checkbox or view model bound to it can switch editing on and
    /// off. Every change runs OnDesignModeChanged.
    /// </summary>
    public static readonly DependencyProperty DesignModeProperty =
        DependencyProperty.Register(
            "DesignMode",
            typeof(bool),
            typeof(DesigningCanvas),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnDesignModeChanged));

    /// <summary>
    /// Per-child layout and style state, keyed by the child element. Entries are added by
    /// ApplyCanvasElement and read by Save, ResetColors, OnRenderSizeChanged and selection.
    /// </summary>
    private readonly Dictionary<FrameworkElement, DesigningCanvasElement> _initialPropertiesDictionary = new ();
    /// <summary>
    /// Hosts the property grid to the right of the canvas. It opens when a child is selected and
    /// closes on Release.
    /// </summary>
    private readonly Popup _popup;
    private readonly PropertyGridControl _propertyGrid;
    private FrameworkElement? _selectedElement;

    /// <summary>
    /// Invoked through EndDrag, which is passed to the DesignSelectionAdorner created for the
    /// selected element.
    /// </summary>
    public Action? DragCompleted;

    public DesigningCanvas()
    {
        // The canvas must be able to take keyboard focus, because DisableChildrenFocusable moves
        // focus here and arrow-key nudging relies on OnPreviewKeyDown.
        Focusable = true;
        // At this point the style property still holds its default, null. Later style changes
        // reach the grid through OnPropertyGridControlStyleChanged.
        _propertyGrid = new PropertyGridControl { Style = PropertyGridControlStyle };
        _popup = new Popup
                 {
                     Child = _propertyGrid, Width = 300, PlacementTarget = this, Placement = PlacementMode.Right, StaysOpen = true, HorizontalOffset = 5
                 };
    }

    /// <summary>
    /// A null element yields false from every getter in this group. For FixedX and FixedY this
    /// differs from their registered default of true.
    /// </summary>
    public static bool GetStretchHorizontally(UIElement? uiElement)
    {
        return uiElement is not null && (bool)uiElement.GetValue(StretchHorizontallyProperty);
    }

    public static void SetStretchHorizontally(UIElement uiElement, bool value)
    {
        uiElement?.SetValue(StretchHorizontallyProperty, value);
    }

    public static bool GetStretchVertically(UIElement? uiElement)
    {
        return uiElement is not null && (bool)uiElement.GetValue(StretchVerticallyProperty);
    }

    public static void SetStretchVertically(UIElement uiElement, bool value)
    {
        uiElement?.SetValue(StretchVerticallyProperty, value);
    }

    public static bool GetFixedX(UIElement? uiElement)
    {
        return uiElement is not null && (bool)uiElement.GetValue(FixedXProperty);
    }

    public static void SetFixedX(UIElement uiElement, bool value)
    {
        uiElement?.SetValue(FixedXProperty, value);
    }

    public static bool GetFixedY(UIElement? uiElement)
    {
        return uiElement is not null && (bool)uiElement.GetValue(FixedYProperty);
    }

    public static void SetFixedY(UIElement uiElement, bool value)
    {
        uiElement?.SetValue(FixedYProperty, value);
    }

    public static bool GetShowButtonSettings(UIElement? uiElement)
    {
        return uiElement is not null && (bool)uiElement.GetValue(ShowButtonSettingsProperty);
    }

    public static void SetShowButtonSettings(UIElement uiElement, bool value)
    {
        uiElement?.SetValue(ShowButtonSettingsProperty, value);
    }

    public static bool GetShowColoredTextBlockSettings(UIElement? uiElement)
    {
        return uiElement is not null && (bool)uiElement.GetValue(ShowColoredTextBlockSettingsProperty);
    }

    public static void SetShowColoredTextBlockSettings(UIElement uiElement, bool value)
    {
        uiElement?.SetValue(ShowColoredTextBlockSettingsProperty, value);
    }

    public static bool GetShowVolumeButtonSettings(UIElement? uiElement)
    {
        return uiElement is not null && (bool)uiElement.GetValue(ShowVolumeButtonSettingsProperty);
    }

    public static void SetShowVolumeButtonSettings(UIElement uiElement, bool value)
    {
        uiElement?.SetValue(ShowVolumeButtonSettingsProperty, value);
    }

    private static void OnPropertyGridControlStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((DesigningCanvas)d)._propertyGrid.Style = e.NewValue as Style;
    }

    public Style PropertyGridControlStyle
    {
        get => (Style)GetValue(PropertyGridControlStyleProperty);
        set => SetValue(PropertyGridControlStyleProperty, value);
    }

    private static void OnDesignModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((DesigningCanvas)d).OnDesignModeChanged((bool)e.NewValue);
    }

    public bool DesignMode
    {
        get => (bool)GetValue(DesignModeProperty);
        set => SetValue(DesignModeProperty, value);
    }

    public FrameworkElement? SelectedElement => _selectedElement;

    /// <summary>
    /// Only updates the field. Adorner and popup cleanup is done by Release, which must run before
    /// the selection changes.
    /// </summary>
    private void SetSelectedElement(FrameworkElement? element)
    {
        _selectedElement = element;
    }

    /// <summary>
    /// Registers canvasElement as the child's state, then shifts or stretches it by the given
    /// deltas. The Design* values keep the unclamped result, while Width and Height are clamped at
    /// 0. For example, Height 100 with deltaY -150 gives Height 0 and DesignHeight -50, so a later
    /// +150 brings it back to 100. A NaN Design* value is first seeded from the current value. The
    /// method then binds the child's properties to canvasElement, so both sides reflect later
    /// edits.
    /// </summary>
    private void ApplyCanvasElement(double deltaX, double deltaY, FrameworkElement element, DesigningCanvasElement canvasElement)
    {
        _initialPropertiesDictionary[element] = canvasElement;

        if (canvasElement.StretchVertically)
        {
            var height = canvasElement.Height + deltaY;

            canvasElement.Height = Math.Max(height, 0);
            canvasElement.DesignHeight = double.IsNaN(canvasElement.DesignHeight) ? height : canvasElement.DesignHeight + deltaY;
        }

        if (!canvasElement.FixedY)
        {
            canvasElement.Y += deltaY;
            canvasElement.DesignY = double.IsNaN(canvasElement.DesignY) ? canvasElement.Y : canvasElement.DesignY + deltaY;
        }

        if (canvasElement.StretchHorizontally)
        {
            var width = canvasElement.Width + deltaX;

            canvasElement.Width = Math.Max(width, 0);
            canvasElement.DesignWidth = double.IsNaN(canvasElement.DesignWidth) ? width : canvasElement.DesignWidth + deltaX;
        }

        if (!canvasElement.FixedX)
        {
            canvasElement.X += deltaX;
            canvasElement.DesignX = double.IsNaN(canvasElement.DesignX) ? canvasElement.X : canvasElement.DesignX + deltaX;
        }

        // IsFrozen is cleared here, after all deltas have been applied and before the bindings are
        // attached.
        canvasElement.IsFrozen = false;

        // From here on, changes made in the property grid to canvasElement show up on the child,
        // and the reverse happens where the binding direction allows it.
        element.SetBinding(LeftProperty, canvasElement, nameof(DesigningCanvasElement.X));
        element.SetBinding(TopProperty, canvasElement, nameof(DesigningCanvasElement.Y));
        element.SetBinding(WidthProperty, canvasElement, nameof(DesigningCanvasElement.Width));
        element.SetBinding(HeightProperty, canvasElement, nameof(DesigningCanvasElement.Height));
        element.SetBinding(
                VisibilityProperty,
                canvasElement,
                nameof(DesigningCanvasElement.Visibility),
                new VisibilityConverter()
               );
        element.SetBinding(FixedXProperty, canvasElement, nameof(DesigningCanvasElement.FixedX));
        element.SetBinding(FixedYProperty, canvasElement, nameof(DesigningCanvasElement.FixedY));
        element.SetBinding(StretchHorizontallyProperty, canvasElement, nameof(DesigningCanvasElement.StretchHorizontally));
        element.SetBinding(StretchVerticallyProperty, canvasElement, nameof(DesigningCanvasElement.StretchVertically));

        // Each optional group is bound only when its flag is set. If more than one flag is set,
        // FontSize is bound again by each group.
        if (GetShowButtonSettings(element))
        {
            canvasElement.Background.Bind(element, Control.BackgroundProperty);
            canvasElement.Foreground.Bind(element, Control.ForegroundProperty);
            element.SetBinding(Control.FontSizeProperty, canvasElement, nameof(DesigningCanvasElement.FontSize));
            element.SetBinding(ContentControl.ContentProperty, canvasElement, nameof(DesigningCanvasElement.Content));
        }

        if (GetShowColoredTextBlockSettings(element))
        {
            element.SetBinding(ColoredTextBlock.PositiveColorProperty, canvasElement, nameof(DesigningCanvasElement.PositiveColor));
            element.SetBinding(ColoredTextBlock.PositiveBackgroundProperty, canvasElement, nameof(DesigningCanvasElement.PositiveBackground));
            element.SetBinding(ColoredTextBlock.NegativeColorProperty, canvasElement, nameof(DesigningCanvasElement.NegativeColor));
            element.SetBinding(ColoredTextBlock.NegativeBackgroundProperty, canvasElement, nameof(DesigningCanvasElement.NegativeBackground));
            element.SetBinding(ColoredTextBlock.ZeroColorProperty, canvasElement, nameof(DesigningCanvasElement.ZeroColor));
            element.SetBinding(ColoredTextBlock.ZeroBackgroundProperty, canvasElement, nameof(DesigningCanvasElement.ZeroBackground));
            element.SetBinding(Control.FontSizeProperty, canvasElement, nameof(DesigningCanvasElement.FontSize));
        }

        if (GetShowVolumeButtonSettings(element))
        {
            canvasElement.Background.Bind(element, Control.BackgroundProperty);
            canvasElement.Foreground.Bind(element, Control.ForegroundProperty);
            element.SetBinding(Control.FontSizeProperty, canvasElement, nameof(DesigningCanvasElement.FontSize));
            element.SetBinding(VolumeButton.VolumeProperty, canvasElement, nameof(DesigningCanvasElement.Volume));
        }
    }

    /// <summary>
    /// Takes a snapshot of the child's current attached flags, Canvas position, size and
    /// visibility, plus the style values selected by its Show* flags. Canvas.Left and Canvas.Top
    /// are NaN when never set, so X and Y can start as NaN.
    /// </summary>
    private DesigningCanvasElement CreateCanvasElement(FrameworkElement element)
    {
        var canvasElement = new DesigningCanvasElement
                            {
                                Name = element.Name,
                                FixedX = GetFixedX(element),
                                FixedY = GetFixedY(element),
                                StretchHorizontally = GetStretchHorizontally(element),
                                StretchVertically = GetStretchVertically(element),
                                X = (double)element.GetValue(LeftProperty),
                                Y = (double)element.GetValue(TopProperty),
                                Width = element.Width,
                                Height = element.Height,
                                Visibility = element.Visibility == Visibility.Visible
                                    ? ElementVisibility.Visible
                                    : ElementVisibility.Hidden
                            };

        if (GetShowButtonSettings(element))
        {
            var contentControl = (ContentControl)element;

            canvasElement.Background.Brush = contentControl.Background;
            canvasElement.Foreground.Brush = contentControl.Foreground;
            canvasElement.FontSize = contentControl.FontSize;
            // The cast throws if the Content is not a string, so button children are expected to
            // carry text content.
            canvasElement.Content = (string)contentControl.Content;
        }

        if (GetShowColoredTextBlockSettings(element))
        {
            var element2 = (ColoredTextBlock)element;

            canvasElement.PositiveColor = element2.PositiveColor;
            canvasElement.PositiveBackground = element2.PositiveBackground;
            canvasElement.NegativeColor = element2.NegativeColor;
            canvasElement.NegativeBackground = element2.NegativeBackground;
            canvasElement.ZeroColor = element2.ZeroColor;
            canvasElement.ZeroBackground = element2.ZeroBackground;
            canvasElement.FontSize = element2.FontSize;
        }

        if (GetShowVolumeButtonSettings(element))
        {
            var volumeButton = (VolumeButton)element;

            canvasElement.Background.Brush = volumeButton.Background;
            canvasElement.Foreground.Brush = volumeButton.Foreground;
            canvasElement.FontSize = volumeButton.FontSize;
            canvasElement.Volume = volumeButton.Volume;
        }

        return canvasElement;
    }

    /// <summary>
    /// Returns the stored state, or else creates one and applies it with zero deltas. Applying it
    /// also adds the new state to the dictionary and binds the child to it.
    /// </summary>
    private DesigningCanvasElement GetCanvasElement(FrameworkElement element)
    {
        var canvasElement = _initialPropertiesDictionary.TryGetValue(element);

        if (canvasElement is not null)
            return canvasElement;

        canvasElement = CreateCanvasElement(element);
        ApplyCanvasElement(0, 0, element, canvasElement);

        return canvasElement;
    }

    /// <summary>
    ///     Запоминает элемент, для которого будет работать приподнимание и перемещение
    /// </summary>
    /// <param name="element">Элемент</param>
    /// <param name="startPoint">Точка, относительно которой будет осуществляться перемещение элемента</param>
    public bool Capture(DependencyObject element, Point startPoint)
    {
        if (element == null)
        {
            throw new ArgumentNullException(nameof(element));
        }

        // Outside DesignMode, nothing is captured and the click is left unhandled for the child
        // control.
        if (!DesignMode)
        {
            return false;
        }

        // Снимаем приподнимание предыдущего выделения
        Release();

        // Выделение рамки всего Canvas нам неинтересно
        if (Equals(element, this))
        {
            return false;
        }

        // The capture flag is set even if no child is found. Later Move calls then exit, because
        // SelectedElement is null.
        _isCaptured = true;
        _baseMousePosition = startPoint;

        // e.Source can be a nested part of a child's template, so the tree is walked up to the
        // direct Canvas child.
        SetSelectedElement(FindCanvasChild(element));
        if (SelectedElement == null)
        {
            // Returning true marks the mouse event handled, so in DesignMode the click does not
            // reach the children even when nothing is selected.
            return true;
        }

        EnableDesigningMode();

        return true;
    }

    /// <summary>
    /// Ends a drag started by Capture and returns whether one was active. That return value becomes
    /// e.Handled for the button-up event.
    /// </summary>
    public bool UnCapture()
    {
        if (!DesignMode)
        {
            return false;
        }

        if (!_isCaptured)
        {
            return false;
        }

        _isCaptured = false;

        if (SelectedElement != null)
        {
            // Stores the drop position as the new origin, so the next drag or arrow-key nudge
            // starts from where the element was released.
            _x = (double)SelectedElement.GetValue(LeftProperty);
            _y = (double)SelectedElement.GetValue(TopProperty);
        }

        return true;
    }

    /// <summary>
    /// Places the captured element so that it keeps the offset it had from the mouse at capture
    /// time. For example, with a capture at (100,50), an origin of (20,10) and the mouse now at
    /// (130,70), Left becomes 50 and Top becomes 30.
    /// </summary>
    public void Move(Point point)
    {
        if (!DesignMode)
        {
            return;
        }

        // Если ничего не захвачено
        if (!_isCaptured || SelectedElement == null)
            return;

        // Смещение в соответствии с отклонением в положении мыши
        SelectedElement.SetValue(TopProperty, point.Y - (_baseMousePosition.Y - _y));
        SelectedElement.SetValue(LeftProperty, point.X - (_baseMousePosition.X - _x));
    }

    /// <summary>
    ///     Сохранить положение элементов
    /// </summary>
    public DesigningCanvasSettings Save()
    {
        var canvasSettings = new DesigningCanvasSettings { ActualSize = new Size(ActualWidth, ActualHeight) };

        foreach (var element in Children.OfType<FrameworkElement>())
        {
            if (element.Name is null)
                continue;

            var canvasElement = _initialPropertiesDictionary.TryGetValue(element);

            if (canvasElement is not null)
                canvasSettings.Elements.Add(canvasElement);
        }

        return canvasSettings;
    }

    /// <summary>
    ///     Загрузить положения элементов из настроек
    /// </summary>
    public void Load(DesigningCanvasSettings settings, Point? delta = null)
    {
        // Entries with blank names are dropped. ToDictionary throws if two remaining entries share
        // a name.
        var dictionary = settings.Elements
                                 .Where(e => !String.IsNullOrWhiteSpace(e.Name))
                                 .ToDictionary(e => e.Name);

        double dx = 0;
        double dy = 0;

        if (settings.ActualSize is Size actualSize)
        {
            dx = ActualWidth - actualSize.Width;
            dy = ActualHeight - actualSize.Height;
        }
        else if (delta.HasValue)
        {
            dx = delta.Value.X;
            dy = delta.Value.Y;
        }

        dx = Math.Abs(dx) >= double.Epsilon ? dx : 0;
        dy = Math.Abs(dy) >= double.Epsilon ? dy : 0;

        foreach (var element in Children.OfType<FrameworkElement>())
        {
            // Each child is passed through ApplyCanvasElement, so after Load every child has a
            // dictionary entry and bindings.
            var canvasElement = dictionary.TryGetValue(element.Name!) ?? CreateCanvasElement(element);

            ApplyCanvasElement(dx, dy, element, canvasElement);
        }

        ResetColors();
    }

    /// <summary>
    /// Calls ResetBrush on the Background and Foreground of every tracked state, including children
    /// without button or volume settings.
    /// </summary>
    public void ResetColors()
    {
        foreach (var element in _initialPropertiesDictionary.Values)
        {
            element.Background.ResetBrush();
            element.Foreground.ResetBrush();
        }
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonDown(e);

        // The returned flag decides whether the press is swallowed. In DesignMode this stops the
        // child controls from reacting to clicks.
        e.Handled = Capture(e.Source as UIElement, Mouse.GetPosition(this));
    }

    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseLeftButtonUp(e);

        e.Handled = UnCapture();
    }

    /// <summary>
    /// Move is called on every mouse move. It filters on DesignMode and capture itself.
    /// </summary>
    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
        base.OnPreviewMouseMove(e);

        Move(Mouse.GetPosition(this));
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
        base.OnMouseEnter(e);

        // If the button was released while the mouse was outside the canvas, the button-up event
        // may never arrive. Re-entering with the button up ends the drag.
        if (!DesignMode || !_isCaptured)
        {
            return;
        }

        if (e.LeftButton != MouseButtonState.Pressed)
        {
            UnCapture();
        }
    }

    /// <summary>
    /// Applies the change in canvas size to each child. Stretching children change their Height or
    /// Width, and non-fixed children move by the same amount. Design* values accumulate the raw
    /// deltas, while the applied values are clamped at 0. For example, a canvas growing 40 in
    /// height moves a child with FixedY false from a DesignY of 100 to Top 140.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);

        var dy = sizeInfo.NewSize.Height - sizeInfo.PreviousSize.Height;
        var dx = sizeInfo.NewSize.Width - sizeInfo.PreviousSize.Width;

        foreach (var feObject in Children)
        {
            if (feObject is not FrameworkElement fe)
                return;

            // GetCanvasElement may create and bind the state here, so resizing registers every
            // child.
            var canvasElement = GetCanvasElement(fe);
            // IsFrozen stays true while the state and the child are both being written, and is
            // cleared after this child is done.
            canvasElement.IsFrozen = true;

            if (sizeInfo.HeightChanged)
            {
                if (GetStretchVertically(fe))
                {
                    canvasElement.DesignHeight += dy;
                    // Writes to both the element and the state, because the element may hold a
                    // local value rather than a binding.
                    canvasElement.Height = fe.Height = Math.Max(canvasElement.DesignHeight, 0);
                }

                if (!GetFixedY(fe))
                {
                    canvasElement.DesignY += dy;
                    var top = Math.Max(canvasElement.DesignY, 0);
                    fe.SetValue(TopProperty, top);
                    canvasElement.Y = top;
                }
            }

            if (sizeInfo.WidthChanged)
            {
                if (GetStretchHorizontally(fe))
                {
                    canvasElement.DesignWidth = Math.Max(0, canvasElement.DesignWidth + dx);
                    canvasElement.Width = fe.Width = Math.Max(canvasElement.DesignWidth, 0);
                }

                if (!GetFixedX(fe))
                {
                    canvasElement.DesignX += dx;
                    var left = Math.Max(canvasElement.DesignX, 0);
                    fe.SetValue(LeftProperty, left);
                    canvasElement.X = left;
                }
            }

            canvasElement.IsFrozen = false;
        }
    }

    /// <summary>
    /// In DesignMode with a selection, the arrow keys move the element one unit from the stored
    /// origin. Any key press, not only the arrows, is then marked handled.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);

        if (!DesignMode)
        {
            return;
        }

        if (SelectedElement == null)
        {
            return;
        }

        switch (e.Key)
        {
            case Key.Left:
                SelectedElement.SetValue(LeftProperty, _x - 1);
                break;

            case Key.Up:
                SelectedElement.SetValue(TopProperty, _y - 1);
                break;

            case Key.Right:
                SelectedElement.SetValue(LeftProperty, _x + 1);
                break;

            case Key.Down:
                SelectedElement.SetValue(TopProperty, _y + 1);
                break;

            default:
                break;
        }

        // Запоминаем положение выделенного элемента после перемещения курсором
        _x = (double)SelectedElement.GetValue(LeftProperty);
        _y = (double)SelectedElement.GetValue(TopProperty);
        e.Handled = true;
    }

    /// <summary>
    ///     Приподнять элемент и запретить двигать элементы
    /// </summary>
    private void EnableDesigningMode()
    {
        var element = SelectedElement!;
        _x = (double)element.GetValue(LeftProperty);
        _y = (double)element.GetValue(TopProperty);

        _adornerLayer = AdornerLayer.GetAdornerLayer(element);
        // The adorner receives EndDrag, so it can report a finished drag through DragCompleted.
        _adornerLayer?.Add(new DesignSelectionAdorner(element, EndDrag));

        var canvasElement = GetCanvasElement(element);
        // Restricts which properties the grid shows, based on the child's Show* flags.
        canvasElement.EditProperties = GetDesignerProperties(element);
        _propertyGrid.SelectedObject = canvasElement;

        _popup.IsOpen = true;

        DisableChildrenFocusable(true);
    }

    /// <summary>
    /// Clears the current selection. It removes the first adorner on the element, closes the popup,
    /// detaches the grid and forgets the element. With no selection it does nothing.
    /// </summary>
    private void Release()
    {
        if (SelectedElement == null)
        {
            return;
        }

        var adorners = _adornerLayer!.GetAdorners(SelectedElement);

        if (adorners != null)
        {
            _adornerLayer.Remove(adorners[0]);
        }

        _popup.IsOpen = false;
        _propertyGrid.SelectedObject = null;
        SetSelectedElement(null);
    }

    /// <summary>
    /// Entering design mode forces every child visible, so hidden ones can be selected, and makes
    /// the children unfocusable. Leaving design mode rebinds Visibility to the stored state. The
    /// grey background also gives empty areas a hit-testable surface to click on.
    /// </summary>
    private void OnDesignModeChanged(bool designMode)
    {
        Release();

        ClearDesignerBinding(designMode);
        DisableChildrenFocusable(designMode);

        Background = designMode
            ? Brushes.LightGray
            : Brushes.Transparent;
    }

    /// <summary>
    /// When clear is true, the Visibility binding is removed and each child is shown. Otherwise the
    /// Visibility binding is restored through GetCanvasElement, which may create the state.
    /// </summary>
    private void ClearDesignerBinding(bool clear)
    {
        foreach (var element in Children.OfType<FrameworkElement>())
        {
            if (clear)
            {
                BindingOperations.ClearBinding(element, VisibilityProperty);
                element.Visibility = Visibility.Visible;
            }
            else
                element.SetBinding(
                        VisibilityProperty,
                        GetCanvasElement(element),
                        nameof(DesigningCanvasElement.Visibility),
                        new VisibilityConverter()
                       );
        }
    }

    /// <summary>
    /// Focus is moved to the canvas afterwards in both directions, so arrow keys reach
    /// OnPreviewKeyDown.
    /// </summary>
    private void DisableChildrenFocusable(bool disable)
    {
        foreach (var element in Children.OfType<FrameworkElement>())
        {
            element.Focusable = !disable;
        }

        Keyboard.Focus(this);
    }

    /// <summary>
    /// Walks up from element until it reaches a direct child of this canvas, which it returns. The
    /// walk uses the visual tree for Visual or Visual3D and the logical tree otherwise, for example
    /// for text elements. It returns null when the top of the tree is reached without a match.
    /// </summary>
    private FrameworkElement? FindCanvasChild(DependencyObject element)
    {
        FrameworkElement? fe = null;

        while (element is not null)
        {
            fe = element as FrameworkElement;

            if (fe is not null && Children.Contains(fe))
            {
                break;
            }

            if (element is Visual or Visual3D)
                element = VisualTreeHelper.GetParent(element);
            else
                element = LogicalTreeHelper.GetParent(element);
        }

        return element as FrameworkElement;
    }

    private void EndDrag()
    {
        DragCompleted?.Invoke();
    }

    /// <summary>
    /// Lists the state property names the grid should show. The layout names always come first,
    /// followed by the groups selected by the Show* flags. FontSize, Background and Foreground can
    /// appear more than once when several flags are set.
    /// </summary>
    private static IEnumerable<string> GetDesignerProperties(UIElement uiElement)
    {
        yield return nameof(DesigningCanvasElement.X);
        yield return nameof(DesigningCanvasElement.Y);
        yield return nameof(DesigningCanvasElement.FixedX);
        yield return nameof(DesigningCanvasElement.FixedY);
        yield return nameof(DesigningCanvasElement.Width);
        yield return nameof(DesigningCanvasElement.Height);
        yield return nameof(DesigningCanvasElement.Visibility);
        yield return nameof(DesigningCanvasElement.StretchHorizontally);
        yield return nameof(DesigningCanvasElement.StretchVertically);

        if (GetShowButtonSettings(uiElement))
        {
            yield return nameof(DesigningCanvasElement.Background);
            yield return nameof(DesigningCanvasElement.Foreground);
            yield return nameof(DesigningCanvasElement.FontSize);
            yield return nameof(DesigningCanvasElement.Content);
        }

        if (GetShowColoredTextBlockSettings(uiElement))
        {
            yield return nameof(DesigningCanvasElement.PositiveColor);
            yield return nameof(DesigningCanvasElement.PositiveBackground);
            yield return nameof(DesigningCanvasElement.NegativeColor);
            yield return nameof(DesigningCanvasElement.NegativeBackground);
            yield return nameof(DesigningCanvasElement.ZeroColor);
            yield return nameof(DesigningCanvasElement.ZeroBackground);
            yield return nameof(DesigningCanvasElement.FontSize);
        }

        if (GetShowVolumeButtonSettings(uiElement))
        {
            yield return nameof(DesigningCanvasElement.Background);
            yield return nameof(DesigningCanvasElement.Foreground);
            yield return nameof(DesigningCanvasElement.FontSize);
            yield return nameof(DesigningCanvasElement.Volume);
        }
    }
}
