using System;
using System.Collections.Concurrent;
using ZenteRix.Plugins.TelraVex.Interfaces;
using SELNEVO.Core;

namespace ZenteRix.Plugins.TelraVex
{
    /// <summary>
    /// Provides a wrapper around a standard queue 
    /// </summary>
    internal struct RecorderQueue
    {
        public RecorderQueue(int car)
        {
            Car = car;

            // Each recording gets a new GUID-based session key, which is also used later to
            // unsubscribe.
            SessionKey = new SessionKey(Guid.NewGuid());

            Queue = new ConcurrentQueue<IMessageBase>();
        }

        public int Car { get; set; }

        public SessionKey SessionKey { get; private set; } // Unique identifier to new session.

        public ConcurrentQueue<IMessageBase> Queue { get; set; }
    }
}
