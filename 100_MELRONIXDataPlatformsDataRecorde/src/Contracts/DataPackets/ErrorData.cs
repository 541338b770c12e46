/*
 * Carries one error record: identifier, timestamp, owning app, group, name, description, and its
 * ErrorType and ErrorStatus.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    public class ErrorData
    {
        public readonly string ErrorIdentifier;
        /// <summary>
        /// A raw unsigned 64-bit timestamp stored exactly as passed, with no unit conversion.
        /// </summary>
        public readonly ulong Timestamp;
        public readonly string AppName;
        /// <summary>
        /// A single group string, unlike the group lists on the definitions.
        /// </summary>
        public readonly string Group;
        public readonly string Name;
        public readonly string Description;
        public readonly ErrorType ErrorType;
        public readonly ErrorStatus ErrorStatus;
        
        public ErrorData(string errorIdentifier, ulong timestamp, string appName, string group,
            string name, string description, ErrorType errorType, ErrorStatus errorStatus)
        {
            ErrorIdentifier = errorIdentifier;
            Timestamp = timestamp;
            AppName = appName;
            Group = group;
            Name = name;
            Description = description;
            ErrorType = errorType;
            ErrorStatus = errorStatus;
        }
    }
}
