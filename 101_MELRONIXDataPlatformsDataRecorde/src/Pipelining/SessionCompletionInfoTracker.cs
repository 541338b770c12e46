/*
 * Per-session record of whether an end was requested and which stream names have started and
 * stopped.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;

internal class SessionCompletionInfoTracker
{
    public bool SessionEnded { get; set; }
    public HashSet<string> ActiveStreams { get; } = new HashSet<string>();
    public HashSet<string> StoppedStreams { get; } = new HashSet<string>();
}
