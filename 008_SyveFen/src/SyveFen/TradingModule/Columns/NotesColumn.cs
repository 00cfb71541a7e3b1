/*
 * Keeps one editable note per price row of a price ladder, keyed by the row price, and draws each
 * row's note with a background, centered text and a selection marker. Draw records which row lies
 * under the last mouse position, and the mouse handlers use that row to create, select, open or
 * delete notes. The button area clears every note. Incoming trades are checked against notes that
 * have proximity alerts, raising an alert once when price comes within a note's tick filter and
 * rearming after it moves away. Every read and write of the note map takes a lock on it.
 */
namespace SyveFen.TradingModule.Columns
{
    #region

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Input;
    using OBVENO.Types;
    using BRARIVIA.Rendering.Context;
    using BRARIVIA.Rendering.Control;
    using BRARIVIA.Rendering.Settings;
    using BRARIVIA.Rendering.Tools;
    using Utils.Common.Collections;
    using ColorHelper = System.Windows.Media.Imaging.ColorHelper;
    using Localization = BRARIVIA.Localization;
    using Point = System.Windows.Point;

    #endregion

    public class NotesColumn : BaseColumn
    {
        #region Fields

        /// <summary>
        /// Font used to draw the button caption; the ButtonFont setter passes it to SetFont by
        /// reference and to the change handler.
        /// </summary>
        private RenderFont _buttonTop =
            new RenderFont("Arial", 8, FontStyle.Bold, GraphicsUnit.Point, 0xCC);

        /// <summary>
        /// Cached drawing colors: the button fill is set only by the ButtonColor setter, and the
        /// mouse-over fill only by the SelectionColor setter, so they stay unset until those
        /// setters run, for example from SettingsChanged.
        /// </summary>
        private Color _buttonBrush;
        /// <summary>
        /// Button bounds saved by DrawButton so MouseClick can hit-test the clear button.
        /// </summary>
        private Rectangle _button;
        private FontSetting _buttonFont;
        private Point _lastMousePosition;
        /// <summary>
        /// Row rectangle and price under the mouse, as found by the latest Draw pass. Mouse
        /// handlers rely on these rather than mapping the click point to a price.
        /// </summary>
        private Rectangle _mouseOverRectangle;
        private Color _buttonColor = Color.FromArgb(227, 227, 227);
        private Color _buttonfontColor = Color.Black;
        private Color _buttonTextBrush = Color.Black;
        private Color _mouseOverButtonBrush;
        private decimal _mouseOverPrice;
        /// <summary>
        /// Note that receives key presses through ProcessKeyDown; set by a left click on a row and
        /// cleared by any other left click.
        /// </summary>
        private RowNote _selectedNote;
        private Color _selectionColor = Color.FromArgb(238, 232, 170);
        private Dictionary<decimal, RowNote> _dictionary = new Dictionary<decimal, RowNote>();

        #endregion

        #region Constructors

        /// <summary>
        /// Gives the button a bold 8-point Arial font, which goes through the ButtonFont setter.
        /// </summary>
        public NotesColumn() =>
            ButtonFont = new FontSetting("Arial", 8)
            {
                Bold = true
            };

        #endregion

        /// <summary>
        /// Notes keyed by row price; at most one note per price.
        /// </summary>
        [Browsable(false)]
        public Dictionary<decimal, RowNote> Dictionary
        {
            get => _dictionary;
            set => _dictionary = value;
        }

        [Display(ResourceType = typeof(Localization.Strings), Name = nameof(Localization.Strings.Color),
            GroupName = nameof(Localization.Strings.Button),
            Order = 20)]

