/*
 * Holds reason codes as string constants, and almost every value is the exact text of its own
 * identifier, so a code seen at run time can be found here by searching for that text. Because the
 * members are const, each value is copied into every assembly that compiles against this class at
 * build time. Changing a value therefore also means rebuilding those assemblies, or they keep
 * using the old text. As compile-time constants, the values can also serve as switch case labels
 * and attribute arguments.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Automation.Api.Constants
{
    /// <summary>
    /// Only constant fields live here and there is no logic to run, so the class is excluded from
    /// code coverage figures.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class FaultReasons
    {
        /// <summary>
        /// Values are plain case-sensitive strings, so any comparison against them must use the
        /// exact text, casing included.
        /// </summary>
        public const string AlarmsCallbackExpected = "AlarmsCallbackExpected";
        public const string AlreadyRecording = "AlreadyRecording";
        public const string AlreadySubscribed = "AlreadySubscribed";
        public const string AppendAsyncFatalError = "AppendAsyncFatalError";
        /// <summary>
        /// The value repeats this very long identifier character for character; shortening one
        /// without the other breaks the rule that each value spells its name.
        /// </summary>
        public const string AppendSessionsWithAssociatesAsyncSummariesWithAssociationsDoNotMatchNumberOfVersions = "AppendSessionsWithAssociatesAsyncSummariesWithAssociationsDoNotMatchNumberOfVersions";
        public const string AppendSqlRaceSessionFatalError = "AppendSqlRaceSessionFatalError";
        public const string AppendSqlRaceSessionWithAssociatesFatalError = "AppendSqlRaceSessionWithAssociatesFatalError";
        public const string AutoFitLimitOutOfRange = "AutoFitLimitOutOfRange";
        public const string AutoRecordIsEnabled = "AutoRecordIsEnabled";
        public const string CallbackExpected = "CallbackExpected";
        public const string CompositeSessionExpected = "CompositeSessionExpected";
        public const string ConnectionStringExpected = "ConnectionStringExpected";
        /// <summary>
        /// CountIsNull is a separate code from the SampleCountEstimateLe0 value further down, and
        /// the two strings never compare equal.
        /// </summary>
        public const string CountIsNull = "CountIsNull";
        public const string DataNotAdded = "DataNotAdded";
        public const string DataNotRemoved = "DataNotRemoved";
        /// <summary>
        /// EndLapMustBeAfterTheStartLap and EndTimeMustBeAfterTheStartTime are distinct codes, one
        /// for laps and one for times.
        /// </summary>
        public const string EndLapMustBeAfterTheStartLap = "EndLapMustBeAfterTheStartLap";
        public const string EmptySessionIdentifier = "EmptySessionIdentifier";
        public const string EndTimeMustBeAfterTheStartTime = "EndTimeMustBeAfterTheStartTime";
        public const string FailedToAddSessionEvent = "FailedToAddSessionEvent";
        public const string FailedToConnectToDatabase = "FailedToConnectToDatabase";
        public const string FailedToCreateDisplay = "FailedToCreateDisplay";
        public const string FailedToCreateEventDefinition = "FailedToCreateEventDefinition";
        public const string FailedToCreatePage = "FailedToCreatePage";
        public const string FailedToRemoveSessionDetail = "FailedToRemoveSessionDetail";
        public const string FileDoesNotExist = "FileDoesNotExist";
        public const string FilePathsLengthDoesNotEqualVersionsLength = "FilePathsLengthDoesNotEqualVersionsLength";
        public const string InvalidAutomationRegistration = "InvalidAutomationRegistration";
        public const string InvalidDisplay = "InvalidDisplay";
        public const string InvalidKey = "InvalidKey";
        public const string InvalidName = "InvalidName";
        public const string InvalidParameterIndex = "InvalidParameterIndex";
        public const string InvalidParameterIdentifier = "InvalidParameterIdentifier";
        public const string InvalidPrimarySession = "InvalidPrimarySession";
        public const string InvalidPropertyName = "InvalidPropertyName";
        public const string InvalidTitle = "InvalidTitle";
        public const string InvalidSessionIdentifier = "InvalidSessionIdentifier";
        public const string KeyExpected = "KeyExpected";
        /// <summary>
        /// These two codes differ only by "AndVersion", so code matching on one will not catch the
        /// other.
        /// </summary>
        public const string KeysAndConnectionStringsLengthMustMatch = "KeysAndConnectionStringsLengthMustMatch";
        public const string KeysAndConnectionStringsAndVersionLengthMustMatch = "KeysAndConnectionStringsAndVersionLengthMustMatch";
        public const string LoadAsyncFatalError = "LoadAsyncFatalError";
        public const string MaximumSetsReached = "MaximumSetsReached";
        public const string MinimumPagesReached = "MinimumPagesReached";
        public const string MinimumSetsReached = "MinimumSetsReached";
        public const string NoAlarmFound = "NoAlarmFound";
        public const string NoAlarmsServiceFound = "NoAlarmsServiceFound";
        public const string NoCategoryFound = "NoCategoryFound";
        public const string NoCompositeSessionFound = "NoCompositeSessionFound";
        public const string NoDataSourceFound = "NoDataSourceFound";
        public const string NoDisplayFound = "NoDisplayFound";
        public const string NoLapFound = "NoLapFound";
        public const string NoMatchingSessionEventItemToDefinitionKey = "NoMatchingSessionEventItemToDefinitionKey";
        public const string NoNumericDisplayFound = "NoNumericDisplayFound";
        public const string NoPageFound = "NoPageFound";
        public const string NoParameterFound = "NoParameterFound";
        public const string NoPdaFound = "NoPdaFound";
        public const string NoPrimarySessionFound = "NoPrimarySessionFound";
        public const string NoPropertyFound = "NoPropertyFound";
        public const string NoRecorderFound = "NoRecorderFound";
        public const string NoServiceImplementation = "NoServiceImplementation";
        /// <summary>
        /// NoSession, NoSessionFound and SessionCouldNotBeFound are three separate strings, so a
        /// check for one of them misses the other two.
        /// </summary>
        public const string NoSession = "NoSession";
        /// <summary>
        /// NoSessionDetailFound and NoSessionDetailsFound differ by a single "s" and are distinct
        /// codes.
        /// </summary>
        public const string NoSessionDetailFound = "NoSessionDetailFound";
        public const string NoSessionDetailsFound = "NoSessionDetailsFound";
        public const string NoSessionEventsFound = "NoSessionEventsFound";
        public const string NoSessionFound = "NoSessionFound";
        public const string NoSessionsFound = "NoSessionsFound";
        public const string NoSetFound = "NoSetFound";
        public const string NoUpdateableFound = "NoUpdateableFound";
        public const string NotRecording = "NotRecording";
        public const string NotSubscribed = "NotSubscribed";
        public const string NoTimeBaseFound = "NoTimeBaseFound";
        public const string NoWaveformDisplayFound = "NoWaveformDisplayFound";
        public const string ParameterNotAdded = "ParameterNotAdded";
        public const string ParameterNotRemoved = "ParameterNotRemoved";
        public const string PdaAlreadyCreated = "PdaAlreadyCreated";
        public const string ProfilingFailed = "ProfilingFailed";
        public const string PropertyIsReadOnly = "PropertyIsReadOnly";
        public const string QueueAppendSessionRequestFailed = "QueueAppendSessionRequestFailed";
        public const string QueueSessionLoadRequestFailed = "QueueSessionLoadRequestFailed";
        public const string QueueSessionUnloadRequestFailed = "QueueSessionUnloadRequestFailed";
        public const string ReadOnlySessionDetail = "ReadOnlySessionDetail";
        /// <summary>
        /// This value does not match its identifier: the text is "SampleCountEstimate&lt;=0",
        /// because "&lt;=" cannot appear in an identifier. A search for the identifier's text will
        /// not find the code a caller receives.
        /// </summary>
        public const string SampleCountEstimateLe0 = "SampleCountEstimate<=0";
        public const string SessionCouldNotBeFound = "SessionCouldNotBeFound";
        public const string SessionExpected = "SessionExpected";
        public const string SetAssociationLocked = "SetAssociationLocked";
        public const string TimeBaseCallbackExpected = "TimeBaseCallbackExpected";
        public const string VersionExpected = "VersionExpected";
        /// <summary>
        /// The value is exactly "VersionMissMatch" as spelled; changing the spelling changes the
        /// code that callers see.
        /// </summary>
        public const string VersionMissMatch = "VersionMissMatch";
        /// <summary>
        /// nameof yields the string "FeatureNotImplemented" at compile time, so this is still a
        /// const. Unlike the literals above, renaming this identifier changes its value
        /// automatically.
        /// </summary>
        public const string FeatureNotImplemented = nameof(FeatureNotImplemented);
    }
}
