/*
 * Holds fault reason codes; through nameof, each constant's value is its own identifier, so
 * renaming a constant also changes its string.
 */
namespace ZenteRix.WatchdogHost.Services
{
    static class FaultReasons
    {
        public const string ListenerCallbackExpected = nameof(ListenerCallbackExpected);

        public const string InvalidPath = nameof(InvalidPath);
        public const string NoSession = nameof(NoSession);
        public const string SaveReportFailed = nameof(SaveReportFailed);
    }
}
