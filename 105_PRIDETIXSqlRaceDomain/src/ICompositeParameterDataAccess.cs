using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// An instance of this class provides access to a SqlRace parameter's data that orgininate from one or multiple SqlRace sessions.
    /// </summary>
    public interface ICompositeParameterDataAccess : IDisposable
    {
        #region Events

        /// <summary>
        /// Event that occurs when the data in this instance has become invalidated. This event is generally triggered when a does
        /// something that would cause the data to change.
        /// </summary>
        event EventHandler Invalidated;

        /// <summary>
        /// Event that occurs when the underlying SqlRace session that is used to provide data, has been changed.
        /// The data from the underlying session is used to provide the data in this instance.
        /// </summary>
        event EventHandler UnderlyingDataSourceChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the current data retrieval position, represented as a distance.
        /// </summary>
        double? CurrentDistance { get; }

        /// <summary>
        /// Gets the current data retrieval position, represented as a timestamp.
        /// </summary>
        long? CurrentTime { get; }

        /// <summary>
        /// Gets the key of the composite session that owns this instance.
        /// </summary>
        CompositeSessionKey Owner { get; }

        /// <summary>
        /// Gets the identifier of the parameter represented by this instance.
        /// </summary>
        string ParameterIdentifier { get; }

        /// <summary>
        /// Gets the composite session this instance belongs to.
        /// </summary>
        ICompositeSession ParentCompositeSession { get; }

        /// <summary>
        /// Gets the current data retrieval position.
        /// </summary>
        PdaCurrentPosition PdaCurrentPosition { get; }

        /// <summary>
        /// Gets or sets the sample time.
        /// </summary>
        long SampleTime { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Calculates statistics for the specified time range.
        /// </summary>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="weightStatistics">if set to true, statistics will be weighted in the returned calculations.</param>
        /// <param name="statisticOption">The statistic option.</param>
        /// <returns>Array of statistics, one per session.</returns>
        CompositeStatistics[] GetDataStatistics(long startTimeStamp, long duration, bool weightStatistics, Infrastructure.DataPipeline.StatisticOption statisticOption);

        /// <summary>
        /// Gets the end time of the sessions, corresponding to the time of the last sample that
        /// has been stored in the database and can be used.
        /// </summary>
        /// <returns>The timestamp of the last sample in each underlying session in this composite data access.</returns>
        Dictionary<SessionKey, long?> GetEndTime();

        /// <summary>
        /// Calculates the statistics for the specified lap.
        /// </summary>
        /// <param name="lap">The data to perform the calculation for.</param>
        /// <param name="weightStatistics">if set to true, statistics will be weighted in the returned calculations.</param>
        /// <param name="statisticOption">The statistic option.</param>
        /// <returns>Array of statistics, one for each session.</returns>
        CompositeStatistics[] GetLapStatistics(Lap lap, bool weightStatistics, Infrastructure.DataPipeline.StatisticOption statisticOption);

        /// <summary>
        /// Gets the measured or calculated sample frequency of all attached parameters (channels and parameters) in Hz as stored in the summary.
        /// The returned value represents the frequency with which the data of the attached parameters has been actually stored in the database
        /// and can be used. This method may fail if the summary has not been indexed with calculated sample rate information.
        /// This method should NOT be confused with the sample frequency of the actual parameters as recorded with the data source, which is normally 
        /// captured in the parameter definition.
        /// </summary>
        /// <returns>Measured or sample frequency expressed in Hz for each underlying session in this composite data access.</returns>
        Dictionary<SessionKey, long?> GetMaximumSampleRate();

        /// <summary>
        /// Retrieves consecutive data samples of the parameter represented by this instance starting at the timestamp used in the most recent
        /// invocation of any data retrieval or positioning method.
        /// The first time a data retrieval method is invoked the first sample in the underlying SqlRace session is used as a starting point.
        /// This method remembers the next timestamp where the iteration process has stopped for the next run and will resume iteration from there.
        /// If the end of the underlying SqlRace session is reached before the requested number of samples has been reached, the method will
        /// return this partial result right away.
        /// The amount of bandwith required for this method is comparatively low when using the overload that accepts a numberOfSamples parameter
        /// as opposed to the one that provides for a maximumNumberOfSamples parameter.
        /// Must invoke GoTo before this method is called.
        /// </summary>
        /// <param name="numberOfSamples">Maximum number of consecutive samples to retrieve at the specified sample rate.</param>
        /// <param name="sampleMode">The sample mode.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <param name="data">The samples.</param>
        /// <param name="status">The status flags for the samples.</param>
        void GetNextData(int numberOfSamples, SampleModeType sampleMode, bool interpolate, ref double[] data, ref DataStatusType[] status);

        /// <summary>
        /// Retrieves consecutive data samples of the parameter represented by this instance starting at the timestamp used in the most recent
        /// invocation of any data retrieval or positioning method.
        /// The first time a data retrieval method is invoked the first sample in the underlying SqlRace session is used as a starting point.
        /// This method remembers the next timestamp where the iteration process has stopped for the next run and will resume iteration from there.
        /// If the end of the underlying SqlRace session is reached before the requested number of samples has been reached, the method will
        /// return this partial result right away.
        /// The amount of bandwith required for this method is comparatively low when using the overload that accepts a numberOfSamples parameter
        /// as opposed to the one that provides for a maximumNumberOfSamples parameter.
        /// Must invoke GoTo before this method is called.
        /// </summary>
        /// <param name="numberOfSamples">Maximum number of consecutive samples to retrieve at the specified sample rate.</param>
        /// <param name="data">The samples.</param>
        /// <param name="status">The status flags for the samples.</param>
        void GetNextData(int numberOfSamples, ref double[] data, ref DataStatusType[] status);

        /// <summary>
        /// Retrieves data describing the timestamps supplied in the sampleTimestamps array.
        /// </summary>
        /// <param name="sampleTimestamps">The sample timestamps.</param>
        /// <param name="sampleMode">The sample mode.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <param name="data">The samples.</param>
        /// <param name="status">The status flags for the samples.</param>
        void GetNextData(long[] sampleTimestamps, SampleModeType sampleMode, bool interpolate, ref double[] data, ref DataStatusType[] status);

        /// <summary>
        /// Retrieves data describing the timestamps supplied in the sampleTimestamps array.
        /// </summary>
        /// <param name="sampleTimestamps">The sample timestamps.</param>
        /// <param name="data">The samples.</param>
        /// <param name="status">The status flags for the samples.</param>
        void GetNextData(long[] sampleTimestamps, ref double[] data, ref DataStatusType[] status);

        /// <summary>
        /// Gets the next aggregated data.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <param name="minimumValues">The minimum values.</param>
        /// <param name="maximumValues">The maximum values.</param>
        /// <param name="status">The status flags for the samples.</param>
        void GetNextData(int numberOfSamples, bool interpolate, ref double[] minimumValues, ref double[] maximumValues, ref DataStatusType[] status);

        /// <summary>
        /// Gets the next aggregated data.
        /// </summary>
        /// <param name="timestamps">The timestamps.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <param name="minimumValues">The minimum values.</param>
        /// <param name="maximumValues">The maximum values.</param>
        /// <param name="status">The status flags for the samples.</param>
        void GetNextData(long[] timestamps, bool interpolate, ref double[] minimumValues, ref double[] maximumValues, ref DataStatusType[] status);

        /// <summary>
        /// Gets the next aggregated data.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status flags for the samples.</param>
        void GetNextData(int numberOfSamples, bool interpolate, ref MinimumMaximumMeanDouble[] data, ref DataStatusType[] status);

        /// <summary>
        /// Gets the samples that have a timestamp larger than the time value supplied as the argument to the method
        /// that was last supplied to the GoTo method.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status flags for the samples.</param>
        /// <param name="time">The timestamps.</param>
        /// <returns>Number of samples that last the last method was called represents. </returns>
        int GetNextSamples(int numberOfSamples, ref double[] data, ref DataStatusType[] status, ref long[] time);

        /// <summary>
        /// Gets the samples that have a timestamp larger than the time value supplied as the endtime argument to the method and
        /// returns all the samples in between for the dense raw data the data won't be unpacked.
        /// </summary>
        /// <param name="endTime">The end time.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status flags for the samples.</param>
        /// <param name="timestamps">The timestamps.</param>
        /// <returns>Number of samples that last the last method was called represents. </returns>
        int GetNextSamples(long endTime, ref double[] data, ref DataStatusType[] status, ref long[] timestamps);

        /// <summary>
        /// Gets the samples that have a timestamp smaller than the time value supplied as the argument to the method
        /// that was last supplied to the GoTo method.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status flags for the samples.</param>
        /// <param name="time">The timestamps.</param>
        /// <returns>Number of samples that last the last method was called represents. </returns>
        int GetPreviousSamples(int numberOfSamples, ref double[] data, ref DataStatusType[] status, ref long[] time);

        /// <summary>
        /// Gets the samples that have a timestamp smaller than the time value supplied as the argument to the method, and
        /// returns all the samples in between for the dense raw data the data won't be unpacked.
        /// </summary>
        /// <param name="endTime">The end time.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status flags for the samples.</param>
        /// <param name="timestamps">The timestamps.</param>
        /// <returns>Number of samples that last the last method was called represents. </returns>
        int GetPreviousSamples(long endTime, ref double[] data, ref DataStatusType[] status, ref long[] timestamps);

        /// <summary>
        /// Gets the samples.
        /// </summary>
        /// <param name="maximumNumberOfSamples">The maximum number of samples.</param>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="endTimeStamp">The end time stamp.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status flags for the samples.</param>
        /// <param name="time">The timestamps.</param>
        /// <returns>Number of samples that last the last method was called represents. </returns>
        int GetSamples(int maximumNumberOfSamples, long startTimeStamp, long endTimeStamp, ref double[] data, ref DataStatusType[] status, ref long[] time);

        /// <summary>
        /// Gets the samples.
        /// </summary>
        /// <param name="maximumNumberOfSamples">The maximum number of samples.</param>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="endTimeStamp">The end time stamp.</param>
        /// <param name="data">The data.</param>
        /// <param name="status">The status flags for the samples.</param>
        /// <param name="time">The timestamps.</param>
        /// <returns>Number of samples that last the last method was called represents. </returns>
        int GetAbsoluteSamples(int maximumNumberOfSamples, long startTimeStamp, long endTimeStamp, ref double[] data, ref DataStatusType[] status, ref long[] time);

        /// <summary>
        /// Retrieves how many samples that are available for retrieval in the complete time range between the specified start and end timestamps.
        /// </summary>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="endTimeStamp">The end time stamp.</param>
        /// <returns>A dictionary of data where each value represents the count of available samples for the parameter represented by this instance in each corresponding underlying session.</returns>
        Dictionary<SessionKey, long?> GetSamplesCount(long startTimeStamp, long endTimeStamp);

        /// <summary>
        /// Retrieves an estimate of how many samples that are available for retrieval in the complete time range between the specified start and end timestamps.
        /// </summary>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="endTimeStamp">The end time stamp.</param>
        /// <returns>A dictionary of data where each value represents the count of available samples for the parameter represented by this instance in each corresponding underlying session.</returns>
        /// <remarks>This method is known to execute faster than <see cref="GetSamplesCount(long,long)"/> but may return erroneous results due to how it determines the returned number.</remarks>
        Dictionary<SessionKey, long?> GetSamplesCountEstimate(long startTimeStamp, long endTimeStamp);

        /// <summary>
        /// Gets the start time of the sessions, corresponding to the first timestamp with a sample in each.
        /// </summary>
        /// <returns>The start timestamps for the underlying session in this composite data access.</returns>
        Dictionary<SessionKey, long?> GetStartTime();

        /// <summary>
        /// Gets the full time range that all CPDAs have data for.
        /// </summary>
        /// <returns>The full time range for the underlying session in this composite data access.</returns>
        Dictionary<SessionKey, TimeRange?> GetTimeRange();

        /// <summary>
        /// Moves the current data retrieval position to a specified time stamp.
        /// This method is typically invoked when a simple linear iteration of available data is insufficient.
        /// </summary>
        /// <param name="time">The time.</param>
        void GoTo(long time);

        /// <summary>
        /// GoTo at the underlying PDAs same time offset
        /// </summary>
        /// <param name="position">The same offset to be used for all underlying sessions.</param>
        void GoTo(double position);

        /// <summary>
        /// Configures this instance with the specified mapper uri.
        /// </summary>
        /// <param name="mapperName">The mapper name, represented as a DFA application group and parameter name.</param>
        void SetMapper(string mapperName);

        /// <summary>
        /// Sets the sample increment value.
        /// </summary>
        /// <param name="increment">The sample increment.</param>
        void SetSampleIncrement(long increment);

        /// <summary>
        /// Sets the sample increment value using percentage of the total session time range.
        /// </summary>
        /// <param name="increment">Increment value in percent of the sessions' time range.</param>
        void SetSampleIncrement(double increment);

        /// <summary>
        /// Gets the maximum frequency of the parameter in each underlying session.
        /// </summary>
        /// <returns>The maximum frequency for each underlying session in this composite data access.</returns>
        Dictionary<SessionKey, double> GetMaximumFrequency();

        /// <summary>
        /// Gets the minimum frequency of the parameter in each underlying session.
        /// </summary>
        /// <returns>The minimum frequency for each underlying session in this composite data access.</returns>
        Dictionary<SessionKey, double> GetMinimumFrequency();

        /// <summary>
        /// Gets the samples from the current position up to the specified end time.
        /// </summary>
        /// <param name="endTime">The end time.</param>
        /// <returns>The retrieved samples.</returns>
        ParameterValues GetNextSamples(long endTime);

        /// <summary>
        /// Gets the samples from the current position back to the specified end time.
        /// </summary>
        /// <param name="endTime">The end time.</param>
        /// <returns>The retrieved samples.</returns>
        ParameterValues GetPreviousSamples(long endTime);

        /// <summary>
        /// Gets the next samples from the current position.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <returns>The retrieved samples.</returns>
        ParameterValues GetNextSamples(int numberOfSamples);

        /// <summary>
        /// Gets the previous samples from the current position.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <returns>The retrieved samples.</returns>
        ParameterValues GetPreviousSamples(int numberOfSamples);

        /// <summary>
        /// Gets the next aggregated data.
        /// </summary>
        /// <param name="timestamps">The timestamps.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <returns>The retrieved data.</returns>
        ParameterValues GetNextData(long[] timestamps, bool interpolate);

        /// <summary>
        /// Retrieves data describing the timestamps supplied in the sampleTimestamps array.
        /// </summary>
        /// <param name="sampleTimestamps">The sample timestamps.</param>
        /// <param name="sampleMode">The sample mode.</param>
        /// <param name="interpolate">if set to <c>true</c>, interpolate is performed on the data.</param>
        /// <returns>The retrieved data.</returns>
        ParameterValues GetNextData(long[] sampleTimestamps, SampleModeType sampleMode, bool interpolate);

        /// <summary>
        /// Retrieves data describing the timestamps supplied in the sampleTimestamps array.
        /// </summary>
        /// <param name="sampleTimestamps">The sample timestamps.</param>
        /// <returns>The retrieved data.</returns>
        ParameterValues GetNextData(long[] sampleTimestamps);

        /// <summary>
        /// Gets the samples.
        /// </summary>
        /// <param name="maximumNumberOfSamples">The maximum number of samples.</param>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="endTimeStamp">The end time stamp.</param>
        /// <returns>The retrieved samples.</returns>
        ParameterValues GetSamples(int maximumNumberOfSamples, long startTimeStamp, long endTimeStamp);

        /// <summary>
        /// Gets the samples.
        /// </summary>
        /// <param name="maximumNumberOfSamples">The maximum number of samples.</param>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <param name="endTimeStamp">The end time stamp.</param>
        /// <returns>The retrieved samples.</returns>
        ParameterValues GetAbsoluteSamples(int maximumNumberOfSamples, long startTimeStamp, long endTimeStamp);

        #endregion Methods
    }
}
