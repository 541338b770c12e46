/*
 * String constants for session types and the app name; the virtual app name and the shortened
 * virtual type share the same value.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Recording.Abstractions;

internal static class SessionConstants
{
    public const string VirtualSessionType = "VirtualSession";

    public const string VirtualAppName = "VIRT";

    public const string ShortenedVirtualSessionType = "VIRT";

    public const string MainSessionType = "Session";
}
