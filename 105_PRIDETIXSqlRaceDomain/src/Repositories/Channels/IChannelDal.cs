/*
 * Adds channels under a session id, deletes them by channel id, and lists them per session.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Channels
{
    internal interface IChannelDal
    {
        void Add(Channel channel, int sessionId);
        void Delete(uint channelId);
        List<Channel> GetChannelsBySessionId(int sessionId);
    }
}
