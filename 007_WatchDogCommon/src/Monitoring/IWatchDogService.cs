using System;
using System.Net;

namespace WatchDog.Common.Monitoring
{
    /// <summary>
    /// The WatchDog service as a monitored process sees it: where it is, and the named metric
    /// values the process reports to it.
    /// </summary>
    public interface IWatchDogService
    {
        /// <summary>
        /// An address of 0.0.0.0 means no service: the reporter then does not start it.
        /// </summary>
        EndPoint EndPoint { get; }

        void Start();

        void SetValue(string name, string value);

        void SetValue(string name, DateTime value);

        void SetValue(string name, bool value);

        void SetValue(string name, decimal value);

        void SetValue(string name, TimeSpan value);
    }
}
