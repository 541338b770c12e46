/*
 * Moves a session's coverage cursor forward. The session's wrapper is looked up by key through the
 * wrapper provider, the recorder timestamp is converted to SQL Race time by the timestamp mapper,
 * and the result is set on that wrapper.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    internal class CoverageCursorUpdater : ICoverageCursorUpdater
    {
        private readonly IClientSessionWrapperProvider clientSessionWrapperProvider;
        private readonly ITimestampMapper timestampMapper;

        public CoverageCursorUpdater(IClientSessionWrapperProvider clientSessionWrapperProvider, ITimestampMapper timestampMapper)
        {
            this.clientSessionWrapperProvider = clientSessionWrapperProvider;
            this.timestampMapper = timestampMapper;
        }

        public void UpdateCoverageCursor(string sessionKey, ulong coverageCursor)
        {
            // An unknown key or a null wrapper ends the call silently, so cursor updates for
            // sessions not open here are dropped.
            if (!this.clientSessionWrapperProvider.TryGetClientSession(sessionKey, out var clientSessionWrapper) || clientSessionWrapper == null)
            {
                return;
            }
            var sqlRaceCoverageCursor = this.timestampMapper.ToSqlRaceTime(coverageCursor);
            clientSessionWrapper.SetCoverageCursor(sqlRaceCoverageCursor);
        }
    }
}
