using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Formatting;
using SELNEVO.Core;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Sessions;

namespace ZenteRix.Client.Platform.Data.ParameterDataAccess
{
    /// <summary>
    /// <see cref="IPdaService"/> over the composite sessions loaded into the program's sets (and their parameters held in memory).
    /// One data access is kept for each composite session and parameter (its position stays between calls) until that
    /// composite session is unloaded.
    /// </summary>
    public sealed class PdaService : IPdaService
    {
        private readonly ISessionService sessionService;
        private readonly ConcurrentDictionary<(CompositeSessionKey, string), ICompositePdaAdapter> adapters = new ConcurrentDictionary<(CompositeSessionKey, string), ICompositePdaAdapter>();

        public PdaService(ISessionService sessionService)
        {
            this.sessionService = sessionService;
            // The Keys property returns a snapshot, so entries can be removed while it is being
            // walked.
            sessionService.CompositeSessionUnloaded += (s, e) =>
            {
                foreach (var entry in adapters.Keys.Where(k => k.Item1 == e.CompositeSessionKey))
                {
                    adapters.TryRemove(entry, out _);
                }
            };
        }

        public ICompositePdaAdapter GetCompositePda(CompositeSessionKey key, string parameterIdentifier)
        {
            if (adapters.TryGetValue((key, parameterIdentifier), out var adapter))
            {
                return adapter;
            }

            // Two callers may both build an adapter; GetOrAdd keeps whichever is stored first, so
            // all callers share one position. A null result is not stored and is tried again on
            // the next call.
            adapter = CreateCompositePda(key, parameterIdentifier);
            return adapter == null ? null : adapters.GetOrAdd((key, parameterIdentifier), adapter);
        }

        private ICompositePdaAdapter CreateCompositePda(CompositeSessionKey key, string parameterIdentifier)
        {
            var compositeSession = sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions)
                .OfType<CompositeSessionController>().FirstOrDefault(s => s.Key == key);
            var transientParameter = compositeSession?.GetTransientParameter(parameterIdentifier);
            if (transientParameter != null)
            {
                // A transient parameter held in memory takes precedence over a parameter of the
                // same identifier in the sessions.
                return new TransientPdaAdapter(transientParameter, compositeSession.SessionControllers.First().Key, compositeSession.Laps);
            }

            var sessions = compositeSession?.SessionControllers.OfType<SessionController>()
                .Where(s => s.Session.GetParameterOrDefault(parameterIdentifier) != null).ToList();
            return sessions == null || sessions.Count == 0 ? null : new CompositePdaAdapter(sessions, parameterIdentifier);
        }
    

        public long[] TimestampsFor(long start, long end, double frequency)
        {
            // One timestamp every 1/frequency seconds (times in nanoseconds), from start up to and including end.
            var step = (long)Math.Round(1e9 / frequency);
            // For example, start 0, end 1e9 and frequency 10 give a step of 1e8 and 11 timestamps.
            // An end before the start or a step that is not positive gives an empty array.
            var count = end < start || step <= 0 ? 0 : (end - start) / step + 1;
            var timestamps = new long[count];
            for (var i = 0; i < count; i++)
            {
                timestamps[i] = start + i * step;
            }

            return timestamps;
        }

        public string[] GetFormattedValues(IParameter parameter, double[] values)
        {
            // As a parameter's value is shown: its text conversion's text, else its format string (C style or .NET).
            var formatString = parameter.FormatString;
            return values.Select(value =>
            {
                if (parameter.Conversion is ITextConversion textConversion && textConversion.TryLookupText(value, out var text))
                {
                    return text;
                }

                if (CStyleStringFormatting.IsCStyleFormatstring(formatString))
                {
                    // C-style output is trimmed of surrounding spaces.
                    return CStyleStringFormatting.CStyleFormat(formatString, value).Trim();
                }

                // With no format string the value is shown in the current culture's default form.
                return string.IsNullOrEmpty(formatString) ? value.ToString(CultureInfo.CurrentCulture) : value.ToString(formatString, CultureInfo.CurrentCulture);
            }).ToArray();
        }
    }
}
