/*
 * Adapts parameter reads to callers that supply preallocated arrays by ref. Each method makes a
 * DataStatusType buffer as long as the caller's status array. It hands the caller's value arrays
 * and that buffer to the library through a ParameterValuesTemplate to be filled. Afterwards it
 * replaces status with a byte array built by ConvertDataStatusToByte. GetSamples instead receives
 * arrays from the library and copies them into the caller's arrays.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Matlab
{
    public static class ParameterDataAccess
    {
        /// <summary>
        /// Reads forward from the current position and returns the sample count the library
        /// reports, which callers can use to know how many array slots hold data.
        /// </summary>
        public static int GetNextSamples(ParameterDataAccessBase parameterDataAccess, int numberOfSamples, ref double[] data, ref byte[] status, ref long[] time)
        {
            // Only the length of the incoming status array is used; its contents are ignored.
            var tmpStatus = new DataStatusType[status.Length];

            var values = parameterDataAccess.GetNextSamples(numberOfSamples, StepDirection.Forwards, new ParameterValuesTemplate
            {
                Data = data,
                DataStatus = tmpStatus,
                Timestamp = time
            });

            // The ref parameter is reassigned to a new array, so the caller's original status
            // array is left unchanged.
            status = ConvertDataStatusToByte(tmpStatus);

            return values.SampleCount;
        }

        /// <summary>
        /// Reads all samples without interpolation and fetches no timestamps.
        /// </summary>
        public static void GetNextData(ParameterDataAccessBase parameterDataAccess, int numberOfSamples, ref double[] data, ref byte[] status)
        {
            var tmpStatus = new DataStatusType[status.Length];

            parameterDataAccess.GetNextData(numberOfSamples, SampleModeType.All, false, new ParameterValuesTemplate
            {
                Data = data,
                DataStatus = tmpStatus,
            });

            status = ConvertDataStatusToByte(tmpStatus);
        }

        public static void GetNextData(ParameterDataAccessBase parameterDataAccess, int numberOfSamples, SampleModeType sampleMode, bool interpolate, ref double[] data, ref byte[] status)
        {
            var tmpStatus = new DataStatusType[status.Length];

            parameterDataAccess.GetNextData(numberOfSamples, sampleMode, interpolate, new ParameterValuesTemplate
            {
                Data = data,
                DataStatus = tmpStatus,
            });

            status = ConvertDataStatusToByte(tmpStatus);
        }

        /// <summary>
        /// Despite the name, this reads at the given timestamps through GetData rather than
        /// stepping forward.
        /// </summary>
        public static void GetNextData(ParameterDataAccessBase parameterDataAccess, long[] sampleTimestamps, ref double[] data, ref byte[] status)
        {
            var tmpStatus = new DataStatusType[status.Length];

            parameterDataAccess.GetData(sampleTimestamps, SampleModeType.All, false, new ParameterValuesTemplate
            {
                Data = data,
                DataStatus= tmpStatus,
            });

            status = ConvertDataStatusToByte(tmpStatus);
        }

        public static void GetNextData(ParameterDataAccessBase parameterDataAccess, long[] sampleTimestamps, SampleModeType sampleMode, bool interpolate, ref double[] data, ref byte[] status)
        {
            var tmpStatus = new DataStatusType[status.Length];

            parameterDataAccess.GetData(sampleTimestamps, sampleMode, interpolate, new ParameterValuesTemplate
            {
                Data = data,
                DataStatus = tmpStatus,
            });

            status = ConvertDataStatusToByte(tmpStatus);
        }

        /// <summary>
        /// MinMax mode fills separate minimum and maximum arrays instead of a single data array.
        /// </summary>
        public static void GetNextData(ParameterDataAccessBase parameterDataAccess, int numberOfSamples, ref double[] minimumValues, ref double[] maximumValues, ref byte[] status)
        {
            var tmpStatus = new DataStatusType[status.Length];

            parameterDataAccess.GetNextData(numberOfSamples, SampleModeType.MinMax, false, new ParameterValuesTemplate
            {
                DataMin = minimumValues,
                DataMax = maximumValues,
                DataStatus= tmpStatus,
            });

            status = ConvertDataStatusToByte(tmpStatus);
        }

        public static void GetNextData(ParameterDataAccessBase parameterDataAccess, int numberOfSamples, bool interpolate, ref double[] minimumValues, ref double[] maximumValues, ref byte[] status)
        {
            var tmpStatus = new DataStatusType[status.Length];

            parameterDataAccess.GetNextData(numberOfSamples, SampleModeType.MinMax, interpolate, new ParameterValuesTemplate
            {
                DataMin = minimumValues,
                DataMax = maximumValues,
                DataStatus = tmpStatus,
            });

            status = ConvertDataStatusToByte(tmpStatus);
        }

        public static int GetSamples(ParameterDataAccessBase parameterDataAccess, int maximumNumberOfSamples, long startTimeStamp, long endTimeStamp, ref double[] data, ref byte[] status, ref long[] time)
        {
            var tmpStatus = new DataStatusType[status.Length];

            // The library returns its own arrays here, so the results must be copied into the
            // caller's arrays.
            var values = parameterDataAccess.GetSamplesBetween(startTimeStamp, endTimeStamp, maximumNumberOfSamples);

            // Each copy stops at the shorter of the two arrays. Surplus returned samples are
            // dropped, and caller slots past the returned count keep their old values.
            Array.Copy(values.Data, data, Math.Min(values.Data.Length, data.Length));
            // Status slots not reached by this copy stay at the enum's default before conversion.
            Array.Copy(values.DataStatus, tmpStatus, Math.Min(values.DataStatus.Length, tmpStatus.Length));
            Array.Copy(values.Timestamp, time, Math.Min(values.Timestamp.Length, time.Length));

            status = ConvertDataStatusToByte(tmpStatus);

            return values.SampleCount;
        }

        public static int GetPreviousSamples(ParameterDataAccessBase parameterDataAccess, int numberOfSamples, ref double[] data, ref byte[] status, ref long[] time)
        {
            var tmpStatus = new DataStatusType[status.Length];

            // Backward reading reuses GetNextSamples with StepDirection.Backwards.
            var values = parameterDataAccess.GetNextSamples(numberOfSamples, StepDirection.Backwards, new ParameterValuesTemplate
            {
                Data = data,
                DataStatus = tmpStatus,
                Timestamp = time
            });

            status = ConvertDataStatusToByte(tmpStatus);

            return values.SampleCount;
        }

        /// <summary>
        /// Turns each status into a bit mask: Manual 1, Scaled 2, Interpolated 4, Filled 8, BadData
        /// 16, NaN 32. Because it tests with HasFlag, the byte bits do not depend on the enum's own
        /// numeric values. For example, Interpolated plus BadData gives 4 + 16 = 20. The largest
        /// sum is 63, which fits in a byte.
        /// </summary>
        private static byte[] ConvertDataStatusToByte(IList<DataStatusType> staus)
        {            
            var size = staus.Count;
            byte[] statusByte = new byte[size];

            for (int i = 0; i < size; i++)
            {
                var status = staus[i];
                byte value = 0;

                if (status.HasFlag(DataStatusType.Normal))
                {
                    // Normal contributes no bit, so a status that is only Normal yields 0.
                    value = (byte)value;
                }

                if (status.HasFlag(DataStatusType.Manual))
                {
                    value += 1;
                }

                if (status.HasFlag(DataStatusType.Scaled))
                {
                    value += 2;
                }

                if (status.HasFlag(DataStatusType.Interpolated))
                {
                    value += 4;
                }

                if (status.HasFlag(DataStatusType.Filled))
                {
                    value += 8;
                }

                if (status.HasFlag(DataStatusType.BadData))
                {
                    value += 16;
                }

                if (status.HasFlag(DataStatusType.NaN))
                {
                    value += 32;
                }

                statusByte[i] = value;
            }
            
            return statusByte;
        }
    }
}
