/*
 * Lets a chart panel view model start a new drawing object on its chart. Each public command
 * property hands out a stored IDelegateCommand. A paired Can method works out whether the action
 * is available, and a paired action method writes a trace entry and then passes a newly built
 * object, tied to this.Core, to the panel's drawing-object handling. Every Can method uses the
 * same two-step test: the chart must report visible data, and only then does the shared
 * IsMenuEnabled flag decide.
 */
using DevExpress.Mvvm;
using BRARIVIA.Platform.DrawingObjects;

namespace ChartPanels
{
    internal sealed partial class ChartPanelViewModel2
    {
        /// <summary>
        /// Returns the stored command field and creates nothing, so a binding gets the same
        /// instance on every read.
        /// </summary>
        public IDelegateCommand AddLabelCommand => labelCommand;

        /// <summary>
        /// Outcomes: data visible true and menu enabled true gives true; data visible true and menu
        /// enabled false gives false; any other data-visible value gives false, and IsMenuEnabled
        /// is not read.
        /// </summary>
        private bool CanAddLabel()
        {
            // Because of the explicit comparison with true, every value other than true goes to
            // the false branch below, including null if the property is nullable.
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        /// <summary>
        /// The trace is written before the object is built, so the entry is logged even if
        /// construction or registration then throws.
        /// </summary>
        private void AddLabel()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376589));
            // A new Label is built on every call, so repeated invocations pass separate objects
            // instead of reusing one.
            AddDrawingObject(new Label(this.Core));
        }

        public IDelegateCommand AddGlobalHorizontalLineCommand => globalHorizontalLineCommand;

        private bool CanAddGlobalHorizontalLine()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddGlobalHorizontalLine()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376551));
            RemoveDrawingObject(new GlobalHLine(this.Core));
        }

        public IDelegateCommand AddTrendLineCommand => trendLineCommand;
        
        /// <summary>
        /// The gate is identical to CanAddLabel. Once IsDataVisible becomes true while
        /// IsMenuEnabled is already true, this returns true with no extra precondition of its own.
        /// </summary>
        private bool CanAddTrendLine()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        /// <summary>
        /// Builds one TrendLine per invocation on the panel's Core and hands it to AddDrawingObject
        /// right after the trace call.
        /// </summary>
        private void AddTrendLine()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376520));
            AddDrawingObject(new TrendLine(this.Core));
        }

        public IDelegateCommand AddVerticalLineCommand => verticalLineCommand;

        /// <summary>
        /// Nothing here depends on existing vertical lines or any count of objects. Only the two
        /// flags shared with the other Can methods matter.
        /// </summary>
        private bool CanAddVerticalLine()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddVerticalLine()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376742));
            AddDrawingObject(new VerticalLine(this.Core));
        }

        public IDelegateCommand AddHorizontalLineCommand => horizontalLineCommand;

        private bool CanAddHorizontalLine()
        {
            // With no visible data, this returns false even when IsMenuEnabled is true.
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddHorizontalLine()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376707));
            AddDrawingObject(new HLine(this.Core));
        }

        public IDelegateCommand AddHorizontalRayCommand => horizontalRayCommand;

        /// <summary>
        /// Same availability rule as the other Can methods in this class. Changing it here alone
        /// would leave this button enabled or disabled differently from its neighbours.
        /// </summary>
        private bool CanAddHorizontalRay()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddHorizontalRay()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376674));
            AddDrawingObject(new HorizontalRay(this.Core));
        }

        public IDelegateCommand AddFibonacciCommand => fibonacciCommand;

        /// <summary>
        /// Retracement, extensions and fans each have their own Can method, but all three compute
        /// the same value from the same two flags.
        /// </summary>
        private bool CanAddFibonacci()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        /// <summary>
        /// Passes a FiboRetracement, and the companion commands below pass FiboExtensions and
        /// FiboFans.
        /// </summary>
        private void AddFibonacci()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376700));
            AddDrawingObject(new FiboRetracement(this.Core));
        }

        public IDelegateCommand AddFibonacciExtensionsCommand => fibonacciExtensionsCommand;

        private bool CanAddFibonacciExtensions()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddFibonacciExtensions()
        {
            // Trace key and object type both differ from AddFibonacci, so each Fibonacci tool can
            // be told apart in the trace.
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376666));
            AddDrawingObject(new FiboExtensions(this.Core));
        }

        public IDelegateCommand AddFiboFansCommand => fiboFansCommand;

        private bool CanAddFiboFans()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddFiboFans()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376894));
            AddDrawingObject(new FiboFans(this.Core));
        }

        public IDelegateCommand AddDrawingLongPositionCommand => drawingLongPositionCommand;

        /// <summary>
        /// Long and short position commands share this gate logic, so both are enabled or disabled
        /// together.
        /// </summary>
        private bool CanAddDrawingLongPosition()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddDrawingLongPosition()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376855));
            // The second constructor argument chooses the variant: true here, false in
            // AddDrawingShortPosition. That flag is the only difference between the two action
            // methods.
            AddDrawingObject(new DrawingPosition(this.Core, true));
        }

        public IDelegateCommand AddDrawingShortPositionCommand => drawingShortPositionCommand;

        private bool CanAddDrawingShortPosition()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddDrawingShortPosition()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376855));
            // The same DrawingPosition type as the long command, built with false as its second
            // argument.
            AddDrawingObject(new DrawingPosition(this.Core, false));
        }

        public IDelegateCommand AddAngleCommand => angleCommand;

        private bool CanAddAngle()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddAngle()
        {
            // Each action method passes its own numeric key to EmbeddedStringLoader.Lookup, so
            // every tool traces its own entry rather than a shared one.
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376823));
            AddDrawingObject(new Angle(this.Core));
        }

        public IDelegateCommand AddRulerCommand => rulerCommand;

        private bool CanAddRuler()
        {
            // The ruler is gated like the others, so it can only be placed while data is visible.
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddRuler()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376777));
            AddDrawingObject(new Ruler(this.Core));
        }

        public IDelegateCommand AddPriceChannelCommand => priceChannelCommand;

        private bool CanAddPriceChannel()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddPriceChannel()
        {
            // The trace comes first and the new PriceChannel is registered second. Keeping this
            // order matches every other action method in the class.
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376995));
            AddDrawingObject(new PriceChannel(this.Core));
        }

        public IDelegateCommand AddTriangleCommand => triangleCommand;

        private bool CanAddTriangle()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddTriangle()
        {
            // Traces the triangle action under its own key and then passes a new Triangle on
            // this.Core.
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377020));
            AddDrawingObject(new Triangle(this.Core));
        }

        public IDelegateCommand AddRectangleCommand => rectangleCommand;

        private bool CanAddRectangle()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddRectangle()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376981));
            // The rectangle is built as RectangleObj on the same Core as the panel.
            AddDrawingObject(new RectangleObj(this.Core));
        }

        public IDelegateCommand AddMarketProfileCommand => marketProfileCommand;

        /// <summary>
        /// Market profile and fixed market profile follow the same rule, so both are enabled or
        /// disabled together.
        /// </summary>
        private bool CanAddMarketProfile()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddMarketProfile()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376947));
            // CustomHistogramm receives false here and true in AddFixedMarketProfile. That boolean
            // is the only argument that distinguishes the two commands.
            AddDrawingObject(new CustomHistogramm(this.Core, false));
        }

        public IDelegateCommand AddFixedMarketProfileCommand => fixedMarketProfileCommand;

        private bool CanAddFixedMarketProfile()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddFixedMarketProfile()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805376909));
            // The same histogram type as AddMarketProfile, constructed with true as its second
            // argument.
            AddDrawingObject(new CustomHistogramm(this.Core, true));
        }

        public IDelegateCommand AddEllipseCommand => ellipseCommand;

        private bool CanAddEllipse()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddEllipse()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377136));
            // The ellipse is built as EllipseObj on this.Core and registered through
            // AddDrawingObject.
            AddDrawingObject(new EllipseObj(this.Core));
        }

        public IDelegateCommand AddHighlightYCommand => highlightYCommand;

        private bool CanAddHighlightY()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddHighlightY()
        {
            // The X and Y highlight commands use separate types, HighlightY here and HighlightX
            // below, each with its own trace key.
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377096));
            AddDrawingObject(new HighlightY(this.Core));
        }

        public IDelegateCommand AddHighlightXCommand => highlightXCommand;

        private bool CanAddHighlightX()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddHighlightX()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377063));
            AddDrawingObject(new HighlightX(this.Core));
        }

        public IDelegateCommand AddTextCommand => textCommand;

        /// <summary>
        /// Uses the same data-visible test as the others, so the text tool is unavailable on an
        /// empty chart.
        /// </summary>
        private bool CanAddText()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddText()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377026));
            // The text object is a TextMetka built on the panel's Core.
            AddDrawingObject(new TextMetka(this.Core));
        }

        public IDelegateCommand AddRightLabelCommand => rightLabelCommand;

        private bool CanAddRightLabel()
        {
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddRightLabel()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377047));
            // The right and left labels use separate types, RightPriceMetka and LeftPriceMetka,
            // each with its own trace key and command.
            AddDrawingObject(new RightPriceMetka(this.Core));
        }

        public IDelegateCommand AddLeftLabelCommand => leftLabelCommand;

        private bool CanAddLeftLabel()
        {
            // Last of the identical gates. A change to the availability rule has to be repeated in
            // every Can method of this class to keep the toolbar consistent.
            if (DataVisibleBehavior.IsDataVisible == true)
                return IsMenuEnabled;

            // Кнопки должны быть заблокированны, если на графике нет свечей
            return false;
        }

        private void AddLeftLabel()
        {
            TraceExtensions.TraceAction(this, EmbeddedStringLoader.Lookup(1805377266));
            // Like the other action methods, this returns nothing and passes the new
            // LeftPriceMetka to AddDrawingObject.
            AddDrawingObject(new LeftPriceMetka(this.Core));
        }
    }
}
