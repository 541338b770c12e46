/*
 * Read-only record of one reported error: when it happened, its source, its message, a category
 * and an id. The short constructor sets the category to Other and leaves the id at its default
 * value, so only the full constructor carries an id.
 */
namespace PRIDETIX.SqlRace.Common.Events
{
    using System;

    internal class ErrorReportingEventDetails
    {
        private readonly DateTime timestamp;
        private readonly string sourceOfError;
        private readonly string message;
        private readonly ErrorType type;
        private readonly Guid id;

        public ErrorReportingEventDetails(DateTime timestamp, string sourceOfError, string message, ErrorType type, Guid id)
        {
            this.timestamp = timestamp;
            this.sourceOfError = sourceOfError;
            this.message = message;
            this.type = type;
            this.id = id;
        }

        public ErrorReportingEventDetails(DateTime timestamp, string sourceOfError, string message)
        {
            this.timestamp = timestamp;
            this.sourceOfError = sourceOfError;
            this.message = message;
            type = ErrorType.Other;
        }

        public DateTime Timestamp => timestamp;

        public string SourceOfError => sourceOfError;

        public string Message => message;

        public ErrorType Type => type;

        public Guid Id => id;

        /// <summary>
        /// Other is also the category used when none is supplied.
        /// </summary>
        public enum ErrorType
        {
            Configuration,
            Other
        }
    }
}
