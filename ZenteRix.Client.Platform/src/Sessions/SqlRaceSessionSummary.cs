using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;
using SqlRaceSummary = PRIDETIX.SqlRace.Domain.SessionSummary;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionSummary"/> over a SQL Race session summary: a session of a session file ("FileSession")
    /// or of a database, with its details read from the stored session's items.
    /// </summary>
    public sealed class SqlRaceSessionSummary : ISessionSummary
    {
        private readonly SqlRaceSummary summary;
        private readonly Dictionary<string, object> properties;

        public SqlRaceSessionSummary(SqlRaceSummary summary, string connectionString, string fileSessionPath)
        {
            this.summary = summary;
            ConnectionString = connectionString;
            FileSessionPath = fileSessionPath;
            properties = summary.Items.GroupBy(i => i.Name).ToDictionary(g => g.Key, g => g.Last().Value);
        }

        public string SessionType => FileSessionPath != null ? "FileSession" : summary.SessionType;

        public string FileSessionPath { get; }

        public string ConnectionString { get; }

        public string VersionUsedToRecord => summary.VersionUsedToRecord;

        public string Identifier => summary.Identifier;

        public IEnumerable<IExtendedAssociateDetail> ExtendedAssociates =>
            summary.ExtendedAssociates.Select(a => new ExtendedAssociateDetail(a.AssociateGroup, a.Version, a.SessionKey)).ToList();

        public IReadOnlyDictionary<string, object> Properties => properties;

        public SessionKey Key => summary.Key;

        public void AddOrUpdateProperty(string name, object value, bool save)
        {
            properties[name] = value;
            if (save)
            {
                summary.AddOrUpdateSessionDataItem(ToItem(name, value));
            }
        }

        public bool RemoveProperty(string name, bool save)
        {
            if (!properties.Remove(name))
            {
                return false;
            }

            if (save)
            {
                foreach (var item in summary.Items.Where(i => i.Name == name).ToList())
                {
                    summary.Items.Remove(item);
                }
            }

            return true;
        }

        private static SessionDataItem ToItem(string name, object value)
        {
            switch (value)
            {
                case DateTime date: return new SessionDataItem(name, date);
                case long number: return new SessionDataItem(name, number);
                case int number: return new SessionDataItem(name, (long)number);
                case double number: return new SessionDataItem(name, number);
                case bool flag: return new SessionDataItem(name, flag);
                case byte[] bytes: return new SessionDataItem(name, bytes);
                default: return new SessionDataItem(name, Convert.ToString(value));
            }
        }
    }
}
