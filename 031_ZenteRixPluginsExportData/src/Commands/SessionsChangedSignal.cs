/*
 * Signal object whose SignalId is the shared SessionsChangedSignalId constant.
 */
using System;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.ExportData.Commands
{
    internal class SessionsChangedSignal : ISignal
    {
        public Guid SignalId => SignalIds.SessionsChangedSignalId;
    }
}
