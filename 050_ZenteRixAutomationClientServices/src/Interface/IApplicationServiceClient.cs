/*
 * Declares the COM-visible application control contract: connecting and disconnecting a named
 * client, reading the version, loading sessions from several kinds of source into a set identified
 * by ObjectId, removing a session and showing a message.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("8CBC20EF-70F1-4182-895B-DB3FEE647A22")]
    public interface IApplicationServiceClient
    {
        void Connect(string clientName);

        void Disconnect();

        string GetVersion();

        void LoadFileSessions(ObjectId setId, string[] filePaths);

        void LoadFileSessionEx(ObjectId setId, string filePath, long flag);

        void LoadServiceSession(ObjectId setId, ObjectId connectionId, ObjectId sessionId);

        void LoadSqlRaceSessions(ObjectId setId, string[] keys, string[] connectionStrings);

        void RemoveSession(SessionId sessionId);

        void ShowMessage(string message);
    }
}
