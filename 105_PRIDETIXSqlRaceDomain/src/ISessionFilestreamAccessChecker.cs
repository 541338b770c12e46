/*
 * Answers whether a connection context can reach the filestream data of one session, with
 * checkReadOnly as an extra flag on the check.
 */
using System.Buffers;
using System.IO.Compression;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Exceptions;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface ISessionFilestreamAccessChecker
    {
        bool HasAccessToFileStreamForSession(ConnectionContextBase connectionContext, SessionKey sessionKey, bool checkReadOnly);
    }
}
