/*
 * Publishes counter objects to an IWatchDogService by polling them. Counters are registered first.
 * StartAsync then starts the service and, every period, reads each counter's public properties by
 * reflection and sends each value under a key built from the global prefix, the counter's prefix
 * and the property name. The property type picks the SetValue overload: integers are widened to
 * decimal, and unhandled types are sent as text. Registration and polling share the counter list,
 * so all registration must happen before StartAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utils.Common;
using Utils.Common.Network;

namespace WatchDog.Common.Monitoring
{
    public class WatchDogReporter
    {
        public WatchDogReporter(string globalPrefix, IWatchDogService watchDogService, TimeSpan period = default)
        {
            if (watchDogService == null)
                throw new ArgumentNullException(nameof(watchDogService));

            _globalPrefix = globalPrefix;
            _watchDogService = watchDogService;
            // A zero period, including the default argument, becomes one second.
            _period = period == default ? TimeSpan.FromSeconds(1) : period;
        }
        private readonly string _globalPrefix;
        private readonly TimeSpan _period;
        private readonly IWatchDogService _watchDogService;

        /// <summary>
        /// Written only before start. Once StartAsync is enumerating it, any change would break the
        /// foreach, which is why RegisterCounter refuses after start.
        /// </summary>
        private readonly List<(object instance, string prefix)> _counters = new List<(object, string)>();

        public void RegisterCounter(object counterInstance, string prefix = null)
        {
            if (_isStarted)
                throw new InvalidOperationException("Add counters before starting the reporter");
            // Duplicates are found by reference, so two distinct objects with equal state can both
            // be added.
            if (_counters.Any(c => c.instance == counterInstance))
                throw new InvalidOperationException("This counter is already added");
            _counters.Add((counterInstance, prefix));
        }

        private bool _isStarted;
        /// <summary>
        /// Because this is async void, the caller cannot await it or observe its exceptions; it
        /// returns at the first await and keeps polling in the background.
        /// </summary>
        public async void StartAsync()
        {
            if (!_watchDogService.EndPoint.GetAddress().CompareInvariant("0.0.0.0"))
                _watchDogService.Start();
            _isStarted = true;
            while (_isStarted)
            {
                // The first report comes one period after start, not at once.
                await Task.Delay(_period).ConfigureAwait(false);
                foreach (var (counterInstance, prefix) in _counters)
                {
                    // Reads every public instance property but indexers each cycle; a throwing getter
                    // ends the loop.
                    foreach (var property in counterInstance.GetType().GetProperties())
                    {
                        if (property.GetIndexParameters().Length > 0)
                            continue;
                        var value = property.GetValue(counterInstance);
                        switch (value)
                        {
                            case string stringValue:
                                // Key example: global prefix "App.", prefix "Db." and property
                                // Count give "App.Db.Count"; a null prefix adds nothing, giving
                                // "App.Count".
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, stringValue);
                                break;
                            case DateTime dateValue:
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, dateValue);
                                break;
                            case bool boolValue:
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, boolValue);
                                break;
                            case decimal decimalValue:
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, decimalValue);
                                break;
                            case TimeSpan timeSpanValue:
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, timeSpanValue);
                                break;
                            // int, long and short are widened to decimal, which holds every value
                            // of these types exactly.
                            case int intValue:
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, (decimal)intValue);
                                break;
                            case long longValue:
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, (decimal)longValue);
                                break;
                            case float floatValue:
                                // A float outside the decimal range, NaN or infinity is skipped.
                                decimal floatAsDecimal;
                                try
                                {
                                    floatAsDecimal = (decimal)floatValue;
                                }
                                catch (OverflowException)
                                {
                                    break;
                                }
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, floatAsDecimal);
                                break;
                            case short shortValue:
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, (decimal)shortValue);
                                break;
                            // A null property sends nothing for that cycle.
                            case null:
                                break;
                            default:
                                // Every other type, such as double or an enum, is sent as its
                                // ToString text.
                                _watchDogService.SetValue(_globalPrefix + prefix + property.Name, value.ToString());
                                break;
                        }
                    }
                }
            }
        }
    }
}
