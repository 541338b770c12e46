/*
 * Builds error reports and publishes them through an event aggregator. Each NotifyError call looks
 * up the T event, stamps a new details object with the local time and the current error source,
 * and publishes it. UpdateErrorSource changes the source used by later reports.
 */
namespace PRIDETIX.SqlRace.Common.Events
{
    using System;

    internal class ErrorReporter<T> : IErrorReporter<T> where T : ErrorReportingEvent, new()
    {
        private readonly IEventAggregator eventAggregator;
        private string errorSource;
        private readonly Guid instance;

        public ErrorReporter(string errorSource, IEventAggregator eventAggregator, Guid instance)
        {
            this.errorSource = errorSource;
            this.eventAggregator = eventAggregator;
            this.instance = instance;
        }

        public ErrorReporter(string errorSource, IEventAggregator eventAggregator)
        {
            this.errorSource = errorSource;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Uses the short details constructor, so the type is Other and the instance given at
        /// construction is not carried in the report.
        /// </summary>
        public void NotifyError(string message)
        {
            eventAggregator.GetEvent<T>().Publish(new ErrorReportingEventDetails(DateTime.Now, errorSource, message));
        }

        public void NotifyError(string message, ErrorReportingEventDetails.ErrorType type)
        {
            eventAggregator.GetEvent<T>().Publish(new ErrorReportingEventDetails(DateTime.Now, errorSource, message, type, instance));
        }

        public void UpdateErrorSource(string errorSource)
        {
            this.errorSource = errorSource;
        }
    }
}
