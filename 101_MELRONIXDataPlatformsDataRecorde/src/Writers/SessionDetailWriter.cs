using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes the details of a stream's session info into the stored session, one detail item a
    /// key.
    /// </summary>
    internal static class SessionDetailWriter
    {
        public static void UpdateSessionDetails(IClientSessionWrapper clientSessionWrapper, RecorderSessionInfo sessionInfo)
        {
            if (sessionInfo.SessionDetails == null)
            {
                return;
            }

            foreach (var (key, value) in sessionInfo.SessionDetails)
            {
                clientSessionWrapper.UpdateSessionDetail(key, value);
            }
        }
    }
}
