using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// A statistic of a parameter over the lap that holds the timestamp; where no lap holds it the
    /// value is NaN.
    /// </summary>
    internal abstract class LapStatisticsProcessor
        : IContextAwareProcessor, IProcessor
    {
        protected ParameterDataAccessBase ParameterDataAccess;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId, long timestamp)
        {
            // This overload uses weighted statistics.
            return Execute(executionContext, parameterId, true, timestamp);
        }

        public double Execute(IExecutionContext executionContext, string parameterId, bool weightStatistics, long timestamp)
        {
            // The data access is created for the first parameter id only; later calls reuse it
            // even with another id.
            if (ParameterDataAccess == null)
            {
                ParameterDataAccess = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            // This is set before GetStatistic runs, so subclasses read the timestamp of this call.
            CurrentTimestamp = timestamp;
            var session = executionContext.Session;
            var lap = session.LapCollection.FindLap(timestamp);

            // Subclasses are not called when no lap holds the timestamp.
            CurrentValue = lap == null ? double.NaN : GetStatisticsValue(GetStatistic(session, lap, weightStatistics));
            return CurrentValue;
        }

        /// <summary>
        /// The timestamp of the call being computed.
        /// </summary>
        protected long CurrentTimestamp { get; private set; }

        protected abstract StatisticOption StatisticOption { get; }

        protected abstract IParameterDataStatistics GetStatistic(ISession session, Lap lap, bool weightStatistics);

        protected abstract double GetStatisticsValue(IParameterDataStatistics parameterDataStatistics);
    }
}
