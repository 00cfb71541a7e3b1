/*
 * Draws the indicator list in the chart's top-left corner and holds the helpers and small state
 * classes used elsewhere in the renderer. While the cursor is in the left strip, each visible
 * panel gets a row with its legend text. Hovering a row reveals close, collapse, visibility and
 * settings buttons, and their rectangles are stored on the panel. A separate toggle button below
 * the rows shows or hides the whole list. The file also checks session hours, looks up paintbar
 * colors and defines ColorBucket (polyline building), ChartLayerRenderer (cached vertical grid and
 * time labels) and two plain state holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.Indicators;
using SyveFen.Chartingg;
using SyveFen.Indicators.other;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using ChartCoordinates = SyveFen.Chartingg.ChartCoordinates;
using ChartColorSettings = SyveFen.ChartColorSettings;
using ChartPeriod = SyveFen.ChartPeriod;
using BarsType = SyveFen.BarsType;

public sealed partial class ChartRenderer
{
    #region Private Methods

    #region DrawIndicatorLegends

    /// <summary>
    /// Nothing is drawn unless the last mouse X is in 1..400. The whole layout is built under a
    /// lock on the panels list: rows are 20 px high, start at y 20 and are spaced 25 px apart, and
    /// the collapse toggle sits directly under the last row.
    /// </summary>
    private void DrawIndicatorLegends(RenderContext context)
    {
        //Рисуем список индикаторов

        // Проверяем попадание в отрисовываемую область
        if (Parameters.LastMousePosition.X <= 0 || Parameters.LastMousePosition.X > 400)
            return;

        // Отрисовываем полупрозрачный цвет кнопки, когда списоск индикаторов закрыт
        var color = (GetColorSettings().BackgroundBrushSettings.UseEndColor ?
            GetColorSettings().BackgroundBrushSettings.EndColor : GetColorSettings().BackgroundBrushSettings.StartColor).To();
        // The background end color (or start color when no end color is used) with a transparency
        // setting of 5 fills rows and the toggle while they are not hovered.
        var transColor = color.SetTransparency(5);

        // Both pens use the inverted background color so lines contrast with the fill; resetPen is
        // the faint outline used until a button is hovered.
        var invertedColor = ChartRenderExtensions.InvertColor(color);
        RenderPen toolCursorRender = new(invertedColor);
        RenderPen resetPen = new(invertedColor.SetTransparency(1));

        var panelsList = GetChartModel().panels;

        // GetPaintbarColor locks this same list object, so the two never walk the panels at the
        // same time.
        lock (panelsList)
        {
            var top = 20;
            var size = 25;

            var padding = 20;
            var margin = 4;

            // Where is lazy, so the filter runs again for the loop and for the Count() call at the
            // toggle; both runs happen inside the lock.
            var panels = GetChartModel().panels.Where(PanelFilters.Instance.IsVisibleVerticalOrOverlay);

            // When the list is collapsed the rows are skipped entirely, top stays 20, and the
            // toggle is drawn at y 20.
            var collapsed = GetColorSettings().IndicatorsListIsCollapsed;

            if (!collapsed)
            {
                foreach (var panel in panels)
                {
                    var legend = context.MeasureString(panel.Legend, Parameters.TxtFont);
                    var isVertical = panel.IsVerticalPanel;

                    // The full row width makes room for the text plus the buttons: a legend 100 px
                    // wide gives 100 + 60 + 12 + 12 = 184, and a vertical panel adds 30 more for
                    // its collapse button, giving 214.
                    var width = legend.Width + 3 * padding + 3 * margin + 12;

                    if (isVertical)
                        width += padding + margin + 6;

                    // Hover is tested against the full-width row, so moving onto the buttons keeps
                    // the row expanded.
                    var rect = new Rectangle(2, top, width, padding);

                    var isHovered = rect.IsPointInRectangle(Parameters.LastMousePosition);
                    var textRect = new Rectangle(5, top, legend.Width, padding);

                    if (isHovered)
                    {
                        context.FillRectangle(color, rect);
                    }
                    else
                    {
                        // An unhovered row shrinks to the text width plus 6 px, so only a narrow
                        // translucent strip is painted behind the legend.
                        rect = new Rectangle(rect.X, rect.Y, textRect.Width + 6, textRect.Height);

                        context.FillRectangle(transColor, rect);
                    }

                    context.DrawString(panel.Legend, Parameters.TxtFont, GetColorSettings().TextHistogramBrush, textRect, ChartRenderExtensions.LeftMiddleEllipsisFormat);

                    // Buttons are only drawn, and their rectangles only set, while the row is
                    // hovered.
                    if (isHovered)
                    {
                        // Кнопки элемента списка располагаются справа налево
                        var x = textRect.X + textRect.Width + 2 * padding + 3 * margin + 6 + 6;

                        if (isVertical)
                            x += padding + margin + 6;

                        var btnRect = new Rectangle(x, textRect.Y, padding, padding);
                        // Each button rectangle is written onto the panel as it is drawn, so the
                        // panel keeps the positions from the latest frame.
                        panel.CloseRectangle = btnRect;
                        DrawCloseButton(context, btnRect, toolCursorRender, resetPen, color);

                        if (isVertical)
                        {
                            // Only vertical panels get the collapse button, 24 px left of close
                            // (175 in the vertical example).
                            btnRect = new Rectangle(btnRect.X - margin - padding, btnRect.Y, padding, padding);
                            panel.CollapseRectangle = btnRect;
                            DrawCollapseButton(context, btnRect, toolCursorRender, resetPen, color, panel.Collapsed);
                        }

                        // The visibility button is 26 px wide and ends 4 px before the previous
                        // button: 169 - 30 = 139 in the non-vertical example.
                        var visibilityRect = new Rectangle(btnRect.X - margin - padding - 6, btnRect.Y, padding + 6, padding);
                        DrawVisibilityButton(context, visibilityRect, toolCursorRender, resetPen, !panel.Visible, color);
                        panel.VisibilityRectangle = visibilityRect;

                        // Settings is 25 px wide and ends 4 px before visibility; in the 100 px
                        // example it starts at 110, 5 px right of the text end at 105.
                        var settingsRect = new Rectangle(visibilityRect.X - margin - padding - 5, visibilityRect.Y, padding + 5, padding);
                        DrawSettingsButton(context, settingsRect, toolCursorRender, resetPen, color);
                        panel.SettingsRectangle = settingsRect;
                    }
                    else
                    {
                        // Unhovered rows get empty rectangles for settings, visibility and close;
                        // CollapseRectangle is not touched in this branch.
                        panel.SettingsRectangle = default;
                        panel.VisibilityRectangle = default;
                        panel.CloseRectangle = default;
                    }

                    // Each row advances by 25 px, leaving a 5 px gap under each 20 px row.
                    top += size;
                }
            }

            // Отрисовка кнопоки сворачивания списка индикаторов
            GetCoordinates().CollapseIndicatorsButton = new Rectangle(2, top, 35, 25);

            // The toggle uses the translucent fill and a 4 px chevron by default, and switches to
            // the solid color with a 5 px chevron under the cursor.
            var buttonColor = transColor;
            var chevronSize = 4;
            if (GetCoordinates().CollapseIndicatorsButton.IsPointInRectangle(Parameters.LastMousePosition))
            {
                buttonColor = color;
                chevronSize = 5;
            }

            context.FillRectangle(buttonColor, GetCoordinates().CollapseIndicatorsButton);

            context.DrawRectangle(resetPen, GetCoordinates().CollapseIndicatorsButton);
            // x0 and y are the toggle's center; the chevrons are drawn relative to it.
            var x0 = GetCoordinates().CollapseIndicatorsButton.X + GetCoordinates().CollapseIndicatorsButton.Width / 2;
            var y = GetCoordinates().CollapseIndicatorsButton.Y + GetCoordinates().CollapseIndicatorsButton.Height / 2;

            // Инвертирование текста при сворачитваиии списка индикаторов
            if (collapsed)
            {
                // When collapsed, the visible-panel count is written in the left 17 px. The
                // chevron is shifted 3 px right and down, with its arms rising from the apex so it
                // points down.
                context.DrawString(panels.Count().ToString(), Parameters.TxtFont, GetColorSettings().TextHistogramBrush, new Rectangle(GetCoordinates().CollapseIndicatorsButton.X, GetCoordinates().CollapseIndicatorsButton.Y, 17, GetCoordinates().CollapseIndicatorsButton.Height), ChartRenderExtensions.CenterMiddleFormat);
                context.DrawLine(toolCursorRender, x0 + 3, y + 3, x0 - chevronSize - 1 + 3, y + 3 - chevronSize);
                context.DrawLine(toolCursorRender, x0 + 3, y + 3, x0 + chevronSize + 1 + 3, y + 3 - chevronSize);
            }
            else
            {
                // When expanded, the arms fall from an apex 2 px above center, so the chevron
                // points up.
                context.DrawLine(toolCursorRender, x0, y - 2, x0 - chevronSize - 1, y - 2 + chevronSize);
                context.DrawLine(toolCursorRender, x0, y - 2, x0 + chevronSize + 1, y - 2 + chevronSize);
            }
        }
    }

    #endregion

    #region DrawListItem

    /// <summary>
    /// Under the cursor the cross grows (inset 4 becomes 2) and the outline uses the main pen;
    /// reassigning resetPen only changes this call's local copy.
    /// </summary>
    private void DrawCloseButton(RenderContext context, Rectangle btnRect, RenderPen pen, RenderPen resetPen, Color color)
    {
        //Триггер наведения курсора
        var inset = 4;

        if (btnRect.IsPointInRectangle(Parameters.LastMousePosition))
        {
            inset = 2;
            resetPen = pen;
        }

        // The fill is drawn first so the outline and cross sit on top; on a 20 px button with
        // inset 4 the diagonals run from (4,4) to (16,16) relative to its corner.
        context.FillRectangle(color, btnRect);
        context.DrawRectangle(resetPen, btnRect);

        // Рисуем "Х"
        context.DrawLine(pen, btnRect.X + inset, btnRect.Y + inset, btnRect.X + btnRect.Width - inset,
                  btnRect.Y + btnRect.Height - inset);
        context.DrawLine(pen, btnRect.X + btnRect.Width - inset, btnRect.Y + inset, btnRect.X + inset,
                   btnRect.Y + btnRect.Height - inset);

    }

    /// <summary>
    /// Draws an eye icon that is struck through when isHidden; hovering only swaps the outline pen.
    /// </summary>
    private void DrawVisibilityButton(RenderContext context, Rectangle btnRect, RenderPen pen, RenderPen resetPen, bool isHidden, Color color)
    {
        //Триггер наведения курсора
        if (btnRect.IsPointInRectangle(Parameters.LastMousePosition))
        {
            resetPen = pen;
        }

        context.FillRectangle(color, btnRect);

        // For a 20 px high button tmpSize is 6, so the eye outline spans 12 px vertically starting
        // 4 px below the top, and is 6 px narrower than the button.
        var tmpSize = btnRect.Height * 3 / 10; //размер глаза            
        var tmpY = btnRect.Y + btnRect.Height / 2 - tmpSize;

        //белок глаза
        var eyeSize = tmpSize - 3; // отступ для зрачка
        var tmpRect = new Rectangle(btnRect.X + 3, tmpY, (btnRect.Width - 6), tmpSize * 2);
        context.DrawEllipse(pen, tmpRect);

        //зрачок
        var pupilRect =
            new Rectangle(btnRect.X + btnRect.Width / 2 - eyeSize, btnRect.Y + btnRect.Height / 2 - eyeSize,
                          2 * eyeSize, 2 * eyeSize);
        // eyeSize is tmpSize - 3 (3 for a 20 px button), so the pupil is a 6 px circle centered in
        // the button.
        context.DrawEllipse(pen, pupilRect);

        // в невидимом состоянии ставим черту у глаза
        if (isHidden)
            context.DrawLine(pen, btnRect.X + 1, btnRect.Y + btnRect.Height - 2, btnRect.X + btnRect.Width - 2
                      , btnRect.Y + 2);

        // The outline is drawn last so it stays visible over the eye and the strike line.
        context.DrawRectangle(resetPen, btnRect);
    }

    /// <summary>
    /// Draws three small circles in a row; hovering swaps the outline pen for the main pen.
    /// </summary>
    private void DrawSettingsButton(RenderContext context, Rectangle btnRect, RenderPen pen, RenderPen resetPen, Color color)
    {
        //Триггер наведения курсора
        if (btnRect.IsPointInRectangle(Parameters.LastMousePosition))
        {
            resetPen = pen;
        }

        context.FillRectangle(color, btnRect);

        context.DrawRectangle(resetPen, btnRect);

        // точки шестеренки
        var r = 2;
        // The center circle is 4 px wide (r = 2) and centered in the button; the side circles are
        // offset by 6 px (r * 3), leaving a 2 px gap between them.
        var pgrCenter = new Rectangle(btnRect.X + btnRect.Width / 2 - r, btnRect.Y + btnRect.Height / 2 - r, r * 2, r * 2);
        context.DrawEllipse(pen, pgrCenter);

        var pgr = new Rectangle(pgrCenter.X - r * 3, pgrCenter.Y, pgrCenter.Width, pgrCenter.Height);
        context.DrawEllipse(pen, pgr);

        pgr = new Rectangle(pgrCenter.X + r * 3, pgrCenter.Y, pgrCenter.Width, pgrCenter.Height);
        context.DrawEllipse(pen, pgr);
    }

    /// <summary>
    /// Draws two chevrons. When collapsed, the fill is a fixed color and the pen is white, and the
    /// chevrons point outward; otherwise they point toward the center. Hovering enlarges them from
    /// 4 to 5 px.
    /// </summary>
    private void DrawCollapseButton(RenderContext context, Rectangle btnRect, RenderPen pen, RenderPen resetPen, Color color, bool collapsed)
    {
        //Триггер наведения курсора
        var chevronSize = 4;

        if (btnRect.IsPointInRectangle(Parameters.LastMousePosition))
        {
            chevronSize = 5;
            resetPen = pen;
        }

        // Закрытый индикатор отрисовывается синим цветом
        if (collapsed)
        {
            color = Color.FromArgb(24, 72, 204);
            pen = RenderPens.White;
        }

        context.FillRectangle(color, btnRect);
        context.DrawRectangle(resetPen, btnRect);

        // инвентированный рисунок треугольника
        var x = btnRect.X + btnRect.Width / 2;
        var y = btnRect.Y + btnRect.Height / 2;
        if (collapsed)
        {
            // Collapsed: the upper apex sits chevronSize above y - 2 and the lower one below y +
            // 2, so the tips point away from the center.
            context.DrawLine(pen, x, y - 2 - chevronSize, x - chevronSize - 1, y - 2);
            context.DrawLine(pen, x, y - 2 - chevronSize, x + chevronSize + 1, y - 2);
            context.DrawLine(pen, x, y + 2 + chevronSize, x - chevronSize - 1, y + 2);
            context.DrawLine(pen, x, y + 2 + chevronSize, x + chevronSize + 1, y + 2);
        }

        // Стандартный рисунок треугольника
        else
        {
            // Expanded: the apexes sit at y - 2 and y + 2 with the arms spreading outward, so the
            // tips point at the center.
            context.DrawLine(pen, x, y - 2, x - chevronSize - 1, y - 2 - chevronSize);
            context.DrawLine(pen, x, y - 2, x + chevronSize + 1, y - 2 - chevronSize);
            context.DrawLine(pen, x, y + 2, x - chevronSize - 1, y + 2 + chevronSize);
            context.DrawLine(pen, x, y + 2, x + chevronSize + 1, y + 2 + chevronSize);
        }
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Always returns false when session time is off or when the minute timeframe is 1440.
    /// Otherwise the time is shifted by the model's TimeZone hours and compared with today's
    /// session bounds. Because of short-circuiting, PeriodParameters is only cast when Period is
    /// Minutes.
    /// </summary>
    private bool IsOutsideSession(DateTime time)
    {
        DateTime tmp;

        // Определение нахождения времени в рамках запланированной сессии
        if (Parameters.TimeFrame.Period != ChartPeriod.Minutes
            || (int)((BRARIVIA.Controls.Chart.MinuteTimeFrame)Parameters.TimeFrame.PeriodParameters).TimeFrame != 1440)
        {
            if (GetColorSettings().UseSessionTime)
            {
                // A session that does not cross midnight: times are shifted by the chart time zone
                // before being compared. Returns true when the time is before the start or after
                // the end, which means outside the session.
                if (GetColorSettings().SessionStart < GetColorSettings().SessionEnd)
                {
                    var sessionStartPoint = time.AddHours((double)GetChartModel().TimeZone);
                    tmp = time.AddHours((double)GetChartModel().TimeZone);
                    // The session bounds are time-of-day offsets added to the shifted date. With
                    // 09:00–18:00 and a TimeZone of 3, a time of 05:30 becomes 08:30, is before
                    // 09:00, and returns true. Times exactly at start or end count as inside.
                    var sessionStart = tmp.Date + GetColorSettings().SessionStart;

                    if (sessionStartPoint < sessionStart)
                        return true;

                    var sessionEndPoint = time.AddHours((double)GetChartModel().TimeZone);
                    tmp = time.AddHours((double)GetChartModel().TimeZone);
                    var sessionEnd = tmp.Date + GetColorSettings().SessionEnd;

                    if (sessionEndPoint > sessionEnd)
                        return true;
                }

                else
                {
                    // A session that crosses midnight (start >= end) is compared after the
                    // time-zone shift; the time is outside only when it falls after the end and
                    // before the start.
                    tmp = time.AddHours((double)GetChartModel().TimeZone);
                    // With start 22:00 and end 06:00, a shifted 12:00 is neither at or after 22:00
                    // nor at or before 06:00, so it returns true; 23:00 and 05:00 return false.
                    if (!(tmp >= tmp.Date + GetColorSettings().SessionStart || tmp <= tmp.Date + GetColorSettings().SessionEnd))
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the value at index from the first visible Paintbars series that has one, in panel
    /// order and then series order, or null if none has a value. The panels-list lock is taken
    /// first and each panel's SyncRoot inside it.
    /// </summary>
    private Color? GetPaintbarColor(int index)
    {
        var panels = GetChartModel().panels;

        lock (panels)
        {
            foreach (var panel in GetChartModel().panels)
            {
                lock (panel.SyncRoot)
                {
                    foreach (var series in panel.DataSeries)
                    {
                        if (series.Type != DataSeriesType.Paintbars)
                            continue;

                        // The cast relies on the Type check just above.
                        var ser = (PaintbarsDataSeries)series;

                        if (!ser.Visible)
                            continue;

                        var val = ser[index];
                        if (val.HasValue)
                            return val.Value;
                    }
                }
            }
        }

        return null;
    }

    #endregion

    #endregion

    #region Comands

    /// <summary>
    /// Collects points into a list of polyline paths. lastPoint and previousPoint start at (0,0),
    /// and an X of 0 in either one blocks merging. A run of three or more points at the same Y is
    /// stored as just its two end points.
    /// </summary>
    private sealed class ColorBucket
    {
        // Текущий сегмент пути
        private List<Point> currentPath;

        // Последняя координата X
        public int? lastX;

        // Были ли добавлены точки
        public bool hasPoints;

        // Отрисовываемый ректангл
        private Rectangle bounds;

        // Предпоследняя точка отрисовки
        private Point previousPoint = new Point(0, 0);

        // Последняя точка отрисовки
        private Point lastPoint = new Point(0, 0);

        // Рендер пути
        private readonly List<List<Point>> paths = new List<List<Point>>();

        /// <summary>
        /// Bounds are plain storage and are not used by the point logic.
        /// </summary>
        public ColorBucket(Rectangle area)
        {
            SetBounds(area);
        }

        public Rectangle GetBounds()
        {
            return bounds;
        }

        public void SetBounds(Rectangle value)
        {
            bounds = value;
        }

        /// <summary>
        /// hasPoints is set before the duplicate check, so even a repeated point marks the bucket
        /// as used. A point equal to lastPoint is ignored.
        /// </summary>
        public void AddPoint(Point p)
        {
            hasPoints = true;

            if (p.X == lastPoint.X && p.Y == lastPoint.Y)
            {
                return;
            }

            if (currentPath == null)
            {
                currentPath = new List<Point>();
                GetPaths().Add(currentPath);
            }

            // Trace (10,5), (11,5), (12,5): the first two are appended, and the third only moves
            // the last X, leaving the path as [(10,5),(12,5)]. previousPoint stays (10,5), so a
            // later (13,5) stretches the same segment again.
            if (previousPoint.X != 0
                && lastPoint.X != 0
                && previousPoint.Y == lastPoint.Y
                && p.Y == lastPoint.Y)
            {
                lastPoint.X = p.X;
                currentPath[currentPath.Count - 1] = lastPoint;
                lastX = p.X;
                return;
            }

            currentPath.Add(p);

            previousPoint = lastPoint;
            lastPoint = p;
            lastX = p.X;
        }

        /// <summary>
        /// An existing empty path is reused instead of adding another empty list. Otherwise a new
        /// path is started and lastX and both tracking points are reset, so the next point cannot
        /// merge with the old path. hasPoints is left as it was.
        /// </summary>
        public void StartNewPath()
        {
            // Если текущий сегмент не содержит точек
            if (currentPath != null && !currentPath.Any())
                return;

            currentPath = new List<Point>();
            GetPaths().Add(currentPath);
            lastX = null;

            lastPoint = new Point(0, 0);
            previousPoint = new Point(0, 0);
        }

        /// <summary>
        /// Prepends to the current path without updating lastPoint or lastX. It needs a current
        /// path to exist, which is created by AddPoint or StartNewPath.
        /// </summary>
        public void InsertPoint(Point p)
        {
            currentPath.Insert(0, p);
        }

        /// <summary>
        /// Returns the live list, so callers see and can change the bucket's paths directly.
        /// </summary>
        public List<List<Point>> GetPaths()
        {
            return paths;
        }
    }

    /// <summary>
    /// Данные размера графика
    /// </summary>
    private sealed class ClusterDrawState
    {
        /// <summary>
        /// Последняя цена
        /// </summary>
        private int lastPrice;

        /// <summary>
        /// Шаг
        /// </summary>
        private int lastY;

        /// <summary>
        /// Plain holder for a price and a step value; the step is kept in the field named lastY.
        /// </summary>
        public int LastPrice
        {
            get { return lastPrice; }
            set { lastPrice = value; }
        }

        public int GetStep()
        {
            return lastY;
        }

        public void SetStep(int value)
        {
            lastY = value;
        }
    }

    /// <summary>
    /// Данные для отрисовки осей графика
    /// </summary>
    private sealed class ChartLayerRenderer
    {
        /// <summary>
        /// Минимальная длинна текста по времени в точках
        /// </summary>
        private int labelSpacing;

        /// <summary>
        /// Требуется пересчет точек
        /// </summary>
        private bool needsRebuild;

        /// <summary>
        /// Точки вертикальной сетки
        /// </summary>
        private readonly List<int> verticalLines = new List<int>();

        /// <summary>
        /// Значения вертикальной сетки
        /// </summary>
        private readonly Dictionary<int, string> labels = new Dictionary<int, string>();

        /// <summary>
        /// Only sets a flag; the grid and labels are rebuilt on the next DrawVerticalGrid call.
        /// </summary>
        public void Invalidate()
        {
            needsRebuild = true;
        }

        /// <summary>
        /// Fills verticalLines and labels by walking from the last visible bar back to the first,
        /// with j as the bar offset passed to GetXByBarNumber. The flag is cleared first, so a
        /// failed rebuild is not retried until the next Invalidate.
        /// </summary>
        private void RebuildGridLabels(RenderContext context, ChartParameters chartParameters, ChartColorSettings chartColorSettings, ChartModel chartModel, ChartCoordinates chartCoordinates)
        {
            try
            {
                needsRebuild = false;
                verticalLines.Clear();
                labels.Clear();
                var prevX = 0;
                var frameWidth = (int)(chartParameters.BarsWidth / 2);
                var gridStep = chartColorSettings.CustomVertGridStep;

                var startTime = default(DateTime);

                var timeFormat = chartColorSettings.TimeFormat;
                var daily = chartParameters.TimeFrame.Period == ChartPeriod.Minutes && (int)((BRARIVIA.Controls.Chart.MinuteTimeFrame)chartParameters.TimeFrame.PeriodParameters).TimeFrame == 1440;
                var intraday = chartParameters.TimeFrame.Period == ChartPeriod.Minutes;
                var weekly = chartParameters.TimeFrame.Period == ChartPeriod.Minutes && (int)((BRARIVIA.Controls.Chart.MinuteTimeFrame)chartParameters.TimeFrame.PeriodParameters).TimeFrame == 10080;
                var str = TimeAndSalesSetup.TimeVisualTypeConverter(timeFormat, daily, intraday, weekly);
                // The width of a formatted default DateTime gives the expected label width for
                // this time format.
                var sampleMinSize = context.MeasureString(default(DateTime).ToString(str), chartParameters.Settings.Axisfont);

                // A 50 px sample gives labelSpacing 30, the minimum distance between accepted
                // labels and half the label box width.
                labelSpacing = (sampleMinSize.Width / 2) + 5;
                // In auto mode a label goes on every k-th bar index: 90 / 8 truncates to 11 when
                // BarsWidth is 8. Forcing k to at least 1 avoids a zero modulo.
                var k = (int)((labelSpacing * 3) / chartParameters.BarsWidth);

                if (k == 0)
                    k = 1;

                var j = 0;
                for (var i = chartParameters.LastVisibleBar; i >= chartParameters.FirstVisibleBar; i--, j++)
                {
                    try
                    {
                        if (gridStep == 0)
                        {
                            // Auto mode keeps only bar indexes divisible by k.
                            if (i % k != 0)
                                continue;
                        }
                        else if (i > 0)
                        {
                            // Custom-step mode needs a previous candle, so bar 0 skips this check
                            // and is always a candidate. Bars with the same hour and minute as
                            // their predecessor are skipped.
                            var candle = chartModel.Candles[i];
                            var previousCandle = chartModel.Candles[i - 1];

                            if (candle.BeginTime.Minute == previousCandle.BeginTime.Minute && candle.BeginTime.Hour == previousCandle.BeginTime.Hour)
                                continue;

                            // Minutes since DateTime.MinValue divided by gridStep bucket each bar
                            // into its step interval; a line is drawn only where two adjacent bars
                            // fall in different buckets, for example each hour with a step of 60.
                            var coordsOld = (int)(candle.BeginTime - startTime).TotalMinutes / gridStep;
                            var coordsNew = (int)(previousCandle.BeginTime - startTime).TotalMinutes / gridStep;

                            if ((coordsOld == coordsNew))
                                continue;
                        }

                        var x = chartCoordinates.GetXByBarNumber(j);

                        var labelX = x + frameWidth;
                        var lineX = labelX;

                        // For candles the grid line sits at the bar's x and the label half a bar
                        // to the right; for other bar types both use the offset.
                        if (chartParameters.BarsType == BarsType.Candles)
                            lineX = x;

                        // Stops once a label passes the right edge, except for the first bar
                        // walked.
                        if ((labelX > chartCoordinates.RightTop.X) && (j != 0))
                            break;

                        // prevX starts at 0, so a label within labelSpacing of the left edge is
                        // dropped, as is any label too close to the last accepted one.
                        if (Math.Abs(prevX - labelX) < labelSpacing)
                            continue;

                        prevX = labelX;

                        verticalLines.Add(lineX);
                        // Dictionary.Add throws if the same x appears twice; the inner catch logs
                        // it and moves to the next bar.
                        labels.Add(labelX, chartModel.Candles[i].BeginTime.AddHours((double)chartModel.TimeZone).ToString(str));
                    }
                    catch (Exception ex)
                    {
                        // Per-bar failures, such as a bad candle index, are logged and the loop
                        // carries on with the next bar.
                        LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805374979), ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805374985), ex, true);
            }
        }

        /// <summary>
        /// Отрисовывает вертикальную сетку графика
        /// </summary>
        public void DrawVerticalGrid(RenderContext context, ChartParameters chartParameters, ChartColorSettings chartColorSettings, ChartModel chartModel, ChartCoordinates chartCoordinates)
        {
            // The rebuild runs even when the grid is hidden, so the labels for DrawAxisLabels stay
            // current. DrawAxisLabels never rebuilds on its own.
            if (needsRebuild) RebuildGridLabels(context, chartParameters, chartColorSettings, chartModel, chartCoordinates);

            if (!chartColorSettings.ShowVericalGrid)
                return;

            foreach (var l in verticalLines)
            {
                // Each line runs from the top of the chart area to the bottom-right Y.
                context.DrawLine(chartColorSettings.GridPen.RenderObject, l, chartCoordinates.ChartArea.Y, l, chartCoordinates.RightBottom.Y);
            }
        }

        /// <summary>
        /// Рисуем подложку и точки времен осей
        /// </summary>
        public void DrawAxisLabels(RenderContext context, ChartParameters chartParameters, ChartColorSettings chartColorSettings, ChartCoordinates chartCoordinates)
        {
            // When enabled, an axis strip of BottomAxisHeight is filled across the chart width at
            // the bottom.
            if (chartColorSettings.AxisColorFilter.Enabled)
                context.FillRectangle(chartColorSettings.AxisColorFilter.Value.Convert(), new Rectangle(0,
                    chartCoordinates.Height - chartParameters.BottomAxisHeight,
                    chartCoordinates.ChartArea.Width,
                    chartParameters.BottomAxisHeight));

            // beforeX holds the left edge of the last drawn label. A label is skipped when key +
            // labelSpacing passes it: with beforeX 270 and spacing 30, a key of 250 (280) is
            // skipped and a key of 240 (270) is drawn.
            var beforeX = 0;
            foreach (var timeValue in labels)
            {
                if (timeValue.Key + labelSpacing > beforeX && beforeX != 0)
                    continue;

                if (chartColorSettings.DrawAxisBorders)
                    context.DrawLine(chartColorSettings.AxisTextPen, timeValue.Key, chartCoordinates.RightBottom.Y, timeValue.Key, chartCoordinates.RightBottom.Y + 6);

                // The label box is centered on its key, 2 * labelSpacing wide, and starts 6 px
                // below the axis, under the optional 6 px tick.
                var x = timeValue.Key - labelSpacing;
                var tmpRect = new Rectangle(x, chartCoordinates.RightBottom.Y + 6, labelSpacing * 2, chartParameters.BottomAxisHeight - 8);
                beforeX = tmpRect.X;
                context.DrawString(timeValue.Value, chartParameters.Settings.Axisfont, chartColorSettings.AxisTextBrush, tmpRect, chartParameters.ClusterSettings.StringAxisFormat);
            }
        }

        /// <summary>
        /// Empties both caches without setting needsRebuild, so nothing is drawn until Invalidate
        /// is called.
        /// </summary>
        public void Clear()
        {
            verticalLines.Clear();
            labels.Clear();
        }
    }

    /// <summary>
    /// Очередь изменений графика
    /// </summary>
    public sealed partial class ChartChangeQueue
    {
        /// <summary>
        /// isBusy can only be set from inside the class through SetBusy; IsBusy reads it without
        /// taking SyncRoot.
        /// </summary>
        private bool isBusy;

        private bool isDirty;

        /// <summary>
        /// SyncRoot and ChangedEvents are public fields, so any code holding the queue can lock it
        /// or change the event list.
        /// </summary>
        public object SyncRoot = new object();

        public List<ChartControl.ChartChangedArgs> ChangedEvents = new List<ChartControl.ChartChangedArgs>();

        public bool IsBusy()
        {
            return isBusy;
        }

        private void SetBusy(bool value)
        {
            isBusy = value;
        }
    }

    #endregion
}
