/*
 * Event data carrying an integer session details limit, fixed at construction and read-only; the
 * constructor applies no range check.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.F1Timeline.EventArguments
{
    [ExcludeFromCodeCoverage]
    public class SessionMaxSelectedPropertiesEventArgs : EventArgs
    {
        public SessionMaxSelectedPropertiesEventArgs(int sessionDetailsLimitMax)
        {
            SessionDetailsLimitMax = sessionDetailsLimitMax;
        }

        public int SessionDetailsLimitMax { get; }
    }
}
