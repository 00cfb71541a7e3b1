/*
 * Maps replay data types to a pair of integers and replay player states to localized display
 * strings. HistoryWindow is a mutable value type holding the pair. It supplies its own equality,
 * hashing, text form and deconstruction, so two windows compare by their two fields.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Platform.DataFeedManager.Replay;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;

internal static partial class ReplayExtensions
{
    public static HistoryWindow ToHistoryWindow(this ReplayMarketDataTypes d)
    {
        // Any type not listed falls back to (1, 1), the same pair TradesAndDepths gets. For
        // example, CandlesAndGeneratedBestPrices yields first 3650 and second 30.
        return d switch
        {
            ReplayMarketDataTypes.TradesAndDepths => new HistoryWindow(1, 1),
            ReplayMarketDataTypes.TradesAndGeneratedBestPrices => new HistoryWindow(7, 3),
            ReplayMarketDataTypes.CandlesAndGeneratedBestPrices => new HistoryWindow(3650, 30),
            _ => new HistoryWindow(1, 1),
        };
    }

    /// <summary>
    /// Because this is a struct with setters, calling SetFirst on a copy, such as a local taken
    /// from ToHistoryWindow, leaves every other copy unchanged.
    /// </summary>
    public struct HistoryWindow : IEquatable<HistoryWindow>
    {
        private int _first;
        private int _second;

        public HistoryWindow(int first, int second)
        {
            _first = first;
            _second = second;
        }

        public int GetFirst() => _first;
        public void SetFirst(int value) => _first = value;
        public int GetSecond() => _second;
        public void SetSecond(int value) => _second = value;

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("RefreshIntervals");
            sb.Append(" { ");
            // PrintMembers always returns true, so a space always follows the members, giving for
            // example "RefreshIntervals { FastInterval = 7, SlowInterval = 3 }".
            _ = PrintMembers(sb) ? sb.Append(' ') : sb;
            sb.Append('}');
            return sb.ToString();
        }

        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("FastInterval = ");
            builder.Append(GetFirst().ToString());
            builder.Append(", SlowInterval = ");
            builder.Append(GetSecond().ToString());
            return true;
        }

        public static bool operator !=(HistoryWindow left, HistoryWindow right) => !(left == right);

        public static bool operator ==(HistoryWindow left, HistoryWindow right) => left.Equals(right);

        public override int GetHashCode()
        {
            // The multiply-and-add order makes the hash depend on field order, so (7, 3) and (3,
            // 7) usually hash differently. Overflow wraps under default unchecked arithmetic.
            return EqualityComparer<int>.Default.GetHashCode(_first) * -1521134295
                + EqualityComparer<int>.Default.GetHashCode(_second);
        }

        public override bool Equals(object obj) => obj is HistoryWindow other && Equals(other);

        public bool Equals(HistoryWindow other)
        {
            // Both fields must match, so (7, 3) does not equal (3, 7).
            return EqualityComparer<int>.Default.Equals(_first, other._first)
                && EqualityComparer<int>.Default.Equals(_second, other._second);
        }

        public void Deconstruct(out int first, out int second)
        {
            first = GetFirst();
            second = GetSecond();
        }
    }

    public static bool IsStopped(this ReplayPlayerStates d) => d == ReplayPlayerStates.Stopped;

    public static string ToDisplayName(this ReplayPlayerStates d)
    {
        // Pause and Pausing share one label, and Play and Starting share another. Any other state
        // yields an empty string.
        return d switch
        {
            ReplayPlayerStates.Stopped => BRARIVIA.Localization.Strings.ReplayStopped,
            ReplayPlayerStates.LoadingHistory => BRARIVIA.Localization.Strings.LoadingHistory,
            ReplayPlayerStates.LoadingModules => BRARIVIA.Localization.Strings.LoadingModules,
            ReplayPlayerStates.Pause or ReplayPlayerStates.Pausing => BRARIVIA.Localization.Strings.ReplayPaused,
            ReplayPlayerStates.Play or ReplayPlayerStates.Starting => BRARIVIA.Localization.Strings.ReplayStarted,
            _ => string.Empty,
        };
    }
}
