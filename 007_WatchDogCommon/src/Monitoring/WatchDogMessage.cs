/*
 * Plain in-memory message with a time, level and text; ToString renders it as "time [level] text".
 */
using System;

namespace WatchDog.Common.Monitoring
{
    public class WatchDogMessage
    {
        public DateTime Time { get; set; }
        public WatchDogMessageLevels Level { get; set; }
        public string Message { get; set; }

        public override string ToString()
        {
            return $"{Time} [{Level}] {Message}";
        }
    }
}
