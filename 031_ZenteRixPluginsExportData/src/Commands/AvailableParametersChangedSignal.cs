/*
 * Signal object whose SignalId is the shared AvailableParametersChangedSignalId constant.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.ExportData.Commands
{
    internal class AvailableParametersChangedSignal : ISignal
    {
        public Guid SignalId => SignalIds.AvailableParametersChangedSignalId;
    }
}
