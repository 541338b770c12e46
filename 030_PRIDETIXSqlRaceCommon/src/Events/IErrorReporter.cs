/*
 * Contract for raising error notifications, optionally with an error type, and for changing the
 * reported source; T must derive from ErrorReportingEvent and have a parameterless constructor.
 */
namespace PRIDETIX.SqlRace.Common.Events
{
	internal interface IErrorReporter<T> where T : ErrorReportingEvent, new()
    {
        void NotifyError(string message);
        void NotifyError(string message, ErrorReportingEventDetails.ErrorType type);

        void UpdateErrorSource(string errorSource);
    }
}