        public System.Windows.Media.Color ButtonColor
        {
            get => _buttonColor.To();
            set
            {
                // Stores the color and refreshes the cached fill that DrawButton uses.
                _buttonColor = value.To();
                _buttonBrush = _buttonColor;
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        [Display(ResourceType = typeof(Localization.Strings), Name = nameof(Localization.Strings.Font),
            GroupName = nameof(Localization.Strings.Button),
            Order = 30)]

        public FontSetting ButtonFont
        {
            get => _buttonFont;
            set =>
                SetFont(ref _buttonFont, value, ref _buttonTop,
                    (sender, e) => FontOnChanged(sender, e, ref _buttonTop),
                    nameof(ButtonFont));
        }


        [Display(ResourceType = typeof(Localization.Strings), Name = nameof(Localization.Strings.FontColor),
            GroupName = nameof(Localization.Strings.Button),
            Order = 40)]

        public System.Windows.Media.Color ButtonFontColor
        {
            get => _buttonfontColor.To();
            set
            {
                // Stores the color and refreshes the cached brush for the button caption.
                _buttonfontColor = value.To();
                _buttonTextBrush = _buttonfontColor;
                OnPropertyChanged(nameof(ButtonFontColor));
            }
        }

        [Display(ResourceType = typeof(Localization.Strings), Name = nameof(Localization.Strings.MouseOver),
            GroupName = nameof(Localization.Strings.Button),
            Order = 130)]

        public System.Windows.Media.Color SelectionColor
        {
            get => _selectionColor.To();
            set
            {
                // Despite the name, this color fills the button while the mouse is over it.
                _selectionColor = value.To();
                _mouseOverButtonBrush = _selectionColor;
                OnPropertyChanged(nameof(SelectionColor));
            }
        }

        #region Methods

        public override void Draw(RenderContext g, decimal price, int x, int y, int width)
        {
            // One pixel is taken off width and height so adjacent rows do not overlap.
            var r = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

            // Hit-testing here means the mouse-over row only updates when a repaint runs after
            // MouseMove.
            if (r.IsPointInRectangle(_lastMousePosition))
            {
                _mouseOverRectangle = r;
                _mouseOverPrice = price;
            }

            lock (Dictionary)
            {
                var note = Dictionary.TryGetValue(price, out var n) ? n : null;

                if (note != null)
                {
                    var text = note.Text;
                    var textC = note.TextBrush();
                    var backC = note.RowBrush();
                    g.FillRectangle(backC, r);

                    // Selected draws a 2-pixel light-blue bar just right of the centered text,
                    // like a caret: with r.X 0, r.Width 100 and text width 40, the bar starts at x
                    // 70.
                    if (note.SelectionMode == RowNote.SelectionTypes.Selected)
                    {
                        var textS = g.MeasureString(text, RenderFont);
                        var rW = new Rectangle(r.X + r.Width / 2 + textS.Width / 2, r.Y + 2, 2, r.Height - 4);
                        g.FillRectangle(Color.LightBlue, rW);
                        if (text != string.Empty)
                            g.DrawString(text, RenderFont, textC, r, ColorHelper.StringCenterFormat);
                    }
                    else if (note.SelectionMode == RowNote.SelectionTypes.SelectedAll)
                    {
                        // SelectedAll fills a light-blue box exactly behind the centered text,
                        // with black text: with r.Width 100 and text width 40, the box spans x 30
                        // to 70.
                        backC = Color.LightBlue;
                        textC = Color.Black;
                        var textS = g.MeasureString(text, RenderFont);
                        var rT = new Rectangle(r.X + r.Width / 2 - textS.Width / 2, r.Y + 2, textS.Width, r.Height - 4);
                        g.FillRectangle(backC, rT);
                        if (text != string.Empty)
                            g.DrawString(text, RenderFont, textC, r, ColorHelper.StringCenterFormat);
                    }
                    else if (text != string.Empty)
                        g.DrawString(text, RenderFont, textC, r, ColorHelper.StringCenterFormat);
                }
                else
                    g.FillRectangle(ColumnBrush, r);
            }
        }


        public override void NewTrades(IEnumerable<Tick> ticks)
        {
            lock (Dictionary)
            {
                foreach (var tick in ticks)
                    foreach (var (key, value) in Dictionary)
                    {
                        var priceKey = key;
                        var note = value;
                        if (!note.UseApproximationAlert) continue;
                        // Distance in ticks between the trade and the note. The formula scales
                        // tick.Price by TickSize before comparing it with the key: with TickSize
                        // 0.25, tick.Price 400 gives 100.00, and a key of 100.50 gives a distance
                        // of 2.
                        var priceApproximation = Math.Abs(tick.Price * Dombox.TickSize - priceKey) / Dombox.TickSize;
                        // WaitPrice acts as the arm flag. An armed note fires once when the
                        // distance drops to the filter or below, then stays quiet until the
                        // distance goes above the filter again.
                        if (note.WaitPrice)
                        {
                            if (priceApproximation <= note.ApproximationFilter)
                            {
                                note.WaitPrice = false;
                                // The alert file name is passed without its indicator file
                                // extension.
                                RaiseNewAlert(new ColumnAlertParameter(
                                    note.AlertFile?.Replace(OBVENO.Indicators.Constants.FileExtension, string.Empty),
                                    note.Text, note.TextColor, note.Color));
                            }
                        }
                        else if (priceApproximation > note.ApproximationFilter)
                            note.WaitPrice = true;
                    }
            }
        }

        public override void DrawButton(RenderContext g, int x, int y, int height, int width)
        {
            // Saved for hit-testing in MouseClick; the fill switches to the mouse-over color while
            // the pointer is inside.
            _button = new Rectangle(x, y, width - 1, height);
            var backC = _buttonBrush;
            if (_button.IsPointInRectangle(_lastMousePosition))
                backC = _mouseOverButtonBrush;
            g.FillRectangle(backC, _button);
            g.DrawString(Localization.Strings.CLEAR_START, _buttonTop, _buttonTextBrush, _button,
                ColorHelper.StringCenterFormat);
        }

        public override void MouseDoubleClick(Point e)
        {
            // A zero price is treated as no row under the mouse.
            if (!_mouseOverRectangle.IsPointInRectangle(e) || _mouseOverPrice == decimal.Zero)
                return;
            lock (Dictionary)
            {
                if (Dictionary.TryGetValue(_mouseOverPrice, out var rn))
                    Dombox.OpenNoteSettings(rn, this);
            }
        }

        public override void MouseClick(Point e, RenderControlMouseEventArgs mouseButtonEventArgs)
        {
            // A left click first drops the current selection. A click on a row without a note
            // creates a note with default text in Selected mode. Every other note is then reset to
            // None, so at most one note stays selected.
            if (mouseButtonEventArgs.ChangedButton == RenderControlMouseButtons.Left)
            {
                _selectedNote = null;
                RowNote find = null;
                lock (Dictionary)
                {
                    if (_mouseOverRectangle.IsPointInRectangle(e))
                        if (!Dictionary.TryGetValue(_mouseOverPrice, out find))
                        {
                            Dictionary.Add(_mouseOverPrice, find = new RowNote
                            {
                                TextColor = TextBrush.To(),
                                Text = Localization.Strings.DefaultColumnNote,
                                SelectionMode = RowNote.SelectionTypes.Selected
                            });
                        }

                    foreach (var x in Dictionary.Values.Where(f => f != find && f.SelectionMode != RowNote.SelectionTypes.None))
                        x.SelectionMode = RowNote.SelectionTypes.None;
                }

                // The clear button takes precedence over the row hit-test and removes every note.
                if (_button.IsPointInRectangle(e))
                    lock (Dictionary)
                        Dictionary.Clear();
                else if (_mouseOverRectangle.IsPointInRectangle(e))
                {
                    // find is non-null here because the row hit-test above either found or added a
                    // note. The modes cycle None to Selected, Selected to SelectedAll, and
                    // SelectedAll back to Selected, so a freshly created note ends this click in
                    // SelectedAll.
                    switch (find!.SelectionMode)
                    {
                        case RowNote.SelectionTypes.None:
                            find.SelectionMode = RowNote.SelectionTypes.Selected;
                            break;
                        case RowNote.SelectionTypes.Selected:
                            find.SelectionMode = RowNote.SelectionTypes.SelectedAll;
                            break;
                        case RowNote.SelectionTypes.SelectedAll:
                            find.SelectionMode = RowNote.SelectionTypes.Selected;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    if (find.SelectionMode != RowNote.SelectionTypes.None)
                        _selectedNote = find;
                }
            }

            // A right click on a row deletes its note, and marks the event handled only when a
            // note was removed.
            if (mouseButtonEventArgs.ChangedButton != RenderControlMouseButtons.Right)
                return;
            if (!_mouseOverRectangle.IsPointInRectangle(e) || _mouseOverPrice == decimal.Zero)
                return;
            lock (Dictionary)
                if (Dictionary.Remove(_mouseOverPrice))
                    mouseButtonEventArgs.Handled = true;
        }

        public override bool ProcessKeyDown(KeyEventArgs e)
        {
            // Returns true to claim the key only when a note is selected; otherwise the key is
            // left for other handlers.
            if (_selectedNote == null)
                return false;
            _selectedNote.ProcessKeyDown(e);
            return true;
        }

        public void DeleteRow(RowNote note)
        {
            lock (Dictionary)
            {
                // A zero key is treated as no match, so nothing is removed in that case.
                var key = Dictionary.TryGetKeyByValue(note);
                if (key != decimal.Zero)
                    Dictionary.Remove(key);
            }
        }

        public override void MouseMove(Point e) => _lastMousePosition = e;

        public override void SettingsChanged()
        {
            // Each self-assignment re-runs its setter; for ButtonColor and SelectionColor this
            // rebuilds the cached fill colors from the stored values.
            HeaderColor = HeaderColor;
            HeaderFontColor = HeaderFontColor;
            ButtonColor = ButtonColor;
            FontColor = FontColor;
            ColumnColor = ColumnColor;
            SelectionColor = SelectionColor;
            base.SettingsChanged();
        }

        public override string ToString() => Localization.Strings.notes;

        #endregion
    }
}
