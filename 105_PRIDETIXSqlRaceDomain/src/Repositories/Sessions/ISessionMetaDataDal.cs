using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Sessions
{
    internal interface ISessionMetaDataDal : IDisposable
    {
        /// <summary>
        /// Fills the passed object from the store rather than returning a new one.
        /// </summary>
        void ReadSessionMetaData(ISessionMetaData sessionMetaData);

        void WriteSessionMetaData(ISessionMetaData sessionMetaData);

        /// <summary>
        /// Writes the timerage of a session to the session meta data. This will overwrite the
        /// timerange previously written.
        /// </summary>
        /// <param name="startTime">Start time of session.</param>
        /// <param name="endTime">End time of session.</param>
        void WriteSessionTimerange(int sessionId, long startTime, long endTime);
    }
}
