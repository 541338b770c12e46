using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api.Data;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="ILap"/> over a lap of a loaded SQL Race session; a lap counts (is significant) where SQL Race counts
    /// it for the fastest lap, and it is named by its session and number.
    /// </summary>
    public sealed class SqlRaceLap : ILap
    {
        public SqlRaceLap(PRIDETIX.SqlRace.Domain.Lap lap, SessionKey sessionKey, bool isFastest)
        {
            Lap = lap;
            SessionKey = sessionKey;
            IsFastest = isFastest;
        }

        /// <summary>
        /// The laps of the sessions, the fastest lap that counts marked.
        /// </summary>
        public static IReadOnlyList<ILap> Of(IEnumerable<(PRIDETIX.SqlRace.Domain.Lap lap, SessionKey sessionKey)> laps)
        {
            var list = laps.ToList();
            var fastest = list.Where(l => l.lap.LapTime.HasValue && l.lap.CountForFastestLap).OrderBy(l => l.lap.LapTime.Value).Select(l => l.lap).FirstOrDefault();
            return list.Select(l => (ILap)new SqlRaceLap(l.lap, l.sessionKey, ReferenceEquals(l.lap, fastest))).ToList();
        }

        public PRIDETIX.SqlRace.Domain.Lap Lap { get; }

        public int LapId => Lap.LapId;

        public SessionKey SessionKey { get; }

        public string Name => Lap.Name;

        public short Number => Lap.Number;

        public long StartTime => Lap.StartTime;

        public long? EndTime => Lap.EndTime;

        public long? LapTime => Lap.LapTime;

        public TriggerSource TriggerSource => (TriggerSource)Lap.TriggerSource;

        public string Identifier => $"{SessionKey}_{Number}";

        public bool IsSignificantLap => Lap.CountForFastestLap;

        public bool IsFastest { get; }
    }
}
