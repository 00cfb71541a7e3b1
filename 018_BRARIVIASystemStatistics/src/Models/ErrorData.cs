/*
 * Statistic record for a logged error. To the session fields of ClientDataBase it adds the log
 * source, level, short and full messages, a connection token, the time and the thread id.
 */
using System;
using System.Reflection.PortableExecutable;
using Utils.Common.Logging;
using Utils.Common.SystemStatistics;

namespace BRARIVIA.SystemStatistics.Models
{
    public class ErrorData : ClientDataBase
    {
        private string? _Source;
        private LoggingLevel _LogLevel;
        private string? _ShortMessage;
        private string? _Message;
        private string? _ConnectionToken;
        /// <summary>
        /// DateTimeOffset keeps the UTC offset with the time; when never assigned, it holds the
        /// default value, not the current time.
        /// </summary>
        private DateTimeOffset _Time;
        /// <summary>
        /// Holds zero when never assigned.
        /// </summary>
        private int _ThreadId;

        public string? Source
        {
            get => _Source;
            set => _Source = value;
        }

        public LoggingLevel LogLevel
        {
            get => _LogLevel;
            set => _LogLevel = value;
        }

        public string? ShortMessage
        {
            get => _ShortMessage;
            set => _ShortMessage = value;
        }

        public string? Message
        {
            get => _Message;
            set => _Message = value;
        }

        public string? ConnectionToken
        {
            get => _ConnectionToken;
            set => _ConnectionToken = value;
        }

        public DateTimeOffset Time
        {
            get => _Time;
            set => _Time = value;
        }

        public int ThreadId
        {
            get => _ThreadId;
            set => _ThreadId = value;
        }
    }
}
