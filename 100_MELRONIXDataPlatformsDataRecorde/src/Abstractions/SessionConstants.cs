/*
 * Holds session type names and the short virtual code; the short virtual type and the virtual app
 * name share the same value.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public static class SessionConstants
    {
        public const string VirtualSessionType = "VirtualSession";
        public const string VirtualAppName = "VIRT";
        public const string ShortenedVirtualSessionType = "VIRT";
        public const string MainSessionType = "Session";        
    }
}
