using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Reads one parameter across several combined or compared sessions at once; every result is
    /// keyed by composite session key, one entry per underlying session.
    /// </summary>
    public interface ICompositeContainerParameterDataAccess : IDisposable
    {
        #region Events

        /// <summary>
        /// Raised when previously read data should no longer be relied on and needs reading again.
        /// </summary>
        event EventHandler Invalidated;
        event EventHandler UnderlyingDataSourceChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets if this DataAccess is initialized
        /// </summary>
        bool IsInitialized { get; set; }

        /// <summary>
        /// Gets the underlying data access sessions.
        /// </summary>
        /// <value>The sessions.</value>
        IReadOnlyDictionary<CompositeSessionKey, ICompositeParameterDataAccess> UnderlyingPdas { get; }

        string ParameterIdentifier { get; }

        /// <summary>
        /// Returns the sample time of one part of the parameter.
        /// </summary>
        /// <value>The sample time.</value>
        long SampleTime { get; set; }

        /// <summary>
        /// When set, results include a difference session alongside the compared sessions.
        /// </summary>
        bool IsDifferencePda { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the background data from the underlying PDAs.
        /// </summary>
        /// <param name="numberOfSamples">number of samples</param>
        /// <param name="data">Data output structure. Key is the session index</param>
        /// <param name="status">Status output array. Key is the session index</param>
        void GetNextData(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> data,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status);

        /// <summary>
        /// Overload that also chooses the sample mode and whether values between samples are
        /// interpolated.
        /// </summary>
        void GetNextData(int numberOfSamples, SampleModeType sampleMode, bool interpolate,
            ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);

        /// <summary>
        /// Gets the background data and status for the underlying PDAs.
        /// </summary>
        /// <param name="numberOfSamples">number of samples</param>
        /// <param name="interpolate">indicates if interpolation is required</param>
        /// <param name="minimumValues">Minimum data output structure. Key is the session index</param>
        /// <param name="maximumValues">Maximum data output structure. Key is the session index</param>
        /// <param name="status">Status output array. Key is the session index</param>
        /// <remarks>Key = 0: CompositeSession, -1: Difference session</remarks>
        void GetNextData(int numberOfSamples, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> minimumValues, ref Dictionary<CompositeSessionKey, double[]> maximumValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);

        /// <summary>
        /// Returns the minimum and maximum of each sample span per session, without the
        /// interpolation choice.
        /// </summary>
        void GetNextData(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> minimumValues, ref Dictionary<CompositeSessionKey, double[]> maximumValues,
            ref Dictionary<CompositeSessionKey, DataStatusType[]> status);
        /// <summary>
        /// Returns minimum, maximum and mean together per session in one structure.
        /// </summary>
        void GetNextData(int numberOfSamples, bool interpolate, ref Dictionary<CompositeSessionKey, MinimumMaximumMeanDouble[]> minimumMaximumMeanValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);

        
        /// <summary>
        /// Gets the background data and status for the underlying PDAs.
        /// </summary>
        /// <param name="sampleTimestamps">time stamps of samples to get are passed down</param>
        /// <param name="data">Data output structure. Key is the session index</param>
        /// <param name="status">Status output array. Key is the session index</param>
        void GetNextData(long[] sampleTimestamps, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);

        /// <summary>
        /// Reads at the given timestamps with an explicit sample mode and interpolation choice; the
        /// same timestamps apply to every session.
        /// </summary>
        void GetNextData(long[] sampleTimestamps, SampleModeType sampleMode, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);
        /// <summary>
        /// Takes separate timestamps for each session, so sessions with differing time bases can
        /// each be read at their own times.
        /// </summary>
        void GetNextData(Dictionary<CompositeSessionKey, long[]> sampleTimestamps, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);

        void GetNextData(Dictionary<CompositeSessionKey, long[]> sampleTimestamps,SampleModeType sampleMode, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);

        /// <summary>
        /// Gets the background data and status for the underlying PDAs.
        /// </summary>
        /// <param name="timestamps">time stamps of samples requested. Each index represents a session key in session map</param>
        /// <param name="interpolate">indicates if interpolation is required</param>
        /// <param name="minimumValues">Minimum data output structure. Key is the session index</param>
        /// <param name="maximumValues">Maximum data output structure. Key is the session index</param>
        /// <param name="status">Status output array. Key is the session index</param>
        void GetNextData(long[] timestamps, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> minimumValues,
            ref Dictionary<CompositeSessionKey, double[]> maximumValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);
        
        /// <summary>
        /// Per-session timestamps variant returning minimum and maximum values.
        /// </summary>
        void GetNextData(Dictionary<CompositeSessionKey, long[]> timestamps, bool interpolate, ref Dictionary<CompositeSessionKey, double[]> minimumValues,
            ref Dictionary<CompositeSessionKey, double[]> maximumValues, ref Dictionary<CompositeSessionKey, DataStatusType[]> status);
        
        /// <summary>
        /// Gets the next data sample
        /// </summary>
        /// <param name="numberOfSamples">The number of data samples.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status.</param>
        /// <param name="time">The time.</param>
        int[] GetNextSamples(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time);

        /// <summary>
        /// Gets the previous sample from all the underlying PDAs at the current time.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="status">The status.</param>
        /// <param name="time">The time.</param>
        int[] GetPreviousSamples(int numberOfSamples, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time);
        
        /// <summary>
        /// Gets the samples per second.
        /// </summary>
        /// <param name="maximumNumberOfSamples">The maximum number of samples.</param>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="endTimeStamp">The end time stamp.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status.</param>
        /// <param name="time">The time.</param>
        int[] GetSamples(int maximumNumberOfSamples, long startTimeStamp, long endTimeStamp, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time);

        /// <summary>
        /// The inner dictionary counts samples per underlying session key; a null count means no
        /// count is available for that session.
        /// </summary>
        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCount(long startTimeStamp, long endTimeStamp);

        /// <summary>
        /// Moves the read position of all sessions to the given time.
        /// </summary>
        void GoTo(long time);

        /// <summary>
        /// Moves the read position by a position value rather than a timestamp.
        /// </summary>
        void GoTo(double position);

        void SetMapper(string mapper);

        /// <summary>
        /// Set the sample increment in all underlying CPs' PDAs.
        /// </summary>
        /// <param name="increment"></param>
        void SetSampleIncrement(long increment);
        
        /// <summary>
        /// Set the sample increment in all underlying CPs' PDAs.
        /// </summary>
        /// <param name="increment"></param>
        void SetSampleIncrement(double increment);
        #endregion

        #region New Added Code

        /// <summary>
        /// Gets the samples from the underlying PDAs up to and including the specified end time
        /// </summary>
        int[] GetPreviousSamples(long endTime, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time);

        /// <summary>
        /// Reads forward from the current position up to the given end time; returns the number of
        /// samples read per session.
        /// </summary>
        int[] GetNextSamples(long endTime, ref Dictionary<CompositeSessionKey, double[]> data, ref Dictionary<CompositeSessionKey, DataStatusType[]> status, ref Dictionary<CompositeSessionKey, long[]> time);

        /// <summary>
        /// Same shape as GetSamplesCount but gives an estimate rather than an exact count.
        /// </summary>
        Dictionary<CompositeSessionKey, Dictionary<SessionKey, long?>> GetSamplesCountEstimate(long startTimeStamp, long endTimeStamp);

        Dictionary<CompositeSessionKey, CompositeStatistics> GetDataStatistics(long startTimeStamp, long duration,
            bool weightStatistics, StatisticOption statisticOption, bool isEos = false);
        #endregion

        #region Issue_518

        /// <summary>
        /// Results come back as ParameterValues per session instead of filled ref dictionaries;
        /// timestamps can be reported relative when requested.
        /// </summary>
        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(long endTime, bool useRelativeTimes = false);
        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(long endTime);

        /// <summary>
        /// Reads the given number of samples backwards from the current position.
        /// </summary>
        Dictionary<CompositeSessionKey, ParameterValues> GetPreviousSamples(int sampleCount);
        Dictionary<CompositeSessionKey, ParameterValues> GetNextSamples(int numberOfSamples);

        Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] sampleTimestamps,
            SampleModeType sampleMode, bool interpolate);
        Dictionary<CompositeSessionKey, ParameterValues> GetNextData(long[] timestamps, bool interpolate);
        #endregion
    }
}
