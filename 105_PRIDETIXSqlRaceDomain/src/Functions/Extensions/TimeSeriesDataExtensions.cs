/*
 * Slices parameter time series into function inputs and finds boundary timestamps across several
 * series. ConvertToFunctionInput picks a window of rows limited by the sample count and by the
 * execution start or end, depending on step direction. The Find methods return earliest, latest or
 * common timestamps across a list of series. They return -1 when the list is empty or when any
 * series has no usable data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Extensions
{
    internal static class TimeSeriesDataExtensions
    {
        public static IFunctionInput ConvertToFunctionInput(this ITimeSeriesData timeSeriesData, 
            int maximumNumberOfTimestamps, 
            Infrastructure.Enumerators.StepDirection stepDirection,
            long executionStartTime,
            long executionEndTime)
        {
            // A series with no rows produces a function input with empty arrays.
            var timeStamps = Array.Empty<long>();
            var values = Array.Empty<double>();
            var statuses = Array.Empty<SELNEVO.Core.DataStatusType>();

            int totalRows = timeSeriesData.Timestamps.Length;

            if (totalRows > 0)
            {
                // When every row fits and the data already lies on the correct side of the bound
                // for the direction, the source arrays are passed on as they are, with no copy.
                if((totalRows <= maximumNumberOfTimestamps &&
                       stepDirection == Infrastructure.Enumerators.StepDirection.Forward &&
                       timeSeriesData.Timestamps.First() >= executionStartTime) ||
                   (totalRows <= maximumNumberOfTimestamps &&
                    stepDirection == Infrastructure.Enumerators.StepDirection.Reverse &&
                    timeSeriesData.Timestamps.Last() < executionEndTime))
                {
                    timeStamps = timeSeriesData.Timestamps;
                    values = timeSeriesData.Values;
                    statuses = timeSeriesData.Statuses;
                }
                else
                {
                    int numberOfRows;
                    int startRow = 0;

                    //When counting in reverse, order the data starting at the end and counting up
                    if (stepDirection == Infrastructure.Enumerators.StepDirection.Reverse)
                    {
                        // Finds the last row at or before the execution end and keeps up to the
                        // maximum count of rows ending there. For timestamps 10, 20, 30, 40, 50
                        // with end 35 and maximum 2, finalIndex is 2, numberOfRows is 2 and
                        // startRow is 1, giving rows 20 and 30. If no row is at or before the end,
                        // finalIndex is -1, so zero rows are taken. The start time is not applied
                        // in this direction.
                        var finalIndex = totalRows - 1;

                        for (; finalIndex >= 0; finalIndex--)
                        {
                            if (timeSeriesData.Timestamps[finalIndex] <= executionEndTime)
                            {
                                break;
                            }
                        }

                        numberOfRows = Math.Min(finalIndex + 1, maximumNumberOfTimestamps);
                        startRow = Math.Max(0, finalIndex - numberOfRows + 1);
                    }
                    //When counting forward, order the data starting at the start and counting down
                    else
                    {
                        //Rows start at the index of the first timeStamp not less than the executionStartTime
                        GetFirstTimestampGreaterThanStartTime(executionStartTime, totalRows, timeSeriesData,out int firstTimeStampIndex);

                        // For the same timestamps with start 25 and maximum 2, the first index is
                        // 2, giving rows 30 and 40. When no timestamp reaches the start, the index
                        // equals totalRows and zero rows are taken. The end time is not applied in
                        // this direction.
                        numberOfRows = Math.Min(totalRows-firstTimeStampIndex, maximumNumberOfTimestamps);
                        startRow = firstTimeStampIndex;

                    }

                    // All three arrays are copied over the same row range, so timestamps, values
                    // and statuses stay aligned.
                    timeStamps = new long[numberOfRows];
                    Array.Copy(timeSeriesData.Timestamps, startRow, timeStamps, 0, numberOfRows);

                    values = new double[numberOfRows];
                    Array.Copy(timeSeriesData.Values, startRow, values, 0, numberOfRows);

                    statuses = new SELNEVO.Core.DataStatusType[numberOfRows];
                    Array.Copy(timeSeriesData.Statuses, startRow, statuses, 0, numberOfRows);
                }

            }

            // The input has a single value column, mapped from the parameter identifier to column
            // index 0.
            return new FunctionInput(timeStamps, new[] { values }, statuses, new Dictionary<string, int> { { timeSeriesData.ParameterIdentifier, 0 } });

        }
        /// <summary>
        /// With the default sample count, it returns the earliest first timestamp over all series.
        /// With any explicit count, it returns the latest first timestamp, the point from which
        /// every series has data.
        /// </summary>
        public static long FindInitialTimestamp(this IReadOnlyList<ITimeSeriesData> timeSeriesDataSets, int sampleCount = int.MaxValue,long executionStartTime = long.MinValue )
        {
            return sampleCount == int.MaxValue
                ? FindMinimumTimestamp(timeSeriesDataSets, executionStartTime)
                : FindMaximumInitialTimestamp(timeSeriesDataSets, executionStartTime);
        }

        /// <summary>
        /// Returns -1 for an empty list, or as soon as any series is empty or ends before the start
        /// time. Otherwise it returns the minimum, over all series, of each series' first timestamp
        /// at or after the start. For series 5, 15, 25 and 12, 30 with start 10, the first
        /// timestamps are 15 and 12, giving 12.
        /// </summary>
        public static long FindMinimumTimestamp(this IReadOnlyList<ITimeSeriesData> timeSeriesData, long executionStartTime = long.MinValue)
        {
            var timestamp = timeSeriesData.Count > 0 ? long.MaxValue : -1;
            foreach (var timeSeriesDataItem in timeSeriesData)
            {
                var timestampsLength = timeSeriesDataItem.Timestamps.Length;
                if (timestampsLength == 0 || timeSeriesDataItem.Timestamps[timestampsLength -1] < executionStartTime)
                {
                    return -1;
                }
                long firstTimestampGreaterThanStartTime = GetFirstTimestampGreaterThanStartTime(executionStartTime, timestampsLength, timeSeriesDataItem, out int timestampsIndex);
                timestamp = Math.Min(timestamp, firstTimestampGreaterThanStartTime);

            }
            return timestamp;
        }

        /// <summary>
        /// Scans linearly for the first timestamp at or after the start, returning it with its
        /// index. If none is found, the index equals the length and the value is the last timestamp
        /// read, or long.MaxValue for an empty series. Callers that check the series' last
        /// timestamp first always get a real match.
        /// </summary>
        private static long GetFirstTimestampGreaterThanStartTime(long executionStartTime, int timestampsLength, ITimeSeriesData timeSeriesDataItem, out int timestampIndex)
        {
            var currentTimestamp = long.MaxValue;
            timestampIndex = 0;
            while (timestampIndex  < timestampsLength)
            {
                currentTimestamp = timeSeriesDataItem.Timestamps[timestampIndex];
                if (currentTimestamp >= executionStartTime)
                    break;
                timestampIndex++;
            }

            return currentTimestamp;
        }

        /// <summary>
        /// Applies the same -1 rules as FindMinimumTimestamp but takes the maximum. For series 5,
        /// 15, 25 and 12, 30 with start 10, this gives 15.
        /// </summary>
        public static long FindMaximumInitialTimestamp(this IReadOnlyList<ITimeSeriesData> timeSeriesData, long executionStartTime = long.MinValue)
        {
            var timestamp = timeSeriesData.Count > 0 ? long.MinValue : -1;
            for (int i = 0; i < timeSeriesData.Count; i++)
            {
                ITimeSeriesData timeSeriesDataItem = timeSeriesData[i];

                var timestampsLength = timeSeriesDataItem.Timestamps.Length;
                if (timestampsLength == 0 || timeSeriesDataItem.Timestamps[timestampsLength - 1] < executionStartTime)
                {
                    return -1;
                }

                
                timestamp = Math.Max(timestamp, GetFirstTimestampGreaterThanStartTime(executionStartTime, timestampsLength, timeSeriesDataItem, out int timestampIndex));
            }
            return timestamp;
        }

        /// <summary>
        /// Returns -1 for an empty list, or when any series is empty or starts after the end time.
        /// Otherwise it takes each series' last timestamp at or before the end, and the maximum of
        /// those. For series 5, 15, 25 and 12, 30 with end 20, those are 15 and 12, giving 15.
        /// </summary>
        public static long FindMaximumTimestamp(this IReadOnlyList<ITimeSeriesData> timeSeriesData, long executionEndTime = long.MaxValue)
        {
            var timestamp = timeSeriesData.Count > 0 ? long.MinValue : -1;

            for (int i = 0; i < timeSeriesData.Count; i++)
            {
                var timeSeriesDataItem = timeSeriesData[i];
                var timestampsLength = timeSeriesDataItem.Timestamps.Length;
                if (timestampsLength == 0 || timeSeriesDataItem.Timestamps[0] > executionEndTime)
                {
                    return -1;
                }

                long currentTimestamp = long.MaxValue;

                // The check above guarantees the first timestamp is at or before the end, so this
                // backward scan always stops on a real match.
                for (int timestampIndex = timestampsLength - 1; timestampIndex >= 0; timestampIndex--)
                {
                   currentTimestamp = timeSeriesDataItem.Timestamps[timestampIndex];
                   if (currentTimestamp <= executionEndTime)
                    {
                        break;
                    }
                }

                timestamp = Math.Max(timestamp, currentTimestamp);

            }

            return timestamp;
        }

        /// <summary>
        /// Retrieve the highest timestamp that exists in all parameters
        /// </summary>
        public static long FindLowestMaximumTimestamp(this IReadOnlyList<ITimeSeriesData> timeSeriesData)
        {
            // Takes the minimum of each series' last timestamp, and returns -1 for an empty list
            // or any empty series. For series ending at 25 and 30, the result is 25.
            var timestamp = timeSeriesData.Count > 0 ? long.MaxValue : -1;

            for (int i = 0; i < timeSeriesData.Count; i++)
            {
                var timeSeriesDataItem = timeSeriesData[i];
                var timestampsLength = timeSeriesDataItem.Timestamps.Length;
                if (timestampsLength == 0)
                {
                    return -1;
                }

                long currentTimestamp = timeSeriesDataItem.Timestamps[timestampsLength - 1];
                timestamp = Math.Min(timestamp, currentTimestamp);
            }

            return timestamp;
        }

        /// <summary>
        /// Take nanosecond time value and convert to a time of day string
        /// Expects the incoming nanoseconds value to exclude the date reference included in .NET Ticks.  
        /// ie: SQLRace nanoseconds (465490108212633468) will come in as (66890108212633468)
        /// </summary>
        public static string ToTimeString(this long nanoseconds)
        {
            // Negative values are returned as their plain number.
            if (nanoseconds < 0)
            {
                return nanoseconds.ToString();
            }

            // Dividing by 100 turns nanoseconds into 100-nanosecond DateTime ticks, and only the
            // time of day is formatted. For example, 3,600,000,000,000 gives 36,000,000,000 ticks,
            // which formats as 01:00:00.000. Values of a day or more wrap around in the output.
            return new DateTime(nanoseconds / 100).ToString("HH:mm:ss.fff");
        }
    }
}
