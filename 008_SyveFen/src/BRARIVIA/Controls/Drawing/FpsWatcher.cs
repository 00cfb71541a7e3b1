using System;
using System.Linq;

namespace BRARIVIA.Controls.Drawing
{
    /// <summary>
    /// The class watched the current FPS, when you interact with the chart and when it has the right to be displayed.
    /// </summary>
    public class FpsWatcher
    {
        #region Fields

        /// <summary>
        /// Maximum FPS
        /// </summary>
        private int _maxFps = 60;

        /// <summary>
        /// Non-interactive FPS delay
        /// </summary>
        private int _nonInteractiveFpsPeriod = 250;

        /// <summary>
        /// Non-interactive FPS
        /// </summary>
        private int _nonInteractiveFps = 4;

        /// <summary>
        /// FPS delay depends on what exactly is happening
        /// </summary>
        private int _maxFpsDelay;

        /// <summary>
        /// Last interact moment
        /// </summary>
        private long _lastInteracted;

        /// <summary>
        /// Last non-interactive FPS moment
        /// </summary>
        private long _lastNonInteractiveFps;

        /// <summary>
        /// Defines the period after which the interactive mode automatically returns to the non-interactive mode
        /// </summary>
        int _interactedResetPeriod = 1000;

        /// <summary>
        /// Constructor
        /// </summary>
        public FpsWatcher()
        {
            // Self-assignment runs the setters so the derived periods are computed from the field
            // defaults: 1000 / 60 gives a MaxFpsDelay of 16 ms.
            MaxFps = MaxFps;
            // 1000 / 4 gives a non-interactive period of 250 ms, matching the field's initial
            // value.
            NonInteractiveFps = NonInteractiveFps;
        }

        /// <summary>
        /// Defines the period after which the interactive mode automatically returns to the non-interactive mode
        /// </summary>
        public int InteractedResetPeriod
        {
            get => _interactedResetPeriod;
            // Values below 10 ms are raised to 10, so interactive mode always lasts at least that
            // long after an interaction.
            set => _interactedResetPeriod = Math.Max(10, value);
        }

        /// <summary>
        /// Maximum FPS
        /// </summary>
        public int MaxFps
        {
            get => _maxFps;
            set
            {
                _maxFps = value;
                // Integer division truncates, so 60 FPS gives 16 ms rather than 16.67; a value of
                // zero throws DivideByZeroException.
                SetMaxFpsDelay(1000 / _maxFps);
            }
        }

        /// <summary>
        /// Non-interactive FPS
        /// </summary>
        public int NonInteractiveFps
        {
            get => _nonInteractiveFps;
            set
            {
                _nonInteractiveFps = value;
                // Zero throws DivideByZeroException; a value above 1000 yields a period of 0 ms.
                _nonInteractiveFpsPeriod = 1000 / _nonInteractiveFps;
            }
        }

        /// <summary>
        /// FPS delay depends on what exactly is happening
        /// </summary>
        public int MaxFpsDelay => _maxFpsDelay;

        #endregion

        #region Methods

        /// <summary>
        /// FPS delay depends on what exactly is happening
        /// </summary>
        void SetMaxFpsDelay(int fpsDelay) => _maxFpsDelay = fpsDelay;

        /// <summary>
        /// Is it appropriate to show fps now? 
        /// (depending on whether you are currently viewing or if some period has passed)
        /// </summary>
        public bool IsReadyForDrawing
        {
            get
            {
                // While interacting, drawing is always allowed and the non-interactive timer is
                // not consulted.
                if (IsInteracted()) return true;
                return IsNonInteracted();
            } 
        }

        /// <summary>
        /// Set interact mode
        /// </summary>
        public void SetInteracted() => _lastInteracted = System.Diagnostics.Stopwatch.GetTimestamp();

        bool IsInteracted()
        {
            var now = System.Diagnostics.Stopwatch.GetTimestamp();
            // Milliseconds are converted to Stopwatch ticks; with a Frequency of 10,000,000, 1000
            // ms adds 10,000,000 ticks.
            var limit = _lastInteracted + _interactedResetPeriod * (System.Diagnostics.Stopwatch.Frequency / 1000);
            
            return now < limit;
        }

        /// <summary>
        /// Schedules the next non-interactive draw one period from now; until this is first called
        /// the deadline is zero, so drawing is allowed.
        /// </summary>
        public void ResetNonInteractiveTimer()
        {
            _lastNonInteractiveFps = System.Diagnostics.Stopwatch.GetTimestamp() + _nonInteractiveFpsPeriod * (System.Diagnostics.Stopwatch.Frequency / 1000);
        }

        bool IsNonInteracted()
        {
            var now = System.Diagnostics.Stopwatch.GetTimestamp();
            
            // Stays true after the deadline passes until ResetNonInteractiveTimer is called again.
            return now > _lastNonInteractiveFps;
        }

        #endregion
    }
}
