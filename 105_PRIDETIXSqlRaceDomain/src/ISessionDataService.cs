/*
 * Public session store operations addressed by a connection string or a ConnectionInformationBase.
 * They search by state, session data items or deletion, and they delete, undelete, remove and load
 * sessions. They also move sessions to and from files, CSV and FragmentedMemoryStream.
 * ISessionSummary describes a found session: identity, times, state, type, data items, laps,
 * associates, file session path and its own connection string.
 */
using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Exceptions;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain
{
    public interface ISessionDataService
    {
        IEnumerable<ISessionSummary> FindBySessionState(SessionState sessionState, string connectionString);
        /// <summary>
        /// This overload returns concrete SessionSummary objects in an IList, while the
        /// connection-string overload below returns ISessionSummary enumerations.
        /// </summary>
        IList<SessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems,   ConnectionInformationBase connectionInformation);
        IEnumerable<ISessionSummary> FindBySessionItems(IList<SessionDataItem> sessionItems, string connectionString);
        IEnumerable<ISessionSummary> FindDeletedSessions(string connectionString);
        void Delete(SessionKey key, string connectionString);
        void Remove(SessionKey key, string connectionString);
        void Undelete(SessionKey key, string connectionString);
        Session Load(SessionKey key, string connectionString);
        Session Load(SessionKey key, ConnectionInformationBase connectionInformation);
        bool IsDatabaseLocal(string connectionString);
        /// <summary>
        /// Of the two file-based ImportSession overloads, this one returns a SessionKey and the
        /// next one is given the key to use.
        /// </summary>
        SessionKey ImportSession(string connectionString, string filePath);
        void ImportSession(string connectionString, string filePath, SessionKey key);
        void ExportSession(string connectionString, SessionKey sessionKey, string filePath);
        void ExportSessionIntoCsv(string connectionString, SessionKey sessionKey, string filePath);
        /// <summary>
        /// In-memory export: the stream returned here has the same type that the last ImportSession
        /// overload takes.
        /// </summary>
        PRIDETIX.SqlRace.Common.FragmentedMemoryStream ExportSession(string connectionString, SessionKey sessionKey);
        SessionKey ImportSession(string connectionString, SessionKey key, PRIDETIX.SqlRace.Common.FragmentedMemoryStream memoryStream);
    }

    public interface ISessionSummary
    {
        string Identifier { get; }
        DateTime TimeOfRecording { get; }
        long StartTime { get; }
        long EndTime { get; }
        long FastestLapTime { get; }
        SessionKey Key { get; }
        SessionState State { get; }
        string SessionType { get; }
        IPersistableCollection<SessionDataItem> Items { get; }
        string VersionUsedToRecord { get; }
        System.Collections.ObjectModel.ReadOnlyCollection<Lap> Laps { get; }
        IAssociateCollection Associates { get; }
        IExtendedAssociateCollection ExtendedAssociates { get; }
        string FileSessionPath { get; }
        void AddOrUpdateSessionDataItem(SessionDataItem item);
        string GetConnectionString();
    }
}
