/*
 * Provides the operations behind an export. It lists loaded sessions, laps and available
 * parameters from a session service or composite session controller. It converts between long
 * atlas times and TimeSpan values, turns a lap or a range of laps into a start/end pair, and runs
 * the export itself.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Components;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface IExportService
    {
        TimeSpan AtlasToSystemTime(long atlasTime);
        ParameterDefinition[] AvailableParameters(ICompositeSessionController compositeSessionController);
        /// <summary>
        /// Returns a string and takes the progress report by ref, so the implementation can replace
        /// the caller's report object.
        /// </summary>
        string Export(ExportSetting setting, ISession session, IParameterValuesProvider parameterValuesProvider, ref ProgressReport report);
        IEnumerable<Lap> LoadedLaps(ICompositeSessionController compositeSessionController);
        Session[] LoadedSessions(ISessionService sessionService);
        long SystemToAtlasTime(TimeSpan time);
        Tuple<long, long> TimeFromLap(ICompositeSessionController compositeSessionController, ZenteRix.Api.Data.ILap lap);
        Tuple<long, long> TimeFromLap(ICompositeSessionController compositeSessionController, ZenteRix.Api.Data.ILap startLap, ZenteRix.Api.Data.ILap endLap);
    }
}
