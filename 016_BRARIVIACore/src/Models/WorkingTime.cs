/*
 * Maps one exchange's weekly trading window to the ExchangeWorkingTime table as a start day and
 * time plus an end day and time. IsWorkingTime tests a local time against that window. Clone,
 * equality and hashing all use only the four schedule fields, so two rows with the same schedule
 * compare equal.
 */
using System;
using LinqToDB.Mapping;
using BRARIVIA.Core.Interfaces;
using Utils.Common.Database;

namespace BRARIVIA.Core.Models
{
    [Table("ExchangeWorkingTime")]
    public class WorkingTime : IEntity, IDatabaseEntity
    {
        /// <summary>
        /// A new instance covers Monday 00:00 through Saturday 00:00 until the mapper or caller
        /// sets other values.
        /// </summary>
        public WorkingTime()
        {
            StartDay = DayOfWeek.Monday;
            StartTime = TimeSpan.Zero;
            EndDay = DayOfWeek.Saturday;
            EndTime = TimeSpan.Zero;
        }

        /// <summary>
        /// The key is a long in code but is mapped to an Int32 column.
        /// </summary>
        [Column(DataType = LinqToDB.DataType.Int32), PrimaryKey]
        public long Id { get; set; }

        [Column]
        public long ExchangeId { get; set; }

        [Column]
        public DayOfWeek StartDay { get; set; }

        [Column]
        public TimeSpan StartTime { get; set; }

        [Column]
        public DayOfWeek EndDay { get; set; }

        [Column]
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// DayOfWeek runs from Sunday=0 to Saturday=6, so the window is read within one
        /// Sunday-to-Saturday week, and no time matches if StartDay is after EndDay. With the
        /// defaults, Wednesday 10:00 passes both halves (3&gt;1 and 3&lt;6), Saturday 00:00 passes
        /// on the equal-day branch, and Sunday fails because 0 is not after Monday.
        /// </summary>
        public bool IsWorkingTime(DateTime time) =>
            (time.DayOfWeek == StartDay && time.TimeOfDay >= StartTime || time.DayOfWeek > StartDay) &
            (time.DayOfWeek == EndDay && time.TimeOfDay <= EndTime || time.DayOfWeek < EndDay);


        /// <summary>
        /// Only the schedule is copied; Id and ExchangeId stay 0, so the copy is not bound to any
        /// row or exchange.
        /// </summary>
        public WorkingTime Clone()
        {
            var result = new WorkingTime();
            result.StartDay = StartDay;
            result.StartTime = StartTime;
            result.EndDay = EndDay;
            result.EndTime = EndTime;

            return result;
        }

        public EntityTypes EntityType => EntityTypes.WorkingTime;

        #region Equality members

        /// <summary>
        /// Id and ExchangeId are ignored, so schedules from different exchanges can be equal.
        /// </summary>
        private bool Equals(WorkingTime other)
        {
            return StartDay == other.StartDay && StartTime == other.StartTime && EndDay == other.EndDay && EndTime == other.EndTime;
        }

        public static bool operator ==(WorkingTime obj1, WorkingTime obj2)
        {
            // The reference check also covers both sides being null, which then count as equal.
            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (ReferenceEquals(obj1, null))
            {
                return false;
            }

            if (obj2 is null)
            {
                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(WorkingTime obj1, WorkingTime obj2)
        {
            return !(obj1 == obj2);
        }

        public override bool Equals(object obj)
        {
            return obj is WorkingTime other && Equals(other);
        }

        /// <summary>
        /// Uses only the schedule fields, like Equals, so equal schedules from different rows
        /// hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor wrap on overflow instead of throwing in a
            // checked build.
            unchecked
            {
                var hashCode = StartDay.GetHashCode();
                hashCode = (hashCode * 397) ^ StartTime.GetHashCode();
                hashCode = (hashCode * 397) ^ EndDay.GetHashCode();
                hashCode = (hashCode * 397) ^ EndTime.GetHashCode();
                return hashCode;
            }
        }


        #endregion


        public override string ToString()
        {
            // The defaults print as Monday-00:00:00-Saturday-00:00:00.
            return $"{StartDay}-{StartTime}-{EndDay}-{EndTime}";
        }

    }
}
