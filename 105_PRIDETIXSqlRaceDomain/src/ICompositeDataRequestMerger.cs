/*
 * Declares how a composite data request is answered from several underlying sessions. Every
 * overload receives the composite's session list and the underlying parameter data accesses keyed
 * by SessionKey. It also receives a callback that performs the actual read against one underlying
 * data access. Results come back either as a ParameterValues or through ref arrays that the
 * implementation may replace. Two helpers resolve a timestamp against session time ranges.
 */
using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface ICompositeDataRequestMerger
    {
        /// <summary>
        /// Timestamp-driven form: the callback gets a timestamp array and one underlying data
        /// access and returns that access's values.
        /// </summary>
        ParameterValues GetCompositeData(long[] timestamps,
            DataResultMode dataResultMode,
            IList<ICompositeSessionInfo> sessions,
            Dictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            Func<long[], ParameterDataAccessBase, ParameterValues> getData);

        /// <summary>
        /// Aggregate form driven by sample count, sample time and current position. The callback
        /// writes into an AggregateDataResponse, and the min/max/mean and status arrays are passed
        /// by ref.
        /// </summary>
        void GetCompositeData(int numberOfSamples,
            long sampleTime,
            long currentPosition,
            IList<ICompositeSessionInfo> sessions,
            Dictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            ref MinimumMaximumMeanDouble[] minimumMaximumMeanDouble,
            ref DataStatusType[] status,
            Action<int, ParameterDataAccessBase, AggregateDataResponse> getData);

        /// <summary>
        /// Timestamp-driven aggregate form that fills separate value, minimum, maximum and status
        /// arrays.
        /// </summary>
        void GetCompositeData(long[] timestamps,
            DataResultMode dataResultMode,
            IList<ICompositeSessionInfo> sessions,
            Dictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            ref double[] values,
            ref double[] minimumValues,
            ref double[] maximumValues,
            ref DataStatusType[] status,
            Action<long[], ParameterDataAccessBase, AggregateDataResponse> getData);

        /// <summary>
        /// Count-driven counterpart of the overload above, which also takes sample time and current
        /// position.
        /// </summary>
        void GetCompositeData(int numberOfSamples,
            DataResultMode dataResultMode,
            long sampleTime,
            long currentPosition,
            IList<ICompositeSessionInfo> sessions,
            Dictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            ref double[] values,
            ref double[] minimumValues,
            ref double[] maximumValues,
            ref DataStatusType[] status,
            Action<int, ParameterDataAccessBase, AggregateDataResponse> getData);

        /// <summary>
        /// Fixed-count read stepping from startTime in stepDirection; it takes read-only
        /// collections.
        /// </summary>
        ParameterValues GetCompositeSamples(int numberOfSamples,
            long startTime,
            StepDirection stepDirection,
            IEnumerable<ICompositeSessionInfo> sessions,
            IReadOnlyDictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            Func<int, ParameterDataAccessBase, ParameterValues> getSamples);

        /// <summary>
        /// Range read between startTime and endTime, capped at maximumNumberOfSamples.
        /// </summary>
        ParameterValues GetCompositeSamples(long startTime,
            long endTime,
            int maximumNumberOfSamples,
            StepDirection stepDirection,
            IEnumerable<ICompositeSessionInfo> sessions,
            IReadOnlyDictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            Func<long, int, ParameterDataAccessBase, ParameterValues> getSamples);

        /// <summary>
        /// Array-filling variant of the fixed-count read that returns an int.
        /// </summary>
        int GetCompositeSamples(int numberOfSamples,
            long startTime,
            StepDirection stepDirection,
            IList<ICompositeSessionInfo> sessions,
            Dictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            ref double[] data,
            ref DataStatusType[] status,
            ref long[] timestamps,
            Func<int, ParameterDataAccessBase, AggregateDataResponse, int> getSamples);

        /// <summary>
        /// Array-filling variant of the range read; the callback returns an AggregateDataResponse.
        /// </summary>
        int GetCompositeSamples(long startTime,
            long endTime,
            int maximumNumberOfSamples,
            StepDirection stepDirection,
            IList<ICompositeSessionInfo> sessions,
            Dictionary<SessionKey, ParameterDataAccessBase> underlyingPdas,
            ref double[] data,
            ref DataStatusType[] status,
            ref long[] timestamps,
            Func<long, int, ParameterDataAccessBase, AggregateDataResponse, AggregateDataResponse> getSamples);

        /// <summary>
        /// Picks a SessionTimerange for timestamp from sessionTimeranges, taking the list of ranges
        /// already used.
        /// </summary>
        SessionTimerange GetSessionUnderTimestampOrNext(long timestamp, IList<SessionTimerange> sessionTimeranges, IList<SessionTimerange> usedSessions);

        SessionTimerange GetSessionUnderTimestampOrPrevious(long timestamp, IList<SessionTimerange> sessionTimeranges, IList<SessionTimerange> usedSessions);
    }
}
