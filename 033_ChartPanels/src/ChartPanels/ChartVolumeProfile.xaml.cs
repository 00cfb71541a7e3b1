/*
 * Shows a list of instrument rows in a custom-drawn control named VolumeProfile inside a docking
 * panel. It connects that control to a WatchlistViewModel, and turns mouse, keyboard, clipboard
 * and drag-and-drop input into selection changes and list edits on that view model. Redraws are
 * throttled: input handlers set HasChanged or restart an interaction stopwatch, and a background
 * loop started on Loaded polls these values and invalidates the render only when the conditions
 * line up. Settings changes restart a one-second timer whose tick flushes pending contracts.
 * Process copies theme colors into the common settings, and the constructor calls it once with the
 * current application theme.
 */
namespace ChartPanels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Core.ConditionalFormatting.Themes;
    using DevExpress.Xpf.Grid;
    using DevExpress.Xpf.Utils.Themes;
    using BRARIVIA.Controls.Drawing;
    using BRARIVIA.Core.Server;
    using BRARIVIA.Docking.Extensions;
    using BRARIVIA.Docking.ViewModels.Panels;
    using BRARIVIA.Platform.Settings.Common;
    using BRARIVIA.Rendering.Control;
    using Utils.Common.Logging;
    using MouseButtons = System.Windows.Forms.MouseButtons;

    internal sealed partial class ChartVolumeProfile : UserControl, IStringCommand
    {
        /// <summary>
        /// One-shot debounce timer. It is created disabled, restarted on each settings change, and
        /// stopped on its first tick, so FlushPendingContracts runs once, one second after the last
        /// change in a burst.
        /// </summary>
        private readonly DispatcherTimer _drawTimer;
        /// <summary>
        /// Frame-rate gate read by the render loop. Interaction reported through SetInteracted
        /// applies to it, and NonInteractiveFps comes from the UpdateRate setting.
        /// </summary>
        private readonly FpsWatcher _fpsWatcher;

        /// <summary>
        /// Measures the time since the last layout change or handled navigation key; the render
        /// loop draws nothing until it reaches 500 ms. It starts at construction, so the first 500
        /// ms after creation are also held back.
        /// </summary>
        private readonly Stopwatch _interactionWatcher = Stopwatch.StartNew();
        private readonly IPanelViewModel _panelViewModel;
        private readonly WatchlistViewModel _settingsController;
        private readonly IDataFeedSession _dataFeedSession;
        private readonly IConnectorManager _connectorManager;
        private readonly IAccountInfoProvider _accountInfoProvider;
        /// <summary>
        /// Anchor row for Shift range operations. It is set by a plain or Control press on an
        /// unselected row, by non-Shift navigation keys, and by the first move of a press when
        /// still null; it may stay null.
        /// </summary>
        private WatchlistItemViewModel? _lastHoveredItem;
        /// <summary>
        /// State of the current left-button gesture. Mouse down sets it, move and up read it, up
        /// resets it to None, and a completed drag sets it to AfterDrag.
        /// </summary>
        private DragState _dragState = DragState.None;
        /// <summary>
        /// Position of the most recent left press, used as the origin for the five-pixel drag
        /// threshold.
        /// </summary>
        private Point _pressPoint;

        /// <summary>
        /// Cleared on Unloaded to end the background render loop, which reads it from a thread-pool
        /// thread.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Last effects reported through GiveFeedback. OnQueryContinueDrag compares them with Move
        /// to decide whether the dragged rows leave this list.
        /// </summary>
        private DragDropEffects _allowedEffects;
        
        public ChartVolumeProfile(IPanelViewModel panelViewModel, WatchlistViewModel settingsController, IDataFeedSession dataFeedSession,
            IConnectorManager connectorManager, IAccountInfoProvider accountInfoProvider)
        {
            // Each required service is checked before any wiring happens. The exception's
            // parameter name comes from the embedded string table.
            if (settingsController == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805272389));
            if (dataFeedSession == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805272400));
            if (connectorManager == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805272415));
            if (accountInfoProvider == null)
                throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805272362));

            _panelViewModel = panelViewModel;
            _settingsController = settingsController;
            _dataFeedSession = dataFeedSession;
            _connectorManager = connectorManager;
            _accountInfoProvider = accountInfoProvider;

            // The non-interactive rate comes from the UpdateRate setting, for example Medium gives
            // 4. GetAppropriateFps needs only _settingsController, which is already assigned, so
            // it can run before InitializeComponent; an unknown rate throws here and aborts
            // construction.
            _fpsWatcher = new FpsWatcher
            {
                MaxFps = 50,
                NonInteractiveFps = GetAppropriateFps(),
                InteractedResetPeriod = 500
            };

            // InitializeComponent creates VolumeProfile and the bar items, so every statement
            // below that touches them must come after it.
            InitializeComponent();

            // The first listener invalidates the render directly. The second restarts the
            // one-second flush timer.
            _settingsController.AddChangedListener(VolumeProfile.InvalidateRender);
            _settingsController.AddChangeListener(OnSettingsChanged);
            // Only the columns present in ColumnsSource at construction are subscribed by this
            // loop.
            foreach (var col in _settingsController.ColumnsSource)
            {
                col.AddChanged(OnColumnSettingsChanged);
            }

            // The settings object draws the rows through DrawRows; this control only decides when
            // to invalidate.
            VolumeProfile.AddRenderHandler(_settingsController.DrawRows);
            VolumeProfile.AddLayoutChangedHandler(OnLayoutChanged);
            // On resize, the new canvas size is pushed into the settings and HasChanged is set, so
            // the render loop redraws at the new size.
            VolumeProfile.AddResizeHandler((sender, e) =>
            {
                _settingsController.HasChanged = true;
                _settingsController.CanvasHeight = VolumeProfile.CanvasHeight;
                _settingsController.CanvasWidth = VolumeProfile.CanvasWidth;
            });

            // Background priority, and disabled until OnSettingsChanged restarts it.
            _drawTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, DrawingTimerTickEvent, Dispatcher)
            {
                IsEnabled = false
            };
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            // GetToolbarSource is an iterator, so the bar items are produced whenever the toolbar
            // enumerates the sequence.
            _panelViewModel.ToolBarItemsSource = GetToolbarSource();

            // Seeds the theme-dependent colors before the first render.
            Process(ThemeManager.ActualApplicationThemeName);
        }

        private IEnumerable<object> GetToolbarSource()
        {
            yield return BarZoomPlus;
            yield return BarZoomMinus;
            yield return new BarItemSeparator();
            yield return BarButtonSettings;
        }

        /// <summary>
        /// Restarting instead of only starting pushes the tick back, so a stream of changes closer
        /// than one second apart leads to one flush after the stream ends.
        /// </summary>
        private void OnSettingsChanged(object? sender, EventArgs e) => _drawTimer.Restart();
        private void DrawingTimerTickEvent(object? sender, EventArgs e)
        {
            // Stopping first makes the timer fire once for each restart instead of every second.
            _drawTimer.Stop();
            _settingsController.FlushPendingContracts();
        }

        /// <summary>
        /// Maps the UpdateRate setting to frames per second, for example Low gives 2. It is called
        /// from the constructor and on each drawn frame of the render loop, where a throw is caught
        /// and logged.
        /// </summary>
        private int GetAppropriateFps()
        {
            return _settingsController.CommonSettings.UpdateRate switch
            {
                UpdateRates.High => 8,
                UpdateRates.Medium => 4,
                UpdateRates.Low => 2,
                _ => throw new ArgumentOutOfRangeException(EmbeddedStringLoader.Lookup(1805255243))
            };
        }

        /// <summary>
        /// Layout changes notify the settings' listeners and restart the interaction stopwatch,
        /// which holds the throttled redraw back for 500 ms.
        /// </summary>
        private void OnLayoutChanged(object? sender, EventArgs e)
        {
            _settingsController.NotifyChanged();
            _interactionWatcher.Restart();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) => _isLoaded = false;

        /// <summary>
        /// Column edits mark the list dirty and count as interaction for the FpsWatcher.
        /// </summary>
        private void OnColumnSettingsChanged(object? sender, EventArgs e)
        {
            _settingsController.HasChanged = true;
            _fpsWatcher.SetInteracted();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The selection is cleared, then SelectedItem is bound two-way to the data context's
            // SelectedItem path, pushing each change as it happens. This runs on every Loaded.
            VolumeProfile.SelectedItem = null;
            VolumeProfile.SetBinding(DataControlBase.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            // Set before Task.Run so the loop condition holds on the first check. After Unloaded,
            // the loop exits on its next condition check, at most one delay later.
            _isLoaded = true;

            Task.Run(async () =>
            {
                while (_isLoaded)
                {
                    try
                    {
                        // The loop sleeps MaxFpsDelay on each pass, so polling never runs faster
                        // than that delay allows.
                        await Task.Delay(_fpsWatcher.MaxFpsDelay).ConfigureAwait(false);

                        DialogExtensions2.Touch(Dispatcher);

                        // A frame is drawn only when all four conditions hold: visible, dirty,
                        // allowed by the FpsWatcher, and at least 500 ms since the last layout
                        // change or handled key. For example, a key press at t=0 blocks the redraw
                        // until t=500 ms even when HasChanged is already set.
                        if (IsVisible && _settingsController.HasChanged &&
                            _fpsWatcher.IsReadyForDrawing &&
                            _interactionWatcher.Elapsed >= TimeSpan.FromMilliseconds(500))
                        {
                            _fpsWatcher.ResetNonInteractiveTimer();

                            // The rate is re-read on each drawn frame so UpdateRate changes apply
                            // without recreating the watcher; it is assigned only when it differs.
                            var fps = GetAppropriateFps();
                            if (fps != _fpsWatcher.NonInteractiveFps)
                                _fpsWatcher.NonInteractiveFps = fps;

                            VolumeProfile.InvalidateRender();
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and the loop keeps running, so one failed pass
                        // does not stop later redraws.
                        this.LogError(nameof(OnLoaded), ex, true);
                    }
                }
            });
        }

        /// <summary>
        /// Splits on any line-break style and drops empty entries. For example, "A\r\n\r\nB" gives
        /// ["A","B"], and listing "\r\n" before "\r" makes a CRLF count as one break.
        /// </summary>
        private string[] FromClipboardContents(string clipboardContents)
        {
            return clipboardContents.Split(new[]
            {
                Environment.NewLine, "\r\n", "\n", "\r"
            }, StringSplitOptions.RemoveEmptyEntries);
        }

        private void OnPasteFromClipboardCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled only while the clipboard holds text. Marking the event handled
            // keeps other handlers from overriding this.
            e.CanExecute = Clipboard.ContainsText();
            e.Handled = true;
        }

        private void OnPasteFromClipboardExecuted(object sender, PastingFromClipboardEventArgs e)
        {
            // Checked again because the clipboard can change between CanExecute and Execute.
            if (!Clipboard.ContainsText())
                return;

            var clipboardText = Clipboard.GetText();

            var clipboardContents = FromClipboardContents(clipboardText);

            // Each non-empty line is passed on as one instrument code.
            _settingsController.AddInstrumentsByCodes(clipboardContents);
            
            e.Handled = true;
        }

        private void OnCopyToClipboardCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is enabled only while at least one row is selected.
            e.CanExecute = _settingsController.SelectedItems.Count > 0;
            e.Handled = true;
        }

        private void OnCopyToClipboardExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var clipboardContents = new StringBuilder();
            foreach (var volumeProfileRowModel in _settingsController.SelectedItems)
            {
                var code = volumeProfileRowModel.Code;
                var exchange = volumeProfileRowModel.Instrument.Exchange.Code;

                // Each selected row becomes one "code:exchange" line ended by AppendLine, for
                // example "ABC:XYZ" followed by a newline.
                clipboardContents.AppendFormat("{0}:{1}", code, exchange).AppendLine();
            }

            Clipboard.SetText(clipboardContents.ToString());

            e.Handled = true;
        }

        private void OnMouseDoubleClick(object sender, RenderControlMouseEventArgs e) { }

        /// <summary>
        /// Completes a click that did not turn into a drag. The row is looked up at the release
        /// position, which may differ from the pressed row. In Pressed, only Ctrl toggles the row;
        /// in PotentialDrag, Ctrl toggles and a plain release selects that row. Other states only
        /// reset.
        /// </summary>
        private void OnMouseUp(object sender, RenderControlMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var item = _settingsController.FindItemAtOffset(e.X, e.Y);
                var mods = Keyboard.Modifiers;

                switch (_dragState)
                {
                    case DragState.Pressed:
                        if (mods == ModifierKeys.Control && item != null)
                        {
                            _settingsController.ToggleSelection(item, true);
                        }
                        break;

                    case DragState.PotentialDrag:
                        if (mods == ModifierKeys.Control && item != null)
                        {
                            _settingsController.ToggleSelection(item, true);
                        }
                        else
                        {
                            if (item != null)
                                _settingsController.SelectItem(item, true, true);
                        }

                        break;
                }

                _dragState = DragState.None;
            }
        }

        private void OnMouseMove(object sender, RenderControlMouseEventArgs e)
        {
            // Pressed means the press selected or anchored a row. Without Shift, a move past the
            // threshold starts a drag; otherwise the first hovered row becomes the anchor if none
            // exists, and Shift replaces the range from the anchor to the hovered row.
            if (_dragState == DragState.Pressed)
            {
                var mods = Keyboard.Modifiers;

                if (mods != ModifierKeys.Shift)
                {
                    if (StartDragDrop(new Point(e.X, e.Y)))
                        return;
                }

                var item = _settingsController.FindItemAtOffset(e.X, e.Y);

                if (_lastHoveredItem == null)
                    _lastHoveredItem = item;

                _fpsWatcher.SetInteracted();

                if (item == null)
                    return;

                if (mods == ModifierKeys.Shift)
                {
                    _settingsController.ReplaceItem(_lastHoveredItem, item, false);
                }
            }
            else if (_dragState == DragState.PotentialDrag)
            {
                StartDragDrop(new Point(e.X, e.Y));
            }
        }

        private bool StartDragDrop(Point point)
        {
            // Euclidean distance in pixels. For example, a press at (10,10) and a move to (13,14)
            // is exactly 5, so no drag starts; at (14,14) it is about 5.66, so the drag starts.
            if ((_pressPoint - point).Length > 5)
            {
                // The payload is an array snapshot of the selection, which OnDragOver and OnDrop
                // read back by the type WatchlistItemViewModel[].
                var data = new DataObject(_settingsController.SelectedItems.ToArray());
                DragDrop.DoDragDrop(this, data, DragDropEffects.Move | DragDropEffects.Copy);
                // DoDragDrop returns only after the drag ends. AfterDrag then makes the following
                // mouse up change nothing and lets OnDrop accept later drops whose source is this
                // control.
                _dragState = DragState.AfterDrag;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Sets the selection and gesture state per modifier; combinations other than Shift,
        /// Control or none are ignored.
        /// </summary>
        private void OnMouseDown(object sender, RenderControlMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var item = _settingsController.FindItemAtOffset(e.X, e.Y);
                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.Shift:
                        // Shift with an anchor replaces the range from the anchor to the clicked
                        // row. Without an anchor, the clicked row is selected and becomes the
                        // anchor.
                        if (_lastHoveredItem != null && item != null)
                        {
                            _settingsController.ReplaceItem(_lastHoveredItem, item, true);
                            _dragState = DragState.Pressed;
                        }
                        else
                        {
                            if (item != null)
                            {
                                _settingsController.SelectItem(item, true, true);
                                _dragState = DragState.Pressed;
                                _lastHoveredItem = item;
                            }
                        }

                        break;

                    case ModifierKeys.Control:
                        // Ctrl on an unselected row only anchors it; the toggle happens on mouse
                        // up. Ctrl on a selected row prepares a drag of the selection.
                        if (item != null && item.IsSelected == false)
                        {
                            _lastHoveredItem = item;
                            _dragState = DragState.Pressed;
                            break;
                        }
                        else
                        {
                            if (item == null || item.IsSelected == false)
                                break;

                            if (item.IsSelected)
                            {
                                _dragState = DragState.PotentialDrag;
                                break;
                            }
                        }

                        break;

                    case ModifierKeys.None:
                        // A plain press on an unselected row selects it at once. On a selected
                        // row, the selection is kept so the whole selection can be dragged, and
                        // mouse up selects just that row if no drag happens.
                        if (item != null && item.IsSelected == false)
                        {
                            _settingsController.SelectItem(item, true, true);
                            _dragState = DragState.Pressed;
                            _lastHoveredItem = item;
                        }
                        else
                        {
                            if (item != null && item.IsSelected)
                            {
                                _dragState = DragState.PotentialDrag;
                            }
                        }

                        break;

                    default:
                        break;
                }

                // Recorded on every left press, even over empty space, as the drag-distance
                // origin.
                _pressPoint = new Point(e.X, e.Y);
            }
        }
        
        /// <summary>
        /// Up and Down move one row, and Home and End jump to the ends. With Shift, the selection
        /// is extended or replaced from the anchor and the anchor is kept; otherwise the returned
        /// row becomes the new anchor.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            var mods = e.KeyboardDevice.Modifiers;

            switch (e.Key)
            {
                case Key.Down:
                    if (mods == ModifierKeys.Shift)
                    {
                        _settingsController.ReplaceByKey(_lastHoveredItem, 1, true);
                    }
                    else
                    {
                        _lastHoveredItem = _settingsController.SelectByKey(1, true);
                    }
                    break;

                case Key.Up:
                    if (mods == ModifierKeys.Shift)
                    {
                        _settingsController.ReplaceByKey(_lastHoveredItem, -1, true);
                    }
                    else
                    {
                        _lastHoveredItem = _settingsController.SelectByKey(-1, true);
                    }
                    break;

                case Key.Home:
                    if (mods == ModifierKeys.Shift)
                    {
                        _settingsController.ExtendSelectionToFirst(_lastHoveredItem, true);
                    }
                    else
                    {
                        _lastHoveredItem = _settingsController.SelectFirstItem(true);
                    }
                    break;

                case Key.End:
                    if (mods == ModifierKeys.Shift)
                    {
                        _settingsController.ExtendSelectionToLast(_lastHoveredItem, true);
                    }
                    else
                    {
                        _lastHoveredItem = _settingsController.SelectLastItem(true);
                    }
                    break;

                // Left, Right and all unlisted keys leave without restarting the stopwatch.
                // Handled keys restart it, which delays the next throttled redraw by 500 ms.
                case Key.Left:
                case Key.Right:
                    return;

                default:
                    return;
            }

            _interactionWatcher.Restart();
        }

        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            base.OnGiveFeedback(e);
            // Remembered for the end of the drag, when OnQueryContinueDrag reads it.
            _allowedEffects = e.Effects;
        }

        /// <summary>
        /// Called repeatedly on the drag source during a drag. It acts only after the left button
        /// is released without Escape pressed.
        /// </summary>
        protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            base.OnQueryContinueDrag(e);

            if (e.EscapePressed)
                return;
            if ((e.KeyStates & DragDropKeyStates.LeftMouseButton) == DragDropKeyStates.LeftMouseButton)
                return;

            // Only an exact Move counts; Copy or None leave the source list unchanged.
            if (_allowedEffects == DragDropEffects.Move)
            {
                // ToArray takes a snapshot because ItemsSource changes during the loop.
                foreach (var item in _settingsController.SelectedItems.ToArray())
                {
                    _settingsController.ItemsSource.Remove(item);
                }

                // Queued on the dispatcher at Normal priority instead of running inside the drag
                // callback.
                Dispatcher.BeginInvoke(new Action(() => _settingsController.ClearSelection(true)), DispatcherPriority.Normal);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            bool result;

            base.OnDragOver(e);

            // A drop is accepted only with an array of rows of which ContainsAny reports at least
            // one; every other payload gets None.
            if (e.Data.GetData(typeof(WatchlistItemViewModel[])) is WatchlistItemViewModel[] items)
            {
                result = _settingsController.ContainsAny(items);
            }
            else
            {
                result = false;
            }

            if (result)
            {
                // The Ctrl key held during the drag chooses Copy; otherwise Move.
                e.Effects = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey
                    ? DragDropEffects.Copy
                    : DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            // && binds tighter than ||, so the drop is ignored when it comes from this control
            // outside the AfterDrag state, or when no effect was allowed.
            if (ReferenceEquals(e.Source, this) && _dragState != DragState.AfterDrag ||
                e.Effects == DragDropEffects.None)
                return;

            if (e.Data.GetData(typeof(WatchlistItemViewModel[])) is not WatchlistItemViewModel[] clipboardContents)
                return;

            // Each dropped row is wrapped in a new view model built with the connector manager
            // cast to IConnectorRegistry; the cast throws if the manager does not implement it.
            _settingsController.AddInstruments(clipboardContents.Select(i => new WatchlistItemViewModel((IConnectorRegistry)_connectorManager, i)), true);

            // Focus returns to the list so keyboard navigation works right after a drop.
            VolumeProfile.Focus();
        }

        /// <summary>
        /// Copies theme colors into CommonSettings, one resource key at a time. FindResource throws
        /// when a key is missing, so each null check only skips resources that are not a
        /// SolidColorBrush, and those colors keep their earlier values.
        /// </summary>
        public void Process(string themeName)
        {
            var settings = _settingsController.CommonSettings;

            var brush = base.FindResource(new PaletteBrushThemeKeyExtension { ResourceKey = "PriceAreaBackground", ThemeName = themeName }) as SolidColorBrush;
            if (brush != null)
                settings.Background = brush.Color;

            var alternativeBackground = base.FindResource(new PaletteBrushThemeKeyExtension { ResourceKey = "RowAlternationBackground", ThemeName = themeName }) as SolidColorBrush;
            if (alternativeBackground != null)
                settings.AlternativeBackground = alternativeBackground.Color;

            var foreground = base.FindResource(new PaletteBrushThemeKeyExtension { ResourceKey = "ScrollTrackBackground", ThemeName = themeName }) as SolidColorBrush;
            if (foreground != null)
                settings.Foreground = foreground.Color;

            var selectionColor = base.FindResource(new PaletteBrushThemeKeyExtension { ResourceKey = "PopupMenuBackground", ThemeName = themeName }) as SolidColorBrush;
            if (selectionColor != null)
            {
                var unfocused = selectionColor.Color;

                settings.SelectionColor = unfocused;
                // The unfocused color is the selection color at alpha 204, about 80 percent. For
                // example, (255,30,60,90) becomes (204,30,60,90).
                settings.UnfocusedColor = Color.FromArgb(204, unfocused.R, unfocused.G, unfocused.B);
            }

            var selectionForegroundColor = base.FindResource(new PaletteBrushThemeKeyExtension { ResourceKey = "GridRowValue", ThemeName = themeName }) as SolidColorBrush;
            if (selectionForegroundColor != null)
                settings.SelectionForegroundColor = selectionForegroundColor.Color;

            var focusedRowColor = base.FindResource(new PaletteBrushThemeKeyExtension { ResourceKey = "TextCharactersExtraPrimaryColor", ThemeName = themeName }) as SolidColorBrush;
            if (focusedRowColor != null)
                settings.FocusedRowColor = focusedRowColor.Color;

            var textColorDown = base.FindResource(new FormatThemeKeyExtension { ResourceKey = "DownTextColor", ThemeName = themeName }) as SolidColorBrush;
            if (textColorDown != null)
                settings.DownColor = textColorDown.Color;

            var textColorUp = base.FindResource(new FormatThemeKeyExtension { ResourceKey = "UpTextColor", ThemeName = themeName }) as SolidColorBrush;
            if (textColorUp != null)
                settings.UpColor = textColorUp.Color;

            var textColorNeutral = base.FindResource(new PaletteBrushThemeKeyExtension { ResourceKey = "DefaultTextColor", ThemeName = themeName }) as SolidColorBrush;
            if (textColorNeutral != null)
                settings.NullColor = textColorNeutral.Color;

            // The best bid and best ask resources are matched as Color values, not brushes.
            var bestBid = base.FindResource(new FormatThemeKeyExtension { ResourceKey = "CoveredBackground", ThemeName = themeName });
            if (bestBid is Color bestBidColor)
                settings.BestBidColor = bestBidColor;

            var bestAsk = base.FindResource(new FormatThemeKeyExtension { ResourceKey = "DefaultRowHighlightText", ThemeName = themeName });
            if (bestAsk is Color bestAskColor)
                settings.BestAskColor = bestAskColor;
        }

        /// <summary>
        /// Storing the focus state and notifying lets listeners react to the focus change.
        /// </summary>
        private void ChartVolumeProfile_OnGotFocus(object sender, RoutedEventArgs e)
        {
            _settingsController.IsFocused = true;
            _settingsController.NotifyChanged();
        }
        private void ChartVolumeProfile_OnLostFocus(object sender, RoutedEventArgs e)
        {
            _settingsController.IsFocused = false;
            _settingsController.NotifyChanged();
        }

        /// <summary>
        /// None means idle. Pressed means the press selected or anchored a row. PotentialDrag means
        /// the press landed on an already selected row. AfterDrag means DoDragDrop has returned.
        /// </summary>
        enum DragState
        {
            None,
            Pressed,
            PotentialDrag,
            AfterDrag
        }
    }
}
