/*
 * Fixed GUIDs that identify four marker kinds: all laps, all timed laps, fastest lap and
 * separator. Because they are static readonly, each is created once and cannot be reassigned.
 */
using System;

using ZenteRix.Api;

namespace ZenteRix.Plugins.F1Timeline
{
    internal static class WellKnownMarkers
    {
        public static readonly Guid AllLapsMarkerGuid = new Guid("C032E173-72B6-4208-87FC-492955C67447");
        public static readonly Guid AllTimedLapsMarkerGuid = new Guid("0595E553-51BC-459E-B698-58D0996231EA");
        public static readonly Guid FastestLapMarkerGuid = new Guid("A1CF695F-A674-4F85-A0E3-2BA8056B9A3D");
        public static readonly Guid SeparatorMarkerGuid = new Guid("451EEFCB-E2C7-4887-9C8B-4E02E93AA851");
    }
}
