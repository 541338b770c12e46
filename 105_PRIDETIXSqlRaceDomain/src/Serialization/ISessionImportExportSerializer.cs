/*
 * Imports and exports a whole session over a stream, reporting progress through an int callback;
 * Deserialize builds an IClientSession under the supplied key.
 */
using System;
using System.IO;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISessionImportExportSerializer
    {
        IClientSession Deserialize(Stream stream, SessionManager sessionManager, SessionKey sessionKey, ConnectionContextBase connectionContext, Action<int> progress);
        void Serialize(IClientSession session, Stream stream, Action<int> progress);
    }
}
