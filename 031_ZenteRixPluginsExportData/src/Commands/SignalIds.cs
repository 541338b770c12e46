/*
 * Fixed GUIDs that identify the two export signals. Each signal class returns one of them from
 * SignalId, so both sides must use the same value.
 */
using System;

namespace ZenteRix.Plugins.ExportData.Commands
{
    internal class SignalIds
    {
        public static readonly Guid SessionsChangedSignalId = new Guid("{095EA424-E284-45B4-A11A-0CAE386AA225}");
        public static readonly Guid AvailableParametersChangedSignalId = new Guid("{66DDE1A4-6EEC-435D-BF71-61AAE313D1D5}");
    }
}
