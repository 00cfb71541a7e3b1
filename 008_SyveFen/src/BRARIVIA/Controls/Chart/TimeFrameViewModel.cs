/*
 * Keeps an editable, ordered list of chart time-frame groups, each with its own ordered list of
 * period values, and exposes WPF commands that reorder groups and periods. The move commands act
 * on the two selection properties, and after each move they assign the moved item back to its
 * selection property. SetDefaultValues rebuilds a fixed set of groups. SetSettings restores groups
 * from a serialized string, falling back to those defaults when the result is null or empty, and
 * GetSettings writes the current list back out. OnChanged is raised only when a caller invokes
 * InvokeOnChanged, never by the edits made here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyveFen;
using OBVENO.Types;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Serialization;
using Utils.Xaml;

namespace BRARIVIA.Controls.Chart
{
    /// <summary>
    /// PropertyChanged is raised only for the two selection properties; adding, removing or moving
    /// groups reaches bindings through the ObservableCollection's own notifications instead.
    /// </summary>
    public class TimeFrameViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Kept apart from PropertyChanged and raised only through InvokeOnChanged, so listeners
        /// learn of edits when a caller decides to announce them, not on each reorder or removal.
        /// </summary>
        public event Action OnChanged;

        /// <summary>
        /// Created once and never replaced: SetDefaultValues and SetSettings clear and refill this
        /// same instance, so anything bound to TimeFrames stays attached to it across reloads.
        /// </summary>
        private readonly ObservableCollection<TimeFrameGroup> timeFrames = new ObservableCollection<TimeFrameGroup>();

        public ObservableCollection<TimeFrameGroup> TimeFrames => timeFrames;

        private TimeFrameGroup selectedTimeFrameGroup;
        public TimeFrameGroup SelectedTimeFrameGroup
        {
            get => selectedTimeFrameGroup;
            set
            {
                // No comparison with the old value, so assigning the same group again still raises
                // PropertyChanged; the move commands use this to restate the selection after
                // moving it.
                selectedTimeFrameGroup = value;
                OnPropertyChanged(nameof(SelectedTimeFrameGroup));
            }
        }

        private BaseTimeFrameValue selectedPeriod;
        public BaseTimeFrameValue SelectedPeriod
        {
            get => selectedPeriod;
            set
            {
                // Like the group setter, this always raises PropertyChanged, even when the same
                // period is assigned again after a move.
                selectedPeriod = value;
                OnPropertyChanged(nameof(SelectedPeriod));
            }
        }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand, pairing MoveUpTimeFrame with
        /// CheckMoveUpTimeFrame as its can-execute test.
        /// </summary>
        public ICommand MoveUpTimeFrameCommand => new DelegateCommand<object>(MoveUpTimeFrame, CheckMoveUpTimeFrame);
        private void MoveUpTimeFrame(object parameter)
        {
            if (SelectedTimeFrameGroup == null)
                return;

            var timeframe = SelectedTimeFrameGroup;

            // Example: with groups [A, B, C] and B selected, index is 1; removing B leaves [A, C],
            // and inserting at 0 gives [B, A, C].
            var index = TimeFrames.IndexOf(timeframe);
            // Repeats part of the can-execute check, because Execute can be reached without
            // CanExecute having been consulted.
            if (index == 0)
                return;

            TimeFrames.Remove(timeframe);
            TimeFrames.Insert(index - 1, timeframe);

            // The group was removed and reinserted, which a bound selector may treat as losing its
            // selected item; assigning it back restores the selection.
            SelectedTimeFrameGroup = timeframe;
        }

        private bool CheckMoveUpTimeFrame(object parameter)
        {
            if (SelectedTimeFrameGroup == null)
                return false;

            // The check "<= 0" covers both the first position and -1, which IndexOf returns when
            // the selected group is not in TimeFrames.
            if (TimeFrames.IndexOf(SelectedTimeFrameGroup) <= 0)
                return false;

            return true;
        }

        public ICommand MoveDnTimeFrameCommand => new DelegateCommand<object>(MoveDnTimeFrame, CheckMoveDnTimeFrame);
        private void MoveDnTimeFrame(object parameter)
        {
            if (SelectedTimeFrameGroup == null)
                return;

            var timeframe = SelectedTimeFrameGroup;
            // Example: with [A, B, C] and A selected, index is 0; removal gives [B, C], and
            // inserting at index + 1 = 1 gives [B, A, C], one step lower.
            var index = TimeFrames.IndexOf(timeframe);
            if (index == TimeFrames.Count - 1)
                return;

            TimeFrames.Remove(timeframe);
            TimeFrames.Insert(index + 1, timeframe);

            SelectedTimeFrameGroup = timeframe;
        }

        private bool CheckMoveDnTimeFrame(object parameter)
        {
            if (SelectedTimeFrameGroup == null)
                return false;

            // Moving down is blocked only when the group already sits in the last position.
            if (TimeFrames.IndexOf(SelectedTimeFrameGroup) == TimeFrames.Count - 1)
                return false;

            return true;
        }

        public ICommand MoveUpPeriodCommand => new DelegateCommand<object>(MoveUpPeriod, CheckMoveUpPeriod);
        private void MoveUpPeriod(object parameter)
        {
            if (SelectedTimeFrameGroup == null || SelectedPeriod == null)
                return;

            var period = SelectedPeriod;

            // Periods move only within the selected group's TimeFrameValues, so SelectedPeriod has
            // to belong to SelectedTimeFrameGroup for the index to be meaningful.
            var index = SelectedTimeFrameGroup.TimeFrameValues.IndexOf(period);
            if (index == 0)
                return;

            SelectedTimeFrameGroup.TimeFrameValues.Remove(period);
            // Example: with periods [p1, p2, p3] and p3 selected, index is 2; removal gives [p1,
            // p2], and inserting at 1 gives [p1, p3, p2].
            SelectedTimeFrameGroup.TimeFrameValues.Insert(index - 1, period);

            // Restates the selection after the remove and insert, mirroring MoveUpTimeFrame.
            SelectedPeriod = period;
        }

        private bool CheckMoveUpPeriod(object parameter)
        {
            if (SelectedTimeFrameGroup == null)
                return false;

            if (SelectedPeriod == null)
                return false;

            // As with groups, "<= 0" rejects both the first position and a period that is not
            // found in the selected group.
            if (SelectedTimeFrameGroup.TimeFrameValues.IndexOf(SelectedPeriod) <= 0)
                return false;

            return true;
        }

        public ICommand MoveDnPeriodCommand => new DelegateCommand<object>(MoveDnPeriod, CheckMoveDnPeriod);
        private void MoveDnPeriod(object parameter)
        {
            if (SelectedTimeFrameGroup == null || SelectedPeriod == null)
                return;

            var period = SelectedPeriod;
            var index = SelectedTimeFrameGroup.TimeFrameValues.IndexOf(period);
            if (index == SelectedTimeFrameGroup.TimeFrameValues.Count - 1)
                return;

            SelectedTimeFrameGroup.TimeFrameValues.Remove(period);
            // Inserting at index + 1 after the removal moves the period exactly one place toward
            // the end.
            SelectedTimeFrameGroup.TimeFrameValues.Insert(index + 1, period);

            SelectedPeriod = period;
        }

        private bool CheckMoveDnPeriod(object parameter)
        {
            if (SelectedTimeFrameGroup == null)
                return false;

            if (SelectedPeriod == null)
                return false;

            // Blocks only the last position of the selected group's list.
            if (SelectedTimeFrameGroup.TimeFrameValues.IndexOf(SelectedPeriod) == SelectedTimeFrameGroup.TimeFrameValues.Count - 1)
                return false;

            return true;
        }

        public ICommand AddPeriodCommand => new DelegateCommand<object>(AddPeriod, CheckAddPeriodCommand);
        private void AddPeriod(object parameter)
        {
        }

        /// <summary>
        /// The add command is enabled whenever a group is selected, which matches
        /// AddPeriod(BaseTimeFrameValue), since that overload does nothing without a selected
        /// group.
        /// </summary>
        private bool CheckAddPeriodCommand(object parameter)
        {
            if (SelectedTimeFrameGroup == null)
                return false;

            return true;
        }

        /// <summary>
        /// Removes from the selected group only, not from whichever group holds the period, and
        /// does nothing when no group is selected.
        /// </summary>
        public void RemovePeriod(BaseTimeFrameValue period)
        {
            var tf = SelectedTimeFrameGroup;
            if (tf == null)
                return;

            tf.TimeFrameValues.Remove(period);
        }

        /// <summary>
        /// Appends the period at the end of the selected group's list; SelectedPeriod is left
        /// unchanged.
        /// </summary>
        public void AddPeriod(BaseTimeFrameValue period)
        {
            var tf = SelectedTimeFrameGroup;
            if (tf == null)
                return;

            tf.TimeFrameValues.Add(period);
        }

        /// <summary>
        /// SelectedTimeFrameGroup is not cleared here, so it can still point at the removed group;
        /// the move checks then see index -1 for it.
        /// </summary>
        public void RemoveTimeFrame(TimeFrameGroup timeframe)
        {
            TimeFrames.Remove(timeframe);
        }

        /// <summary>
        /// Clears TimeFrames and rebuilds fourteen groups, one per ChartType. The order of the Add
        /// calls below becomes the order of TimeFrames, which the move commands can change
        /// afterwards. Neither selection property is reset.
        /// </summary>
        public void SetDefaultValues()
        {
            TimeFrames.Clear();

            // The time-frame group holds MinuteTimeFrame entries, while ten of the other groups
            // hold PeriodTimeFrame entries and the rest use their own value types.
            var timeframe = new TimeFrameGroup { ChartType = ChartPeriod.TimeFrame };
            timeframe.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new MinuteTimeFrame
                {
                    // Along this list DefaultDaysToLoad never decreases, going from 1 for the
                    // first entry to 700 for the last.
                    TimeFrame = TF.M1,
                    DefaultDaysToLoad = 1,
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.M5,
                    DefaultDaysToLoad = 4,
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.M10,
                    DefaultDaysToLoad = 7,
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.M15,
                    DefaultDaysToLoad = 10,
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.M30,
                    DefaultDaysToLoad = 10,
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.M60,
                    DefaultDaysToLoad = 10,
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.H4,
                    DefaultDaysToLoad = 30
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.Daily,
                    DefaultDaysToLoad = 200,
                },
                new MinuteTimeFrame
                {
                    TimeFrame = TF.Weekly,
                    DefaultDaysToLoad = 700,
                },
            });
            // Each group is added only after its values are filled in.
            TimeFrames.Add(timeframe);

            var seconds = new TimeFrameGroup { ChartType = ChartPeriod.Seconds };
            seconds.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    // The same Period value can appear in several groups, for example 500 in the
                    // tick, volume and delta groups. An entry is identified by the group it sits
                    // in together with its value, not by the value alone.
                    Period = 5,
                    DefaultDaysToLoad = 1,
                },

                new PeriodTimeFrame
                {
                    Period = 10,
                    DefaultDaysToLoad = 1,
                },

                new PeriodTimeFrame
                {
                    Period = 15,
                    DefaultDaysToLoad = 1,
                },

                new PeriodTimeFrame
                {
                    Period = 30,
                    DefaultDaysToLoad = 1,
                },
            });

            TimeFrames.Add(seconds);

            var ticks = new TimeFrameGroup { ChartType = ChartPeriod.Tick };
            ticks.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 1,
                    DefaultDaysToLoad = 1,
                },
                new PeriodTimeFrame
                {
                    Period = 50,
                    DefaultDaysToLoad = 1,
                },
                new PeriodTimeFrame
                {
                    Period = 144,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 500,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 1500,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(ticks);

            var volume = new TimeFrameGroup { ChartType = ChartPeriod.Volume };
            volume.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 100,
                    DefaultDaysToLoad = 1,
                },
                new PeriodTimeFrame
                {
                    Period = 300,
                    DefaultDaysToLoad = 1,
                },
                new PeriodTimeFrame
                {
                    Period = 500,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 1000,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(volume);

            var delta = new TimeFrameGroup { ChartType = ChartPeriod.Delta };
            delta.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 500,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 1000,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 1500,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(delta);

            var range = new TimeFrameGroup { ChartType = ChartPeriod.Range };
            range.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 4,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 8,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(range);

            var rangex = new TimeFrameGroup { ChartType = ChartPeriod.RangeX };
            rangex.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 4,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 5,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 6,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(rangex);

            var rangexv = new TimeFrameGroup { ChartType = ChartPeriod.RangeXV };
            rangexv.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 4,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 5,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 6,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(rangexv);

            var rangez = new TimeFrameGroup { ChartType = ChartPeriod.RangeZ };
            rangez.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 4,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 5,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 6,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(rangez);

            var rangeus = new TimeFrameGroup { ChartType = ChartPeriod.RangeUS };
            rangeus.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new RangeUsTimeFrame
                {
                    // Unlike every other default here, this entry sets no DefaultDaysToLoad, so
                    // that property keeps whatever value RangeUsTimeFrame starts with.
                    OpenOffset = 0,
                    TickTrend = 2,
                    TickReversal = 6,
                },
            });
            TimeFrames.Add(rangeus);

            var renko = new TimeFrameGroup { ChartType = ChartPeriod.Renko };
            renko.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    Period = 2,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 4,
                    DefaultDaysToLoad = 3,
                },
                new PeriodTimeFrame
                {
                    Period = 6,
                    DefaultDaysToLoad = 3,
                },
            });
            TimeFrames.Add(renko);

            var reversalX = new TimeFrameGroup { ChartType = ChartPeriod.ReversalX };
            reversalX.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new ReversalTimeFrame
                {
                    // The first entry sets only DefaultDaysToLoad and leaves Probe and Value at
                    // their initial values; the second sets both explicitly.
                    DefaultDaysToLoad = 5,
                },
                new ReversalTimeFrame
                {
                    Probe = 10,
                    Value = 5,
                    DefaultDaysToLoad = 5,
                },
            });
            TimeFrames.Add(reversalX);

            var calbeVan = new TimeFrameGroup { ChartType = ChartPeriod.CalbeVan };
            calbeVan.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new PeriodTimeFrame
                {
                    // The calbevan group has a single default entry with a period of 1.
                    Period = 1,
                    DefaultDaysToLoad = 1,
                },
            });
            TimeFrames.Add(calbeVan);

            var cumulativeTrades = new TimeFrameGroup { ChartType = ChartPeriod.CumulativeTrades };
            cumulativeTrades.TimeFrameValues.AddRange(new List<BaseTimeFrameValue>
            {
                new CumulativeTradesTimeFrame
                {
                    // The four entries differ only in which bounds are set: the first sets neither
                    // Minimum nor Maximum, and the third sets only Minimum, so unset bounds keep
                    // the type's initial values.
                    DefaultDaysToLoad = 1,
                },
                new CumulativeTradesTimeFrame
                {
                    Minimum = 0,
                    Maximum = 100,
                    DefaultDaysToLoad = 1,
                },
                new CumulativeTradesTimeFrame
                {
                    Minimum = 100,
                    DefaultDaysToLoad = 1,
                },
                new CumulativeTradesTimeFrame
                {
                    Minimum = 100,
                    Maximum = 10000,
                    DefaultDaysToLoad = 1,
                },
            });
            TimeFrames.Add(cumulativeTrades);

        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invoked from both selection setters with their nameof names, so bindings receive the
        /// exact property name.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void InvokeOnChanged()
        {
            // The ?. operator skips the call when nothing is subscribed to OnChanged.
            OnChanged?.SafeInvoke();
        }

        /// <summary>
        /// ToList copies the groups into a List&lt;TimeFrameGroup&gt;, the same type that
        /// SetSettings deserializes, so saved settings come back in the same shape.
        /// </summary>
        public string GetSettings() => TimeFrames.ToList().Serialize();
        public void SetSettings(string s)
        {
            // A null or empty list falls back to SetDefaultValues, so an empty saved value
            // restores the defaults instead of leaving the list blank.
            var tfs = s.Deserialize<List<TimeFrameGroup>>();
            if (tfs == null || !tfs.Any())
            {
                SetDefaultValues();
                return;
            }

            // Clearing happens only after the fallback check, so loaded groups replace the current
            // ones rather than being appended. Selection properties are not reset and may still
            // point at groups from before the load.
            TimeFrames.Clear();
            foreach (var tf in tfs)
            {
                // Groups whose ChartType is BTK are skipped while loading, so saved settings
                // cannot bring one into TimeFrames, and SetDefaultValues does not create one
                // either. If every saved group is BTK, the list ends up empty.
                if (tf.ChartType == ChartPeriod.BTK)
                    continue;

                TimeFrames.Add(tf);
            }
        }
    }
}
