using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Each <see cref="Lap"/> in the session is defined by the start and end times.
    /// </summary>
    public class Lap : EntityBase, ILap, IEntityWithSessionKey
    {
        /// <summary>
        /// Null means the lap is still open. EndTime then reports the session end instead, while
        /// EndTimeUnbounded keeps exposing the null.
        /// </summary>
        private long? endTime;

        /// <summary>
        /// Not serialized, so a deserialized lap has no delegate and EndTime returns the stored
        /// value, which may be null.
        /// </summary>
        [NonSerialized] private Func<long> getSessionEndTime;

        private string lapName;

        private short lapNumber;

        /// <summary>
        /// Constructor for internal representation. Do not use.
        /// </summary>
        /// <param name="id">Lap Id from the database.</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="number">Lap number.</param>
        /// <param name="triggerSource">TriggerSource.</param>
        /// <param name="name">Lap name.</param>
        /// <param name="countForFastestLap">Identify if lap counted for fastest lap.</param>
        internal Lap(int id, long startTime, short number, byte triggerSource, string name, bool countForFastestLap) : this(startTime, number, triggerSource, name, countForFastestLap, null)
        {
            // Assigned after the chained constructor has validated the name and number.
            Id = id;
        }

        /// <summary>
        /// The constructor to use for creating laps in the <see cref="SessionBase"/>.EndTime is unset.
        /// </summary>
        /// <param name="startTime">Start time in nanoseconds relative to the beginning of the data acquisition epoch.</param>
        /// <param name="number">Lap number.</param>
        /// <param name="triggerSource">Trigger source.</param>
        /// <param name="name">Lap name.</param>
        /// <param name="countForFastestLap">Identify if lap counted for fastest lap.</param>
        /// <exception cref="ArgumentNullException">Name is either null or an empty string.</exception>
        /// <exception cref="ArgumentException">Number is negative.</exception>
        /// <exception cref="ArgumentException"><see cref="Name"/> is greater than 150 characters in length.</exception>
        public Lap(long startTime, short number, byte triggerSource, string name, bool countForFastestLap) : this(startTime, number, triggerSource, name, countForFastestLap, null)
        {
        }

        /// <summary>
        /// Copy constructor for creating instance from IProvider.ILap.
        /// </summary>
        /// <param name="lap">IProvider.ILap instance.</param>
        public Lap(ILap lap) : this(lap.StartTime, lap.Number, lap.TriggerSource, lap.Name, lap.CountForFastestLap, lap.EndTime)
        {
        }

        /// <summary>
        /// The internal constructor.
        /// </summary>
        /// <param name="startTime">Start time in nanoseconds relative to the beginning of the data acquisition epoch.</param>
        /// <param name="number">Lap number.</param>
        /// <param name="triggerSource">Trigger source.</param>
        /// <param name="name">Lap name.</param>
        /// <param name="countForFastestLap">Identify if lap counted for fastest lap.</param>
        /// <param name="endTime">End time in nanoseconds relative to the beginning of the data acquisition epoch.</param>
        /// <exception cref="ArgumentNullException">Name is either null or an empty string.</exception>
        /// <exception cref="ArgumentException">Number is negative.</exception>
        /// <exception cref="ArgumentException"><see cref="Name"/> is greater than 150 characters in length.</exception>
        internal Lap(long startTime, short number, byte triggerSource, string name, bool countForFastestLap, long? endTime)
        {
            // Empty names are rejected with ArgumentNullException as well, not only null ones.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            if (number < 0) throw new ArgumentException("Negative lap number is not allowed.");

            // The name may be at most 150 characters, the same limit the Name setter applies.
            ValidationHelper.ValidateArgumentLength(name, "name", 150);
            

            StartTime = startTime;
            Number = number;
            TriggerSource = triggerSource;
            Name = name;
            CountForFastestLap = countForFastestLap;
            this.endTime = endTime;
        }

        /// <summary>
        /// Identified if the lap counted for a fastest lap.
        /// </summary>
        public bool CountForFastestLap { get; set; }

        /// <summary>
        /// The end time in nanoseconds relative to the beginning of the data acquisition epoch. If end time is not set, its value is equal to the
        /// maximum end time of the laps within a session or to its own value, if it greater then the maximum lap end time within a session.
        /// If the end time is set, it's never modified by the session.
        /// </summary>
        public long? EndTime
        {
            get
            {
                // An open lap takes the session end, but never a value before its own start. With
                // StartTime 5000 and a session end of 3000 it returns 5000, so LapTime is 0.
                if(!endTime.HasValue && GetSessionEndTime != null)
                {
                    long sessionEndTime = GetSessionEndTime.Invoke();
                    return sessionEndTime > StartTime ? sessionEndTime : StartTime;
                }
                else
                {
                    return endTime;
                }
            }
            // Setting null reopens the lap, and the getter falls back to the session end again.
            set { endTime = value; }
        }
        
        /// <summary>
        /// The real, unbounded value of <see cref="EndTime"/>. Used in parameter export, to ensure that last lap export interval
        /// is extended till the end of the session.
        /// </summary>
        public long? EndTimeUnbounded => endTime;

        /// <summary>
        /// Delegate. Used in parameter export, to ensure that last lap export interval is extended till the end of the session.
        /// </summary>
        internal Func<long> GetSessionEndTime
        {
            get { return getSessionEndTime; }
            set { getSessionEndTime = value; }
        }

        /// <summary>
        /// Lap unique identifier. Set by the database.
        /// </summary>
        public int LapId => Id;

        /// <summary>
        /// For an completed lap session lap time is retuned, otherwise null is returned.
        /// </summary>
        /// <returns>Lap time for an completed lap session lap time is retuned, otherwise null is returned.</returns>
        public long? LapTime
        {
            get
            {
                // Uses the bounded EndTime, so an open lap with a session delegate reports time up
                // to the session end. The result is null only when there is neither an end time
                // nor a delegate. For example, start 1,000,000,000 and end 91,000,000,000 give
                // 90,000,000,000 ns.
                long? lt = EndTime;
                long ls = StartTime;
                return lt.HasValue ? lt.Value - ls : null;
            }
        }

        /// <summary>
        /// Name of the lap.
        /// </summary>
        /// <exception cref="ArgumentNullException">Name is either null or an empty string.</exception>
        /// <exception cref="ArgumentException"><see cref="Name"/> is greater than 150 characters in length.</exception>
        public string Name
        {
            get => lapName;
            set
            {
                if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
                
                ValidationHelper.ValidateArgumentLength(value, "value", 150);
                
                lapName = value;
            }
        }

        /// <summary>
        /// Lap number.
        /// </summary>
        /// <exception cref="ArgumentException">Number is negative.</exception>
        public short Number
        {
            get => lapNumber;
            set
            {
                if (value < 0) throw new ArgumentException("Negative lap number is not allowed.");

                lapNumber = value;
            }
        }

        /// <summary>
        /// The <seealso cref="SessionKey"/> associated with this Lap.
        /// </summary>
        public SessionKey SessionKey { get; set; }

        /// <summary>
        /// The start time in nanoseconds relative to the beginning of the data acquisition epoch.
        /// </summary>
        public long StartTime { get; set; }

        /// <summary>
        /// For an completed lap session time range is returned, otherwise null is returned.
        /// </summary>
        /// <returns>Time range for an completed lap session lap time is retuned, otherwise null is returned.</returns>
        public TimeRange? TimeRange
        {
            get
            {
                // EndTime is read twice here, and for an open lap each read calls the session
                // delegate.
                if (!EndTime.HasValue)
                {
                    return null;
                }

                return new TimeRange(StartTime, EndTime.Value);
            }
        }

        /// <summary>
        /// The method which defined where the <see cref="Lap"/> is created. This is following IProvider.Lap specification.
        /// </summary>
        public byte TriggerSource { get; set; }

        /// <summary>
        /// To string override.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses the raw field, so an open lap prints an empty end time and a duration of 0.0.
            // Nanoseconds are divided by 1e9, so 90,000,000,000 becomes 90.0 seconds.
            var durationSeconds = endTime != null ? (endTime.Value - StartTime) / 1000000000.0 : 0.0;
            return string.Format("Name: {0}, Number: {1}, TriggerSource: {2}, CountForFastestLap: {3}, StartTime: {4}, EndTime: {5}, Duration: {6}",
                Name,
                Number,
                TriggerSource,
                CountForFastestLap,
                StartTime,
                endTime,
                durationSeconds);
        }

        /// <summary>
        /// Used in advanced case scenarios for static lap addition
        /// </summary>
        /// <param name="lap"></param>
        /// <returns></returns>
        internal static int GenerateId(Lap lap)
        {
            // Clearing the sign bit keeps the id non-negative. Different start times can still
            // produce the same id.
            return lap.StartTime.GetHashCode() & int.MaxValue;
        }
    }
}
