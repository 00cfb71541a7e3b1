/*
 * Builds and keeps current a market profile, either over a range of chart bars or over one of the
 * instrument's fixed periods, together with markers for its key levels and price alerts.
 * RecalculateProfile rebuilds profileCandle and, when profile bars are shown, tpoProfile, works
 * out the value area and then calls UpdateItemPositions to find where later bars touch each
 * marker's price. OnTicks feeds live ticks into the same profile, stretches the range to the
 * newest bar in realtime mode, refreshes the value area, runs the alert checks and moves the
 * markers again. The methods share profileCandle, valueAreaLevels, lastPriceInfo,
 * lastProcessedIndex (-1 asks for a full rescan) and the last-seen values that the alerts compare
 * against, which ResetState sets back to zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using SyveFen.Indicators.IndicatorsParameters;
using OBVENO.Types;
using BRARIVIA.Controls.Chart;
using Utils.Common.Logging;

namespace BRARIVIA.Platform.DrawingObjects
{
    public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
    {
        #region RecalculateProfile

        /// <summary>
        /// Rebuilds the profile from scratch. It returns without computing anything while the
        /// chart, its parameters or its source are missing, and any exception is logged and
        /// swallowed.
        /// </summary>
        private void RecalculateProfile()
        {
            try
            {
                // IsLoaded becomes true again only when the bar loop runs past 10 seconds. In that
                // case the method returns before it works out the value area or the marker
                // positions.
                IsLoaded = false;

                if (ChartCore == null)
                    return;

                if (GetChartParameters() == null || GetChartSource() == null)
                {
                    return;
                }

                var candles = GetChartSource().Candles.ToArray();

                var stopwatch = new Stopwatch();

                stopwatch.Start();
                // The stored prices are in chart rows, so they are rescaled when the chart scale
                // changes. Example: _lastScale 2 and new scale 4 give 0.5, so a FirstPrice of 1000
                // becomes 500.
                if (_lastScale != GetChartParameters().ChartScale)
                {
                    double pointsInOneBar = (double) _lastScale / (double) GetChartParameters().ChartScale;

                    FirstPrice *= pointsInOneBar;
                    SecondPrice *= pointsInOneBar;

                    _lastScale = GetChartParameters().ChartScale;
                }


                // f is the upper and s the lower selected price. Convert.ToInt32 rounds half to
                // even, so 100.5 becomes 100 and 101.5 becomes 102.
                var f = Convert.ToInt32(Math.Max(FirstPrice, SecondPrice));
                var s = Convert.ToInt32(Math.Min(FirstPrice, SecondPrice));

                profileCandle = new Candle(0);

                // A named fixed period takes the instrument's ready-made period candle. Custom,
                // and the non-fixed mode, build the profile from chart bars in the else branch.
                if (IsFixedMode && profilePeriod != ProfilePeriods.Custom)
                {
                    if (GetChartSource().Instrument == null)
                        return;
                    switch (profilePeriod)
                    {
                        case ProfilePeriods.CurrentDay:
                            profileCandle = GetChartSource().Instrument.CurrDay;
                            break;
                        case ProfilePeriods.LastDay:
                            profileCandle = GetChartSource().Instrument.LastDay;
                            break;
                        case ProfilePeriods.CurrentWeek:
                            profileCandle = GetChartSource().Instrument.CurrWeek;
                            break;
                        case ProfilePeriods.LastWeek:
                            profileCandle = GetChartSource().Instrument.LastWeek;
                            break;
                        case ProfilePeriods.CurrentMonth:
                            profileCandle = GetChartSource().Instrument.CurrMonth;
                            break;
                        case ProfilePeriods.LastMonth:
                            profileCandle = GetChartSource().Instrument.LastMonth;
                            break;
                        case ProfilePeriods.Contract:
                            profileCandle = GetChartSource().Instrument.Contract;
                            break;
                        default:
                            // An unhandled period throws here. The catch below logs it and leaves
                            // profileCandle as the empty candle made above.
                            throw new ArgumentOutOfRangeException();
                    }

                    // The period candle is brought to the chart's row size so its prices line up
                    // with the chart's scaled bars.
                    if (GetChartParameters().ChartScale != 1)
                        profileCandle = profileCandle.ScaleIt(GetChartParameters().ChartScale, GetChartParameters().ScaleByLowerValue, false);
                    else
                        profileCandle = profileCandle.Copy();

                    ResetLevels();

                    // In fixed mode, every loaded chart candle is passed to ProcessCandle, not
                    // only the bars inside the period.
                    if (ShowsProfileBars())
                    {
                        foreach (var candle in candles)
                        {
                            ProcessCandle(candle);
                        }


                        tpoProfile.ComputeValueArea();
                    }
                }
                else
                {
                    ResetLevels();

                    // The two anchor bars can be in either order, so the range is normalised to go
                    // from low to high.
                    var idxFrom = Math.Min(FirstPos, SecondPos);
                    var idxTo = Math.Max(FirstPos, SecondPos);
                    
                    // The range counts as realtime when it reaches the last loaded bar. OnTicks
                    // then keeps moving its end to follow new bars.
                    RealtimeMode = idxTo >= candles.Length - 1;

                    for (var i = idxFrom; i <= idxTo; i++)
                    {
                        // Indexes before bar 0 or past the last bar are skipped, so an anchor may
                        // lie outside the loaded data.
                        if (i < 0 || i > candles.Length - 1)
                            continue;

                        var curr = candles[i];

                        // With CalculateBasedSelection, only the price band s..f of each bar is
                        // added.
                        if (CalculateBasedSelection)
                        {
                            profileCandle.AddCandle(curr, s, f);
                        }
                        else
                        {
                            profileCandle.AddCandle(curr);
                        }

                        if (ShowsProfileBars())
                        {
                            tpoProfile.AddPriceRange(curr.BeginTime, curr.High, curr.Low, curr.Open, curr.Close, true, false);
                        }

                        // This limit is checked after each bar is added. Once it is passed,
                        // whatever has been built so far is kept and the rest of the method is
                        // skipped.
                        if (stopwatch.Elapsed > TimeSpan.FromSeconds(10))
                        {
                            IsLoaded = true;
                            LoggerHelper.LogInfo(this, defaultTitle);
                            break;
                        }
                    }

                    if (IsLoaded)
                    {
                        stopwatch.Stop();
                        return;
                    }

                    tpoProfile?.ComputeValueArea();
                }

                if (ShowValueArea)
                {
                    valueAreaLevels = profileCandle.GetValueArea();
                }

                stopwatch.Stop();
                // A rebuild that takes more than 50 ms sets calculationSlow.
                calculationSlow = stopwatch.Elapsed.TotalMilliseconds > 50;
                // -1 makes UpdateItemPositions reset the markers and scan again from the bar after
                // the range.
                lastProcessedIndex = -1;
                UpdateItemPositions();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, string.Empty, ex);
            }
        }

        #endregion

        #region RefreshFixedPeriod

        /// <summary>
        /// In fixed mode this assigns ProfilePeriod to itself, so its setter runs again with the
        /// same value.
        /// </summary>
        private void RefreshFixedPeriod()
        {
            if (IsFixedMode)
                ProfilePeriod = ProfilePeriod;
        }

        #endregion

        #region UpdateItemPositions

        /// <summary>
        /// Places each level marker on the first later bar whose range holds the marker's price.
        /// Exceptions are ignored, so a failure leaves the markers where they were.
        /// </summary>
        private void UpdateItemPositions()
        {
            try
            {
                if (ChartCore == null || GetChartParameters() == null || GetChartSource() == null)
                    return;

                lastPriceInfo = GetMaxLevel();

                // This if has no braces and guards the whole foreach, so the reset runs only on a
                // full rescan.
                if (lastProcessedIndex == -1)
                foreach (var level in levels)
                {
                    // Markers that are not selected are reset to bar 0 before a full scan;
                    // selected ones keep their position.
                    level.SetHighlighted(false);

                    if (level.GetSelected())
                        continue;

                    level.SetVolume(0);
                }

                // A full rescan starts one bar after the range end. Later calls start at
                // lastProcessedIndex itself, so that bar is checked again as it grows. Example:
                // anchors 10 and 25 start at 26. Once lastProcessedIndex is 40, the scan starts at
                // 40.
                var startIndex = Math.Max(0, lastProcessedIndex == -1 ? Math.Max(FirstPos, SecondPos) + 1 : lastProcessedIndex);
                var candles = GetChartSource().Candles.ToArray();

                for (var i = startIndex; i < candles.Length; i++)
                {
                    lastProcessedIndex = i;
                    var candle = candles[i];

                    // The marker's price is looked up through GetItemPrice on each bar, so POC and
                    // value-area markers follow the current profile values.
                    foreach (var level in levels.Where(PredicateCache.Instance.MatchesLowerRange))
                    {
                        if (IsCandleAtPrice(GetItemPrice(level.GetLevelType()), candle))
                        {
                            level.SetVolume(i);
                            level.SetHighlighted(true);
                        }
                    }

                    // The scan stops early as soon as no level matches the upper-range predicate.
                    if (!levels.Any(PredicateCache.Instance.MatchesUpperRange))
                        break;
                }

                // Levels matching the mid-range predicate are parked on the last bar.
                foreach (var level in levels.Where(PredicateCache.Instance.MatchesMidRange))
                    level.SetVolume(GetChartSource().Candles.Count - 1);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        #endregion

        #region PlaceItem

        /// <summary>
        /// Moves one marker to the first bar after the range whose range holds its price, and
        /// highlights it.
        /// </summary>
        private void PlaceItem(ProfileLevel d)
        {
            var pos = Math.Max(FirstPos, SecondPos) + 1;
            var candles = GetChartSource().Candles.ToArray();

            for (var i = pos; i < candles.Length; i++)
            {
                var curr = candles[i];

                if (IsCandleAtPrice(d.Price, curr))
                {
                    d.SetVolume(i);
                    d.SetHighlighted(true);
                    break;
                }
            }

            // If nothing matched and the marker was not already highlighted, it is parked on the
            // last bar and finishBarSelector is not used.
            if (!d.GetHighlighted())
            {
                d.SetVolume(GetChartSource().Candles.Count - 1);
                return;
            }

            // finishBarSelector, if set, maps the bar index that was found to the final one.
            if (finishBarSelector != null)
                d.SetVolume(finishBarSelector(d.GetVolume()));
        }

        /// <summary>
        /// Returns true in fixed mode. It returns false when there are fewer than two candles.
        /// Otherwise, each selected marker that is not yet highlighted is tested against the newest
        /// candle only and moved to the last bar, whether it matched or not.
        /// </summary>
        private bool AllItemsResolved()
        {
            if (IsFixedMode)
                return true;
            
            if (GetChartSource().Candles.Count - 1 <= 0)
                return false;
            
            var currCandle = GetChartSource().Candles.LastCandle;

            foreach (var rect in levels)
            {
                if (!rect.GetSelected())
                    continue;

                if (!rect.GetHighlighted())
                {
                    if (IsCandleAtPrice(GetItemPrice(rect.GetLevelType()), currCandle))
                    {
                        rect.SetHighlighted(true);
                    }

                    rect.SetVolume(GetChartSource().Candles.Count - 1);
                }
            }

            // The result is true only when no level matches the outer-range predicate.
            return !levels.Any(PredicateCache.Instance.MatchesOuterRange);
        }

        #endregion

        #region OnTicks

        /// <summary>
        /// Handles a batch of live ticks. Any exception is logged and the batch is dropped.
        /// </summary>
        private void OnTicks(List<Tick> ticks)
        {
            try
            {
                // Live updates happen for a realtime range whose first anchor lies inside the
                // loaded bars. They also happen for fixed periods that are still forming:
                // contract, current day, week or month. A closed period such as LastDay stays
                // frozen.
                var updateProfile = RealtimeMode && FirstPos < ChartCore.Engine.Candles.Count;

                if (!updateProfile && IsFixedMode)
                {
                    switch (ProfilePeriod)
                    {
                        case ProfilePeriods.Contract:
                        case ProfilePeriods.CurrentDay:
                        case ProfilePeriods.CurrentWeek:
                        case ProfilePeriods.CurrentMonth:
                            updateProfile = true;
                            break;
                    }
                }

                if (updateProfile)
                {
                    if (profileCandle == null)
                        return;

                    // A named fixed period in realtime mode returns here. This also skips the POC
                    // alert and the lastPocPrice update at the end.
                    if (IsFixedMode && RealtimeMode && ProfilePeriod != ProfilePeriods.Custom)
                        return;

                    // A fixed Custom range in realtime mode has its second anchor moved to the
                    // newest bar, with its time updated to match.
                    if (IsFixedMode && RealtimeMode && ProfilePeriod == ProfilePeriods.Custom
                        && SecondPos < ChartCore.Engine.Candles.Count - 1)
                    {
                        SecondPos = ChartCore.Engine.Candles.Count - 1;
                        _secondTime = GetBarTime(SecondPos, false);
                    }

                    // In range mode, the later anchor follows the newest bar. When both anchors
                    // are equal, FirstPos is moved. Example: FirstPos 50, SecondPos 80 and 82 bars
                    // give SecondPos 81.
                    if (!IsFixedMode && RealtimeMode)
                    {
                        if (SecondPos > FirstPos)
                        {
                            if (SecondPos < ChartCore.Engine.Candles.Count - 1)
                            {
                                SecondPos = ChartCore.Engine.Candles.Count - 1;
                                _secondTime = GetBarTime(SecondPos, false);
                            }
                        }
                        else if (FirstPos < ChartCore.Engine.Candles.Count - 1)
                        {
                            FirstPos = ChartCore.Engine.Candles.Count - 1;
                            _firstTime = GetBarTime(FirstPos, false);
                        }
                    }

                    foreach (var tick in ticks)
                    {
                        // Ticks are scaled the same way as candles, so their prices are in the
                        // profile's row units.
                        var t = GetChartParameters().ChartScale != 1
                            ? tick.ScaleIt(GetChartParameters().ChartScale, GetChartParameters().ScaleByLowerValue, false)
                            : tick;
                        profileCandle.CalculateTick(t);

                        if (ShowsProfileBars())
                            ProcessTick(t);
                    }

                    // Here the value area is refreshed whenever a visual type is set.
                    // RecalculateProfile uses ShowValueArea instead.
                    if (ValueAreaVisualType != ValueAreaVisualizationTypes.None)
                    {
                        valueAreaLevels = profileCandle.GetValueArea();
                    }

                    // Alerts are checked after the value area is refreshed, so every tick in the
                    // batch is compared with the updated levels.
                    foreach (var tick in ticks)
                        CheckValueAreaAlerts(tick.Price);

                    UpdateItemPositions();
                    SetRedrawRequired(true);
                }
                else
                {
                    // Without a live update, only the selected markers are checked against the
                    // newest candle. The return value is not used.
                    AllItemsResolved();
                }

                var pocPrice = lastPriceInfo.Item2.Price;

                // A POC alert needs a known earlier POC (lastPocPrice not 0) and a non-TPO mode.
                // Rows convert to price as row × TickSize × ChartScale. Example: row 4000, tick
                // 0.25, scale 2 gives 2000.
                if (UsePocAlert && TPOMode != MarketProfiliesSettings.TPOModes.TPO && lastPocPrice != 0 && pocPrice != lastPocPrice)
                {
                    double previousPoc = lastPocPrice * ChartCore.Instrument.TickSize * GetChartParameters().ChartScale;
                    double currentPoc = pocPrice * ChartCore.Instrument.TickSize * GetChartParameters().ChartScale;

                    ChartCore.ShowAlert(AlertFile, GetChartSource().Instrument.Name
                        , $"{previousPoc:F4}->{currentPoc}", AlertBGColor,
                        AlertForeColor, null, null);
                }

                // This is stored after every comparison, so each POC move raises at most one
                // alert.
                lastPocPrice = pocPrice;
            }
            catch (Exception exception)
            {
                LoggerHelper.LogError(this, string.Empty, exception);
            }
        }

        #endregion

        #region CheckValueAreaAlerts

        /// <summary>
        /// d is a tick price in rows. highIndex holds the previous tick price, and 0 means no
        /// previous tick yet. An alert fires when the price crosses from one side of a level to the
        /// other.
        /// </summary>
        private void CheckValueAreaAlerts(int d)
        {
            if (!ShowValueArea || ValueAreaVisualType == ValueAreaVisualizationTypes.None)
                return;

            var valueFrom = valueAreaLevels[0];
            var valueTo = valueAreaLevels[1];
            var barPos = ChartCore.Candles.Count - 1;
            if (UseVahAlert)
            {
                // This is an upward cross of valueAreaLevels[0]. Example: a level of 4010, a
                // previous tick at 4008 and a current tick at 4010 fire the alert. It fires once
                // per bar unless RepeatVahAlert is set.
                if (highIndex != 0 && highIndex < valueFrom && d >= valueFrom
                    && (lastVahAlertBar != barPos || RepeatVahAlert))
                {
                    ChartCore.ShowAlert(VahAlertFile, GetChartSource().Instrument.Name
                        , $"{valueFrom * ChartCore.Instrument.TickSize:F4}", AlertBGColor,
                        AlertForeColor, null, null);
                    lastVahAlertBar = barPos;
                }
            }

            if (UseValAlert)
            {
                // This is a downward cross of valueAreaLevels[1]. endCandleIndex limits it to one
                // alert per bar unless RepeatValAlert is set.
                if (highIndex != 0 && highIndex > valueTo && d <= valueTo)
                {
                    if (endCandleIndex != barPos || RepeatValAlert)
                    {
                        ChartCore.ShowAlert(VahAlertFile, GetChartSource().Instrument.Name
                            , $"{valueTo * ChartCore.Instrument.TickSize:F4}", AlertBGColor,
                            AlertForeColor, null, null);
                        endCandleIndex = barPos;
                    }
                }
            }

            if (UsePocAlert)
            {
                // This compares tpoProfile's current value with the one stored on the previous
                // call. It is skipped in VolumeProfile mode and until a nonzero value has been
                // seen.
                if (TPOMode != MarketProfiliesSettings.TPOModes.VolumeProfile && lastPocLevel != tpoProfile.GetValueAreaVolume() 
                    && lastPocLevel != 0)
                {
                    ChartCore.ShowAlert(VahAlertFile, GetChartSource().Instrument.Name
                        , $"{lastPocLevel * ChartCore.Instrument.TickSize:F4}->{tpoProfile.GetValueAreaVolume() * ChartCore.Instrument.TickSize}", AlertBGColor,
                        AlertForeColor, null, null);
                }
            }

            lastPocLevel = tpoProfile.GetValueAreaVolume();
            // Because the previous tick is updated on each call, ticks in a batch are compared in
            // pairs, in order.
            highIndex = d;
        }

        #endregion

        #region GetMaxLevel

        /// <summary>
        /// Returns the deciding level chosen by maxLevelKind, together with its measured amount.
        /// Volume is the default when no other kind matches.
        /// </summary>
        private Tuple<decimal, PriceInfo> GetMaxLevel()
        {
            var maxLevel = profileCandle.MaxVolLevel;
            var availableLevel = profileCandle.MaxVolLevel.Vol;

            if (maxLevelKind == MaxLevelType.Bid)
            {
                maxLevel = profileCandle.MaxBidLevel;
                availableLevel = profileCandle.MaxBidLevel.Bid;
            }

            if (maxLevelKind == MaxLevelType.Ask)
            {
                maxLevel = profileCandle.MaxAskLevel;
                availableLevel = profileCandle.MaxAskLevel.Ask;
            }

            if (maxLevelKind == MaxLevelType.Time)
            {
                maxLevel = profileCandle.MaxTimeLevel;
                availableLevel = (int)maxLevel.Time;
            }

            if (maxLevelKind == MaxLevelType.Delta)
            {
                // For Delta, the larger absolute delta wins and a tie goes to the negative side.
                // Example: +120 against -150 returns the negative level with the amount -150.
                if (Math.Abs(profileCandle.MaxPositiveDeltaLevel.Delta) >
                    Math.Abs(profileCandle.MaxNegativeDeltaLevel.Delta))
                    maxLevel = profileCandle.MaxPositiveDeltaLevel;
                else
                    maxLevel = profileCandle.MaxNegativeDeltaLevel;

                availableLevel = maxLevel.Delta;
            }

            if (maxLevelKind == MaxLevelType.NegativeDelta)
            {
                maxLevel = profileCandle.MaxNegativeDeltaLevel;
                availableLevel = maxLevel.Delta;
            }

            if (maxLevelKind == MaxLevelType.PositiveDelta)
            {
                maxLevel = profileCandle.MaxPositiveDeltaLevel;
                availableLevel = maxLevel.Delta;
            }

            if (maxLevelKind == MaxLevelType.Trades)
            {
                maxLevel = profileCandle.MaxTickLevel;
                availableLevel = maxLevel.Ticks;
            }

            return new Tuple<decimal, PriceInfo>(availableLevel, maxLevel);
        }

        #endregion

        #region GetItemPrice

        /// <summary>
        /// Gives the row price a marker of the given type tracks. ProfilePoc calls GetMaxLevel
        /// again instead of using lastPriceInfo. SinglePrint always gives 0, and any unknown type
        /// throws.
        /// </summary>
        private int GetItemPrice(ProfileLevel.Types type)
        {
            switch (type)
            {
                case ProfileLevel.Types.ProfilePoc:
                    return GetMaxLevel().Item2.Price;
                case ProfileLevel.Types.ProfileVAH:
                    return valueAreaLevels[0];
                case ProfileLevel.Types.ProfileVAL:
                    return valueAreaLevels[1];
                case ProfileLevel.Types.TPOPOC:
                    return tpoProfile.GetValueAreaVolume();
                case ProfileLevel.Types.TPOVAH:
                    return tpoProfile.GetTotalVolume();
                case ProfileLevel.Types.TPOVAL:
                    return tpoProfile.GetMaxVolume();
                case ProfileLevel.Types.SinglePrint:
                    return 0;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        #endregion

        #region ResetState

        /// <summary>
        /// Clears the alert memory. Zeroed POC values hold back the next POC alerts until a fresh
        /// value is seen, and the bar counters go back to bar 0.
        /// </summary>
        private void ResetState()
        {
            lastPocLevel = 0;
            lastPocPrice = 0;
            lastVahAlertBar = 0;
            endCandleIndex = 0;
        }

        #endregion

        #region GetLowestRowPrice

        /// <summary>
        /// Gives the chart's LowerPrice, one row higher when AdditionalY is positive.
        /// </summary>
        private int GetLowestRowPrice()
        {
            var price = GetChartParameters().LowerPrice;

            if (GetChartCoordinates().AdditionalY > 0)
                price++;

            return price;
        }

        #endregion
    }
}
