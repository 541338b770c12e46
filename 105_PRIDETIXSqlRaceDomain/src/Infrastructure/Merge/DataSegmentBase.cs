/*
 * Defines the shared base for merge data segments. Each segment tracks a start and end timestamp
 * and takes samples from parameter data in a step direction. It can take all samples, only those
 * after the last merged timestamp, or a missing-sample entry. It then turns what it holds into a
 * channel data block, and a static helper turns raw values into converted values.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Merge
{
    internal abstract class DataSegmentBase
    {
        public const int TimestampLength = 8;
        public long StartTimeStamp { get; protected set; }
        public long EndTimeStamp { get; protected set; }
        public abstract bool ContainsData { get; }

        public abstract void AddSamples(IParameterData parameterData, StepDirection stepDirection);
        public abstract void AddSamplesAfter(IParameterData parameterData, StepDirection stepDirection, long lastMergedTimestamp);
        public abstract void AddMissingSample(IParameterData parameterData);
        public abstract ChannelDataBlock CreateChannelDataBlock();

        public static double CalculateValue(double rawValue, ConversionBase conversion, double parameterOffset)
        {
            // Infinite and NaN raw values skip conversion and come back unchanged. For example,
            // raw 2.0 with a conversion yielding 4.0 and offset 0.5 returns 4.5.
            if (!double.IsInfinity(rawValue) && !double.IsNaN(rawValue))
            {
                rawValue = conversion.Calculate(rawValue) + parameterOffset;
            }
            
            return rawValue;
        }
    }
}
