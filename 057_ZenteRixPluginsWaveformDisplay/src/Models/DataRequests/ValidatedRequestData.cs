using System;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    /// <summary>
    /// The range a data request covers, as the timebase validator worked it out: the set, time or
    /// generic x-axis mode, the extended start and end, the sample interval and count and the x-axis
    /// start value. Two instances are equal when they ask for the same data, so a parameter set whose
    /// last request holds equal data is not asked again.
    /// </summary>
    internal sealed class ValidatedRequestData : IEquatable<ValidatedRequestData>
    {
        public ValidatedRequestData(bool isValidated)
        {
            IsValidated = isValidated;
        }

        /// <summary>
        /// True for the validator's own data; a request's copy starts unvalidated until it takes one.
        /// </summary>
        public bool IsValidated { get; private set; }

        public CompositeSessionContainerKey CompositeSessionContainerKey { get; private set; }

        public bool InTimeMode { get; private set; }

        public bool IsLiveSession { get; private set; }

        public long StartTime { get; private set; }

        public long EndTime { get; private set; }

        public double SampleInterval { get; private set; }

        public int SampleCount { get; private set; }

        public long XAxisStartNanoValue { get; private set; }

        public void Update(CompositeSessionContainerKey compositeSessionContainerKey, bool inTimeMode, bool isLiveSession, long startTime, long endTime, double sampleInterval, int sampleCount, long xAxisStartNanoValue)
        {
            CompositeSessionContainerKey = compositeSessionContainerKey;
            InTimeMode = inTimeMode;
            IsLiveSession = isLiveSession;
            StartTime = startTime;
            EndTime = endTime;
            SampleInterval = sampleInterval;
            SampleCount = sampleCount;
            XAxisStartNanoValue = xAxisStartNanoValue;
        }

        public void Update(ValidatedRequestData other)
        {
            Update(other.CompositeSessionContainerKey, other.InTimeMode, other.IsLiveSession, other.StartTime, other.EndTime, other.SampleInterval, other.SampleCount, other.XAxisStartNanoValue);
            IsValidated = other.IsValidated;
        }

        public ValidatedRequestData Clone()
        {
            var clone = new ValidatedRequestData(IsValidated);
            clone.Update(this);
            return clone;
        }

        public bool Equals(ValidatedRequestData other)
        {
            return other is not null &&
                   IsValidated == other.IsValidated &&
                   CompositeSessionContainerKey.Equals(other.CompositeSessionContainerKey) &&
                   InTimeMode == other.InTimeMode &&
                   IsLiveSession == other.IsLiveSession &&
                   StartTime == other.StartTime &&
                   EndTime == other.EndTime &&
                   SampleInterval.Equals(other.SampleInterval) &&
                   SampleCount == other.SampleCount &&
                   XAxisStartNanoValue == other.XAxisStartNanoValue;
        }

        public override bool Equals(object obj) => Equals(obj as ValidatedRequestData);

        public override int GetHashCode() => HashCode.Combine(CompositeSessionContainerKey, InTimeMode, StartTime, EndTime, SampleInterval, SampleCount, XAxisStartNanoValue);

        public static bool operator ==(ValidatedRequestData left, ValidatedRequestData right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(ValidatedRequestData left, ValidatedRequestData right) => !(left == right);
    }
}
