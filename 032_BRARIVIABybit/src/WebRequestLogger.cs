using Utils.Common.Logging;

namespace BRARIVIA.Bybit
{
    /// <summary>
    /// The logger to log web request logs.
    /// </summary>
    public class WebRequestLogger : BaseLoggerSource
    {
        /// <summary>
        /// Instance of <see cref="TraceForwarder"/>.
        /// </summary>
        private readonly TraceForwarder Listener;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebRequestLogger"/> class.
        /// </summary>
        public WebRequestLogger()
            : base()
        {
            // The forwarder is given this instance before it registers, so traces that arrive at
            // once already have a source to log under.
            Listener = new(this);
            Listener.RegisterTraceListener();
        }

        internal void LogRequestDebug(string message)
        {
            // The "[WebRequest]" prefix marks these entries apart from other debug output from the
            // same source.
            LoggerHelper.LogDebug(this, "[WebRequest] {0}", message);
        }
    }
}
