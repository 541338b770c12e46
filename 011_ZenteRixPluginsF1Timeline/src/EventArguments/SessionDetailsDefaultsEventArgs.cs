/*
 * Event data carrying a single session details defaults string, set once in the constructor and
 * exposed read-only to handlers.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.F1Timeline.EventArguments
{
    [ExcludeFromCodeCoverage]
    public class SessionDetailsDefaultsEventArgs : EventArgs
    {
        public SessionDetailsDefaultsEventArgs(string sessionDetailsDefaults)
        {
            SessionDetailsDefaults = sessionDetailsDefaults;
        }

        public string SessionDetailsDefaults { get; }
    }
}
